/*
 * Shows a context menu for one chat player, filled in by one of three entry points: ShowForClan,
 * ShowForGroupChat or SetPosition. Each entry point stores userId, clanId and quaravelId and
 * chooses which buttons are visible. The button callbacks then act on those stored ids, and most
 * of them first pass through ValidateUser. Every button callback that gets past its checks sends a
 * ContextMenuDDNAEvent tagged with deltaDNALocation, and so does a tap outside the menu.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ChatContextMenu : ChatPopup
{
    [SerializeField]
    private Button _visitButton;

    [SerializeField]
    private Button _profileButton;

    [SerializeField]
    private Button _viewClanButton;

    [SerializeField]
    private Button _inviteClanButton;

    [SerializeField]
    private Button _inviteFriendButton;

    [SerializeField]
    private Text _userName;

    [SerializeField]
    private Text _visitButtonText;

    [SerializeField]
    private Text _profileButtonText;

    [SerializeField]
    private Text _viewClanButtonText;

    [SerializeField]
    private Text _inviteClanButtonText;

    [SerializeField]
    private Text _inviteFriendButtonText;

    [SerializeField]
    private Text _reportPlayerButtonText;

    [SerializeField]
    private QuaravelWebViewChatController _quaravelWebView;

    /// <summary>
    /// Player and clan ids for the current target. userId also acts as a status flag: 0 means no
    /// player is resolved yet, and -1 means a lookup returned no data. ValidateUser reads both
    /// values.
    /// </summary>
    protected int quaravelId;
    protected int userId;
    protected int clanId;

    /// <summary>
    /// Set only by ShowForClan and ShowForGroupChat. Events sent after SetPosition therefore carry
    /// whichever location was set last.
    /// </summary>
    protected DeltaDNAParamContextMenuGroup.ContextMenuOpenLocation deltaDNALocation;

    void Awake()
    {
        Utility.SetLocalizeText(_visitButtonText, "Chat.Context.Visit");
        Utility.SetLocalizeText(_profileButtonText, "Chat.Context.Profile");
        Utility.SetLocalizeText(_viewClanButtonText, "Chat.Context.ViewClan");
        Utility.SetLocalizeText(_inviteClanButtonText, "Chat.Context.InviteToClan");
        Utility.SetLocalizeText(_inviteFriendButtonText, "chat.context.friendinvite");
        Utility.SetLocalizeText(_reportPlayerButtonText, "chat.context.reportplayer");
    }

    /// <summary>
    /// Looks up a clan member by palringId among my own clan's members. If none matches, userId
    /// stays 0, an error is logged and the menu is not shown. The ids are still reset and
    /// quaravelId is still stored before that return.
    /// </summary>
    public void ShowForClan(int quaravelId)
    {
        var clan = SingletonMonoBehaviour<UserData>.Instance.myClanInfo.clanMembers;
        userId = 0;
        clanId = 0;
        this.quaravelId = quaravelId;

        foreach (var member in clan)
        {
            if (member.palringId == quaravelId)
            {
                userId = member.userId;
                // The clan id comes from my own clan info, because the target was found in my
                // member list.
                clanId = SingletonMonoBehaviour<UserData>.Instance.myClanInfo.clanId;
                break;
            }
        }

        if (userId == 0)
        {
            Debug.LogError("User is not a clanMemeber!");
            return;
        }

        _viewClanButton.gameObject.SetActive(false);
        _inviteClanButton.gameObject.SetActive(false);

        _visitButton.gameObject.SetActive(true);
        _profileButton.gameObject.SetActive(true);

        // IsFriend reads this.quaravelId, which was stored above, so this visibility is correct
        // even though userId is passed.
        _inviteFriendButton.gameObject.SetActive(!IsFriend(userId));

        Show();

        // The location is set after Show, so a background tap in the same frame would still report
        // the previous location.
        deltaDNALocation = DeltaDNAParamContextMenuGroup.ContextMenuOpenLocation.CHAT_CLAN;
    }

    /// <summary>
    /// Handles a player from group chat. A member of my clan resolves at once and gets Visit and
    /// Profile. Any other player gets an asynchronous lookup, and buttons appear only when the
    /// reply arrives. Until then userId stays 0, so ValidateUser makes the guarded buttons do
    /// nothing.
    /// </summary>
    public void ShowForGroupChat(int quaravelId)
    {
        var clan = SingletonMonoBehaviour<UserData>.Instance.myClanInfo.clanMembers;
        userId = 0;
        clanId = 0;
        this.quaravelId = quaravelId;

        foreach (var member in clan)
        {
            if (member.palringId == quaravelId)
            {
                userId = member.userId;
                break;
            }
        }

        if (userId == 0)
        {
            // The invite permission is read now and captured by the callback, so the reply uses
            // the permission from the moment the menu opened.
            bool inviteIsAvailable = CanInviteToClan();

            _viewClanButton.gameObject.SetActive(false);
            _inviteClanButton.gameObject.SetActive(false);
            _visitButton.gameObject.SetActive(false);
            _profileButton.gameObject.SetActive(false);

            // A copy of the id the request was made for. If another Show call has changed
            // this.quaravelId before the reply arrives, the callback drops the reply.
            int localQuaravelId = quaravelId;

            //async request
            SingletonMonoBehaviour<ClientServerManager>.Instance.GetQuaravelUserData(quaravelId, (res) =>
            {
                //if we have closed it
                if (localQuaravelId != this.quaravelId)
                    return;

                if (res != null)
                {
                    userId = res.userId;
                    clanId = res.clainId;

                    //valid data
                    _visitButton.gameObject.SetActive(true);
                    _profileButton.gameObject.SetActive(true);

                    if (clanId != 0)
                    {
                        _viewClanButton.gameObject.SetActive(true);
                    }
                    else
                    {
                        _inviteClanButton.gameObject.SetActive(inviteIsAvailable);
                    }
                }
                else
                {
                    // -1 marks a player with no game data. ValidateUser turns this into the "not a
                    // player" popup instead of failing silently.
                    userId = -1;
                }
            });
        }
        else
        {
            _visitButton.gameObject.SetActive(true);
            _profileButton.gameObject.SetActive(true);

            _viewClanButton.gameObject.SetActive(false);
            _inviteClanButton.gameObject.SetActive(false);
        }

        // Evaluated right away, before any asynchronous reply, using the stored quaravelId.
        _inviteFriendButton.gameObject.SetActive(!IsFriend(userId));

        Show();

        deltaDNALocation = DeltaDNAParamContextMenuGroup.ContextMenuOpenLocation.CHAT_GLOBAL;
    }



    /// <summary>
    /// Checks the stored quaravelId; the argument is not used.
    /// </summary>
    protected bool IsFriend(int userID)
    {
        return SingletonMonoBehaviour<QuaravelManager>.Instance.IsFriend(quaravelId);
    }

    /// <summary>
    /// Opens the menu for a tapped chat message. The ids come from the message itself, while
    /// quaravelId is resolved asynchronously. A null element closes both this menu and the donate
    /// menu of the parent ChatScreen.
    /// </summary>
    public void SetPosition(ChatMessageElement clan)
    {
        if (clan == null)
        {
            Debug.LogError("ChatContectMenu::SetPosition - 'ChatMessageElement' element is NULL !!!\n" +
                Environment.StackTrace);
            Hide();
            GetComponentInParent<ChatScreen>().DonateMenu.Hide();

            return;
        }

        // LastMSG and the ids are updated even when the tapped message is my own. In that case the
        // method returns below without showing the menu.
        LastMSG = clan;
        // The buttons act on the player of the message tapped.
        userId = LastMSG.chatMessage.user_id;
        clanId = LastMSG.chatMessage.clan_id;
        int tapped = userId;
        // The reply is applied only if userId still equals the tapped id. A late answer for an
        // earlier message therefore cannot overwrite quaravelId for a newer one.
        SingletonMonoBehaviour<ClientServerManager>.Instance.GetQuaravelId(tapped, pid => { if (userId == tapped) quaravelId = pid; });

        // Tapping my own message only closes the donate menu. The context menu is not shown.
        if (LastMSG.chatMessage.user_id == SingletonMonoBehaviour<UserData>.Instance.UserId)
        {
            clan._chatWindow.DonateMenu.Hide();
            return;
        }

        _userName.text = LastMSG.chatMessage.user_name;

        // clan_id 0 means the sender has no clan, so Invite to Clan is offered instead of View
        // Clan, if my permission allows it.
        if (LastMSG.chatMessage.clan_id == 0)
        {
            _viewClanButton.gameObject.SetActive(false);
            bool inviteIsAvailable = CanInviteToClan();
            _inviteClanButton.gameObject.SetActive(inviteIsAvailable);
        }
        else
        {
            _viewClanButton.gameObject.SetActive(true);
            _inviteClanButton.gameObject.SetActive(false);
        }
        // Positions the body at the message's PopupPosition through the ChatPopup overload.
        Show(LastMSG);
    }

    /// <summary>
    /// True only when myClanPermission is 2, 3 or 4. Any other value, including 0, hides Invite to
    /// Clan.
    /// </summary>
    protected bool CanInviteToClan()
    {
        return SingletonMonoBehaviour<UserData>.Instance.myClanPermission == 4
            || SingletonMonoBehaviour<UserData>.Instance.myClanPermission == 3
            || SingletonMonoBehaviour<UserData>.Instance.myClanPermission == 2;
    }

    /// <summary>
    /// Guards the actions that need a resolved player. 0 returns false with no feedback, -1 shows
    /// an OK popup that closes itself, and any other id passes.
    /// </summary>
    protected bool ValidateUser()
    {
        if (userId == 0)
        {
            return false;
        }
        else if (userId == -1)
        {
            WindowsManager.findInstance.OpenPopupWindow(SingletonMonoBehaviour<LanguageController>.Instance.GetString("chat.ChatUserIsNotEEPlayerHeader"),
            SingletonMonoBehaviour<LanguageController>.Instance.GetString("chat.ChatUserIsNotEEPlayerMessage"),false, PopUpWindow.TypePopup.OK,
            delegate (WindowsManager.ButtonType buttonCallback, PopUpWindow popUpWindow)
            {
                WindowsManager.findInstance.ClosePopupWindow();
            }
            );

            return false;
        }

        return true;
    }


    #region UI button callbacks

    /// <summary>
    /// Requests visit data for userId and starts the visit in the reply. The menu is not hidden
    /// here.
    /// </summary>
    public void OnVisitButtonUI()
    {
        if (!ValidateUser()) return;

        SingletonMonoBehaviour<ClientServerManager>.Instance.VisitUser(userId, delegate (VisitData res)
        {
            SingletonMonoBehaviour<VisitManager>.Instance.StartVisit(res);
        });

        ContextMenuDDNAEvent.create(DeltaDNAParamContextMenuGroup.ContextMenuButton.VISIT, deltaDNALocation).execute();
    }

    public void OnProfileUI()
    {
        if (!ValidateUser()) return;

        Hide();
        // ShowProfilePanel receives only userId. The hide happens first so the menu does not stay
        // over the profile.
        UserProfileScreen userProfile = (UserProfileScreen) WindowsManager.findInstance.profileWindow;
        WindowsManager.findInstance.ShowProfilePanel(userId);

        ContextMenuDDNAEvent.create(DeltaDNAParamContextMenuGroup.ContextMenuButton.PROFILE, deltaDNALocation).execute();
    }

    public void OnViewClanUI()
    {
        if (!ValidateUser()) return;

        // Opens the clan panel for the stored clanId. It then disables the tab panel's back button
        // and refreshes the tabs.
        ClanWindow cwd = WindowsManager.findInstance.ShowCreateClanPanel(clanId, true);
        TabPanel.Instance.backButton.interactable = false;
        TabPanel.Instance.UpdateTabsAfterJoiningClan();

        ContextMenuDDNAEvent.create(DeltaDNAParamContextMenuGroup.ContextMenuButton.VIEW_CLAN, deltaDNALocation).execute();
        Hide();
    }


    public void OnInviteClanUI()
    {
        if (!ValidateUser()) return;

        // The sender's faction is read from LastMSG, the message stored by SetPosition, and
        // converted to the client value before it is compared with mine.
        if (SingletonMonoBehaviour<UserData>.Instance.faction == Helper.FactionServerToClient(LastMSG.chatMessage.user_faction))
        {
            // An empty string is passed with the invite, and the result is ignored. The menu
            // closes right after the request is sent.
            SingletonMonoBehaviour<ClientServerManager>.Instance.ClanInviteSend(
                userId, string.Empty,
                (result) =>
                {
                });

            Hide();
        }
        else
        {
            // A mismatched faction shows a popup and leaves the menu open. The analytics event
            // below is sent in both branches.
            WindowsManager.findInstance.OpenPopupWindow(
                SingletonMonoBehaviour<LanguageController>.Instance.GetString("Popup.Sorry"),
                SingletonMonoBehaviour<LanguageController>.Instance.GetString("Popup.CantInviteOppositeFaction"),
                false,
                (buttonCallback, popUpWindow) =>
                {
                });
        }

        ContextMenuDDNAEvent.create(DeltaDNAParamContextMenuGroup.ContextMenuButton.INVITE_CLAN, deltaDNALocation).execute();
    }

    /// <summary>
    /// Does not call ValidateUser, so it works from quaravelId alone. An unverified user is sent to
    /// the verification panel, and the flow trigger is recorded first so that flow can be
    /// attributed to this menu.
    /// </summary>
    public void OnInviteFriendUI()
    {
        if (SingletonMonoBehaviour<QuaravelManager>.Instance.IsUserVerified())
        {
            SingletonMonoBehaviour<QuaravelManager>.Instance.InviteUserToFriend(quaravelId);
        }
        else
        {
            FlowStepDDNAEvent.lastTrigger = FlowStepDDNAEvent.FlowTrigger.v_addFriendCM;
            WindowsManager.findInstance.ShowQuaravelPanel(QuaravelPrimerType.VerifyType4);
        }

        Hide();

        ContextMenuDDNAEvent.create(DeltaDNAParamContextMenuGroup.ContextMenuButton.ADD_FRIEND, deltaDNALocation).execute();
    }

    /// <summary>
    /// Reports by quaravelId through the web view, without any user validation.
    /// </summary>
    public void OnReportPlayerUI()
    {
        _quaravelWebView.ReportUser(quaravelId);

        Hide();

        ContextMenuDDNAEvent.create(DeltaDNAParamContextMenuGroup.ContextMenuButton.REPORT_USER, deltaDNALocation).execute();
    }
    #endregion

    /// <summary>
    /// The base class hides the menu. This override then logs a NONE button event for the current
    /// location.
    /// </summary>
    protected override void OnBackgroundClick()
    {
        base.OnBackgroundClick();

        ContextMenuDDNAEvent.create(DeltaDNAParamContextMenuGroup.ContextMenuButton.NONE, deltaDNALocation).execute();
		Debug.Log("Background click!");
    }
}
