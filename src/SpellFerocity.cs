/*
 * Area buff that raises the attack speed of friendly warriors inside the circle for the spell's
 * duration. affectedUnits, keyed by UnitID, tracks who holds the boost. Each pulse reverts and
 * forgets units that walked out, then boosts newcomers, so a unit that stays is boosted only once.
 * FinishSpell restores every unit still tracked before the spell is handed back.
 */
using System.Collections.Generic;
using static HitManager;
using UnityEngine;

public class SpellFerocity : SpellBase
{
	private Dictionary<int, Warrior> affectedUnits;

	private float increaseAttackSpeedFactor;

	public SpellFerocity(Vector3 spawnPosition, SpellData userSpellInfo, GameObject spellCircle)
		: base(userSpellInfo, spawnPosition, spellCircle)
	{
		affectedUnits = new Dictionary<int, Warrior>();
		int currentSpellLevel = ResearcesManager.Instance.GetCurrentSpellLevel((SpellTypeID)staticData.id);
		increaseAttackSpeedFactor = staticData.upgrades[currentSpellLevel - 1].attack_speed;
	}

	protected override void Pulse()
	{
		if (!soundPlaying)
		{
			string[] sfxClipNames = new string[1]
			{
				"Sound/SFX/SPELLS/Ferocity"
			};
			SFXManager.PlaySFX(sfxClipNames);
			soundPlaying = true;
		}
		// Removal waits until after the loop, because changing the dictionary during foreach
		// throws.
		List<int> unitsToRemove = new List<int>();
		if (affectedUnits.Count > 0)
		{
			foreach (KeyValuePair<int, Warrior> affectedUnit in affectedUnits)
			{
				if (!IsWithinArea(affectedUnit.Value))
				{
					// Glow is cleared only when AttackSpeedToNormal reports a restore.
					bool restored = affectedUnit.Value.AttackSpeedToNormal();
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
			// A unit that leaves and re-enters was dropped from the dictionary, so it is boosted
			// again on entry.
			if (IsWithinArea(warrior) && !affectedUnits.ContainsKey(warrior.UnitData.UnitID))
			{
				warrior.IncreaseAttackSpeed(increaseAttackSpeedFactor);
				affectedUnits.Add(warrior.UnitData.UnitID, warrior);
				warrior.MeshAnimatorComponent.ApplyGlowEffect(Color.red);
			}
		}
		// The last argument derives from the pulse interval: an interval of 1.0 gives 0.8.
		CustomParams customParams = new CustomParams(new Vector3(spawnPosition.x, spawnPosition.y + 1.2f, spawnPosition.z), "Attack speed x" + increaseAttackSpeedFactor, Color.cyan, 20, (float)(timeBetweenPulses - 0.2));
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
			bool restored = affectedUnit.Value.AttackSpeedToNormal();
			if (restored)
			{
				affectedUnit.Value.MeshAnimatorComponent.RemoveGlowEffect();
			}
		}
		base.FinishSpell();
	}
}
