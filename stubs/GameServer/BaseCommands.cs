// Stand-in for the game's server: base building, walls, boosts, traps, decorations and obstacles
// (protocol.md 2.2 and 2.3).
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class Commands
	{
		const int BoostSeconds = 3600;

		void RegisterBase()
		{
			handlers["building_create_start"] = BuildingCreateStart;
			handlers["building_create_finish"] = r => BuildingCreateFinish(r, false);
			handlers["building_create_finishinstant"] = r => BuildingCreateFinish(r, true);
			handlers["building_create_cancel"] = BuildingCreateCancel;
			handlers["building_move"] = r => Move(r, Me(r).Buildings, "user_building_id");
			handlers["building_upgrade_start"] = BuildingUpgradeStart;
			handlers["building_upgrade_finish"] = r => BuildingUpgradeFinish(r, false);
			handlers["building_upgrade_finishinstant"] = r => BuildingUpgradeFinish(r, true);
			handlers["building_upgrade_cancel"] = BuildingUpgradeCancel;
			handlers["building_resource_collect"] = ResourceCollect;
			handlers["purchase_boost_barrack"] = r => Boost(r, 0, true);
			handlers["purchase_boost_resource"] = r => Boost(r, 0, true);
			handlers["purchase_boost_spell"] = r => Boost(r, 16, true);
			handlers["quaravel_bonus_barracks"] = QuaravelBonusBarracks;
			handlers["walls_move"] = WallsMove;
			handlers["walls_upgrade"] = WallsUpgrade;
			handlers["purchase_donate_gold"] = r => Donate(r, true);
			handlers["purchase_donate_elixir"] = r => Donate(r, false);

			handlers["trap_create"] = TrapCreate;
			handlers["trap_move"] = r => Move(r, Me(r).Traps, "user_trap_id");
			handlers["trap_upgrade_start"] = TrapUpgradeStart;
			handlers["trap_upgrade_finish"] = r => TrapUpgradeFinish(r, false);
			handlers["trap_upgrade_finishinstant"] = r => TrapUpgradeFinish(r, true);
			handlers["trap_upgrade_cancel"] = TrapUpgradeCancel;
			handlers["trap_rearm"] = TrapRearm;
			handlers["decoration_create"] = DecorationCreate;
			handlers["decoration_move"] = r => Move(r, Me(r).Decorations, "user_decoration_id");
			handlers["decoration_sell"] = DecorationSell;
			handlers["rubbish_collect_start"] = RubbishStart;
			handlers["rubbish_collect_finish"] = RubbishFinish;
			handlers["rubbish_collect_cancel"] = RubbishCancel;
		}

		JsonObject Move(Request r, List<Item> list, string key)
		{
			var item = Get(list, r.Int(key), key);
			item.X = r.Int("position_x");
			item.Y = r.Int("position_y");
			return Reply.Ok();
		}

		// ---- buildings ----

		JsonObject BuildingCreateStart(Request r)
		{
			var p = Me(r);
			int type = r.Int("building_type_id");
			var stat = data.Building(type);
			var level1 = data.BuildingLevel(type, 1);
			if (stat == null || level1 == null) throw new Fail(215, "unknown building type " + type);
			int allowed = data.AllowedCount(p.HqLevel, type);
			if (p.Buildings.Count(b => b.Type == type) >= allowed) throw new Fail(1, "no more buildings of this type at this headquarters level");
			int time = StaticTable.I(level1, "condition_time");
			if (time > 0) RequireFreeBuilder(p);
			Pay(p, StaticTable.I(level1, "condition_gold"), StaticTable.I(level1, "condition_elixir"), StaticTable.I(level1, "condition_gem"));
			long now = state.Now();
			var b = state.AddBuilding(p, type, time > 0 ? 0 : 1, r.Int("position_x"), r.Int("position_y"));
			if (time > 0) b.BuildingTs = now + time;
			else Built(p, b);
			var reply = Ok(p);
			reply["user_building_model"] = new JsonObject { ["id"] = b.Id, ["building_timestamp"] = b.BuildingTs };
			return reply;
		}

		void Built(Player p, Item b)
		{
			b.Level = Math.Max(b.Level, 1);
			b.BuildingTs = 0;
			if (b.Type == 1 || b.Type == 2) b.ProductionTs = state.Now();
			state.AddExp(p, StaticTable.I(data.BuildingLevel(b.Type, 1), "reward_exp"));
		}

		JsonObject BuildingCreateFinish(Request r, bool instant)
		{
			var p = Me(r);
			int id = r.Int("user_building_id");
			var b = p.Buildings.FirstOrDefault(x => x.Id == id);
			if (b == null)
			{
				if (p.Decorations.Any(d => d.Id == id)) return Ok(p);
				throw new Fail(215, "unknown building " + id);
			}
			if (b.Level > 0 && b.BuildingTs == 0) throw new Fail(214, "already built");
			long now = state.Now();
			if (instant) PayGems(p, GemsFor(Left(b.BuildingTs, now)));
			else if (!Due(b.BuildingTs, now)) throw new Fail(209, "not finished yet");
			Built(p, b);
			return Ok(p);
		}

		JsonObject BuildingCreateCancel(Request r)
		{
			var p = Me(r);
			var b = Get(p.Buildings, r.Int("user_building_id"), "building");
			if (b.Level > 0) throw new Fail(215, "building is built");
			var level1 = data.BuildingLevel(b.Type, 1);
			p.Buildings.Remove(b);
			state.AddGold(p, StaticTable.I(level1, "condition_gold"));
			state.AddElixir(p, StaticTable.I(level1, "condition_elixir"));
			return Ok(p);
		}

		JsonObject BuildingUpgradeStart(Request r)
		{
			var p = Me(r);
			var b = Get(p.Buildings, r.Int("user_building_id"), "building");
			if (b.BuildingTs > 0) throw new Fail(1, "already upgrading");
			var next = data.BuildingLevel(b.Type, b.Level + 1);
			if (next == null) throw new Fail(1, "maximum level reached");
			if (b.Type != 18 && StaticTable.I(next, "condition_headquarter_level") > p.HqLevel) throw new Fail(1, "headquarters level too low");
			int time = StaticTable.I(next, "condition_time");
			if (time > 0) RequireFreeBuilder(p);
			Pay(p, StaticTable.I(next, "condition_gold"), StaticTable.I(next, "condition_elixir"), StaticTable.I(next, "condition_gem"));
			var reply = Ok(p);
			// An upgrade with no time (the clan castle's rebuild) is due at once: the client finishes it.
			b.BuildingTs = state.Now() + time;
			reply["user_building_model"] = new JsonObject { ["time_left"] = time };
			return reply;
		}

		JsonArray Upgraded(Player p, Item b)
		{
			b.Level++;
			b.BuildingTs = 0;
			state.AddExp(p, StaticTable.I(data.BuildingLevel(b.Type, b.Level), "reward_exp"));
			if (b.Type == 18) return state.Progress(p, 1, b.Level);
			if (b.Type == 19) return state.Progress(p, 6, b.Level);
			return new JsonArray();
		}

		JsonObject BuildingUpgradeFinish(Request r, bool instant)
		{
			var p = Me(r);
			var b = Get(p.Buildings, r.Int("user_building_id"), "building");
			if (b.BuildingTs == 0) throw new Fail(214, "not upgrading");
			long now = state.Now();
			if (instant) PayGems(p, GemsFor(Left(b.BuildingTs, now)));
			else if (!Due(b.BuildingTs, now)) throw new Fail(209, "not finished yet");
			var ach = Upgraded(p, b);
			var reply = Ok(p);
			if (ach.Count > 0) reply["user_achievments"] = ach;
			return reply;
		}

		JsonObject BuildingUpgradeCancel(Request r)
		{
			var p = Me(r);
			var b = Get(p.Buildings, r.Int("user_building_id"), "building");
			if (b.BuildingTs == 0) throw new Fail(215, "not upgrading");
			var next = data.BuildingLevel(b.Type, b.Level + 1);
			b.BuildingTs = 0;
			state.AddGold(p, StaticTable.I(next, "condition_gold"));
			state.AddElixir(p, StaticTable.I(next, "condition_elixir"));
			return Ok(p);
		}

		JsonObject ResourceCollect(Request r)
		{
			var p = Me(r);
			var b = Get(p.Buildings, r.Int("user_building_id"), "building");
			if (b.Type != 1 && b.Type != 2) throw new Fail(215, "not a mine");
			var level = data.BuildingLevel(b.Type, Math.Max(1, b.Level));
			long now = state.Now();
			double hours = Math.Max(0, now - b.ProductionTs) / 3600.0;
			if (b.BoostTs > b.ProductionTs) hours += Math.Max(0, Math.Min(now, b.BoostTs) - b.ProductionTs) / 3600.0;
			bool gold = b.Type == 1;
			int rate = StaticTable.I(level, gold ? "production_gold_per_hour" : "production_elixir_per_hour");
			int amount = (int)(rate * hours);
			int cap = StaticTable.I(level, gold ? "capacity_gold" : "capacity_elixir");
			if (cap > 0) amount = Math.Min(amount, cap);
			// What the storages cannot take stays in the mine: its production time moves on by the part taken.
			int before = gold ? p.Gold : p.Elixir;
			if (gold) state.AddGold(p, amount); else state.AddElixir(p, amount);
			int left = amount - ((gold ? p.Gold : p.Elixir) - before);
			b.ProductionTs = left > 0 && rate > 0 ? now - (long)left * 3600 / rate : now;
			var reply = Ok(p);
			reply["user_building_model"] = new JsonObject { ["production_timestamp"] = b.ProductionTs };
			return reply;
		}

		JsonObject Boost(Request r, int type, bool paid)
		{
			var p = Me(r);
			Item b = type != 0 ? p.Buildings.FirstOrDefault(x => x.Type == type && x.Level > 0) : Get(p.Buildings, r.Int("user_building_id"), "building");
			if (b == null) throw new Fail(215, "no building to boost");
			if (paid) PayGems(p, Math.Max(1, StaticTable.I(data.BuildingLevel(b.Type, Math.Max(1, b.Level)), "boost_cost")));
			long now = state.Now();
			b.BoostTs = now + BoostSeconds;
			var model = new JsonObject { ["id"] = b.Id, ["building_id"] = b.Type, ["boost_timestamp"] = b.BoostTs };
			if (b.Type == 1 || b.Type == 2) model["production_timestamp"] = b.ProductionTs;
			var reply = Ok(p);
			reply["user_building_model"] = model;
			return reply;
		}

		// The bonus of a verified account: the barracks goes up to level 9 for free.
		JsonObject QuaravelBonusBarracks(Request r)
		{
			var p = Me(r);
			var b = Get(p.Buildings, r.Int("user_building_id"), "building");
			if (b.Type != 14) throw new Fail(215, "not a barracks");
			b.Level = Math.Max(b.Level, 9);
			b.BuildingTs = 0;
			return Ok(p);
		}

		JsonObject WallsMove(Request r)
		{
			var p = Me(r);
			foreach (var entry in r.Str("walls").Split(';', StringSplitOptions.RemoveEmptyEntries))
			{
				var parts = entry.Split(',');
				if (parts.Length < 3) continue;
				var w = p.Buildings.FirstOrDefault(b => b.Id.ToString() == parts[0].Trim());
				if (w == null) continue;
				int.TryParse(parts[1].Trim(), out w.X);
				int.TryParse(parts[2].Trim(), out w.Y);
			}
			return Reply.Ok();
		}

		JsonObject WallsUpgrade(Request r)
		{
			var p = Me(r);
			var done = new JsonArray();
			foreach (var entry in r.Str("walls").Split(';', StringSplitOptions.RemoveEmptyEntries))
			{
				var w = p.Buildings.FirstOrDefault(b => b.Id.ToString() == entry.Trim() && b.Type == 12);
				if (w == null) continue;
				var next = data.BuildingLevel(12, w.Level + 1);
				if (next == null) continue;
				int gold = StaticTable.I(next, "condition_gold");
				if (gold > p.Gold) break;
				p.Gold -= gold;
				w.Level++;
				state.AddExp(p, StaticTable.I(next, "reward_exp"));
				done.Add(new JsonObject { ["id"] = w.Id });
			}
			if (done.Count == 0) throw new Fail(205, "not enough gold");
			var reply = Ok(p);
			reply["walls"] = done;
			return reply;
		}

		JsonObject Donate(Request r, bool gold)
		{
			var p = Me(r);
			int amount = r.Int(gold ? "required_gold" : "required_elixir");
			if (amount <= 0) throw new Fail(215, "nothing to buy");
			PayGems(p, Math.Max(1, (amount + 99) / 100));
			if (gold) p.Gold += amount; else p.Elixir += amount;
			return Ok(p);
		}

		// ---- traps ----

		JsonObject TrapCreate(Request r)
		{
			var p = Me(r);
			int type = r.Int("trap_type_id");
			var level1 = data.TrapLevel(type, 1);
			if (level1 == null) throw new Fail(215, "unknown trap type " + type);
			var cond = data.Trap(type)["conditions"] as JsonArray;
			int allowed = cond == null || cond.Count == 0 ? 0 : StaticTable.I(cond[Math.Clamp(p.HqLevel - 1, 0, cond.Count - 1)], "count");
			if (p.Traps.Count(t => t.Type == type) >= allowed) throw new Fail(1, "no more traps of this type at this headquarters level");
			Pay(p, StaticTable.I(level1, "condition_gold"), 0);
			int time = StaticTable.I(level1, "condition_time");
			var t = new Item { Id = state.NewId(), Type = type, X = r.Int("position_x"), Y = r.Int("position_y"), Armed = true };
			if (time > 0) { t.Level = 0; t.BuildingTs = state.Now() + time; }
			else { t.Level = 1; state.AddExp(p, StaticTable.I(level1, "reward_exp")); }
			p.Traps.Add(t);
			var reply = Ok(p);
			reply["user_trap_model"] = new JsonObject { ["id"] = t.Id, ["building_timestamp"] = t.BuildingTs };
			return reply;
		}

		JsonObject TrapUpgradeStart(Request r)
		{
			var p = Me(r);
			var t = Get(p.Traps, r.Int("user_trap_id"), "trap");
			if (t.Level == 0 || t.BuildingTs > 0) throw new Fail(1, "trap is busy");
			var next = data.TrapLevel(t.Type, t.Level + 1);
			if (next == null) throw new Fail(1, "maximum level reached");
			if (StaticTable.I(next, "condition_headquarter_level") > p.HqLevel) throw new Fail(1, "headquarters level too low");
			int time = StaticTable.I(next, "condition_time");
			if (time > 0) RequireFreeBuilder(p);
			Pay(p, StaticTable.I(next, "condition_gold"), 0);
			if (time > 0) t.BuildingTs = state.Now() + time;
			else t.Level++;
			var reply = Ok(p);
			reply["user_trap_model"] = new JsonObject { ["time_left"] = time };
			return reply;
		}

		JsonObject TrapUpgradeFinish(Request r, bool instant)
		{
			var p = Me(r);
			var t = Get(p.Traps, r.Int("user_trap_id"), "trap");
			if (t.BuildingTs == 0) throw new Fail(214, "not upgrading");
			long now = state.Now();
			if (instant) PayGems(p, GemsFor(Left(t.BuildingTs, now)));
			else if (!Due(t.BuildingTs, now)) throw new Fail(209, "not finished yet");
			t.Level++;
			t.BuildingTs = 0;
			t.Armed = true;
			state.AddExp(p, StaticTable.I(data.TrapLevel(t.Type, t.Level), "reward_exp"));
			return Ok(p);
		}

		JsonObject TrapUpgradeCancel(Request r)
		{
			var p = Me(r);
			var t = Get(p.Traps, r.Int("user_trap_id"), "trap");
			if (t.BuildingTs == 0) throw new Fail(215, "not upgrading");
			t.BuildingTs = 0;
			state.AddGold(p, StaticTable.I(data.TrapLevel(t.Type, t.Level + 1), "condition_gold"));
			return Ok(p);
		}

		JsonObject TrapRearm(Request r)
		{
			var p = Me(r);
			var t = Get(p.Traps, r.Int("user_trap_id"), "trap");
			if (!t.Armed) Pay(p, StaticTable.I(data.TrapLevel(t.Type, Math.Max(1, t.Level)), "condition_rearm_gold"), 0);
			t.Armed = true;
			return Ok(p);
		}

		// ---- decorations ----

		JsonObject DecorationCreate(Request r)
		{
			var p = Me(r);
			int type = r.Int("decoration_type_id");
			var stat = data.Decoration(type);
			if (stat == null) throw new Fail(215, "unknown decoration " + type);
			int count = StaticTable.I(stat, "count");
			if (count > 0 && p.Decorations.Count(d => d.Type == type) >= count) throw new Fail(1, "no more decorations of this type");
			Pay(p, StaticTable.I(stat, "condition_gold"), StaticTable.I(stat, "condition_elixir"), StaticTable.I(stat, "condition_gems"));
			var d = new Item { Id = state.NewId(), Type = type, X = r.Int("position_x"), Y = r.Int("position_y") };
			p.Decorations.Add(d);
			var reply = Ok(p);
			reply["user_decoration_model"] = new JsonObject { ["id"] = d.Id, ["building_timestamp"] = 0 };
			return reply;
		}

		JsonObject DecorationSell(Request r)
		{
			var p = Me(r);
			var d = Get(p.Decorations, r.Int("user_decoration_id"), "decoration");
			p.Decorations.Remove(d);
			var stat = data.Decoration(d.Type);
			state.AddGold(p, StaticTable.I(stat, "condition_gold") / 10);
			state.AddElixir(p, StaticTable.I(stat, "condition_elixir") / 10);
			return Ok(p);
		}

		// ---- obstacles ----

		JsonObject RubbishStart(Request r)
		{
			var p = Me(r);
			var o = Get(p.Rubbish, r.Int("user_rubbish_id"), "obstacle");
			if (o.CollectTs > 0) throw new Fail(1, "already clearing");
			var stat = data.Rubbish(o.Type);
			RequireFreeBuilder(p);
			Pay(p, StaticTable.I(stat, "condition_gold"), StaticTable.I(stat, "condition_elixir"));
			o.CollectTs = state.Now() + Math.Max(1, StaticTable.I(stat, "condition_time"));
			var reply = Ok(p);
			reply["user_rubbish_model"] = new JsonObject { ["collect_timestamp"] = o.CollectTs };
			return reply;
		}

		JsonObject RubbishFinish(Request r)
		{
			var p = Me(r);
			var o = Get(p.Rubbish, r.Int("user_rubbish_id"), "obstacle");
			if (o.CollectTs == 0) throw new Fail(215, "not clearing");
			if (!Due(o.CollectTs, state.Now())) throw new Fail(209, "not finished yet");
			p.Rubbish.Remove(o);
			state.AddExp(p, StaticTable.I(data.Rubbish(o.Type), "reward_exp"));
			p.Gems += 1 + o.Id % 3;
			var reply = Ok(p);
			var ach = state.Progress(p, 3, p.Achievements.FirstOrDefault(a => a.AchievementId == 3)?.Progress + 1 ?? 1);
			if (ach.Count > 0) reply["user_achievments"] = ach;
			return reply;
		}

		JsonObject RubbishCancel(Request r)
		{
			var p = Me(r);
			var o = Get(p.Rubbish, r.Int("user_rubbish_id"), "obstacle");
			if (o.CollectTs == 0) throw new Fail(215, "not clearing");
			o.CollectTs = 0;
			var stat = data.Rubbish(o.Type);
			state.AddGold(p, StaticTable.I(stat, "condition_gold"));
			state.AddElixir(p, StaticTable.I(stat, "condition_elixir"));
			return Ok(p);
		}
	}
}
