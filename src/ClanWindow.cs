/*
 * Drives the clan screen: tabs for the player's own clan, searching and creating, plus the create,
 * leave and join actions and the flag preview. Form handlers push a new clan's name, description,
 * location and join rules into public fields through the Set methods, and CreateClanButton checks
 * the name before calling the server. Initialize either shows a given clan or refreshes the
 * player's own clan status from the server, falling back to ReloadUsingUserData on error.
 * ClientServerManager callbacks then update UserData, the tab panel, the clan info tab and the
 * castle flag.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using System;

public class ClanWindow : Window {

    /// <summary>
    /// Filled by the Set methods, which CreateClanComands calls from the create form; name is
    /// checked by CreateClanButton.
    /// </summary>
    public string name, desc;
    public int location;

    public ClanJoinType joinType;
    public int joinMinTrophies;

    public Text joinTabSelectedText, joinTabUnSelectedText;
    public Text CreateClanSelectedText, CreateClanUnSelectedText;
    public Text MyClanSelectedText, MyClanUnSelectedText;

    [SerializeField] Button SendMessage;
    [SerializeField] Image SendMessageImage;
    	
    public SymbolManager symbol;

    public Text createClanPrice;

    [SerializeField] private TabPanel tabPanel;

    [SerializeField] private NetworkButton createClanNetworkButton;
    [SerializeField] private NetworkButton leaveClanNetworkButton;
    [SerializeField] private NetworkButton joinClanNetworkButton;

    [SerializeField] private ClanCastleFlag pirateFlagInfo, ninjaFlagInfo;
    [SerializeField] private GameObject flagObject;

    public MyClanTab clanInfoTab;
    public SymbolWindow editSymbolTab;
    public bool openedFromTopClans;

    public Text loadingText;

    /// <summary>
    /// Set in Awake so form handlers can reach the window through ClanWindow.Instance.
    /// </summary>
    public static ClanWindow Instance;
    /// <summary>
    /// Raised after a successful leave, once local data, tabs and the castle flag have been
    /// updated.
    /// </summary>
    public static event Action OnClanLeft;

    void Awake()
    {
        Instance = this;
        // Both flag previews start with shape, background and image all at 1. UpdateFlag later
        // applies the symbol's values to the current faction's flag only.
        pirateFlagInfo.Set(1, 1, 1, BaseWindow.Instance.PirateFlagInfo); 
        ninjaFlagInfo.Set(1, 1, 1, BaseWindow.Instance.NinjaFlagInfo);
        base.Awake();
    }

    public override void OpenWindow()
    {
        base.OpenWindow();

        // Tab labels are localized on every open, after the base window has opened.
        clanInfoTab.tabHeaderSelectedLabel.text = clanInfoTab.tabHeaderUnSelectedLabel.text = LanguageController.Instance.GetString("Clan.My");
        joinTabSelectedText.text = joinTabUnSelectedText.text = LanguageController.Instance.GetString("Clan.Search");
        CreateClanUnSelectedText.text = CreateClanSelectedText.text = LanguageController.Instance.GetString("Clan.Create");
    }

    /// <summary>
    /// clanId is only used when fromTopClans is true; otherwise the default -1 is ignored.
    /// </summary>
    public void Initialize(int clanId = -1, bool fromTopClans = false)
    {
        loadingText.text = LanguageController.Instance.GetString("loading");

        createClanPrice.text = StaticData.Instance.createClanPrice.ToString();

        // Every Initialize resets the join rules to open with a trophy minimum of zero.
        joinType = ClanJoinType.JoinTypeOpen;
        joinMinTrophies = 0;

        openedFromTopClans = fromTopClans;

        if (fromTopClans == false)
        {
            // no clanId info
            WindowTab tab = tabPanel.tabs[1];
            // Tab index 1 is selected while the status request is pending.
            tabPanel.OnClick(tab);

            // The clan id is saved before being cleared so it can be restored if the status
            // request fails.
            int storedClanId = UserData.Instance.clanId;
            // Erase latest clan data;
            UserData.Instance.myClanInfo = null;
            UserData.Instance.clanId = 0;
            tabPanel.createClan.SetupCreateClan();
            // All tabs are hidden until the server replies; ShowClanInfo or ReloadUsingUserData
            // then call UpdateClanTabs.
            foreach (WindowTab windowTab in tabPanel.tabs)
            {
                windowTab.gameObject.SetActive(false);
            }
            ClientServerManager.Instance.GetClanStatus((error, clandata) => {
                if (error == 0)
                {
                    // On success the reply becomes myClanInfo, its clan is shown and the castle
                    // flag is updated.
                    UserData.Instance.myClanInfo = clandata;
                    ShowClanInfo(clandata.clanId);
                    ClanCastle.Instance.UpdateFlag();
                }
                else
                {
                    // On failure the saved id is restored and the tabs are rebuilt from UserData.
                    UserData.Instance.clanId = storedClanId;
                    ReloadUsingUserData();
                }
            });
        }
        else
        {
            //  open clan info with clanId data 
            ShowClanInfo(clanId);
        }
    }

    public void SetName(string text)
    {
        name = text;
    }

    public void SetDesc(string text)
    {
        desc = text;
    }

    public void SetLocation(int id)
    {
        location = id;
    }

    public void SetJoinType(ClanJoinType clanJoinType)
    {
        joinType = clanJoinType;
    }

    public void SetJoinMintrophies(int trophiesCount)
    {
        joinMinTrophies = trophiesCount;
    }

    public void CreateClanButton()
    {
        // Length is checked against ClanInfo's bounds first, then the pattern. Each failure shows
        // a popup whose button closes it, and no request is sent.
        if (name.Length < ClanInfo.MIN_NAME_LENGTH || name.Length > ClanInfo.MAX_NAME_LENGTH)
        {
            WindowsManager.findInstance.OpenPopupWindow(LanguageController.Instance.GetString("Clan.Create"), LanguageController.Instance.GetString("clandialog.createclan.shortclanname"), false,
                (btn, dialog) => {
                    dialog.CloseWindow();
                });
            return;
        }
        Regex rgx = new Regex(ConstConfig.CLAN_NAME_REGEXP_PATTERN);
        // IsMatch only needs the pattern to match somewhere in the name, so the whole name is
        // covered only if the pattern is anchored.
        if(rgx.IsMatch(name) == false)
        {
            WindowsManager.findInstance.OpenPopupWindow(LanguageController.Instance.GetString("Clan.Create"), LanguageController.Instance.GetString("clandialog.createclan.wrongsymbol"), false,
                (btn, dialog) => {
                    dialog.CloseWindow();
                });
            return;
        }

        // Only the button is passed here. An error id of 0 switches to the My Clan tab, shows the
        // clan and updates the flag; other ids change nothing in this window.
        ClientServerManager.Instance.CreateClan(createClanNetworkButton, (errorId) => {

            if(errorId == 0)
            {
                tabPanel.UpdateClanTabs();
                tabPanel.OnClick(TabPanel.Tabs.MyClan);
                clanInfoTab.ShowMyClan();
                ClanCastle.Instance.UpdateFlag();
            }
        });  
    }

    public void LeaveClanButton()
    {
        WindowsManager.findInstance.OpenPopupWindow(LanguageController.Instance.GetString("clandialog.leaveclanpopup.title"), LanguageController.Instance.GetString("clandialog.leaveclanpopup.description"),
        false, PopUpWindow.TypePopup.YesNo, (type, window) =>
        {
            // Any answer closes the popup; only yes sends the leave request.
            if (type == WindowsManager.ButtonType.yes)
            {
                ClientServerManager.Instance.LeaveClan(leaveClanNetworkButton, (errorId) => {
                    if(errorId == 0)
                    {
                        // myClanInfo is cleared here, but clanId is not. If clanId is still set,
                        // ReloadUsingUserData fetches the old clan, finds the player missing from
                        // its members, switches to Create Clan and zeroes clanId.
                        UserData.Instance.myClanInfo = null;
                        clanInfoTab.Reload();
                        tabPanel.UpdateClanTabs();
                        tabPanel.UpdateTabNamesAfterLeavingClan();
                        ReloadUsingUserData();
                        (ElementRegistrator.Instance.activeBuilds[SceneBuilder.BuildingTypeID.ClanCastle][0] as ClanCastle).UpdateFlag(); 
                        if(OnClanLeft != null)
                        {
                            OnClanLeft();
                        }
                    }
                });
            }
            window.CloseWindow();
        });
    }

    public void JoinClanButton()
    {
        // Joining is refused locally only when the minimum is strictly higher than the player's
        // trophies; 500 against 500 passes.
        if (clanInfoTab.clanInfo.joinMinTrophies > UserData.Instance.Trophies)
        {
            WindowsManager.findInstance.OpenPopupWindow(LanguageController.Instance.GetString("clanwindow.notenoughtrophies.button"), LanguageController.Instance.GetString("clanwindow.notenoughtrophies.alert"), false,
                (button, type) => {
                    type.CloseWindow();
                });
            return;
        }
            
        int clanId = clanInfoTab.clanInfo.clanId;
        // Open clans are joined directly, and invite-only clans get a request carrying the popup's
        // input text. Closed clans match no case, so nothing happens.
        switch (clanInfoTab.clanInfo.joinType)
        {
            case ClanJoinType.JoinTypeOpen:
                ClientServerManager.Instance.JoinClan(clanId, null, (error) => {
                    if(error == 0)
                    {
                        tabPanel.UpdateTabsAfterJoiningClan();
                        this.clanInfoTab.ShowMyClan();
                        ClanCastle.Instance.UpdateFlag();
                    }
                 });
                break;
            case ClanJoinType.JoinTypeInvite:
                {
                    WindowsManager.findInstance.OpenPopupWindow(LanguageController.Instance.GetString("clanwindow.sendrequest"), LanguageController.Instance.GetString("clanwindow.sendinvite.question"), true,
                    (button, type) => {
                        if(button == WindowsManager.ButtonType.yes)
                        {
                            // The result of the invite request is ignored, and the popup closes
                            // whichever button was pressed.
                            ClientServerManager.Instance.ClanSendInviteRequest(clanId, WindowsManager.findInstance.popUpWindow.inputText.text, (error) => {

                            });
                        }
                        type.CloseWindow();
                    });
                }
                break;
        }
    }

    public string GetClanTypeLocalizedString(ClanJoinType clanJoinType)
    {
        switch (clanJoinType)
        {
            case ClanJoinType.JoinTypeOpen:
                return LanguageController.Instance.GetString("clan.jointype.anyone");
            case ClanJoinType.JoinTypeInvite:
                return LanguageController.Instance.GetString("clan.jointype.invite");
            case ClanJoinType.JoinTypeClosed:
                return LanguageController.Instance.GetString("clan.jointype.closed");
        }
        // Fallback for values outside the three handled join types; this text is not localized.
        return "Wrong clan join type!";
    }

    public void UpdateFlag()
    {
        // Only the current faction's flag preview receives the symbol's shape, background and
        // image.
        if (UserData.isPirateFaction)
        {
            pirateFlagInfo.Set(symbol.emblem_shape, symbol.emblem_back, symbol.emblem_image, BaseWindow.Instance.PirateFlagInfo);
        }
        else
        {
            ninjaFlagInfo.Set(symbol.emblem_shape, symbol.emblem_back, symbol.emblem_image, BaseWindow.Instance.NinjaFlagInfo);
        }
    }

    void OnEnable()
    {
        // When no symbol is assigned, the flag previews keep their earlier values.
        if (symbol != null)
        {
            UpdateFlag();
        }
    }

    public void ShowClanInfo(int clanId)
    {
        // Clears the selection and rebuilds the tabs before selecting My Clan and loading the
        // given clan id into the info tab.
        tabPanel.UnselectAll();
        tabPanel.UpdateClanTabs();
        tabPanel.OnClick(TabPanel.Tabs.MyClan);
        clanInfoTab.Init(clanId);
    }

    public void ReloadUsingUserData()
    {
            tabPanel.UnselectAll();
            // A nonzero clanId triggers a server fetch; zero goes straight to the create tab.
            if (UserData.Instance.clanId != 0)
            {
                ClientServerManager.Instance.GetClanData(UserData.Instance.clanId, null, (errorId, clanInfo) =>
                {
                    // The fetched clan counts as the player's only if its members include the
                    // player's user id. Otherwise local clan data is cleared and the create tab is
                    // set up.
                    if (clanInfo != null && clanInfo.clanMembers.Exists((x) => { return x.userId == UserData.Instance.UserId; }))
                    {
                        UserData.Instance.myClanInfo = clanInfo;
                        tabPanel.OnClick(TabPanel.Tabs.MyClan);
                        clanInfoTab.ShowMyClan();
                    } else
                    {
                        tabPanel.OnClick(TabPanel.Tabs.CreateClan);
                        UserData.Instance.myClanInfo = null;
                        UserData.Instance.clanId = 0;
                        tabPanel.createClan.SetupCreateClan();
                    }

                    // A nonzero error id repeats the reset even when a clan was just shown above,
                    // so every failed fetch ends on the create tab.
                    if(errorId != 0)
                    {
                        tabPanel.OnClick(TabPanel.Tabs.CreateClan);
                        UserData.Instance.myClanInfo = null;
                        UserData.Instance.clanId = 0;
                        tabPanel.createClan.SetupCreateClan();
                    }
                    // Tabs are rebuilt last in every outcome of the callback.
                    tabPanel.UpdateClanTabs();
                });
            }
            else
            {
                tabPanel.OnClick(TabPanel.Tabs.CreateClan);
                tabPanel.UpdateClanTabs();
                tabPanel.createClan.SetupCreateClan();
            }
    }
	
	public void OnCloseWindow()
	{
		// Closing is delegated to WindowsManager.
		WindowsManager.findInstance.CloseCreateClanWindow();
	}
}
