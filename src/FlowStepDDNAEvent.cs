/*
 * Builds the "flowStep" analytics event for a button press in a flow. It tags the event with the
 * trigger that started the flow, the Quaravel ID, a contacts count and the user group. The trigger
 * comes from the static lastTrigger, shared by all instances, so callers set it before calling
 * create.
 */
using UnityEngine;
using SimpleJSON;

public class FlowStepDDNAEvent : DeltaDNABaseEvent
{
public enum ButtonAction
    {
	   _continue,
	   close,
	   downloadNow,
	   downloadLater,
	   playNow,
	   backToVillage,
       appswitch,
       noPrimer,
	   verifyNow,
	   verifyLater
    }
	
	public enum FlowTrigger
	{
		v_timedsSecure,
		v_timedGems,
		v_outOfCash,
		v_settingsSecure,
		
		v_garrisonBuilding,
		v_clanChat,
		v_friendsLB,
		v_addFriendCM,
		v_clanSlots,
		v_profileAvatar,
		v_gpStorage,

		d_clanSlots,
		d_profileAvatar,
		d_gpStorage,
		d_timedGems,
		d_outOfCash,
		d_friendsLB,

		s_clanSlots,
		s_profileAvatar,
		s_gpStorage,
		s_friendsLB
	}
	
	#region Protected Fields

	/// <summary>
	/// Until assigned, it holds the enum default 0, which is v_timedsSecure.
	/// </summary>
	public static FlowTrigger lastTrigger;
	#endregion
	


	public static FlowStepDDNAEvent create(ButtonAction action)
	{
		FlowStepDDNAEvent iap = new FlowStepDDNAEvent();
		iap.init(action);
		return iap;
	}

    #region Private Methods
	protected void init(ButtonAction action)
	{
		eventName = "flowStep";
		// _continue carries an underscore because continue is a C# keyword, so it is mapped back
		// to "continue"; other actions send their member names.
		registerParam("flowAction", action == ButtonAction._continue ? "continue" : action.ToString());
		registerParam("flowTrigger", lastTrigger.ToString());
        registerParam("palID", SingletonMonoBehaviour<UserData>.Instance.quaravelId);
        registerParam("pgsFriends", getQuaravelFriendsCount);
		registerGroup(DeltaDNAParamUserGroup.create());
	}

    #endregion
    private int getQuaravelFriendsCount
	{
		get
		{
			return SingletonMonoBehaviour<QuaravelManager>.Instance.isAuthorizated && 
				   SingletonMonoBehaviour<QuaravelManager>.Instance.GetUserContacts != null ? SingletonMonoBehaviour<QuaravelManager>.Instance.GetUserContacts.Count : 0;
		}
	}
	
}
