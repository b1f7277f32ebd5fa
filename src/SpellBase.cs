/*
 * Common base for timed battle spells: it holds the cast position, the spell's static data and the
 * pulse counters, and drives pulses from the server timestamp. SpellTick is meant to be called
 * repeatedly; each due tick calls the virtual Pulse. Subclasses override Pulse to apply their
 * effect and call base.Pulse to count it. They then call FinishSpell to hand the spell back to
 * SpellsManager. The two static events carry floating-text and custom effect data to subscribers.
 */
using System;
using static HitManager;
using UnityEngine;

public class SpellBase
{
	protected Vector3 spawnPosition;

	protected SpellData userSpellInfo;

	protected SpellsStaticData staticData;

	protected int numberOfPulses;

	protected double timeBetweenPulses;

	protected double timeDiff;

	protected GameObject spellCircle;

	protected Color spellColor;

	protected float spellAlpha;

	protected int currentPulseNumber;

	protected double prevTime;

	protected SpellTypeID typeId;

	protected bool soundPlaying;

	public static event Action<Warrior, string, Color> warriorAffectedBySpellEvent;

	public static event Action<CustomParams> customAffectedBySpellEvent;

	public SpellBase(SpellData userSpellInfo, Vector3 spawnPosition, GameObject spellCircle)
	{
		this.userSpellInfo = userSpellInfo;
		staticData = userSpellInfo.Data;
		this.spawnPosition = spawnPosition;
		numberOfPulses = userSpellInfo.Data.number_of_pulses;
		timeBetweenPulses = userSpellInfo.Data.time_between_pulses;
		typeId = (SpellTypeID)staticData.id;
		currentPulseNumber = 0;
		// Timing starts at construction, so the first pulse comes one interval after the cast
		// rather than at once.
		prevTime = UserData.Instance.serverTimestamp;
		this.spellCircle = spellCircle;
	}

	public readonly SpellTypeID[] AttackSpells = new SpellTypeID[1]
	{
		SpellTypeID.CannonBarrage
	};

	public readonly SpellTypeID[] DefenceSpells = new SpellTypeID[2]
	{
		SpellTypeID.RejuvenatingWind,
		SpellTypeID.Protection
	};

	public readonly SpellTypeID[] EffectSpells = new SpellTypeID[3]
	{
		SpellTypeID.Ferocity,
		SpellTypeID.SmokeBomb,
		SpellTypeID.DrunkenRage
	};

	public virtual void SpellTick()
	{
		if (currentPulseNumber >= numberOfPulses)
		{
			return;
		}
		// Example: interval 1.0, prevTime 10.0. At 10.6 timeDiff is 0.4 and nothing happens; at
		// 11.0 it is 0, so Pulse runs and prevTime becomes 11.0. A long gap between ticks still
		// yields one pulse per tick.
		timeDiff = timeBetweenPulses - Math.Abs(UserData.Instance.serverTimestamp - prevTime);
		if (!(timeDiff > 0.0))
		{
			prevTime = UserData.Instance.serverTimestamp;
			Pulse();
		}
	}

	protected virtual void Pulse()
	{
		currentPulseNumber++;
	}

	protected void OnWarriorAffectedBySpellEvent(Warrior obj, string text, Color color)
	{
		// Invoked without a null check; HitManager subscribes to it when it is created.
		SpellBase.warriorAffectedBySpellEvent(obj, text, color);
	}

	protected void OnCustomAffectedBySpellEvent(CustomParams customParams)
	{
		SpellBase.customAffectedBySpellEvent(customParams);
	}

	protected virtual void FinishSpell()
	{
		SingletonMonoBehaviour<SpellsManager>.Instance.FinishSpell(userSpellInfo.SpellId, this);
	}

	public void ForceFinishSpell()
	{
		FinishSpell();
	}

	/// <summary>
	/// True only for non-enemy units whose ground transform lies inside the circle of
	/// staticData.radius around the cast point, measured on x and z only, so height is ignored.
	/// </summary>
	protected bool IsWithinArea(Warrior unit)
	{
		if (unit == null || unit.UnitAttachment == EUnitAttachment.Enemy)
		{
			return false;
		}
		if (unit != null && unit.GroundControlTransform != null)
		{
			float x = unit.GroundControlTransform.position.x;
			float z = unit.GroundControlTransform.position.z;
			return (x - spawnPosition.x) * (x - spawnPosition.x) + (z - spawnPosition.z) * (z - spawnPosition.z) <= staticData.radius * staticData.radius;
		}
		return false;
	}
}
