/*
 * Reads one building entry of a visited base into the inherited item fields: id, level, position,
 * timestamps, destroyed flag and boost time.
 */
using SimpleJSON;
using UnityEngine;

public class VisitBuilding : VisitStaticData
{
    public VisitBuilding(JSONNode node)
        : base()
    {
        this.id = node["building_id"].AsInt;
        this.level = node["level"].AsInt;
        float _x = node["position_x"].AsFloat;
        float _y = node["position_y"].AsFloat;
        this.position = new Vector2(_x, _y);
        this.buildingTimestamp = node["building_timestamp"].AsFloat;
        // production_timestamp is assigned only when the node reports the key as present;
        // otherwise the field keeps the value it already had.
        if (node["production_timestamp"] != null)
			this.productionTimestamp = node["production_timestamp"].AsFloat;
        this.is_destroyed = node["is_destroyed"].AsBool;
        this.boost_timestamp = node["boost_timestamp"].AsInt;
    }
}
