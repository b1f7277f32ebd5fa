/*
 * Stores, per faction, the projectile start offsets and effect settings for each animation
 * direction, and answers lookups by faction, direction and flip. The controller finds the first
 * entry for the faction and delegates to it. That entry returns the first direction whose
 * animation position and flip both match. A miss logs a message and returns Vector3.zero, 0 or
 * false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public class CShootPositionsForFraction
{
	public EFractionType FactionType;
	public ProjectileBase FactionProjectile;
	public List<CShootDirection> ShootDirections;

	/// <summary>
	/// Only this lookup uses frameIndex, which it passes to the matched direction. Later entries
	/// with the same direction and flip are never reached.
	/// </summary>
	public Vector3 GetPositionForProjectile(EUnitAnimationPosition unitAnimationDirection, bool flip, int frameIndex)
	{
		for (var i = 0; i < ShootDirections.Count; i++)
		{
			var shootDirection = ShootDirections[i];
			if (shootDirection.UnitAnimationDirection == unitAnimationDirection)
				if (shootDirection.DirectionIsFlip == flip)
				{
					return shootDirection.GetPositionForProjectile(frameIndex);
				}
		}
		Debug.Log("не удалось получить точку для выстрела");
		return Vector3.zero;
	}

	/// <summary>
	/// frameIndex is ignored, so the angle is the same for every frame of a direction.
	/// </summary>
	public float GetAngleForInitialEffect(EUnitAnimationPosition unitAnimationDirection, bool flip, int frameIndex)
	{
		for (var i = 0; i < ShootDirections.Count; i++)
		{
			var shootDirection = ShootDirections[i];
			if (shootDirection.UnitAnimationDirection == unitAnimationDirection)
				if (shootDirection.DirectionIsFlip == flip)
				{
					return shootDirection.InitAngle;
				}
		}
		Debug.Log("не удалось получить угол для еффекта для выстрела");
		return 0;
	}

	public bool GetBoolValueOfEffect(EUnitAnimationPosition unitAnimationDirection, bool flip, int frameIndex)
	{
		for (var i = 0; i < ShootDirections.Count; i++)
		{
			var shootDirection = ShootDirections[i];
			if (shootDirection.UnitAnimationDirection == unitAnimationDirection)
				if (shootDirection.DirectionIsFlip == flip)
				{
					return shootDirection.BoolValue;
				}
		}
		Debug.Log("не удалось получить bool еффекта для выстрела");
		return false;
	}
}

[ExecuteInEditMode] [Serializable]
public class UnitShootPositionController : MonoBehaviour
{
	/// <summary>
	/// Serialized so that the list, whether set in the inspector or by the edit-mode builder, is
	/// kept with the object.
	/// </summary>
	[SerializeField] private List<CShootPositionsForFraction> _unitShootPositionsListForFaction;

	public List<CShootPositionsForFraction> UnitShootPositionsListForFaction
	{
		get { return _unitShootPositionsListForFaction; }
		set { _unitShootPositionsListForFaction = value; }
	}

	public void Update()
	{
	}

	/// <summary>
	/// If the faction matches but the direction does not, the inner lookup's log and zero are
	/// returned, and later entries for the same faction are not tried. An empty list logs and
	/// returns Vector3.zero.
	/// </summary>
	public Vector3 GetPositionForProjectile(EFractionType fractionType, EUnitAnimationPosition unitAnimationDirection, bool flip, int frameIndex)
	{
		for (int i = 0; i < UnitShootPositionsListForFaction.Count; i++)
		{
			var shootPositionsForFraction = UnitShootPositionsListForFaction[i];
			if(shootPositionsForFraction.FactionType == fractionType)
				return shootPositionsForFraction.GetPositionForProjectile(unitAnimationDirection, flip, frameIndex);
		}

		Debug.Log("не удалось получить точку для выстрела");
		return Vector3.zero;
	}

	public bool GetBoolValueEffect(EFractionType fractionType, EUnitAnimationPosition unitAnimationDirection, bool flip, int frameIndex)
	{
		for (int i = 0; i < UnitShootPositionsListForFaction.Count; i++)
		{
			var shootPositionsForFraction = UnitShootPositionsListForFaction[i];
			if (shootPositionsForFraction.FactionType == fractionType)
				return shootPositionsForFraction.GetBoolValueOfEffect(unitAnimationDirection, flip, frameIndex);
		}

		Debug.Log("не удалось получить bool еффекта для выстрела");
		return false;
	}

	public float GetAngleForInitialEffect(EFractionType fractionType,  EUnitAnimationPosition unitAnimationDirection, bool flip, int frameIndex)
	{
		for (int i = 0; i < UnitShootPositionsListForFaction.Count; i++)
		{
			var shootPositionsForFraction = UnitShootPositionsListForFaction[i];
			if (shootPositionsForFraction.FactionType == fractionType)
				return shootPositionsForFraction.GetAngleForInitialEffect(unitAnimationDirection, flip, frameIndex);
		}

		Debug.Log("не удалось получить угол для еффекта для выстрела");
		return 0;
	}
}
