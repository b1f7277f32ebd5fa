/*
 * Shield spell that gives friendly warriors inside the circle a shield while they stay there. The
 * two shield amounts come from the current upgrade level. affectedUnits, keyed by UnitID, records
 * shielded units. Each pulse strips the shield from units that left and shields units that
 * entered, and FinishSpell strips every shield still recorded.
 */
using System.Collections.Generic;
using static HitManager;
using UnityEngine;

public class SpellProtection : SpellBase
{
	private Dictionary<int, Warrior> affectedUnits;

	private int shieldUnder200;

	private int shieldOver200;

	public SpellProtection(Vector3 spawnPosition, SpellData userSpellInfo, GameObject spellCircle)
		: base(userSpellInfo, spawnPosition, spellCircle)
	{
		affectedUnits = new Dictionary<int, Warrior>();
		int currentSpellLevel = ResearcesManager.Instance.GetCurrentSpellLevel((SpellTypeID)staticData.id);
		// Both amounts are read for the current research level; level 1 uses upgrades[0].
		shieldUnder200 = staticData.upgrades[currentSpellLevel - 1].shield_under_200_hp;
		shieldOver200 = staticData.upgrades[currentSpellLevel - 1].shield_over_200_hp;
	}

	protected override void Pulse()
	{
		if (!soundPlaying)
		{
			string[] sfxClipNames = new string[1]
			{
				"Sound/SFX/SPELLS/spell_protection_attack"
			};
			SFXManager.PlaySFX(sfxClipNames);
			soundPlaying = true;
		}
		List<int> unitsToRemove = new List<int>();
		if (affectedUnits.Count > 0)
		{
			foreach (KeyValuePair<int, Warrior> affectedUnit in affectedUnits)
			{
				if (!IsWithinArea(affectedUnit.Value))
				{
					// The glow is removed only when RemoveShield reports a shield was removed.
					bool removed = affectedUnit.Value.RemoveShield();
					if (removed)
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
			if (!affectedUnits.ContainsKey(warrior.UnitData.UnitID) && IsWithinArea(warrior))
			{
				// SetShield receives both amounts, and which one applies is left to Warrior.
				warrior.SetShield(shieldUnder200, shieldOver200);
				if (!affectedUnits.ContainsKey(warrior.UnitData.UnitID))
				{
					affectedUnits.Add(warrior.UnitData.UnitID, warrior);
					warrior.MeshAnimatorComponent.ApplyGlowEffect(Color.yellow);
				}
			}
		}
		// The over-200 value comes first, so over 50 and under 100 give Protection50/100.
		CustomParams customParams = new CustomParams(new Vector3(spawnPosition.x, spawnPosition.y + 1.2f, spawnPosition.z), "Protection" + shieldOver200 + "/" + shieldUnder200, Color.yellow, 20, (float)(timeBetweenPulses - 0.2));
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
			bool removed = affectedUnit.Value.RemoveShield();
			if (removed)
			{
				affectedUnit.Value.MeshAnimatorComponent.RemoveGlowEffect();
			}
		}
		base.FinishSpell();
	}
}
