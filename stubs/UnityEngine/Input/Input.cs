// Stand-in for the Unity engine's Input.
using System;

namespace UnityEngine
{
	// A device with no touches on its screen and no keys pressed.
	public static class Input
	{
		static readonly Touch[] s_Touches = new Touch[0];
		static readonly Gyroscope s_Gyro = new Gyroscope();

		public static int touchCount { get { return s_Touches.Length; } }

		public static Touch GetTouch(int index)
		{
			if (index < 0 || index >= s_Touches.Length) throw new ArgumentException("Index out of bounds.");
			return s_Touches[index];
		}

		public static bool GetKeyDown(KeyCode key) { return false; }

		public static bool GetKeyUp(KeyCode key) { return false; }

		public static Gyroscope gyro { get { return s_Gyro; } }
	}
}
