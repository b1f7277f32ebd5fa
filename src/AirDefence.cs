/*
 * Air-defence war building: on start it shows the shadow for its faction, and when it attacks it
 * plays a rocket sound for ninjas or a crossbow sound for pirates. Each shot starts at the
 * shooting point that matches the current animator index.
 */
using UnityEngine;

public class AirDefence : WarBuilding
{
    [SerializeField]
    StartShootingPoints startShootingPoints;


    public override bool IsWarBuilding()
    {
        return true;
    }

    void Start()
    {
        shadowNinjas.SetActive(faction == Faction.ninja);
        shadowPirates.SetActive(faction == Faction.pirate);
        base.Start();
    }

    protected override void PlayAttackSound()
    {
        string race = faction == Faction.ninja ? "NINJA/" : "PIRATE/";
        string[] paths = faction == Faction.ninja ?
            new string[] { "Sound/SFX/BUILDINGS/" + race + "building_rocket_attack" } :
            new string[] { "Sound/SFX/BUILDINGS/" + race + "building_crossbow_attack" };
        SFXManager.PlaySFX(paths);
    }

    protected override Vector3 GetStartAttackPoint(float angle)
    {
        // The angle argument is ignored, so the start point depends only on _animatorIndex.
        Transform pointTransform = startShootingPoints.GetPointFromIndex(_animatorIndex);
        return pointTransform.position;
    }
}
