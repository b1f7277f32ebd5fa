/*
 * Storage building that shows a fill-state texture for its stored amount against its capacity.
 * Capacity comes from the current level's static data, using gold capacity first and black oil
 * when gold is zero, and it is reloaded after upgrades. Black oil storages also animate when above
 * the lowest state.
 */
using UnityEngine;

/// <summary>
/// Component for buildings, which can store some resource.
/// </summary>
public class Storage : Building
{
    [SerializeField]
    Transform animationParent;

    public enum StorageType
    {
        gold,
        blackOil,
        other
    }
    public StorageType storageType;

    [HideInInspector]
    public int capacity = 0;//it will get value from Static Data loading

    [HideInInspector]
    public int storedResource; //it will get value from Data loading

    public void UpdateStoredResourcesTextures()
    {
        // The ratio is capped at 1. Without a level texture, the state index stays 0.
        float percent = (float)storedResource / capacity;
        if (percent >= 1)
        {
            percent = 1;
        }
        int index = 0;
        if (_buildingVisuals && _buildingVisuals.currentLevelTexture != null)
        {
            index = StoragePercentageToIndex(percent);
            (_buildingVisuals.currentLevelTexture as StorageLevelTextureInterface).SetState(index);
        }
        if (storageType == StorageType.blackOil)
        {
            // The animation is stopped and restarted only for a non-zero state.
            StopAnimation();
            if (index > 0)
            {
                PlayAnimation();
            }
        }
    }

    private void Start()
    {
        shadowNinjas.SetActive(faction == Faction.ninja);
        shadowPirates.SetActive(faction == Faction.pirate);

        // Static data is loaded first, so capacity is set before the first texture update.
        LoadStaticData(typeId);
        base.Start();
        if (isBeingBuild)
        {
            ShowBuildingProcessTexture();
        }
        UpdateStoredResourcesTextures();
    }

    private int StoragePercentageToIndex(float percentage)
    {
        int statesCount = (buildingVisuals.currentLevelTexture as StorageLevelTextureInterface).GetStatesCount();
        // With n states the step is 1/(n+1). For n = 3 the step is 0.25: 20 percent gives state 0,
        // 60 percent gives 2, and full gives 4, which is clamped to 2.
        float step = 1f/(statesCount + 1);
        //second index(second state) start at second step
        int index = (int)Mathf.Floor(percentage / step);
        if (index > statesCount-1)
        {
            index = statesCount-1;
        }
        return index;
    }

    private void LoadStaticData(int typeIp)
    {
        BuildingsStaticData data = SingletonMonoBehaviour<StaticData>.Instance.GetBuildingDataForId(typeId);
        if (data != null)
        {
            LoadStaticData(data);

            // Levels count from 1, so level 1 reads entry 0.
            capacity = data.GetLevelsData(level - 1).capacityGold;
            if (capacity == 0)
            {
                capacity = data.GetLevelsData(level - 1).capacityBlackOil;
            }
        }
        else
        {
            Log.Simple("There is no static data for this typeId", "color=yellow");
        }
    }

    public override void FinishBuilding()
    {
        ResourceDestributor.Instance.UpdateAllStorageData();
    }

    public override void FinishUpgrade()
    {
        base.FinishUpgrade();
        // Reloading after the base upgrade picks up the new level's capacity before the storage
        // data is refreshed.
        LoadStaticData(typeId);
        ResourceDestributor.Instance.UpdateAllStorageData();
    }

    public GameObject m_goldAnimator;
    public GameObject m_oilAnimator;

    public void ShowGoldEffect()
    {
        // The effect plays only if the object has a ParticleSystem; its speed is set just after
        // Play.
        if (m_goldAnimator != null && m_goldAnimator.GetComponent<ParticleSystem>() != null)
        {
            m_goldAnimator.GetComponent<ParticleSystem>().Play();
            m_goldAnimator.GetComponent<ParticleSystem>().playbackSpeed = ConstConfig.PARTICLE_EFFECT_SPEED;
            Sounds.Building_ResourceGems();
        }
    }

    public void ShowEssenceEffect()
    {
        if (m_oilAnimator != null && m_oilAnimator.GetComponent<ParticleSystem>() != null)
        {
            m_oilAnimator.GetComponent<ParticleSystem>().Play();
            m_oilAnimator.GetComponent<ParticleSystem>().playbackSpeed = ConstConfig.PARTICLE_EFFECT_SPEED;
            Sounds.Building_ResourceOil();
        }
    }
}
