// Stand-in for the Unity engine's SystemInfo.
namespace UnityEngine
{
	// The device's fixed identity.
	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier { get { return "5f3c0e2a9b7d4c1e8a6f0b2d4e6a8c0e1f3b5d7a"; } }

		public static string deviceModel { get { return "Stand-in device"; } }
	}
}
