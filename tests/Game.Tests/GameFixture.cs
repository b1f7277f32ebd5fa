using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using StandInServer = GameServer.StandInServer;
using Program = Host.Program;

namespace Game.Tests
{
	/// <summary>
	/// The stand-in server on a free port, the client pointed at it, and the engine booted into Preloader.
	/// </summary>
	public sealed class GameFixture : IDisposable
	{
		public readonly StandInServer Server;
		public readonly string Persistent;

		/// <summary>Starts the server; with serverUrl the client is pointed there instead.</summary>
		public GameFixture(string serverUrl = null)
		{
			string root = Program.FindRoot();
			Server = StandInServer.Start(FreePort(), Path.Combine(root, "Resources"));
			// The tests' player has finished the tutorial (StartPathsTests plays it with TutorialDone off).
			Server.State.TutorialDone = true;
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", serverUrl ?? Server.BaseUrl);
			Persistent = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
			Start();
		}

		/// <summary>Starts the program as a player does, keeping what it saved before.</summary>
		public void Start()
		{
			UnityEngine.Engine.Quit();
			StaticState.Restore();
			Program.Boot(Program.FindRoot(), Persistent);
		}

		/// <summary>Runs frames until the condition holds (read while the server answers nothing); fails the test after the timeout.</summary>
		public void RunUntil(Func<bool> condition, float seconds = 30f)
		{
			if (!UnityEngine.Engine.RunUntil(() => { lock (Server.Sync) return condition(); }, seconds))
				throw new TimeoutException("condition not reached; exceptions: " + string.Join(" | ", UnityEngine.Engine.Exceptions));
		}

		/// <summary>From the Preloader: waits for "Join the war", taps it and waits for the built village.</summary>
		public void JoinTheWar()
		{
			UnityEngine.GameObject join = (UnityEngine.GameObject)Host.Scenes.Get(UnityEngine.Object.FindObjectOfType(typeof(Preloader)), "_joinTheWarButton");
			RunUntil(() => join.activeSelf);
			Host.Taps.Tap("Preloader.OnJoinTheWar");
			RunUntil(() => SceneBuilder.IsBuildFinished && UnityEngine.Application.loadedLevelName == "GameScene");
			UnityEngine.Engine.Tick(1f / 60f);
		}

		/// <summary>A line as typed on standard input (Host.Taps); waits until its touches or keys are played in.</summary>
		public void Tap(string line)
		{
			string result = Host.Taps.Tap(line);
			if (result != "done") throw new InvalidOperationException(line + ": " + result);
			RunUntil(() => !UnityEngine.Input.playing);
			UnityEngine.Engine.Tick(1f / 60f);
		}

		/// <summary>The signed-in player as the server keeps it.</summary>
		public GameServer.Player Player
		{
			get { lock (Server.Sync) return Server.State.Find(UserData.Instance.UserId); }
		}

		static int FreePort()
		{
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		public void Dispose()
		{
			UnityEngine.Engine.Reset();
			Server.Stop();
			try { Directory.Delete(Persistent, true); } catch (IOException) { }
		}
	}
}
