/*
 * Builds one defender decoration from a replay JSON entry, reading its id, level and flat map
 * position.
 */
using UnityEngine;
using SimpleJSON;

public class ReplyDecoration : ReplyStaticItem
{

    public ReplyDecoration(JSONNode node)
    {

        id = node["decoration_id"].AsInt;
        level = node["level"].AsInt;
        float x = node["position_x"].AsFloat;
        float y = node["position_y"].AsFloat;
        // The map position stays two-dimensional, as ReplyStaticItem stores it.
        position = new Vector2(x, y);
    }



}
