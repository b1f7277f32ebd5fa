/*
 * Shows one clan as a row in a list. Setup copies name, join type, member counts and trophies from
 * a ClanInfo, shows the faction-specific decoration, fills the texts and sets the clan flag
 * symbol. OnClick opens the clan info tab for the stored clan and registers a back handler that
 * returns to the first tab.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClanElement : MonoBehaviour
{
    public Text clanNameText;

    public Text clanTypeText;

    public Text clanMembersText;

    public Text clanTrophiesText;

    public Text membersLabel;

    public Text tabLabel;

    /// <summary>
    /// Cached copies of the ClanInfo values that UpdateText writes to the labels.
    /// </summary>
    private string clanName;

    private ClanJoinType clanType;

    private int clanMembers;

    private int clanTotalMembers;

    private int clanTrpophies;

    public GameObject ninjaElements;
    public GameObject piratesElements;

    [SerializeField]
    private ClanCastleFlag flag;

    private ClanInfo clanInfo;

    /// <summary>
    /// Setup must run first, because clanInfo is only assigned there.
    /// </summary>
    public void OnClick()
    {
        ClanWindow.Instance.clanInfoTab.Init(clanInfo.clanId);
        TabPanel.Instance.PushTab(TabPanel.Tabs.MyClan);
        // Going back unselects tab 2, selects tab 0 and disables the back button.
        TabPanel.Instance.onBack += () =>
        {
            TabPanel.Instance.tabs[2].Unselect();
            TabPanel.Instance.tabs[0].Select();
            TabPanel.Instance.backButton.interactable = false;
        };
    }

    public void Setup(ClanInfo info)
    {
        clanInfo = info;
        clanName = info.clanName;
        clanType = info.joinType;
        clanMembers = info.membersCount;
        clanTotalMembers = info.totalMembers;
        clanTrpophies = info.trophies;

        // The ninja and pirate elements follow the two UserData faction flags independently.
        ninjaElements.SetActive(UserData.isNinjaFaction);
        piratesElements.SetActive(UserData.isPirateFaction);

        UpdateText();

        this.flag.Set(this.clanInfo.symbol);
    }

    private void UpdateText()
    {
        clanNameText.text = clanName;
        Utility.SetValueText(clanTypeText, ClanWindow.Instance.GetClanTypeLocalizedString(clanInfo.joinType));
        Utility.SetValueText(clanTrophiesText, clanTrpophies.ToString());
        // Member counts are shown through the "valueslashvalue" format with current and total, for
        // example 12 and 50.
        Utility.SetValueText(clanMembersText, LanguageController.ArabicStringFormat(
            LanguageController.Instance.GetString("valueslashvalue"), clanMembers, clanTotalMembers));
        membersLabel.text = LanguageController.Instance.GetString("clandialog.clanelement.members");
        tabLabel.text = LanguageController.Instance.GetString("clandialog.clanelement.taphint");
    }
}
