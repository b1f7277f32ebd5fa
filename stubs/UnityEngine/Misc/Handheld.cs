// Stand-in for the Unity engine's Handheld.
namespace UnityEngine
{
	// Video is not played here: the movie call returns at once, as when the movie has finished.
	public static class Handheld
	{
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
		{
			Debug.Log("PlayFullScreenMovie: " + path);
			return true;
		}
	}
}
