/// <summary>
/// A unit's or texture set's faction. The callers spell the two factions in several ways; each
/// spelling has the number of its faction. Ninja is 1 and the other faction 2 (ReplyManager casts
/// isNinja ? 1 : 2); None (0) is the neutral set, which BuildingVisuals shows as ninja; all is both.
/// </summary>
public enum EFractionType
{
	None = 0,
	Ninja = 1,
	Ninjas = 1,
	NINJA = 1,
	ninja = 1,
	Pirat = 2,
	Pirate = 2,
	pirates = 2,
	People = 2,
	Monk = 2,
	KUNGFU = 2,
	all = 3,
}
