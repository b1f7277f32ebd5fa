// Stand-in for the Unity engine's Text.
namespace UnityEngine.UI
{
	/// <summary>
	/// Keeps text and alignment but, unlike Unity's Text, draws nothing.
	/// </summary>
	public class Text : MaskableGraphic
	{
		string m_Text = string.Empty;
		TextAnchor m_Alignment = TextAnchor.UpperLeft;

		public virtual string text
		{
			get { return m_Text; }
			set { m_Text = value ?? string.Empty; }
		}

		public TextAnchor alignment
		{
			get { return m_Alignment; }
			set { m_Alignment = value; }
		}
	}
}
