/*
 * Shows the details of one clan inside a tab, including a row for each member. Init stores the
 * ClanInfo. Each enable (or RefreshClanInfo) asks the ClanInfo to load its full data, and on
 * success UpdateText fills the labels and rebuilds the member rows. The join button is shown only
 * when the player is in no clan and the clan isn't closed.
 */
using UnityEngine;
using UnityEngine.UI;
using Quaravel;
using System.Collections.Generic;

public class ClanInfoTab : MonoBehaviour {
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
    /// Member rows created by UpdateText and destroyed by ClearElements before each rebuild.
    /// </summary>
    List<ClanUserElement> elements;


    void Start()
    {
        elements = new List<ClanUserElement>();
    }

    public void Init(ClanInfo info)
    {
        clanInfo = info;

        // A null info clears the old rows, so the previous clan's members don't stay on screen.
        if (clanInfo == null)
        {
            ClearElements();
        }
        errorText.gameObject.SetActive(true);
    }

    void OnEnable()
    {
        // Nothing loads until Init has given a clan.
        if (clanInfo == null)
        {
            return;
        }
        // An error code of 0 means success. On any other code the labels keep their old content.
        clanInfo.LoadFullClanInfo((error) =>
        {
            if (error == 0)
            {
                UpdateText();
            }
        });   

        
        if (UserData.Instance.UserIsInClan || clanInfo.joinType == ClanJoinType.JoinTypeClosed)
        {
            joinButton.SetActive(false);
        }
        else
        {
            joinButton.SetActive(true);
        }
    }

    public void RefreshClanInfo()
    {
        // Re-runs the whole load and join-button logic from OnEnable without toggling the object.
        OnEnable();
    }

    public void UpdateText()
    {
        Utility.SetValueText(clanName,clanInfo.clanName);
        Utility.SetValueText(clanType, ClanWindow.Instance.GetClanTypeLocalizedString(clanInfo.joinType));
        Utility.SetValueText(clanMembers,clanInfo.clanMembers.Count);
        Utility.SetValueText(clanTrophies, clanInfo.trophies);
        Utility.SetValueText(clanLocation, "Country #" + clanInfo.locationCode);
        Utility.SetValueText(clanDesc, clanInfo.clanDescription);
        Utility.SetValueText(minTrophiesText, clanInfo.joinMinTrophies);

        // Unity calls OnEnable before Start, so this can run before Start has created the list.
        if (elements == null)
        {
            elements = new List<ClanUserElement>();
        }

        ClearElements();

        // Rows are numbered from 1 in list order, and each is parented under clanMemberParent with
        // its scale reset to 1.
        for (int i = 0; i < clanInfo.clanMembers.Count; i++)
        {
            var clanMember = GameObject.Instantiate(clanMemeberElement);
            ClanUserElement temp = clanMember.GetComponent<ClanUserElement>();
            temp.Setup(clanInfo.clanMembers[i],i+1);
            clanMember.transform.parent = clanMemberParent;
            clanMember.transform.localScale = new Vector3(1, 1, 1);
            elements.Add(temp);
        }
        // The error text is hidden only once a load has succeeded.
        errorText.gameObject.SetActive(false);
    }

    private void ClearElements()
    {
        if (elements != null)
        {
            if (elements.Count > 0)
            {
                // The count is fixed at the start and index 0 is always taken, so with 3 rows the
                // loop removes and destroys the first row three times and empties the list.
                for (int i = elements.Count, j = 0; j < i; j++)
                {                    
                    var temp = elements[j - j];
					elements.Remove(temp);
                    Destroy(temp.gameObject);
                }
            }
        }
    }
}
