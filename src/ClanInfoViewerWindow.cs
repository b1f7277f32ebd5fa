/*
 * Shows a clan's details in a standalone window and lets the player ask to join it. Init either
 * takes a ClanInfo directly or first fetches one by id from the server. Both paths reach
 * GetClanData, which loads the full clan data and on success calls UpdateText to fill the labels
 * and rebuild the member rows. JoinClanButton joins an open clan at once, or for an invite-only
 * clan sends a request with a message typed into a popup.
 */
using UnityEngine;
using UnityEngine.UI;
using Quaravel;
using System.Collections.Generic;

public class ClanInfoViewerWindow : MonoBehaviour {
    public Text clanName;
    public Text clanType;
    public Text clanMembers;
    public Text clanTrophies;
    public Text clanLocation;
    public Text minTrophiesText;
    public Text clanDesc;
    public GameObject clanMemeberElement;
    public Transform clanMemberParent;
    public GameObject joinButton;
    public Text errorText;
    public ClanInfo clanInfo;
    /// <summary>
    /// The list is created at declaration, so UpdateText can use it even before Start.
    /// </summary>
    List<ClanUserElement> elements = new List<ClanUserElement>();


    void Start()
    {
        if (elements == null)
            elements = new List<ClanUserElement>();
    }

    public void Init(ClanInfo info)
    {
        clanInfo = info;
        errorText.gameObject.SetActive(true);
        GetClanData();
    }

    /// <summary>
    /// The error text stays visible if the server call fails, because the rest only runs on error
    /// code 0.
    /// </summary>
    public void Init(int clanId)
    {
        errorText.gameObject.SetActive(true);

        ClientServerManager.Instance.GetClanData(clanId, null, (error, res) =>
        {
            if (error == 0)
            {
                clanInfo = res;
                GetClanData();
            }
        });
    }

    private void GetClanData()
    {
        clanInfo.LoadFullClanInfo((error) =>
        {
            if (error == 0)
            {
                UpdateText();
            }
        });

        
        // Unlike the tab view, only clan membership hides the join button; a closed clan still
        // shows it.
        if (UserData.Instance.UserIsInClan)
        {
            joinButton.SetActive(false);
        }
        else
        {
            joinButton.SetActive(true);
        }
    }

    /// <summary>
    /// Maps a join type to its localized label. A value outside the three cases gets a fixed
    /// English message.
    /// </summary>
    public string GetClanType(ClanJoinType clanJoinType)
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
        return "Wrong clan join type!";
    }

    public void UpdateText()
    {
        Utility.SetValueText(clanName,clanInfo.clanName);
        Utility.SetValueText(clanType, this.GetClanType(clanInfo.joinType));
        Utility.SetValueText(clanMembers,clanInfo.clanMembers.Count.ToString());
        Utility.SetValueText(clanTrophies, clanInfo.trophies.ToString());
        Utility.SetValueText(clanLocation, "Country #" + clanInfo.locationCode.ToString());
        Utility.SetValueText(clanDesc, clanInfo.clanDescription);
        Utility.SetValueText(minTrophiesText, clanInfo.joinMinTrophies.ToString());

        if (elements.Count > 0)
        {
            // The i--, i++ pair leaves i at 0, so each pass removes the first row until the list
            // is empty.
            for (int i = 0; i < elements.Count; i--, i++)
            {
                var temp = elements[i];
                elements.Remove(temp);
                Destroy(temp.gameObject);
            }
        }

        for (int i = 0; i < clanInfo.clanMembers.Count; i++)
        {
            var clanMember = GameObject.Instantiate(clanMemeberElement);
            ClanUserElement temp = clanMember.GetComponent<ClanUserElement>();
            temp.Setup(clanInfo.clanMembers[i],i+1);
            clanMember.transform.parent = clanMemberParent;
            clanMember.transform.localScale = new Vector3(1,1,1);
            elements.Add(temp);
        }
        errorText.gameObject.SetActive(false);
    }

    public void JoinClanButton()
    {
        // Closed clans fall through the switch with no action.
        switch (clanInfo.joinType)
        {
            case ClanJoinType.JoinTypeOpen:
                ClientServerManager.Instance.JoinClan(clanInfo.clanId, null, (error) =>
                {
                    if (error == 0)
                    {
                        // The join button is hidden only after the server reports success.
                        joinButton.SetActive(false);
                    }
                });
                break;

            case ClanJoinType.JoinTypeInvite:
                WindowsManager.findInstance.OpenPopupWindow(
                    "Send invite",
                    "Do you want to join into this clan?",
                    true,
                     (button, type) =>
                     {
                         if (button == WindowsManager.ButtonType.send)
                         {
                             // The request message is whatever the player typed into the popup's
                             // input field. The popup closes when the server answers, whatever the
                             // error code.
                             ClientServerManager.Instance.ClanSendInviteRequest(clanInfo.clanId, WindowsManager.findInstance.popUpWindow.inputText.text, 
                                (error) =>
                            {
                                type.CloseWindow();
                            });
                         }
                     }
                    );
       
                break;
        }
    }
}
