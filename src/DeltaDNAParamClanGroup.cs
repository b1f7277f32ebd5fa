/// <summary>
/// Supplies clan parameters for analytics events, reading the clan ID, member count, leadership
/// flag and troop donation totals from the UserData singleton when init registers them.
/// </summary>
public class DeltaDNAParamClanGroup : DeltaDNAParamBaseGroup
{
	public static DeltaDNAParamClanGroup create()
	{
		DeltaDNAParamClanGroup group = new DeltaDNAParamClanGroup();
		
		group.init();
		
		return group;
	}
	#region Protected Methods
	
	protected void init()
	{
		registerParam("cID", 			getID);
		registerParam("cSize", 			getSize);
		registerParam("cOwner", 		getOwner);
		registerParam("cDonate", 		getDonate);
		registerParam("cReceiveDonate", getReceiveDonate);
	}
	
	#endregion

	public int getID
	{
		get { return SingletonMonoBehaviour<UserData>.Instance.clanId; }
	}
	
	/// <summary>
	/// Returns myClanInfo.membersCount, or 0 when there is no clan info, so a player outside any
	/// clan reports size 0.
	/// </summary>
	public int getSize
	{
		get
		{
			int ret = 0;
			int total = 0;
			if (SingletonMonoBehaviour<UserData>.Instance.myClanInfo != null)
			{
				ret = SingletonMonoBehaviour<UserData>.Instance.myClanInfo.membersCount;
				total = SingletonMonoBehaviour<UserData>.Instance.myClanInfo.totalMembers;
			}
				
			return ret;
		}
	}
	
	/// <summary>
	/// False when myClanInfo is null; otherwise true only if the clan leader ID equals this user's
	/// ID.
	/// </summary>
	public bool getOwner
	{
		get
		{ 
			return SingletonMonoBehaviour<UserData>.Instance.myClanInfo != null && SingletonMonoBehaviour<UserData>.Instance.myClanInfo.leaderId == SingletonMonoBehaviour<UserData>.Instance.UserId; 
		}
	}
	
	public int getDonate
	{
		get { return SingletonMonoBehaviour<UserData>.Instance.troopsDonated; }
	}
	
	public int getReceiveDonate
	{
		get { return SingletonMonoBehaviour<UserData>.Instance.troopsRecieved; }
	}
}
