/*
 * Builds the "clanJoined" analytics event, which carries no parameters of its own, only the user,
 * clan and Quaravel groups, each read from current game state at creation.
 */
using UnityEngine;
using SimpleJSON;

public class ClanJoinedDDNAEvent : DeltaDNABaseEvent
{

	public static ClanJoinedDDNAEvent create()
	{
		ClanJoinedDDNAEvent ach = new ClanJoinedDDNAEvent();
		ach.init();
		return ach;
	}
	#region Private Methods

	protected void init()
	{
		eventName = "clanJoined";
		
		registerGroup(DeltaDNAParamUserGroup.create());
		registerGroup(DeltaDNAParamClanGroup.create());		
		registerGroup(DeltaDNAParamQuaravelGroup.create());
	}
	#endregion
}
