// Stand-in for the Unity engine's GUI.
namespace UnityEngine
{
	// Immediate-mode GUI with nobody at the screen: nothing is drawn, no button is pressed and text
	// fields keep the text they are given.
	public static class GUI
	{
		static readonly GUISkin s_Skin = new GUISkin();

		public static GUISkin skin { get { return s_Skin; } }

		public static bool Button(Rect position, string text) { return false; }

		public static void Box(Rect position, string text) { }

		public static string TextField(Rect position, string text) { return text; }

		public static string TextArea(Rect position, string text) { return text; }

		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }

		public static void EndScrollView() { }
	}
}
