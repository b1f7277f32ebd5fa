/// <summary>
/// How players join a clan. The numbers are the server's join_type (1 open, 2 invite, 3 closed);
/// the create/edit selector is the value minus one.
/// </summary>
public enum ClanJoinType
{
	JoinTypeOpen = 1,
	JoinTypeInvite = 2,
	JoinTypeClosed = 3,
}
