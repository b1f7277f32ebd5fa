/*
 * Shows one panel row for a unit type: its icon, research level, active count and a remove button.
 * The count and housing total come from ElementRegistrator's active unit lists. A spawn event for
 * the same type schedules a delayed reload of the whole building info window. Removing goes
 * through a yes/no popup and then hands off to the panel content stored by Initialize, which must
 * be called before Remove. Awake subscribes to the spawner's event and OnDestroy unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;

public class CampPanelElement : BuildingInfoPanelUnitElement {

    [SerializeField]
    private Text count;

    [SerializeField]
    private Image image;

    [SerializeField]
    private Image levelIcon;

    [SerializeField]
    private Text levelText;

    [SerializeField]
    private GameObject removeButton;

    /// <summary>
    /// Housing space used by this type's active units, not the number of units; recomputed by
    /// UpdateInfo.
    /// </summary>
    public int wariorsCount = 0;
    public EUnitTypeID typeID;

    [SerializeField] private NetworkButton deleteNetworkButton;

    /// <summary>
    /// Panel content that carries out removal; null until Initialize runs.
    /// </summary>
    private BuildingInfoPanelContent campPanel;

    private void Awake()
    {
        UnitsSpawner.Instance.spawnedUnit += Instance_spawnedUnit;

        // While visiting, the remove button is hidden, and Remove itself also does nothing.
        if (VisitManager.Instance.isVisiting)
        {
            removeButton.SetActive(false);
        }
    }

    public override void SetInfo(EUnitTypeID unitTypeId)
    {
        typeID = unitTypeId;
        image.sprite = UnitsSettings.Instance.GetSmallIcon(unitTypeId, UserData.isNinjaFaction);
        levelIcon.gameObject.SetActive(true);
        levelText.gameObject.SetActive(true);
        // The level number is converted to a string and passed through LanguageController's
        // numeral conversion before display.
        levelText.text = LanguageController.GetArabicIndicNumerals (ResearcesManager.Instance.GetCurrentUnitLevel (typeID).ToString());
    }

    private void Instance_spawnedUnit(EUnitTypeID obj)
    {
        if (obj == typeID)
        {
            // The reload is deferred by a tenth of a second through Invoke by method name, so
            // UpdateAllInfo must keep that exact name.
            this.Invoke("UpdateAllInfo", 0.1f);
        }
    }

    void OnEnable()
    {
        UpdateInfo();
    }

    public void Initialize(BuildingInfoPanelContent campPanel)
    {
        this.campPanel = campPanel;
    }

    private void UpdateAllInfo()
    {
        ((BuildingInfoPanel)(WindowsManager.findInstance.buildingInfoWindow)).LoadDataToDisplay(WindowsManager.findInstance.lastShownBuilding);
        UpdateInfo();
    }

    public override void UpdateInfo()
    {
        // Reset first so a type with no active units reports zero housing; in that case the count
        // text keeps its previous value.
        wariorsCount = 0;
        if(ElementRegistrator.Instance.activeUnits.ContainsKey(typeID) && ElementRegistrator.Instance.activeUnits[typeID].Count > 0)
        {
            Utility.SetValueText(count, LanguageController.Instance.GetStringFormat("x.value", ElementRegistrator.Instance.activeUnits[typeID].Count));
            
            // Housing is the unit count times the first active unit's housing space, so 4 units of
            // space 2 give 8. All units of one type are taken to share that value.
            wariorsCount = ElementRegistrator.Instance.activeUnits[typeID].Count * ElementRegistrator.Instance.activeUnits[typeID][0].UnitData.UnitStaticDataInfo.housingSpace;
        }
    }

    public void Remove()
    {
        // Removal is blocked while visiting or during the tutorial.
        if (VisitManager.Instance.isVisiting == false && !TutorialManager.Instance.isTutorial())
        {
            // The name key is "units.name." plus the type's number, with ".pirate" appended unless
            // the player is on the ninja faction.
            string unitName = LanguageController.Instance.GetString("units.name." + ((int)typeID) + ((UserData.isNinjaFaction)? string.Empty : ".pirate"));
            
            WindowsManager.findInstance.OpenPopupWindow("Title",
                LanguageController.Instance.GetString("Popup.AreYouSureToDeleteUnits.1")
                + " " + unitName + " "
                + LanguageController.Instance.GetString("Popup.AreYouSureToDeleteUnits.2") + "?",
                false,
                PopUpWindow.TypePopup.YesNo,
                (buttonCallback, popUpWindow) =>
            {
                // On yes, the panel removes a unit and the window and row are refreshed. On no,
                // the popup window is closed. Every answer ends by closing the buy popup.
                if (buttonCallback == WindowsManager.ButtonType.yes)
                {
                    campPanel.RemoveUnit(typeID, this.deleteNetworkButton);
                    ((BuildingInfoPanel)(WindowsManager.findInstance.buildingInfoWindow)).LoadDataToDisplay(WindowsManager.findInstance.lastShownBuilding);
                    UpdateInfo();
                }
                else if (buttonCallback == WindowsManager.ButtonType.no)
                {
                    WindowsManager.findInstance.ClosePopupWindow();
                }
                WindowsManager.findInstance.CloseBuyPopupWindow();
            });
        }
    }

    private void OnDestroy()
    {
        // Detaches from the spawner so its event no longer calls into a destroyed row.
        UnitsSpawner.Instance.spawnedUnit -= Instance_spawnedUnit;
    }
}
