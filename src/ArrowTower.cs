/*
 * Watch-tower war building that shows its faction's shadow, plays that faction's watch-tower
 * attack sound, and picks a shot origin by the 90-degree sector the attack angle falls in.
 */
using UnityEngine;

public class ArrowTower : WarBuilding
{
    [SerializeField]
    Transform[] _startAttackPoints;

    private void Start()
    {
        shadowNinjas.SetActive(faction == Faction.ninja);
        shadowPirates.SetActive(faction == Faction.pirate);
        base.Start();
    }

    protected override void PlayAttackSound()
    {
        string race = faction == Faction.ninja ? "NINJA/" : "PIRATE/";
        string[] paths = new string[] { "Sound/SFX/BUILDINGS/" + race + "building_watch_tower_attack" };
        SFXManager.PlaySFX(paths);
    }

    protected override Vector3 GetStartAttackPoint(float angle)
    {
        // Negative angles wrap into 0..360 first. For example, -30 becomes 330 and gives index 3,
        // 135 gives index 1, and 360 gives 4, which the clamp pulls down to the last point.
        if (angle < 0)
        {
            angle = 360 + angle;
        }
        int index = (int)Mathf.Floor((angle / 90));
        if (index >= _startAttackPoints.Length)
            index = _startAttackPoints.Length - 1;

        return _startAttackPoints[index].position;
    }
}
