/*
 * Runs the lifecycle of one placed building on the isometric map: construction and upgrade timers,
 * server confirmation, selection handling, and battle damage with its destroyed and restore
 * visuals. Start reads the server finish timestamps to decide whether the building resumes
 * building, resumes upgrading, or is idle, then creates its collider, AI, textures, bounds and
 * ground. Each frame, Update compares server time with a stored start timestamp to drive the
 * timebar, and asks the server to finish once the elapsed time reaches the total. Static events
 * announce each lifecycle step. ElementRegistrator keeps separate lists for finished and
 * unfinished buildings, and the finish paths move the building between them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base component for every map building. Subclasses change behaviour through virtual hooks such as
/// InitAI, FinishBuilding, FinishUpgrade and DestroyedInWar, and the base class tests the concrete
/// type with "is" checks.
/// </summary>
public class Building : IsometricObject, IVisualComponent, IWarObject
{
	public bool IsBundleTexture;
	public GameObject arrow;
	[HideInInspector]
	public Building.Faction faction;
	public SceneBuilder.BuildingTypeID BuildingType;
	[HideInInspector]
	public int level;
	[HideInInspector]
	public string title;
	[HideInInspector]
	public int id;
	[HideInInspector]
	public int typeId;
	/// <summary>
	/// Current hit points. LoadStaticData fills it, and GotHit keeps it clamped between 0 and
	/// totalHealth.
	/// </summary>
	[HideInInspector]
	public float health;
	[HideInInspector]
	public float totalHealth;
	[SerializeField]
	protected BuildingVisuals _buildingVisuals;
	[HideInInspector]
	public bool isBeingUpgraded;
	[HideInInspector]
	public bool isShouldBeenDisplayedPointer;
	[HideInInspector]
	public float currentBuildingTime;
	[HideInInspector]
	public float totalBuildingTime;
	/// <summary>
	/// Absolute server time at which construction ends. A non-zero value when Start runs means the
	/// building was loaded while still under construction.
	/// </summary>
	[HideInInspector]
	public double serverFinishBuildingTimestamp;
	[HideInInspector]
	public float currentUpgradingTime;
	[HideInInspector]
	public float totalUpgradingTime;
	/// <summary>
	/// Absolute server time at which an upgrade ends. A non-zero value when Start runs resumes the
	/// upgrade, or shows construction visuals when a battle is running.
	/// </summary>
	[HideInInspector]
	public double serverFinishUpgradeTimestamp;
	[HideInInspector]
	public Building.SelectedAction lastSelectedAction;
	[HideInInspector]
	public BuildingsStaticData staticData;
	[HideInInspector]
	public Building.WarState warState;
	[HideInInspector]
	public bool canStartSettingTextures;
	[HideInInspector]
	public int buildingID;
	[HideInInspector]
	public AI.AbstractAI buildingAI;
	protected Bounds _bounds;
	public Building.BuildingState buildingState;
	/// <summary>
	/// Server timestamp until which the boost lasts. IsBoosted compares it with the current server
	/// time.
	/// </summary>
	public double BoostTimeEnd;
	protected BuildingTitle buildingTitle;
	public BuildingTimebar _buildingTimebar;
	/// <summary>
	/// Server time at which construction began. Update subtracts it from the current server time to
	/// get currentBuildingTime.
	/// </summary>
	private double startBuildingTimestamp;
	private double finishBuildingTimestamp;
	/// <summary>
	/// Server time at which the upgrade began. It is set either from the finish timestamp minus the
	/// total time, or from the current time when an upgrade starts.
	/// </summary>
	protected double startUpgradingTimeStamp;
	private BuildingHealthbar _buildingHealthbar;
	public GameObject obstaclesForWarObject;
	public NavMeshObstacle[] obstaclesForWar;
	/// <summary>
	/// Set while the building shows as destroyed after a base attack. It clears at the end of
	/// RestoreBuilding, and while set, Update hides the main texture and shadow and keeps a timebar
	/// alive.
	/// </summary>
	public bool Destroyed;
	private List<Vector3> _spawnEffectPointsOnTexture;
	public bool GenerateBuildingGround = true;

	Transform IVisualComponent.TextureParentTransform
	{
		get
		{
			return this._buildingVisuals.transform;
		}
	}
	Vector3 IVisualComponent.GroundCenter
	{
		get
		{
			return this.centerPosition;
		}
	}
	Vector3 IVisualComponent.MainTextureCenter
	{
		get
		{
			return this._buildingVisuals.currentLevelTexture.GetCenterOfTexture();
		}
	}
	Vector3 IVisualComponent.BeforeMainTextureCenter
	{
		get
		{
			// Uses the main texture center, shifted by the Plus extension with -0.05, as the
			// anchor for effects drawn before the texture.
			return this._buildingVisuals.currentLevelTexture.GetCenterOfTexture().Plus(-0.05f);
		}
	}
	Vector3 IVisualComponent.AfterMainTextureCenter
	{
		get
		{
			// Offsets the texture center by 0.5 up and 0.5 back on z for effects drawn after the
			// texture.
			return this._buildingVisuals.currentLevelTexture.GetCenterOfTexture() + new Vector3(0f, 0.5f, -0.5f);
		}
	}
	List<Vector3> IVisualComponent.SpawnEffectPointsOnTexture
	{
		get
		{
			// Created lazily on first access, so callers always receive the same list instance and
			// never null.
			if (this._spawnEffectPointsOnTexture == null)
			{
				this._spawnEffectPointsOnTexture = new List<Vector3>();
			}
			return this._spawnEffectPointsOnTexture;
		}
	}
	/// <summary>
	/// Key passed to BuildingVisuals.SetupTexture when textures come from a bundle. The default is
	/// the BuildingType enum value, and subclasses can override it.
	/// </summary>
	public virtual object TexturesBundleType
	{
		get
		{
			return this.BuildingType;
		}
	}
	/// <summary>
	/// Creates the title part at most once. Because of the "as" cast, buildingTitle stays null if
	/// the collection returns something that is not a BuildingTitle, and SetBuildingTitle then logs
	/// an error instead of throwing.
	/// </summary>
	protected virtual void AddBuildingTitle()
	{
		if (this.buildingTitle == null)
		{
			this.buildingTitle = (BuildingsPartsCollection.AddPartToBuilding(BuildingPart.Title, this._partsTransformOfBuild) as BuildingTitle);
			if (this.buildingTitle != null)
			{
				this.buildingTitle.InitData(this._partsTransformOfBuild, this.TopOfTexture);
			}
		}
	}
	/// <summary>
	/// Hands the title back through Free and clears the reference, so the next AddBuildingTitle
	/// creates a fresh one.
	/// </summary>
	public void HideTitle()
	{
		if (this.buildingTitle != null)
		{
			this.buildingTitle.Free();
			this.buildingTitle = null;
		}
	}
	public void SetBuildingTitle(string text, int level)
	{
		if (this.buildingTitle != null)
		{
			this.buildingTitle.SetText(text, level);
		}
		else
		{
			Debug.LogError("You try stil access to building( " + base.name + ") title, but title is null!");
		}
	}
	/// <summary>
	/// Lazily creates the timebar part and places it at the top of the current texture.
	/// </summary>
	protected void AddTimebar()
	{
		if (this._buildingTimebar == null)
		{
			this._buildingTimebar = (BuildingsPartsCollection.AddPartToBuilding(BuildingPart.Timebar, this._partsTransformOfBuild) as BuildingTimebar);
			if (this._buildingTimebar != null)
			{
				this._buildingTimebar.InitData(this._partsTransformOfBuild, this.TopOfTexture);

			}
		}
	}
	protected void RemoveTimebar()
	{
		if (this._buildingTimebar != null)
		{
			this._buildingTimebar.Free();
			this._buildingTimebar = null;
		}
	}
	/// <summary>
	/// Makes sure a timebar exists before setting the countdown, so callers never need to create it
	/// first.
	/// </summary>
	public void SetTime(float current, float total)
	{
		this.AddTimebar();
		this._buildingTimebar.SetCountdownSecods(current, total);
	}
	/// <summary>
	/// Walls, builder huts and decorations never show a countdown bar. The check is on the runtime
	/// type, so it also covers their subclasses.
	/// </summary>
	private bool CanShowTimeBar()
	{
		return !(this is Wall) &&
				!(this is BuildersHut) &&
				!(this is Decoration);
	}
	/// <summary>
	/// Creates the health bar once and anchors it at the top of the texture, the same way as the
	/// title and timebar.
	/// </summary>
	private void AddHealthBar()
	{
		if (this._buildingHealthbar == null)
		{
			this._buildingHealthbar = (BuildingsPartsCollection.AddPartToBuilding(BuildingPart.Healthbar, this._partsTransformOfBuild) as BuildingHealthbar);
			this._buildingHealthbar.InitData(this._partsTransformOfBuild, this.TopOfTexture);
		}
	}
	private void SetHealthBarValue(float health, float totalHealth)
	{
		this.AddHealthBar();
		this._buildingHealthbar.SetBarValues(health, totalHealth);
	}
	public Vector3 TopOfTexture
	{
		get
		{
			// Returns Vector3.zero before any level texture has been set, so parts created that
			// early sit at the origin until OnSetTexture repositions them.
			if (this._buildingVisuals.currentLevelTexture == null)
			{
				return Vector3.zero;
			}
			return this._buildingVisuals.currentLevelTexture.TopCenterPositionOfMainTexture;
		}
	}
	public BuildingVisuals buildingVisuals
	{
		get
		{
			return this._buildingVisuals;
		}
	}
	[HideInInspector]
	public bool isBeingBuild { get; set; }
	public bool IsBoosted()
	{
		// Counts as boosted only while BoostTimeEnd lies strictly after the current server
		// timestamp. For example, an end of 500 against a server time of 499.5 is boosted, while
		// 500 against 500 is not. With no UserData instance the result is false.
		return SingletonMonoBehaviour<UserData>.Instance != null && this.BoostTimeEnd - SingletonMonoBehaviour<UserData>.Instance.serverTimestamp > 0.0;
	}
	public bool CanBoostedBuild()
	{
		// A boost can be bought only when the current level has a positive boost cost and no boost
		// is running.
		return this.boostCoast > 0 && !this.IsBoosted();
	}
	public void ShowArrow()
	{
		if (arrow != null)
		{
			arrow.SetActive(true);
		}
	}
	/// <summary>
	/// Besides hiding the arrow, marks three tutorial keys complete. This happens only when an
	/// arrow object exists.
	/// </summary>
	public void HideArrow()
	{
		if (arrow != null)
		{
			arrow.SetActive(false);
			SingletonMonoBehaviour<TutorialManager>.Instance.SetKeyComplete("SelectGoldMine");
			SingletonMonoBehaviour<TutorialManager>.Instance.SetKeyComplete("SelectTraningCenter");
			SingletonMonoBehaviour<TutorialManager>.Instance.SetKeyComplete("SelectCamp");
		}
	}
	public SphereCollider sphereCollider { get; private set; }
	public int boostCoast
	{
		get
		{
			// Uses the static data entry for index level - 1. A missing entry gives a cost of 0,
			// which makes CanBoostedBuild false.
			BuildingLevelStaticData currentLevelData = this.GetCurrentLevelData(null);
			if (currentLevelData != null)
			{
				return currentLevelData.boostCost;
			}
			return 0;
		}
	}
	public bool IsMine()
	{
		return this is Mine;
	}
	public bool IsBarracks()
	{
		return this is Barracks;
	}
	public Bounds bounds
	{
		get
		{
			return this._bounds;
		}
	}
	/// <summary>
	/// Moving a building changes centerPosition, so the bounds are rebuilt right after the base
	/// repositioning.
	/// </summary>
	public override void Reposition(Vector2 _newPosition, bool saveOnServer)
	{
		base.Reposition(_newPosition, saveOnServer);
		this.UpdateBounds();
	}
	/// <summary>
	/// Rebuilds the bounds first, so the minimum corner matches the current position even if
	/// nothing has refreshed them since the last move.
	/// </summary>
	public Vector3 GetMinBoundsPosition()
	{
		this.UpdateBounds();
		return this.bounds.min;
	}
	protected virtual void UpdateBounds()
	{
		// The box is centered on the ground center, one unit tall, and size scaled by
		// BUILDING_BOUNDS_SCALE on both x and z.
		this._bounds = new Bounds(this.centerPosition, new Vector3(this.size * ConstConfig.BUILDING_BOUNDS_SCALE, 1f, this.size * ConstConfig.BUILDING_BOUNDS_SCALE));
	}
	public virtual bool IsWarBuilding()
	{
		return false;
	}
	protected virtual void InitAI()
	{
	}
	public virtual void Initialize()
	{
	}
	/// <summary>
	/// Restores the state saved on the server. In a battle, any pending build or upgrade only shows
	/// construction visuals. Otherwise the build or upgrade timer resumes, the building is
	/// registered as unfinished, and a worker is attached. After that, the setup steps run in a
	/// fixed order, and textures and bounds come after base.Start.
	/// </summary>
	protected override void Start()
	{
		if (this.serverFinishBuildingTimestamp != 0.0)
		{
			if (SingletonMonoBehaviour<GameManagers>.Instance.isBattle)
			{
				this.ThisBuildingIsInWarAndUnderConstruction();
			}
			else
			{
				// Works the start time back from the server's finish time so that Update's
				// elapsed-time arithmetic stays correct after a reload. Example: finish 1000 and
				// total 60 give a start of 940, so at server time 970 the bar shows 30 of 60.
				this.startBuildingTimestamp = this.serverFinishBuildingTimestamp - (double)this.totalBuildingTime;
				this.isBeingBuild = true;
				this.buildingState = Building.BuildingState.Build;
				this.lastSelectedAction = Building.SelectedAction.create;
				SingletonMonoBehaviour<ElementRegistrator>.Instance.RegisterNotFinishedBuilding(this);
				if (this is Mine)
				{
					Mine mine = (Mine)this;
					mine.isLookingForResources = false;
					// Mine animation is stopped one frame later by a coroutine, presumably so that
					// the mine's own startup does not restart it. The coroutine checks the flag
					// again before stopping.
					base.StartCoroutine(this.StopMineAnimationIfNeeded(mine));
				}
				SingletonMonoBehaviour<WorkerHandler>.Instance.AttachToBuilding(this);
				this.ShowConstructionFence();
			}
		}
		else
		{
			// An idle building is registered as finished only when it is not the one currently
			// being placed by SceneBuilder and is not under construction. This branch also does
			// nothing when SceneBuilder.BuildBuilding is null.
			if (SceneBuilder.BuildBuilding != null && SceneBuilder.BuildBuilding.activeBuilding != this && !this.isBeingBuild)
			{
				this.buildingState = Building.BuildingState.Idle;
				SingletonMonoBehaviour<ElementRegistrator>.Instance.Register(this);
			}
		}
		if (this.serverFinishUpgradeTimestamp != 0.0)
		{
			if (SingletonMonoBehaviour<GameManagers>.Instance.isBattle)
			{
				this.ThisBuildingIsInWarAndUnderConstruction();
			}
			else
			{
				this.buildingState = Building.BuildingState.Build;
				this.isBeingUpgraded = true;
				this.lastSelectedAction = Building.SelectedAction.upgrade;
				// Traps mark themselves as upgrading but skip the timer, the unfinished
				// registration, the worker and the fence.
				if (!(this is Trap))
				{
					// The upgrade length comes from the next level's data, which is the static
					// data at index level. The start time is derived from the finish time the same
					// way as for construction.
					this.totalUpgradingTime = this.GetNextLevelData(null).buildingTime;
					this.startUpgradingTimeStamp = this.serverFinishUpgradeTimestamp - (double)this.totalUpgradingTime;
					SingletonMonoBehaviour<ElementRegistrator>.Instance.RegisterNotFinishedBuilding(this);
					if (this is Mine)
					{
						Mine mine2 = (Mine)this;
						mine2.isLookingForResources = false;
						base.StartCoroutine(this.StopMineAnimationIfNeeded(mine2));
					}
					SingletonMonoBehaviour<WorkerHandler>.Instance.AttachToBuilding(this);
					this.ShowConstructionFence();
				}
			}
		}

		this.CreateCollider();
		this.InitAI();
		base.Start();
		this.TexturesInit();
		this.UpdateBounds();
		if(GenerateBuildingGround)
			this.InitializeGround();
	}
	/// <summary>
	/// With bundle textures, a level-0 building under construction is drawn with level 1's
	/// textures. A Ninja texture priority overrides the building's own faction. Without bundles,
	/// the texture index is level - 1, so level 3 uses texture 2.
	/// </summary>
	protected virtual void TexturesInit()
	{
		if (this.IsBundleTexture)
		{
			int levelToSet = this.isBeingBuild && this.level == 0 ? 1 : this.level;
			this._buildingVisuals.SetupTexture(this.TexturesBundleType, levelToSet, (this.PriorityOfTextures == FactionPriority.Ninja) ? EFractionType.Ninja : this.faction.ToEFactionType());
		}
		else
		{
			this._buildingVisuals.SetTexture(this.level - 1);
		}
	}
	/// <summary>
	/// A trigger sphere is added only in battle, and never for obstacles or traps. Example: size 4
	/// gives radius 2 and a center of (2, 0, 2), so the sphere is shifted by its radius on x and z
	/// from the object's origin.
	/// </summary>
	private void CreateCollider()
	{
		if (!SingletonMonoBehaviour<GameManagers>.Instance.isBattle ||
			(this is Obstacle) ||
			(this is Trap))
		{
			return;
		}
		this.sphereCollider = base.gameObject.AddComponent<SphereCollider>();
		this.sphereCollider.radius = this.size / 2f;
		this.sphereCollider.center = new Vector3(this.sphereCollider.radius, 0f, this.sphereCollider.radius);
		this.sphereCollider.isTrigger = true;
	}
	/// <summary>
	/// Used in battle for a building the defender is still building or upgrading. It goes into the
	/// normal registry, not the unfinished one, gets the under-construction war state, and shows a
	/// full timebar with the fence.
	/// </summary>
	public void ThisBuildingIsInWarAndUnderConstruction()
	{
		SingletonMonoBehaviour<ElementRegistrator>.Instance.Register(this);
		this.warState = Building.WarState.isUnderConstruction;
		if (this is Mine)
		{
			Mine mine = (Mine)this;
			mine.isLookingForResources = false;
			base.StartCoroutine(this.StopMineAnimationIfNeeded(mine));
		}
		this.ShowBuildingProcessTexture();
	}
	/// <summary>
	/// Waits one frame, then stops the mine animation only if the mine is still not looking for
	/// resources by then.
	/// </summary>
	private IEnumerator StopMineAnimationIfNeeded(Mine mine)
	{
		yield return null;
		if (!mine.isLookingForResources)
		{
			mine.StopAnimation();
		}
		yield break;
	}
	/// <summary>
	/// Configures nav obstacles for the new faction. A Camp in battle with war-specific obstacles
	/// switches off its normal obstacles and uses the war set instead.
	/// </summary>
	public void SetFaction(Building.Faction _faction)
	{
		this.faction = _faction;
		if (this.navMeshObstacles != null)
		{
			this.navMeshObstacles.SetupObstaclesForFaction(this.faction);
		}
		if (this is Camp && SingletonMonoBehaviour<GameManagers>.Instance.isBattle && this.obstaclesForWarObject != null)
		{
			this.navMeshObstacles.DisableObstacles();
			this.obstaclesForWarObject.SetActive(true);
			this.navMeshObstacles.SetObstaclesInWar(this.obstaclesForWar);
		}
	}
	/// <summary>
	/// Per-frame driver. A destroyed building keeps a restore timebar and hides its texture and
	/// shadow. A building under construction or being upgraded updates its elapsed time from server
	/// time and asks to finish once the total is reached. Any other building drops its timebar.
	/// </summary>
	public void Update()
	{
		if (this.Destroyed)
		{
			if (this._buildingTimebar == null)
			{
				// SetTime creates the timebar on demand. RestoreBuilding only advances its
				// countdown while a timebar exists, so this is what lets the restore timer
				// progress.
				this.SetTime(0f, 30f);
				this._buildingTimebar.InitData(this._partsTransformOfBuild, this.TopOfTexture);
			}
			if (_buildingVisuals._currentLevelTexture.isActiveAndEnabled)
				_buildingVisuals._currentLevelTexture.gameObject.SetActive(false);

			// Only the shadow object matching the current faction is hidden. The "both" faction
			// leaves both shadows unchanged.
			if ((Building.Faction.ninja == this.faction) && (shadowNinjas != null) && shadowNinjas.activeSelf)
			{
				shadowNinjas.SetActive(false);
			}
			else if (Building.Faction.pirate == this.faction && (shadowPirates != null) && shadowPirates.activeSelf)
			{
				shadowPirates.SetActive(false);
			}
		}
		else if (this.isBeingBuild)
		{
			this.currentBuildingTime = (float)(SingletonMonoBehaviour<UserData>.Instance.serverTimestamp - this.startBuildingTimestamp);
			if (this.CanShowTimeBar())
			{
				this.SetTime(this.currentBuildingTime, this.totalBuildingTime);
			}
			if (this.currentBuildingTime >= this.totalBuildingTime)
			{
				// TryFinishCreatingBuilding clears isBeingBuild straight away, so this branch
				// stops firing while the server request is pending. A later ping can set the flag
				// again so that the next frame retries.
				this.TryFinishCreatingBuilding();
			}
		}
		else
		{
			if (this.isBeingUpgraded)
			{
				this.currentUpgradingTime = (float)(SingletonMonoBehaviour<UserData>.Instance.serverTimestamp - this.startUpgradingTimeStamp);
				if (this.CanShowTimeBar())
				{
					this.SetTime(this.currentUpgradingTime, this.totalUpgradingTime);
				}
				if (this.currentUpgradingTime >= this.totalUpgradingTime)
				{
					this.TryFinishUpgradingBuilding();
				}
			}
			else
			{
				// Clan castles and destroyed buildings keep their timebar in the idle branch here,
				// although the Idle case of the switch below still removes it for any building
				// that is not destroyed.
				if (this.CanShowTimeBar() && !(this is ClanCastle) && !this.Destroyed)
				{
					this.RemoveTimebar();
				}
			}
		}
		switch (this.buildingState)
		{
			case Building.BuildingState.Build:
				break;
			case Building.BuildingState.Idle:
				if (!this.Destroyed)
				{
					this.RemoveTimebar();
				}
				break;
		}
	}
	/// <summary>
	/// Enters construction state with the current server time as the start. It schedules a local
	/// notification for the remaining seconds, titled with the localized building name, which has a
	/// ".pirate" suffix for the pirate faction. It also fires startCreatingBuildingEvent, stops
	/// animations, completes the matching tutorial step, and selects the building outside the
	/// tutorial.
	/// </summary>
	public void StartCreatingBuilding(double _finishTimestamp)
	{
		this.buildingState = Building.BuildingState.Build;
		this.isBeingBuild = true;
		this.lastSelectedAction = Building.SelectedAction.create;
		this.startBuildingTimestamp = SingletonMonoBehaviour<UserData>.Instance.serverTimestamp;
		this.finishBuildingTimestamp = _finishTimestamp;
		SingletonMonoBehaviour<ElementRegistrator>.Instance.RegisterNotFinishedBuilding(this);
		// The notification delay is the finish time minus the current server time, converted to an
		// int by Convert.ToInt32, which rounds to the nearest whole number. Example: a finish at
		// 1060 with a server time of 1000 schedules it for 60 seconds.
		SingletonMonoBehaviour<PushNotificationsManager>.Instance.SendLocalNotification(NotificationType.BuildingConstructed, new NotificationTime(Convert.ToInt32(_finishTimestamp - SingletonMonoBehaviour<UserData>.Instance.serverTimestamp), 0, 0, 0), SingletonMonoBehaviour<LanguageController>.Instance.GetString("Building." + this.typeId + ((!UserData.isPirateFaction) ? string.Empty : ".pirate")), string.Empty);
		// A finish timestamp of 0 also registers the building in the finished list, while it
		// remains registered as unfinished.
		if (this.finishBuildingTimestamp == 0.0)
		{
			SingletonMonoBehaviour<ElementRegistrator>.Instance.Register(this);
		}
		if (Building.startCreatingBuildingEvent != null)
		{
			Building.startCreatingBuildingEvent(this);
		}
		if (this is Mine)
		{
			Mine mine = (Mine)this;
			mine.isLookingForResources = false;
		}
		this.StopAnimation();
		if (SingletonMonoBehaviour<TutorialManager>.Instance != null)
		{
			if (this is Mine)
			{
				SingletonMonoBehaviour<TutorialManager>.Instance.SetKeyComplete("SelectGoldMine");
				if (this.arrow != null)
				{
					this.arrow.SetActive(false);
				}
			}
			else if (this is CannonTower)
			{
				SingletonMonoBehaviour<TutorialManager>.Instance.SetKeyComplete("SelectCannonTower");
				if (this.arrow != null)
				{
					this.arrow.SetActive(false);
				}
			}
			else if (this is Barracks)
			{
				SingletonMonoBehaviour<TutorialManager>.Instance.SetKeyComplete("SelectTraningCenter");
				if (this.arrow != null)
				{
					this.arrow.SetActive(false);
				}
			}
			else
			{
				if (this is Camp)
				{
					SingletonMonoBehaviour<TutorialManager>.Instance.SetKeyComplete("SelectCamp");
					if (this.arrow != null)
					{
						this.arrow.SetActive(false);
					}
				}
			}
		}
		if (SingletonMonoBehaviour<TutorialManager>.Instance != null && !SingletonMonoBehaviour<TutorialManager>.Instance.isTutorial())
		{
			this.MovementStateProperty = IsometricObject.MovementState.isSelected;
		}
		base.StartCoroutine(this.UpdateTitleOverBuilding());
		this.ShowConstructionFence();
	}
	/// <summary>
	/// Waits two frames before refreshing the bottom panel and the title, and does nothing if no
	/// title exists by then.
	/// </summary>
	protected IEnumerator UpdateTitleOverBuilding()
	{
		yield return null;
		yield return null;
		if (this.buildingTitle != null)
		{
			WindowsManager.findInstance.ShowBottomBuildingPanel(this, false);
			this.ShowTitle();
		}
		yield break;
	}
	/// <summary>
	/// Clears the construction state optimistically before asking the server. Traps and editor mode
	/// finish locally at once and never call the server.
	/// </summary>
	public void TryFinishCreatingBuilding()
	{
		this.buildingState = Building.BuildingState.Idle;
		this.isBeingBuild = false;
		if (this is Trap)
		{
			this.FinishCreatingBuildingPositiveResult();
			((Trap)this).SetArmedState(true);
		}
		else
		{
			if (SingletonMonoBehaviour<GameManagers>.Instance.isEditor)
			{
				this.FinishCreatingBuildingPositiveResult();
			}
			else
			{
				SingletonMonoBehaviour<ClientServerManager>.Instance.FinishCreatingBuilding(this.id, delegate(int errorId)
				{
					// Error ids 0 and 214 are both treated as a successful finish.
					if (errorId == 0 || errorId == 214)
					{
						this.FinishCreatingBuildingPositiveResult();
					}
					else
					{
						Log.Error("Collecting error");
						if (errorId == 209)
						{
							// After error 209 the client pings the server. A successful ping puts
							// the building back into construction, so Update calls this method
							// again on the next frame. Any other error leaves the building idle.
							SingletonMonoBehaviour<ClientServerManager>.Instance.Ping(delegate(int pingErrorId)
							{
								if (pingErrorId == 0)
								{
									this.buildingState = Building.BuildingState.Build;
									this.isBeingBuild = true;
								}
							});
						}
					}
				});
			}
		}
	}
	/// <summary>
	/// Completes construction: removes the timebar, cancels the notification, shows the title, runs
	/// the FinishBuilding hook, moves the building from the unfinished list to the finished list,
	/// fires finishCreatingBuildingEvent, and resumes mine collection and animation.
	/// </summary>
	private void FinishCreatingBuildingPositiveResult()
	{
		this.buildingState = Building.BuildingState.Idle;
		this.isBeingBuild = false;
		if (!this.Destroyed)
		{
			this.RemoveTimebar();
		}

		SingletonMonoBehaviour<PushNotificationsManager>.Instance.CancelLocalNotification(NotificationType.BuildingConstructed, SingletonMonoBehaviour<LanguageController>.Instance.GetString("Building." + this.typeId + ((!UserData.isPirateFaction) ? string.Empty : ".pirate")), string.Empty);
		this.ShowTitle();
		this.FinishBuilding();
		if (this is CannonTower)
		{
			SingletonMonoBehaviour<TutorialManager>.Instance.SetKeyComplete("CannonTower_Building");
		}
		SingletonMonoBehaviour<ElementRegistrator>.Instance.Register(this);
		SingletonMonoBehaviour<ElementRegistrator>.Instance.RemoveNotFinishedBuilding(this);
		if (Building.finishCreatingBuildingEvent != null)
		{
			Building.finishCreatingBuildingEvent(this);
		}
		this.lastSelectedAction = Building.SelectedAction.none;
		if (this is Mine)
		{
			Mine mine = (Mine)this;
			mine.isLookingForResources = true;
		}
		this.PlayAnimation();
		this.HideConstructionFence();
		this.HideArrow();
	}
	/// <summary>
	/// Works like TryFinishCreatingBuilding for upgrades but always goes to the server, with no
	/// trap or editor shortcut. Subclasses may override it.
	/// </summary>
	public virtual void TryFinishUpgradingBuilding()
	{
		this.buildingState = Building.BuildingState.Idle;
		this.isBeingUpgraded = false;
		SingletonMonoBehaviour<ClientServerManager>.Instance.FinishUpgradeBuilding(this.id, delegate(int errorId)
		{
			if (errorId == 0)
			{
				this.buildingState = Building.BuildingState.Idle;
				this.isBeingUpgraded = false;
				// The level increment and the texture change happen only in FinishUpgradeBuilding,
				// so they run only after the server confirms.
				this.FinishUpgradeBuilding();
			}
			else
			{
				Log.Error("Upgrading error");
				if (errorId == 209)
				{
					SingletonMonoBehaviour<ClientServerManager>.Instance.Ping(delegate(int pingErrorId)
					{
						if (pingErrorId == 0)
						{
							this.buildingState = Building.BuildingState.Build;
							this.isBeingUpgraded = true;
						}
					});
				}
			}
		});
	}
	/// <summary>
	/// Fires the cancel event before cancelling the notification and destroying the building, so
	/// listeners still receive a live instance.
	/// </summary>
	public void CancleCreateBuilding()
	{
		if (Building.cancleCreatingBuildingEvent != null)
		{
			Building.cancleCreatingBuildingEvent(this);
		}
		SingletonMonoBehaviour<PushNotificationsManager>.Instance.CancelLocalNotification(NotificationType.BuildingConstructed, SingletonMonoBehaviour<LanguageController>.Instance.GetString("Building." + this.typeId + ((!UserData.isPirateFaction) ? string.Empty : ".pirate")), string.Empty);
		this.Destroy();
	}
	/// <summary>
	/// Same completion steps as FinishCreatingBuildingPositiveResult, without a server round trip.
	/// It also spawns the build-complete effect, and it does not hide the tutorial arrow.
	/// </summary>
	public void InstatnFinishCreatingBuilding()
	{
		this.buildingState = Building.BuildingState.Idle;
		this.isBeingBuild = false;
		if (!this.Destroyed)
		{
			this.RemoveTimebar();
		}
		SingletonMonoBehaviour<PushNotificationsManager>.Instance.CancelLocalNotification(NotificationType.BuildingConstructed, SingletonMonoBehaviour<LanguageController>.Instance.GetString("Building." + this.typeId + ((!UserData.isPirateFaction) ? string.Empty : ".pirate")), string.Empty);
		this.ShowTitle();
		this.FinishBuilding();
		if (this is CannonTower)
		{
			SingletonMonoBehaviour<TutorialManager>.Instance.SetKeyComplete("CannonTower_Building");
		}
		SingletonMonoBehaviour<ElementRegistrator>.Instance.Register(this);
		SingletonMonoBehaviour<ElementRegistrator>.Instance.RemoveNotFinishedBuilding(this);
		if (Building.finishCreatingBuildingEvent != null)
		{
			Building.finishCreatingBuildingEvent(this);
		}
		this.lastSelectedAction = Building.SelectedAction.none;
		if (this is Mine)
		{
			Mine mine = (Mine)this;
			mine.isLookingForResources = true;
		}
		this.PlayAnimation();
		this.AddBuildUpgradeEffect();
		this.HideConstructionFence();
	}
	/// <summary>
	/// Does nothing for a wall selected as part of a row. Otherwise it creates or refreshes the
	/// title with the current level, hiding the level text for builder huts, decorations and
	/// obstacles.
	/// </summary>
	protected void ShowTitle()
	{
		if (!this.isSelectedWallInRow)
		{
			if (this.arrow != null)
			{
				this.arrow.SetActive(false);
			}
			this.AddBuildingTitle();
			this.SetBuildingTitle(this.title, this.level);
			if (this.buildingTitle != null)
			{
				this.buildingTitle.HideLevelText(this is BuildersHut || this is Decoration || this is Obstacle);
			}
			if (this is Barracks)
			{
				SingletonMonoBehaviour<TutorialManager>.Instance.SetKeyComplete("SelectBaracks");
			}
		}
	}
	/// <summary>
	/// Reacts to selection changes. Selecting opens the bottom panel and shows the title. Placing
	/// closes the panel and hides the title. Any moving state hides the panel, turns off nav mesh
	/// carving, and asks the visuals for the moving sort order.
	/// </summary>
	public override void MovementStateWasChanged(IsometricObject.MovementState ms)
	{
		if (ms == IsometricObject.MovementState.isSelected)
		{
			bool playBuildingSelectedSound = this.PlayBuildingSelectedSound();
			// The flag says whether a type-specific selection sound has just played, and is passed
			// to the panel.
			WindowsManager.findInstance.ShowBottomBuildingPanel(this, playBuildingSelectedSound);
			if (this.navMeshObstacles != null)
			{
				this.navMeshObstacles.EnableCarving();
			}
			this._buildingVisuals.UpdateSortingOrder(false);
			this.SetSelectedTextureState(true);
			// The title is shown only when no building buttons exist, which avoids overlapping the
			// two UIs.
			if (this._buildingButtons == null)
			{
				this.ShowTitle();
			}
			if (this.arrow != null)
			{
				this.arrow.SetActive(false);
			}
		}
		else
		{
			if (ms == IsometricObject.MovementState.isPlaced)
			{
				WindowsManager.findInstance.CloseBottomBuildingPanel();
				if (this.navMeshObstacles != null)
				{
					this.navMeshObstacles.EnableCarving();
				}
				this._buildingVisuals.UpdateSortingOrder(false);
				this.SetSelectedTextureState(false);
				this.HideTitle();
			}
			else
			{
				if (ms == IsometricObject.MovementState.isMovingCorrect)
				{
					WindowsManager.findInstance.HideBottomBuildingPanel();
					if (this.navMeshObstacles != null)
					{
						this.navMeshObstacles.DisableCarving();
					}
					this._buildingVisuals.UpdateSortingOrder(true);
					this.SetSelectedTextureState(false);
				}
				else
				{
					WindowsManager.findInstance.HideBottomBuildingPanel();
					if (this.navMeshObstacles != null)
					{
						this.navMeshObstacles.DisableCarving();
					}
					this._buildingVisuals.UpdateSortingOrder(true);
					this.SetSelectedTextureState(false);
				}
			}
		}
	}
	/// <summary>
	/// Skips the save for the building SceneBuilder is currently placing and in editor mode. A
	/// failed save is only logged, and the local position stays as it is.
	/// </summary>
	public override void SaveBuildingPositionOnServer()
	{
		if (!this.Equals(SceneBuilder.BuildBuilding.activeBuilding) && !SingletonMonoBehaviour<GameManagers>.Instance.isEditor)
		{
			SingletonMonoBehaviour<ClientServerManager>.Instance.SaveBuildingPosition(this.id, this.lastPosition, delegate(int errorId)
			{
				if (errorId == 0)
				{
					Log.Simple("New position saved", new string[0]);
				}
				else
				{
					Log.Error("SaveBuildingPosition error");
				}
			});
		}
	}
	/// <summary>
	/// Re-shows the pointer arrow when selection arrows are hidden, either during the tutorial for
	/// a building under construction that has an arrow, or whenever isShouldBeenDisplayedPointer is
	/// set.
	/// </summary>
	public override void HideSelectionArrows()
	{
		if ((SingletonMonoBehaviour<TutorialManager>.Instance.isTutorial() && this.isBeingBuild && this.arrow != null) || this.isShouldBeenDisplayedPointer)
		{
			this.ShowArrow();
		}
		base.HideSelectionArrows();
	}
	/// <summary>
	/// Hides the pointer arrow when selection arrows appear, either during the tutorial for a
	/// building under construction, or whenever the pointer flag is not set. Through HideArrow this
	/// also completes those tutorial keys.
	/// </summary>
	protected override void ShowSelectionArrows()
	{
		if ((SingletonMonoBehaviour<TutorialManager>.Instance.isTutorial() && this.isBeingBuild && this.arrow != null) || !this.isShouldBeenDisplayedPointer)
		{
			this.HideArrow();
		}
		base.ShowSelectionArrows();
	}
	/// <summary>
	/// A builder hut first cancels its hut with WorkerHandler. Every building then leaves both
	/// registries before the base destruction runs.
	/// </summary>
	public void Destroy()
	{
		if (this is BuildersHut)
		{
			SingletonMonoBehaviour<WorkerHandler>.Instance.CancelBuildHut(this as BuildersHut);
		}
		SingletonMonoBehaviour<ElementRegistrator>.Instance.Remove(this);
		SingletonMonoBehaviour<ElementRegistrator>.Instance.RemoveNotFinishedBuilding(this);
		base.Destroy();
	}
	/// <summary>
	/// Has an effect only in battle. It shows a full 60-of-60 bar with the construction fence.
	/// </summary>
	public void ShowBuildingProcessTexture()
	{
		if (SingletonMonoBehaviour<GameManagers>.Instance.isBattle)
		{
			this.SetTime(60f, 60f);
			this.ShowConstructionFence();
		}
	}
	/// <summary>
	/// Switches to the destroyed visuals, removes the fence, and frees the health bar so that it
	/// does not stay over the ruin.
	/// </summary>
	public virtual void ShowDestroyedInWarTexture()
	{
		this.buildingVisuals.ShowDestroyedInWar();
		this.HideConstructionFence();
		if (this._buildingHealthbar != null)
		{
			this._buildingHealthbar.Free();
			this._buildingHealthbar = null;
		}
	}
	/// <summary>
	/// Shows the destroyed visuals, spawns debris, and starts RestoreBuilding. Mines also pause
	/// their visual animation until the restore finishes.
	/// </summary>
	public void ShowDestroyedTexture()
	{
		this.buildingVisuals.ShowDestroyedInWar();
		this.ShowDestroyedInWarTexture();
		this.InitializeDerbis();
		base.StartCoroutine(this.RestoreBuilding());
		if (this is Mine)
		{
			this.buildingVisuals.PauseAnimation();
		}
	}
	/// <summary>
	/// Counts one step per second, but only while a timebar exists, so the restore takes at least
	/// RESTORE_BUILDING_TIME seconds. At the end it clears Destroyed, restores the level textures,
	/// hides the debris and removes the bar.
	/// </summary>
	public IEnumerator RestoreBuilding()
	{
		int i = 0;
		while (i < ConstConfig.RESTORE_BUILDING_TIME)
		{
			yield return new WaitForSeconds(1f);
			if (this._buildingTimebar != null)
			{
				this._buildingTimebar.SetCountdownSecodsForRestore(i, ConstConfig.RESTORE_BUILDING_TIME);
				i++;
			}
		}
		this.Destroyed = false;
		this.TexturesInit();
		this.HideDerbis();
		this.RemoveTimebar();
		if (this is Mine)
		{
			this.buildingVisuals.PlayAnimation();
		}
		yield break;
	}
	public virtual void SetSelectedTextureState(bool state)
	{
		this._buildingVisuals.SetSelectedTexturesAnimation(state);
	}
	/// <summary>
	/// Starts an upgrade from the current server time. The total comes from the next level's data,
	/// and the notification is labelled with the target level, level + 1. For example, upgrading
	/// from 3 sends "4".
	/// </summary>
	public virtual void StartUpgardeBuilding(double _finishTimestamp)
	{
		this.buildingState = Building.BuildingState.Build;
		this.isBeingUpgraded = true;
		this.lastSelectedAction = Building.SelectedAction.upgrade;
		this.totalUpgradingTime = this.GetNextLevelData(null).buildingTime;
		this.startUpgradingTimeStamp = SingletonMonoBehaviour<UserData>.Instance.serverTimestamp;
		SingletonMonoBehaviour<ElementRegistrator>.Instance.RegisterNotFinishedBuilding(this);
		if (this is Mine)
		{
			Mine mine = (Mine)this;
			mine.isLookingForResources = false;
		}
		this.StopAnimation();
		if (Building.startUpgradeBuildingEvent != null)
		{
			Building.startUpgradeBuildingEvent(this);
		}
		SingletonMonoBehaviour<PushNotificationsManager>.Instance.SendLocalNotification(NotificationType.BuildingUpgraded, new NotificationTime((int)this.totalUpgradingTime, 0, 0, 0), SingletonMonoBehaviour<LanguageController>.Instance.GetString("Building." + this.typeId + ((!UserData.isPirateFaction) ? string.Empty : ".pirate")), (this.level + 1).ToString());
		base.StartCoroutine(this.UpdateTitleOverBuilding());
		this.ShowConstructionFence();
	}
	protected void GenerateStartUpgradeBuilding()
	{
		if (Building.startUpgradeBuildingEvent != null)
		{
			Building.startUpgradeBuildingEvent(this);
		}
	}
	/// <summary>
	/// Raises the level before TexturesInit so that the new level's textures load. The notification
	/// is cancelled with the already incremented level, which matches the level + 1 label used when
	/// it was scheduled. The FinishUpgrade hook and the fence removal run last.
	/// </summary>
	public virtual void FinishUpgradeBuilding()
	{
		this.level++;
		this.TexturesInit();
		if (this.CanShowTimeBar() && !this.Destroyed)
		{
			this.SetTime(0f, this.totalUpgradingTime);
			this.RemoveTimebar();
		}
		this.AddBuildUpgradeEffect();
		this.ShowTitle();
		SingletonMonoBehaviour<PushNotificationsManager>.Instance.CancelLocalNotification(NotificationType.BuildingUpgraded, SingletonMonoBehaviour<LanguageController>.Instance.GetString("Building." + this.typeId + ((!UserData.isPirateFaction) ? string.Empty : ".pirate")), this.level.ToString());
		this.buildingState = Building.BuildingState.Idle;
		this.isBeingUpgraded = false;
		this.lastSelectedAction = Building.SelectedAction.none;
		if (this is Mine)
		{
			Mine mine = (Mine)this;
			mine.isLookingForResources = true;
		}
		this.PlayAnimation();
		if (Building.finishUpgradeBuildingEvent != null)
		{
			Building.finishUpgradeBuildingEvent(this);
		}
		this._buildingVisuals.UpdateSortingOrder(false);
		this.FinishUpgrade();
		this.HideConstructionFence();
	}
	/// <summary>
	/// Lighter upgrade completion for walls upgraded as a row. There is no timebar, effect, title,
	/// notification or animation, and a separate row event is fired.
	/// </summary>
	public void FinishUpgradingWallInRow()
	{
		this.level++;
		this.TexturesInit();
		this.buildingState = Building.BuildingState.Idle;
		this.isBeingUpgraded = false;
		this.lastSelectedAction = Building.SelectedAction.none;
		if (Building.finishUpgradeWallsRawEvent != null)
		{
			Building.finishUpgradeWallsRawEvent(this);
		}
		this._buildingVisuals.UpdateSortingOrder(false);
		this.FinishUpgrade();
	}
	/// <summary>
	/// Cancels with level + 1 because the level was never raised, so the label matches the
	/// notification sent by StartUpgardeBuilding.
	/// </summary>
	public void CancleUpgradeBuilding()
	{
		if (this.CanShowTimeBar())
		{
			this.SetTime(0f, this.totalUpgradingTime);
		}
		this.ShowTitle();
		SingletonMonoBehaviour<PushNotificationsManager>.Instance.CancelLocalNotification(NotificationType.BuildingUpgraded, SingletonMonoBehaviour<LanguageController>.Instance.GetString("Building." + this.typeId + ((!UserData.isPirateFaction) ? string.Empty : ".pirate")), (this.level + 1).ToString());
		this.buildingState = Building.BuildingState.Idle;
		this.isBeingUpgraded = false;
		this.lastSelectedAction = Building.SelectedAction.none;
		if (this is Mine)
		{
			Mine mine = (Mine)this;
			mine.isLookingForResources = true;
		}
		this.PlayAnimation();
		if (Building.cancleUpgradeBuildingEvent != null)
		{
			Building.cancleUpgradeBuildingEvent(this);
		}
		this.HideConstructionFence();
	}
	/// <summary>
	/// False while the building is under construction or being upgraded. Traps are capped by their
	/// own trap data's last level. A null last level in staticData means there is no cap from the
	/// general data.
	/// </summary>
	public bool CanBeUpgraded()
	{
		return !this.isBeingBuild && !this.isBeingUpgraded && (!(this is Trap) || this.level < ((Trap)this).trapStaticData.GetLastLevelData().level) && (this.staticData.GetLastLevelData() == null || this.level < this.staticData.GetLastLevelData().level);
	}
	public bool CanTrainUnits()
	{
		return this is Barracks && !this.isBeingBuild && !this.isBeingUpgraded;
	}
	public bool CanCollectResources()
	{
		// Only mines with at least one whole unit collected can be emptied.
		return this is Mine && ((Mine)this).collectedResource >= 1f;
	}
	/// <summary>
	/// Assigns staticData first because GetCurrentLevelData reads that field, at index level - 1.
	/// The level must therefore be set before this is called. Health starts full at the current
	/// level's hit points.
	/// </summary>
	protected void LoadStaticData(BuildingsStaticData bsd)
	{
		this.staticData = bsd;
		this.title = SingletonMonoBehaviour<LanguageController>.Instance.GetString("Building." + bsd.id.ToString());
		this.buildingID = bsd.id;
		this.totalBuildingTime = this.GetCurrentLevelData(bsd).buildingTime;
		this.totalHealth = this.GetCurrentLevelData(bsd).hitpoints;
		this.health = this.totalHealth;
	}
	/// <summary>
	/// Extra damage replaces the base damage, rather than adding to it, when this building's type
	/// is listed in the hit's active types. Example: damage 10, extraDamage 25 and a matching type
	/// subtract 25. Hits on a building already at 0 are ignored, so DestroyByWarriors runs only
	/// once.
	/// </summary>
	public virtual void GotHit(DamageData hit)
	{
		float num = hit.damage;
		if (hit.extraDamage != 0f && Array.IndexOf<SceneBuilder.BuildingTypeID>(hit.activeTypes, (SceneBuilder.BuildingTypeID)this.typeId) != -1)
		{
			num = hit.extraDamage;
		}
		if (this.health <= 0f)
		{
			return;
		}
		this.health = Mathf.Clamp(this.health - num, 0f, this.totalHealth);
		// The health bar only updates while health stays above zero. At zero the destroyed visuals
		// free the bar instead.
		if (this.health > 0f)
		{
			this.SetHealthBarValue(this.health, this.totalHealth);
		}
		if (Building.hitInWarEvent != null)
		{
			Building.hitInWarEvent(this, num);
		}
		if (this.health <= 0f)
		{
			this.DestroyByWarriors();
		}
	}
	/// <summary>
	/// Plays the sound, spawns debris, disables the nav obstacles so units can walk through, marks
	/// the building destroyed, notifies listeners, and then calls the DestroyedInWar hook.
	/// </summary>
	public void DestroyByWarriors()
	{
		Sounds.Building_Destroy();
		this.InitializeDerbis();
		if (this.navMeshObstacles)
		{
			this.navMeshObstacles.gameObject.SetActive(false);
		}
		this.warState = Building.WarState.isDestroyed;
		if (Building.destroyedInWarEvent != null)
		{
			Building.destroyedInWarEvent(this);
		}
		this.ShowDestroyedInWarTexture();
		this.DestroyedInWar();
	}
	public virtual void DestroyedInWar()
	{
	}
	public virtual void ClearBuilding(NetworkButton networkButton)
	{
	}
	public virtual void CancleClearBuilding()
	{
	}
	public virtual void FinishBuilding()
	{
	}
	public virtual void FinishUpgrade()
	{
	}
	/// <summary>
	/// The first type that matches wins, so a subclass that matches several checks gets the
	/// earliest one. Mines and storages choose between gold and oil sounds. Returns false when no
	/// type matches.
	/// </summary>
	private bool PlayBuildingSelectedSound()
	{
		if (this is Headquarter)
		{
			Sounds.Building_Headquarter();
			return true;
		}
		if (this is BuildersHut)
		{
			Sounds.Building_BuildersHut();
			return true;
		}
		if (this is Barracks)
		{
			Sounds.Building_Barracks();
			return true;
		}
		if (this is Laboratory)
		{
			Sounds.Building_Laboratory();
			return true;
		}
		if (this is Camp)
		{
			Sounds.Building_Camp();
			return true;
		}
		if (this is ClanCastle)
		{
			Sounds.Building_ClanBuilding();
			return true;
		}
		if (this is SpellFactory)
		{
			Sounds.Building_SpellFactory();
			return true;
		}
		if (this is Mine)
		{
			if ((this as Mine).collectingGoldPerSecond > 0f)
			{
				Sounds.Building_MineGold();
			}
			else
			{
				Sounds.Building_MineOil();
			}
			return true;
		}
		if (this is Storage)
		{
			if ((this as Storage).storageType == Storage.StorageType.gold)
			{
				Sounds.Building_StorageGold();
			}
			else
			{
				Sounds.Building_StorageOil();
			}
			return true;
		}
		if (this is CannonTower)
		{
			Sounds.Building_CannonTower();
			return true;
		}
		if (this is ArrowTower)
		{
			Sounds.Building_ArrowTower();
			return true;
		}
		if (this is Multirocket)
		{
			Sounds.Building_Multirocket();
			return true;
		}
		if (this is AirDefence)
		{
			Sounds.Building_AirDefence();
			return true;
		}
		if (this is FireTower)
		{
			Sounds.Building_FireTower();
			return true;
		}
		if (this is InvisibleTower)
		{
			Sounds.Building_InvisibleTower();
			return true;
		}
		if (this is Wall)
		{
			Sounds.Building_Wall();
			return true;
		}
		if (this is Trap)
		{
			Sounds.Building_Trap();
			return true;
		}
		return false;
	}
	/// <summary>
	/// Does not play while the building is Destroyed. RestoreBuilding clears the flag before mines
	/// restart their animation.
	/// </summary>
	public virtual void PlayAnimation()
	{
		if (this._buildingVisuals != null && !this.Destroyed)
		{
			this._buildingVisuals.PlayAnimation();
		}
	}
	public virtual void StopAnimation()
	{
		if (this._buildingVisuals != null)
		{
			this._buildingVisuals.StopAnimation();
		}
	}
	public bool isAlive
	{
		get
		{
			// Comparing with null uses Unity's overloaded operator, so a building whose object has
			// been destroyed also counts as not alive.
			return this.warState != Building.WarState.isDestroyed && this != null;
		}
	}
	public Vector3 warPosition
	{
		get
		{
			return this.centerPosition;
		}
	}
	public IVisualComponent VisualParts
	{
		get
		{
			return this;
		}
	}
	public bool isFullHealth
	{
		get
		{
			return this.health >= this.totalHealth;
		}
	}
	public virtual Vector3 AttackPoint
	{
		get
		{
			return this.VisualParts.MainTextureCenter;
		}
	}
	protected void AddBuildUpgradeEffect()
	{
		BuildUpgradeCompleteEffect buildUpgradeCompleteEffect = EffectPool.SpawnEffect(EEffectType.BuildUpgradeComplete) as BuildUpgradeCompleteEffect;
		buildUpgradeCompleteEffect.InitData(this.GetBuildEffectPosition());
		buildUpgradeCompleteEffect.SetSize(this.size);
	}
	/// <summary>
	/// Centers the effect on the footprint by adding half the size on x and z to the transform's
	/// offset position. Size 4 adds (2, 0, 2).
	/// </summary>
	protected virtual Vector3 GetBuildEffectPosition()
	{
		return this.myTransform.GetNewPositionWithOffset() + new Vector3(this.size / 2f, 0f, this.size / 2f);
	}
	private void AddBuildingDestructionEffect()
	{
		EffectBase effectBase = EffectPool.SpawnEffect(EEffectType.BuildingDestruction);
		effectBase.InitData(this.GetBuildEffectPosition());
	}
	protected virtual void ShowConstructionFence()
	{
		this.InitializeSacffold();
	}
	protected virtual void HideConstructionFence()
	{
		this.HideSacffold();
	}
	/// <summary>
	/// Moves the building buttons to the new texture top, but only while they are active.
	/// </summary>
	public virtual void OnSetTexture()
	{
		if (this._buildingButtons != null && this._buildingButtons.gameObject.activeSelf)
		{
			this._buildingButtons.InitData(this._partsTransformOfBuild, this.TopOfTexture);
		}
	}
	public virtual void TestAnimation()
	{
		this.PlayAnimation();
	}
	/// <summary>
	/// Current level data lives at index level - 1, so level 1 reads entry 0.
	/// </summary>
	protected virtual BuildingLevelStaticData GetCurrentLevelData(BuildingsStaticData bsd = null)
	{
		return this.staticData.GetLevelsData(this.level - 1);
	}
	/// <summary>
	/// Next level data is at index level, one past the current entry.
	/// </summary>
	protected virtual BuildingLevelStaticData GetNextLevelData(BuildingsStaticData bsd = null)
	{
		return this.staticData.GetLevelsData(this.level);
	}
	public virtual void OnCancelled()
	{
	}
	/// <summary>
	/// Builds "&lt;BuildingType&gt; &lt;level + correction&gt;". For example, level 2 with
	/// correction 1 gives the type name followed by " 3".
	/// </summary>
	public virtual string GetProductName(int levelCorrection = 0)
	{
		return new StringBuilder().Append(this.BuildingType.ToString()).Append(" ").Append(this.level + levelCorrection).ToString();
	}
	/// <summary>
	/// Static events are shared by all buildings, so each handler receives the building that raised
	/// it, and subscribers stay attached independently of any one instance.
	/// </summary>
	public static event Action<Building> startCreatingBuildingEvent;
	public static event Action<Building> finishCreatingBuildingEvent;
	public static event Action<Building> cancleCreatingBuildingEvent;
	public static event Action<Building> startUpgradeBuildingEvent;
	public static event Action<Building> finishUpgradeBuildingEvent;
	public static event Action<Building> finishUpgradeWallsRawEvent;
	public static event Action<Building> cancleUpgradeBuildingEvent;
	/// <summary>
	/// Also receives the damage actually applied, which is the extra damage when it replaced the
	/// base damage.
	/// </summary>
	public static event Action<Building, float> hitInWarEvent;
	public static event Action<Building> destroyedInWarEvent;
	public enum Type
	{
		Building,
		Obstacle,
		Trap,
		Decoration
	}
	public enum Faction
	{
		ninja,
		pirate,
		both
	}
	public enum BuildingState
	{
		Idle,
		Build,
		Clear
	}
	public enum SelectedAction
	{
		none,
		clear,
		create,
		upgrade
	}
	/// <summary>
	/// State in battle. isDestroyed makes isAlive false, and isUnderConstruction marks defender
	/// buildings that were still building or upgrading.
	/// </summary>
	public enum WarState
	{
		isFriendly,
		isInWar,
		isDestroyed,
		isUnderConstruction
	}
}
