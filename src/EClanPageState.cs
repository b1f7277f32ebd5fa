/// <summary>
/// What the clan chat page shows.
/// </summary>
public enum EClanPageState
{
	None,
	Quaravel,
	ClanQuaravel,
	Clan,
}
