/*
 * Sets up the army camp. It takes totalUnitsCapacity from the static data for its current level,
 * loading it before base.Start and again on Initialize and after every upgrade. It places the
 * faction flag for that level whenever textures are set up.
 */
using UnityEngine;

public class Camp : Building
{
    [SerializeField]           private GameObject             flagAnimation;
    [SerializeField]           private BuildingLevelPosition  _flagPosition;
    
    [HideInInspector]
    public int                  totalUnitsCapacity;
    [HideInInspector]
    public int                  currentUnitsCapacity;

    public Vector3 minPhysicalSize;
    public Vector3 maxPhysicalSize;

    /// <summary>
    /// Set in Start, so it points to the camp that started last.
    /// </summary>
    public static Camp I;

    private void Start()
    {
        I = this;

        shadowNinjas.SetActive(faction == Faction.ninja);
        shadowPirates.SetActive(faction == Faction.pirate);

        LoadStaticData(typeId);
        base.Start();

        if (isBeingBuild) ShowBuildingProcessTexture();

        PlayAnimation();
    }

    public override void Initialize()
    {
        base.Initialize();
        LoadStaticData(typeId);
    }

    protected override void TexturesInit()
    {
        base.TexturesInit();

        // The flag shows only for pirates at level 7 or higher.
        flagAnimation.SetActive(faction == Faction.pirate && (level >= 7));
        // The flag position table is indexed from zero, so level 1 uses entry 0.
        flagAnimation.transform.localPosition = _flagPosition.GetPositionForLevel(level - 1);
    }

    public void LoadStaticData(int typeIp)
    {
        BuildingsStaticData dataForId = StaticData.Instance.GetBuildingDataForId(typeId);
        if (dataForId != null)
        {
            LoadStaticData(dataForId);
            // Read as stored, with no fallback, so a level entry of 0 gives a capacity of 0.
            totalUnitsCapacity = dataForId.GetLevelsData(level - 1).totalUnitsCapacity;
        }
        else Log.Simple ("There is no static data for this typeId", "color=yellow");
    }

    public override void FinishBuilding()
    {
        TutorialManager.Instance.SetKeyComplete("SelectCamp");
        TutorialManager.Instance.SetKeyComplete("Camp_Building");
    }

    public override void FinishUpgrade()
    {
        base.FinishUpgrade();
        LoadStaticData(typeId);
    }
}
