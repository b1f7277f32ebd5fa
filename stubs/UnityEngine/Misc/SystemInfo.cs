// Stand-in for the Unity engine's SystemInfo.
namespace UnityEngine
{
	// The device's identity: one per install, a random id made on its first read and kept in the persistent folder.
	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier
		{
			get
			{
				string path = System.IO.Path.Combine(Application.persistentDataPath, "device_id.txt");
				if (!System.IO.File.Exists(path))
				{
					System.IO.Directory.CreateDirectory(Application.persistentDataPath);
					System.IO.File.WriteAllText(path, System.Guid.NewGuid().ToString("N"));
				}
				return System.IO.File.ReadAllText(path);
			}
		}

		public static string deviceModel { get { return "Stand-in device"; } }
	}
}
