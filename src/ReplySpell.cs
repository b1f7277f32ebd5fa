/*
 * Builds one attacker spell from a replay JSON entry, placing it on the ground plane and keeping
 * its raw time.
 */
using UnityEngine;
using SimpleJSON;

public class ReplySpell : ReplyDynamicItem
{

    public ReplySpell(JSONNode node)
    {
        id = node["spell_id"].AsInt;
        level = node["level"].AsInt;
        float x = node["position_x"].AsFloat;
        float y = node["position_y"].AsFloat;
        // The JSON y coordinate goes into the vector's z component with height 0; for example (4,
        // 9) becomes (4, 0, 9).
        position = new Vector3(x, 0, y);
        timestamp = node["time"].AsFloat;
    }

}
