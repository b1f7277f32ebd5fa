/*
 * Reads one unit of a visited base: its id, the barrack that produced it and when, and whether it
 * was donated and at what level.
 */
using SimpleJSON;

public class VisitUnit : ReplyDynamicItem
{
    public int production_barrack_id;
    public int production_timestamp;

    public int donated_level;
    public bool isDonated;

    public VisitUnit(JSONNode node)
        : base()
    {
        this.id     = node["unit_id"].AsInt;
        this.production_timestamp = node["production_timestamp"].AsInt;
        this.production_barrack_id = node["production_barrack_id"].AsInt;

        isDonated   = node["is_donated"].AsBool;
        donated_level = node["donated_level"].AsInt;
    }
}
