/*
 * Plain record holding a target ID, a world position and a time.
 */
using UnityEngine;

public class WarriorStep
{
    public int targetID { get; set; }
    public Vector3 position { get; set; }
    public float time { get; set; }
}
