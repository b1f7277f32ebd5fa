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

		public GameFixture()
		{
			string root = Program.FindRoot();
			Server = StandInServer.Start(FreePort(), Path.Combine(root, "Resources"));
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", Server.BaseUrl);
			Persistent = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
			Program.Boot(root, Persistent);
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
