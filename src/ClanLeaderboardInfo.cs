/*
 * Adds a leaderboard delta to the clan data read from a JSON node, and reapplies trophies after
 * the base update.
 */
using SimpleJSON;

public class ClanLeaderboardInfo : ClanInfo
{
    public int delta;

    public ClanLeaderboardInfo(JSONNode node) : base(node)
    {

    }

    public override void UpdateClanInfo(JSONNode node)
    {
        base.UpdateClanInfo(node);

        // Each field is overwritten only when the node's lookup for its key is not null.
        if (node["delta"] != null)
        {
            this.delta = node["delta"].AsInt;
        }

        if (node["trophies"] != null)
        {
            this.trophies = node["trophies"].AsInt;
        }
    }
}
