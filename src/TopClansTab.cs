/*
 * Drives the clan leaderboard tab of the league window: it fetches rankings for each scope filter
 * and faction, caches them, and shows them as reusable TopClanElement rows. Select, SetFilter and
 * SetFaction all end in GetData, which either shows cached data at once or starts one server
 * request per filter/faction pair. The response handlers sort by trophies, store the list and draw
 * it only if that pair is still selected. A tournament update clears the cache and reloads, a
 * once-a-second timer shows the time left, and clicking a row hands over to the clan window.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class TopClansTab : WindowTab
{
    [SerializeField]
    private LeagueWindow leagueWindow;

    public Transform content;
    public Transform topPart;
    public GameObject clanElementPrefab;
    public Text endsInText;
    public Text LabelTournamentDescription;
    public Text LabelTournamentTitle;
    public Text errorMessage;
    public Text quaravelRaitingText;
    public Text globalRaitingText;
    public Text localRaitingText;
    public Text comingSoonText;

    public Text tournamentText;

    public Image[] filters;
    public Image[] factions;

    public TopClansDetailWindow detailWindow;

    /// <summary>
    /// Filters and factions are both numbered 1 to 3, giving nine cache slots.
    /// </summary>
    private const int FACTIONS_NUMBER = 3;
    private const int FILTERS_NUMBER = 3;

    private List<TopClanElement> clanElements = new List<TopClanElement>();
    private Color filterEnabled = Color.white;
    private Color filterDisabled = Color.gray;
    private int filter = 1;
    private int faction = 1;

    /// <summary>
    /// One sorted list per filter/faction pair; null means not loaded yet.
    /// </summary>
    private List<ClanLeaderboardInfo>[] dataCache = new List<ClanLeaderboardInfo>[FACTIONS_NUMBER * FILTERS_NUMBER];
    /// <summary>
    /// Bit n is set while slot n has a request pending; the nine slots fit easily in an int.
    /// </summary>
    private int dataLoadingsMask = 0;

    private int CurrentCacheIndex
    {
        get { return CalculateCacheIndex(filter, faction); }
    }

    public Sprite[] WinRecources;
	public List<TopClanDetailedElement> RewardPosition;

    /// <summary>
    /// Maps the 1-based pair to a 0-based slot: filter 2 with faction 3 gives (2 - 1) * 3 + 3 - 1 =
    /// 5, filter 1 with faction 1 gives 0, and filter 3 with faction 3 gives 8.
    /// </summary>
    private int CalculateCacheIndex(int filter, int faction)
    {
        return (filter - 1) * FACTIONS_NUMBER + faction - 1;
    }


    private bool IsDataAlreadyLoading(int cacheIndex)
    {
        return (dataLoadingsMask & (1 << cacheIndex)) > 0;
    }

    private void SetDataIsLoading(int cacheIndex, bool isLoading = true)
    {
        if (isLoading)
        {
            // The & 31 keeps the shift count within the 0 to 31 bit range of an int.
            dataLoadingsMask |= (1 << (cacheIndex & 31));
        }
        else
        {
            dataLoadingsMask &= ~(1 << (cacheIndex & 31));
        }
    }

    private void Awake()
    {
        LabelTournamentTitle.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("League.TournamentTitile");
        tournamentText.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("League.TournamentTitile");
        comingSoonText.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("League.ComingSoon");
        LabelTournamentDescription.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("League.TournamentDescription");

        quaravelRaitingText.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("League.QuaravelRaiting");
        globalRaitingText.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("League.GlobalRaiting");
        localRaitingText.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("League.LocalRating");

        // The subscription is removed in OnDestroy, but only if the manager still exists.
        SingletonMonoBehaviour<ClanTournamentManager>.Instance.onUpdated += OnTournamentUpdated;
    }

    private void OnTournamentUpdated()
    {
        // Cached lists may belong to the previous tournament, so all slots and pending flags are
        // dropped before the current pair is fetched again.
        ClearCache();
        HideItems();
        GetData();
        TournamentRewardLoad();
    }

    private void OnDestroy()
    {
        if (SingletonMonoBehaviour<ClanTournamentManager>.Instance != null)
        { 
            SingletonMonoBehaviour<ClanTournamentManager>.Instance.onUpdated -= OnTournamentUpdated;
        }
    }

    public override void Select()
    {
        Sounds.UiOnClick();
        base.Select();
        UpdateFilterButtons();
        UpdateFactionButtons();
		GetData();
		TournamentRewardLoad();
    }

    public void SetFilter(int i)
    {
        Sounds.UiOnClick();
        filter = i;
        UpdateFilterButtons();

        GetData();
    }

    private void UpdateFilterButtons()
    {
        for (int i = 0; i < filters.Length; i++)
        {
            // filter is 1-based while the button array is 0-based, so button i matches filter i +
            // 1.
            if (filter -1 == i)
            {
                filters[i].color = filterEnabled;
            }
            else
            {
                filters[i].color = filterDisabled;
            }
        }
    }

    public void SetFaction(int i)
    {
        Sounds.UiOnClick();
        faction = i;
        UpdateFactionButtons();
        GetData();
    }

    private void UpdateFactionButtons()
    {
        for (int i = 0; i < factions.Length; i++)
        {
            if (faction -1 == i)
            {
                factions[i].gameObject.SetActive(true);
            }
            else
            {
                factions[i].gameObject.SetActive(false);
            }
        }
    }

    private void GetData()
    {
        // A filled slot is drawn at once; all rows are hidden first so leftovers beyond the new
        // list's length stay hidden.
        if (dataCache[CurrentCacheIndex] != null)
        {
            HideItems();
            ShowItems();
        }
        else
        {
            HideItems();
            errorMessage.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("loading");
            errorMessage.gameObject.SetActive(true);

            // While a request for this slot is pending, only the loading message is shown; its
            // response will draw the rows if the slot is still selected.
            if (IsDataAlreadyLoading(CurrentCacheIndex))
            {
                return;
            }

            SetDataIsLoading(CurrentCacheIndex);

            // Faction 1 uses the general clan leaderboard, 2 the pirate one and 3 the ninja one.
            if (faction == 1)
            {
                SingletonMonoBehaviour<ClientServerManager>.Instance.LeadersboardClanGet(filter, ProcessGetUsersResponse);
            }
            else if (faction == 2)
            {
                SingletonMonoBehaviour<ClientServerManager>.Instance.LeadersboardClanPirate(filter, ProcessGetPiratesResponse);
            }
            else if (faction == 3)
            {
                SingletonMonoBehaviour<ClientServerManager>.Instance.LeadersboardClanNinja(filter, ProcessGetNinjasResponse);
            }
        }
    }

    void ProcessGetUsersResponse(int errorId, int filter, List<ClanLeaderboardInfo> data)
    {
        if (errorId == 0)
        {
            // The slot comes from the filter passed back with the response, not from the current
            // field, so a late reply still lands in its own slot after the user has switched.
            int cacheIndex = CalculateCacheIndex(filter, 1);
            // Sorts by trophies, highest first.
            data.Sort((ClanLeaderboardInfo x, ClanLeaderboardInfo y) => {
                return y.trophies - x.trophies;
            });

            dataCache[cacheIndex] = data;

            if (cacheIndex == CurrentCacheIndex) {
                ShowItems();
            }
        }
        else
        {
            // On failure only the pending bit is cleared, so the next GetData for this pair
            // retries; on success the bit stays set, but GetData checks the filled slot first.
            SetDataIsLoading(CalculateCacheIndex(filter, 1), false);
        }
    }

    void ProcessGetPiratesResponse(int errorId, int filter, List<ClanLeaderboardInfo> data)
    {
        if (errorId == 0)
        {
            int cacheIndex = CalculateCacheIndex(filter, 2);
            data.Sort((ClanLeaderboardInfo x, ClanLeaderboardInfo y) => {
                return y.trophies - x.trophies;
            });

            dataCache[cacheIndex] = data;

            if (cacheIndex == CurrentCacheIndex) {
                ShowItems();
            }
        }
        else
        {
            SetDataIsLoading(CalculateCacheIndex(filter, 2), false);
        }
    }

    void ProcessGetNinjasResponse(int errorId, int filter, List<ClanLeaderboardInfo> data)
    {
        if (errorId == 0)
        {
            int cacheIndex = CalculateCacheIndex(filter, 3);
            data.Sort((ClanLeaderboardInfo x, ClanLeaderboardInfo y) => {
                return y.trophies - x.trophies;
            });

            dataCache[cacheIndex] = data;

            if (cacheIndex == CurrentCacheIndex) {
                ShowItems();
            }
        }
        else
        {
            SetDataIsLoading(CalculateCacheIndex(filter, 3), false);
        }
    }

    private void ShowItems()
    {
        List<ClanLeaderboardInfo> data = dataCache[CurrentCacheIndex];

        if (data.Count == 0)
        {
            errorMessage.text = string.Empty;
        }
        else
        {
            errorMessage.gameObject.SetActive(false);
        }

        for (int i = 0; i < data.Count; i++)
        {
            // Existing rows are reused by index, and new ones are created only when the list is
            // longer than any shown before; each new row subscribes to onClick once, when it is
            // created.
            if (i < clanElements.Count)
            {
                clanElements[i].Setup(data[i], i);
                clanElements[i].gameObject.SetActive(true);
            }
            else
            {
                GameObject clan = Instantiate(clanElementPrefab);
                clan.transform.SetParent(content);
                clan.transform.localScale = new Vector3(1, 1, 1);

                TopClanElement script = clan.GetComponent<TopClanElement>();
                script.Setup(data[i], i);
                clanElements.Add(script);

                script.onClick += OnItemClicked;
            }
        }

        // Moves topPart to the first position among its siblings after rows have been added.
        topPart.SetSiblingIndex(0);
    }

    private void HideItems()
    {
        for (int i = 0; i < clanElements.Count; i ++)
        {
            clanElements[i].gameObject.SetActive(false);
        }
    }

    public override void Reset()
    {
        // Drops all cached lists and pending flags, so the next GetData fetches again.
        ClearCache();
    }

    private void ClearCache()
    {
        dataCache = new List<ClanLeaderboardInfo>[FACTIONS_NUMBER * FILTERS_NUMBER];
        dataLoadingsMask = 0;
    }

	private void TournamentRewardLoad(){
		// Each static reward entry fills the reward slot with the same Position, if there is one;
		// RewardType indexes WinRecources, so it must lie within that array.
		foreach (var i in  SingletonMonoBehaviour<StaticData>.Instance.tournamentsRewardStaticData) {
			TournamentsRewardStaticData temp = i;
			TopClanDetailedElement tempShard = RewardPosition.Find(e => e.Position == temp.Position);
			if (tempShard != null) {
				tempShard.SetCount (temp.CountOfReward);
				tempShard.SetIcon (WinRecources [temp.RewardType]);
			}
		}
	}

    private void TournamentTimer()
    {
        if (SingletonMonoBehaviour<UserData>.Instance != null)        
        {
            // The value is cast to uint for StringHelper.GetTimeString; at zero or below, the
            // ended text is shown instead.
            float remainingTime = (float)SingletonMonoBehaviour<ClanTournamentManager>.Instance.TimeLeft;
            if (remainingTime > 0f)
            {
                endsInText.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("League.TimeLeft") + " " + (StringHelper.GetTimeString((uint)remainingTime, 3)); 
            }
            else
            {
                endsInText.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("league.clantournament.ended");
            }
        }
    }

    void OnEnable()
    {
        if (SingletonMonoBehaviour<GameManagers>.Instance.isBattle == false)
        { 
            // The timer runs once a second from the moment the tab is enabled, and does not run if
            // the tab is enabled during a battle; the string must match the method name
            // TournamentTimer.
            InvokeRepeating("TournamentTimer", 0f, 1f);
        }  
    }

    void OnDisable()
    {
        CancelInvoke("TournamentTimer");
    }

    /// <summary>
    /// Hides this tab and opens the detail window, whose Init loads the clan asynchronously.
    /// </summary>
    public void ShowDetails(ClanInfo info)
    {
        gameObject.SetActive(false);
        detailWindow.gameObject.SetActive(true);
        detailWindow.Init(info);
    }

    private void OnItemClicked(TopListItem item)
    {
        TopClanElement clanElement = item as TopClanElement;
        if (clanElement != null)
        {
            // Opens the clan panel in preview mode for the clicked clan's id, hooks its close
            // event and the back button so the league window can be restored, and then hides the
            // league window.
            WindowsManager.findInstance.ShowCreateClanPanel(clanElement.ClanId, true); // Tell that we are preview clan
            ClanWindow.Instance.onClose += OnClanDetailsWindowClosed;

            TabPanel.Instance.onBack += OnClanDetailsBackButton;
            TabPanel.Instance.backButton.interactable = true;
            TabPanel.Instance.UpdateTabsAfterJoiningClan();

            leagueWindow.gameObject.SetActive(false);
        }
    }

    private void OnClanDetailsWindowClosed(Window window)
    {
        // Both handlers are unhooked so repeated previews do not stack subscriptions; closing the
        // clan window also closes the league window.
        window.onClose -= OnClanDetailsWindowClosed;
        TabPanel.Instance.onBack -= OnClanDetailsBackButton;
        WindowsManager.findInstance.CloseLeagueWindow();
    }

    private void OnClanDetailsBackButton()
    {
        // Back closes the clan window and reopens the league window at once.
        TabPanel.Instance.onBack -= OnClanDetailsBackButton;
        WindowsManager.findInstance.CloseCreateClanWindow();
        leagueWindow.OpenInstant();
    }
}
