/*
 * Spell that locks the attacks of war buildings around the cast point for time_freeze from the
 * upgrade level. SpellTick runs Pulse on every tick. The first call finds and locks the buildings
 * and starts the timer. Later calls only check whether the time has run out, then unlock every
 * recorded building and finish.
 */
using System;
using System.Collections.Generic;
using static HitManager;
using UnityEngine;

public class SpellSmokeBomb : SpellBase
{
	private bool bombEnabled;

	private Dictionary<int, WarBuilding> affectedBuildings;

	private int timeFreeze;

	public SpellSmokeBomb(Vector3 spawnPosition, SpellData userSpellInfo, GameObject spellCircle)
		: base(userSpellInfo, spawnPosition, spellCircle)
	{
		affectedBuildings = new Dictionary<int, WarBuilding>();
		int currentSpellLevel = ResearcesManager.Instance.GetCurrentSpellLevel((SpellTypeID)staticData.id);
		timeFreeze = staticData.upgrades[currentSpellLevel - 1].time_freeze;
	}

	public override void SpellTick()
	{
		Pulse();
	}

	protected override void Pulse()
	{
		if (!soundPlaying)
		{
			string[] sfxClipNames = new string[1]
			{
				"Sound/SFX/SPELLS/spell_smoke_bomb_attack"
			};
			SFXManager.PlaySFX(sfxClipNames);
			soundPlaying = true;
		}
		if (!bombEnabled)
		{
			// Only WarBuilding instances are locked; other buildings caught by the 2048 mask are
			// ignored. A building reached through several colliders is locked each time but
			// recorded once by id.
			Collider[] colliders = Physics.OverlapSphere(spawnPosition, staticData.radius, 2048);
			for (int i = 0; i < colliders.Length; i++)
			{
				Building building = colliders[i].GetComponentInChildren<Building>();
				if (building is WarBuilding)
				{
					(building as WarBuilding).SetAttackLock(true);
					if (!affectedBuildings.ContainsKey(building.id))
					{
						affectedBuildings.Add(building.id, building as WarBuilding);
					}
				}
			}
			bombEnabled = true;
			CustomParams customParams = new CustomParams(new Vector3(spawnPosition.x, spawnPosition.y + 1.2f, spawnPosition.z), "Smoke Bomb", Color.blue, 20, 5f);
			OnCustomAffectedBySpellEvent(customParams);
			// The timer restarts here, so the freeze counts from activation. Example: time_freeze
			// 5 activated at 100 unlocks on the first tick at or after 105.
			prevTime = UserData.Instance.serverTimestamp;
		}
		timeDiff = timeFreeze - Math.Abs(UserData.Instance.serverTimestamp - prevTime);
		if (timeDiff <= 0.0)
		{
			if (affectedBuildings.Count > 0)
			{
				foreach (KeyValuePair<int, WarBuilding> affectedBuilding in affectedBuildings)
				{
					affectedBuilding.Value.SetAttackLock(false);
				}
			}
			FinishSpell();
		}
	}
}
