/// <summary>
/// Supplies Quaravel account parameters: the stored ID, a reputation level, a reward status label
/// and whether the user was verified at registration. The level falls back to 0 when
/// QuaravelManager is not authorized, and every value is read once when init registers it.
/// </summary>
public class DeltaDNAParamQuaravelGroup : DeltaDNAParamBaseGroup
{

	public static DeltaDNAParamQuaravelGroup create()
	{
		DeltaDNAParamQuaravelGroup group = new DeltaDNAParamQuaravelGroup();
		
		group.init();
		
		return group;
	}
	#region Protected Methods
	protected void init()
	{
		registerParam("palID", 			      getQuaravelID);
		registerParam("palLvl", 		      getQuaravelLvl);
		registerParam("palReward",           getQuaravelReward);
		registerParam("palExisting", 	      getQuaravelExisting);
    }
    #endregion

    private int getQuaravelID
    {
        get { return SingletonMonoBehaviour<UserData>.Instance.quaravelId; }
    }

    private int getQuaravelLvl
    {
        get
        {
            return SingletonMonoBehaviour<QuaravelManager>.Instance.isAuthorizated ? SingletonMonoBehaviour<QuaravelManager>.Instance.GetUserInfo.ReputationLevel : 0;
        }
    }

    private int getQuaravelFriendsCount
    {
        get
        {
            return SingletonMonoBehaviour<QuaravelManager>.Instance.isAuthorizated ? SingletonMonoBehaviour<QuaravelManager>.Instance.GetUserContacts.Count : 0;
        }
    }

    /// <summary>
    /// Picks one of four labels from two checks, verification first and then client install. A
    /// verified user with the client installed gives "Verified and Downloaded"; an unverified user
    /// without it gives "Unverified".
    /// </summary>
    private string getQuaravelReward
    {
        get
        {
            if (SingletonMonoBehaviour<QuaravelManager>.Instance.IsUserVerified())
            {
                return QuaravelManager.GetQuaravelConnect.IsClientInstalled ? "Verified and Downloaded" : "Verified";
            }
            else
            {
                return QuaravelManager.GetQuaravelConnect.IsClientInstalled ? "Unverified Downloaded" : "Unverified";
            }
        }
    }

    /// <summary>
    /// True only when userVerifiedOnRegister is exactly 1.
    /// </summary>
    private bool getQuaravelExisting
    {
        get
        {
            return SingletonMonoBehaviour<UserData>.Instance.userVerifiedOnRegister == 1;
        }
    }
}
