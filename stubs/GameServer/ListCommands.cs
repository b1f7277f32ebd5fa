// Stand-in for the game's server: leaderboards, shop, platform account and editor commands
// (protocol.md 2.9 to 2.12).
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class Commands
	{
		/// <summary>
		/// Registers handlers for leaderboard, shop, platform-account and map-editor commands. Each
		/// handler takes a Request, fetches the caller with Me (Authed also compares the auth key),
		/// reads and changes the in-memory state, and returns a JSON reply or throws Fail with an
		/// error code. Player leaderboards list the top 100 by trophies, filtered by faction or
		/// league, while clan boards sort every matching clan with no cap. Shop purchases call
		/// PayGems before granting a shield or filling storage. Binding a platform id takes it from
		/// another player only when forced. Editor saves parse semicolon-separated entries of
		/// comma-separated numbers into numbered JSON lists stored in EditedMaps.
		/// </summary>
		void RegisterLists()
		{
			handlers["leaderboards_user_get"] = r => { Me(r); return Leaders(p => true); };
			handlers["leaderboards_user_getpirates"] = r => { Me(r); return Leaders(p => p.Faction == 1); };
			handlers["leaderboards_user_getninja"] = r => { Me(r); return Leaders(p => p.Faction == 2); };
			handlers["leaderboards_user_getleague"] = LeadersLeague;
			handlers["leaderboards_user_getquaravel"] = r => Leaders(p => true);
			handlers["leaderboards_clan_get"] = r => { Authed(r); return ClanLeaders(c => true); };
			handlers["leaderboards_clan_getpirates"] = r => { Authed(r); return ClanLeaders(c => c.Faction == 1); };
			handlers["leaderboards_clan_getninja"] = r => { Authed(r); return ClanLeaders(c => c.Faction == 2); };

			handlers["purchase_shop_shield"] = ShopShield;
			handlers["purchase_shop_gold"] = r => ShopResource(r, true);
			handlers["purchase_shop_elixir"] = r => ShopResource(r, false);

			handlers["quaravel_bind"] = r => Bind(r, false);
			handlers["quaravel_bindforce"] = r => Bind(r, true);
			handlers["quaravel_verify"] = Verify;
			handlers["quaravel_downloadbonus"] = DownloadBonus;
			handlers["quaravel_getuser"] = GetQuaravelUser;
			handlers["user_context"] = UserContext;
			handlers["quaravel_parsefriends"] = ParseFriends;
			handlers["quaravel_increasefriendrequestcount"] = r => { var p = Me(r); p.FriendRequests += Math.Max(1, r.Int("requests")); return Reply.Ok(); };

			handlers["editor_save_singleplayer"] = EditorSave;
		}

		// ---- leaderboards ----

		// A signed-in player with his own auth key (error 1 otherwise).
		Player Authed(Request r)
		{
			var p = Me(r);
			if (r.Str("auth_key") != p.AuthKey) throw new Fail(1, "wrong auth key");
			return p;
		}

		JsonObject Leaders(Func<Player, bool> filter)
		{
			var reply = Reply.Ok();
			reply["leaderboards"] = Arr(state.Players.Values.Where(filter).OrderByDescending(p => p.Trophies).Take(100).Select(p => state.Card(p)));
			return reply;
		}

		JsonObject LeadersLeague(Request r)
		{
			var me = state.Find(r.Int("user_id"));
			if (me == null) throw new Fail(215, "unknown user");
			return Leaders(p => p.League == me.League);
		}

		JsonObject ClanLeaders(Func<Clan, bool> filter)
		{
			var reply = Reply.Ok();
			reply["clans_list"] = Arr(state.Clans.Values.Where(filter).Select(c => state.ClanModel(c))
				.OrderByDescending(c => StaticTable.I(c, "trophies")));
			return reply;
		}

		// ---- shop ----

		JsonObject ShopShield(Request r)
		{
			var p = Me(r);
			int id = r.Int("shield_id");
			var shield = data.Shield(id);
			if (shield == null) throw new Fail(215, "unknown shield " + id);
			long now = state.Now();
			if (p.ShieldCooldowns.TryGetValue(id, out var until) && until > now) throw new Fail(1, "this shield is cooling down");
			PayGems(p, StaticTable.I(shield, "cost"));
			p.Shield = Math.Max(p.Shield, now) + StaticTable.I(shield, "duration");
			p.ShieldCooldowns[id] = now + StaticTable.I(shield, "cooldown");
			var reply = Ok(p);
			reply["user_shield_cooldown_model"] = new JsonObject { ["timestamp"] = p.ShieldCooldowns[id] };
			return reply;
		}

		JsonObject ShopResource(Request r, bool gold)
		{
			var p = Me(r);
			int percent = Math.Clamp(r.Int("percent"), 1, 100);
			int capacity = state.Capacity(p, gold ? "capacity_gold" : "capacity_elixir");
			int current = gold ? p.Gold : p.Elixir;
			int amount = Math.Max(0, Math.Min(capacity - current, capacity * percent / 100));
			if (amount == 0) throw new Fail(1, "storages are full");
			PayGems(p, Math.Max(1, (amount + 99) / 100));
			if (gold) p.Gold += amount; else p.Elixir += amount;
			return Ok(p);
		}

		// ---- platform account ----

		JsonObject Bind(Request r, bool force)
		{
			var p = Me(r);
			string qid = r.Str("quaravel_id").Trim();
			if (qid.Length == 0 || qid == "0") throw new Fail(1, "no platform id");
			var owner = state.FindByQuaravel(qid);
			if (owner != null && owner != p)
			{
				if (!force) throw new Fail(240, "this platform account belongs to another player");
				owner.QuaravelId = "0";
			}
			p.QuaravelId = qid;
			p.QuaravelFirstBinded = 1;
			return Reply.Ok();
		}

		JsonObject Verify(Request r)
		{
			var p = Me(r);
			var reply = Reply.Ok();
			if (p.QuaravelBonus == 0)
			{
				p.QuaravelBonus = 1;
				p.Gems += 100;
				var cc = p.Buildings.FirstOrDefault(b => b.Type == 19);
				if (cc != null)
				{
					cc.Level = Math.Max(1, cc.Level);
					reply["user_building_model"] = new JsonObject { ["id"] = cc.Id, ["building_id"] = 19, ["level"] = cc.Level };
				}
			}
			reply["user_model"] = new JsonObject { ["gems"] = p.Gems };
			return reply;
		}

		JsonObject DownloadBonus(Request r)
		{
			var p = Me(r);
			if (p.QuaravelDownloadBonus == 0) { p.QuaravelDownloadBonus = 1; p.Gems += 50; }
			var reply = Reply.Ok();
			reply["user_model"] = new JsonObject { ["gems"] = p.Gems };
			return reply;
		}

		JsonObject GetQuaravelUser(Request r)
		{
			Me(r);
			string qid = r.Str("quaravel_id").Trim();
			var other = state.Players.Values.FirstOrDefault(p => p.QuaravelId == qid && qid != "0");
			if (other == null) throw new Fail(215, "unknown platform user");
			var reply = Reply.Ok();
			reply["user_model"] = new JsonObject { ["id"] = other.Id, ["level"] = other.Level, ["name"] = other.Name, ["trophies"] = other.Trophies,
				["attacks_won"] = other.AttacksWon, ["defences_won"] = other.DefencesWon, ["rating_period_delta"] = other.RatingDelta };
			return reply;
		}

		JsonObject UserContext(Request r)
		{
			Me(r);
			string qid = r.Str("quaravel_id").Trim();
			var other = state.Players.Values.FirstOrDefault(p => p.QuaravelId == qid && qid != "0");
			if (other == null) throw new Fail(215, "unknown user");
			var reply = Reply.Ok();
			reply["user_model"] = new JsonObject { ["id"] = other.Id, ["clan_id"] = other.ClanId };
			return reply;
		}

		JsonObject ParseFriends(Request r)
		{
			Me(r);
			var ids = r.Str("friends").Split(':', StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToHashSet();
			var reply = Reply.Ok();
			reply["friends"] = Arr(state.Players.Values.Where(p => ids.Contains(p.QuaravelId)).Select(p => state.Card(p)));
			return reply;
		}

		// ---- editor ----

		// Checks the lists ("type,level,x,y;..." and "type,x,y;...") and keeps the map in memory.
		JsonObject EditorSave(Request r)
		{
			Me(r);
			int map = r.Int("map_id", -1);
			if (map < 0) throw new Fail(1, "no map id");
			var entry = new JsonObject { ["id"] = map, ["name"] = r.Str("name"), ["gold"] = r.Int("gold"), ["elixir"] = r.Int("elixir") };
			entry["buildings"] = EditorList(r.Str("buildings"), true, "building_id");
			entry["traps"] = EditorList(r.Str("traps"), true, "trap_id");
			entry["decorations"] = EditorList(r.Str("decorations"), false, "decoration_id");
			entry["rubbish"] = EditorList(r.Str("rubbish"), false, "rubbish_id");
			state.EditedMaps[map] = entry;
			return Reply.Ok();
		}

		JsonArray EditorList(string text, bool leveled, string typeKey)
		{
			var list = new JsonArray();
			int n = 0;
			foreach (var entry in text.Split(';', StringSplitOptions.RemoveEmptyEntries))
			{
				var parts = entry.Split(',').Select(s => int.TryParse(s.Trim(), out var v) ? v : 0).ToArray();
				if (parts.Length < (leveled ? 4 : 3)) throw new Fail(1, "malformed list entry " + entry);
				var o = new JsonObject { ["id"] = ++n, [typeKey] = parts[0] };
				if (leveled) o["level"] = parts[1];
				o["position_x"] = parts[leveled ? 2 : 1];
				o["position_y"] = parts[leveled ? 3 : 2];
				if (typeKey == "trap_id") o["is_armed"] = 1;
				list.Add(o);
			}
			return list;
		}
	}
}
