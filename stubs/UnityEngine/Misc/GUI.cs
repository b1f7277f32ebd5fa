// Stand-in for the Unity engine's GUI.
namespace UnityEngine
{
	// Immediate-mode GUI with nobody at the screen: nothing is drawn; a button is pressed and a text
	// field typed into only when the host plays it in (Press, Type), else text fields keep their text.
	public static class GUI
	{
		static readonly GUISkin s_Skin = new GUISkin();
		static string s_Pressed, s_Typed;

		public static GUISkin skin { get { return s_Skin; } }

		/// <summary>
		/// Not a Unity API: the next GUI pass presses the first button whose label (line breaks read as
		/// spaces) is this text or starts with it and a space.
		/// </summary>
		public static void Press(string label) { s_Pressed = label; }

		/// <summary>Not a Unity API: the next GUI pass's first text field or area reads this text, as typed.</summary>
		public static void Type(string text) { s_Typed = text; }

		// What was played in lasts one GUI pass.
		internal static void EndPass() { s_Pressed = s_Typed = null; }

		public static bool Button(Rect position, string text)
		{
			string label = (text ?? "").Replace('\n', ' ');
			if (s_Pressed == null || !(label == s_Pressed || label.StartsWith(s_Pressed + " "))) return false;
			s_Pressed = null;
			return true;
		}

		public static void Box(Rect position, string text) { }

		public static string TextField(Rect position, string text) { return Typed(text); }

		public static string TextArea(Rect position, string text) { return Typed(text); }

		static string Typed(string text)
		{
			if (s_Typed == null) return text;
			text = s_Typed;
			s_Typed = null;
			return text;
		}

		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }

		public static void EndScrollView() { }
	}
}
