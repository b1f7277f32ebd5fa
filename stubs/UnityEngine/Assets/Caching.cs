// Stand-in for the Unity engine's Caching: the bundle cache is always ready.
namespace UnityEngine
{
	public static class Caching
	{
		public static bool ready { get { return true; } }
	}
}
