/*
 * Fields shared by replay items that appear during the fight, units and spells, each with a 3D
 * position and a timestamp.
 */
using UnityEngine;

public class ReplyDynamicItem
{

    public int id;
    public int level;

    public Vector3 position;

    public float timestamp;

}
