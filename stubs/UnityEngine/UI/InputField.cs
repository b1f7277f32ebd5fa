// Stand-in for the Unity engine's InputField.
namespace UnityEngine.UI
{
	public class InputField : Selectable
	{
		string m_Text = string.Empty;

		public string text
		{
			get { return m_Text; }
			set { m_Text = value ?? string.Empty; }
		}
	}
}
