/*
 * Builds one unit from a replay JSON entry, reading position and time only when they are present
 * and non-empty.
 */
using UnityEngine;
using SimpleJSON;

public class ReplyUnit : ReplyDynamicItem
{

    public ReplyUnit(JSONNode node)
    {
        id = node["unit_id"].AsInt;
        level = node["level"].AsInt;
        if (!string.IsNullOrEmpty(node["position_x"]))
        {
            // The Vector2 converts to the Vector3 field with z = 0, so x and y land in the first
            // two components.
            position = new Vector2();
            position.x = node["position_x"].AsFloat;
            position.y = node["position_y"].AsFloat;
        }

        if (!string.IsNullOrEmpty(node["time"]))
        {
          
            // The raw time is divided by 1000, so 2500 becomes 2.5. When "time" is absent or
            // empty, the timestamp stays 0 and the unit sorts first in ReplyData.
            timestamp = node["time"].AsFloat / 1000;
        }
    }
}
