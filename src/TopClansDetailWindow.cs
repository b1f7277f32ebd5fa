/*
 * Shows the full details of one clan with its member list and lets the player join it. Init stores
 * the clan and asks it to load its full info; when that load succeeds, UpdateText fills both the
 * left-to-right and right-to-left label sets and rebuilds the member rows. The join buttons are
 * shown on enable only while the player has no clan and the clan castle stands. JoinClanButton
 * either joins an open clan directly or sends a request to an invite-only one.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class TopClansDetailWindow : MonoBehaviour
{
    public Text clanName;
    public Text clanType;
    public Text clanMembers;
    public Text clanTrophies;
    public Text clanLocation;
    public Text minTrophiesText;
    public Text clanDesc;


    public Text clanNameRTL;
    public Text clanTypeRTL;
    public Text clanMembersRTL;
    public Text clanTrophiesRTL;
    public Text clanLocationRTL;
    public Text minTrophiesTextRTL;
    public Text clanDescRTL;

    public GameObject clanMemeberElement;
    public GameObject clanMemeberElementRTL;

    public Transform clanMemberParent;

    public GameObject joinButton;
    public GameObject joinButtonRTL;


    /// <summary>
    /// Set in Awake, so it refers to the most recently awakened window.
    /// </summary>
    public static TopClansDetailWindow Instance;

    private List<PlayerLeaderboardData> clans;

    /// <summary>
    /// Member rows currently shown under clanMemberParent; the list is created in Start, so
    /// UpdateText must not run before Start.
    /// </summary>
    private List<ClanUserElement> elements;

    private ClanInfo info;

    void Awake()
    {
        Instance = this;
    }


    void Start()
    {
        elements = new List<ClanUserElement>();
    }

    void OnEnable()
    {
        // Checked each time the window is enabled, so the buttons reflect the player's clan state
        // at that moment.
        if (SingletonMonoBehaviour<UserData>.Instance.UserIsInClan || ClanCastle.Instance.castleIsDestroyed)
        {
            joinButton.SetActive(false);
            joinButtonRTL.SetActive(false);
        }
        else
        {
            joinButton.SetActive(true);
            joinButtonRTL.SetActive(true);
        }
    }

    void OnDisable()
    {

    }

    public void Init(ClanInfo clanInfo)
    {
        info = clanInfo;

        // The load completes through this callback; a non-zero errorId leaves the previous text
        // and rows in place.
        info.LoadFullClanInfo(delegate (int errorId) {
            if (errorId == 0)
            {
                UpdateText();
            }
        });
    }

    private void UpdateText()
    {
        clanName.text = info.clanName;
        clanType.text = GetClanTypeLocalizedString(info.joinType);
        clanMembers.text = info.clanMembers.Count.ToString();
        clanTrophies.text = info.trophies.ToString();
        clanLocation.text = "Country #" + info.locationCode.ToString();
        clanDesc.text = info.clanDescription;
        minTrophiesText.text = info.joinMinTrophies.ToString();

        clanNameRTL.text = info.clanName;
        clanTypeRTL.text = GetClanTypeLocalizedString(info.joinType);
        clanMembersRTL.text = info.clanMembers.Count.ToString();
        clanTrophiesRTL.text = info.trophies.ToString();
        clanLocationRTL.text = "Country #" + info.locationCode.ToString();
        clanDescRTL.text = info.clanDescription;
        minTrophiesTextRTL.text = info.joinMinTrophies.ToString();

        // Create elements
        if (elements.Count > 0)
            for (int i = elements.Count - 1; i >= 0; i--)
            {
                ClanUserElement element = elements[i];
                elements.Remove(element);
                Destroy(element.gameObject);
            }

        for (int i = 0; i < info.clanMembers.Count; i++)
        {
            GameObject element;
            // The prefab is chosen per row from the current text direction, and the rank passed to
            // Setup is 1-based.
            if (LanguageController.IsRTL == false)
            {
                element = Instantiate(clanMemeberElement);
            }
            else
            {
                element = Instantiate(clanMemeberElementRTL);
            }
            ClanUserElement elementClass = element.GetComponent<ClanUserElement>();
            elementClass.Setup(info.clanMembers[i], i + 1);
            element.transform.parent = clanMemberParent;
            element.transform.localScale = new Vector3(1, 1, 1);

            elements.Add(elementClass);
        }
    }

    public string GetClanTypeLocalizedString(ClanJoinType joinType)
    {
        switch (joinType)
        {
            case ClanJoinType.JoinTypeOpen:
                return SingletonMonoBehaviour<LanguageController>.Instance.GetString("clan.jointype.anyone");
            case ClanJoinType.JoinTypeInvite:
                return SingletonMonoBehaviour<LanguageController>.Instance.GetString("clan.jointype.invite");
            case ClanJoinType.JoinTypeClosed:
                return SingletonMonoBehaviour<LanguageController>.Instance.GetString("clan.jointype.closed");
            // Any other join type yields a fixed English message instead of a localized string.
            default:
                return "Wrong clan join type!";
        }
    }

    public void JoinClanButton()
    {
        if (info.joinType == ClanJoinType.JoinTypeOpen)
        {
            // Open clans are joined directly; on success Init reloads the clan so the list shows
            // the new member, and the join buttons are hidden whatever the result.
            SingletonMonoBehaviour<ClientServerManager>.Instance.JoinClan(info.clanId, null, delegate (int error)
            {
                if (error == 0)
                {
                    // Update clan
                    Init(info);
                }

                joinButton.SetActive(false);
                joinButtonRTL.SetActive(false);
            });
        }
        else if (info.joinType == ClanJoinType.JoinTypeInvite)
        {
            // Invite-only clans get a popup; only its send button triggers the request, with the
            // popup's input text as the message, and the popup closes once the server answers.
            WindowsManager.findInstance.OpenPopupWindow("Send invite", "Do you want to join into this clan?", true, delegate (WindowsManager.ButtonType button, PopUpWindow type)
            {
               if (button == WindowsManager.ButtonType.send)
               SingletonMonoBehaviour<ClientServerManager>.Instance.ClanSendInviteRequest(info.clanId, WindowsManager.findInstance.popUpWindow.inputText.text, delegate (SimpleJSON.JSONNode error)
               {
                   type.CloseWindow();
               });
            });
        }
    }
}
