/// <summary>
/// Holds player statistics used by the analytics parameter groups. Most are properties that read
/// and write named entries through the base class's selectInt, selectString and update, each under
/// a key equal to the property's name. Two counters are plain fields kept only on the instance, and
/// DeltaDNAParamMultiPlayerGroup zeroes them when it reads them.
/// </summary>
public class StatisticLocalData:ControlledLocalData
{
	/// <summary>
	/// Not routed through update, so changes here do not go through the base class's storage.
	/// </summary>
	public int nextMatchCount;
	public int defStrholdLvl;

	#region Get-Set
	public int attacksTotalCount
	{
		get { return selectInt("attacksTotalCount"); }
		set { update("attacksTotalCount", value); }
	}

	public int userLastLogin
	{
		get { return selectInt("userLastLogin"); }
		set { update("userLastLogin", value); }
	}

	public int userLastBuild
	{
		get { return selectInt("userLastBuild"); }
		set { update("userLastBuild", value); }
	}

	public int userLastAttack
	{
		get { return selectInt("userLastAttack"); }
		set { update("userLastAttack", value); }
	}

	public int userPaying
	{
		get { return selectInt("userPaying"); }
		set { update("userPaying", value); }
	}

	public string userCountry
	{
		get { return selectString("userCountry"); }
		set { update("userCountry", value); }
	}

	public int userLoginDays
	{
		get { return selectInt("userLoginDays"); }
		set { update("userLoginDays", value); }
	}
	public int msgPublicChatCount
	{
		get { return selectInt("msgPublicChatCount"); }
		set { update("msgPublicChatCount", value); }
	}
	public int msgClanChatCount
	{
		get { return selectInt("msgClanChatCount"); }
		set { update("msgClanChatCount", value); }
	}
	public int msgReplSentCount
	{
		get { return selectInt("msgReplSentCount"); }
		set { update("msgReplSentCount", value); }
	}
	public int msgReplWatchCount
	{
		get { return selectInt("msgReplWatchCount"); }
		set { update("msgReplWatchCount", value); }
	}
	
	/// <summary>
	/// An empty stored string is reported as "None"; the setter stores whatever it is given.
	/// tutorialFinalFactionChoice behaves the same way.
	/// </summary>
	public string tutorialFristFactionChoice
	{
		get
		{
			var res = selectString("tutorialFristFactionChoice");
			return res == string.Empty ? "None" : res;	
		}
		set { update("tutorialFristFactionChoice", value); }
	}
	
	public string tutorialFinalFactionChoice
	{
		get
		{
			var res = selectString("tutorialFinalFactionChoice");
			return res == string.Empty ? "None" : res;	
		}
		set { update("tutorialFinalFactionChoice", value); }
	}
	#endregion
}
