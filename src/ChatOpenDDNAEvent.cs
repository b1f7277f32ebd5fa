/*
 * Builds the "chatOpen" analytics event from two floats and a group count. It adds the user,
 * Quaravel and clan groups and the account type, read when the event is created.
 */
using System;
using UnityEngine;

using SimpleJSON;


public class ChatOpenDDNAEvent : DeltaDNABaseEvent
{
	#region	Public Methods

	public static ChatOpenDDNAEvent create(float chatOpen, float chatClosed, int groupsOpened)
	{
		ChatOpenDDNAEvent ach = new ChatOpenDDNAEvent();
		// Convert.ToInt32 rounds to nearest with ties to even (2.5 gives 2, 3.5 gives 4), and
		// out-of-range values throw OverflowException.
		ach.init(Convert.ToInt32(chatOpen), Convert.ToInt32(chatClosed), groupsOpened);
		return ach;
	}

	#endregion

	#region Private Methods
	protected void init(int chatOpen, int chatClosed, int groupsOpened)
	{
		eventName = "chatOpen";


		registerGroup(DeltaDNAParamUserGroup.create());
		registerGroup(DeltaDNAParamQuaravelGroup.create());
		registerGroup(DeltaDNAParamClanGroup.create());

		registerParam("chatOpen", chatOpen);
		registerParam("chatClosed", chatClosed);
		registerParam("chatGroupJoined", groupsOpened);
		
		registerParam("pgsAccountType", SingletonMonoBehaviour<QuaravelManager>.Instance.GetUserInfo.AccountType.ToString());
	}
	#endregion

}
