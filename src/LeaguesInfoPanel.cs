/*
 * Shows league information to the player. This is either a prompt to collect trophies for a player
 * outside any league, or the current league icon. It also lists the trophy thresholds and can
 * switch to a promotion screen with the new league's name, icon and bonuses. Awake publishes the
 * instance in a static field, Start fills the thresholds, and OnEnable updates the header each
 * time the panel is shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaguesInfoPanel : WindowPanel
{
	public Image leagueIcon;
	public Text leagueName;
	public Text leagueDescription;
	public GameObject detailsWindow;
	public Text[] leaguesTropheyNeedCount;
	public GameObject leaguesList;
	public GameObject promotedPanel;
	public GameObject bonusGold;
	public GameObject bonusOil;
	public Text promotedLabel;
	public Image promotedLeagueIcon;
	public Text promotedLeagueName;
	public Text bonusDescription;
	public Text goldBonusText;
	public Text oilBonusText;
	
	/// <summary>
	/// Awake sets this field, so it holds the panel that woke most recently.
	/// </summary>
	public static LeaguesInfoPanel Instance;

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		LoadTropheysCount();
	}

	/// <summary>
	/// Label i shows the bottom border of league i*3 + 1. With three labels, that is leagues 1, 4
	/// and 7. The last label is then overwritten with the bottom border of the highest league,
	/// LeaguesCount - 1.
	/// </summary>
	void LoadTropheysCount()
	{
		for(int i = 0; i < leaguesTropheyNeedCount.Length; i++)
		{
			LeagueStaticData league = SingletonMonoBehaviour<StaticData>.Instance.GetLeague(i*3 + 1);
			leaguesTropheyNeedCount[i].SetValueText(LanguageController.GetArabicIndicNumeralsIsRTL(league.borderBottom.ToString()));
		}
		LeagueStaticData lastLeague = SingletonMonoBehaviour<StaticData>.Instance.GetLeague(SingletonMonoBehaviour<StaticData>.Instance.LeaguesCount - 1);
		leaguesTropheyNeedCount[leaguesTropheyNeedCount.Length - 1].SetValueText(LanguageController.GetArabicIndicNumeralsIsRTL(lastLeague.borderBottom.ToString()));
	}

	void OnEnable()
	{
		// League 0 means the player is not in a league yet. The text then names the bottom border
		// of league 1 as the number of trophies needed to join.
		if(SingletonMonoBehaviour<UserData>.Instance.league > 0)
		{
			leagueIcon.gameObject.SetActive(true);
			leagueIcon.sprite = BaseWindow.Instance.GetLeagueIcon(SingletonMonoBehaviour<UserData>.Instance.league);
			leagueName.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("League.ClimbUp");
			leagueDescription.gameObject.SetActive(false);
		}
		else
		{
			leagueIcon.gameObject.SetActive(false);
			LeagueStaticData league1 = SingletonMonoBehaviour<StaticData>.Instance.GetLeague(1);
			leagueName.SetValueText(SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat("league.collecttrophiestojoin", league1.borderBottom));
			leagueDescription.gameObject.SetActive(true);
			leagueDescription.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("League.MyLeagueDesc");
		}
	}


	/// <summary>
	/// Hides the leagues list, shows the promoted panel and fills it from the user's current
	/// league.
	/// </summary>
	public void ShowLeagueChangedScreen()
	{
		leaguesList.SetActive(false);
		promotedPanel.SetActive(true);

		promotedLabel.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("LeaguePromoted.promotedText");
		bonusDescription.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("LeaguePromoted.bonusDescription");

		LeagueStaticData league = SingletonMonoBehaviour<StaticData>.Instance.GetLeague(SingletonMonoBehaviour<UserData>.Instance.league);
		promotedLeagueName.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString(league.name);
		promotedLeagueIcon.sprite = BaseWindow.Instance.GetLeagueIcon(league.id);
		goldBonusText.SetValueText(league.goldBonus);
		oilBonusText.SetValueText(league.elixirBonus);
	}

	/// <summary>
	/// Only the promoted panel is hidden here before the window closes.
	/// </summary>
	public void OnButtonOkClick()
	{
		promotedPanel.SetActive(false);
		WindowsManager.findInstance.CloseLeagueWindow();
	}
}
