/*
 * Area damage spell that strikes every building found around the cast point once per pulse. The
 * building list is gathered on the first pulse past the start delay and reused after that, so
 * buildings are never added later. The first strike's damage depends on distance, and later
 * strikes use the upgrade's damage_per_strike. Each hit raises a red custom event carrying the
 * damage text.
 */
using System.Collections.Generic;
using System.Linq;
using static HitManager;
using UnityEngine;

public class SpellCannonBarrage : SpellBase
{
	private const float SPELL_SOUND_TIMEOUT = 2f;

	private const double PULSES_OFFSET_FROM_ANIMATION = 2.7999999523162842;

	private List<Building> buildingsInArea;

	private bool _firstBombDropped;

	private int _damagePerStrike;

	private double _pulsesStartTime;

	public SpellCannonBarrage(Vector3 spawnPosition, SpellData userSpellInfo, GameObject spellCircle)
		: base(userSpellInfo, spawnPosition, spellCircle)
	{
		_firstBombDropped = false;
		int currentSpellLevel = ResearcesManager.Instance.GetCurrentSpellLevel((SpellTypeID)staticData.id);
		_damagePerStrike = staticData.upgrades[currentSpellLevel - 1].damage_per_strike;
		// Adds one pulse beyond number_of_pulses while the damage loop below still stops at
		// number_of_pulses, so the last pulse only counts and finishes. Example: 3 configured
		// pulses give 4 counted ones, with strikes on pulse numbers 0, 1 and 2.
		numberOfPulses++;
		// Pulses are ignored until 2.8 timestamp units after the cast; early ticks still reset
		// prevTime in SpellTick but do not advance the count.
		_pulsesStartTime = UserData.Instance.serverTimestamp + PULSES_OFFSET_FROM_ANIMATION;
	}

	protected override void Pulse()
	{
		if (UserData.Instance.serverTimestamp < _pulsesStartTime)
		{
			return;
		}
		// The attack sound starts on the third counted pulse.
		if (currentPulseNumber == 2)
		{
			string[] sfxClipNames = new string[1]
			{
				"Sound/SFX/SPELLS/spell_cannon_barrage_attack"
			};
			SFXManager.PlaySFX(sfxClipNames);
			soundPlaying = true;
		}
		if (buildingsInArea == null)
		{
			// Colliders are searched with layer mask 2048, and a Building is looked up on each
			// collider's object or its children.
			Collider[] colliders = Physics.OverlapSphere(spawnPosition, staticData.radius, 2048);
			buildingsInArea = new List<Building>();
			for (int i = 0; i < colliders.Length; i++)
			{
				Building building = colliders[i].GetComponentInChildren<Building>();
				if (building != null)
				{
					buildingsInArea.Add(building);
				}
			}
		}
		if (currentPulseNumber < userSpellInfo.Data.number_of_pulses)
		{
			for (int j = 0; j < buildingsInArea.Count; j++)
			{
				// A wall that falls is removed from the scene at once.
				if (buildingsInArea[j] == null)
				{
					continue;
				}
				bool damageSet = false;
				Vector3 position = buildingsInArea[j].transform.position;
				float x = position.x;
				float z = position.z;
				float damage = -1f;
				// The first strike's damage is banded by distance; later strikes deal _damagePerStrike.
				if (!_firstBombDropped)
				{
					// Squared x-z distance is compared with the squares of 33, 66 and 100,
					// matching the three damage fields. For example, a building 50 away gives
					// 2500, which falls in the middle band.
					if (!damageSet && (x - spawnPosition.x) * (x - spawnPosition.x) + (z - spawnPosition.z) * (z - spawnPosition.z) <= 1089f)
					{
						damage = staticData.damage_radius_0_33;
						damageSet = true;
					}
					if (!damageSet && (x - spawnPosition.x) * (x - spawnPosition.x) + (z - spawnPosition.z) * (z - spawnPosition.z) <= 4356f)
					{
						damage = staticData.damage_radius_34_66;
						damageSet = true;
					}
					if (!damageSet && (x - spawnPosition.x) * (x - spawnPosition.x) + (z - spawnPosition.z) * (z - spawnPosition.z) <= 10000f)
					{
						damage = staticData.damage_radius_67_100;
						damageSet = true;
					}
				}
				else
				{
					damage = _damagePerStrike;
				}
				// Other destroyed buildings are skipped, but they still stay in the list.
				if (buildingsInArea[j].health > 0f)
				{
					DamageData damageData = default(DamageData);
					damageData.damage = damage;
					damageData.type = DamageData.DAMAGE_TYPE.MAGIC;
					buildingsInArea[j].GotHit(damageData);
					CustomParams customParams = new CustomParams(position, damage.ToString(), Color.red, 20, 1f);
					OnCustomAffectedBySpellEvent(customParams);
				}
			}
			_firstBombDropped = true;
		}
		base.Pulse();
		if (currentPulseNumber >= numberOfPulses)
		{
			FinishSpell();
		}
	}
}
