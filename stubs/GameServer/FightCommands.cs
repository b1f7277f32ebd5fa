// Stand-in for the game's server: fights, single-player maps and replays (protocol.md 2.6).
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class Commands
	{
		void RegisterFights()
		{
			handlers["fight_get_opponent"] = FightGetOpponent;
			handlers["fight_get_concreteopponent"] = r => FightGetConcrete(r, true);
			handlers["fight_get_user"] = r => FightGetConcrete(r, false);
			handlers["fight_remove_unit"] = FightRemoveUnit;
			handlers["fight_remove_spell"] = FightRemoveSpell;
			handlers["fight_remove_trap"] = FightRemoveTrap;
			handlers["fight_remove_building"] = FightRemoveBuilding;
			handlers["fight_save_multiplayer"] = FightSaveMultiplayer;
			handlers["fight_save_singleplayer"] = FightSaveSingleplayer;
			handlers["fight_get_list"] = FightGetList;
			handlers["fight_get_replay"] = FightGetReplay;
		}

		JsonObject SmallModel(Player p)
		{
			var clan = state.ClanOf(p);
			return new JsonObject
			{
				["id"] = p.Id, ["name"] = p.Name, ["faction"] = p.Faction, ["exp"] = p.Exp, ["level"] = p.Level, ["gold"] = p.Gold,
				["elixir"] = p.Elixir, ["total_gold"] = state.Capacity(p, "capacity_gold"), ["total_elixir"] = state.Capacity(p, "capacity_elixir"),
				["trophies"] = p.Trophies, ["league"] = p.League, ["clan_name"] = clan?.Name ?? "",
				["clan_emblem_back"] = clan?.EmblemBack ?? 0, ["clan_emblem_shape"] = clan?.EmblemShape ?? 0, ["clan_emblem_image"] = clan?.EmblemImage ?? 0
			};
		}

		Fight StartFight(Player me, Player opponent)
		{
			var f = new Fight
			{
				Id = state.NewId(), AttackerId = me.Id, DefenderId = opponent.Id, Timestamp = state.Now(),
				AttackerModel = SmallModel(me), DefenderModel = SmallModel(opponent),
				DefenderBuildings = opponent.Buildings.Select(b => b.Copy()).ToList(),
				DefenderTraps = opponent.Traps.Select(t => t.Copy()).ToList(),
				DefenderDecorations = opponent.Decorations.Select(d => d.Copy()).ToList(),
				DefenderUnits = opponent.Units.Where(u => u.Donated).Select(u => u.Copy()).ToList()
			};
			me.CurrentFight = f;
			return f;
		}

		JsonObject FightGetOpponent(Request r)
		{
			var p = Me(r);
			long now = state.Now();
			var candidates = state.Players.Values.Where(o => o.Id != p.Id && o.Shield < now && (p.ClanId == 0 || o.ClanId != p.ClanId)).ToList();
			if (candidates.Count == 0) throw new Fail(243, "every opponent is shielded");
			Pay(p, data.MatchCost(p.HqLevel), 0);
			int previous = p.CurrentFight?.DefenderId ?? 0;
			var pick = candidates.OrderBy(o => o.Id == previous ? 1 : 0).ThenBy(o => Math.Abs(o.Trophies - p.Trophies)).First();
			StartFight(p, pick);
			var reply = Ok(p);
			reply["opponent_model"] = state.OpponentModel(pick);
			return reply;
		}

		JsonObject FightGetConcrete(Request r, bool fight)
		{
			var p = Me(r);
			var o = state.Find(r.Int("opponent_id"));
			if (o == null || o.Id == p.Id) throw new Fail(215, "unknown opponent");
			if (fight)
			{
				if (o.Shield >= state.Now()) throw new Fail(243, "opponent has a shield");
				StartFight(p, o);
			}
			var reply = Reply.Ok();
			reply["opponent_model"] = state.OpponentModel(o);
			return reply;
		}

		JsonObject FightRemoveUnit(Request r)
		{
			var p = Me(r);
			var u = p.Units.FirstOrDefault(x => x.Id == r.Int("user_unit_id"));
			if (u == null) throw new Fail(215, "unknown unit");
			p.Units.Remove(u);
			return Reply.Ok();
		}

		JsonObject FightRemoveSpell(Request r)
		{
			var p = Me(r);
			var s = p.Spells.FirstOrDefault(x => x.Id == r.Int("user_spell_id") && !x.Queued);
			if (s == null) throw new Fail(215, "unknown spell");
			p.Spells.Remove(s);
			var f = p.CurrentFight;
			if (f != null && !f.AttackerSpells.Any(n => StaticTable.I(n, "spell_id") == s.Type))
				f.AttackerSpells.Add(new JsonObject
				{
					["id"] = s.Id, ["spell_id"] = s.Type, ["level"] = p.SpellLevel(s.Type), ["position_x"] = r.Int("position_x"),
					["position_y"] = r.Int("position_y"), ["time"] = r.Int("time")
				});
			return Ok(p);
		}

		// user_id is the opponent here: the trap that fired is disarmed in the defender's base.
		JsonObject FightRemoveTrap(Request r)
		{
			var o = state.Find(r.Int("user_id"));
			var t = o?.Traps.FirstOrDefault(x => x.Id == r.Int("user_trap_id"));
			if (t != null) t.Armed = false;
			return Reply.Ok();
		}

		JsonObject FightRemoveBuilding(Request r)
		{
			var p = Me(r);
			var f = p.CurrentFight;
			var o = f == null ? null : state.Find(f.DefenderId);
			var b = o?.Buildings.FirstOrDefault(x => x.Id == r.Int("user_building_id"));
			if (b != null) b.Destroyed = true;
			return Ok(p);
		}

		JsonObject FightSaveMultiplayer(Request r)
		{
			var p = Me(r);
			var o = state.Find(r.Int("opponent_id"));
			if (o == null) throw new Fail(215, "unknown opponent");
			var f = p.CurrentFight != null && p.CurrentFight.DefenderId == o.Id ? p.CurrentFight : StartFight(p, o);
			int gold = Math.Min(o.Gold, r.Int("gold_from_mines") + r.Int("gold_from_storages"));
			int elixir = Math.Min(o.Elixir, r.Int("elixir_from_collectors") + r.Int("elixir_from_storages"));
			o.Gold -= gold; o.Elixir -= elixir;
			state.AddGold(p, gold + r.Int("bonus_gold"));
			state.AddElixir(p, elixir + r.Int("bonus_elixir"));
			int rating = r.Int("fight_rating");
			// The attacker's deployed units, as the replay shows them.
			foreach (var item in r.Items("attacker_units"))
			{
				var u = Request.SplitObject(item);
				f.AttackerUnits.Add(new JsonObject { ["unit_id"] = N(u, "unit_id"), ["level"] = N(u, "level"), ["position_x"] = N(u, "position_x"),
					["position_y"] = N(u, "position_y"), ["time"] = N(u, "time") });
			}
			f.GoldGrabbed = gold; f.ElixirGrabbed = elixir; f.Rating = rating; f.Finished = true;
			f.AttackerDelta = r.Int("attacker_rating_delta");
			f.DefenderDelta = r.Int("defender_rating_delta");
			p.Trophies = Math.Max(0, p.Trophies + f.AttackerDelta);
			o.Trophies = Math.Max(0, o.Trophies + f.DefenderDelta);
			p.RatingDelta += f.AttackerDelta;
			o.RatingDelta += f.DefenderDelta;
			if (rating > 50) p.AttacksWon++; else o.DefencesWon++;
			if (rating >= 40) o.Shield = Math.Max(o.Shield, state.Now() + (rating >= 90 ? 16 : 12) * 3600);
			if (r.Flag("is_revenge"))
				foreach (var old in state.Fights.Values.Where(x => x.AttackerId == o.Id && x.DefenderId == p.Id)) old.Revenged = true;
			// A bot's base stands again at once; a player sees what fell at his next login (the attacked popup).
			if (o.Bot) foreach (var b in o.Buildings) b.Destroyed = false;
			state.Fights[f.Id] = f;
			p.CurrentFight = null;
			state.Settle(p);
			var reply = Ok(p);
			reply["user_fight_id"] = f.Id;
			var ach = state.Progress(p, 2, p.AttacksWon);
			if (ach.Count > 0) reply["user_achievments"] = ach;
			return reply;
		}

		static double N(Dictionary<string, string> o, string key)
		{
			double.TryParse(o.TryGetValue(key, out var v) ? v.Replace(',', '.') : "0", System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var d);
			return d;
		}

		JsonObject FightSaveSingleplayer(Request r)
		{
			var p = Me(r);
			int map = r.Int("map_id");
			if (map < 0 || map > 200) throw new Fail(215, "unknown map " + map);
			while (p.Singleplayer.Count <= map) p.Singleplayer.Add(new Progress());
			var s = p.Singleplayer[map];
			int gold = r.Int("gold"), elixir = r.Int("elixir");
			s.Stars = Math.Max(s.Stars, r.Int("stars"));
			s.Gold += gold; s.Elixir += elixir;
			s.Rating = r.Int("rating");
			state.AddGold(p, gold);
			state.AddElixir(p, elixir);
			p.CurrentFight = null;
			var reply = Ok(p);
			var ach = state.Progress(p, 7, p.Singleplayer.Sum(x => x.Stars));
			if (ach.Count > 0) reply["user_achievments"] = ach;
			return reply;
		}

		JsonObject FightEntry(Fight f, Player me)
		{
			bool attack = f.AttackerId == me.Id;
			var other = state.Find(attack ? f.DefenderId : f.AttackerId);
			var clan = state.ClanOf(other);
			var units = new JsonArray();
			foreach (var g in f.AttackerUnits.GroupBy(u => StaticTable.I(u, "unit_id")))
			{
				var first = g.First();
				units.Add(new JsonObject { ["unit_id"] = g.Key, ["level"] = StaticTable.I(first, "level"), ["position_x"] = first["position_x"]?.DeepClone(),
					["position_y"] = first["position_y"]?.DeepClone(), ["time"] = first["time"]?.DeepClone(), ["count"] = g.Count() });
			}
			var spells = new JsonArray();
			foreach (var s in f.AttackerSpells)
				spells.Add(new JsonObject { ["spell_id"] = StaticTable.I(s, "spell_id"), ["level"] = StaticTable.I(s, "level"), ["position_x"] = StaticTable.I(s, "position_x"),
					["position_y"] = StaticTable.I(s, "position_y"), ["time"] = StaticTable.I(s, "time"), ["count"] = 1 });
			return new JsonObject
			{
				["fight_data"] = new JsonObject { ["user_fight_id"] = f.Id, ["golden_grabbed"] = f.GoldGrabbed, ["elixir_grabbed"] = f.ElixirGrabbed,
					["fight_progress"] = f.Rating, ["rating_delta"] = attack ? f.AttackerDelta : f.DefenderDelta, ["timestamp"] = f.Timestamp,
					["is_revenge_performed"] = f.Revenged ? 1 : 0 },
				["opponent_model"] = new JsonObject { ["name"] = other?.Name ?? "", ["id"] = other?.Id ?? 0, ["quaravel_id"] = other?.QuaravelId ?? "0",
					["faction"] = other?.Faction ?? 0, ["trophies"] = other?.Trophies ?? 0, ["league"] = other?.League ?? 0, ["clan_id"] = clan?.Id ?? 0,
					["clan_name"] = clan?.Name ?? "", ["clan_emblem_back"] = clan?.EmblemBack ?? 0, ["clan_emblem_image"] = clan?.EmblemImage ?? 0,
					["clan_emblem_shape"] = clan?.EmblemShape ?? 0 },
				["fight_units"] = units,
				["fight_spells"] = spells
			};
		}

		JsonObject FightGetList(Request r)
		{
			var p = Me(r);
			var reply = Reply.Ok();
			reply["user_attacks"] = Arr(state.Fights.Values.Where(f => f.AttackerId == p.Id).OrderByDescending(f => f.Timestamp).Select(f => FightEntry(f, p)));
			reply["user_defendes"] = Arr(state.Fights.Values.Where(f => f.DefenderId == p.Id).OrderByDescending(f => f.Timestamp).Select(f => FightEntry(f, p)));
			return reply;
		}

		JsonObject FightGetReplay(Request r)
		{
			Me(r);
			if (!state.Fights.TryGetValue(r.Int("user_fight_id"), out var f)) throw new Fail(215, "unknown fight");
			var reply = Reply.Ok();
			reply["user_fight_model"] = new JsonObject { ["id"] = f.Id, ["attacker_id"] = f.AttackerId, ["defender_id"] = f.DefenderId,
				["gold_grabbed"] = f.GoldGrabbed, ["elexir_grabbed"] = f.ElixirGrabbed, ["attacker_rating_delta"] = f.AttackerDelta,
				["defender_rating_delta"] = f.DefenderDelta, ["fight_delta"] = f.Rating, ["is_finished"] = f.Finished ? 1 : 0 };
			var defender = f.DefenderModel.DeepClone().AsObject(); defender["fight_id"] = f.Id;
			var attacker = f.AttackerModel.DeepClone().AsObject(); attacker["fight_id"] = f.Id;
			reply["defender_model"] = defender;
			reply["attacker_model"] = attacker;
			reply["defender_buildings"] = Arr(f.DefenderBuildings.Select(b => new JsonObject { ["building_id"] = b.Type, ["level"] = Math.Max(b.Type == 19 ? 0 : 1, b.Level),
				["position_x"] = b.X, ["position_y"] = b.Y, ["building_timestamp"] = b.BuildingTs, ["production_timestamp"] = b.ProductionTs }));
			reply["defender_traps"] = Arr(f.DefenderTraps.Where(t => t.Level > 0).Select(t => new JsonObject { ["trap_id"] = t.Type, ["level"] = t.Level,
				["position_x"] = t.X, ["position_y"] = t.Y, ["is_armed"] = t.Armed }));
			reply["defender_decorations"] = Arr(f.DefenderDecorations.Select(d => new JsonObject { ["decoration_id"] = d.Type, ["level"] = 1,
				["position_x"] = d.X, ["position_y"] = d.Y }));
			reply["defender_units"] = Arr(f.DefenderUnits.Select(u => new JsonObject { ["unit_id"] = u.Type, ["level"] = Math.Max(1, u.DonatedLevel) }));
			reply["attacker_units"] = Arr(f.AttackerUnits.Select(u => u.DeepClone()));
			reply["attacker_spells"] = Arr(f.AttackerSpells.Select(s => s.DeepClone()));
			return reply;
		}
	}
}
