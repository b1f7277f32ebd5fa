// Stand-in for the Unity engine's Input.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// A device with no touches on its screen and no keys pressed, unless the host plays some in.
	public static class Input
	{
		static readonly Touch[] s_None = new Touch[0];
		static IEnumerator<Touch[]> s_Script;
		static Touch[] s_Touches = s_None;
		static readonly List<KeyCode> s_KeysToPress = new List<KeyCode>();
		static KeyCode[] s_KeysDown = new KeyCode[0];
		static KeyCode[] s_KeysUp = new KeyCode[0];
		static readonly Gyroscope s_Gyro = new Gyroscope();

		/// <summary>
		/// Not a Unity API: the stand-in's hook for the host, which plays in the touches on the screen,
		/// one item a frame from the next frame on; each item is taken when its frame begins.
		/// </summary>
		public static void Play(IEnumerable<Touch[]> touchFrames) { s_Script = touchFrames.GetEnumerator(); }

		/// <summary>Not a Unity API: presses a key down in the next frame; it comes up the frame after.</summary>
		public static void PressKey(KeyCode key) { s_KeysToPress.Add(key); }

		/// <summary>Not a Unity API: whether touches or keys are still to be played in.</summary>
		public static bool playing { get { return s_Script != null || s_KeysToPress.Count > 0; } }

		internal static void BeginFrame()
		{
			s_Touches = s_None;
			if (s_Script != null)
			{
				// A gesture that fails is logged and dropped; the frame goes on.
				try
				{
					if (s_Script.MoveNext()) s_Touches = s_Script.Current ?? s_None;
					else s_Script = null;
				}
				catch (Exception e) { s_Script = null; Engine.LogException(e); }
			}
			s_KeysUp = s_KeysDown;
			s_KeysDown = s_KeysToPress.ToArray();
			s_KeysToPress.Clear();
		}

		internal static void Reset()
		{
			s_Script = null;
			s_Touches = s_None;
			s_KeysToPress.Clear();
			s_KeysDown = new KeyCode[0];
			s_KeysUp = new KeyCode[0];
		}

		public static int touchCount { get { return s_Touches.Length; } }

		public static Touch GetTouch(int index)
		{
			if (index < 0 || index >= s_Touches.Length) throw new ArgumentException("Index out of bounds.");
			return s_Touches[index];
		}

		public static bool GetKeyDown(KeyCode key) { return Array.IndexOf(s_KeysDown, key) >= 0; }

		public static bool GetKeyUp(KeyCode key) { return Array.IndexOf(s_KeysUp, key) >= 0; }

		public static Gyroscope gyro { get { return s_Gyro; } }
	}
}
