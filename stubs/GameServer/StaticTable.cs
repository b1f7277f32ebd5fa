// Stand-in for the game's server: reads Resources/static.json for costs, times and capacities.
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed class StaticTable
	{
		readonly JsonNode root;

		public StaticTable(string file)
		{
			root = File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file)) : new JsonObject();
		}

		JsonArray Section(string name) { return root[name] as JsonArray ?? new JsonArray(); }

		public static int I(JsonNode node, string key)
		{
			var v = node?[key];
			if (v == null) return 0;
			try { return (int)v.GetValue<double>(); } catch (Exception) { }
			int.TryParse(v.ToString(), out var i);
			return i;
		}

		JsonNode ById(string section, int id) { return Section(section).FirstOrDefault(n => I(n, "id") == id); }

		public JsonNode Building(int type) { return ById("buildings", type); }
		public JsonNode Trap(int type) { return ById("traps", type); }
		public JsonNode Unit(int type) { return ById("units", type); }
		public JsonNode Spell(int type) { return ById("spells", type); }
		public JsonNode Rubbish(int type) { return ById("rubbish", type); }
		public JsonNode Decoration(int type) { return ById("decorations", type); }
		public JsonNode Shield(int id) { return ById("shields", id); }
		public JsonNode Achievement(int id) { return ById("achievments", id); }
		public IEnumerable<JsonNode> Achievements() { return Section("achievments"); }
		public IEnumerable<JsonNode> Leagues() { return Section("league"); }
		public IEnumerable<JsonNode> Rubbishes() { return Section("rubbish"); }

		static JsonNode At(JsonNode node, string list, int index)
		{
			var arr = node?[list] as JsonArray;
			if (arr == null || arr.Count == 0) return null;
			if (index < 0) index = 0;
			if (index >= arr.Count) return null;
			return arr[index];
		}

		// Data of building level L (clan castle 19 is offset: upgrades[L] = level L); null past the last level.
		public JsonNode BuildingLevel(int type, int level)
		{
			return At(Building(type), "upgrades", type == 19 ? level : level - 1);
		}

		public JsonNode TrapLevel(int type, int level) { return At(Trap(type), "upgrades", level - 1); }

		public JsonNode UnitLevel(int type, int level)
		{
			var arr = Unit(type)?["upgrades"] as JsonArray;
			return arr?.FirstOrDefault(n => I(n, "level") == level);
		}

		public JsonNode SpellLevel(int type, int level) { return At(Spell(type), "upgrades", level - 1); }

		public int MatchCost(int hqLevel)
		{
			var arr = Section("match_costs");
			if (arr.Count == 0) return 0;
			return I(arr[Math.Clamp(hqLevel - 1, 0, arr.Count - 1)], "condition_gold");
		}

		public int LeagueFor(int trophies)
		{
			int league = 0;
			foreach (var l in Leagues())
				if (trophies >= I(l, "border_bottom")) league = Math.Max(league, I(l, "id"));
			return league;
		}

		public int AllowedCount(int hqLevel, int type)
		{
			var cond = Building(type)?["conditions"] as JsonArray;
			if (cond == null || cond.Count == 0) return 0;
			return I(cond[Math.Clamp(hqLevel - 1, 0, cond.Count - 1)], "count");
		}
	}
}
