/*
 * Shows one clan row of a leaderboard list from a ClanLeaderboardInfo and keeps that info so the
 * clan id can be read back when the row is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class TopClanElement : TopListItem
{
    public Text clanName;
    public Text membersText;
    public Text membersLabel;
    public Text tapToViewText;
    public Text tropheysText;
    public Text numberText;
    public ClanCastleFlag flag;

    public GameObject ninjaElements;
    public GameObject piratesElements;
    private ClanLeaderboardInfo clanInfo;

    private static readonly Color32 top3NumberColor = new Color32(255, 235, 63, 255);
    private static readonly Color32 normalNumberColor = Color.white;

    /// <summary>
    /// id is the zero-based row index: the rank shown is id + 1, and ids 0 to 2 get the gold number
    /// colour. Faction 0 shows the ninja elements and 1 the pirate ones; any other value hides
    /// both.
    /// </summary>
    public void Setup(ClanLeaderboardInfo info, int id)
    {
        clanInfo = info;

        membersLabel.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("League.Members");
        tapToViewText.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("League.TapToViewDetails");
        membersText.text = SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat("valueslashvalue", info.membersCount, info.totalMembers);
        clanName.text = info.clanName;
        Utility.SetValueText(tropheysText, info.trophies);
        Utility.SetValueText(numberText, id + 1);
        numberText.color = (id < 3) ? top3NumberColor : normalNumberColor;

        ninjaElements.SetActive(info.faction == 0);
        piratesElements.SetActive(info.faction == 1);

        SetupDelta(info.delta);
        SetupBackground(id);
    }

    public int ClanId
    {
        // Returns 0 until Setup has stored an info.
        get { return (clanInfo != null) ? clanInfo.clanId : 0; }
    }
}
