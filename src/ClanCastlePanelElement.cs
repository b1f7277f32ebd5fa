/*
 * Shows one donated-unit row of the clan castle panel: icon, research level, count and a remove
 * button that is hidden while visiting. Counts and housing come from UserData's clan castle unit
 * lists, with housing space found by a linear search of the static unit data. Initialize links the
 * row to BuildingClanCastleInfoPanelContent. Its RemoveUnit trims the list and may release this
 * row back to the pool. A spawn event of the same type schedules a delayed reload of the building
 * info window.
 */
using UnityEngine;

public class ClanCastlePanelElement : BuildingInfoPanelUnitElement 
{
    [SerializeField]
    private UnityEngine.UI.Text count;

    [SerializeField]
    private UnityEngine.UI.Image image;

    [SerializeField]
    private UnityEngine.UI.Image levelIcon;

    [SerializeField]
    private UnityEngine.UI.Text levelText;

    [SerializeField]
    public GameObject button;

    /// <summary>
    /// Housing space, not unit count; the owning panel releases the row when this drops to zero.
    /// </summary>
    public int wariorsCount = 0;
    public EUnitTypeID typeID;    

    [SerializeField] private NetworkButton deleteNetworkButton;

    private BuildingClanCastleInfoPanelContent clanCastlePanel;

    private void Awake()
    {
        UnitsSpawner.Instance.spawnedUnit += Instance_spawnedUnit;

        if(VisitManager.Instance.isVisiting)
        {
            button.SetActive(false);
        }
    }

    public override void SetInfo(EUnitTypeID unitTypeId)
    {
        typeID = unitTypeId;
        // A row reused from the pool takes the icon of its new type.
        image.sprite = UnitsSettings.Instance.GetSmallIcon(unitTypeId, UserData.isNinjaFaction);
        levelIcon.gameObject.SetActive(true);
        levelText.gameObject.SetActive(true);
        // The level is shown as plain digits, with no numeral conversion.
        levelText.text = (ResearcesManager.Instance.GetCurrentUnitLevel(typeID)).ToString();
    }

    private void Instance_spawnedUnit(EUnitTypeID obj)
    {
        if (obj == typeID)
        {
            // Deferred by a tenth of a second through Invoke by name, so UpdateAllInfo must keep
            // that exact name.
            this.Invoke("UpdateAllInfo", 0.1f);
        }
    }

    void OnEnable()
    {
        UpdateInfo();
    }

    public void Initialize(BuildingClanCastleInfoPanelContent clanCastlePanel)
    {
        this.clanCastlePanel = clanCastlePanel;
        Log.Simple("CampPanelElement::Initialize");
    }

    private void UpdateAllInfo()
    {
        ((BuildingInfoPanel)(WindowsManager.findInstance.buildingInfoWindow)).LoadDataToDisplay(WindowsManager.findInstance.lastShownBuilding);
        UpdateInfo();
    }

    public override void UpdateInfo()
    {
        wariorsCount = 0;
        UnitsStaticData st_data = null;
        // Linear search for the static entry whose id equals the type's number; st_data stays null
        // if none matches.
        for (int i = 0; i < StaticData.Instance.unitsStaticData.Count; i++)
        {
            if (StaticData.Instance.unitsStaticData[i].id == (int)typeID)
            {
                st_data = StaticData.Instance.unitsStaticData[i];
                break;
            }

        }

        if (UserData.Instance.clanCastleUnitsData.ContainsKey(typeID) && UserData.Instance.clanCastleUnitsData[typeID].Count > 0)
        {
            count.text = "x" + UserData.Instance.clanCastleUnitsData[typeID].Count;
            // For example, 3 donated units with housing space 2 give 6. When the list is missing
            // or empty, wariorsCount stays 0 and the count text keeps its old value.
            wariorsCount = UserData.Instance.clanCastleUnitsData[typeID].Count * st_data.housingSpace;
        }
    }

    public void Remove()
    {
        // Removal runs at once with no confirmation popup. Afterwards the building window is
        // reloaded and this row recounts, even if RemoveUnit has just returned it to the pool.
        clanCastlePanel.RemoveUnit(typeID, this.deleteNetworkButton);
        ((BuildingInfoPanel)(WindowsManager.findInstance.buildingInfoWindow)).LoadDataToDisplay(WindowsManager.findInstance.lastShownBuilding);
        UpdateInfo();
    }

    private void OnDestroy()
    {
        // Detaches from the spawner so its event no longer calls into a destroyed row.
        UnitsSpawner.Instance.spawnedUnit -= Instance_spawnedUnit;
    }
}
