// Stand-in for the Unity engine's Application: scenes, paths and platform values of a desktop player.
using System;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public enum LogType { Error, Assert, Warning, Log, Exception }

	public enum SystemLanguage
	{
		Arabic = 1, Belarusian = 3, Chinese = 6, English = 10, French = 14, German = 15, Italian = 21,
		Japanese = 22, Korean = 23, Portuguese = 28, Russian = 30, Spanish = 34, Swedish = 35, Ukrainian = 37,
		ChineseSimplified = 40, ChineseTraditional = 41
	}

	public static class Application
	{
		internal static string s_DataPath = Environment.CurrentDirectory;
		internal static string s_PersistentDataPath = System.IO.Path.Combine(Environment.CurrentDirectory, "persistent");
		internal static string s_LoadedLevelName = "";
		internal static int s_LoadedLevel = -1;

		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static string dataPath { get { return s_DataPath; } }
		public static string persistentDataPath { get { return s_PersistentDataPath; } }
		/// <summary>
		/// Always LinuxPlayer here, whatever the host; Unity reports the platform the player really
		/// runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		// GAME_OFFLINE=1: the device has no network.
		public static NetworkReachability internetReachability { get; set; } = Environment.GetEnvironmentVariable("GAME_OFFLINE") == "1" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
		public static bool isPlaying { get { return true; } }
		public static int targetFrameRate { get; set; }
		public static string loadedLevelName { get { return s_LoadedLevelName; } }
		public static int loadedLevel { get { return s_LoadedLevel; } }

		public static void LoadLevel(string name) { Engine.RequestLoad(name, false); }

		public static AsyncOperation LoadLevelAsync(string name) { return Engine.RequestLoad(name, true); }

		public static void OpenURL(string url) { openedURLs.Add(url); Debug.Log("OpenURL: " + url); }

		/// <summary>Not a Unity API: the addresses OpenURL was given, in order.</summary>
		public static readonly System.Collections.Generic.List<string> openedURLs = new System.Collections.Generic.List<string>();

		/// <summary>
		/// Only logs here; Unity's Quit closes the player.
		/// </summary>
		public static void Quit() { Debug.Log("Application.Quit"); }

		/// <summary>
		/// The handler is ignored here; Unity calls it for every logged message.
		/// </summary>
		public static void RegisterLogCallback(LogCallback handler) { }
	}
}
