/*
 * Profile window for either the local player or another user. OnShowWindow picks the source:
 * UserData for the player, or a ClientServerManager request by id whose callback fills the labels
 * later. The Quaravel nickname is filled separately, either at once from QuaravelManager or after
 * two chained lookups. The view-clan button calls OpenClanWindow, which uses the userId and clanId
 * stored during loading and subscribes to the clan window's close and back events; the handlers at
 * the end remove those subscriptions again.
 */
using UnityEngine;
using UnityEngine.UI;

public class UserProfileScreen : Window
{
	[SerializeField] private	Text						_playerQuaravelNameText;
	[SerializeField] private	Text						_playerNameText;
	[SerializeField] private	Text						_playerClanText;
	[SerializeField] private	Text						_playerLevelText;
	[SerializeField]            ClanCastleFlag              _flagInfo;
	[SerializeField] private	Image						_leguageIcon;
	[SerializeField] private	Text						_playerTrophiesCount;
	[SerializeField] private	Text						_attacksWonCount;
	[SerializeField] private	Text						_defensesWonCount;
	[SerializeField] private	Text						_troopsDonatedCount;
	[SerializeField] private	Text						_troopsRevieveCount;
	[SerializeField] private	AchievementsUI				_achControl;
	[SerializeField] private	Text						_textAchievements;
	[SerializeField] private	QuaravelUserAvatar			_userAvatar;
    [SerializeField] private    GameObject                  quaravelButton;
    [SerializeField] private    Text                        quaravelButtonText;

    [SerializeField] private Text _titleText;
    [SerializeField] private Text _attacksWonText;
    [SerializeField] private Text _defensesWonText;
    [SerializeField] private Text _troopsDonatedText;
    [SerializeField] private Text _troopsRevieveText;

    [SerializeField] private GameObject viewClanButton;
    [SerializeField] private Text _viewClanText;

	/// <summary>
	/// Set by the last load. OpenClanWindow compares userId with the player's own id and opens the
	/// clan given by clanId.
	/// </summary>
	private int userId;
	private int clanId;

    /// <summary>
    /// The fixed captions are localized once on Awake, before any profile is loaded.
    /// </summary>
    void Awake()
    {
        Utility.SetLocalizeText(_titleText, "Profile.Title");
        Utility.SetLocalizeText(_attacksWonText, "Profile.AttacksWon");
        Utility.SetLocalizeText(_defensesWonText, "Profile.DefsWon");
        Utility.SetLocalizeText(_troopsDonatedText, "Profile.TroopsDonated");
        Utility.SetLocalizeText(_troopsRevieveText, "Profile.TroopsRevieve");
        Utility.SetLocalizeText(_textAchievements, "Profile.NoAchievements");
        Utility.SetLocalizeText(_viewClanText, "botttombuttons.clanbutton");

    }

	public void OnShowWindow(int id = -1)
	{
		// The button is hidden first. LoadSelf shows it when UserData exists, while LoadUserData
		// shows it only for a user with a clan, once the data arrives.
		viewClanButton.SetActive(false);

		// An id of -1, the default, means the local player's own profile.
		if (id != -1)
			LoadUserData(id);
		else
			LoadSelf();
	}

	public void OnCloseClickUI()
	{
		WindowsManager.findInstance.CloseProfileWindow();
	}

	private void LoadSelf()
	{
		// Without a UserData instance nothing is loaded, and the labels keep their previous
		// content.
		if(UserData.Instance != null)
		{
			userId                  = UserData.Instance.UserId;
			_userAvatar.UpdateUserAvatar(UserData.Instance.UserId);
			_playerNameText.text = UserData.Instance.villageName;
			_textAchievements.gameObject.SetActive(false);
			// Clears the name first so it stays blank unless the Quaravel user is authorised.
			Utility.SetValueText(_playerQuaravelNameText, string.Empty);
			// Shown even when the player has no clan, because OpenClanWindow then offers the
			// create-clan panel instead.
			viewClanButton.SetActive(true);
			if(UserData.Instance.UserIsInClan)
			{
				Utility.SetValueText(_playerClanText, UserData.Instance.myClanInfo.clanName);
				_flagInfo.Set(UserData.Instance.myClanInfo.symbol, BaseWindow.GetFlags());
				clanId = UserData.Instance.clanId;

			}
			else
			{
				_flagInfo.SetActive(false);
				Utility.SetLocalizeText(_playerClanText, "Profile.NotInClan");
			}
			_leguageIcon.sprite = BaseWindow.Instance.GetLeagueIcon(UserData.Instance.league);
			if (QuaravelManager.Instance != null && QuaravelManager.Instance.isAuthorizated)
			{
				Utility.SetValueText(_playerQuaravelNameText, QuaravelManager.Instance.GetUserInfo.Nickname);
			}

			Utility.SetValueText(_playerLevelText, UserData.Instance.Level);
			Utility.SetValueText(_playerTrophiesCount, UserData.Instance.Trophies);
			Utility.SetValueText(_attacksWonCount, UserData.Instance.attacksWon);
			Utility.SetValueText(_defensesWonCount, UserData.Instance.defencesWon);
			Utility.SetValueText(_troopsDonatedCount, UserData.Instance.troopsDonated);
			Utility.SetValueText(_troopsRevieveCount, UserData.Instance.troopsRecieved);

			_achControl.Show(AchievementHandler.Instance.GetUserAchievements());
            quaravelButtonText.text = LanguageController.Instance.GetString("Profile.quaravel.editprofile");
            
		}
	}

	private void LoadUserData(int id)
	{
        quaravelButtonText.text = LanguageController.Instance.GetString("Profile.quaravel.editprofile");
        // The id is sent as a string. The labels change only inside the callback, and any nonzero
        // error code leaves the window as it was.
        ClientServerManager.Instance.GetUserDataById(id.ToString(),(error, data)=>
                                                     {
			if(error == 0)
			{
				userId = data.UserID;
				Utility.SetValueText(_playerQuaravelNameText, string.Empty);
				_userAvatar.UpdateUserAvatar(data.UserID);
				_playerNameText.text = data.UserName;
				// A clan name made only of whitespace counts as no clan, which hides the flag and
				// the view-clan button. The flag set is chosen by the user's faction type.
				if(!string.IsNullOrEmpty(data.UserClanName.Trim()))
				{
					Utility.SetValueText(_playerClanText, data.UserClanName);
					_flagInfo.Set(data.UserClanFlag, BaseWindow.GetFlags(data.FractionType));
					clanId = data.UserClanID;
					viewClanButton.SetActive(true);
				}
				else
				{
					_flagInfo.SetActive(false);
					Utility.SetLocalizeText(_playerClanText, "Profile.NotInClan");
					viewClanButton.SetActive(false);
				}
				_leguageIcon.sprite = BaseWindow.Instance.GetLeagueIcon(data.UserLeague);
				// The Quaravel name arrives later through two chained callbacks. Until then it
				// stays cleared from the line above.
				SetUserName(data.UserID);
				Utility.SetValueText(_playerLevelText, data.UserLevel);
				Utility.SetValueText(_playerTrophiesCount, data.UserTrophies);
				Utility.SetValueText(_attacksWonCount, data.UserAttacksWon);	
				Utility.SetValueText(_defensesWonCount, data.UserDefencesWon);		
				Utility.SetValueText(_troopsDonatedCount, data.UserTroopsDonated);	
				Utility.SetValueText(_troopsRevieveCount, data.UserTroopsRecieved);		

				// Achievements are filtered with the fixed list 1, 2, 3. The no-achievements text
				// appears only when the result is an empty, non-null list.
				var achievements = AchievementHandler.Instance.GetUserAchievements(data.UserAchievments,new int[] { 1, 2, 3 } );
				_achControl.Show(achievements);
                _textAchievements.gameObject.SetActive(achievements != null && achievements.Count == 0);
			}	
		});
	}

	/// <summary>
	/// Nothing is shown when the manager is absent or the server returns -1 for the Quaravel id.
	/// </summary>
	public void SetUserName(int userID)
	{
		if (QuaravelManager.Instance != null)
		{
			ClientServerManager.Instance.GetQuaravelId(userID,(pid)=>
			{
				if(pid != -1)
				{
					QuaravelManager.Instance.GetUserNameByID(pid,(pUserName)=>
					{
						Utility.SetValueText(_playerQuaravelNameText, pUserName);
					});
				}
			});
		}
	}

    public void OnQuaravelButton()
    {
        // There are three cases. An unverified user sees the verify primer. A verified user with
        // the client installed logs an app-switch event and opens the client. Anyone else sees the
        // download primer. Each case sets FlowStepDDNAEvent.lastTrigger before acting.
        if (!QuaravelManager.Instance.IsUserVerified())
        {
           FlowStepDDNAEvent.lastTrigger = FlowStepDDNAEvent.FlowTrigger.v_profileAvatar;
            WindowsManager.findInstance.ShowQuaravelPanel(QuaravelPrimerType.VerifyType6);
        }
        else if(QuaravelManager.GetQuaravelConnect.IsClientInstalled)
        {
            FlowStepDDNAEvent.lastTrigger = FlowStepDDNAEvent.FlowTrigger.s_profileAvatar;
            FlowStepDDNAEvent.create(FlowStepDDNAEvent.ButtonAction.appswitch).execute();
            QuaravelManager.GetQuaravelConnect.OpenQuaravel();
        }
        else
        {
            FlowStepDDNAEvent.lastTrigger = FlowStepDDNAEvent.FlowTrigger.d_profileAvatar;
            WindowsManager.findInstance.ShowQuaravelPanel(QuaravelPrimerType.DownloadType1);
        }
    }

	public void OpenClanWindow()
	{
		// Only the player's own profile with no clan takes the create-clan path, and a message
		// blocks it while the clan castle is destroyed.
		if(UserData.Instance.UserId == userId && !UserData.Instance.UserIsInClan)
		{		
			if(ClanCastle.Instance.castleIsDestroyed == true)
			{
                MessagesManager.Instance.AddMessage(LanguageController.Instance.GetString("error.rebuildclancalstefirst"));
			}
			else
			{
				WindowsManager.findInstance.ShowCreateClanPanel(-1,false);		
				WindowsManager.findInstance.CloseProfileWindow();
			}

		}
		else
		{
			// Otherwise the clan given by clanId is opened for viewing. The close and back
			// handlers are subscribed here, and the handlers below must remove them, or each
			// further opening would attach them again.
			var clWindow = WindowsManager.findInstance.ShowCreateClanPanel(clanId,true);
			ClanWindow.Instance.onClose += OnClanDetailsWindowClosed;
			TabPanel.Instance.onBack += OnClanDetailsBackButton;
			TabPanel.Instance.backButton.interactable = true;
			TabPanel.Instance.UpdateTabsAfterJoiningClan();
			WindowsManager.findInstance.CloseProfileWindow();
			WindowsManager.findInstance.CloseLeagueWindow();
		}
	}
	
	void OnClanDetailsWindowClosed(Window window)
	{
		// Removes both subscriptions made in OpenClanWindow, then closes the profile window.
		window.onClose -= OnClanDetailsWindowClosed;
		TabPanel.Instance.onBack -= OnClanDetailsBackButton;
		WindowsManager.findInstance.CloseProfileWindow();
	}
	
	void OnClanDetailsBackButton()
	{
		// Only the back subscription is removed here; the onClose handler stays attached until the
		// clan window reports that it closed.
		TabPanel.Instance.onBack -= OnClanDetailsBackButton;
		WindowsManager.findInstance.CloseCreateClanWindow();
	}
}
