/*
 * Fields shared by placed defender objects in a replay (buildings, traps, decorations), each with
 * a 2D map position.
 */
using UnityEngine;

public class ReplyStaticItem
{

    public int id;
    public int level;

    public Vector2 position;

    public float buildingTimestamp;
    public float productionTimestamp;
    public bool isArmed;
}
