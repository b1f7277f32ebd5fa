/*
 * Clan search tab that shows clans as reusable rows. On start it fetches the top clans, caches
 * them and lists them. A search either restores that cache for empty input or lists the server's
 * matches. Rows are made from the prefab only when a list needs more rows than exist.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class SeachClanTab : WindowTab
{
    public Transform contentParent;
    public GameObject clanElement;
    public Text errorText;
    public Text searchClanLabel;
    public Text searchButtonText;
    public Text inputPlaceholder;
    public InputField inputField;
    public Button searchButton;
    public NetworkButton searchNetworkButton;
    /// <summary>
    /// Set in Awake; the tab that awoke most recently replaces any earlier one.
    /// </summary>
    public static SeachClanTab Instance;
    private List<ClanElement> elements;
    private List<ClanInfo> cachedClans = new List<ClanInfo>();
    void Awake()
    {
        Instance = this;
        searchClanLabel.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("clandialog.search.searchclans");
        searchButtonText.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("clandialog.search.search");
        inputPlaceholder.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("clandialog.search.entertext");
    }

	void Start ()
	{
        elements = new List<ClanElement>();
        // Only a result id of 0 fills the cache and the list.
        SingletonMonoBehaviour<ClientServerManager>.Instance.SearchTopClans((id,data)=> {
            if (id == 0)
            {
                cachedClans = data;
                CreateItems(data);
            }
        });
	}

    void OnEnable()
    {
        // On the first enable this runs before Start creates elements, but the cache is still
        // empty then, so CreateItems is not reached.
        if (cachedClans != null && cachedClans.Count>0)
        {
            CreateItems(cachedClans);
        }
    }

    public void SearchButtonClick()
    {
        // Every row is hidden first, so afterwards only rows that the next list fills are visible.
        for (int j = 0; j < elements.Count; j++)
        {
            elements[j].gameObject.SetActive(false);
        }
        errorText.gameObject.SetActive(true);
        errorText.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("clandialog.search.searching");

        if (string.IsNullOrEmpty(inputField.text))
        {
            CreateItems(cachedClans);
            return;
        }
        SingletonMonoBehaviour<ClientServerManager>.Instance.SearchClansForString(inputField.text, searchNetworkButton, (k, data) =>
        {
            // An empty result keeps the rows hidden and swaps the searching text for the not-found
            // message.
            if(data.Count >0 )
            {
                CreateItems(data);
            }
            else
            {
                errorText.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("clandialog.search.notfound");
            }
        });
    }

    /// <summary>
    /// Row i shows data[i], and rows past data.Count are left as they were. The status text is
    /// hidden at the end, even for an empty list.
    /// </summary>
    private void CreateItems(List<ClanInfo> data  )
    {
        
        for (int i = 0; i < data.Count; i++)
        {
            if (i < elements.Count)
            {
                elements[i].Setup(data[i]);
                elements[i].gameObject.SetActive(true);
            }
            else
            {
                GameObject go = Instantiate(clanElement) as GameObject;
                go.transform.SetParent(contentParent);
                // SetParent keeps the world transform here, so local scale is reset to 1 after
                // reparenting.
                go.transform.localScale = new Vector3(1, 1, 1);
                ClanElement element = go.GetComponent<ClanElement>();
                element.Setup(data[i]);
                elements.Add(element);

            }
        }

        errorText.gameObject.SetActive(false);
    }



    public override void Show()
    {
        base.Show();
        SetSearchHeadder();
    }

    public override void Unselect()
    {
        base.Unselect();
        SetSearchHeadder();
    }

    public void SetSearchHeadder()
    {
        tabHeaderUnSelectedLabel.text = tabHeaderSelectedLabel.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("Clan.Search");
    }
}
