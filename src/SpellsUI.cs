/*
 * Popup window for a spell factory. It lists the spells the current faction can brew, the spells
 * waiting in the brewing queue and the finished spells, along with capacities and an
 * instant-finish price. UpdateInfo is the main refresh. It runs on Show, when SpellsManager
 * reports that a creation or cancellation has finished, and after a successful skip. It recomputes
 * queue space and the speed-up price, rebuilds the finished-spell items, derives the free space
 * and passes it to every spell button. Update separately recomputes the total time left, at most
 * about once per second of server time.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SpellsUI : Window
{
    [SerializeField]
    private GameObject _itemPrefab;
    [SerializeField]
    private Transform _spellButtonsParent;
    [SerializeField]
    private Transform _spellsInProgressParent;
    [SerializeField]
    private Transform _spellsReadyParent;
    [SerializeField]
    private Text _totalTime;
    [SerializeField]
    private Text _speedUpPrice;
    [SerializeField]
    private GameObject _infoPanel;
    [SerializeField]
    private Text _spellsCapacity;
    [SerializeField]
    private Text _creatingCapacity;
    [SerializeField]
    private Text _title;
    [SerializeField]
    private Button       _skipCreateButton;
    [SerializeField]
    private NetworkButton       _skipNetworkButton;
    [SerializeField]
    private Image        _skipButtonImage;
    [SerializeField]
    private Material     _grayscaleMaterial;

    /// <summary>
    /// Holds one in-progress item per spell type. Items are kept across refreshes and destroyed
    /// once their type leaves the queue.
    /// </summary>
    private Dictionary<SpellTypeID, SpellItem> _itemsInProgress;

    private List<SpellItem> _spellButtons;
    /// <summary>
    /// Destroyed and recreated on every RefreshUserSpells.
    /// </summary>
    private List<SpellItem> _userSpells;
    /// <summary>
    /// Ensures the faction's spell buttons are built only once per window instance.
    /// </summary>
    private bool _spellButtonsCreated;
    private int _currentSpellFactoryId;
    /// <summary>
    /// Computed in UpdateInfo and read by RefreshButtons.
    /// </summary>
    private int _spellFactoryFreeSpace;
    /// <summary>
    /// Starts at 0, so the first Update passes the throttle once the server timestamp is at least
    /// 1.
    /// </summary>
    private double _prevTime = 0;
	SpellTypeID lastSpellTypeId;
	int lastSpellId;

    /// <summary>
    /// Both hold the values from the last RefreshInProgress and are read when the skip button is
    /// clicked.
    /// </summary>
    protected double _speedTime;
    protected int _speedPrice;

    public override bool IsPopup()
    {
        return true;
    }

    protected void Show()
    {
        // Buttons are created first so that RefreshButtons, at the end of UpdateInfo, has buttons
        // to check.
        CreateSpellButtons();
        RefreshUserSpells();
        UpdateInfo();
    }

    protected void Awake()
    {
        // The dictionary is created before base.Awake, so it exists before any refresh can touch
        // it.
        _itemsInProgress = new Dictionary<SpellTypeID, SpellItem>();
        base.Awake();
    }

    private void OnEnable()
    {
        SingletonMonoBehaviour<SpellsManager>.Instance.onSpellCreateFinish += OnSpellCreateFinish;
        SingletonMonoBehaviour<SpellsManager>.Instance.onSpellCancelFinish += OnSpellCancelFinish;
    }

    private void OnDisable()
    {
        SingletonMonoBehaviour<SpellsManager>.Instance.onSpellCreateFinish -= OnSpellCreateFinish;
        SingletonMonoBehaviour<SpellsManager>.Instance.onSpellCancelFinish -= OnSpellCancelFinish;
    }

    void Update()
    {
        // Skips the work unless the server timestamp has moved by at least one second from the
        // last recorded value, in either direction.
        if (Math.Abs(SingletonMonoBehaviour<UserData>.Instance.serverTimestamp - _prevTime) < 1.0f) return;
        _prevTime = SingletonMonoBehaviour<UserData>.Instance.serverTimestamp;

        if (SingletonMonoBehaviour<SpellsManager>.Instance.GetSpellsQueue != null && 
            SingletonMonoBehaviour<SpellsManager>.Instance.GetSpellsQueue.Count > 0 &&
            SingletonMonoBehaviour<SpellsManager>.Instance.GetCurrentCreatingSpell != null)
        {
            Dictionary<SpellTypeID, List<SpellData>> queue = SingletonMonoBehaviour<SpellsManager>.Instance.GetSpellsQueue;
            // Starts with the current spell's ProductionTime minus now, then adds the full
            // condition_time of every other queued spell. With ProductionTime 1000, now 970 and
            // two other spells of 60 each, the label shows 30 + 120 = 150 seconds.
            double _totalTimeLeft = SingletonMonoBehaviour<SpellsManager>.Instance.GetCurrentCreatingSpell.ProductionTime - SingletonMonoBehaviour<UserData>.Instance.serverTimestamp;

            foreach (KeyValuePair<SpellTypeID, List<SpellData>> pair in queue)
            {
                for(int i = 0; i < pair.Value.Count; ++i) {
                    // The spell being brewed is matched by SpellId and skipped, since its time
                    // left is already counted.
                    if (pair.Value[i].SpellId == SingletonMonoBehaviour<SpellsManager>.Instance.GetCurrentCreatingSpell.SpellId)
                        continue;
                    _totalTimeLeft += pair.Value[i].Data.condition_time;
                }
            }

            Utility.SetValueText(_totalTime, Helper.CovertTimeFromSecond(_totalTimeLeft));
        }
    }

    private void CreateSpellButtons()
    {
        if (!_spellButtonsCreated)
        {
            _spellButtons = new List<SpellItem>();
            // Ninja faction maps to 2 and any other to 1. Only static spells of that faction get a
            // button.
            int currentFraction = UserData.isNinjaFaction ? 2 : 1;
            for (int i = 0; i < SingletonMonoBehaviour<StaticData>.Instance.spellsStaticData.Count; ++i)
            {
                if(SingletonMonoBehaviour<StaticData>.Instance.spellsStaticData[i].faction == currentFraction)
                {
                    SpellsStaticData curSpell = SingletonMonoBehaviour<StaticData>.Instance.spellsStaticData[i];
                    GameObject spellGO = GameObject.Instantiate(_itemPrefab);
                    SpellItem spellGO_Script = spellGO.GetComponent<SpellItem>();

                    // A prefab instance without SpellItem is logged and not added to the list or
                    // parented.
                    if(spellGO_Script != null)
                    {
                        spellGO_Script.InitData(curSpell);
                        spellGO.transform.SetParent(_spellButtonsParent);
                        spellGO.transform.localScale = Vector3.one;
                        _spellButtons.Add(spellGO_Script);
                    }
                    else
                    {
                        Debug.LogError("Spell Button object dosn`t have \"SpellItem\" component!");
                    }

                }
            }


            _spellButtonsCreated = true;

        }
    }

    private void RefreshUserSpells()
    {
        if(_userSpells != null)
        {
            for (int i = 0; i < _userSpells.Count; ++i)
            {
                // Items from the previous refresh are destroyed before rebuilding.
                GameObject.Destroy(_userSpells[i].gameObject);
            }
        }
        _userSpells = new List<SpellItem>();

        Dictionary<SpellTypeID, List<SpellData>> userSpellsGrouped = SingletonMonoBehaviour<SpellsManager>.Instance.GetUserSpellsByType();
        if (userSpellsGrouped != null)
        {
            foreach (KeyValuePair<SpellTypeID, List<SpellData>> pair in userSpellsGrouped)
            {
                GameObject spellGO = GameObject.Instantiate(_itemPrefab);
                SpellItem spellItem = spellGO.GetComponent<SpellItem>();
                if (spellItem != null)
                {
                    // One item per spell type, built from the first entry's data and the group's
                    // count, so each group is expected to be non-empty.
                    spellItem.InitData(pair.Value[0].Data, pair.Value.Count);
                    spellItem.transform.SetParent(_spellsReadyParent);
                    spellItem.transform.localScale = Vector3.one;
                    _userSpells.Add(spellItem);
                }
            }

        }
    }

    private void RefreshButtons()
    {
        if (_spellButtons == null)
        {
            return;
        }
        for (int i = 0; i < _spellButtons.Count; ++i)
        {
            // Each button checks its availability against the free space computed in UpdateInfo.
            _spellButtons[i].CheckAvailable(_spellFactoryFreeSpace);
        }
    }

    public void CloseWindow()
    {
        if (WindowsManager.findInstance != null)
        {
            WindowsManager.findInstance.CloseSpellWindow();
        }
    }

    public void OnSkipCreateSpellClick()
    {
        // Reports the speed-up seconds rounded by Convert.ToInt32, then finishes all spells for
        // the price computed at the last refresh. Only a successful result triggers UpdateInfo.
        TransactionDDNAEvent.RegisterProductRecieved("spped up", "spells", System.Convert.ToInt32(_speedTime));
        SingletonMonoBehaviour<SpellsManager>.Instance.InstantFinishCreateAllSpells(_speedPrice, _skipNetworkButton, (result) =>
        {
            if(result)
            {
                UpdateInfo();
            }
        });
    }

	void OnSpellCreateFinish (SpellTypeID typeID, int spellID)
	{
		lastSpellTypeId = typeID;
		lastSpellId = spellID;
        UpdateInfo();
	}
    
	void OnSpellCancelFinish(SpellTypeID typeID) {
        UpdateInfo();
        RefreshUserSpells();
    }

    void UpdateInfo()
    {
        // Does nothing unless the building currently selected in the cycle is a SpellFactory.
        if (!(SingletonMonoBehaviour<ElementRegistrator>.Instance.GetCurrentCycleBuilding() is SpellFactory))
        {
            return;
        }
        _currentSpellFactoryId = SingletonMonoBehaviour<ElementRegistrator>.Instance.GetCurrentCycleBuilding().id;

        int totalQueueSpellsSpace = 0;
        int totalQueueSpells = 0;
        // Fills both counters and the speed-up price, and removes in-progress items whose type has
        // left the queue.
        RefreshInProgress(ref totalQueueSpellsSpace, ref totalQueueSpells);
        RefreshUserSpells();
        // The info panel is shown only while at least one spell type is queued.
        _infoPanel.SetActive(_itemsInProgress.Count > 0);
        SpellFactory factory = SingletonMonoBehaviour<SpellsManager>.Instance.GetSpellFactory();
        if (factory != null)
        {
            int totalSpace = factory.totalCabacity;
            Utility.SetValueText(_creatingCapacity, SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat("SpellFactory.BrewingSpells", totalQueueSpellsSpace.ToString(), totalSpace.ToString()));
            int totalUserSpells = 0;
            Dictionary<int, SpellData> userSpells = SingletonMonoBehaviour<SpellsManager>.Instance.GetUserSpells;
            foreach(KeyValuePair<int, SpellData> pair in userSpells)
            {
                // Stored spells are summed by their capacity, not counted one by one.
                totalUserSpells += pair.Value.Data.capacity;
            }
            // Free space is capacity minus queued space minus stored space. With capacity 20,
            // queued 6 and stored 8, it is 6.
            _spellFactoryFreeSpace = factory.totalCabacity - totalQueueSpellsSpace - totalUserSpells;
            // The storage label and the window title both show stored plus queued space against
            // the total capacity.
            Utility.SetValueText(_spellsCapacity, SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat("SpellFactory.StorageCapacity", (totalUserSpells + totalQueueSpellsSpace).ToString(), totalSpace.ToString()));
            _title.text = SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat("CreateSpells.title", (totalUserSpells + totalQueueSpellsSpace).ToString(), totalSpace.ToString());
        }

        RefreshButtons();
    }

    void RefreshInProgress(ref int totalQueueSpellsSpace, ref int totalQueueSpells)
    {
        double speedUpSeconds = 0;
        Dictionary<SpellTypeID, List<SpellData>> queue = SingletonMonoBehaviour<SpellsManager>.Instance.GetSpellsQueue;

        if (_itemsInProgress != null && _itemsInProgress.Count > 0)
        {
            // Keys are collected first and removed afterwards, because a dictionary cannot be
            // changed while its Keys are being enumerated.
            List<SpellTypeID> forDestroy = new List<SpellTypeID>();
            foreach (SpellTypeID type in _itemsInProgress.Keys)
            {
                if (!queue.ContainsKey(type))
                {
                    GameObject.Destroy(_itemsInProgress[type].gameObject);
                    forDestroy.Add(type);
                }
            }

            foreach (SpellTypeID type in forDestroy)
            {
                _itemsInProgress.Remove(type);
            }
        }

        // Remembers the item of the type being brewed, so it can be moved after all others once
        // the loop ends.
        Transform _toLastPlace = null;
        foreach (KeyValuePair<SpellTypeID, List<SpellData>> pair in queue)
        {
            int totalSpells = pair.Value.Count;
            SpellsStaticData inProgressItemStaticData = SingletonMonoBehaviour<StaticData>.Instance.GetSpellDataForId((int)pair.Key);
            SpellItem inProgressItem = null;
            if (!_itemsInProgress.ContainsKey(pair.Key))
            {
                GameObject inProgresGO = GameObject.Instantiate(_itemPrefab);
                inProgresGO.transform.SetParent(_spellsInProgressParent);
                inProgresGO.transform.localScale = Vector3.one;
                inProgressItem = inProgresGO.GetComponent<SpellItem>();
                if (inProgressItem != null)
                {
                    _itemsInProgress.Add(pair.Key, inProgressItem);
                }
                else
                {
                    Debug.LogError("inProgressItem doesn't have \"SpellItem\" component!");
                }
            }
            else
            {
                _itemsInProgress.TryGetValue(pair.Key, out inProgressItem);
            }
            // The item shows the type's static data, its queued count and the SpellId of the first
            // queued spell.
            inProgressItem.InitData(inProgressItemStaticData, totalSpells, pair.Value[0].SpellId);
            if (SingletonMonoBehaviour<SpellsManager>.Instance.GetCurrentCreatingSpell != null && SingletonMonoBehaviour<SpellsManager>.Instance.GetCurrentCreatingSpell.SpellTypeId == pair.Key)
            {
                _toLastPlace = inProgressItem.GetTransform;
            }
            else
            {
                // Each non-brewing type moves to the front in turn, so the brewing type's item
                // ends up last.
                inProgressItem.GetTransform.SetAsFirstSibling();
            }
            // Queued space is count times capacity, so 3 spells of capacity 2 take 6.
            totalQueueSpellsSpace += totalSpells * inProgressItemStaticData.capacity;
            totalQueueSpells += totalSpells;
            // The speed-up cost uses the time left for the spell already brewing and the full
            // condition_time for every other queued spell, like the time left that Update shows.
            speedUpSeconds += totalSpells * inProgressItemStaticData.condition_time;
            var currentCreatingSpell = SingletonMonoBehaviour<SpellsManager>.Instance.GetCurrentCreatingSpell;
            if (currentCreatingSpell != null && currentCreatingSpell.SpellTypeId == pair.Key)
            {
                // For the brewing type, one full condition_time is swapped for the real time left.
                // With 2 spells of 60 and 25 seconds left, 120 + 25 − 60 = 85.
                speedUpSeconds += currentCreatingSpell.ProductionTime - SingletonMonoBehaviour<UserData>.Instance.serverTimestamp - inProgressItemStaticData.condition_time;
            }
        }

        if(_toLastPlace != null)
        {
            _toLastPlace.SetAsLastSibling();
        }

        _speedTime = speedUpSeconds;
        // The seconds are cast to float and turned into a gem price, which is shown on the label.
        _speedPrice = Helper.TimeIntoGems((float) speedUpSeconds);
        Utility.SetValueText(_speedUpPrice, _speedPrice.ToString());
    }

    public void OnLeftButtonClick()
    {
        // Moves the building cycle back one, then reopens the window for the newly selected
        // building.
        SingletonMonoBehaviour<ElementRegistrator>.Instance.CyclePrevBuilding();
        OpenNextBuildingWindow();
    }

    public void OnRightButtonClick()
    {
        SingletonMonoBehaviour<ElementRegistrator>.Instance.CycleNextBuilding();
        OpenNextBuildingWindow();
    }

    public void OpenNextBuildingWindow()
    {
        // With only one building in the cycle, there is nothing to switch to.
        if (SingletonMonoBehaviour<ElementRegistrator>.Instance.CycleBuildingsCount() == 1)
        {
            return;
        }

        // The animator is disabled while this window is hidden, and enabled again after the next
        // building's window has been opened.
        Animator anim = gameObject.GetComponent<Animator>();
        if (anim != null)
        {
            anim.enabled = false;
        }
        else
        {
            Debug.LogError("Can't find window animator component");
        }

        gameObject.SetActive(false);
        WindowIsClosed();
        WindowsManager.findInstance.OpenCurrentCycleBuildingWindow();
        if (anim != null)
        {
            anim.enabled = true;
        }

    }
}
