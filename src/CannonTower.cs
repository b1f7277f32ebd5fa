/*
 * Cannon war building that shows its faction's shadow, plays the cannon attack sound, and fires
 * from the shooting point for the current animator index, ignoring the angle.
 */
using UnityEngine;

public class CannonTower : WarBuilding
{
    [SerializeField]
    StartShootingPoints startShootingPoints;

    Vector3 startShotPoint;
    int lastBulletIndex;

    public static CannonTower I;

    public override bool IsWarBuilding()
    {
        return true;
    }

    private void Start()
    {
        I = this;
        shadowNinjas.SetActive(faction == Faction.ninja);
        shadowPirates.SetActive(faction == Faction.pirate);
        base.Start();
    }

    protected override void PlayAttackSound()
    {
        Sounds.Building_CannonTowerAttack();
    }

    protected override Vector3 GetStartAttackPoint(float angle)
    {
        Transform pointTransform = startShootingPoints.GetPointFromIndex(_animatorIndex);
        return pointTransform.position;
    }
}
