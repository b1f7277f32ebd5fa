/*
 * Area buff that raises the damage of friendly warriors inside the circle while the spell lasts.
 * affectedUnits, keyed by UnitID, records who currently holds the boost. Each pulse first reverts
 * and drops units that left the area, then boosts units that entered, so a unit that stays inside
 * is boosted once rather than every pulse. FinishSpell reverts every unit still recorded before
 * handing the spell back.
 */
using System.Collections.Generic;
using static HitManager;
using UnityEngine;

public class SpellDrunkenRage : SpellBase
{
	private Dictionary<int, Warrior> affectedUnits;

	private float increaseDamageFactor;

	public SpellDrunkenRage(Vector3 spawnPosition, SpellData userSpellInfo, GameObject spellCircle)
		: base(userSpellInfo, spawnPosition, spellCircle)
	{
		affectedUnits = new Dictionary<int, Warrior>();
		int currentSpellLevel = ResearcesManager.Instance.GetCurrentSpellLevel((SpellTypeID)staticData.id);
		increaseDamageFactor = staticData.upgrades[currentSpellLevel - 1].damage_increase;
	}

	protected override void Pulse()
	{
		if (!soundPlaying)
		{
			string[] sfxClipNames = new string[1]
			{
				"Sound/SFX/SPELLS/Drunken_Rage"
			};
			SFXManager.PlaySFX(sfxClipNames);
			soundPlaying = true;
		}
		// Keys are collected first and removed after the loop, since removing from a Dictionary
		// while enumerating it throws.
		List<int> unitsToRemove = new List<int>();
		if (affectedUnits.Count > 0)
		{
			foreach (KeyValuePair<int, Warrior> affectedUnit in affectedUnits)
			{
				if (!IsWithinArea(affectedUnit.Value))
				{
					// The glow is removed only when DamageToNormal reports that it restored the
					// damage.
					bool restored = affectedUnit.Value.DamageToNormal();
					if (restored)
					{
						affectedUnit.Value.MeshAnimatorComponent.RemoveGlowEffect();
					}
					unitsToRemove.Add(affectedUnit.Key);
				}
			}
		}
		for (int i = 0; i < unitsToRemove.Count; i++)
		{
			affectedUnits.Remove(unitsToRemove[i]);
		}
		for (int j = 0; j < WarUnitSpawner.Instance.spawnedWarrior.Count; j++)
		{
			Warrior warrior = WarUnitSpawner.Instance.spawnedWarrior[j] as Warrior;
			// IsWithinArea is checked first, so a null entry from the as-cast is skipped before
			// UnitData is read.
			if (IsWithinArea(warrior) && !affectedUnits.ContainsKey(warrior.UnitData.UnitID))
			{
				warrior.IncreaseDamage(increaseDamageFactor);
				affectedUnits.Add(warrior.UnitData.UnitID, warrior);
				warrior.MeshAnimatorComponent.ApplyGlowEffect(Color.red);
			}
		}
		// The label shows the factor, so 1.5 gives Damage increase x1.5. The last argument is the
		// pulse interval less 0.2.
		CustomParams customParams = new CustomParams(new Vector3(spawnPosition.x, spawnPosition.y + 1.2f, spawnPosition.z), "Damage increase x" + increaseDamageFactor, Color.cyan, 20, (float)(timeBetweenPulses - 0.2));
		OnCustomAffectedBySpellEvent(customParams);
		base.Pulse();
		if (currentPulseNumber >= numberOfPulses)
		{
			FinishSpell();
		}
	}

	protected override void FinishSpell()
	{
		foreach (KeyValuePair<int, Warrior> affectedUnit in affectedUnits)
		{
			bool restored = affectedUnit.Value.DamageToNormal();
			if (restored)
			{
				affectedUnit.Value.MeshAnimatorComponent.RemoveGlowEffect();
			}
		}
		base.FinishSpell();
	}
}
