/*
 * Runs the context popup shown beside a chosen player or clan member. It localises its labels on
 * Start and then follows the target's transform each frame in Update. One of three SetPosition
 * overloads fills in the target, the ids and which buttons are visible; Disabled clears the target
 * and hides the popup, which stops that tracking. Button handlers act on the stored ids through
 * ClientServerManager, MyClanTab and WindowsManager, and most send a ContextMenuDDNAEvent tagged
 * with deltaDNALocation. Clan actions end in ResetClanData, which reloads the player's clan and
 * refreshes the clan tab.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupController : MonoBehaviour
{
    private Transform lastSelectedFriend;
    private ClanMember lastSelectedUserInfo;

    public NetworkButton promoteNetworkButton;
    public NetworkButton demoteNetworkButton;
    public Button demoteButton;
    public Button PromoteButton;
    public Button KikoutButton;
    public Button inviteClanButton;
    public Button viewClanButton;
    public Button addFriend;
    public Image bgImage;
    public Image arrowImage;
    protected int quaravelId;
    [SerializeField]
    private Text profile;
    [SerializeField]
    private Text visit;
    [SerializeField]
    private Text promote;
    [SerializeField]
    private Text demote;
    [SerializeField]
    private Text kickout;
    [SerializeField]
    private Text viewClan;
    [SerializeField]
    private Text inviteText;
    [SerializeField]
    private Text addFriendText;
    public Text userName;

    private int userId;
    private int clanId;
    /// <summary>
    /// Vertical offset for bgImage. The member overload of SetPosition sets it, and Update applies
    /// it each frame only while a member is stored.
    /// </summary>
    private float y;

    [SerializeField]
    private RectTransform _body;
    public DeltaDNAParamContextMenuGroup.ContextMenuOpenLocation deltaDNALocation;

    #region MonoBehaviour

    public void Start()
    {
        profile.text = LanguageController.Instance.GetString("clandialog.userpopup.profile");
        visit.text = LanguageController.Instance.GetString("clandialog.userpopup.visit");
        promote.text = LanguageController.Instance.GetString("clandialog.userpopup.promote");
        demote.text = LanguageController.Instance.GetString("clandialog.userpopup.demote");
        kickout.text = LanguageController.Instance.GetString("clandialog.userpopup.kickout");
        addFriendText.text = LanguageController.Instance.GetString("chat.context.friendinvite");
        if (viewClan != null)
        {
            viewClan.text = LanguageController.Instance.GetString("clandialog.userpopup.viewclan");
        }
        if (inviteText != null)
        {
            inviteText.text = LanguageController.Instance.GetString("Chat.Context.InviteToClan");
        }
    }

    void Update()
    {
        if (lastSelectedFriend != null && lastSelectedUserInfo != null)
        {
            // Members are placed 40 units below the target and get the stored background offset.
            // Other targets are placed 80 units below, and the background is left where it is.
            transform.position = new Vector3(lastSelectedFriend.position.x + 40, lastSelectedFriend.position.y - 40, lastSelectedFriend.position.z);
            bgImage.transform.localPosition = new Vector3(bgImage.transform.localPosition.x, y, 0);
        }
        else if (lastSelectedFriend != null)
        {
            transform.position = new Vector3(lastSelectedFriend.position.x + 40, lastSelectedFriend.position.y - 80, lastSelectedFriend.position.z);
        }
    }

    #endregion
    public void SetPosition(Transform selectedFriend, int id)
    {
        this.lastSelectedFriend = selectedFriend;
        userId = id;
        gameObject.SetActive(true);

    }
    /// <summary>
    /// Used for players who may not be in the viewer's clan. It clears any stored member, so UserID
    /// falls back to userId.
    /// </summary>
    public void SetPosition(Transform target, string userName, int userId, int clanId, int quaravelId)
    {
        this.lastSelectedFriend = target;
        this.lastSelectedUserInfo = null;
        this.userId = userId;
        gameObject.SetActive(true);
        this.clanId = clanId;
        this.userName.text = userName;
        this.quaravelId = quaravelId;

        // View clan needs a positive clanId. Invite needs the target to have no clan and the
        // viewer to hold a clan permission above 0.
        viewClanButton.gameObject.SetActive(clanId > 0);
        inviteClanButton.gameObject.SetActive(clanId <= 0 && UserData.Instance.myClanPermission > 0);
        addFriend.gameObject.SetActive(!IsFriend(userId));
    }

    /// <summary>
    /// The argument is ignored; the check always uses the quaravelId field, so set that field
    /// before calling.
    /// </summary>
    protected bool IsFriend(int userId)
    {
        return QuaravelManager.Instance.IsFriend(quaravelId);
    }

    /// <summary>
    /// Unverified users get the verification panel instead of an invite; either way the popup
    /// closes and the event is sent.
    /// </summary>
    public void OnAddFriend()
    {
        if (QuaravelManager.Instance.IsUserVerified())
        {
            QuaravelManager.Instance.InviteUserToFriend(quaravelId);
        }
        else
        {
            WindowsManager.findInstance.ShowQuaravelPanel(QuaravelPrimerType.VerifyType4);
        }

        Disabled();
        ContextMenuDDNAEvent.create(DeltaDNAParamContextMenuGroup.ContextMenuButton.ADD_FRIEND, deltaDNALocation).execute() ;
    }

    public void SetPosition(Transform selectedFriend, ClanMember user, bool last)
    {
        if (last)
        {
            // For the last row the background shifts by half the leftover height minus part of the
            // arrow. With a 200-tall background and a 40-tall arrow, y is (200 - 40) / 2 - 40 /
            // 2.5 = 64.
            float y = (bgImage.rectTransform.sizeDelta.y - arrowImage.rectTransform.sizeDelta.y) / 2 - arrowImage.rectTransform.sizeDelta.y / 2.5f;
            Debug.LogWarning(arrowImage.flexibleHeight.ToString());
            this.y = y;
        }
        else
        {
            bgImage.transform.localPosition = new Vector3(bgImage.transform.localPosition.x, 0, 0);
            y = 0;
        }
        this.lastSelectedFriend = selectedFriend.transform;
        gameObject.SetActive(true);
        lastSelectedUserInfo = user;
        userName.text = LanguageController.GetArabicIndicNumeralsIsRTL(user.userName);


        // Rank buttons appear only for members of the viewer's own clan whose permission is below
        // the viewer's; members with equal or higher rank, and players in other clans, hide all
        // three.
        if (UserData.Instance.myClanInfo != null && user.clanId == UserData.Instance.myClanInfo.clanId)
        {
            if (user.permission >= UserData.Instance.myClanPermission)
            {
                demoteButton.gameObject.SetActive(false);
                PromoteButton.gameObject.SetActive(false);
                KikoutButton.gameObject.SetActive(false);
            }
            else
            {
                demoteButton.gameObject.SetActive(true);
                PromoteButton.gameObject.SetActive(true);
                KikoutButton.gameObject.SetActive(true);
                // A member at permission 1 can still be promoted or kicked but not demoted.
                if (user.permission == 1)
                {
                    demoteButton.gameObject.SetActive(false);
                }
            }
        }
        else
        {
            demoteButton.gameObject.SetActive(false);
            PromoteButton.gameObject.SetActive(false);
            KikoutButton.gameObject.SetActive(false);
        }

        // quaravelId has to be set before IsFriend runs, because IsFriend reads the field and not
        // its argument.
        quaravelId = user.palringId;
        addFriend.gameObject.SetActive(!IsFriend(user.palringId));

    }

    public void VisitButtonInClan()
    {
        Sounds.UiOnClick();
        // Uses UserID, so a stored clan member's id takes precedence over the userId field.
        ClientServerManager.Instance.VisitUser(UserID, (res) =>
        {
            VisitManager.Instance.StartVisit(res);
        }
        );
        ContextMenuDDNAEvent.create(DeltaDNAParamContextMenuGroup.ContextMenuButton.VISIT,deltaDNALocation).execute();
    }

    public void SendInvite()
    {
        // The reply callback is empty, and the popup closes right away without waiting for the
        // server.
        ClientServerManager.Instance.ClanInviteSend(userId, string.Empty, delegate(WWWResult result) {
        });
        Disabled();
    }

    public void Disabled()
    {
        // Clearing the target stops Update from moving the popup while it is hidden.
        lastSelectedFriend = null;
        gameObject.SetActive(false);
    }
    public void OnProfileButton()
    {
        Sounds.UiOnClick();
        WindowsManager.findInstance.CloseCreateClanWindow();
        UserProfileScreen userController = (UserProfileScreen)WindowsManager.findInstance.profileWindow;
        WindowsManager.findInstance.ShowProfilePanel(UserID);
        Disabled();
        ContextMenuDDNAEvent.create(DeltaDNAParamContextMenuGroup.ContextMenuButton.PROFILE,deltaDNALocation).execute();
    }

    public void SendDeltaDNANoneEvent()
    {
        ContextMenuDDNAEvent.create(DeltaDNAParamContextMenuGroup.ContextMenuButton.NONE, deltaDNALocation).execute();
    }

    private int UserID
    {
        get
        {
            // The member's own id takes precedence; without a member, the id passed to SetPosition
            // is used.
            return lastSelectedUserInfo == null ? userId : lastSelectedUserInfo.userId;
        }

    }



    #region ClanMemberButtons
    public void ResetClanData()
    {
        // Needs myClanInfo to be set. The popup closes only when the response arrives, after
        // UserData and MyClanTab hold the new clan data.
        ClientServerManager.Instance.GetClanData(UserData.Instance.myClanInfo.clanId, null, delegate(int error, ClanInfo res)
        {
            UserData.Instance.myClanInfo = res;
            MyClanTab.Instance.ShowMyClan();
            Disabled();
        });
    }
    public void OnVisitButton()
    {
        Sounds.UiOnClick();
        // Reads the userId field directly, not UserID, so it visits the id from the last
        // SetPosition call that set that field; the member overload does not set it.
        ClientServerManager.Instance.VisitUser(userId, (res) =>
        {
            VisitManager.Instance.StartVisit(res);
        }
        );
        ContextMenuDDNAEvent.create(DeltaDNAParamContextMenuGroup.ContextMenuButton.VISIT, deltaDNALocation).execute();
    }
    public void OnPromoteButton()
    {
        MyClanTab.Instance.PromoteUser(lastSelectedUserInfo, promoteNetworkButton);
        // The clan data reload is requested right after PromoteUser returns.
        ResetClanData();
    }

    public void OnDemoteButton()
    {
        MyClanTab.Instance.DemoteUser(lastSelectedUserInfo, promoteNetworkButton);
        ResetClanData();
    }

    public void OnKickOutButton()
    {
        WindowsManager.findInstance.OpenPopupWindow(LanguageController.Instance.GetString("ClanWindow.KickTitle"), LanguageController.Instance.GetString("ClanWindow.KickBody"), false, PopUpWindow.TypePopup.YesNo,
          (WindowsManager.ButtonType button, PopUpWindow window) =>
          {
              // Any answer closes the confirmation, and only yes sends the kick. Its reply
              // rebuilds the clan info tab from the current myClanInfo before ResetClanData
              // fetches the fresh copy.
              if (button == WindowsManager.ButtonType.yes)
              {
                  ClientServerManager.Instance.KickClanMember(lastSelectedUserInfo.userId, lastSelectedUserInfo.userName, delegate(WWWResult result) {
                      ClanWindow.Instance.clanInfoTab.Init(UserData.Instance.myClanInfo);
                      ResetClanData();
                  });
              }
              window.CloseWindow();
          });
    }

    public void OnVisitClan()
    {
        // Does nothing when clanId is 0 or negative; only the five-argument SetPosition sets
        // clanId.
        if (clanId > 0)
        {
            WindowsManager.findInstance.ShowCreateClanPanel(clanId, false);
        }
    }

    #endregion
}
