// Stand-in for the game's server: unit training, research and spells (protocol.md 2.4 and 2.5).
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class Commands
	{
		void RegisterArmy()
		{
			handlers["unit_create_start"] = r => UnitCreate(r, false);
			handlers["unit_create_startmultiple"] = r => UnitCreate(r, true);
			handlers["unit_create_finish"] = UnitFinish;
			handlers["unit_create_cancel"] = UnitCancel;
			handlers["unit_create_finishinstant"] = UnitFinishInstant;
			handlers["unit_remove"] = UnitRemove;
			handlers["unit_upgrade_start"] = UnitUpgradeStart;
			handlers["unit_upgrade_finish"] = r => UnitUpgradeFinish(r, false);
			handlers["unit_upgrade_finishinstant"] = r => UnitUpgradeFinish(r, true);

			handlers["spell_create_start"] = SpellCreate;
			handlers["spell_create_finish"] = SpellFinish;
			handlers["spell_create_cancel"] = SpellCancel;
			handlers["spell_create_finishinstant"] = SpellFinishInstant;
			handlers["spell_upgrade_start"] = SpellUpgradeStart;
			handlers["spell_upgrade_finish"] = r => SpellUpgradeFinish(r, false);
			handlers["spell_upgrade_finishinstant"] = r => SpellUpgradeFinish(r, true);
		}

		// ---- units ----

		IEnumerable<Item> Queue(Player p, int barrackId)
		{
			return p.Units.Where(u => u.Queued && u.BarrackId == barrackId).OrderBy(u => u.ProductionTs);
		}

		int TrainSeconds(Item barrack, int unitType)
		{
			int time = Math.Max(1, StaticTable.I(data.Unit(unitType), "condition_time"));
			if (barrack.BoostTs > state.Now()) time = Math.Max(1, time / 4);
			return time;
		}

		JsonObject UnitCreate(Request r, bool multiple)
		{
			var p = Me(r);
			var barrack = Get(p.Buildings, r.Int("user_barrack_id"), "barrack");
			int type = r.Int("unit_type_id");
			var unit = data.Unit(type);
			if (unit == null) throw new Fail(215, "unknown unit type " + type);
			if (StaticTable.I(unit, "condition_barrack_level") > barrack.Level) throw new Fail(1, "barrack level too low");
			int count = multiple ? Math.Max(1, r.Int("count")) : 1;
			int price = StaticTable.I(data.UnitLevel(type, p.UnitLevel(type)), "training_condition_elixir");
			Pay(p, 0, price * count);
			long now = state.Now();
			long last = Queue(p, barrack.Id).Select(u => u.ProductionTs).DefaultIfEmpty(now).Max();
			last = Math.Max(last, now);
			var made = new JsonArray();
			for (int i = 0; i < count; i++)
			{
				last += TrainSeconds(barrack, type);
				var u = new Item { Id = state.NewId(), Type = type, Queued = true, BarrackId = barrack.Id, ProductionTs = last };
				p.Units.Add(u);
				made.Add(new JsonObject { ["id"] = u.Id, ["production_timestamp"] = u.ProductionTs });
			}
			var reply = Ok(p);
			if (multiple) reply["units"] = made;
			else reply["user_unit_model"] = made[0].DeepClone();
			return reply;
		}

		void NextUnit(JsonObject reply, Player p, int barrackId)
		{
			var next = Queue(p, barrackId).FirstOrDefault();
			if (next != null) reply["next_user_unit_model"] = new JsonObject { ["id"] = next.Id, ["production_timestamp"] = next.ProductionTs };
		}

		JsonObject UnitFinish(Request r)
		{
			var p = Me(r);
			var u = Get(p.Units, r.Int("user_unit_id"), "unit");
			if (!u.Queued) throw new Fail(214, "unit is ready");
			if (!Due(u.ProductionTs, state.Now())) throw new Fail(220, "unit not ready yet");
			u.Queued = false;
			int barrack = u.BarrackId;
			u.BarrackId = 0;
			var reply = Ok(p);
			NextUnit(reply, p, barrack);
			var ach = state.Progress(p, 4, p.Units.Count(x => !x.Queued && !x.Donated));
			if (ach.Count > 0) reply["user_achievments"] = ach;
			return reply;
		}

		JsonObject UnitCancel(Request r)
		{
			var p = Me(r);
			var u = Get(p.Units, r.Int("user_unit_id"), "unit");
			if (!u.Queued) throw new Fail(215, "unit is not queued");
			var barrack = p.Buildings.FirstOrDefault(b => b.Id == u.BarrackId);
			int seconds = barrack == null ? 0 : TrainSeconds(barrack, u.Type);
			foreach (var later in Queue(p, u.BarrackId).Where(x => x.ProductionTs > u.ProductionTs)) later.ProductionTs -= seconds;
			p.Units.Remove(u);
			state.AddElixir(p, StaticTable.I(data.UnitLevel(u.Type, p.UnitLevel(u.Type)), "training_condition_elixir"));
			var reply = Ok(p);
			NextUnit(reply, p, u.BarrackId);
			return reply;
		}

		JsonObject UnitFinishInstant(Request r)
		{
			var p = Me(r);
			int barrackId = r.Int("user_barrack_id");
			var queue = Queue(p, barrackId).ToList();
			if (queue.Count == 0) throw new Fail(215, "queue is empty");
			PayGems(p, GemsFor(Left(queue.Last().ProductionTs, state.Now())));
			foreach (var u in queue) { u.Queued = false; u.BarrackId = 0; }
			var reply = Ok(p);
			var ach = state.Progress(p, 4, p.Units.Count(x => !x.Queued && !x.Donated));
			if (ach.Count > 0) reply["user_achievments"] = ach;
			return reply;
		}

		JsonObject UnitRemove(Request r)
		{
			var p = Me(r);
			p.Units.Remove(Get(p.Units, r.Int("user_unit_id"), "unit"));
			return Ok(p);
		}

		int LabLevel(Player p) { return p.Buildings.Where(b => b.Type == 15).Select(b => b.Level).DefaultIfEmpty(0).Max(); }

		JsonObject UnitUpgradeStart(Request r)
		{
			var p = Me(r);
			int type = r.Int("unit_type_id");
			if (p.UnitResearch != null || p.SpellResearch != null) throw new Fail(1, "laboratory is busy");
			int target = p.UnitLevel(type) + 1;
			var next = data.UnitLevel(type, target);
			if (next == null) throw new Fail(1, "maximum level reached");
			if (StaticTable.I(next, "research_condition_lab_level") > LabLevel(p)) throw new Fail(1, "laboratory level too low");
			Pay(p, 0, StaticTable.I(next, "research_condition_elixir"));
			p.UnitResearch = new Research { Id = type, Level = target, EndTs = state.Now() + StaticTable.I(next, "research_condition_time") };
			var reply = Ok(p);
			reply["user_research_model"] = new JsonObject { ["unit_id"] = type, ["level"] = target, ["production_timestamp"] = p.UnitResearch.EndTs };
			return reply;
		}

		JsonObject UnitUpgradeFinish(Request r, bool instant)
		{
			var p = state.Find(r.Int("user_id"));
			if (p == null || p.Bot) throw new Fail(203, "unknown user");
			var research = p.UnitResearch;
			if (research == null) return Ok(p);	// already finished by its time
			long now = state.Now();
			if (instant) PayGems(p, GemsFor(Left(research.EndTs, now)));
			else if (!Due(research.EndTs, now)) throw new Fail(209, "research not finished yet");
			p.UnitLevels[research.Id] = research.Level;
			p.UnitResearch = null;
			var reply = Ok(p);
			var ach = state.Progress(p, 5, p.UnitLevels.Values.Sum() + p.SpellLevels.Values.Sum());
			if (ach.Count > 0) reply["user_achievments"] = ach;
			return reply;
		}

		// ---- spells ----

		IEnumerable<Item> SpellQueue(Player p) { return p.Spells.Where(s => s.Queued).OrderBy(s => s.ProductionTs); }

		JsonObject SpellCreate(Request r)
		{
			var p = Me(r);
			int type = r.Int("spell_type_id");
			var spell = data.Spell(type);
			if (spell == null) throw new Fail(215, "unknown spell " + type);
			var factory = p.Buildings.Where(b => b.Type == 16 && b.Level > 0).OrderByDescending(b => b.Level).FirstOrDefault();
			if (factory == null) throw new Fail(1, "no spell factory");
			if (StaticTable.I(spell, "condition_spell_factory_level") > factory.Level) throw new Fail(1, "spell factory level too low");
			int capacity = StaticTable.I(data.BuildingLevel(16, factory.Level), "capacity_spell");
			if (capacity > 0 && p.Spells.Count >= capacity) throw new Fail(1, "spell factory is full");
			Pay(p, 0, StaticTable.I(data.SpellLevel(type, p.SpellLevel(type)), "condition_elixir"));
			long now = state.Now();
			long last = Math.Max(now, SpellQueue(p).Select(s => s.ProductionTs).DefaultIfEmpty(now).Max());
			int time = Math.Max(1, StaticTable.I(spell, "condition_time"));
			if (factory.BoostTs > now) time = Math.Max(1, time / 4);
			var item = new Item { Id = state.NewId(), Type = type, Queued = true, ProductionTs = last + time };
			p.Spells.Add(item);
			var reply = Ok(p);
			reply["user_spell_model"] = new JsonObject { ["id"] = item.Id, ["production_timestamp"] = item.ProductionTs };
			return reply;
		}

		void NextSpell(JsonObject reply, Player p)
		{
			var next = SpellQueue(p).FirstOrDefault();
			if (next != null) reply["next_user_spell_model"] = new JsonObject { ["id"] = next.Id, ["spell_id"] = next.Type, ["production_timestamp"] = next.ProductionTs };
		}

		JsonObject SpellFinish(Request r)
		{
			var p = Me(r);
			var s = Get(p.Spells, r.Int("user_spell_id"), "spell");
			if (!s.Queued) throw new Fail(214, "spell is ready");
			if (!Due(s.ProductionTs, state.Now())) throw new Fail(209, "spell not ready yet");
			s.Queued = false;
			s.ProductionTs = 0;
			var reply = Reply.Ok();
			NextSpell(reply, p);
			return reply;
		}

		JsonObject SpellCancel(Request r)
		{
			var p = Me(r);
			var s = Get(p.Spells, r.Int("user_spell_id"), "spell");
			if (s.Queued)
			{
				int time = Math.Max(1, StaticTable.I(data.Spell(s.Type), "condition_time"));
				foreach (var later in SpellQueue(p).Where(x => x.ProductionTs > s.ProductionTs)) later.ProductionTs -= time;
			}
			p.Spells.Remove(s);
			state.AddElixir(p, StaticTable.I(data.SpellLevel(s.Type, p.SpellLevel(s.Type)), "condition_elixir"));
			var reply = Ok(p);
			NextSpell(reply, p);
			return reply;
		}

		JsonObject SpellFinishInstant(Request r)
		{
			var p = Me(r);
			var queue = SpellQueue(p).ToList();
			if (queue.Count == 0) throw new Fail(215, "queue is empty");
			PayGems(p, GemsFor(Left(queue.Last().ProductionTs, state.Now())));
			foreach (var s in queue) { s.Queued = false; s.ProductionTs = 0; }
			return Ok(p);
		}

		JsonObject SpellUpgradeStart(Request r)
		{
			var p = Me(r);
			int type = r.Int("spell_type_id");
			if (p.UnitResearch != null || p.SpellResearch != null) throw new Fail(1, "laboratory is busy");
			int level = p.SpellLevel(type);
			var next = data.SpellLevel(type, level + 1);
			if (next == null) throw new Fail(1, "maximum level reached");
			if (StaticTable.I(next, "condition_research_lab_level") > LabLevel(p)) throw new Fail(1, "laboratory level too low");
			Pay(p, 0, StaticTable.I(next, "condition_research_elixir"));
			p.SpellResearch = new Research { Id = type, Level = level + 1, EndTs = state.Now() + StaticTable.I(next, "condition_research_time") };
			var reply = Ok(p);
			reply["user_research_model"] = new JsonObject { ["spell_id"] = type, ["level"] = level + 1, ["production_timestamp"] = p.SpellResearch.EndTs };
			return reply;
		}

		JsonObject SpellUpgradeFinish(Request r, bool instant)
		{
			var p = state.Find(r.Int("user_id"));
			if (p == null || p.Bot) throw new Fail(203, "unknown user");
			var research = p.SpellResearch;
			if (research == null) return Ok(p);
			long now = state.Now();
			if (instant) PayGems(p, GemsFor(Left(research.EndTs, now)));
			else if (!Due(research.EndTs, now)) throw new Fail(209, "research not finished yet");
			p.SpellLevels[research.Id] = research.Level;
			p.SpellResearch = null;
			return Ok(p);
		}
	}
}
