/*
 * Copies one building's id, level, position and timestamps from a JSON node into the fields
 * inherited from ReplyStaticItem.
 */
using UnityEngine;
using SimpleJSON;

public class ReplyBuilding : ReplyStaticItem
{
    public ReplyBuilding(JSONNode node)
    {
        id = node["building_id"].AsInt;
        level = node["level"].AsInt;

        float posX = node["position_x"].AsFloat;
        float posY = node["position_y"].AsFloat;
        position = new Vector2(posX, posY);

        buildingTimestamp = node["building_timestamp"].AsFloat;

        // Assigned only when the key is present; otherwise productionTimestamp keeps its prior
        // value.
        if (node["production_timestamp"] != null)
        {
            productionTimestamp = node["production_timestamp"].AsFloat;
        }

    }
}
