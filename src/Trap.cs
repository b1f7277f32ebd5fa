/*
 * Base trap, built on Building. Outside battle it handles the armed state, rearm requests with
 * their icon, and server calls for moving and upgrading. It also shows a range circle while
 * selected. In battle a BaseTrapAI is attached, and TriggerTarget records the target and calls the
 * virtual Activate. Subclasses override Activate, Explode, ApplyDamage and the effect positions.
 * Start loads per-level damage and radii from static data. StartAppearing begins an alpha fade
 * that FixedUpdate advances.
 */
using UnityEngine;
using System;
using Bundles;
using static SceneBuilder;
using AI;

public class Trap : Building
{
	public TrapTypeID VisualTrapID;
	[SerializeField] protected EffectBase _showEffect;
	[SerializeField] protected EffectBase _actionEffect;
	[SerializeField] protected GameObject shadowGO;

	public string maskName;
	/// <summary>
	/// Layer index resolved from maskName in Awake; damage queries shift it into a one-layer mask.
	/// </summary>
	protected int layerForAction;
	public AttackingType targetType;
	protected Warrior targetWarrior;
	[HideInInspector] public StaticData.TrapStaticData trapStaticData;
 
	/// <summary>
	/// Set while a rearm request is pending so repeated presses send nothing.
	/// </summary>
	private bool blockForRearm;
	public bool isArmed { get; private set; }
	public float damage { get; protected set; }
	public float damageRadius { get; protected set; }
	public float activateRadius { get; protected set;  }

	private RearmIcon _rearmIcon;
	/// <summary>
	/// Icon creation is deferred: the flag is consumed in OnSetTexture, which builds the icon.
	/// </summary>
	private bool _needShowRearmIcon;

	[HideInInspector] public TrapState state;

    private BuildingRangeCircle _trapRangeCircle;
    protected bool _isAppearing = false;
    protected float _currentAppearTime = 0;
    /// <summary>
    /// Fade duration, taken from the config in Start.
    /// </summary>
    protected float _appearTime;


    public override object TexturesBundleType
    {
        get
        {
            return VisualTrapID;
        }
    }

    /// <summary>
    /// Only sets the flag; the icon appears on the next OnSetTexture.
    /// </summary>
    public void ShowRearmIcon()
	{
		_needShowRearmIcon = true;
	}

	public void HideRearmIcon()
	{
		_needShowRearmIcon = false;
		if (_rearmIcon != null)
		{
			_rearmIcon.Free();
			_rearmIcon = null;
		}
	}

	private void Awake()
	{
		// Layer and armed state are set before the base Awake runs.
		layerForAction = LayerMask.NameToLayer(maskName);
		SetArmedState(true);
		base.Awake();
	}

    protected void Start()
    {
        blockForRearm = false;
        // Static data is loaded before the base Start runs.
        this.LoadStaticData(typeId);

		base.Start();

		// A nonzero finish timestamp means an upgrade is in progress, so the upgrade state and
		// worker are restored.
		if (serverFinishUpgradeTimestamp != 0)
		{
			isBeingUpgraded = true;
			lastSelectedAction = SelectedAction.upgrade;

			// Indexed with level, not level - 1 as in LoadStaticData; the start is the finish
			// minus the total, e.g. finish 1000 with building time 300 gives 700.
			totalUpgradingTime = (float)trapStaticData.GetLevelsData(level).buildingTime;
			startUpgradingTimeStamp = serverFinishUpgradeTimestamp - totalUpgradingTime;
            SingletonMonoBehaviour<WorkerHandler>.Instance.AttachToBuilding(this);
            ShowConstructionFence();
        }

        PlayAnimation();

        _appearTime = ConstConfig.TRAP_APPEAR_TIME;

        // In battle or while visiting, the trap and its shadow stay hidden until a subclass makes
        // them appear.
        if (SingletonMonoBehaviour<GameManagers>.Instance.isBattle
            || SingletonMonoBehaviour<VisitManager>.Instance.isVisiting)
        {
            buildingVisuals.DisableAllTextures();
            shadowGO.SetActive(false);
            return;
        }
    }

    public void FixedUpdate()
    {
        if (_isAppearing)
        {
            _currentAppearTime += Time.fixedDeltaTime;
            // Alpha is the elapsed share of the appear time, clamped at 1; with 0.5 s appear time,
            // 0.25 s gives alpha 0.5.
            float val = _currentAppearTime / _appearTime;
            if (val >= 1)
            {
                val = 1;
                _isAppearing = false;
            }
            _buildingVisuals.SetAlpha(val);
        }
    }

    private void LoadStaticData(int typeId)
    {
        StaticData.TrapStaticData sData = SingletonMonoBehaviour<StaticData>.Instance.GetTrapDataForId(typeId);
        if (sData != null)
        {
            this.trapStaticData = sData;
            this.title = SingletonMonoBehaviour<LanguageController>.Instance.GetString("Trap." + sData.id);

            // Stats come from the entry for level minus one.
            StaticData.TrapLevelStaticData levelsData = sData.GetLevelsData(this.level - 1);
            this.damage = levelsData.damage;
            this.damageRadius = levelsData.damageRadius;
            this.activateRadius = levelsData.activateRadius;
            title= SingletonMonoBehaviour<LanguageController>.Instance.GetString("Trap." + sData.id);
        }
        else
        {
            Log.Simple("There is no static data for this typeId", "color=yellow");
        }
    }

    /// <summary>
    /// Outside battle, disarming queues the rearm icon and arming removes an existing one. In
    /// battle, only the armed-to-disarmed change is reported to the server, with an empty callback.
    /// The flag and state are set in both cases.
    /// </summary>
    public void SetArmedState(bool newState)
    {
        if (!SingletonMonoBehaviour<GameManagers>.Instance.isBattle)
        {
            if (newState == false)
            {
                this.ShowRearmIcon();
            }
            else if (_rearmIcon != null)
            {
                HideRearmIcon();
            }
        }
        else
        {
            if (isArmed && newState == false)
            {
                SingletonMonoBehaviour<ClientServerManager>.Instance.FightRemoveTrap(
                    SingletonMonoBehaviour<WarController>.Instance.warEnemyData.id, id, (int errorId) => { });
            }
        }
        this.isArmed = newState;
        this.state = newState ? TrapState.ARMED : TrapState.REMOVED;

	}

	public void ReArm(NetworkButton rearmButton)
	{
		// Ignored while armed or while a request is pending; on success the trap arms, hides the
		// button and runs the subclass hook, and the block is released whatever the result.
		if (!isArmed && !blockForRearm)
		{
			Sounds.UiPositiveClick();
			this.blockForRearm = true;
			SingletonMonoBehaviour<ClientServerManager>.Instance.RearmTrap(this, rearmButton, (int errorId) => {
				if (errorId == 0)
				{
					this.SetArmedState(true);
					BottomButtonsManager.Instance.HideReArmButton();
					ReArmComplited();
				}
				blockForRearm = false;
			});
		}
	}

	protected virtual void ReArmComplited()
	{
	}

	public override void SaveBuildingPositionOnServer()
	{
		// No move is sent for the building currently being placed.
		if (!this.Equals(BuildBuilding.activeBuilding))
		{
			SingletonMonoBehaviour<ClientServerManager>.Instance.MoveTrap(this.id, this.lastPosition, (int errorId) => {
				if (errorId == 0)
				{
					Log.Simple("New position saved");
				}
				else
				{
					Log.Error("SaveBuildingPosition error");
				}
			});
		}
	}

	public override void TryFinishUpgradingBuilding()
	{
		// Cleared before the server replies, so no second finish attempt starts meanwhile.
		this.isBeingUpgraded = false;
		SingletonMonoBehaviour<ClientServerManager>.Instance.FinishUpgradeTrap(this.id, (int errorId) =>
		{
			if (errorId == 0)
			{
				this.buildingState = BuildingState.Idle;
				this.isBeingUpgraded = false;
				this.FinishUpgradeBuilding();
			}
			else
			{
				Log.Error("Upgrading error");
				// On this error id a ping is sent, and the upgrade flag is set again only if the
				// ping succeeds.
				if (errorId == 209)
				{
					SingletonMonoBehaviour<ClientServerManager>.Instance.Ping((int pingErrorId) =>
					{
						if (pingErrorId == 0)
						{
							isBeingUpgraded = true;
						}
					});
				}
			}
		});
	}

	public void StartUpgardeTrap(double upgradeTime)
	{
		this.buildingState = BuildingState.Build;
		this.isBeingUpgraded = true;
		lastSelectedAction = SelectedAction.upgrade;

		// Start time is the current server time, and the duration is the building time of the
		// entry at index level.
		totalUpgradingTime = (float)trapStaticData.GetLevelsData(level).buildingTime;
		startUpgradingTimeStamp = SingletonMonoBehaviour<UserData>.Instance.serverTimestamp;
        SingletonMonoBehaviour<WorkerHandler>.Instance.AttachToBuilding(this);

        this.GenerateStartUpgradeBuilding();
		StartCoroutine(UpdateTitleOverBuilding());
        ShowConstructionFence();
    }

	protected override void InitAI()
    {
        // The AI component exists only in battle.
        if (SingletonMonoBehaviour<GameManagers>.Instance.isBattle)
        {
            this.buildingAI = gameObject.AddComponent<BaseTrapAI>();
            this.buildingAI.Init(this);
        }
    }

    protected virtual void Activate()
	{
		if (_showEffect != null)
		{
			// The default activation spawns the show effect at GetShowPosition.
			var effect = EffectPool.SpawnEffect(_showEffect);
			effect.InitData(GetShowPosition());
		}
	}

	protected virtual void Explode()
	{
		if (_actionEffect != null)
		{
			var effect = EffectPool.SpawnEffect(_actionEffect);
			effect.InitData(GetExplosionPosition());
		}
	}

	protected virtual Vector3 GetShowPosition()
	{
		return VisualParts.MainTextureCenter;
	}

	protected virtual Vector3 GetExplosionPosition()
	{
		return VisualParts.MainTextureCenter;
	}
  
	public virtual void TriggerTarget(Warrior target)
	{
		// The target is stored for single-target damage when there is no damage radius.
		this.state = TrapState.TRIGGER;
		this.targetWarrior = target;
		this.Activate();
	}

	protected virtual void ApplyDamage()
	{
        DamageData dmg = new DamageData();
		dmg.damage = damage;
		dmg.damageAoe = damageRadius;
		dmg.attacker = this;
        dmg.type = DamageData.DAMAGE_TYPE.TRAP;

		// With a positive radius every valid warrior on the action layer inside the sphere is hit
		// with the same damage object; otherwise only the stored target is.
		if (damageRadius > 0)
		{
			Collider[] coll = Physics.OverlapSphere(centerPosition, damageRadius, 1 << layerForAction);
			for (int i = 0; i < coll.Length; i++)
			{
				Warrior warrior = coll[i].GetComponentInChildren<Warrior>();
				if (warrior && IsValidTarget(warrior))
				{
					warrior.GotHit(dmg);
				}
			}
		}
		else if (targetWarrior)
		{
			targetWarrior.GotHit(dmg);
		}
	}

	public bool IsValidTarget(Warrior warrior)
    {
        // Units with any attachment are never valid targets.
        if (warrior.UnitAttachment != EUnitAttachment.None)
        {
            return false;
        }
		if (targetType == AttackingType.gorundAndAir)
		{
			return true;
		}
		else if (targetType == AttackingType.ground && warrior.PathFinderControl.walkType == PathFinderController.WalkType.OnGround)
		{
			return true;
		}
		else if (targetType == AttackingType.air && warrior.PathFinderControl.walkType == PathFinderController.WalkType.Flying)
		{
			return true;
		}
		return false;
	}

    protected override void ShowSelectionArrows()
    {
        base.ShowSelectionArrows();
        // The range circle is created once per selection and sized by the activation radius;
        // HideSelectionArrows frees it.
        if (_trapRangeCircle == null)
        {
            _trapRangeCircle = BuildingsPartsCollection.AddPartToBuilding(BuildingPart.RangeCirclePrefab, _partsTransformOfBuild) as BuildingRangeCircle;
            _trapRangeCircle.SetSize(size, activateRadius, 0f);
        }
    }
    public override void HideSelectionArrows()
    {
        base.HideSelectionArrows();
        if (_trapRangeCircle != null)
        {
            _trapRangeCircle.Free();
            _trapRangeCircle = null;
        }
    }

    protected void StartAppearing()
    {
        _isAppearing = true;
        _currentAppearTime = 0;
    }

    public override void FinishBuilding()
	{
		// The build effect is skipped in editor mode.
		if (!SingletonMonoBehaviour<GameManagers>.Instance.isEditor)
		{
			AddBuildUpgradeEffect();
		}
    }

    public override void OnSetTexture()
	{
        base.OnSetTexture();
        // Creates the icon requested by ShowRearmIcon once a texture is set, then clears the
        // request.
        if (_needShowRearmIcon && _rearmIcon == null)
        {
            _rearmIcon = BuildingsPartsCollection.AddPartToBuilding(BuildingPart.RearmIcon, _partsTransformOfBuild) as RearmIcon;
			_rearmIcon.InitData(_partsTransformOfBuild, TopOfTexture);
			_needShowRearmIcon = false;
        }
	}

	public override string GetProductName(int levelCorrection = 0)
    {
		// Falls back to the word Trap without static data; level 2 with correction 1 gives the
		// title followed by 3.
		string trapName = (this.trapStaticData != null) ? this.trapStaticData.title.ToString() : "Trap";
        return trapName + " " + ((this.level + levelCorrection).ToString());
	}
}
