// Stand-in for the Unity engine's Screen.
namespace UnityEngine
{
	// A fixed landscape screen of 1280 x 720 pixels.
	public static class Screen
	{
		public static int width { get { return 1280; } }

		public static int height { get { return 720; } }
	}
}
