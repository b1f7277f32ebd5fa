/*
 * Fire magic tower that shows its faction's shadow, picks the ninja or pirate shooting points
 * after base start, and fires from the point for its level.
 */
using UnityEngine;

public class FireTower : WarBuilding
{
    [SerializeField]
    StartShootingPoints startShootingPointsNinjas;

    [SerializeField]
    StartShootingPoints startShootingPointsPirates;

    private StartShootingPoints startShootingPoints;

	private BuildingAnimator buildingAnimator;

    private void Start()
    {
        shadowNinjas.SetActive(faction == Faction.ninja);
        shadowPirates.SetActive(faction == Faction.pirate);
        base.Start();
        startShootingPoints = faction == Faction.ninja ? startShootingPointsNinjas : startShootingPointsPirates; 
    }

    protected override void PlayAttackSound()
    {
        Sounds.Building_FireMagicTowerAttack();
    }

    protected override Vector3 GetStartAttackPoint(float angle)
    {
        // Levels count from 1, so level 1 uses point index 0. The angle is ignored.
        return startShootingPoints.GetPointFromIndex(level - 1).position;
    }
}
