/*
 * Reads a visited player's profile, resources, league, clan emblem, shield and builder counts from
 * one JSON user model.
 */
using SimpleJSON;

public class VisitUserModel : ReplyUserModel
{
    public int quaravelId;

    public int shield;

    public int builders;
    public int totalBuilders;

    public float total_exp;

    public VisitUserModel(JSONNode node)
        : base(node)
    {
        // These assignments run after the base constructor has read the same node, so they
        // override any value it set for the same fields.
        id = node["id"].AsInt;
        quaravelId = node["quaravel_id"].AsInt;

        name = node["name"].Value;
        faction = node["faction"].AsInt;
        exp = node["exp"].AsInt;
        total_exp = node["total_exp"].AsFloat;
        level = node["level"].AsInt;

        gold = node["gold"].AsInt;
        elixir = node["elixir"].AsInt;
        total_gold = node["total_gold"].AsInt;
        total_elixir = node["total_elixir"].AsInt;

        trophies = node["trophies"].AsInt;
        league = node["league"].AsInt;
        clan_name = node["clan_name"].Value;

        // The clan_emblem_* JSON keys map to the shorter clan_back, clan_shape and clan_image
        // fields.
        clan_back = node["clan_emblem_back"].AsInt;
        clan_shape = node["clan_emblem_shape"].AsInt;
        clan_image = node["clan_emblem_image"].AsInt;

        shield = node["shield"].AsInt;

        builders = node["builders"].AsInt;
        totalBuilders = node["total_builders"].AsInt;
    }
}
