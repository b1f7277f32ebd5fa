// Stand-in for the game's server: entry point. Port from args[0] (default 8080), resources folder from args[1]
// or the Resources/ folder beside Game.sln found by walking up from the current directory. Runs until killed.
namespace GameServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = args.Length > 0 && int.TryParse(args[0], out var p) ? p : 8080;
			string resources = args.Length > 1 ? args[1] : FindResources();
			StandInServer server = StandInServer.Start(port, resources);
			// GAME_TUTORIAL_DONE=1: new accounts start past the tutorial, as the tests' player does.
			server.State.TutorialDone = Environment.GetEnvironmentVariable("GAME_TUTORIAL_DONE") == "1";
			// GAME_MIN_CLIENT_VERSION=19: the lowest client version served (the game is 18), so hi asks for an update.
			int.TryParse(Environment.GetEnvironmentVariable("GAME_MIN_CLIENT_VERSION"), out server.State.MinClientVersion);
			// GAME_START_GOLD, GAME_START_ELIXIR, GAME_START_GEMS, GAME_START_TROPHIES: what a new account starts with.
			Setting("GAME_START_GOLD", ref server.State.StartGold);
			Setting("GAME_START_ELIXIR", ref server.State.StartElixir);
			Setting("GAME_START_GEMS", ref server.State.StartGems);
			Setting("GAME_START_TROPHIES", ref server.State.StartTrophies);
			// GAME_TOURNAMENT_REWARD_IN=60: the clan tournament's rewards are handed out that many seconds after the start.
			if (long.TryParse(Environment.GetEnvironmentVariable("GAME_TOURNAMENT_REWARD_IN"), out var rewardIn))
				server.State.TournamentRewardTs = server.State.Now() + rewardIn;
			Thread.Sleep(Timeout.Infinite);
		}

		static void Setting(string name, ref int value)
		{
			if (int.TryParse(Environment.GetEnvironmentVariable(name), out var v)) value = v;
		}

		static string FindResources()
		{
			var dir = new DirectoryInfo(Directory.GetCurrentDirectory());
			while (dir != null)
			{
				if (File.Exists(Path.Combine(dir.FullName, "Game.sln"))) return Path.Combine(dir.FullName, "Resources");
				dir = dir.Parent;
			}
			return Path.Combine(Directory.GetCurrentDirectory(), "Resources");
		}
	}
}
