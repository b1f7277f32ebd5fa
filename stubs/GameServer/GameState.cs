// Stand-in for the game's server: the in-memory state the replies are computed from
// (players, their bases and armies, clans, chat, invites, fights and replays).
using System.Text.Json.Nodes;

namespace GameServer
{
	// A building, trap, decoration, obstacle, unit or spell of a player; each kind uses the fields it needs.
	public sealed class Item
	{
		public int Id, Type, Level, X, Y;
		public long BuildingTs, BoostTs, ProductionTs, CollectTs;
		public bool Destroyed, Armed = true, Queued, Donated;
		public int BarrackId, DonatedLevel;
		public Item Copy() { return (Item)MemberwiseClone(); }
	}

	public sealed class Research { public int Id; public int Level; public long EndTs; }

	public sealed class Achievement { public int Id, AchievementId, Stars, Progress, Claimed; }

	public sealed class Progress { public int Stars, Gold, Elixir, Rating; }

	public sealed class Player
	{
		public int Id;
		public string AuthKey = "", QuaravelId = "0", Name = "", Country = "US";
		public int Faction, Gold, Elixir, Gems, Exp, Level = 1, Trophies, League, TutorialStep, TutorialFinish;
		public long Shield, ClanRequestTs;
		public int ClanId, AttacksWon, DefencesWon, TroopsDonated, TroopsRecieved, FriendRequests, VerifiedOnRegister;
		public int FirstPurchase, QuaravelBonus, QuaravelDownloadBonus, QuaravelFirstBinded, RatingDelta, AdOffered;
		public bool Bot;
		public List<Item> Buildings = new List<Item>(), Traps = new List<Item>(), Decorations = new List<Item>(),
			Rubbish = new List<Item>(), Units = new List<Item>(), Spells = new List<Item>();
		public Dictionary<int, int> UnitLevels = new Dictionary<int, int>(), SpellLevels = new Dictionary<int, int>();
		public Research UnitResearch, SpellResearch;
		public List<Achievement> Achievements = new List<Achievement>();
		public List<Progress> Singleplayer = new List<Progress>();
		public Dictionary<int, long> ShieldCooldowns = new Dictionary<int, long>();
		public Fight CurrentFight;

		public int HqLevel { get { var hq = Buildings.FirstOrDefault(b => b.Type == 18); return hq == null ? 1 : Math.Max(1, hq.Level); } }
		public int UnitLevel(int type) { return UnitLevels.TryGetValue(type, out var l) ? l : 1; }
		public int SpellLevel(int type) { return SpellLevels.TryGetValue(type, out var l) ? l : 1; }
	}

	public sealed class Fight
	{
		public int Id, AttackerId, DefenderId, GoldGrabbed, ElixirGrabbed, AttackerDelta, DefenderDelta, Rating;
		public bool Finished, Revenged;
		public long Timestamp;
		public JsonObject AttackerModel, DefenderModel;
		public List<Item> DefenderBuildings, DefenderTraps, DefenderDecorations, DefenderUnits;
		public JsonArray AttackerUnits = new JsonArray(), AttackerSpells = new JsonArray();
	}

	public sealed class ClanMember { public int Id, UserId, Permission; public long JoinTs; }

	public sealed class ClanRecord { public int Id, UserId, Current, Total, Sys, RequestId; public string Message = ""; public long Ts; }

	public sealed class Clan
	{
		public int Id, LeaderId, EmblemShape, EmblemBack, EmblemImage, JoinType = 1, MinTrophies = -1, Faction, Capacity = 50;
		public string Name = "", Description = "", Location = "0", GroupId = "";
		public List<ClanMember> Members = new List<ClanMember>();
		public List<ClanRecord> Donations = new List<ClanRecord>(), Messages = new List<ClanRecord>(),
			Requests = new List<ClanRecord>(), Chat = new List<ClanRecord>();
	}

	public sealed class Invite { public int Id, ClanId, ReceiverId, SenderId; public string Message = ""; public long Ts; }

	public sealed class GameState
	{
		public readonly string ResourcesDir;
		public readonly StaticTable Static;
		public readonly Dictionary<int, Player> Players = new Dictionary<int, Player>();
		public readonly Dictionary<int, Clan> Clans = new Dictionary<int, Clan>();
		public readonly List<Invite> Invites = new List<Invite>();
		public readonly List<ClanRecord> GlobalChat = new List<ClanRecord>();
		public readonly Dictionary<int, Fight> Fights = new Dictionary<int, Fight>();
		public readonly Dictionary<int, JsonObject> EditedMaps = new Dictionary<int, JsonObject>();
		/// <summary>New accounts start past the tutorial (tutorial_finish 1), as one that finished it elsewhere.</summary>
		public bool TutorialDone;
		/// <summary>A client older than this gets "update required" (103) at hi.</summary>
		public int MinClientVersion;
		/// <summary>What a new account starts with.</summary>
		public int StartGold = 1000, StartElixir = 1000, StartGems = 500, StartTrophies;
		readonly Random random = new Random(7);
		int nextId = 1000;
		long lastChatTs;

		/// <summary>The clan tournament: its rewards are handed out at this time, then the next one starts.</summary>
		public int TournamentId = 1;
		public long TournamentRewardTs = 4102444800L;
		public bool TournamentRewarded;

		public GameState(string resourcesDir)
		{
			ResourcesDir = resourcesDir;
			Static = new StaticTable(Path.Combine(resourcesDir, "static.json"));
			SeedOpponents();
		}

		public int NewId() { return ++nextId; }
		public long Now() { return Reply.Now(); }

		// Chat records need distinct timestamps (the client ranks by them).
		public long ChatTs() { long t = Math.Max(Now(), lastChatTs + 1); lastChatTs = t; return t; }

		public int FileVersion(string name)
		{
			string file = Path.Combine(ResourcesDir, name);
			if (!File.Exists(file)) return 1;
			return (int)(new DateTimeOffset(File.GetLastWriteTimeUtc(file)).ToUnixTimeSeconds() / 60);
		}

		public Player Find(int id) { return Players.TryGetValue(id, out var p) ? p : null; }
		public Player FindByQuaravel(string qid) { return Players.Values.FirstOrDefault(p => !p.Bot && p.QuaravelId == qid && qid != "" && qid != "0"); }
		public Clan ClanOf(Player p) { return p != null && Clans.TryGetValue(p.ClanId, out var c) ? c : null; }

		// A fresh account: headquarters, clan castle (level 0, unbuilt), a gold mine, an elixir generator,
		// a builder's hut and some obstacles; a player's own also storages, walls, a trap, a decoration and the army's buildings.
		public Player NewPlayer(bool bot = false)
		{
			var p = new Player { Id = NewId(), AuthKey = Guid.NewGuid().ToString("N"), Gold = 1000, Elixir = 1000, Gems = 500, Bot = bot };
			if (!bot) { p.Gold = StartGold; p.Elixir = StartElixir; p.Gems = StartGems; p.Trophies = StartTrophies; }
			if (TutorialDone && !bot) p.TutorialFinish = 1;
			long now = Now();
			AddBuilding(p, 18, 1, 19, 19);
			AddBuilding(p, 19, 0, 25, 19);
			AddBuilding(p, 1, 1, 15, 19).ProductionTs = now;
			AddBuilding(p, 2, 1, 15, 23).ProductionTs = now;
			AddBuilding(p, 17, 1, 23, 25);
			if (!bot)
			{
				// Storages with room to collect into, a row of walls, a trap and a decoration.
				AddBuilding(p, 3, 1, 26, 12);
				AddBuilding(p, 4, 1, 30, 12);
				for (int w = 0; w < 3; w++) AddBuilding(p, 12, 1, 18 + w, 30);
				p.Traps.Add(new Item { Id = NewId(), Type = 1, Level = 1, X = 12, Y = 24, Armed = true });
				p.Decorations.Add(new Item { Id = NewId(), Type = 1, X = 8, Y = 14 });
				// The army's buildings: barracks, camp, laboratory (level 3, so spells can be researched) and spell factory.
				AddBuilding(p, 14, 1, 26, 28);
				AddBuilding(p, 13, 1, 6, 25);
				AddBuilding(p, 15, 3, 31, 24);
				AddBuilding(p, 16, 1, 18, 12);
			}
			int[][] spots = { new[] { 5, 6 }, new[] { 33, 8 }, new[] { 8, 32 }, new[] { 30, 34 }, new[] { 12, 12 }, new[] { 36, 20 }, new[] { 4, 20 }, new[] { 22, 5 } };
			var types = Static.Rubbishes().Select(r => StaticTable.I(r, "id")).ToList();
			if (types.Count == 0) types.Add(1);
			for (int i = 0; i < spots.Length; i++)
				p.Rubbish.Add(new Item { Id = NewId(), Type = types[i % types.Count], X = spots[i][0], Y = spots[i][1] });
			Players[p.Id] = p;
			return p;
		}

		public Item AddBuilding(Player p, int type, int level, int x, int y)
		{
			var b = new Item { Id = NewId(), Type = type, Level = level, X = x, Y = y };
			p.Buildings.Add(b);
			return b;
		}

		void SeedOpponents()
		{
			string[] names = { "Harbor Fox", "Jade Lotus", "Iron Gull", "Silent Reed" };
			for (int i = 0; i < names.Length; i++)
			{
				var p = NewPlayer(true);
				p.Name = names[i];
				p.Faction = i % 2 == 0 ? 1 : 2;
				p.TutorialFinish = 1;
				p.Trophies = 120 + i * 90;
				p.League = Static.LeagueFor(p.Trophies);
				p.Gold = 4000 + i * 1500;
				p.Elixir = 3500 + i * 1500;
				p.Level = 3 + i;
				p.Exp = 10 * i;
				p.QuaravelId = (900000 + p.Id).ToString();
				p.AttacksWon = 3 + i; p.DefencesWon = i;
				AddBuilding(p, 3, 1, 12, 14);
				AddBuilding(p, 4, 1, 26, 14);
				AddBuilding(p, 5, 1, 18, 12);
				AddBuilding(p, 6, 1, 22, 28);
				AddBuilding(p, 13, 1, 10, 27);
				AddBuilding(p, 14, 1, 30, 26);
				for (int w = 0; w < 6; w++) AddBuilding(p, 12, 1, 17 + w, 17);
				p.Traps.Add(new Item { Id = NewId(), Type = 1, Level = 1, X = 20, Y = 30, Armed = true });
				p.Decorations.Add(new Item { Id = NewId(), Type = 1, X = 8, Y = 8 });
				p.Buildings.First(b => b.Type == 19).Level = 1;
				p.Units.Add(new Item { Id = NewId(), Type = 1, Donated = true, DonatedLevel = 1 });
			}
			// One open clan of two of them, with a leader broadcast and a chat line; an invite-only clan;
			// a clan with room for its leader only, full.
			var bots = Players.Values.ToList();
			var clan = NewClan(bots[0], "Sea Wolves", "Open to all captains", 1);
			AddMember(clan, bots[1], 1);
			clan.Chat.Add(new ClanRecord { Id = NewId(), UserId = bots[1].Id, Message = "Welcome aboard!", Ts = ChatTs() });
			clan.Messages.Add(new ClanRecord { Id = NewId(), UserId = bots[0].Id, Message = "Attack twice a day.", Ts = ChatTs() });
			NewClan(bots[2], "Jade Garden", "Quiet builders", 2).JoinType = 2;
			NewClan(bots[3], "Iron Tide", "Full crew", 1).Capacity = 1;
			GlobalChat.Add(new ClanRecord { Id = NewId(), UserId = bots[3].Id, Message = "Hello everyone", Ts = ChatTs() });
			GlobalChat.Add(new ClanRecord { Id = NewId(), UserId = bots[0].Id, Message = "Looking for clan members", Ts = ChatTs() });
		}

		public Clan NewClan(Player leader, string name, string description, int faction)
		{
			var c = new Clan { Id = NewId(), Name = name, Description = description, LeaderId = leader.Id, Faction = faction,
				GroupId = "group" + leader.Id, EmblemShape = 1, EmblemBack = 1, EmblemImage = 1 };
			Clans[c.Id] = c;
			AddMember(c, leader, 4);
			return c;
		}

		public ClanMember AddMember(Clan c, Player p, int permission)
		{
			var m = new ClanMember { Id = NewId(), UserId = p.Id, Permission = permission, JoinTs = Now() };
			c.Members.Add(m);
			p.ClanId = c.Id;
			return m;
		}

		public void RemoveMember(Clan c, Player p)
		{
			c.Members.RemoveAll(m => m.UserId == p.Id);
			p.ClanId = 0;
			if (c.Members.Count == 0) Clans.Remove(c.Id);
			else if (c.LeaderId == p.Id)
			{
				var next = c.Members.OrderByDescending(m => m.Permission).First();
				next.Permission = 4;
				c.LeaderId = next.UserId;
			}
		}

		// ---- derived values ----

		public int Capacity(Player p, string key)
		{
			int total = 0;
			foreach (var b in p.Buildings)
			{
				if (b.Type != 18 && b.Type != 3 && b.Type != 4) continue;
				if (b.Level < 1) continue;
				total += StaticTable.I(Static.BuildingLevel(b.Type, b.Level), key);
			}
			return Math.Max(total, 1000);
		}

		public int TotalBuilders(Player p) { return Math.Max(1, p.Buildings.Count(b => b.Type == 17 && b.Level >= 1)); }

		public int BusyBuilders(Player p)
		{
			long now = Now();
			return p.Buildings.Count(b => b.Type != 17 && b.BuildingTs > 0) + p.Traps.Count(t => t.BuildingTs > now) + p.Rubbish.Count(r => r.CollectTs > 0);
		}

		public int FreeBuilders(Player p) { return Math.Max(0, TotalBuilders(p) - BusyBuilders(p)); }

		public static int ExpForLevel(int level) { return 30 + level * 20; }

		public void AddExp(Player p, int exp)
		{
			p.Exp += exp;
			while (p.Exp >= ExpForLevel(p.Level)) { p.Exp -= ExpForLevel(p.Level); p.Level++; }
		}

		public void AddGold(Player p, int gold) { p.Gold = Math.Clamp(p.Gold + gold, 0, Math.Max(p.Gold, Capacity(p, "capacity_gold"))); }
		public void AddElixir(Player p, int elixir) { p.Elixir = Math.Clamp(p.Elixir + elixir, 0, Math.Max(p.Elixir, Capacity(p, "capacity_elixir"))); }

		// Traps have no finish command: the client arms them when the timer ends.
		public void Settle(Player p)
		{
			long now = Now();
			foreach (var t in p.Traps)
				if (t.Level == 0 && t.BuildingTs > 0 && t.BuildingTs <= now) { t.Level = 1; t.BuildingTs = 0; t.Armed = true; }
			if (p.UnitResearch != null && p.UnitResearch.EndTs <= now) { p.UnitLevels[p.UnitResearch.Id] = p.UnitResearch.Level; p.UnitResearch = null; }
			if (p.SpellResearch != null && p.SpellResearch.EndTs <= now) { p.SpellLevels[p.SpellResearch.Id] = p.SpellResearch.Level; p.SpellResearch = null; }
			p.League = Static.LeagueFor(p.Trophies);
		}

		// Achievement progress: a row per static achievement, stars from its three conditions.
		public JsonArray Progress(Player p, int achievementId, int progress)
		{
			var changed = new JsonArray();
			var stat = Static.Achievement(achievementId);
			if (stat == null) return changed;
			var a = p.Achievements.FirstOrDefault(x => x.AchievementId == achievementId);
			if (a == null) { a = new Achievement { Id = NewId(), AchievementId = achievementId }; p.Achievements.Add(a); }
			a.Progress = Math.Max(a.Progress, progress);
			int stars = 0;
			for (int n = 1; n <= 3; n++)
				if (a.Progress >= StaticTable.I(stat, "condition_" + n)) stars = n;
			a.Stars = Math.Max(a.Stars, stars);
			changed.Add(AchievementJson(a));
			return changed;
		}

		// ---- JSON views ----

		public JsonObject UserData(Player p)
		{
			return new JsonObject
			{
				["id"] = p.Id, ["quaravel_id"] = long.TryParse(p.QuaravelId, out var q) ? q : 0, ["name"] = p.Name,
				["tutorial_step"] = p.TutorialStep, ["tutorial_finish"] = p.TutorialFinish, ["country"] = p.Country,
				["faction"] = p.Faction, ["user_clan_request_timestamp"] = p.ClanRequestTs, ["clan_id"] = p.ClanId,
				["gold"] = p.Gold, ["total_gold"] = Capacity(p, "capacity_gold"), ["elixir"] = p.Elixir,
				["total_elixir"] = Capacity(p, "capacity_elixir"), ["gems"] = p.Gems, ["trophies"] = p.Trophies,
				["trophies_league"] = p.Trophies, ["league"] = p.League, ["shield"] = p.Shield, ["exp"] = p.Exp,
				["total_exp"] = ExpForLevel(p.Level), ["level"] = p.Level, ["attacks_won"] = p.AttacksWon,
				["defences_won"] = p.DefencesWon, ["troops_donated"] = p.TroopsDonated, ["troops_recieved"] = p.TroopsRecieved,
				["builders"] = FreeBuilders(p), ["total_builders"] = TotalBuilders(p), ["friends_request_count"] = p.FriendRequests,
				["first_purchase"] = p.FirstPurchase, ["verified_on_register"] = p.VerifiedOnRegister,
				["is_quaravel_bonus_recieved"] = p.QuaravelBonus, ["is_quaravel_download_bonus_recieved"] = p.QuaravelDownloadBonus,
				["is_quaravel_first_binded"] = p.QuaravelFirstBinded
			};
		}

		// The partial update of §3.2 (absolute values).
		public JsonObject UserModel(Player p)
		{
			return new JsonObject
			{
				["gems"] = p.Gems, ["gold"] = p.Gold, ["total_gold"] = Capacity(p, "capacity_gold"), ["elixir"] = p.Elixir,
				["total_elixir"] = Capacity(p, "capacity_elixir"), ["exp"] = p.Exp, ["total_exp"] = ExpForLevel(p.Level),
				["builders"] = FreeBuilders(p), ["total_builders"] = TotalBuilders(p), ["level"] = p.Level,
				["league"] = p.League, ["shield"] = p.Shield
			};
		}

		public JsonObject BuildingJson(Item b, bool full = true)
		{
			var o = new JsonObject { ["id"] = b.Id, ["building_id"] = b.Type, ["level"] = b.Level, ["position_x"] = b.X, ["position_y"] = b.Y,
				["building_timestamp"] = b.BuildingTs, ["production_timestamp"] = b.ProductionTs };
			if (full)
			{
				if (b.BoostTs > 0) o["boost_timestamp"] = b.BoostTs;
				o["is_destroyed"] = b.Destroyed ? "1" : "0";
			}
			return o;
		}

		public JsonObject TrapJson(Item t)
		{
			return new JsonObject { ["id"] = t.Id, ["trap_id"] = t.Type, ["position_x"] = t.X, ["position_y"] = t.Y,
				["is_armed"] = t.Armed ? 1 : 0, ["level"] = t.Level, ["building_timestamp"] = t.BuildingTs };
		}

		public JsonObject DecorationJson(Item d) { return new JsonObject { ["id"] = d.Id, ["decoration_id"] = d.Type, ["position_x"] = d.X, ["position_y"] = d.Y }; }

		public JsonObject RubbishJson(Item r)
		{
			var o = new JsonObject { ["id"] = r.Id, ["rubbish_id"] = r.Type, ["position_x"] = r.X, ["position_y"] = r.Y };
			if (r.CollectTs > 0) o["collect_timestamp"] = r.CollectTs;
			return o;
		}

		public JsonObject UnitJson(Item u)
		{
			var o = new JsonObject { ["id"] = u.Id, ["unit_id"] = u.Type, ["production_barrack_id"] = u.Queued ? u.BarrackId : 0,
				["is_donated"] = u.Donated ? 1 : 0, ["donated_level"] = u.DonatedLevel };
			if (u.Queued) o["production_timestamp"] = u.ProductionTs;
			return o;
		}

		public JsonObject SpellJson(Item s)
		{
			var o = new JsonObject { ["id"] = s.Id, ["spell_id"] = s.Type };
			if (s.Queued) o["production_timestamp"] = s.ProductionTs;
			return o;
		}

		public static JsonObject AchievementJson(Achievement a)
		{
			return new JsonObject { ["id"] = a.Id, ["achievment_id"] = a.AchievementId, ["stars_gained"] = a.Stars, ["progress"] = a.Progress, ["is_claimed"] = a.Claimed };
		}

		static JsonArray Arr(IEnumerable<JsonNode> items) { var a = new JsonArray(); foreach (var i in items) a.Add(i); return a; }

		public JsonArray Researches(Player p)
		{
			var list = new JsonArray();
			foreach (var kv in p.UnitLevels) if (p.UnitResearch == null || p.UnitResearch.Id != kv.Key) list.Add(new JsonObject { ["unit_id"] = kv.Key, ["level"] = kv.Value, ["production_timestamp"] = 0 });
			foreach (var kv in p.SpellLevels) if (p.SpellResearch == null || p.SpellResearch.Id != kv.Key) list.Add(new JsonObject { ["spell_id"] = kv.Key, ["level"] = kv.Value, ["production_timestamp"] = 0 });
			if (p.UnitResearch != null) list.Add(new JsonObject { ["unit_id"] = p.UnitResearch.Id, ["level"] = p.UnitResearch.Level, ["production_timestamp"] = p.UnitResearch.EndTs });
			if (p.SpellResearch != null) list.Add(new JsonObject { ["spell_id"] = p.SpellResearch.Id, ["level"] = p.SpellResearch.Level, ["production_timestamp"] = p.SpellResearch.EndTs });
			return list;
		}

		// §3.1: the own game state.
		public JsonObject Gamestate(Player p)
		{
			Settle(p);
			var sp = new JsonArray();
			foreach (var s in p.Singleplayer) sp.Add(new JsonObject { ["stars"] = s.Stars, ["gold"] = s.Gold, ["elixir"] = s.Elixir, ["rating"] = s.Rating });
			var cooldowns = new JsonArray();
			foreach (var kv in p.ShieldCooldowns) cooldowns.Add(new JsonObject { ["shield_id"] = kv.Key, ["timestamp"] = kv.Value });
			return new JsonObject
			{
				["user_data"] = UserData(p),
				["user_model"] = UserData(p),
				["clan_tournament"] = new JsonObject { ["id"] = TournamentId, ["rewarding_timestamp"] = TournamentRewardTs, ["is_rewarded"] = TournamentRewarded },
				["user_shields_cooldowns"] = cooldowns,
				["user_singleplayer"] = sp,
				["user_buildings"] = Arr(p.Buildings.Select(b => BuildingJson(b))),
				["user_traps"] = Arr(p.Traps.Select(TrapJson)),
				["user_decorations"] = Arr(p.Decorations.Select(DecorationJson)),
				["user_rubbish"] = Arr(p.Rubbish.Select(RubbishJson)),
				["user_units"] = Arr(p.Units.Select(UnitJson)),
				["user_researches"] = Researches(p),
				["user_spells"] = Arr(p.Spells.Select(SpellJson)),
				["user_achievments"] = Arr(p.Achievements.Select(AchievementJson))
			};
		}

		// §3.5: a player as an opponent (positions as integers).
		public JsonObject OpponentModel(Player o)
		{
			Settle(o);
			var um = new JsonObject
			{
				["quaravel_id"] = o.QuaravelId, ["id"] = o.Id, ["league"] = o.League, ["faction"] = o.Faction, ["name"] = o.Name,
				["gold"] = o.Gold, ["total_gold"] = Capacity(o, "capacity_gold"), ["elixir"] = o.Elixir, ["total_elixir"] = Capacity(o, "capacity_elixir"),
				["trophies"] = o.Trophies, ["builders"] = FreeBuilders(o), ["total_builders"] = TotalBuilders(o), ["shield"] = o.Shield,
				["exp"] = o.Exp, ["total_exp"] = ExpForLevel(o.Level), ["level"] = o.Level
			};
			var model = new JsonObject
			{
				["user_model"] = um,
				["user_buildings"] = Arr(o.Buildings.Select(b => BuildingJson(b, false))),
				["user_rubbish"] = Arr(o.Rubbish.Select(r => new JsonObject { ["id"] = r.Id, ["rubbish_id"] = r.Type, ["position_x"] = r.X, ["position_y"] = r.Y })),
				["user_traps"] = Arr(o.Traps.Select(TrapJson)),
				["user_decorations"] = Arr(o.Decorations.Select(DecorationJson)),
				["user_units"] = Arr(o.Units.Where(u => u.Donated).Select(u => new JsonObject { ["id"] = u.Id, ["unit_id"] = u.Type, ["is_donated"] = 1, ["donated_level"] = Math.Max(1, u.DonatedLevel) }))
			};
			var clan = ClanOf(o);
			if (clan != null) model["user_clan_model"] = ClanModel(clan);
			return model;
		}

		// §3.6: a visited base.
		public JsonObject VisitState(Player o)
		{
			Settle(o);
			var clan = ClanOf(o);
			var um = new JsonObject
			{
				["id"] = o.Id, ["quaravel_id"] = o.QuaravelId, ["name"] = o.Name, ["faction"] = o.Faction, ["exp"] = o.Exp,
				["total_exp"] = ExpForLevel(o.Level), ["level"] = o.Level, ["gold"] = o.Gold, ["elixir"] = o.Elixir,
				["total_gold"] = Capacity(o, "capacity_gold"), ["total_elixir"] = Capacity(o, "capacity_elixir"), ["trophies"] = o.Trophies,
				["league"] = o.League, ["clan_name"] = clan?.Name ?? "", ["clan_emblem_back"] = clan?.EmblemBack ?? 0,
				["clan_emblem_shape"] = clan?.EmblemShape ?? 0, ["clan_emblem_image"] = clan?.EmblemImage ?? 0, ["shield"] = o.Shield,
				["builders"] = FreeBuilders(o), ["total_builders"] = TotalBuilders(o)
			};
			return new JsonObject
			{
				["user_model"] = um,
				// A visited base's destroyed flag goes as a number, which the client also reads.
				["user_buildings"] = Arr(o.Buildings.Select(b => { var j = BuildingJson(b); j["is_destroyed"] = b.Destroyed ? 1 : 0; return j; })),
				["user_decorations"] = Arr(o.Decorations.Select(DecorationJson)),
				["user_traps"] = Arr(o.Traps.Select(TrapJson)),
				["user_rubbish"] = Arr(o.Rubbish.Select(RubbishJson)),
				["user_units"] = Arr(o.Units.Where(u => !u.Queued).Select(UnitJson))
			};
		}

		// §3.11: a player card / leaderboard entry.
		public JsonObject Card(Player p, bool withAchievements = false)
		{
			var clan = ClanOf(p);
			var o = new JsonObject
			{
				["id"] = p.Id, ["name"] = p.Name, ["level"] = p.Level, ["quaravel_id"] = p.QuaravelId, ["league"] = p.League,
				["trophies"] = p.Trophies, ["rating_period_delta"] = p.RatingDelta, ["attacks_won"] = p.AttacksWon,
				["defences_won"] = p.DefencesWon, ["troops_donated"] = p.TroopsDonated, ["troops_recieved"] = p.TroopsRecieved,
				["clan_id"] = p.ClanId, ["clan_name"] = clan?.Name ?? "", ["faction"] = p.Faction,
				["clan_emblem_shape"] = clan?.EmblemShape ?? 0, ["clan_emblem_back"] = clan?.EmblemBack ?? 0, ["clan_emblem_image"] = clan?.EmblemImage ?? 0
			};
			if (withAchievements) o["user_achievments"] = Arr(p.Achievements.Select(AchievementJson));
			return o;
		}

		// §3.9
		public JsonObject ClanModel(Clan c)
		{
			int trophies = c.Members.Count == 0 ? 0 : (int)c.Members.Select(m => Find(m.UserId)?.Trophies ?? 0).Average();
			return new JsonObject
			{
				["id"] = c.Id, ["name"] = c.Name, ["description"] = c.Description, ["leader_id"] = c.LeaderId,
				["current_members"] = c.Members.Count, ["total_members"] = c.Capacity, ["members_count"] = c.Members.Count,
				["emblem_shape"] = c.EmblemShape, ["emblem_back"] = c.EmblemBack, ["emblem_image"] = c.EmblemImage,
				["location"] = c.Location, ["join_type"] = c.JoinType, ["join_min_trophies"] = c.MinTrophies,
				["average_trophies"] = trophies, ["trophies"] = trophies, ["faction"] = c.Faction, ["group_id"] = c.GroupId, ["delta"] = 0
			};
		}

		public JsonArray ClanMembers(Clan c)
		{
			var list = new JsonArray();
			foreach (var m in c.Members)
			{
				var p = Find(m.UserId);
				if (p == null) continue;
				list.Add(new JsonObject
				{
					["id"] = m.Id, ["clan_id"] = c.Id, ["user_id"] = m.UserId, ["permission"] = m.Permission, ["join_timestamp"] = m.JoinTs, ["delta"] = 0,
					["user_model"] = new JsonObject { ["league"] = p.League, ["level"] = p.Level, ["name"] = p.Name, ["trophies"] = p.Trophies,
						["troops_donated"] = p.TroopsDonated, ["troops_recieved"] = p.TroopsRecieved, ["faction"] = p.Faction, ["quaravel_id"] = p.QuaravelId }
				});
			}
			return list;
		}

		public JsonArray ClanDonations(Clan c)
		{
			return Arr(c.Donations.Select(d => new JsonObject { ["id"] = d.Id, ["user_id"] = d.UserId, ["message"] = d.Message, ["donated_current"] = d.Current, ["donated_total"] = d.Total }));
		}

		public JsonArray ClanRequests(Clan c)
		{
			var list = new JsonArray();
			if (c == null) return list;
			foreach (var r in c.Requests.OrderByDescending(r => r.Ts))
			{
				var u = Find(r.UserId);
				list.Add(new JsonObject { ["id"] = r.Id, ["message"] = r.Message, ["timestamp"] = r.Ts, ["user_name"] = u?.Name ?? "",
					["user_league"] = u?.League ?? 0, ["user_quaravel_id"] = u?.QuaravelId ?? "0" });
			}
			return list;
		}

		public JsonObject ChatLine(ClanRecord r)
		{
			var u = Find(r.UserId);
			var clan = ClanOf(u);
			return new JsonObject
			{
				["id"] = r.Id, ["timestamp"] = r.Ts, ["user_id"] = r.UserId, ["user_name"] = u?.Name ?? "", ["message"] = r.Message,
				["clan_id"] = clan?.Id ?? 0, ["clan_name"] = clan?.Name ?? "", ["clan_emblem_shape"] = clan?.EmblemShape ?? 0,
				["clan_emblem_back"] = clan?.EmblemBack ?? 0, ["clan_emblem_image"] = clan?.EmblemImage ?? 0, ["sys_message"] = r.Sys,
				["user_league"] = u?.League ?? 0, ["requests"] = r.RequestId != 0 ? 1 : 0, ["user_faction"] = u?.Faction ?? 0
			};
		}
	}
}
