// Stand-in for the game's server: dispatch of cmd_id to the command handlers (protocol.md section 2)
// and the helpers they share.
using System.Text.Json.Nodes;

namespace GameServer
{
	// A request the state makes impossible: answered as {"status":"error","id":..,"description":..}.
	public sealed class Fail : Exception
	{
		public readonly int Id;
		public Fail(int id, string description) : base(description) { Id = id; }
	}

	public sealed partial class Commands
	{
		readonly GameState state;
		readonly StaticTable data;
		readonly string baseUrl;
		readonly Dictionary<string, Func<Request, JsonObject>> handlers = new Dictionary<string, Func<Request, JsonObject>>();

		public GameState State { get { return state; } }

		public Commands(GameState state, string baseUrl)
		{
			this.state = state;
			data = state.Static;
			this.baseUrl = baseUrl;
			RegisterSession();
			RegisterBase();
			RegisterArmy();
			RegisterFights();
			RegisterClans();
			RegisterLists();
		}

		public string Run(string cmd, Dictionary<string, string> fields)
		{
			var request = new Request(cmd, fields);
			JsonObject reply;
			try
			{
				if (handlers.TryGetValue(cmd, out var handler)) reply = handler(request);
				else reply = Reply.Error(1, "unknown command " + cmd);
			}
			catch (Fail f) { reply = Reply.Error(f.Id, f.Message); }
			return Reply.Text(reply);
		}

		// ---- shared helpers ----

		Player Me(Request r)
		{
			var p = state.Find(r.Int("user_id"));
			if (p == null || p.Bot) throw new Fail(203, "unknown user");
			state.Settle(p);
			return p;
		}

		JsonObject Ok(Player p)
		{
			var reply = Reply.Ok();
			if (p != null) reply["user_model"] = state.UserModel(p);
			return reply;
		}

		static Item Get(List<Item> list, int id, string what)
		{
			var item = list.FirstOrDefault(i => i.Id == id);
			if (item == null) throw new Fail(215, "unknown " + what + " " + id);
			return item;
		}

		// Pays a price: 205 gold, 206 elixir, 224 gems when short.
		void Pay(Player p, int gold, int elixir, int gems = 0)
		{
			if (gold > p.Gold) throw new Fail(205, "not enough gold");
			if (elixir > p.Elixir) throw new Fail(206, "not enough elixir");
			if (gems > p.Gems) throw new Fail(224, "not enough gems");
			p.Gold -= gold; p.Elixir -= elixir; p.Gems -= gems;
		}

		void PayGems(Player p, int gems)
		{
			if (gems > p.Gems) throw new Fail(224, "not enough gems");
			p.Gems -= gems;
		}

		// Gems to finish a job with this many seconds left (one gem a minute, at least one).
		static int GemsFor(long secondsLeft) { return secondsLeft <= 0 ? 0 : (int)Math.Max(1, (secondsLeft + 59) / 60); }

		static long Left(long finish, long now) { return Math.Max(0, finish - now); }

		// A finish sent a little early is accepted (the client's clock runs on its own between replies).
		const int Leeway = 3;
		static bool Due(long finish, long now) { return finish <= now + Leeway; }

		void RequireFreeBuilder(Player p)
		{
			if (state.FreeBuilders(p) <= 0) throw new Fail(204, "no free builder");
		}

		static JsonArray Arr(IEnumerable<JsonNode> items) { var a = new JsonArray(); foreach (var i in items) a.Add(i); return a; }
	}
}
