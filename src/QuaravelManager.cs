/*
 * Keeps one shared Quaravel.Connect and, once the user is authorized, caches their profile,
 * contacts and unlocked achievements. setup creates the connection from Awake, or lazily from
 * Authorize. If the saved QuaravelIsAuthorize preference is nonzero, setup starts authorization at
 * once. A Granted result stores 1 in that preference and sets runUpdate, so the next Update call
 * requests the profile, achievements and contacts and pushes this game's earned achievements.
 * Signing out stores 0, so the next launch does not authorize on its own. Binding, verification
 * and friend-request counts are sent to the game server through ClientServerManager, and outcomes
 * reach listeners through the static events.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Singleton that owns the one shared Quaravel.Connect and caches the signed-in user's profile,
/// contacts and achievements. Results reach other code through the static events below.
/// </summary>
public class QuaravelManager : SingletonMonoBehaviour<QuaravelManager>
{
    /// <summary>
    /// Preference key that stays 0 until the first-invite tutorial popup is closed.
    /// OnInviteButtonCloseUI then stores 1, which stops the popup.
    /// </summary>
    public static string PLAYER_PREF_QUARAVEL_FIRST_FRIEND_INVITE = "QuaravelChatFirstFriendInvite";
    /// <summary>
    /// User ids already counted as friend requests. The list is only held in memory, so a new
    /// session counts the same id again.
    /// </summary>
    protected List<int> quaravelInvitesSent = new List<int>();

    public static event System.Action onQuaravelFriendsLoaded;
    public static event System.Action onQuaravelUserInfoLoaded;
    public static event System.Action onQuaravelBinded;
    public static event System.Action onQuaravelDeauthorized;
    public static event System.Action onQuaravelAuthorized;
    /// <summary>
    /// Raised only when UpgradeSimpleSignupAccount reports Upgraded.
    /// </summary>
    public static event System.Action onQuaravelVerified;
    /// <summary>
    /// Raised after every authorization reply, granted or not. onQuaravelAuthorized is raised only
    /// after Granted, and only from the next Update call.
    /// </summary>
    public static event System.Action onQuaravelAuthorizationEnd;
    
    /// <summary>
    /// Static and created only once by setup. Nothing in this class sets it back to null.
    /// </summary>
    public static Quaravel.Connect GetQuaravelConnect { get; private set; }
	
	/// <summary>
	/// Null until the first GetAchievements reply that carries a list.
	/// </summary>
	private List<int> _availableAchievements;

	/// <summary>
	/// Null until GetLocalUserInfo returns a profile. IsUserVerified, VerifyUser and
	/// QuaravelUIController read null as no profile.
	/// </summary>
	private Quaravel.UserInfo _info;

	/// <summary>
	/// Replaced by a new empty list each time a non-empty contact list arrives, then filled as each
	/// contact's info comes back.
	/// </summary>
	private List<Quaravel.UserInfo> _userContacts;

	// Flag indicating authorization result
	private Quaravel.AuthorizationResult authorizationResult = Quaravel.AuthorizationResult.NotGranted;


	private QuaravelManager() { }

    // Wake this singleton up, if this is the first time this class will be woken up, then run the first time code
    private void Awake()
	{
		// Because setup runs on Awake, an authorization saved in a previous session resumes as
		// soon as the object wakes.
		setup();
	}

    public void setup()
    {
        // Start talking with Quaravel
        if (QuaravelManager.GetQuaravelConnect == null)
        {
            // The null check around this block keeps a single connection, even though Authorize
            // may call setup again.
            Quaravel.Connect.EnableDebugLogging = false;
            QuaravelManager.GetQuaravelConnect = new Quaravel.Connect(Quaravel.HostConfiguration.ProductionHost, Quaravel.Connect.Options.ExitWhenInBackground);
        }

        Debug.Log("Authirzation: " + IsPrefsAuthorized());
        if (IsPrefsAuthorized()) //Try to authorize if last time authorize succes
        {
            Authorize();
        }
    }

    public bool IsPrefsAuthorized()
    {
        // Authorize writes 1 here on Granted and DeauthorizationButtton writes 0. The default 0
        // means no grant has been stored on this device.
        return CustomPlayerPrefs.GetInt("QuaravelIsAuthorize",0)!=0;
    }
	

    public void SimpleSignupStartAuhtorzie()
    {
        // Uses the SimpleSignup authorize option instead of UserChoice.
        Authorize(true);
    }

    public bool isAuthorizated
	{
		get { return authorizationResult == Quaravel.AuthorizationResult.Granted;   }
	}
		

    public void AchievementAward(int achievementId)
    {
        // Awards requested while not authorized are dropped without notice.
        if (isAuthorizated)
            QuaravelManager.GetQuaravelConnect.AwardAchievement(achievementId);
    }

    public List<int> GetAvailableAchievements
    {
        get{ return _availableAchievements; }
    }

    public Quaravel.UserInfo GetUserInfo
    {
        get { return _info; }
    }


    public List<Quaravel.UserInfo> GetUserContacts
    {
        get { return _userContacts; }
    }

    public bool IsUserVerified()
    {
        return GetUserInfo != null && GetUserInfo.AccountType == Quaravel.UserAccountType.Verified;
    }

    public void VerifyUser()
    {
        // Only SimpleSignup accounts are upgraded. A verified account or a null profile does
        // nothing.
        if (GetUserInfo != null && GetUserInfo.AccountType == Quaravel.UserAccountType.SimpleSignup)
        {
            QuaravelManager.GetQuaravelConnect.Users.UpgradeSimpleSignupAccount().Wait(
                new System.Action<Quaravel.SimpleSignupUpgradeResult>(delegate(Quaravel.SimpleSignupUpgradeResult pResult)
                {
                    if (pResult == Quaravel.SimpleSignupUpgradeResult.Upgraded)
                    {
                        // Reports the verified account to the game server. onQuaravelVerified is
                        // raised right after, without waiting for this reply.
                        SingletonMonoBehaviour<ClientServerManager>.Instance.VerifyQuaravel(SingletonMonoBehaviour<UserData>.Instance.quaravelId.ToString(), delegate (WWWError error)
						{
                            // A server error is ignored here. It does not stop onQuaravelVerified
                            // below.
                            if (error == null)
                            {
                                Debug.Log("User successfuly verified");
                            }

                        });
                        if(onQuaravelVerified!=null)
                            onQuaravelVerified();
                    }
                })
                );
        }
    }

    public void AuthorizationButtton()
    {
        Authorize();
    }
	
	/// <summary>
	/// onQuaravelDeauthorized is raised even when nothing was authorized.
	/// </summary>
	public void DeauthorizationButtton()
	{
        // The connection is signed out only from a granted session. Resetting the result, the
        // in-progress guard and the preference lets a later Authorize start fresh.
        if (isAuthorizated)
        {
            QuaravelManager.GetQuaravelConnect.Deauthorize();
            authorizationResult = Quaravel.AuthorizationResult.Cancelled;
            authorizationInProgress = false;
            CustomPlayerPrefs.SetInt("QuaravelIsAuthorize", 0);
            CustomPlayerPrefs.Save();
        }

        if (onQuaravelDeauthorized != null)
            onQuaravelDeauthorized();
	}

    /// <summary>
    /// quaravelId must parse as an int. int.Parse throws before any server call is made.
    /// </summary>
    public void BindQuaravel(string quaravelId)
    {
        // The id is stored in UserData before the server replies, so it stays set even when
        // binding fails.
        SingletonMonoBehaviour<UserData>.Instance.quaravelId = int.Parse(quaravelId);

        SingletonMonoBehaviour<ClientServerManager>.Instance.BindQuaravel(quaravelId, false, delegate(WWWError error)
        {
            if (error == null)
            {
                if (onQuaravelBinded != null)
                    onQuaravelBinded();

                // After a successful bind, a profile that is already verified is also reported to
                // the server, with no callback.
                if (SingletonMonoBehaviour<QuaravelManager>.Instance.IsUserVerified())
                {
                    SingletonMonoBehaviour<ClientServerManager>.Instance.VerifyQuaravel(quaravelId, null);
                }
            }
            else
                if (error.id == 240)
                {
                    Log.Simple("Will load old quaravel island.", new string[] { "color=yellow" });

                    if (onQuaravelBinded != null)
                        onQuaravelBinded();

                    if (LoadingCanvas.Instance != null)
                    {
                        LoadingCanvas.Instance.StartLoadingScene("Preloader", false, false);
                    }

                }
        });
    }

    public void GetUserNameByID(int userPID,System.Action<string> act)
    {
        // When there is no connection, or GetUser returns null, nothing is requested and act is
        // never called.
        if (GetQuaravelConnect != null)
        {
            Quaravel.User user = GetQuaravelConnect.Users.GetUser(userPID.ToString());
          
            if (user != null)
            {
                user.GetUserInfo().Wait(
                 new System.Action<Quaravel.UserInfo>(delegate(Quaravel.UserInfo ui)
                 {
                     // A null reply is logged as an error, and act is not called.
                     if (ui != null)
                     {
                         if (act != null)
                             act(ui.Nickname);
                     }
                     else
                         Debug.LogError("SOME QUARAVEL ERROR");
                 })
              );
               
            }
        }
    }

    /// <summary>
    /// Needs GetQuaravelConnect to be set, as it is not checked here. The callback runs only when
    /// an avatar arrives.
    /// </summary>
    public void GetUserAvatarByID(string pUserID, System.Action<Texture> act)
    {
        Quaravel.User user = GetQuaravelConnect.Users.GetUser(pUserID);
        user.GetAvatar().Wait(
                new System.Action<Quaravel.TextureContainer>(delegate(Quaravel.TextureContainer pAvatar)
                {
                    if (pAvatar != null && act!=null)
                    {
                        act(pAvatar.Texture);
                    }
                })
            );
    }
	
	
	/// <summary>
	/// Blocks a second Authorize request while one is pending. It is cleared in the reply callback
	/// and on sign-out.
	/// </summary>
	private bool authorizationInProgress = false;

    public void Authorize(bool isSimpleSignup = false)
	{
        // Creates the connection when Authorize runs before Awake has done so.
        if (QuaravelManager.GetQuaravelConnect == null)
            setup();

		Debug.Log("Checking authorization");
        // If already authorized, return
        if (isAuthorizated || authorizationInProgress)
            return;

        authorizationInProgress = true;

		// Authorize - keep track of the result for multiple calls to authorize (this will not prompt the user again, if needed)
        QuaravelManager.GetQuaravelConnect.Authorize(isSimpleSignup ? Quaravel.AuthorizeOptions.SimpleSignup : Quaravel.AuthorizeOptions.UserChoice).Wait(
				new System.Action<Quaravel.AuthorizationResult>(delegate(Quaravel.AuthorizationResult result)
				{
					Debug.Log("Authorization wait done");
                    Log.Simple("GetQuaravelConnect AuthorizationResult=" + result.ToString());
                    Debug.Log("GetQuaravelConnect AuthorizationResult=" + result.ToString());
                    // Cleared on every result. Any result other than Granted leaves isAuthorizated
                    // false, so a later call can try again.
                    authorizationInProgress = false;
					// Set this flag once and for all - the result will not change for subsequent calls to authorize within this session
					authorizationResult = result;

					// Check the status of the result
					if (result == Quaravel.AuthorizationResult.Granted)
					{
						// Authorized!!!
						// Quaravel.Connect is now ready for use

                        Debug.Log("Handling AuthorizationResult Granted");

                        // Storing 1 makes the next setup call authorize without user input.
                        CustomPlayerPrefs.SetInt("QuaravelIsAuthorize", 1);
                        CustomPlayerPrefs.Save();

						// The profile, achievement and contact loading is done by the next Update
						// call, not inside this callback.
						runUpdate = true;
					}
					else
					{
						// Authorization has failed or was cancelled by the user, do further processing if needed within your game here.
						// This may be because:
						//    --> The user does not have a quaravel account
						//    --> The user has not signed into the quaravel app (or device) with their credentials
						//    --> The user has explicitly cancelled / denied access to their quaravel account from within your game
                        Debug.Log("Handling AuthorizationResult Not Granted");
					}

                    if (onQuaravelAuthorizationEnd != null)
                        onQuaravelAuthorizationEnd();

                }
		)
	  );
	}
	
	protected void UpdateAchievements()
	{
		// Nothing here checks authorization. Update calls this only after a Granted result.
		QuaravelManager.GetQuaravelConnect.GetAchievements().Wait(
            (System.Action<List<int>>)delegate(List<int> listAchievements)
			{
				
				if(listAchievements!=null)
				{
					// A null reply keeps the previous list.
					_availableAchievements = listAchievements;
					
					foreach(int achievementID in listAchievements)
					{
					Log.Simple("GetQuaravelConnect Achievement Unloced:"+achievementID);
					}
				}
			}
		);
      
	}
	
	private void UpdateLocalUserContacts()
	{
		
		QuaravelManager.GetQuaravelConnect.Users.GetLocalUserContacts().Wait(
			new System.Action<List<Quaravel.User>>(delegate(List<Quaravel.User> contacts)
              {
                  // A null or empty reply leaves _userContacts as it was, and
                  // onQuaravelFriendsLoaded is not raised.
                  if (contacts != null && contacts.Count > 0)
                  {
                      _userContacts = new List<Quaravel.UserInfo>();
                      // Counts replies, including those with null info. With 3 contacts where one
                      // reply is null, the event fires on the third reply while the list holds 2
                      // entries.
                      int i = 0;
                      foreach (Quaravel.User contact in contacts)
                      {
                          contact.GetUserInfo().Wait(delegate(Quaravel.UserInfo info)
                              {
                                  if (info != null)
                                      _userContacts.Add(info);

                                  if (++i == contacts.Count)
                                      if (onQuaravelFriendsLoaded != null)
                                          onQuaravelFriendsLoaded();
                              });
                      }
                      foreach (Quaravel.UserInfo info in _userContacts)
                      {
                          Log.Simple("GetQuaravelConnect Contact Nickname:" + info.Nickname + " GameUniqueIdentifier:" + info.GameUniqueIdentifier + "  ProgressToNextLevel:" + info.ProgressToNextLevel + " ReputationLevel:" + info.ReputationLevel + "  UserId:" + info.UserId + " FirstConnectedUTC:" + info.FirstConnectedUTC + "  LastConnectedUTC:" + info.LastConnectedUTC);
                      }
                  }
              })
			                                 
		);
	}
	
	private void UpdateLocalUserInfo()
	{
        Debug.Log("UPDATE LOCAL USER INFO!");
		QuaravelManager.GetQuaravelConnect.GetLocalUserInfo().Wait(
			new System.Action<Quaravel.UserInfo>(delegate(Quaravel.UserInfo info)
			{
			// A null reply keeps the old profile and raises no event.
			if(info != null)
			{
                _info = info;

					Log.Simple("GetQuaravelConnect Contact Nickname:"+_info.Nickname+" GameUniqueIdentifier:"+_info.GameUniqueIdentifier+"  ProgressToNextLevel:"+_info.ProgressToNextLevel+" ReputationLevel:"+_info.ReputationLevel+"  UserId:"+_info.UserId+" FirstConnectedUTC:"+_info.FirstConnectedUTC+"  LastConnectedUTC:"+_info.LastConnectedUTC);
                    if (onQuaravelUserInfoLoaded != null)
                        onQuaravelUserInfoLoaded();
			}
				
			}
			)
		);
	}

    public void UpdateAchievmentsAwards()
    {
        // Unlike AchievementAward, this does not check isAuthorizated, so it needs a granted
        // session with a connection.
        List<CUIAchievementData> achievements = SingletonMonoBehaviour<AchievementHandler>.Instance.GetUserAchievements();
        foreach (CUIAchievementData data in achievements)
        {
            // Achievements with zero stars are skipped.
            if(data.Stars!=0)
                QuaravelManager.GetQuaravelConnect.AwardAchievement(data.QuaravelID);
        }
    }
	
    /// <summary>
    /// Set by the Authorize callback on Granted and consumed by the next Update call.
    /// </summary>
    private bool runUpdate = false;
	void Update()
	{
		if(runUpdate)
		{
			// Cleared first so the loading runs once per grant.
			runUpdate = false;
			
			UpdateLocalUserInfo();
			UpdateAchievements();
			UpdateLocalUserContacts();
            // Raised once the three requests have been started. Their data arrives later through
            // onQuaravelUserInfoLoaded and onQuaravelFriendsLoaded.
            if (onQuaravelAuthorized != null)
                onQuaravelAuthorized();

            // If UserData is not initialized yet, awards are not pushed for this grant.
            if (SingletonMonoBehaviour<UserData>.Instance.initialized)
            {
                UpdateAchievmentsAwards();
            }
		}
	}

    public bool IsFriend(int userID)
    {
        // Compares each contact's UserId string with userID.ToString(), so 42 matches "42".
        // Returns false while no contacts are loaded.
        bool result = false;
        List<Quaravel.UserInfo> contacts = SingletonMonoBehaviour<QuaravelManager>.Instance.GetUserContacts;
        if(contacts!=null)
        {
            foreach (Quaravel.UserInfo info in contacts)
            {
                if (info.UserId == userID.ToString())
                {
                    result = true;
                }
            }
        }
        return result;
    }

    public void InviteUserToFriend(int userID)
    {
        // The friend-request count rises once per user id per session, but a contact request is
        // sent on every call.
        if (!quaravelInvitesSent.Contains(userID))
        {
            quaravelInvitesSent.Add(userID);
            SingletonMonoBehaviour<UserData>.Instance.friendRequestsSentCount++;
            SingletonMonoBehaviour<ClientServerManager>.Instance.IncreaseFriendRequestCount();
        }
        
        // Assumes both a connection and a user object from GetUser.
        Quaravel.User user = GetQuaravelConnect.Users.GetUser(userID.ToString());
        user.SendContactRequest().Wait(
                new System.Action<bool>(delegate(bool isSucceed)
                    {
                        if (isSucceed)
                        {
                            // The tutorial popup opens after each successful invite until it is
                            // closed once.
                            if (CustomPlayerPrefs.GetInt(PLAYER_PREF_QUARAVEL_FIRST_FRIEND_INVITE, 0) == 0)
                            {
                                WindowsManager.findInstance.OpenTutorialPopupWindow(SingletonMonoBehaviour<LanguageController>.Instance.GetString("friendinvite.firsttitle"),
                                    SingletonMonoBehaviour<LanguageController>.Instance.GetString("friendinvite.firstdescription"), OnInviteButtonCloseUI);
                            }
                        }
                        else
                        {
                            // A failed request only shows a localized message. The request count
                            // above has already been raised.
                            MessagesManager.Instance.AddMessage(SingletonMonoBehaviour<LanguageController>.Instance.GetString("friendinvite.failed"));
                        }
                    }));
        
    }

    private void OnInviteButtonCloseUI(TutorialPopupWindow window)
    {
        // Marks the first-invite popup as seen so it stops appearing.
        CustomPlayerPrefs.SetInt(PLAYER_PREF_QUARAVEL_FIRST_FRIEND_INVITE, 1);
    }
}
