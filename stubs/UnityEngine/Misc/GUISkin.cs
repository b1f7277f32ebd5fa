// Stand-in for the Unity engine's GUISkin.
namespace UnityEngine
{
	// The immediate-mode GUI's styles, as far as the scripts change them.
	public sealed class GUISkin : ScriptableObject
	{
		GUIStyle m_VerticalScrollbar = new GUIStyle();
		GUIStyle m_VerticalScrollbarThumb = new GUIStyle();

		public GUIStyle verticalScrollbar { get { return m_VerticalScrollbar; } }

		public GUIStyle verticalScrollbarThumb { get { return m_VerticalScrollbarThumb; } }
	}
}
