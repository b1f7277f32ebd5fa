/*
 * Fills the building upgrade popup with a preview of the next level: upgrade time, price and
 * resource icon, pooled slider rows comparing stats, the items the next level unlocks (listed
 * through upgradeManager), and either the upgrade button or a headquarters-level warning.
 * LoadDataToDisplay creates the pool on its first call and then branches on the building's runtime
 * type, with traps read from their own static table. OnEnable points the preview camera at the
 * next level, and OnDisable frees every pooled slider and resets the manager, so each opening
 * builds its rows from scratch. UpgradeButtonPressed closes the panel and then asks the server to
 * start the upgrade. The local timer starts only when the callback reports error id 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildingUpgradePanel : Window
{
    /// <summary>
    /// Template that the pool clones for each slider row, passed together with _container to
    /// InitializePull.
    /// </summary>
    [SerializeField] private MPoolObject _prefab;
    [SerializeField] private GameObject _container;
	[SerializeField] private Sprite oilSprite;
	[SerializeField] private Sprite goldSprite;
	[SerializeField] private Sprite areaSprite;
	[SerializeField] private Sprite troopsSprite;
	[SerializeField] private Sprite hpSprite;
	[SerializeField] private Sprite damageSprite;
	/// <summary>
	/// Passed to both server upgrade requests in UpgradeButtonPressed.
	/// </summary>
	[SerializeField] NetworkButton upgradeNetworkButton;
	
    public Text titleText;
    public Text upgradeTimeText;
    public Text buildingNameText;
    public Text buttonPrice;
    public GameObject goldIcon;
    public GameObject oilIcon;
    public RawImage currentBuildingIcon;
    public GameObject newElementsScroll;
    public BuildingUpgradeManager upgradeManager;
    public Button upgradeButton;
    /// <summary>
    /// Shown in place of upgradeButton when the headquarters level is too low, and filled with the
    /// required level.
    /// </summary>
    public Text needUpgradehqText;

    public RectTransform contentRect;

    /// <summary>
    /// Becomes true once the pool exists. The pool then lives as long as the window, and OnDisable
    /// only empties it.
    /// </summary>
    protected bool _poolInited = false;
    protected IPool _pool;
    
    public override bool IsPopup()
    {
        return true;
    }

    /// <summary>
    /// Every call pops new slider rows from the pool. Earlier rows stay until OnDisable calls
    /// FreePull.
    /// </summary>
    public override void LoadDataToDisplay(Building building)
    {
        if (buildingNameText != null)
        {
            buildingNameText.text = building.title;
        }
        
        // Runs on the first call only. It makes an extensible pool with an initial size of 1, so
        // any number of rows can be popped, and runs upgradeManager.Init just this once.
        if (!_poolInited)
        {
            _pool = new MPool();
            _pool.IsExtensible = true;
            _poolInited = true;
            
            _pool.InitializePull(_prefab, _container, 1);
            upgradeManager.Init();
        }

        buildingNameText.text = building.title;
        if (building is Trap)
        {
			// Trap rows compare three entries from the trap table: data at the current level, at
			// the level below it, and at the last level.
			var trapStaticData = ((Trap) building).trapStaticData.GetLevelsData(building.level);
			var trapLastLevelstaticData = ((Trap) building).trapStaticData.GetLastLevelData();
			var trapPreLevelstaticData = ((Trap) building).trapStaticData.GetLevelsData(building.level - 1);
			
			var trap = (Trap) building;
			
			// The title formats the next level number; a level 3 trap gets the string with 4.
			titleText.text = LanguageController.Instance.GetStringFormat("buildingupgrade.tolevel", building.level + 1);

			// With no data for this level, nothing after the title is updated, and any earlier
			// text or rows stay as they were.
			if (trapStaticData == null)
				return;	
			else
			{
				
				// In right-to-left languages the time, in Arabic-Indic digits, comes before the
				// label with no space. Otherwise the label comes first, followed by a space.
				if (LanguageController.IsRTL)
					upgradeTimeText.text = LanguageController.GetArabicIndicNumerals(Helper.CovertTimeFromSecond(trapStaticData.buildingTime))+LanguageController.Instance.GetString("BuildingUpgrade.UpgradeTime");
				else
					upgradeTimeText.text = LanguageController.Instance.GetString("BuildingUpgrade.UpgradeTime")+" "+Helper.CovertTimeFromSecond(trapStaticData.buildingTime);
				Utility.SetValueText(buttonPrice, trapStaticData.buildingPriceGold);
					
				// The price turns red when the player holds less gold than the cost. Traps are
				// always priced in gold here, so the gold icon is the one shown.
				if (trapStaticData.buildingPriceGold > UserData.Instance.CurrentGold)
					buttonPrice.color = Color.red;
				else
					buttonPrice.color = Color.white;
					
				goldIcon.SetActive(true);
				oilIcon.SetActive(false);

				var sliderDamage = (_pool.Pop() as MPoolObject).GetComponent<SliderObject>();
				sliderDamage.UpdateValue(trapStaticData.damage, trapPreLevelstaticData.damage, trapLastLevelstaticData.damage, false, damageSprite, "buildinginfo.damage");
				sliderDamage.cachedTransform.localScale = Vector3.one;

				// The area row is added only for traps with a positive damage radius.
				if (trapStaticData.damageRadius > 0.0f)
				{
					var sliderDamageArea = (_pool.Pop() as MPoolObject).GetComponent<SliderObject>();
					sliderDamageArea.UpdateValue(trapStaticData.damageRadius, trapPreLevelstaticData.damageRadius, trapLastLevelstaticData.damageRadius, false, areaSprite, "buildinginfo.damagearea");
					sliderDamageArea.cachedTransform.localScale = Vector3.one;
				}
				
                upgradeManager.HideAll();
                // Compares the trap's neededHeadquarterLevel at its current level with the level
                // of the first registered headquarter. A shortfall hides the button and shows the
                // warning with that required level.
                if (trap.trapStaticData.GetLevelsData(trap.level).neededHeadquarterLevel <= ElementRegistrator.Instance.activeBuilds[SceneBuilder.BuildingTypeID.Headquarter][0].level)
				{
					upgradeButton.gameObject.SetActive(true);
					needUpgradehqText.gameObject.SetActive(false);
				}
                else
                {
					upgradeButton.gameObject.SetActive(false);
					needUpgradehqText.gameObject.SetActive(true);
					needUpgradehqText.text = LanguageController.Instance.GetStringFormat("BuildingUpgrade.Warning", trap.trapStaticData.GetLevelsData(trap.level).neededHeadquarterLevel);
				}
              
			}
        }
        else
        {
            // Clan castles read static data one level further on than other buildings: at level 2
            // a castle reads level 3 data, while any other building reads level 2 data.
            var dataLevel = building.BuildingType == SceneBuilder.BuildingTypeID.ClanCastle ? building.level + 1 : building.level;
            
            var staticData = building.staticData.GetLevelsData(dataLevel);
            var lastLevelstaticData = building.staticData.GetLastLevelData();
            var preLevelstaticData = building.staticData.GetLevelsData(building.level - 1);

			// Returns before any text or rows change, which leaves earlier content in place.
			if (staticData == null)
			{
				return;
			}
	
			if (LanguageController.IsRTL)
				upgradeTimeText.text = LanguageController.GetArabicIndicNumerals(Helper.CovertTimeFromSecond(staticData.buildingTime))+LanguageController.Instance.GetString("BuildingUpgrade.UpgradeTime");
			else
				upgradeTimeText.text = LanguageController.Instance.GetString("BuildingUpgrade.UpgradeTime")+" "+Helper.CovertTimeFromSecond(staticData.buildingTime);

			// A positive gold price means the upgrade costs gold. Otherwise the black oil price
			// and icon are shown, and the same red rule is applied against the player's current
			// black oil.
			if (staticData.buildingPriceGold > 0)
			{
				Utility.SetValueText(buttonPrice, staticData.buildingPriceGold);
                
				if (staticData.buildingPriceGold > UserData.Instance.CurrentGold)
					buttonPrice.color = Color.red;
				else
					buttonPrice.color = Color.white;
				
				goldIcon.SetActive(true);
				oilIcon.SetActive(false);
			}
			else
			{
				Utility.SetValueText(buttonPrice, staticData.buildingPriceBlackOil);
				
				if (staticData.buildingPriceBlackOil > UserData.Instance.CurrentBlackOil)
					buttonPrice.color = Color.red;
				else
					buttonPrice.color = Color.white;
				
				goldIcon.SetActive(false);
				oilIcon.SetActive(true);
			}
			
			// Only these four types list newly unlocked items; the scroll is hidden for all
			// others.
			if (building is Headquarter
				|| building is Barracks
				|| building is Laboratory
				|| building is SpellFactory)
			{
				newElementsScroll.SetActive(true);
			}
			else
			{
				newElementsScroll.SetActive(false);
			}

            // Headquarters rows compare gold capacity, black oil capacity and hitpoints with the
            // building's current totals and health.
            if (building is Headquarter)
            {
                var hq = (Headquarter) building;
                
                titleText.text = LanguageController.Instance.GetStringFormat("buildingupgrade.tolevel", building.level + 1);
	
                var slider = (_pool.Pop() as MPoolObject).GetComponent<SliderObject>();
                slider.UpdateValue(staticData.capacityGold, hq.totalGold, lastLevelstaticData.capacityGold, false, goldSprite, "buildinginfo.capacity");
                slider.cachedTransform.localScale = Vector3.one;

                slider = (_pool.Pop() as MPoolObject).GetComponent<SliderObject>();
                slider.UpdateValue(staticData.capacityBlackOil, hq.totalOil, lastLevelstaticData.capacityBlackOil, false, oilSprite, "buildinginfo.capacity");
                slider.cachedTransform.localScale = Vector3.one;

                slider = (_pool.Pop() as MPoolObject).GetComponent<SliderObject>();
                slider.UpdateValue(staticData.hitpoints, hq.health, lastLevelstaticData.hitpoints, false, hpSprite, "buildinginfo.hp");
                slider.cachedTransform.localScale = Vector3.one;
                
                
                // conditionsData is indexed at hqLevel - 1 and at hqLevel, which compares the
                // allowed count at the current headquarters level with the count at the next one.
                var hqLevel = building.level;
                int amount = 0;
                
                upgradeManager.HideAll();
                for (int i = 0; i < StaticData.Instance.buildingsData.Count; i++)
                {
                    // Skips building types whose required headquarters level is above the next
                    // level.
                    var hQRequairedPreLevel = StaticData.Instance.buildingsData[i].GetHQRequairedPreLevel();
                    if (hqLevel + 1 < hQRequairedPreLevel)
                        continue;	
                    // A type is listed only when the next level raises its maximum count. If the
                    // current maximum is 0, amount is 0. Otherwise amount is the increase: a
                    // maximum going from 2 to 4 gives 2. Every listed entry sets amount before it
                    // is used.
                    if (StaticData.Instance.buildingsData[i].conditionsData[hqLevel - 1].maxBuildingsCount <
                        StaticData.Instance.buildingsData[i].conditionsData[hqLevel].maxBuildingsCount)
                    {
                        if (StaticData.Instance.buildingsData[i].conditionsData[hqLevel - 1].maxBuildingsCount ==
                            0)
                        {
                            amount = 0;
                        }
                        else
                        {
                            amount = StaticData.Instance.buildingsData[i].conditionsData[hqLevel].maxBuildingsCount -
                                     StaticData.Instance.buildingsData[i].conditionsData[hqLevel - 1].maxBuildingsCount;
                        }
						
                        upgradeManager.AddBuilding(StaticData.Instance.buildingsData[i].id, amount);
                    }
                }

                // Traps follow the same unlock and amount rule and are added through AddTrap.
                for (int i = 0; i < StaticData.Instance.TrapsStaticDataList.Count; i++)
                {
                    var hQRequairedPreLevel = StaticData.Instance.TrapsStaticDataList[i].GetHQRequairedPreLevel();

                    if (hqLevel + 1 < hQRequairedPreLevel)
                        continue;	
                    if (StaticData.Instance.TrapsStaticDataList[i].conditionsData[hqLevel - 1].maxBuildingsCount <
                        StaticData.Instance.TrapsStaticDataList[i].conditionsData[hqLevel].maxBuildingsCount)
                    {
                        if (StaticData.Instance.TrapsStaticDataList[i].conditionsData[hqLevel - 1].maxBuildingsCount ==
                            0)
                        {
                            amount = 0;
                        }
                        else
                        {
                            amount = StaticData.Instance.TrapsStaticDataList[i].conditionsData[hqLevel].maxBuildingsCount -
                                     StaticData.Instance.TrapsStaticDataList[i].conditionsData[hqLevel - 1].maxBuildingsCount;
                        }
						
                        upgradeManager.AddTrap(StaticData.Instance.TrapsStaticDataList[i].id, amount);
                    }
                }
            }
            else if (building is Barracks)
            {
                titleText.text = LanguageController.Instance.GetStringFormat("buildingupgrade.tolevel", building.level + 1);

                var slider = (_pool.Pop() as MPoolObject).GetComponent<SliderObject>();
                slider.UpdateValue(staticData.hitpoints, building.health, lastLevelstaticData.hitpoints, false, hpSprite, "buildinginfo.hp");
                slider.cachedTransform.localScale = Vector3.one;

                upgradeManager.HideAll();
                var level = building.level;
                
                // Lists only units whose neededBarrackLevel equals the next barracks level
                // exactly, so units that unlocked earlier are left out.
                for (int i = 0; i < StaticData.Instance.unitsStaticData.Count; i++)
                {
                    if (StaticData.Instance.unitsStaticData[i].neededBarrackLevel == level + 1)
                    {
                        upgradeManager.AddUnit(StaticData.Instance.unitsStaticData[i].id);
                    }
                }
            }
            else if (building is Camp)
            {
                var camp = (Camp) building;
                
                titleText.text = LanguageController.Instance.GetStringFormat("buildingupgrade.tolevel", building.level + 1);

                var slider = (_pool.Pop() as MPoolObject).GetComponent<SliderObject>();
                slider.UpdateValue(staticData.hitpoints, camp.health, lastLevelstaticData.hitpoints, false, hpSprite, "buildinginfo.hp");
                slider.cachedTransform.localScale = Vector3.one;

                slider = (_pool.Pop() as MPoolObject).GetComponent<SliderObject>();
                // The capacity row compares the static totalUnitsCapacity with the camp's current
                // capacity, cast to float.
                slider.UpdateValue(staticData.totalUnitsCapacity, (float) camp.totalUnitsCapacity, lastLevelstaticData.totalUnitsCapacity, false, troopsSprite, "buildinginfo.troopsamount");
                slider.cachedTransform.localScale = Vector3.one;

            }
            else if (building is ClanCastle)
            {
                titleText.text = LanguageController.Instance.GetStringFormat("buildingupgrade.tolevel", building.level + 1);

                var slider = (_pool.Pop() as MPoolObject).GetComponent<SliderObject>();
                slider.UpdateValue(staticData.hitpoints, building.health, lastLevelstaticData.hitpoints, false, hpSprite, "buildinginfo.hp");
                slider.cachedTransform.localScale = Vector3.one;

                slider = (_pool.Pop() as MPoolObject).GetComponent<SliderObject>();
                // The current troop capacity is read from data at building.level, while staticData
                // here is at level + 1 because of the clan castle offset above.
                slider.UpdateValue(staticData.capacityTroop, building.staticData.GetLevelsData(building.level).capacityTroop, lastLevelstaticData.capacityTroop, false, troopsSprite, "buildinginfo.troopsamount");
                slider.cachedTransform.localScale = Vector3.one;
            }
            else if (building is Mine)
            {
                var mine = (Mine) building;
                
                titleText.text = LanguageController.Instance.GetStringFormat("buildingupgrade.tolevel", building.level + 1);

                var slider = (_pool.Pop() as MPoolObject).GetComponent<SliderObject>();
                slider.UpdateValue(staticData.hitpoints, mine.health, lastLevelstaticData.hitpoints, false, hpSprite, "buildinginfo.hp");
                slider.cachedTransform.localScale = Vector3.one;
                // Mines with positive gold per hour get gold capacity and gold productivity rows.
                // Every other mine gets the black oil rows.
                if (mine.collectingGoldPerHour > 0)
                {
                    slider = (_pool.Pop() as MPoolObject).GetComponent<SliderObject>();
                    slider.UpdateValue(staticData.capacityGold, mine.goldCapacity, lastLevelstaticData.capacityGold, false, goldSprite, "buildinginfo.capacity");
                    slider.cachedTransform.localScale = Vector3.one;

                    slider = (_pool.Pop() as MPoolObject).GetComponent<SliderObject>();
                    slider.UpdateValue(staticData.collectingGoldPerHour, mine.collectingGoldPerHour, lastLevelstaticData.collectingGoldPerHour, false, goldSprite, "buildinginfo.prodyctivity");
                    slider.cachedTransform.localScale = Vector3.one;
                }
                else
                {
                    slider = (_pool.Pop() as MPoolObject).GetComponent<SliderObject>();
                    slider.UpdateValue(staticData.capacityBlackOil, mine.blackOilCapacity, lastLevelstaticData.capacityBlackOil, false, oilSprite, "buildinginfo.capacity");
                    slider.cachedTransform.localScale = Vector3.one;

                    slider = (_pool.Pop() as MPoolObject).GetComponent<SliderObject>();
                    slider.UpdateValue(staticData.collectingOilPerHour, mine.collectingOilPerHour, lastLevelstaticData.collectingOilPerHour, false, oilSprite, "buildinginfo.prodyctivity");
                    slider.cachedTransform.localScale = Vector3.one;
                }
            }
            else if (building is Storage)
            {
                var storage = (Storage) building;
                
                titleText.text = LanguageController.Instance.GetStringFormat("buildingupgrade.tolevel", building.level + 1);

                var slider = (_pool.Pop() as MPoolObject).GetComponent<SliderObject>();
                slider.UpdateValue(staticData.hitpoints, storage.health, lastLevelstaticData.hitpoints, false, hpSprite, "buildinginfo.hp");
                slider.cachedTransform.localScale = Vector3.one;
                
                // A storage of any type other than gold or black oil gets only the hitpoints row.
                if (storage.storageType == Storage.StorageType.gold)
                {
                    slider = (_pool.Pop() as MPoolObject).GetComponent<SliderObject>();
                    slider.UpdateValue(staticData.capacityGold, storage.capacity, lastLevelstaticData.capacityGold, false, goldSprite, "buildinginfo.capacity");
                    slider.cachedTransform.localScale = Vector3.one;
                }
                else if (storage.storageType == Storage.StorageType.blackOil)
                {
                    slider = (_pool.Pop() as MPoolObject).GetComponent<SliderObject>();
                    slider.UpdateValue(staticData.capacityBlackOil, storage.capacity, lastLevelstaticData.capacityBlackOil, false, oilSprite, "buildinginfo.capacity");
                    slider.cachedTransform.localScale = Vector3.one;
                }
            }
            else if (building is BuildersHut)
            {
                titleText.text = LanguageController.Instance.GetStringFormat("buildingupgrade.tolevel", building.level + 1);

                var slider = (_pool.Pop() as MPoolObject).GetComponent<SliderObject>();
                slider.UpdateValue(staticData.hitpoints, building.health, lastLevelstaticData.hitpoints, false, hpSprite, "buildinginfo.hp");
                slider.cachedTransform.localScale = Vector3.one;
            }
            else if (building is SpellFactory)
            {
                titleText.text = LanguageController.Instance.GetStringFormat("buildingupgrade.tolevel", building.level + 1);

                var slider = (_pool.Pop() as MPoolObject).GetComponent<SliderObject>();
                slider.UpdateValue(staticData.hitpoints, building.health, lastLevelstaticData.hitpoints, false, hpSprite, "buildinginfo.hp");
                slider.cachedTransform.localScale = Vector3.one;

                // The faction id is 2 when isNinjaFaction is set and 1 otherwise. Only spells of
                // that faction whose condition_spell_factory_level equals the next level are
                // listed.
                var targetFaction = UserData.isNinjaFaction ? 2 : 1;

                var level = building.level;
                for (int i = 0; i < StaticData.Instance.spellsStaticData.Count; i++)
                {
                    if (StaticData.Instance.spellsStaticData[i].faction == targetFaction &&
                        StaticData.Instance.spellsStaticData[i].condition_spell_factory_level == level + 1)
                    {
                        upgradeManager.AddSpell(StaticData.Instance.spellsStaticData[i].id);
                    }
                }
            }
            else if (building is Laboratory)
            {
                titleText.text = LanguageController.Instance.GetStringFormat("buildingupgrade.tolevel", building.level + 1);

                var slider = (_pool.Pop() as MPoolObject).GetComponent<SliderObject>();
                slider.UpdateValue(staticData.hitpoints, building.health, lastLevelstaticData.hitpoints, false, hpSprite, "buildinginfo.hp");
                slider.cachedTransform.localScale = Vector3.one;

                upgradeManager.HideAll();
                var level = building.level;

                // Unit levels are read from 1 up to and including GetLevelsCount().
                for (int i = 0; i < StaticData.Instance.unitsStaticData.Count; i++)
                {
                    for (int j = 1; j <= StaticData.Instance.unitsStaticData[i].GetLevelsCount(); j++)
                    {
                        // A unit is listed if any of its levels needs exactly the next lab level.
                        // The break stops at the first match, so each unit is added at most once.
                        if (StaticData.Instance.unitsStaticData[i].GetLevelsData(j).neededLabLevel == level + 1)
                        {
                            upgradeManager.AddUnit(StaticData.Instance.unitsStaticData[i].id);
                            break;
                        }
                    }
                }
                
                var targetFaction = UserData.isNinjaFaction ? 2 : 1;

                // Spells use the same any-level rule with a break, filtered to the player's
                // faction, and read levels from 0 up to GetLevelsCount() - 1.
                for (int i = 0; i < StaticData.Instance.spellsStaticData.Count; i++)
                {
                    for (int j = 0; j < StaticData.Instance.spellsStaticData[i].GetLevelsCount(); j++)
                    {
                        if (StaticData.Instance.spellsStaticData[i].faction == targetFaction &&
                            StaticData.Instance.spellsStaticData[i].GetLevelsData(j).condition_research_lab_level == level + 1)
                        {
                            upgradeManager.AddSpell(StaticData.Instance.spellsStaticData[i].id);
                            break;
                        }
                    }
                }
                
            }
            else if (building is Wall)
            {
                titleText.text = LanguageController.Instance.GetStringFormat("buildingupgrade.tolevel", building.level + 1);

                var slider = (_pool.Pop() as MPoolObject).GetComponent<SliderObject>();
                slider.UpdateValue(staticData.hitpoints, building.health, lastLevelstaticData.hitpoints, false, hpSprite, "buildinginfo.hp");
                slider.cachedTransform.localScale = Vector3.one;
            }
            else //War buildings
            {
                // Every type not matched above lands here and is cast to WarBuilding for its
                // damage per second.
                titleText.text = LanguageController.Instance.GetStringFormat("buildingupgrade.tolevel", building.level + 1);

                var slider = (_pool.Pop() as MPoolObject).GetComponent<SliderObject>();
                slider.UpdateValue(staticData.hitpoints, building.health, lastLevelstaticData.hitpoints, false, hpSprite, "buildinginfo.hp");
                slider.cachedTransform.localScale = Vector3.one;

                slider = (_pool.Pop() as MPoolObject).GetComponent<SliderObject>();
                slider.UpdateValue(staticData.damagePerSecond, (building as WarBuilding).damagePerSecond, lastLevelstaticData.damagePerSecond, false, damageSprite, "buildinginfo.damage");
                slider.cachedTransform.localScale = Vector3.one;

                // These tower types also get an area row, passed the fixed value 10 for all three
                // numbers.
                if (building is ArrowTower || building is AirDefence || building is CannonTower 
                    || building is FireTower || building is FireTower || building is InvisibleTower || building is Multirocket)
                {
                    slider = (_pool.Pop() as MPoolObject).GetComponent<SliderObject>();
                    slider.UpdateValue(10.0f, 10.0f, 10.0f, false, areaSprite, "buildinginfo.damagearea");
                    slider.cachedTransform.localScale = Vector3.one;
                }
                
                
            }

            // The headquarters always shows the upgrade button. Other buildings compare
            // neededHeadquarterLevel at building.level with the level of the first registered
            // headquarter.
            if (building is Headquarter)
            {
                upgradeButton.gameObject.SetActive(true);
                needUpgradehqText.gameObject.SetActive(false);
            }
            else
            {
                if (building.staticData.GetLevelsData(building.level).neededHeadquarterLevel <=
                    ElementRegistrator.Instance.activeBuilds[SceneBuilder.BuildingTypeID.Headquarter][0].level)
                {
                    upgradeButton.gameObject.SetActive(true);
                    needUpgradehqText.gameObject.SetActive(false);
                }
                else
                {
                    upgradeButton.gameObject.SetActive(false);
                    needUpgradehqText.gameObject.SetActive(true);
                    needUpgradehqText.text =
                        LanguageController.Instance.GetStringFormat("BuildingUpgrade.Warning",
                            building.staticData.GetLevelsData(building.level).neededHeadquarterLevel);
                }
            }
        }
    }
    
    /// <summary>
    /// The panel is closed before the request is sent, and lastShownBuilding is read after closing.
    /// Each server callback starts the local upgrade only when errorId is 0.
    /// </summary>
    public void UpgradeButtonPressed()
    {
        WindowsManager.findInstance.CloseBuildingUpgradePanel();
        
        var building = WindowsManager.findInstance.lastShownBuilding;
        
        if (WindowsManager.findInstance.lastShownBuilding is Trap)
        {
            SingletonMonoBehaviour<ClientServerManager>.Instance.StartUpgradeTrap(building as Trap, upgradeNetworkButton, (double finishTimestamp, int errorId) =>
            {
                if (errorId == 0)
                    ((Trap) building).StartUpgardeTrap(finishTimestamp);
            });
        }
        else
        {
            // For mines, the collect button is turned off before the request is sent, whatever the
            // server replies.
            if (WindowsManager.findInstance.lastShownBuilding.IsMine())
            {
                var mine = (Mine) WindowsManager.findInstance.lastShownBuilding;
                if (mine.buildingCollectButtons != null)
                {
                    mine.buildingCollectButtons.canShowButton = false;
                }
            }
            
            SingletonMonoBehaviour<ClientServerManager>.Instance.StartUpgradeBuilding(building, upgradeNetworkButton, (double finishTimestamp, int errorId) =>
            {
                if (errorId == 0)
                    building.StartUpgardeBuilding(finishTimestamp);
            });
        }
    }

    public void CloseWindow()
    {
        WindowsManager.findInstance.CloseBuildingUpgradePanel();
    }

    /// <summary>
    /// The preview camera is given the next level number, and its target texture becomes the
    /// building icon.
    /// </summary>
    private void OnEnable() 
    {
        CameraForUI.Instance.EnableCam(WindowsManager.findInstance.lastShownBuilding.level + 1);
        currentBuildingIcon.texture = CameraForUI.Instance.targetTexture;
    }

    /// <summary>
    /// Returns every slider row to the pool and hides the unlock entries, so the next
    /// LoadDataToDisplay starts empty. It then turns the preview camera off and calls
    /// ChangePosition last.
    /// </summary>
    private void OnDisable() 
    {
        _pool.FreePull();

        upgradeManager.HideAll();
        CameraForUI.Instance.DisableCam();
        upgradeManager.ChangePosition();
    }
}
