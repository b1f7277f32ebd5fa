/*
 * Reads one rubbish entry of a visited base into its id, position and collect timestamp; no other
 * inherited field is set here.
 */
using SimpleJSON;
using UnityEngine;

public class VisitRubbish : VisitStaticData
{
    public VisitRubbish(JSONNode node)
        : base()
    {
        this.id = node["rubbish_id"].AsInt;
        float _x = node["position_x"].AsFloat;
        float _y = node["position_y"].AsFloat;
        this.position = new Vector2(_x, _y);
        this.collect_timestamp = node["collect_timestamp"].AsInt;
    }
}
