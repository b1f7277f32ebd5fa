/*
 * Shows a popup with the stats of one unit or spell, either at its current level or as a preview
 * of its next research upgrade. A caller first sets `_windowType` and then calls one of the two
 * `InitData` overloads. That overload stores the unit or spell state, resets which elements are
 * visible, and fills the title, the three stat bars and the detail rows through the unit, upgrade
 * or spell init path. The upgrade paths also decide whether `OnUpgradeClick` may start research.
 * Unit portraits load asynchronously, and a request id makes sure only the newest load is applied.
 */
using System;
using UnityEngine.UI;
using UnityEngine;
using Bundles;
using System.Linq;

public class UnitInfoUI : Window
{
		 /// <summary>
		 /// Selects which init path `InitData` runs and which panel `OnBackButtonClick` reopens.
		 /// Nothing shown assigns `_windowType`, so an unset window takes the enum default,
		 /// `UnitInfo`.
		 /// </summary>
		 public enum InfoWindowType
    {
        UnitInfo,
        UnitUpgrade,
        SpellInfo,
        SpellUpgrade
    }

    private const float MAX_DPS = 380f;
    private const float MAX_HP = 4500f;
    private const float MAX_COST = 50000f;

    /// <summary>
    /// The six label/text pairs starting here are shared between units and spells. Units show
    /// favourite target, damage type, targets, housing space, training time and speed.
    /// `InitSpellInfo` relabels the first four pairs and `ActivateElements` hides the last two for
    /// spells.
    /// </summary>
    [SerializeField]
    protected Text _targetLabel;
    [SerializeField]
    protected Text _damageLabel;
    [SerializeField]
    protected Text _targetsLabel;
    [SerializeField]
    protected Text _spaceLabel;
    [SerializeField]
    protected Text _timeLabel;
    [SerializeField]
    protected Text _speedLabel;
    [SerializeField]
    private Text _titleText;
    [SerializeField]
    private Slider _dpsSlider;
    [SerializeField]
    private Slider _hpSlider;
    [SerializeField]
    private Slider _costsSlider;
    [SerializeField]
    private Text _dpsSliderText;
    [SerializeField]
    private Text _hpSliderText;
    [SerializeField]
    private Text _costsSliderText;
    [SerializeField]
    private Text _descriptionText;
    /// <summary>
    /// Each faction has one portrait per unit type, indexed by the numeric unit type minus one. An
    /// enum value of 3 therefore uses element 2.
    /// </summary>
    [SerializeField]
    private Image[] _unitImagesNinja;
    [SerializeField]
    private Image[] _unitImagesPirates;
    [SerializeField]
    private NetworkButton networkButton;
    /// <summary>
    /// Every bar has a base fill rect and an Extra fill rect. The upgrade views draw the current
    /// value with the base rect and the next-level value with the Extra rect, so the gain shows as
    /// a second segment.
    /// </summary>
    [SerializeField]
    private RectTransform _dpsSliderImage;
    [SerializeField]
    private RectTransform _dpsSliderImageExtra;
    [SerializeField]
    private RectTransform _hpSliderImage;
    [SerializeField]
    private RectTransform _hpSliderImageExtra;
    [SerializeField]
    private RectTransform _costSliderImage;
    [SerializeField]
    private RectTransform _costSliderImageExtra;
    [SerializeField]
    private Text _upgradeTimeLabel;
    [SerializeField]
    private Text _upgradeTimeText;
    [SerializeField]
    private Text _upgradeCostText;
    [SerializeField]
    private Text _targetText;
    [SerializeField]
    private Text _damageText;
    [SerializeField]
    private Text _targetsText;
    [SerializeField]
    private Text _spaceText;
    [SerializeField]
    private Text _timeText;
    [SerializeField]
    private Text _speedText;
    [SerializeField]
    private Material _grayscaleMaterial;
    [SerializeField]
    private Image _speedUpImage;
    [SerializeField]
    private Image _spellImage;
    [SerializeField]
    private Text _spellDescriptionText;
    [SerializeField]
    private Sprite _damageIcon;
    [SerializeField]
    private Sprite _hpIcon;
    [SerializeField]
    private Sprite _costIcon;
    [SerializeField]
    private Image _damageIconImage;
    [SerializeField]
    private Image _hpIconImage;
    [SerializeField]
    private Image _costIconImage;
    [SerializeField]
    private GameObject _infoTexts;

    /// <summary>
    /// Level number printed in upgrade titles. This class only reads it, so it has to be assigned
    /// before `InitData` for the two upgrade types.
    /// </summary>
    public int _nextLevel;

    protected InfoWindowType _windowType;
    /// <summary>
    /// For units this holds the level passed in. For spells it holds that level minus one, which
    /// `InitSpellInfo` then uses to index the upgrades list.
    /// </summary>
    private int _currentLevel;
    private EUnitTypeID _unitType;
    private UnitsStaticData _unitData;
    /// <summary>
    /// Stays false except when an upgrade init finds no blocking requirement. Info windows and
    /// blocked upgrades therefore ignore `OnUpgradeClick`.
    /// </summary>
    private bool _upgradeButtonActive;
    /// <summary>
    /// Portrait recorded by the last unit init. `ActivateElements` hides it on the next init, so a
    /// reused window never shows two portraits.
    /// </summary>
    private Image _prevShownImage;
    /// <summary>
    /// Re-reads the faction on every access, so the array always matches `UserData.isNinjaFaction`
    /// at the moment of use.
    /// </summary>
    private Image[] getUnitImages { get { return UserData.isNinjaFaction ? _unitImagesNinja : _unitImagesPirates; } }
    private SpellTypeID _spellType;
    private SpellsStaticData _spellData;
    private bool _isSpell;

    public override bool IsPopup()
    {
        return true;
    }

    /// <summary>
    /// Subscribes to the back key only while the window is enabled. The matching removal in
    /// `OnDisable` keeps a hidden window from reacting to it, and keeps repeated enables from
    /// stacking handlers.
    /// </summary>
    private void OnEnable()
    {
        if (KeyManager.Instance != null)
        {
            KeyManager.Instance.OnBackPressed += OnBackButtonClick;
        }
    }

    private void OnDisable()
    {
        if (KeyManager.Instance != null)
        {
            KeyManager.Instance.OnBackPressed -= OnBackButtonClick;
        }
    }

    /// <summary>
    /// Order matters here. The icons and visibility are reset first, then the panel for
    /// `_windowType` fills the texts, and only then does the portrait load start. If `_windowType`
    /// is a spell type, neither unit branch runs, but the portrait still loads.
    /// </summary>
    protected void InitData(EUnitTypeID unitType, int unitLevel)
    {
        _isSpell = false;
        _unitType = unitType;
        _currentLevel = unitLevel;
        _unitData = StaticData.Instance.GetUnitStaticData(unitType);
        // `InitSpellInfo` swaps the second bar's icon. This restores all three default icons
        // before any unit is shown again.
        InitSlidersIcons();
        ActivateElements();

        if (_windowType == InfoWindowType.UnitInfo)
        {
            InitUnitInfo();
        }
        else if (_windowType == InfoWindowType.UnitUpgrade)
        {
            InitUpgrade();
        }

        // The portrait is only switched on later, in `ResourceLoaded`, once the texture arrives.
        LoadIcon(UserData.isNinjaFaction);
        // Stored after `ActivateElements` has run, so that the next init hides this unit's
        // portrait and not the current one.
        _prevShownImage = getUnitImages[(int)_unitType - 1];
    }

    /// <summary>
    /// Works like the unit overload but skips `InitSlidersIcons`, because `InitSpellInfo` sets the
    /// second bar's icon itself.
    /// </summary>
    protected void InitData(SpellTypeID spellTypeId, int spellLevel)
    {
        _isSpell = true;
        _spellType = spellTypeId;
        // Converts the level to the value `InitSpellInfo` expects. A spell at level 3 stores 2,
        // which reads `upgrades[1]` as the current level and `upgrades[2]` as the next one.
        _currentLevel = spellLevel - 1;
        _spellData = StaticData.Instance.GetSpellDataForId((int)_spellType);
        ActivateElements();

        if (_windowType == InfoWindowType.SpellInfo)
        {
            _titleText.SetValueText(_spellData.name);
            InitSpellInfo();
        }
        else if (_windowType == InfoWindowType.SpellUpgrade)
        {
            _titleText.SetValueText(LanguageController.Instance.GetStringFormat("buildingupgrade.tolevel", _nextLevel));
            InitSpellInfo();
        }
    }

    /// <summary>
    /// Resets visibility for a reused window. The cost bar and info texts are forced back on
    /// because the spell path can hide them. Time and speed rows show only for units, and the spell
    /// icon and spell description show only for spells.
    /// </summary>
    private void ActivateElements()
    {
        if (_prevShownImage != null)
        {
            _prevShownImage.gameObject.SetActive(false);
        }

        _spellImage.gameObject.SetActive(_isSpell);
        _spellDescriptionText.gameObject.SetActive(_isSpell);
        _timeLabel.gameObject.SetActive(!_isSpell);
        _timeText.gameObject.SetActive(!_isSpell);
        _speedLabel.gameObject.SetActive(!_isSpell);
        _speedText.gameObject.SetActive(!_isSpell);
        _costsSliderText.gameObject.SetActive(true);
        _costsSlider.gameObject.SetActive(true);
        _infoTexts.SetActive(true);
        _descriptionText.gameObject.SetActive(false);
    }

    private void InitSlidersIcons()
    {
        _damageIconImage.sprite = _damageIcon;
        _hpIconImage.sprite = _hpIcon;
        _costIconImage.sprite = _costIcon;
    }

    /// <summary>
    /// Each bar's maximum is the max-level value, so the bar length is the current level's share of
    /// it. For example, damage 40 against a max of 80 fills half the bar. The title key is
    /// "units.name." plus the unit id, with ".pirate" appended for the pirate faction, followed by
    /// the localized level word and the level.
    /// </summary>
    private void InitUnitInfo()
    {
        UnitLevelStaticData curLevelData = _unitData.GetLevelsData(_currentLevel);
        UnitLevelStaticData maxLevelData = _unitData.GetMaxLevelData();

        _titleText.SetValueText(LanguageController.Instance.GetString("units.name." + _unitData.id.ToString() + (UserData.isNinjaFaction ? string.Empty : ".pirate")) + " (" + LanguageController.Instance.GetString("Building.Level") + " " + _currentLevel + ")");

        // Points the bars back at their base fill rects, since an earlier upgrade view may have
        // left the Extra rects assigned.
        _dpsSlider.fillRect = _dpsSliderImage;
        _hpSlider.fillRect = _hpSliderImage;
        _costsSlider.fillRect = _costSliderImage;

        _dpsSliderText.SetValueText(LanguageController.Instance.GetString("TroopsInfo.Damage") + " " + curLevelData.damage);
        _dpsSlider.maxValue = maxLevelData.damage;
        _dpsSlider.value = curLevelData.damage;

        _hpSliderText.SetValueText(LanguageController.Instance.GetString("TroopsInfo.Health") + " " + curLevelData.hitpoints);
        _hpSlider.maxValue = maxLevelData.hitpoints;
        _hpSlider.value = curLevelData.hitpoints;

        _costsSliderText.SetValueText(LanguageController.Instance.GetString("TroopsInfo.Cost") + " " + curLevelData.trainingElixirCost);
        _costsSlider.maxValue = maxLevelData.trainingElixirCost;
        _costsSlider.value = curLevelData.trainingElixirCost;

        SetDetailsInfo();
        _descriptionText.SetValueText(LanguageController.Instance.GetString("units.info." + _unitData.id.ToString() + (UserData.isNinjaFaction ? string.Empty : ".pirate")));
    }

    /// <summary>
    /// Reads the level from `ResearcesManager` instead of `_currentLevel`. The next level is
    /// clamped to the level count. With 5 levels and level 5 reached, next stays 5, so every delta
    /// reads "+ 0" and both segments end at the same point.
    /// </summary>
    private void InitUpgrade()
    {
        int currentLevel = ResearcesManager.Instance.GetCurrentUnitLevel(_unitType);
        int nextLevel = currentLevel + 1;

        if (_unitData.GetLevelsCount() < nextLevel)
            nextLevel = _unitData.GetLevelsCount();

        UnitLevelStaticData curLevelData = _unitData.GetLevelsData(currentLevel);
        UnitLevelStaticData nextLevelData = _unitData.GetLevelsData(nextLevel);
        UnitLevelStaticData maxLevelData = _unitData.GetMaxLevelData();

        _dpsSlider.fillRect = _dpsSliderImage;
        _hpSlider.fillRect = _hpSliderImage;
        _costsSlider.fillRect = _costSliderImage;

        _titleText.SetValueText(LanguageController.Instance.GetStringFormat("buildingupgrade.tolevel", _nextLevel));

        _upgradeTimeText.SetValueText(Helper.CovertTimeFromSecond(nextLevelData.researchTime).ToString());
        _upgradeCostText.SetValueText(nextLevelData.researchElixirCost.ToString());

        // Two-stage bar update. The current value is set with the base rect, then the bar switches
        // to the Extra rect and sets the next value. The base rect keeps the anchors it was last
        // given, so the Extra segment shows the gain. The text reads current plus delta: damage 20
        // rising to 26 shows "20 + 6".
        _dpsSliderText.SetValueText(LanguageController.Instance.GetString("TroopsInfo.Damage") + " " + curLevelData.damage + " + " + (nextLevelData.damage - curLevelData.damage));
        _dpsSlider.maxValue = maxLevelData.damage;
        _dpsSlider.value = curLevelData.damage;
        _dpsSlider.fillRect = _dpsSliderImageExtra;
        _dpsSlider.maxValue = maxLevelData.damage;
        _dpsSlider.value = nextLevelData.damage;

        _hpSliderText.SetValueText(LanguageController.Instance.GetString("TroopsInfo.Health") + " " + curLevelData.hitpoints + " + " + (nextLevelData.hitpoints - curLevelData.hitpoints));
        _hpSlider.maxValue = maxLevelData.hitpoints;
        _hpSlider.value = curLevelData.hitpoints;
        _hpSlider.fillRect = _hpSliderImageExtra;
        _hpSlider.maxValue = maxLevelData.hitpoints;
        _hpSlider.value = nextLevelData.hitpoints;

        _costsSliderText.SetValueText(LanguageController.Instance.GetString("TroopsInfo.Cost") + " " + curLevelData.trainingElixirCost + " + " + (nextLevelData.trainingElixirCost - curLevelData.trainingElixirCost));
        _costsSlider.maxValue = maxLevelData.trainingElixirCost;
        _costsSlider.value = curLevelData.trainingElixirCost;
        _costsSlider.fillRect = _costSliderImageExtra;
        _costsSlider.maxValue = maxLevelData.trainingElixirCost;
        _costsSlider.value = nextLevelData.trainingElixirCost;

        // The upgrade time and cost texts come from the next level's research data, not the
        // current level's.
        _upgradeTimeLabel.SetValueText(LanguageController.Instance.GetString("TroopsInfo.UpgradeTime") + ":");

        SetDetailsInfo();
        int barrackMaxLevel = ElementRegistrator.Instance.GetBarracksMaxLevel();
        int laboratoryMaxLevel = ElementRegistrator.Instance.GetLaboratoryMaxLevel();

        // Upgrading is blocked when the unit needs a barracks level above the highest barracks, or
        // its next level needs a lab level above the highest lab, or any unit or spell research is
        // already running. In that case the speed-up image turns grey and the flag stops
        // `OnUpgradeClick`.
        if (_unitData.neededBarrackLevel > barrackMaxLevel || nextLevelData.research_condition_lab_level > laboratoryMaxLevel || ResearcesManager.Instance.currentUnitResearch != null || ResearcesManager.Instance.currentSpellResearch != null)
        {
            _speedUpImage.material = _grayscaleMaterial;
            _upgradeButtonActive = false;
        }
        else
        {
            _speedUpImage.material = null;
            _upgradeButtonActive = true;
        }
    }

    /// <summary>
    /// Resets all six labels, because `InitSpellInfo` renames four of them. Localization keys are
    /// built by removing spaces from static-data strings: an attack type "Ground Units" would look
    /// up "AttackType.GroundUnits".
    /// </summary>
    private void SetDetailsInfo()
    {
        _targetLabel.SetValueText(LanguageController.Instance.GetString("info.favoriteTarget"));
        _damageLabel.SetValueText(LanguageController.Instance.GetString("info.damageType"));
        _targetsLabel.SetValueText(LanguageController.Instance.GetString("info.targets"));
        _spaceLabel.SetValueText(LanguageController.Instance.GetString("info.housingSpace"));
        _timeLabel.SetValueText(LanguageController.Instance.GetString("info.trainingTime"));
        _speedLabel.SetValueText(LanguageController.Instance.GetString("info.movementSpeed"));

        _targetText.SetValueText(LanguageController.Instance.GetString("PrefferredTarget." + _unitData.prefferedTarget.Replace(" ", string.Empty)));
		_damageText.SetValueText(LanguageController.Instance.GetString("AttackType." + _unitData.attackType.Replace(" ", string.Empty)));
		_targetsText.SetValueText(LanguageController.Instance.GetString("AttackTarget." + _unitData.attackTarget.Replace(" ", string.Empty)));
        _spaceText.SetValueText(_unitData.housingSpace.ToString());
        _timeText.SetValueText(Helper.CovertTimeFromSecond(_unitData.creationTime).ToString());
        _speedText.SetValueText(_unitData.movementSpeed.ToString());
    }

    /// <summary>
    /// The second bar starts with the damage icon, and the spell image loads by enum name from
    /// "Spells/SmallIcons/". The description key puts the numeric spell id into
    /// "spells.{0}.description" by plain string replacement.
    /// </summary>
    private void InitSpellInfo()
    {
        _hpIconImage.sprite = _damageIcon;
        _spellImage.gameObject.SetActive(true);
        _spellImage.sprite = (Sprite)Resources.Load("Spells/SmallIcons/" + _spellType.ToString(), typeof(Sprite));
        _spellDescriptionText.gameObject.SetActive(true);

        int spellId = (int)_spellType;
        string description = LanguageController.Instance.GetString("spells.{0}.description".Replace("{0}", spellId.ToString()));

        _spellDescriptionText.SetValueText(description);

        // These four calls relabel the shared rows for spells. The row names no longer match the
        // field names, so the target row holds the effect type and the damage row holds housing
        // space.
        _targetLabel.SetLocalizeText("info.EffectType");
        _damageLabel.SetLocalizeText("info.housingSpace");
        _targetsLabel.SetLocalizeText("info.TimeToCreate");
        _spaceLabel.SetLocalizeText("info.targets");

        _targetText.SetValueText(LanguageController.Instance.GetString("AttackType." + _spellData.effectType.Replace(" ", string.Empty)));
        _damageText.SetValueText(_spellData.housingSpace.ToString());
        _targetsText.SetValueText(Helper.CovertTimeFromSecond(_spellData.condition_time));
        // Spaces are removed and "&" becomes "and", so "Ground & Air" looks up
        // "AttackTarget.GroundandAir".
        _spaceText.SetValueText(LanguageController.Instance.GetString("AttackTarget." + _spellData.targets.Replace(" ", string.Empty).Replace("&", "and")));

        // The index is clamped at zero. `_currentLevel` 0 and 1 both read `upgrades[0]`, while
        // `_currentLevel` 2 reads `upgrades[1]`.
        SpellUpgradesStaticData curLevelData = _spellData.upgrades[_currentLevel > 0 ? _currentLevel - 1 : _currentLevel];
        // Normally reads `upgrades[_currentLevel]`. When `_currentLevel` equals the list count, it
        // reads the last entry instead, so next and current can be the same entry and the deltas
        // become zero.
        SpellUpgradesStaticData nextLevelData = _spellData.upgrades.Count != _currentLevel ? _spellData.upgrades[_currentLevel] : _spellData.upgrades[_currentLevel - 1];
        // The last list entry is the maximum that every bar's length is scaled against.
        SpellUpgradesStaticData maxLevelData = _spellData.upgrades[_spellData.upgrades.Count - 1];

        // Smoke Bomb, Ferocity, Drunken Rage and Protection have only two stats, so the third bar is hidden.
        // Their cost moves to the second bar.
        bool isCostActive = _spellType != SpellTypeID.SmokeBomb && _spellType != SpellTypeID.Ferocity && _spellType != SpellTypeID.DrunkenRage && _spellType != SpellTypeID.Protection;
        _costsSliderText.gameObject.SetActive(isCostActive);
        _costsSlider.gameObject.SetActive(isCostActive);

        // With the cost bar hidden, the second bar shows the cost, so it takes the cost icon in
        // place of the damage icon set above.
        if (!isCostActive)
        {
            _hpIconImage.sprite = _costIcon;
        }

        // Base fill rects again, so the current-level values are drawn on the base segment before
        // any upgrade switch.
        _dpsSlider.fillRect = _dpsSliderImage;
        _hpSlider.fillRect = _hpSliderImage;
        _costsSlider.fillRect = _costSliderImage;

        // Spell types matched by none of the branches below leave the bar texts and values as the
        // previous init set them. For this spell the first bar is total healing, per-pulse healing
        // times the pulse count: 50 per pulse over 4 pulses shows 200. Its maximum uses the max
        // level's per-pulse value with the same pulse count.
        if (_spellType == SpellTypeID.RejuvenatingWind)
        {
            string slider1Content = LanguageController.Instance.GetString("SpellInfo.RoralHealthRestored") + " " + (curLevelData.healing_per_pulse * _spellData.number_of_pulses);
            string slider2Content = LanguageController.Instance.GetString("SpellInfo.HealingPerPulse") + " " + curLevelData.healing_per_pulse;
            string slider3Content = LanguageController.Instance.GetString("SpellInfo.Cost") + " " + curLevelData.condition_elixir;

            _dpsSlider.maxValue = maxLevelData.healing_per_pulse * _spellData.number_of_pulses;
            _dpsSlider.value = curLevelData.healing_per_pulse * _spellData.number_of_pulses;

            _hpSlider.maxValue = maxLevelData.healing_per_pulse;
            _hpSlider.value = curLevelData.healing_per_pulse;

            _costsSlider.maxValue = maxLevelData.condition_elixir;
            _costsSlider.value = curLevelData.condition_elixir;

            // The maxima set above stay valid, so only the fill rect and value change. The
            // total-healing delta is the per-pulse gain times the pulse count: a gain of 5 over 4
            // pulses shows "+ 20".
            if (_windowType == InfoWindowType.SpellUpgrade)
            {
                slider1Content += " + " + ((nextLevelData.healing_per_pulse - curLevelData.healing_per_pulse) * _spellData.number_of_pulses);
                slider2Content += " + " + (nextLevelData.healing_per_pulse - curLevelData.healing_per_pulse);
                slider3Content += " + " + (nextLevelData.condition_elixir - curLevelData.condition_elixir);

                _dpsSlider.fillRect = _dpsSliderImageExtra;
                _dpsSlider.value = nextLevelData.healing_per_pulse * _spellData.number_of_pulses;

                _hpSlider.fillRect = _hpSliderImageExtra;
                _hpSlider.value = nextLevelData.healing_per_pulse;

                _costsSlider.fillRect = _costSliderImageExtra;
                _costsSlider.value = nextLevelData.condition_elixir;
            }

            _dpsSliderText.SetValueText(slider1Content);
            _hpSliderText.SetValueText(slider2Content);
            _costsSliderText.SetValueText(slider3Content);
        }
        else if (_spellType == SpellTypeID.SmokeBomb)
        {
            // Only two bars are used here, freeze time and cost. The cost sits on the second bar,
            // since the third bar was hidden above.
            string slider1Content = LanguageController.Instance.GetString("SpellInfo.FreezeTime") + " " + curLevelData.time_freeze;
            string slider2Content = LanguageController.Instance.GetString("SpellInfo.Cost") + " " + curLevelData.condition_elixir;

            _dpsSlider.maxValue = maxLevelData.time_freeze;
            _dpsSlider.value = curLevelData.time_freeze;

			_hpSlider.maxValue = maxLevelData.condition_elixir;
			_hpSlider.value = curLevelData.condition_elixir;

            if (_windowType == InfoWindowType.SpellUpgrade)
            {
                slider1Content += " + " + (nextLevelData.time_freeze - curLevelData.time_freeze);
                slider2Content += " + " + (nextLevelData.condition_elixir - curLevelData.condition_elixir);

                _dpsSlider.fillRect = _dpsSliderImageExtra;
                _dpsSlider.value = nextLevelData.time_freeze;
                _hpSlider.fillRect = _hpSliderImageExtra;
                _hpSlider.value = nextLevelData.condition_elixir;
            }

            _dpsSliderText.SetValueText(slider1Content);
            _hpSliderText.SetValueText(slider2Content);
        }
        else if (_spellType == SpellTypeID.Ferocity || _spellType == SpellTypeID.DrunkenRage)
        {
            // Both spells share this layout, showing attack speed on the first bar and cost on the
            // second.
            string slider1Content = LanguageController.Instance.GetString("SpellInfo.AttackSpeedIncrease") + " " + curLevelData.attack_speed;
            string slider2Content = LanguageController.Instance.GetString("SpellInfo.Cost") + " " + curLevelData.condition_elixir;

            _dpsSlider.maxValue = maxLevelData.attack_speed;
            _dpsSlider.value = curLevelData.attack_speed;

            _hpSlider.maxValue = maxLevelData.condition_elixir;
            _hpSlider.value = curLevelData.condition_elixir;

            if (_windowType == InfoWindowType.SpellUpgrade)
            {
                slider1Content += " + " + (nextLevelData.attack_speed - curLevelData.attack_speed);
                slider2Content += " + " + (nextLevelData.condition_elixir - curLevelData.condition_elixir);


                _dpsSlider.fillRect = _dpsSliderImageExtra;
                _dpsSlider.value = nextLevelData.attack_speed;
                _hpSlider.fillRect = _hpSliderImageExtra;
                _hpSlider.value = nextLevelData.condition_elixir;
            }


            _dpsSliderText.SetValueText(slider1Content);
            _hpSliderText.SetValueText(slider2Content);
        }
        else if (_spellType == SpellTypeID.Protection)
        {
            // The first bar shows the `shield_under_200_hp` value, scaled against the max level's
            // value for the same field.
            string slider1Content = LanguageController.Instance.GetString("SpellInfo.Shield") + " " + curLevelData.shield_under_200_hp;
            string slider2Content = LanguageController.Instance.GetString("SpellInfo.Cost") + " " + curLevelData.condition_elixir;

            _dpsSlider.maxValue = maxLevelData.shield_under_200_hp;
            _dpsSlider.value = curLevelData.shield_under_200_hp;

            _hpSlider.maxValue = maxLevelData.condition_elixir;
            _hpSlider.value = curLevelData.condition_elixir;

            if (_windowType == InfoWindowType.SpellUpgrade)
            {
                slider1Content += " + " + (nextLevelData.shield_under_200_hp - curLevelData.shield_under_200_hp);
                slider2Content += " + " + (nextLevelData.condition_elixir - curLevelData.condition_elixir);

                _dpsSlider.fillRect = _dpsSliderImageExtra;
                _dpsSlider.value = nextLevelData.shield_under_200_hp;
                _hpSlider.fillRect = _hpSliderImageExtra;
                _hpSlider.value = nextLevelData.condition_elixir;
            }

            _dpsSliderText.SetValueText(slider1Content);
            _hpSliderText.SetValueText(slider2Content);
        }
        else if (_spellType == SpellTypeID.CannonBarrage)
        {
            // Total damage is damage per strike times the pulse count: 30 per strike over 5 pulses
            // shows 150. The second bar shows the per-strike value alone.
            string slider1Content = LanguageController.Instance.GetString("SpellInfo.TotalDamage") + " " + (curLevelData.damage_per_strike * _spellData.number_of_pulses);
            string slider2Content = LanguageController.Instance.GetString("SpellInfo.DamagePerStrike") + " " + curLevelData.damage_per_strike;
            string slider3Content = LanguageController.Instance.GetString("SpellInfo.Cost") + " " + curLevelData.condition_elixir;

            _dpsSlider.maxValue = maxLevelData.damage_per_strike * _spellData.number_of_pulses;
            _dpsSlider.value = curLevelData.damage_per_strike * _spellData.number_of_pulses;

            _hpSlider.maxValue = maxLevelData.damage_per_strike;
            _hpSlider.value = curLevelData.damage_per_strike;

            _costsSlider.maxValue = maxLevelData.condition_elixir;
            _costsSlider.value = curLevelData.condition_elixir;

            if (_windowType == InfoWindowType.SpellUpgrade)
            {
                slider1Content += " + " + ((nextLevelData.damage_per_strike - curLevelData.damage_per_strike) * _spellData.number_of_pulses);
                slider2Content += " + " + (nextLevelData.damage_per_strike - curLevelData.damage_per_strike);
                slider3Content += " + " + (nextLevelData.condition_elixir - curLevelData.condition_elixir);

                _dpsSlider.fillRect = _dpsSliderImageExtra;
                _dpsSlider.value = nextLevelData.damage_per_strike * _spellData.number_of_pulses;
                _hpSlider.fillRect = _hpSliderImageExtra;
                _hpSlider.value = nextLevelData.damage_per_strike;
                _costsSlider.fillRect = _costSliderImageExtra;
                _costsSlider.value = nextLevelData.condition_elixir;
            }

            _dpsSliderText.SetValueText(slider1Content);
            _hpSliderText.SetValueText(slider2Content);
            _costsSliderText.SetValueText(slider3Content);
        }

        // Research time and cost come from the next upgrade entry. The blocking rule mirrors the
        // unit one, but checks the spell factory's highest level in place of the barracks.
        if (_windowType == InfoWindowType.SpellUpgrade)
        {
            Debug.Log("_upgradeTimeText " + Helper.CovertTimeFromSecond(nextLevelData.condition_research_time) + " nextLevelData.condition_research_time = " + nextLevelData.condition_research_time);
            _upgradeTimeText.SetValueText(Helper.CovertTimeFromSecond(nextLevelData.condition_research_time).ToString());
            _upgradeCostText.SetValueText(nextLevelData.condition_research_elixir.ToString());

            int spellFactoryMaxLevel = ElementRegistrator.Instance.GetSpellFactoryMaxLevel();
            int laboratoryMaxLevel = ElementRegistrator.Instance.GetLaboratoryMaxLevel();

            if (_spellData.condition_spell_factory_level > spellFactoryMaxLevel
                || nextLevelData.condition_research_lab_level > laboratoryMaxLevel
                || ResearcesManager.Instance.currentUnitResearch != null
                || ResearcesManager.Instance.currentSpellResearch != null)
            {
                _speedUpImage.material = _grayscaleMaterial;
                _upgradeButtonActive = false;
            }
            else
            {
                _speedUpImage.material = null;
                _upgradeButtonActive = true;
            }
        }

    }

    /// <summary>
    /// Closing goes through the window manager, and the call is skipped when no manager instance is
    /// found.
    /// </summary>
    public void CloseWindow()
    {
        if (WindowsManager.findInstance != null)
        {
            WindowsManager.findInstance.CloseUnitInfoWindow();
        }
    }

    /// <summary>
    /// Closes this popup, then reopens the panel this window type was opened from: the training
    /// panel for unit info, the upgrade panel for either upgrade type, and the spell panel for
    /// spell info.
    /// </summary>
    public void OnBackButtonClick()
    {
        CloseWindow();

        if (_windowType == InfoWindowType.UnitInfo)
        {
            WindowsManager.findInstance.ShowTrainingUnitsPanel();
        }
        else if (_windowType == InfoWindowType.UnitUpgrade || _windowType == InfoWindowType.SpellUpgrade)
        {
            WindowsManager.findInstance.ShowUpgradeUnitsPanel();
        }
        else if (_windowType == InfoWindowType.SpellInfo)
        {
            WindowsManager.findInstance.ShowSpellPanel();
        }
    }

    /// <summary>
    /// A blocked or info-only window returns here without doing anything. Unit research passes
    /// `networkButton`, while spell research passes null. Only an error id of 0 reopens the upgrade
    /// panel and closes this popup; any other id leaves the window open.
    /// </summary>
    public void OnUpgradeClick()
    {
        if (!_upgradeButtonActive)
        {
            return;
        }

        if (_windowType == InfoWindowType.UnitUpgrade)
        {
            ResearcesManager.Instance.StartUnitResearch(networkButton, _unitType, delegate(int callbackErrorID)
                {
                    if (callbackErrorID == 0)
                    {
                        WindowsManager.findInstance.ShowUpgradeUnitsPanel();
                        WindowsManager.findInstance.CloseUnitInfoWindow();
                    }
                }
            );
        }
        else if (_windowType == InfoWindowType.SpellUpgrade)
        {
            ResearcesManager.Instance.StartSpellResearch(null, _spellType, delegate(int callbackErrorID)
                {
                    if (callbackErrorID == 0)
                    {
                        WindowsManager.findInstance.ShowUpgradeUnitsPanel();
                        WindowsManager.findInstance.CloseUnitInfoWindow();
                    }
                }
            );
        }
    }


    /// <summary>
    /// Bundle path of the last portrait lookup, kept for the error log in `ResourceLoaded`.
    /// </summary>
    private string _bundleIcon;
    /// <summary>
    /// Finds this unit's icon entry and picks the faction's bundle path. If there is no entry, the
    /// previous path is reused. Any pending request is freed before a new one starts, and the id is
    /// bumped, so a late callback from an older request fails the id check.
    /// </summary>
    public void LoadIcon(bool isNinja)
    {
        var d = ScriptableSingleton<UnitsSettings>.Instance.UnitsIcons.FirstOrDefault(e => e.UnitID == _unitType);
        if (d != null) _bundleIcon = isNinja ? d.FullIconBundleNinja : d.FullIconBundlePirat;
        
        if (_currentResourceRequest != null)
        {
            ResourcesManager.Instance.FreeResource(_currentResourceRequest);
        }
        _currentRequestId++;
        _currentResourceRequest = ResourcesManager.Instance.RequestResource<Texture2D>(_bundleIcon, ResourceLoaded, _currentRequestId);

    }

    /// <summary>
    /// Starts at 1 and is incremented before each request, so the first request carries id 2.
    /// </summary>
    private int _currentRequestId = 1;
    private CachedResourceRequest<Texture2D> _currentResourceRequest;

    /// <summary>
    /// Applies the texture only when the callback carries the newest id and no error. The sprite
    /// covers the whole texture with a centred pivot and goes to the current unit's portrait, which
    /// is then shown. Stale or failed callbacks only log the bundle path, both ids and the error.
    /// </summary>
    private void ResourceLoaded(CachedResourceRequest<Texture2D> request)
    {
        if (_currentRequestId == request.requestId && string.IsNullOrEmpty(request.error))
        {
            getUnitImages[(int)_unitType - 1].sprite = Sprite.Create(request.resource, new Rect(0, 0, request.resource.width, request.resource.height), new Vector2(0.5f, 0.5f));
            getUnitImages[(int)_unitType - 1].gameObject.SetActive(true);
        }
        else
        {
            Debug.LogError("(" + _bundleIcon + ") curr: " + _currentRequestId + " income: " + request.requestId + " msg: " + request.error);
        }
    }

}
