/*
 * Models a resource generator that accrues gold or oil from the last collect time at a per-second
 * rate, capped at its capacity. While isLookingForResources is true, CountResources runs every
 * half second, adds boost output, and shows a collect button once more than 5% of capacity has
 * built up. TryCollectResources animates, notifies listeners and asks the server to collect,
 * keeping whatever would not fit in storage. The static Gold and Oil fields point to the last
 * enabled or started mine of each kind.
 */
using UnityEngine;

public class Mine : Building
{
    /// <summary>
    /// This serialized default holds until LoadStaticData replaces it with the level value. A
    /// positive gold rate makes this a gold mine; otherwise it is treated as oil.
    /// </summary>
    public int collectingGoldPerHour = 200;

	public int collectingOilPerHour;

	public int goldCapacity;
	public int blackOilCapacity;

	public bool isGoldMine {
		get { 
			return collectingGoldPerHour > 0; }
	}

    [SerializeField]
    Transform _cartAnimationParent;
    [SerializeField]
    GameObject _emtptyResourceGO;
    [SerializeField]
    GameObject _collectedResourceGO;

    [HideInInspector]
	public BuildingCollectButtons buildingCollectButtons;

	bool lookingForResources = true;

	public bool isLookingForResources {
		get { 
			return lookingForResources; }
		set { 
			lookingForResources = value;

			// Cancelling first keeps a single repeating schedule. A true value starts counting at
			// once and repeats every 0.5 s.
			CancelInvoke ("CountResources");

			if (value) {
				InvokeRepeating ("CountResources", 0, 0.5f);
			}
		}
	}

	public float collectedResource;

	/// <summary>
	/// Server timestamp of the last collect. 0 means none yet, and CountResources then seeds it
	/// with the current time.
	/// </summary>
	public double lastCollectTime;

	public GameObject m_goldAnimator;
	public GameObject m_oilAnimator;

	public float collectingGoldPerSecond;
	float collectingOilPerSecond;

	float lastCollectedResourcesResult;

	public BoostEffect PartBoostEffect;

	public static event System.Action<Building, float, Color> collectedEvent;

    public void AnimationCollect()
    {
		if (m_goldAnimator != null &&  m_goldAnimator.GetComponent<ParticleSystem> ())
        {		
			m_goldAnimator.GetComponent<ParticleSystem> ().Play ();
            m_goldAnimator.GetComponent<ParticleSystem>().playbackSpeed = ConstConfig.PARTICLE_EFFECT_SPEED;
            Sounds.Building_ResourceGems();
        }
		if (m_oilAnimator != null && m_oilAnimator.GetComponent<ParticleSystem>())
		{
			m_oilAnimator.GetComponent<ParticleSystem>().Play();
            m_oilAnimator.GetComponent<ParticleSystem>().playbackSpeed = ConstConfig.PARTICLE_EFFECT_SPEED;
            Sounds.Building_ResourceOil();
        }
    }

    public static Mine Gold;
	public static Mine Oil;

    void Start()
    {
		shadowNinjas.SetActive(faction == Faction.ninja);
		shadowPirates.SetActive(faction == Faction.pirate);

		LoadStaticData(typeId);
		base.Start();

		if(GameManagers.Instance.isBattle)
		{
			isLookingForResources = false;
		}

		if (isBeingBuild || isBeingUpgraded)
		{
			ShowBuildingProcessTexture();
			isLookingForResources = false;
		}else if(SceneBuilder.BuildBuilding.activeBuilding != this)
		{
			isLookingForResources = true;
            PlayAnimation();
		}

		if(lastCollectTime != 0)
		{
			// Restores what built up while offline: 3600 s at 200 per hour gives 200, capped at
			// goldCapacity. Start tests the per-second rate here, whereas OnEnable tests the
			// per-hour rate.
			double offlineTime = (UserData.Instance.serverTimestamp - lastCollectTime);

			if(collectingGoldPerSecond > 0)
			{
				Gold = this;
				collectedResource = (float)offlineTime * collectingGoldPerSecond;

				if(collectedResource > goldCapacity)
				{
					collectedResource = goldCapacity;
				}
			}
			else
			{
				Oil = this;
				collectedResource = (float)offlineTime * collectingOilPerSecond;

				if(collectedResource > blackOilCapacity)
				{
					collectedResource = blackOilCapacity;
				}
			}
		}
    }
    void OnEnable()
    {
		// OnEnable runs before Start, so this uses the serialized rate, not yet the static data.
		if(collectingGoldPerHour > 0)
		{
			Gold = this;
		}else
		{
			Oil = this;
		}

        // Boost visuals are polled once a second outside battle, and the polling is stopped in
        // OnDisable.
        if(!GameManagers.Instance.isBattle)
            InvokeRepeating("CheckBoostAnimation", 0f, 1f);
    }

    void OnDisable()
    {
        CancelInvoke("CheckBoostAnimation");
    }

    void CheckBoostAnimation()
    {
        if (PartBoostEffect != null)
        {
            PartBoostEffect.SetStateOfBoost(IsBoosted());
        }
    }

    void CountResources()
    {
        if (GameManagers.Instance.isBattle || Destroyed)
            return;

        if (isLookingForResources)
        {
            if(lastCollectTime == 0)
                lastCollectTime = UserData.Instance.serverTimestamp;

			double offlineTime = (UserData.Instance.serverTimestamp - lastCollectTime);

            float boostCollected = 0f;
            // Extra output is added for the part of the period before the boost end.
            if (lastCollectTime < BoostTimeEnd)
            {
                // The boosted span is the overlap of the elapsed time and the time from the last
                // collect to boost end, paid again at the base rate. At 1 per second, 100 s
                // elapsed and a boost ending 40 s after the last collect give 100 + 40 = 140
                // before the cap.
                double boostOffline = this.BoostTimeEnd - lastCollectTime;
                if (collectingGoldPerSecond > 0)
                {
                    boostCollected = (float)System.Math.Min(offlineTime, boostOffline) * collectingGoldPerSecond;
                }
                else
                {
                    boostCollected = (float)System.Math.Min(offlineTime, boostOffline) * collectingOilPerSecond;
                }
            }

            if (collectingGoldPerSecond > 0)
            {
                collectedResource = (float)offlineTime * collectingGoldPerSecond + boostCollected;
                if (collectedResource > goldCapacity)
                {
                    collectedResource = goldCapacity;
                }
            }
            else
            {
                collectedResource = (float)offlineTime * collectingOilPerSecond + boostCollected;
                if (collectedResource > blackOilCapacity)
                {
                    collectedResource = blackOilCapacity;
                }
            }
        }

        // The button appears above 5% of capacity, so above 50 for a capacity of 1000. The buttons
        // part is created the first time it is needed.
        if( collectingGoldPerHour > 0 && collectedResource / (float)goldCapacity > 0.05f )
        {
			if(buildingCollectButtons == null)
            {
                AddCollectButtons();
            }
			buildingCollectButtons.ShowGoldButton();
        }
        else if(collectingOilPerHour > 0 && collectedResource / (float)blackOilCapacity > 0.05f)
        {
			if(buildingCollectButtons == null)
            {
                AddCollectButtons();
            }
			buildingCollectButtons.ShowOilButton();
        }

		if(buildingCollectButtons != null)
		{
			// The red flag marks full storage and needs both the matching rate and the matching
			// building type.
			if(collectingGoldPerHour > 0 && BuildingType == SceneBuilder.BuildingTypeID.GoldMine)
            {
				buildingCollectButtons.SetGoldRed(UserData.Instance.CurrentGold >= UserData.Instance.TotalGold);
			}
			else if(collectingOilPerHour > 0 && BuildingType == SceneBuilder.BuildingTypeID.ElixirGenerator)
            {
				buildingCollectButtons.SetOilRed(UserData.Instance.CurrentBlackOil >= UserData.Instance.TotalBlackOil);
			}
		}
	}

    void LoadStaticData(int typeIp)
    {
        BuildingsStaticData research = StaticData.Instance.GetBuildingDataForId(typeId);

        if (research != null)
        {
            LoadStaticData(research);
            // Level data is zero-based, hence level - 1. Per-second rates divide the hourly value
            // by 3600, so 200 per hour is about 0.056 per second.
            collectingGoldPerHour = research.GetLevelsData(level - 1).collectingGoldPerHour;
            collectingGoldPerSecond = collectingGoldPerHour / 3600.0f;
            collectingOilPerHour = research.GetLevelsData(level - 1).collectingOilPerHour;
            collectingOilPerSecond = collectingOilPerHour / 3600.0f;
            goldCapacity = research.GetLevelsData(level - 1).capacityGold;
            blackOilCapacity = research.GetLevelsData(level - 1).capacityBlackOil;

        }
        else
        {
            Log.Simple("There is no static data for this typeId", "color=yellow");
        }

    }


    public override void FinishBuilding()
    {
        // Finishing construction starts accrual and marks the tutorial step for the resource kind.
        isLookingForResources = true;
        if (collectingGoldPerSecond > 0)
        {
            TutorialManager.Instance.SetKeyComplete("GoldMine_Building");
        }
        else
        {
            TutorialManager.Instance.SetKeyComplete("Essense_Building");
        }
    }

    public override void FinishUpgrade()
    {
        base.FinishUpgrade();

        LoadStaticData(typeId);
    }

    public void TryCollectResources()
    {
        if (collectingGoldPerHour > 0)
        {
            // The result is the part that does not fit in storage, floored at 0: with 500
            // collected and 800 of 1000 gold stored, 300 is left over. Animation and event fire
            // only if current plus leftover is below the total, so this example fires neither.
            lastCollectedResourcesResult = collectedResource - (UserData.Instance.TotalGold - UserData.Instance.CurrentGold);
            if (lastCollectedResourcesResult < 0)
                lastCollectedResourcesResult = 0;
            if (UserData.Instance.CurrentGold + lastCollectedResourcesResult < UserData.Instance.TotalGold)
            {
                AnimationCollect();
                collectedEvent(this, (int)collectedResource, Color.yellow);
            }
        }
        else
        {
			lastCollectedResourcesResult = collectedResource - (UserData.Instance.TotalBlackOil -  UserData.Instance.CurrentBlackOil);
            if (lastCollectedResourcesResult < 0)
                lastCollectedResourcesResult = 0;
            if (UserData.Instance.CurrentBlackOil + lastCollectedResourcesResult < UserData.Instance.TotalBlackOil)
            {
                AnimationCollect();
                collectedEvent(this, (int)collectedResource, new Color(255, 0, 190));
            }
        }

        // On success the collect buttons are removed and the leftover becomes the new collected
        // amount. On error only a log is written and the amount stays.
        ClientServerManager.Instance.CollectResource(this, (int errorId) =>
        {
            if (errorId == 0)
            {
                RemoveCollectButtons();

                if (BottomButtonsManager.Instance != null)
                {
                    BottomButtonsManager.Instance.HideCollectButton();
                }
                collectedResource = lastCollectedResourcesResult;
            }
            else
            {
                Log.Error("TryCollectResources error");
            }
        });
    }

    void AddCollectButtons()
    {
		if(GameManagers.Instance.isBattle) return;
        // Attaches the collect buttons part under the building's parts transform and links it back
        // to this mine. The empty-resource visual is hidden only for gold mines.
        buildingCollectButtons = BuildingsPartsCollection.AddPartToBuilding(BuildingPart.CollectButtons, _partsTransformOfBuild) as BuildingCollectButtons;

        buildingCollectButtons.parentMine = this;

        if (isGoldMine && _emtptyResourceGO != null)
        {
            _emtptyResourceGO.SetActive(false);
        }

        if (_collectedResourceGO != null)
        {
            _collectedResourceGO.SetActive(true);
        }
    }

    public void RemoveCollectButtons()
    {
        if (buildingCollectButtons != null)
        {
            buildingCollectButtons.Free();
            // Clearing the reference lets CountResources create the part again when the threshold
            // is next crossed. The empty visual is restored unless an upgrade is running.
            buildingCollectButtons = null;
        }

        if (_emtptyResourceGO != null && !isBeingUpgraded)
        {
            _emtptyResourceGO.SetActive(true);
        }

        if (_collectedResourceGO != null)
        {
            _collectedResourceGO.SetActive(false);
        }
    }

    public override void StartUpgardeBuilding(double _finishTimestamp)
    {
        base.StartUpgardeBuilding(_finishTimestamp);

        RemoveCollectButtons();
    }

    public override void ShowDestroyedInWarTexture()
    {
        base.ShowDestroyedInWarTexture();
        // A destroyed mine hides its visuals and buttons and stops its animation. CountResources
        // separately skips destroyed mines.
        this.buildingVisuals.gameObject.SetActive(false);
        RemoveCollectButtons();
        StopAnimation();
    }
}
