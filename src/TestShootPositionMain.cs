/*
 * Editor tool that runs in edit mode. When InitListPositions is ticked, it replaces the
 * controller's list with two freshly built faction entries, each holding eight shoot directions.
 * The checkbox is cleared before the rebuild, so it acts as a one-shot button.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode] 
public class TestShootPositionMain : MonoBehaviour
{
    public UnitShootPositionController UnitShootPositionController;

	public bool InitListPositions;

	void Update()
	{
		if (InitListPositions)
		{
			InitListPositions = false;
			InitPositions();
		}
	}

	void InitPositions()
	{
		// Both entries come from the same builder, and neither FactionType nor FactionProjectile
		// is set, so both keep their default values.
		UnitShootPositionController.UnitShootPositionsListForFaction = new List<CShootPositionsForFraction>()
		{
			FactionPositionInit(),
		    FactionPositionInit(),
		};
	}

	CShootPositionsForFraction FactionPositionInit()
	{
		var factionPositionInit = new CShootPositionsForFraction();
		factionPositionInit.ShootDirections = new List<CShootDirection>();
		factionPositionInit.ShootDirections.Add(new CShootDirection()
		{
			DirectionName = "Вверх",
			UnitAnimationDirection = EUnitAnimationPosition.Up
		});
		factionPositionInit.ShootDirections.Add(new CShootDirection()
		{
			DirectionName = "Влево-вверх",
			UnitAnimationDirection = EUnitAnimationPosition.UpLeft
		});
		factionPositionInit.ShootDirections.Add(new CShootDirection()
		{
			DirectionName = "Влево",
			UnitAnimationDirection = EUnitAnimationPosition.Left
		});
		factionPositionInit.ShootDirections.Add(new CShootDirection()
		{
			DirectionName = "Влево-вниз",
			UnitAnimationDirection = EUnitAnimationPosition.DownLeft
		});
		factionPositionInit.ShootDirections.Add(new CShootDirection()
		{
			DirectionName = "Вниз",
			UnitAnimationDirection = EUnitAnimationPosition.Down
		});
		// Right-side directions reuse the matching left-side animation position with
		// DirectionIsFlip set. A lookup by direction and flip therefore finds them as separate
		// entries.
		factionPositionInit.ShootDirections.Add(new CShootDirection()
		{
			DirectionName = "Вниз-вправо",
			UnitAnimationDirection = EUnitAnimationPosition.DownLeft,
			DirectionIsFlip = true
		});
		factionPositionInit.ShootDirections.Add(new CShootDirection()
		{
			DirectionName = "Вправо",
			UnitAnimationDirection = EUnitAnimationPosition.Left,
			DirectionIsFlip = true
		});
		factionPositionInit.ShootDirections.Add(new CShootDirection()
		{
			DirectionName = "Вправо-вверх",
			UnitAnimationDirection = EUnitAnimationPosition.UpLeft,
			DirectionIsFlip = true
		});
		return factionPositionInit;
	}
}
