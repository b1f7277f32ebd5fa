// The engine's part of the program: sets the data and persistent paths, loads the first scene and
// runs the player loop until the process is stopped.
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;

namespace Host
{
	public static class Program
	{
		/// <summary>The folder holding Game.sln, found upwards from the current directory.</summary>
		public static string FindRoot()
		{
			for (DirectoryInfo d = new DirectoryInfo(Directory.GetCurrentDirectory()); d != null; d = d.Parent)
				if (File.Exists(Path.Combine(d.FullName, "Game.sln"))) return d.FullName;
			for (DirectoryInfo d = new DirectoryInfo(System.AppContext.BaseDirectory); d != null; d = d.Parent)
				if (File.Exists(Path.Combine(d.FullName, "Game.sln"))) return d.FullName;
			return Directory.GetCurrentDirectory();
		}

		/// <summary>Sets the paths, registers the settings assets and the scenes and loads Preloader.</summary>
		public static void Boot(string root, string persistentPath)
		{
			Engine.Reset();
			Engine.Configure(root, persistentPath);
			Assets.RegisterAll();
			Scenes.RegisterAll();
			Engine.LoadScene("Preloader");
		}

		public static void Main(string[] args)
		{
			string root = FindRoot();
			string persistent = System.Environment.GetEnvironmentVariable("GAME_PERSISTENT_PATH") ?? Path.Combine(root, ".persistent");
			using (CancellationTokenSource stop = new CancellationTokenSource())
			{
				System.Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Cancel(); };
				Debug.Log("[host] server " + ServerConfig.connectionAddress + ", data " + root + ", persistent " + persistent);
				// The village stands once the buildings that SceneBuilder made have run their Start.
				bool built = false;
				SceneBuilder.onSceneBuilt += () => built = true;
				Boot(root, persistent);
				Taps.ListenToConsole();
				Engine.Run(stop.Token, () =>
				{
					if (built) Debug.Log("[host] village built in " + Application.loadedLevelName + ": " + string.Join(", ",
						IsometricObject.mapArray.Cast<Building>().Where(b => b != null).Distinct().Select(b => b.GetType().Name + " " + b.id)));
					built = false;
					Taps.RunPending();
				});
			}
		}
	}
}
