/*
 * Healing spell that heals every friendly warrior inside the circle on each pulse and marks it
 * with a magenta glow. Unlike the buff spells, it keeps no units between pulses. It clears the
 * glow from units that left, then rebuilds affectedUnits from scratch, so units inside are healed
 * again on every pulse. FinishSpell clears the glow of the units recorded on the last pulse.
 */
using System.Collections.Generic;
using static HitManager;
using UnityEngine;

public class SpellRejuvenatingWind : SpellBase
{
	private Dictionary<int, Warrior> affectedUnits;

	private float healingPerPulse;

	public SpellRejuvenatingWind(Vector3 spawnPosition, SpellData userSpellInfo, GameObject spellCircle)
		: base(userSpellInfo, spawnPosition, spellCircle)
	{
		affectedUnits = new Dictionary<int, Warrior>();
		int currentSpellLevel = ResearcesManager.Instance.GetCurrentSpellLevel((SpellTypeID)staticData.id);
		healingPerPulse = staticData.upgrades[currentSpellLevel - 1].healing_per_pulse;
	}

	protected override void Pulse()
	{
		if (!soundPlaying)
		{
			Sounds.Spell_RejuvenatingWindAttack();
			soundPlaying = true;
		}
		if (affectedUnits.Count > 0)
		{
			foreach (KeyValuePair<int, Warrior> affectedUnit in affectedUnits)
			{
				if (!IsWithinArea(affectedUnit.Value))
				{
					affectedUnit.Value.MeshAnimatorComponent.RemoveGlowEffect();
				}
			}
		}
		// A fresh dictionary each pulse means units that stay inside get ApplyGlowEffect again
		// every pulse.
		affectedUnits = new Dictionary<int, Warrior>();
		for (int i = 0; i < WarUnitSpawner.Instance.spawnedWarrior.Count; i++)
		{
			Warrior warrior = WarUnitSpawner.Instance.spawnedWarrior[i] as Warrior;
			if (IsWithinArea(warrior))
			{
				warrior.Heal(healingPerPulse);
				// Heal and its green number run before the duplicate check, so they happen for
				// every matching list entry.
				OnWarriorAffectedBySpellEvent(warrior, healingPerPulse.ToString(), Color.green);
				if (!affectedUnits.ContainsKey(warrior.UnitData.UnitID))
				{
					affectedUnits.Add(warrior.UnitData.UnitID, warrior);
					warrior.MeshAnimatorComponent.ApplyGlowEffect(Color.magenta);
				}
			}
		}
		base.Pulse();
		if (currentPulseNumber >= numberOfPulses)
		{
			FinishSpell();
		}
	}

	protected override void FinishSpell()
	{
		if (affectedUnits.Count > 0)
		{
			foreach (KeyValuePair<int, Warrior> affectedUnit in affectedUnits)
			{
				affectedUnit.Value.MeshAnimatorComponent.RemoveGlowEffect();
			}
		}
		base.FinishSpell();
	}
}
