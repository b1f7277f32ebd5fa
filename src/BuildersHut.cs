/// <summary>
/// Sets up a builder's hut. It shows the shadow for its faction, loads the static data for its
/// type, and shows the construction texture while it is being built. Outside battle and the editor,
/// it registers with WorkerHandler. Finishing construction marks a tutorial key and adds the build
/// effect. Finishing an upgrade reloads the static data and adds the same effect.
/// </summary>
public class BuildersHut : Building
{
    public int WorkerID;

    void Start()
    {
        shadowNinjas.SetActive(faction == Faction.ninja);
        shadowPirates.SetActive(faction == Faction.pirate);

        LoadStaticData(typeId);
        base.Start();

        if (isBeingBuild)   ShowBuildingProcessTexture();
		if (!GameManagers.Instance.isBattle && !GameManagers.Instance.isEditor)  WorkerHandler.Instance.SetWorkerHut(this);
    }

    private void LoadStaticData(int typeIp)
    {
        BuildingsStaticData dataForId = StaticData.Instance.GetBuildingDataForId(typeId);
        if (dataForId != null)
        {
            LoadStaticData(dataForId);
        }
        else Log.Simple ("There is no static data for this typeId", "color=yellow");
    }

    public override void FinishBuilding()
    {
        TutorialManager.Instance.SetKeyComplete("Carpner_BuildingComplete");

        AddBuildUpgradeEffect();
    }

    public override void FinishUpgrade()
    {
        base.FinishUpgrade();
        LoadStaticData(typeId);
        
        AddBuildUpgradeEffect();
    }
}
