/*
 * Reads the fight summary of a replay from its JSON object, one integer per key, with a missing or
 * non-numeric key giving 0.
 */
using SimpleJSON;
using UnityEngine;

public class ReplyFightModel
{
    public int id;
    public int attacker_id;
    public int defender_id;
    public int gold_grabbed;
    public int elexir_grabbed;
    public int attacker_rating_delta;
    public int defender_rating_delta;
    public int fight_delta;
    /// <summary>
    /// Read as an integer flag rather than a bool, so callers compare it with numbers.
    /// </summary>
    public int is_finished;

    public ReplyFightModel(JSONNode node)
    {

        id = node["id"].AsInt;
        attacker_id = node["attacker_id"].AsInt;
        defender_id = node["defender_id"].AsInt;
        gold_grabbed = node["gold_grabbed"].AsInt;
        elexir_grabbed = node["elexir_grabbed"].AsInt;
        attacker_rating_delta = node["attacker_rating_delta"].AsInt;
        defender_rating_delta = node["defender_rating_delta"].AsInt;
        fight_delta = node["fight_delta"].AsInt;
        is_finished = node["is_finished"].AsInt;
    }
}
