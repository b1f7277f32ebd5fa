// Stand-in for the Unity engine's InputField.
namespace UnityEngine.UI
{
	public class InputField : Selectable
	{
		string m_Text = string.Empty;

		/// <summary>The Text that shows what is typed; it follows text, as the engine keeps it.</summary>
		public Text textComponent;

		public string text
		{
			get { return m_Text; }
			set
			{
				m_Text = value ?? string.Empty;
				if (textComponent != null) textComponent.text = m_Text;
			}
		}
	}
}
