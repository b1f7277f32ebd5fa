/*
 * Fills a popup window with details for one building at a time. LoadDataToDisplay sets the
 * localized title and description, turns on one of four layout groups (simple, camp, clan castle
 * or trap) for the matched building type, and adds stat slider rows through CreateNewSLider. The
 * slider pool is created on the first load. It is emptied either at the start of the next load or
 * when the object is disabled, and _isFree records which of the two has already happened. OnEnable
 * and OnDisable switch a UI camera whose render texture is used as the building icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildingInfoPanel : Window
{
    /// <summary>
    /// Set by OnDisable once the pooled rows have been returned; it stops the next load from
    /// freeing the pool a second time.
    /// </summary>
    protected bool _isFree;
    /// <summary>
    /// False until the first LoadDataToDisplay creates the pool, so the pool is built only once per
    /// panel.
    /// </summary>
    protected bool _poolInited;
    /// <summary>
    /// Holds the slider rows; it starts with one row and is marked extensible, since a single
    /// building here can need up to three rows.
    /// </summary>
    protected IPool _pool;

    /// <summary>
    /// Template for each slider row; CreateNewSLider reads a SliderObject component from every
    /// popped copy.
    /// </summary>
    [SerializeField] private MPoolObject _prefab;
    [SerializeField] private GameObject _container;
    /// <summary>
    /// Icons passed to each slider row to mark which stat it shows.
    /// </summary>
    [SerializeField] private Sprite oilSprite;
    [SerializeField] private Sprite goldSprite;
    [SerializeField] private Sprite areaSprite;
    [SerializeField] private Sprite troopsSprite;
    [SerializeField] private Sprite hpSprite;
    [SerializeField] private Sprite damageSprite;

    public Text titleText;
    /// <summary>
    /// decscriptionText, clanPlacementText and campPlacementText all receive the same localized
    /// description; only decscriptionText is hidden for traps.
    /// </summary>
    public Text decscriptionText;
    public Text clanPlacementText;
    public Text campPlacementText;

    /// <summary>
    /// Trap-only texts, written only in the trap branch of LoadDataToDisplay.
    /// </summary>
    public Text trapRadiusText;
    public Text trapRadiusValueText;
    public Text trapAttackTypeText;
    public Text trapAttackTypeValueText;
    public Text trapTargetText;
    public Text trapTargetValueText;
    public Text trapDescText;

    /// <summary>
    /// Layout groups; each recognised branch of LoadDataToDisplay activates one of the four and
    /// deactivates the other three.
    /// </summary>
    public GameObject simpleBuilding;
    public GameObject campBuilding;
    public GameObject trapBuilding;
    public GameObject deleteUnitDialog;
    public RawImage currentBuildingIcon;
    public GameObject clanCastleBuilding;

    public RectTransform unitsContent;

    /// <summary>
    /// Always reports this window as a popup.
    /// </summary>
    public override bool IsPopup()
    {
        return true;
    }

    #region Public Methods
    /// <summary>
    /// The pool is set up or cleared first so rows from the previous building don't stay in the
    /// list; then the texts are set and the building is matched by type, traps first and the rest
    /// in an else chain. A non-trap type that matches none of the branches leaves the layout groups
    /// as they were and adds no slider rows.
    /// </summary>
    public override void LoadDataToDisplay(Building building)
    {
        // First call builds the pool with one row ready; later calls return the previous
        // building's rows unless OnDisable already did.
        if (!_poolInited)
        {
            _pool = new MPool();
            _pool.IsExtensible = true;
            _poolInited = true;

            _pool.InitializePull(_prefab, _container, 1);
        }
        else if (!_isFree)
        {
            _pool.FreePull();
        }

        // Rows are in use again from here until the next OnDisable.
        _isFree = false;
        // The description key is "Building.info." plus typeId, with ".pirate" appended for the
        // pirate faction; for a typeId of 12, a pirate player gets "Building.info.12.pirate".
        if (UserData.isPirateFaction)
            campPlacementText.text = clanPlacementText.text = decscriptionText.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("Building.info." + building.typeId + ".pirate");
        else
            campPlacementText.text = clanPlacementText.text = decscriptionText.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("Building.info." + building.typeId);

        // Default title formats the building's title and level with the "BuildingInfo.Level"
        // string; the one-level trap case below replaces it.
        titleText.text = SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat("BuildingInfo.Level", building.title, building.level);
        if (building is Trap)
        {
            var trap = building as Trap;
            // Levels are stored from index 0, so level 1 reads index 0; the last level's data is
            // passed with the current level's data for each stat row.
            var currentLevelData = trap.trapStaticData.GetLevelsData(building.level - 1);
            var sData = trap.trapStaticData.GetLastLevelData();
            trapBuilding.SetActive(true);
            simpleBuilding.SetActive(false);
            campBuilding.SetActive(false);
            clanCastleBuilding.SetActive(false);
            // Traps show their description in trapDescText instead, so the shared description text
            // is hidden.
            decscriptionText.gameObject.SetActive(false);
            var count = trap.trapStaticData.GetLevelsCount();
            // This holds only for a trap that has exactly one level, so the title is shown without
            // the level formatting.
            if (count == building.level && building.level == 1)
            {
                titleText.text = building.title;
            }

            // The area row is added only when the current level's damage radius is above zero.
            if (currentLevelData.damageRadius > 0)
            {
                SliderObject nObj = CreateNewSLider();
                nObj.UpdateValue(0, currentLevelData.damageRadius, sData.damageRadius, false, areaSprite, "buildinginfo.damagearea");
                nObj.cachedTransform.localScale = Vector3.one;
            }

            SliderObject nObj1 = CreateNewSLider();
            nObj1.UpdateValue(0, currentLevelData.damage, sData.damage, false, damageSprite, "buildinginfo.damage");
            // For Thorns, the damage row's text is replaced by the localized "kill" string put
            // into the "buildinginfo.damage.iv" format, with an empty second argument.
            if (trap.VisualTrapID == SceneBuilder.TrapTypeID.Thorns)
            {
                nObj1.mainText.text = SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat("buildinginfo.damage.iv",
                                                                                                      SingletonMonoBehaviour<LanguageController>.Instance.GetString("trapsInfo.kill"), string.Empty);
            }
            nObj1.cachedTransform.localScale = Vector3.one;
             
            #region datapanel
            Utility.SetLocalizeText(trapRadiusText, "trapsinfo.radius");
            Utility.SetLocalizeText(trapAttackTypeText, "trapsinfo.attacktype");
            Utility.SetLocalizeText(trapTargetText, "trapsinfo.target");
            // Spaces are removed from the static-data strings to build the key, so an
            // attack_target of "Air Ground" looks up "trapsinfo.AirGround".
            trapTargetValueText.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("trapsinfo." + trap.trapStaticData.attack_target.Replace(" ", string.Empty));
            trapAttackTypeValueText.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("trapsinfo." + trap.trapStaticData.attack_type.Replace(" ", string.Empty));
            // Shows the activation radius followed by the localized word for tiles, for example 3
            // and then that word.
            trapRadiusValueText.text = currentLevelData.activateRadius + " " + SingletonMonoBehaviour<LanguageController>.Instance.GetString("trapsInfo.tiles");
            trapDescText.text = SingletonMonoBehaviour<LanguageController>.Instance.GetString("trap.info" + trap.typeId);
            #endregion

        }
        else
        {
            decscriptionText.gameObject.SetActive(true);
            var currentLevelData = building.staticData.GetLevelsData(building.level - 1);
            // Headquarters get three rows in the simple layout: health against total health, then
            // current against total gold, then current against total oil.
            if (building is Headquarter)
            {
                simpleBuilding.SetActive(true);
                campBuilding.SetActive(false);
                trapBuilding.SetActive(false);
                clanCastleBuilding.SetActive(false);

                var headQuarter = (Headquarter)building;
                SliderObject nObj = CreateNewSLider();

                nObj.UpdateValue(0, headQuarter.health, headQuarter.totalHealth, true, hpSprite, "buildinginfo.hp");
                nObj.cachedTransform.localScale = Vector3.one;

                nObj = CreateNewSLider();
                nObj.UpdateValue(0, headQuarter.currentGold, headQuarter.totalGold, true, goldSprite, "buildinginfo.capacity");
                nObj.cachedTransform.localScale = Vector3.one;

                nObj = CreateNewSLider();
                nObj.UpdateValue(0, headQuarter.currentOil, headQuarter.totalOil, true, oilSprite, "buildinginfo.capacity");
                nObj.cachedTransform.localScale = Vector3.one;
            }
            else if (building is Barracks)
            {
                // Barracks, builders' huts, laboratories, walls and spell factories all show only
                // the single HP row in the simple layout.
                simpleBuilding.SetActive(true);
                campBuilding.SetActive(false);
                clanCastleBuilding.SetActive(false);
                trapBuilding.SetActive(false);

                SliderObject nObj = CreateNewSLider();

                nObj.UpdateValue(0, building.health, building.totalHealth, true, hpSprite, "buildinginfo.hp");
                nObj.cachedTransform.localScale = Vector3.one;
            }
            else if (building is BuildersHut)
            {
                simpleBuilding.SetActive(true);
                campBuilding.SetActive(false);
                clanCastleBuilding.SetActive(false);
                trapBuilding.SetActive(false);

                SliderObject nObj = CreateNewSLider();

                nObj.UpdateValue(0, building.health, building.totalHealth, true, hpSprite, "buildinginfo.hp");
                nObj.cachedTransform.localScale = Vector3.one;
            }
            else if (building is Camp)
            {
                // Camps use the camp layout and a troops row that compares the count held by that
                // layout's BuildingInfoPanelContent with the capacity summed over all army camps,
                // not this camp's capacity alone.
                simpleBuilding.SetActive(false);
                campBuilding.SetActive(true);
                clanCastleBuilding.SetActive(false);
                trapBuilding.SetActive(false);

                var camp = (Camp)building;
                var cData = campBuilding.GetComponent<BuildingInfoPanelContent>();
                SliderObject nObj = CreateNewSLider();
                SliderObject nObj1 = CreateNewSLider();
                nObj.UpdateValue(camp.health, camp.health, camp.totalHealth, true, hpSprite, "buildinginfo.hp");
                nObj.cachedTransform.localScale = Vector3.one;

                nObj1.UpdateValue(cData.GetCount(), cData.GetCount(), GetTotalUnitCapacity(), true, troopsSprite, "buildinginfo.troopsamount");
                nObj1.cachedTransform.localScale = Vector3.one;
            }
            else if (building is ClanCastle)
            {
                // The clan castle's troops row takes its scale from the castle's own static level
                // data rather than from the army camps.
                simpleBuilding.SetActive(false);
                campBuilding.SetActive(false);
                clanCastleBuilding.SetActive(true);
                trapBuilding.SetActive(false);
                var castle = (ClanCastle)building;
                titleText.text = SingletonMonoBehaviour<LanguageController>.Instance.GetStringFormat("BuildingInfo.Level", building.title, building.level);
                var cData = clanCastleBuilding.GetComponent<BuildingClanCastleInfoPanelContent>();
                var nObj = CreateNewSLider();
                nObj.UpdateValue(0, castle.health, castle.totalHealth, true, hpSprite, "buildinginfo.hp");
                nObj.cachedTransform.localScale = Vector3.one;

                nObj = CreateNewSLider();
                // The clan castle's level data starts at level 0, so its current level's capacity
                // is at index castle.level, as in ClanCastle.GetCurrentLevelData.
                nObj.UpdateValue(0, cData.GetCount(), castle.staticData.GetLevelsData(castle.level).capacityTroop, true, troopsSprite, "buildinginfo.troopsamount");
                nObj.cachedTransform.localScale = Vector3.one;
            }
            else if (building is Laboratory)
            {
                simpleBuilding.SetActive(true);
                campBuilding.SetActive(false);
                clanCastleBuilding.SetActive(false);
                trapBuilding.SetActive(false);
                SliderObject nObj = CreateNewSLider();
                nObj.UpdateValue(0, building.health, building.totalHealth, true, hpSprite, "buildinginfo.hp");
                nObj.cachedTransform.localScale = Vector3.one;
            }
            else if (building is Wall)
            {
                simpleBuilding.SetActive(true);
                campBuilding.SetActive(false);
                clanCastleBuilding.SetActive(false);
                trapBuilding.SetActive(false);

                SliderObject nObj = CreateNewSLider();
                nObj.UpdateValue(0, building.health, building.totalHealth, true, hpSprite, "buildinginfo.hp");
                nObj.cachedTransform.localScale = Vector3.one;
            }
            else if (building is Mine)
            {
                simpleBuilding.SetActive(true);
                campBuilding.SetActive(false);
                clanCastleBuilding.SetActive(false);
                trapBuilding.SetActive(false);

                var mine = (Mine)building;
                var hq = (Headquarter)SingletonMonoBehaviour<ElementRegistrator>.Instance.activeBuilds[SceneBuilder.BuildingTypeID.Headquarter][0];
                SliderObject nObj = CreateNewSLider();
                nObj.UpdateValue(0, mine.health, mine.totalHealth, true, hpSprite, "buildinginfo.hp");
                nObj.cachedTransform.localScale = Vector3.one;

                // A mine with a positive gold rate is handled as a gold mine; any other mine shows
                // oil rows instead.
                if (mine.collectingGoldPerHour > 0)
                {
                    var ph = mine.collectingGoldPerHour;
                    // A boosted mine shows double its rate, so 500 per hour is shown as 1000.
                    if (mine.IsBoosted())
                    {
                        ph = ph * 2;
                    }
                       
                    nObj = CreateNewSLider();
                    // Collected gold is rounded to a whole number before it is passed on; the oil
                    // branch passes collectedResource as it is.
                    nObj.UpdateValue(0, Mathf.RoundToInt(mine.collectedResource), mine.goldCapacity, true, goldSprite, "buildinginfo.capacity");
                    nObj.cachedTransform.localScale = Vector3.one;
                    nObj = CreateNewSLider();
                    // The productivity row passes the same per-hour rate as both of its values.
                    nObj.UpdateValue(0, ph, ph, true, goldSprite, "buildinginfo.prodyctivity");
                    nObj.cachedTransform.localScale = Vector3.one;
                }
                else
                {
                    var ph = mine.collectingOilPerHour;
                    if (mine.IsBoosted())
                    {
                        ph = ph * 2;
                    }

                    nObj = CreateNewSLider();
                    nObj.UpdateValue(0, mine.collectedResource, mine.blackOilCapacity, true, oilSprite, "buildinginfo.capacity");
                    nObj.cachedTransform.localScale = Vector3.one;
                    nObj = CreateNewSLider();
                    nObj.UpdateValue(0, ph, ph, true, oilSprite, "buildinginfo.prodyctivity");
                    nObj.cachedTransform.localScale = Vector3.one;
                }
            }
            else if (building is SpellFactory)
            {
                simpleBuilding.SetActive(true);
                campBuilding.SetActive(false);
                clanCastleBuilding.SetActive(false);
                trapBuilding.SetActive(false);
                SliderObject nObj = CreateNewSLider();
                nObj.UpdateValue(0, building.health, building.totalHealth, true, hpSprite, "buildinginfo.hp");
                nObj.cachedTransform.localScale = Vector3.one;
            }
            else if (building is Storage)
            {
                simpleBuilding.SetActive(true);
                campBuilding.SetActive(false);
                clanCastleBuilding.SetActive(false);
                trapBuilding.SetActive(false);
                var storage = (Storage)building;
                SliderObject nObj = CreateNewSLider();
                nObj.UpdateValue(0, storage.health, storage.totalHealth, true, hpSprite, "buildinginfo.hp");
                nObj.cachedTransform.localScale = Vector3.one;

                // Gold and black-oil storages get a capacity row with their stored amount; any
                // other storage type shows the HP row only.
                if (storage.storageType== Storage.StorageType.gold)
                {
                    nObj = CreateNewSLider();
                    nObj.UpdateValue(0, storage.storedResource, storage.capacity, true, goldSprite, "buildinginfo.capacity");
                    nObj.cachedTransform.localScale = Vector3.one;
                }
                else if (storage.storageType == Storage.StorageType.blackOil)
                {
                    nObj = CreateNewSLider();
                    nObj.UpdateValue(0, storage.storedResource, storage.capacity, true, oilSprite, "buildinginfo.capacity");
                    nObj.cachedTransform.localScale = Vector3.one;
                }
            }
            else if ((building is Multirocket) ||
                     (building is ArrowTower) ||
                     (building is AirDefence) ||
                     (building is CannonTower) ||
                     (building is FireTower) ||
                     (building is InvisibleTower))
            {
                // Each listed tower is cast to WarBuilding for its damage per second, passed as
                // both values of the damage row; the area row passes a fixed 10 for both.
                simpleBuilding.SetActive(true);
                campBuilding.SetActive(false);
                clanCastleBuilding.SetActive(false);
                trapBuilding.SetActive(false);

                SliderObject nObj = CreateNewSLider();
                nObj.UpdateValue(0, building.health, building.totalHealth, true, hpSprite, "buildinginfo.hp");
                nObj.cachedTransform.localScale = Vector3.one;

                nObj = CreateNewSLider();
                nObj.UpdateValue(0, (building as WarBuilding).damagePerSecond, (building as WarBuilding).damagePerSecond, true, damageSprite, "buildinginfo.damage");
                nObj.cachedTransform.localScale = Vector3.one;

                nObj = CreateNewSLider();
                nObj.UpdateValue(0, 10, 10, true, areaSprite, "buildinginfo.damagearea");
                nObj.cachedTransform.localScale = Vector3.one;
            } 
        }
    } 

    /// <summary>
    /// Pops a row from the pool and moves it to the end of its parent, so rows are listed in the
    /// order they were created; callers fill the row and then reset its scale.
    /// </summary>
    SliderObject CreateNewSLider()
    {
        var nPObj = _pool.Pop() as MPoolObject;
        var nObj = nPObj.GetComponent<SliderObject>();
        nObj.transform.SetAsLastSibling();
        return nObj;
    }

    /// <summary>
    /// Sums totalUnitsCapacity over the Camp component of every registered army camp; two camps of
    /// 20 and 25 give 45, and with no army camp key registered the result is 0.
    /// </summary>
    int GetTotalUnitCapacity()
    {
        var result = 0;
        if (SingletonMonoBehaviour<ElementRegistrator>.Instance.activeBuilds.ContainsKey(SceneBuilder.BuildingTypeID.ArmyCamp))
        {
            for (int i = 0; i < SingletonMonoBehaviour<ElementRegistrator>.Instance.activeBuilds[SceneBuilder.BuildingTypeID.ArmyCamp].Count; i++)
            {
                result += SingletonMonoBehaviour<ElementRegistrator>.Instance.activeBuilds[SceneBuilder.BuildingTypeID.ArmyCamp][i].GetComponent<Camp>().totalUnitsCapacity;
            }
        }
        return result;
    }
    /// <summary>
    /// Computes the same sum over the army camps as GetTotalUnitCapacity.
    /// </summary>
    int GetTotalCastleUnitCapacity()
    {
        var result = 0;
        if (SingletonMonoBehaviour<ElementRegistrator>.Instance.activeBuilds.ContainsKey(SceneBuilder.BuildingTypeID.ArmyCamp))
        {
            for (int i = 0; i < SingletonMonoBehaviour<ElementRegistrator>.Instance.activeBuilds[SceneBuilder.BuildingTypeID.ArmyCamp].Count; i++)
            {
                result += SingletonMonoBehaviour<ElementRegistrator>.Instance.activeBuilds[SceneBuilder.BuildingTypeID.ArmyCamp][i].GetComponent<Camp>().totalUnitsCapacity;
            }
        }
        return result;
    }
    #endregion
    #region Private Methods

    /// <summary>
    /// Closing goes through WindowsManager rather than deactivating this object directly.
    /// </summary>
    public void CloseWindow()
    {
        WindowsManager.findInstance.CloseBuildingInfoPanel();
    }

    private void OnEnable()
    {
        // The camera is enabled for the level of WindowsManager's last shown building, so
        // lastShownBuilding must be set before the panel is enabled; the camera's render texture
        // then becomes the icon.
        CameraForUI.Instance.EnableCam(WindowsManager.findInstance.lastShownBuilding.level);
        currentBuildingIcon.texture = CameraForUI.Instance.targetTexture;
    }

    private void OnDisable()
    {
        // Returning the rows here and setting _isFree lets the next LoadDataToDisplay skip its own
        // FreePull; the camera is switched off to pair with OnEnable.
        _isFree = true;
        _pool.FreePull();
        CameraForUI.Instance.DisableCam();
    }
    #endregion
   
}
