/*
 * Shows the user's league page. It lists the current league's trophy range and loot bonus, the
 * next league, a row for each league reached so far, and a server leaderboard of players in the
 * league. OnEnable reloads only when the user's league differs from the one last loaded. The
 * leaderboard arrives through a callback, and the info and passed rows are filled at once.
 * Leaderboard rows and passed rows are kept between reloads and reused instead of rebuilt.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class MyLeagueDetailsInfoPanel : WindowPanel
{
	public Transform content;
	public List<UserLeagueItem> userLeagueItems;
	public GameObject clanElementPrefab;
	public static MyLeagueDetailsInfoPanel Instance;

	public Text leagueName;
	public Text leaguetropheysCount;
	public Text lootGold;
	public Text lootOil;
	public Image leagueIcon;

	public Text nextLeagueName;
	public Text nextLootGold;
	public Text nextLootOil;
	public Image nextLeagueIcon;

	public Text seasonEndsText;
	public Text lootBonusText;
	public Text nextLeagueText;
	public GameObject nextLeagueInfo;

	public List<PassedLeagueElement> passedItems = new List<PassedLeagueElement>();
	/// <summary>
	/// The league shown by the last load. It starts at -1, so the first enable with a league above
	/// 0 always loads.
	/// </summary>
	private int lastLeague = -1;
	
	public GameObject passedLeaguePrefab;
	public Transform passedElementParent;

	void Awake()
	{
		Instance = this;
	}

	private List<PlayerLeaderboardData> clans;

	/// <summary>
	/// Returns false whenever the user is in league 0, so nothing loads until they join a league.
	/// </summary>
	bool ShouldReloadData
	{
		get
		{
			return SingletonMonoBehaviour<UserData>.Instance.league > 0 && SingletonMonoBehaviour<UserData>.Instance.league != lastLeague;
		}
	}

	void Start()
	{
		seasonEndsText.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("League.SeasonEndsIn");
		lootBonusText.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("League.LootBonus");
		nextLeagueText.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("League.NextLeague");
	}

	void OnEnable()
	{
		if(ShouldReloadData)
		{
			SingletonMonoBehaviour<ClientServerManager>.Instance.GetUserLeagueLeaderboards(OnLeaderboardLoaded);
			SetupUserLeagueInfo();
			SetupPassedLeaguesItems();
			lastLeague = SingletonMonoBehaviour<UserData>.Instance.league;
		}
	}


	/// <summary>
	/// Sorts by trophies descending, reuses existing rows, adds rows as needed and hides the
	/// surplus. Reused rows that were hidden are re-activated.
	/// </summary>
	private void OnLeaderboardLoaded(int errorId, List<PlayerLeaderboardData> players)
	{
		// If the request fails, the rows already on screen stay unchanged.
		if(errorId != 0)
		{
			return;
		}

		int id = 0;
		// For example, with 5 existing rows and 3 players, rows 0 to 2 are filled and rows 3 and 4
		// are hidden. With 7 players, two new rows are created. Ranks start at 1.
		players.Sort((x, y) => y.trophies - x.trophies);
		for(; id < players.Count; id++)
		{
			if(id < userLeagueItems.Count)
			{
				userLeagueItems[id].gameObject.SetActive(true);
				userLeagueItems[id].Setup(players[id], id + 1);
			}
			else
			{
				GameObject element = Instantiate(clanElementPrefab) as GameObject;
                element.Parent(content.gameObject);
				UserLeagueItem item = element.GetComponent<UserLeagueItem>();
				item.Setup(players[id], id + 1);
				userLeagueItems.Add(item);
			}
		}
		for(; id < userLeagueItems.Count; id++)
		{
			userLeagueItems[id].gameObject.SetActive(false);
		}
	}

	private void SetupUserLeagueInfo()
	{
		int userLeague = SingletonMonoBehaviour<UserData>.Instance.league;
		LeagueStaticData curLeague = SingletonMonoBehaviour<StaticData>.Instance.GetLeague(SingletonMonoBehaviour<UserData>.Instance.league);

		leagueName.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString(curLeague.name);
		// The top league has no upper border, so it shows e.g. "3200+" instead of a range. The
		// count includes the empty league 0, so the top id is one less.
		if(curLeague.id == SingletonMonoBehaviour<StaticData>.Instance.LeaguesCount - 1)
		{
			leaguetropheysCount.SetValueText(LanguageController.GetArabicIndicNumeralsIsRTL(curLeague.borderBottom + "+"));
		}
		else
		{
			leaguetropheysCount.SetValueText(LanguageController.GetArabicIndicNumeralsIsRTL(curLeague.borderBottom + " - " + curLeague.borderTop));
		}
        lootGold.SetValueText(LanguageController.GetArabicIndicNumeralsIsRTL(curLeague.goldBonus.ToString()));
        lootOil.SetValueText(LanguageController.GetArabicIndicNumeralsIsRTL(curLeague.elixirBonus.ToString()));
		leagueIcon.sprite = BaseWindow.Instance.GetLeagueIcon(userLeague);

		// The next league is shown only below the top league. For example, with LeaguesCount 10,
		// league 8 shows league 9, while league 9 hides the next-league block.
		if(SingletonMonoBehaviour<StaticData>.Instance.LeaguesCount - 1 > userLeague)
		{
			LeagueStaticData nextLeague = SingletonMonoBehaviour<StaticData>.Instance.GetLeague(userLeague + 1);
			nextLeagueName.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString(nextLeague.name);
            nextLootGold.SetValueText(LanguageController.GetArabicIndicNumeralsIsRTL(nextLeague.goldBonus.ToString()));
            nextLootOil.SetValueText(LanguageController.GetArabicIndicNumeralsIsRTL(nextLeague.elixirBonus.ToString()));
			nextLeagueIcon.sprite = BaseWindow.Instance.GetLeagueIcon(nextLeague.id);
			nextLeagueInfo.SetActive(true);
		}
		else
		{
			nextLeagueInfo.SetActive(false);
		}
	}

	private void SetupPassedLeaguesItems()
	{

		// Numbering starts after the rows that already exist, and never below 1, and runs up to
		// and including the current league. For example, with 2 existing rows and league 4, rows
		// for leagues 3 and 4 are added.
		for(int passedLeagueId = SingletonMonoBehaviour<UserData>.Instance.league, elementId = Mathf.Max(1, passedItems.Count + 1); elementId <= passedLeagueId; elementId++)
		{
			GameObject passed = Instantiate(passedLeaguePrefab) as GameObject;
			passed.Parent(passedElementParent.gameObject);
			// Each new row goes to the top, so the highest league appears first.
			passed.transform.SetSiblingIndex(0);
			PassedLeagueElement element = passed.GetComponent<PassedLeagueElement>();
			LeagueStaticData league = SingletonMonoBehaviour<StaticData>.Instance.GetLeague(elementId);
			element.Setup(league.name, BaseWindow.Instance.GetLeagueIcon(league.id));
			passedItems.Add(element);
		}
		// The next-league block is then moved above every passed row.
		nextLeagueInfo.transform.SetSiblingIndex(0);
	}
}
