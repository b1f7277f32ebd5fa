/*
 * Builds one defender trap from a replay JSON entry, reading its id, level, position and armed
 * state.
 */
using UnityEngine;
using SimpleJSON;

public class ReplyTraps : ReplyStaticItem
{

    public ReplyTraps(JSONNode node)
    {

        id = node["trap_id"].AsInt;
        level = node["level"].AsInt;
        float x = node["position_x"].AsFloat;
        float y = node["position_y"].AsFloat;
        position = new Vector2(x, y);
        // isArmed comes from the inherited field, so other static items leave it at false.
        isArmed = node["is_armed"].AsBool;
    }

}
