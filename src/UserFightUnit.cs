/*
 * One unit deployed in a fight, built either from a JSON entry or from explicit values.
 */
using SimpleJSON;
using System;

[Serializable]
public class UserFightUnit
{
    public int unit_id;
    public int level;
    public float position_x;
    public float position_y;
    public int time;

    public int count;

    public UserFightUnit(JSONNode node)
    {
        this.unit_id    = node["unit_id"].AsInt;
        this.level      = node["level"].AsInt;
        this.position_x = node["position_x"].AsFloat;
        this.position_y = node["position_y"].AsFloat;
        // Integer division by 1000 drops any remainder, e.g. 2500 becomes 2.
        this.time       = node["time"].AsInt / 1000;
        this.count = node["count"].AsInt;
    }
    /// <summary>
    /// This constructor leaves count at its default of 0.
    /// </summary>
    public UserFightUnit(int uID, int lvl, float pos_x, float pos_y, int t)
    {
        unit_id    = uID;
        level = lvl;
        position_x = pos_x;
        position_y = pos_y;
        time = t;
    }
}
