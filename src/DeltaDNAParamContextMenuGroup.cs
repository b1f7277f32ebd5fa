/// <summary>
/// Turns a context-menu button and the place the menu was opened into the two string parameters
/// cmAction and cmOpenLocation. create stores both enum values and then calls init, which maps each
/// one through a switch to a fixed label. For example, VIEW_CLAN opened from CHAT_CLAN registers
/// "ViewClan" and "Chat_Clan".
/// </summary>
public class DeltaDNAParamContextMenuGroup : DeltaDNAParamBaseGroup
{
	public enum ContextMenuButton
	{
		PROFILE,
		VISIT,
		VIEW_CLAN,
		INVITE_CLAN,
		REPORT_USER,
		ADD_FRIEND,
		NONE
	}
	
	public enum ContextMenuOpenLocation
	{
		CHAT_GLOBAL, 
		CHAT_CLAN, 
		LEADEBOARDS,
		FRIENDS,
		CLAN_UI,
		DEFENSE_LOG,
		ATTACK_LOG,
	}

	#region Private Fields
	private ContextMenuButton button;
	private ContextMenuOpenLocation openLocation;
	#endregion

	#region Public Methods
	public static DeltaDNAParamContextMenuGroup create(ContextMenuButton button, ContextMenuOpenLocation openLocation)
	{
		DeltaDNAParamContextMenuGroup actParam = new DeltaDNAParamContextMenuGroup();
		
		actParam.button = button;
		actParam.openLocation = openLocation;
		actParam.init();

		return actParam;
	}

	#endregion

	#region Protected Methods
	protected void init()
	{
		// Every ContextMenuButton member has a case, including NONE, which maps to "NoAction".
		string action = string.Empty;
		switch (button) 
		{
			case ContextMenuButton.ADD_FRIEND:
				action = "AddFriend";
			break;
			case ContextMenuButton.VISIT:
				action = "Visit";
			break;
			case ContextMenuButton.VIEW_CLAN:
				action = "ViewClan";
			break;
			case ContextMenuButton.INVITE_CLAN:
				action = "InviteClan";
			break;
			case ContextMenuButton.REPORT_USER:
				action = "ReportUser";
			break;
			case ContextMenuButton.PROFILE:
				action = "Profile";
			break;
			case ContextMenuButton.NONE:
				action = "NoAction";
			break;
		}

		registerParam("cmAction", action);
		
		// The same local is reused for the location label. It is reassigned only after the button
		// label has been registered, and strings are immutable, so overwriting it here leaves
		// cmAction unchanged.
		switch (openLocation) 
		{
			case ContextMenuOpenLocation.ATTACK_LOG:
				action = "Attack_Log";
			break;
			case ContextMenuOpenLocation.DEFENSE_LOG:
				action = "Defense_Log";
			break;
			case ContextMenuOpenLocation.CLAN_UI:
				action = "Clan_UI";
			break;
			case ContextMenuOpenLocation.FRIENDS:
				action = "Friends";
			break;
			case ContextMenuOpenLocation.LEADEBOARDS:
				action = "Leaderboard";
			break;
			case ContextMenuOpenLocation.CHAT_CLAN:
				action = "Chat_Clan";
			break;
			case ContextMenuOpenLocation.CHAT_GLOBAL:
				action = "Chat_Global";
			break;
		}
		
		registerParam("cmOpenLocation", action);
	}
	#endregion
}
