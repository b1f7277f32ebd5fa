/// <summary>
/// A unit's or texture set's faction. The callers spell the two factions in several ways; each
/// spelling has the number of its faction. The numbers are the server's faction codes (1 pirate,
/// 2 ninja), which BriefUserInformation, UnitsSpawner and ReplyManager cast directly; None (0) is
/// the neutral set, which BuildingVisuals shows as ninja; all is both.
/// </summary>
public enum EFractionType
{
	None = 0,
	Pirat = 1,
	Pirate = 1,
	pirates = 1,
	People = 1,
	Monk = 1,
	KUNGFU = 1,
	Ninja = 2,
	Ninjas = 2,
	NINJA = 2,
	ninja = 2,
	all = 3,
}
