/*
 * Drives one spell entry in the spell-creation list, shown in one of three modes: a buy button, a
 * queued spell in production, or a finished spell with a count. Each InitData overload records the
 * mode and fills its own texts, then SetCommonInfo shows the element group for that mode and loads
 * the icon. While in the in-progress mode, Update tracks SpellsManager's current production to
 * move the slider and timer. CheckAvailable greys the entry or restores it, and both paths re-run
 * the button-mode InitData, so the item always ends in Button mode after it.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpellItem : MonoBehaviour
{
    /// <summary>
    /// Each value matches one of the three element arrays; SetCommonInfo activates only the array
    /// for the current value.
    /// </summary>
    public enum SpellItemType
    {
        Button,
        InProgress,
        Ready
    }

    [SerializeField]
    private Transform _selfTransform;
    [SerializeField]
    private Image _bgImage;
    [SerializeField]
    private Image _spellImage;
    [SerializeField]
    private Text _levelText;
    [SerializeField]
    private Text _priceText;
    [SerializeField]
    private Text _countText;
    [SerializeField]
    private GameObject _infoButton;
    
    [SerializeField]
    private Slider _progressSlider;
    [SerializeField]
    private Text _timeText;

    [SerializeField]
    private GameObject _messageGO;
    [SerializeField]
    private Text _messageText;
    
    [SerializeField]
    private GameObject[] _buttonElements;
    [SerializeField]
    private GameObject[] _inProgressElements;
    [SerializeField]
    private GameObject[] _readyElements;

    [SerializeField]
    private Material _grayscaleMaterial;

    [SerializeField]
    private NetworkButton _spellNetworkButton;

    private SpellItemType _itemType;

    public SpellsStaticData _data;

    private SpellTypeID _spellTypeId;
    private SpellFactory _factory;
    private int _count;
    private int _spellId;
    private bool _isEnabled = false;

    public Transform GetTransform { get { return _selfTransform; } }

    private void OnEnable()
    {
        // Cached when the object is enabled; CheckAvailable fetches it again if this cast gave
        // null.
        _factory = SingletonMonoBehaviour<ElementRegistrator>.Instance.GetCurrentCycleBuilding() as SpellFactory;
    }

    public void InitData(SpellsStaticData data)
    {
        _itemType = SpellItemType.Button;
        _data = data;
        _spellTypeId = (SpellTypeID)_data.id;

        int currentLevel = SingletonMonoBehaviour<ResearcesManager>.Instance.GetCurrentSpellLevel(_spellTypeId);

        // When the running spell research targets this spell, the shown level is one below the
        // returned level, e.g. 3 becomes 2, and the price then comes from upgrades[1].
        if (SingletonMonoBehaviour<ResearcesManager>.Instance.currentSpellResearch != null)
        {
            if ((int)SingletonMonoBehaviour<ResearcesManager>.Instance.currentSpellResearch.type == _data.id)
            {
                currentLevel--;
            }
        }

        Utility.SetValueText(_levelText, currentLevel.ToString());

        Debug.Log("_spellTypeId = " + _spellTypeId + " currentLevel = " + currentLevel);

        // Upgrades are indexed by level minus one, so the level here must be at least 1 or the
        // index falls below zero.
        Utility.SetValueText(_priceText, _data.upgrades[currentLevel - 1].condition_elixir.ToString());

        SetCommonInfo();
    }

    public void InitData(SpellsStaticData data, int count)
    {
        _itemType = SpellItemType.Ready;
        _data = data;
        _spellTypeId = (SpellTypeID)_data.id;

        int currentLevel = SingletonMonoBehaviour<ResearcesManager>.Instance.GetCurrentSpellLevel(_spellTypeId);
        Utility.SetValueText(_levelText, currentLevel.ToString());
        Utility.SetValueText(_countText, count.ToString());

        SetCommonInfo();
    }

    public void InitData(SpellsStaticData data, int count, int spellId)
    {
        _itemType = SpellItemType.InProgress;
        _data = data;
        _spellTypeId = (SpellTypeID)_data.id;
        _spellId = spellId;

        Utility.SetValueText(_countText, count.ToString());

        SetCommonInfo();
    }

    private void SetCommonInfo()
    {
        for (int i = 0; i < _buttonElements.Length; i++)
        {
            _buttonElements[i].gameObject.SetActive(_itemType == SpellItemType.Button);
        }

        for (int i = 0; i < _inProgressElements.Length; i++)
        {
            _inProgressElements[i].gameObject.SetActive(_itemType == SpellItemType.InProgress);
        }

        for (int i = 0; i < _readyElements.Length; i++)
        {
            _readyElements[i].gameObject.SetActive(_itemType == SpellItemType.Ready);
        }

        // The count text is switched on separately in this mode, whatever the group arrays
        // contain.
        if (_itemType == SpellItemType.InProgress)
        {
            _countText.gameObject.SetActive(true);
        }

        // The icon is loaded from Resources by the enum's name, so a sprite must exist under that
        // exact name.
        _spellImage.sprite = (Sprite)Resources.Load("Spells/SmallIcons/" + _spellTypeId.ToString(), typeof(Sprite));
    }

    private void Update()
    {
        // in progress item
        if (_itemType == SpellItemType.InProgress)
        {
            // Only the entry whose spell type matches the spell now being produced shows progress;
            // the other queued entries hide their slider and timer.
            if (SingletonMonoBehaviour<SpellsManager>.Instance.GetCurrentCreatingSpell != null && SingletonMonoBehaviour<SpellsManager>.Instance.GetCurrentCreatingSpell.SpellTypeId == _spellTypeId)
            {
                // Visibility is changed only when it differs from the wanted state, not every
                // frame.
                if (!_progressSlider.gameObject.activeSelf)
                {
                    _progressSlider.gameObject.SetActive(true);
                    _timeText.gameObject.SetActive(true);
                }

                // Example: ProductionTime 1000 and server time 990 give 10 seconds left; the timer
                // shows 11 seconds, and with condition_time 60 the slider is 1 - 11/60, about
                // 0.82.
                double timeLeft = SingletonMonoBehaviour<SpellsManager>.Instance.GetCurrentCreatingSpell.ProductionTime - SingletonMonoBehaviour<UserData>.Instance.serverTimestamp;
                _timeText.text = Helper.CovertTimeFromSecond(timeLeft + 1);
                _progressSlider.value = (float)(1 - (timeLeft + 1) / SingletonMonoBehaviour<SpellsManager>.Instance.GetCurrentCreatingSpell.Data.condition_time);
            }
            else
            {
                if (_progressSlider.gameObject.activeSelf)
                {
                    _progressSlider.gameObject.SetActive(false);
                    _timeText.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// An entry is enabled only if the factory level meets the spell's requirement and the free
    /// space is at least the spell's capacity, e.g. free space 4 against capacity 5 disables it.
    /// </summary>
    public void CheckAvailable(int spellFactoryFreeSpace)
    {
        if (_factory == null)
        {
            _factory = SingletonMonoBehaviour<ElementRegistrator>.Instance.GetCurrentCycleBuilding() as SpellFactory;
        }

        // check level
        if (_factory.level >= _data.condition_spell_factory_level)
        {
            if (spellFactoryFreeSpace < _data.capacity)
            {
                Disable();
            }
            else
            {
                Enable();
            }
        }
        else
        {
            Disable();
        }
    }

    private void Enable()
    {
        _isEnabled = true;

        // These groups are set again by SetCommonInfo through InitData, which also activates them
        // in Button mode.
        for (int i = 0; i < _buttonElements.Length; i++)
        {
            _buttonElements[i].gameObject.SetActive(true);
        }

        _spellImage.material = null;
        _bgImage.material = null;

        InitData(_data);
    }

    private void Disable()
    {
        _isEnabled = false;

        // Greying is done only by swapping materials; OnClick checks _isEnabled to block creation.
        _spellImage.material = _grayscaleMaterial;
        _bgImage.material = _grayscaleMaterial;

        InitData(_data);
    }

    public void OnClick()
    {
        // Creation starts only for an enabled item in Button mode; clicks in the other modes do
        // nothing.
        if (_isEnabled && _itemType == SpellItemType.Button)
        {
            SingletonMonoBehaviour<SpellsManager>.Instance.StartCreateSpell(_spellTypeId);
        }
    }

    public void OnRemoveClick()
    {
        // _spellId is set only by the three-argument InitData and keeps its default of 0
        // otherwise.
        SingletonMonoBehaviour<SpellsManager>.Instance.CancelCreateSpell(_spellId, _spellTypeId);
    }

    public void OnInfoClick()
    {
        (WindowsManager.findInstance.createSpellWindow as SpellsWindow).CloseWindow();

        // The same research adjustment as in InitData applies here, and the info window is opened
        // for the level after the adjusted one.
        int currentLevel = SingletonMonoBehaviour<ResearcesManager>.Instance.GetCurrentSpellLevel(_spellTypeId);

        if (SingletonMonoBehaviour<ResearcesManager>.Instance.currentSpellResearch != null)
        {
            if ((int)SingletonMonoBehaviour<ResearcesManager>.Instance.currentSpellResearch.type == _data.id)
            {
                currentLevel--;
            }
        }

        WindowsManager.findInstance.ShowUnitInfoWindow(_spellTypeId, currentLevel + 1, UnitInfoUI.InfoWindowType.SpellInfo);
    }
}
