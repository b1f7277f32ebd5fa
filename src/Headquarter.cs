/*
 * Sets up the headquarters. On start and after each upgrade, it loads the gold and oil capacities
 * for the current level from static data into totalGold and totalOil. It keeps a pirate flag that
 * is shown at start, placed for the level whenever textures are set up, and hidden once the
 * building is destroyed in war. ShowGoldEffect and ShowEssenceEffect play a resource particle
 * burst and sound, and do nothing when the animator object or its ParticleSystem is missing.
 */
using UnityEngine;

public class Headquarter : Building
{
    [SerializeField]           private GameObject             flagAnimation;
    [SerializeField]           private BuildingLevelPosition  _flagPosition;
    
    [HideInInspector]
    public int                  currentGold;
    [HideInInspector]
    public int                  extraGold;
    [HideInInspector]
    public int                  totalGold;
    [HideInInspector]
    public int                  currentOil;
    [HideInInspector]
    public int                  extraOil;
    [HideInInspector]
    public int                  totalOil;

	public GameObject m_goldAnimator; 
	public GameObject m_oilAnimator; 

    private void Start()
    {
        LoadStaticData(typeId);
        base.Start();

        if (isBeingBuild) ShowBuildingProcessTexture();

        shadowNinjas.SetActive(faction == Faction.ninja);
        shadowPirates.SetActive(faction == Faction.pirate);

        // The flag is shown only for the pirate faction.
        flagAnimation.SetActive(faction == Faction.pirate);
    }

    protected override void TexturesInit()
    {
        base.TexturesInit();
        // The position table is indexed from zero, so level 1 uses entry 0.
        flagAnimation.transform.localPosition = _flagPosition.GetPositionForLevel(level - 1);
    }

    void LoadStaticData(int typeIp)
    {
        BuildingsStaticData dataForId = StaticData.Instance.GetBuildingDataForId(typeId);
        if (dataForId != null)
        {
            LoadStaticData(dataForId);

            // Level data is indexed from zero, so level 3 reads entry 2 for both capacities.
            totalGold = dataForId.GetLevelsData(level - 1).capacityGold;
            totalOil = dataForId.GetLevelsData(level - 1).capacityBlackOil;
        }
        else Log.Simple ("There is no static data for this typeId", "color=yellow");
    }

    public override void FinishUpgrade()
    {
        base.FinishUpgrade();
        // The shared headquarters level counter goes up by one on each finished upgrade, before
        // the static data is reloaded.
        UserData.Instance.headquarterLevel ++;
        LoadStaticData(typeId);
    }

	public void ShowGoldEffect()
	{
		if (m_goldAnimator != null && m_goldAnimator.GetComponent<ParticleSystem>() != null)
		{
			m_goldAnimator.GetComponent<ParticleSystem>().Play();
			// The speed is set after Play on each call, so each burst runs at the configured rate.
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

    public override void ShowDestroyedInWarTexture()
    {
        // The flag is hidden before the base destroyed texture is applied.
        if (faction == Faction.pirate && flagAnimation != null && flagAnimation.activeSelf)
        {
            flagAnimation.SetActive(false);
        }
        base.ShowDestroyedInWarTexture();
    }

    private void Update()
    {
        // The flag is checked every frame, so it is hidden even if the building became destroyed
        // some other way than ShowDestroyedInWarTexture.
        if (Destroyed && faction == Faction.pirate && flagAnimation != null && flagAnimation.activeSelf)
        {
            flagAnimation.SetActive(false);
        }
        base.Update();
    }
}
