/// <summary>
/// Adds visit-only fields to the static item type: collected gold and elixir, the destroyed state,
/// and the boost and collect timestamps.
/// </summary>
public class VisitStaticData : ReplyStaticItem
{
    public int collectedGold;
    public int collectedElixir;
    public bool is_destroyed;
    public int boost_timestamp;
    public int collect_timestamp;
}
