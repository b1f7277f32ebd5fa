// GameScene, the village, as the host registers it: the components of scenes.md §3.3 and the
// prefabs that SceneBuilder, UnitsSpawner, BuildingsPartsCollection and EffectPool pick by id, as
// blank placeholders carrying the game script the code gets from them.
using System;
using System.Collections.Generic;
using System.IO;
using SimpleJSON;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Host
{
	public static partial class Scenes
	{
		// Building type id → the Building class of its prefab (SceneBuilder.BuildingTypeID).
		static readonly Dictionary<int, Type> BuildingClasses = new Dictionary<int, Type>
		{
			{ 1, typeof(Mine) }, { 2, typeof(Mine) }, { 3, typeof(Storage) }, { 4, typeof(Storage) },
			{ 5, typeof(CannonTower) }, { 6, typeof(ArrowTower) }, { 7, typeof(Multirocket) }, { 8, typeof(AirDefence) },
			{ 9, typeof(FireTower) }, { 10, typeof(InvisibleTower) }, { 12, typeof(Wall) }, { 13, typeof(Camp) },
			{ 14, typeof(Barracks) }, { 15, typeof(Laboratory) }, { 16, typeof(SpellFactory) }, { 17, typeof(BuildersHut) },
			{ 18, typeof(Headquarter) }, { 19, typeof(ClanCastle) },
		};

		// Trap type id → class (SceneBuilder.TrapTypeID).
		static readonly Dictionary<int, Type> TrapClasses = new Dictionary<int, Type>
		{
			{ 1, typeof(BombTrap) }, { 2, typeof(ThornTrap) }, { 3, typeof(SuperBomb) }, { 4, typeof(AirTrap) }, { 5, typeof(AirDemolisher) },
		};

		// Unit type id → class (EUnitTypeID).
		static readonly Dictionary<EUnitTypeID, Type> UnitClasses = new Dictionary<EUnitTypeID, Type>
		{
			{ EUnitTypeID.Barbarian, typeof(Barbarian) }, { EUnitTypeID.Looter, typeof(Looter) }, { EUnitTypeID.AirBalloon, typeof(AirBomber) },
			{ EUnitTypeID.Archer, typeof(Archer) }, { EUnitTypeID.Bomber, typeof(Bomber) }, { EUnitTypeID.Dragon, typeof(HeavyAirUnit) },
			{ EUnitTypeID.Giant, typeof(Gigant) }, { EUnitTypeID.Healer, typeof(Healer) }, { EUnitTypeID.HeavyUnit, typeof(HeavyUnit) },
			{ EUnitTypeID.Warlock, typeof(Warlock) },
		};

		static JSONNode s_Static;

		// The static data the prefabs were made to match, read once.
		static JSONNode Static
		{
			get { return s_Static ?? (s_Static = JSON.Parse(File.ReadAllText(Path.Combine(Application.dataPath, "Resources", "static.json")))); }
		}

		static JSONNode Entry(string section, int id)
		{
			JSONNode list = Static[section];
			for (int i = 0; i < list.Count; i++)
				if (list[i]["id"].AsInt == id) return list[i];
			return null;
		}

		// Footprint sizes come from the static data ("height"), as the prefabs were made to match it.
		static int SizeOf(string section, int id)
		{
			JSONNode entry = Entry(section, id);
			return entry == null ? 1 : Math.Max(1, entry["height"].AsInt + entry["size"].AsInt);
		}

		static int LevelsOf(int buildingId)
		{
			JSONNode entry = Entry("buildings", buildingId);
			return entry == null ? 1 : Math.Max(1, entry["upgrades"].Count);
		}

		// A storage shows its fill through the level texture of its current level, one per level:
		// the gold kind for gold, the elixir kinds of each faction for black oil.
		static void StorageTextures(Storage storage, int levels)
		{
			BuildingVisuals visuals = storage.buildingVisuals;
			bool gold = storage.storageType == Storage.StorageType.gold;
			visuals._ninjaLevelTextures = LevelTextures(visuals, gold ? typeof(StorageLevelTexture) : typeof(EssenceStorageLevelTextureNinja), levels);
			visuals._pirateLevelTextures = LevelTextures(visuals, gold ? typeof(StorageLevelTexture) : typeof(EssenceStorageLevelTexturePirates), levels);
			// The prefab shows its first level, also while one bought in the shop is being placed (level 0).
			visuals._currentLevelTexture = visuals._ninjaLevelTextures[0];
		}

		// A wall's links to its neighbours, and the path cost of crossing it by level (index =
		// level - 1): higher walls take longer to break through.
		static void WallLinks(Wall wall, int levels)
		{
			Own<LinksManager>(wall, "rightLinkManager");
			Own<LinksManager>(wall, "leftLinkManager");
			float[] costs = new float[levels];
			for (int i = 0; i < costs.Length; i++) costs[i] = 2f + i;
			Set(wall, "costInLevels", costs);
		}

		static List<BuildingLevelTexture> LevelTextures(BuildingVisuals visuals, Type type, int levels)
		{
			List<BuildingLevelTexture> list = new List<BuildingLevelTexture>();
			for (int level = 1; level <= levels; level++)
			{
				// A blank mesh: the upgrade panel's preview measures the look's renderers.
				GameObject texture = Engine.CreatePrefab(type.Name + level, typeof(MeshRenderer), type);
				texture.transform.SetParent(visuals.transform);
				texture.SetActive(false);
				list.Add((BuildingLevelTexture)texture.GetComponent(type));
			}
			return list;
		}

		static GameObject BuildingPrefab(Type type, string name, int size)
		{
			GameObject prefab = Engine.CreatePrefab(name, type);
			Building building = (Building)prefab.GetComponent(type);
			building.size = size;
			GameObject visuals = Engine.CreatePrefab("Visuals", typeof(BuildingVisuals));
			visuals.transform.SetParent(prefab.transform);
			BuildingVisuals v = visuals.GetComponent<BuildingVisuals>();
			v.parentBuilding = building;
			Set(building, "_buildingVisuals", v);
			// The tutorial's arrow over the building (a blank placeholder) is hidden until a pointer command shows it.
			building.arrow.SetActive(false);
			// What a touch hits: a flat box over the footprint, tagged for ObjectsTouchController.
			prefab.tag = "IsometricObject";
			GameObject touchable = Engine.CreatePrefab("IsometricCollider", typeof(BoxCollider), typeof(IsometricCollider));
			touchable.transform.SetParent(prefab.transform);
			touchable.tag = "IsometricCollider";
			BoxCollider box = touchable.GetComponent<BoxCollider>();
			box.center = new Vector3(size * 0.5f, 0.05f, size * 0.5f);
			box.size = new Vector3(size, 0.1f, size);
			touchable.GetComponent<IsometricCollider>().isometricObject = building;
			return prefab;
		}

		static List<BuildingForScene> Prefabs(Dictionary<int, Type> classes, string section)
		{
			List<BuildingForScene> list = new List<BuildingForScene>();
			foreach (KeyValuePair<int, Type> pair in classes)
			{
				GameObject prefab = BuildingPrefab(pair.Value, pair.Value.Name + pair.Key, SizeOf(section, pair.Key));
				Building b = prefab.GetComponent<Building>();
				if (section == "buildings") b.BuildingType = (SceneBuilder.BuildingTypeID)pair.Key;
				// A player moves what he built; obstacles stay where they grew.
				b.isDraggable = section != "rubbish";
				if (b is Storage) ((Storage)b).storageType = pair.Key == 3 ? Storage.StorageType.gold : Storage.StorageType.blackOil;
				// The elixir generator's prefab produces oil, not the script's default gold: its OnEnable names the mine by it.
				if (b is Mine && pair.Key == 2) { ((Mine)b).collectingGoldPerHour = 0; ((Mine)b).collectingOilPerHour = 200; }
				if (b is Headquarter || b is Camp) Own<BuildingLevelPosition>(b, "_flagPosition");
				if (b is Camp) Own<BuildingNavMeshObstacles>(b, "navMeshObstacles");
				if (b is Storage) StorageTextures((Storage)b, LevelsOf(pair.Key));
				if (b is Wall) WallLinks((Wall)b, LevelsOf(pair.Key));
				list.Add(new BuildingForScene { typeId = pair.Key, prefab = prefab });
			}
			return list;
		}

		// The SceneBuilder with its prefab tables, as the village and the editor hold it.
		static SceneBuilder SceneBuilderWithPrefabs()
		{
			SceneBuilder builder = Add<SceneBuilder>("SceneBuilder");
			builder.buildingsForScene = Prefabs(BuildingClasses, "buildings");
			builder.trapsForScene = Prefabs(TrapClasses, "traps");
			Dictionary<int, Type> obstacles = new Dictionary<int, Type>();
			JSONNode rubbish = Static["rubbish"];
			for (int i = 0; i < rubbish.Count; i++) obstacles[rubbish[i]["id"].AsInt] = typeof(Obstacle);
			builder.obstaclesForScene = Prefabs(obstacles, "rubbish");
			builder.decorPrefab = BuildingPrefab(typeof(Decoration), "Decoration", 1);
			builder.decorPrefab.GetComponent<Decoration>().isDraggable = true;
			// Every decoration's look may be a flag: the decoration prefab carries the flag's animator.
			Set(builder.decorPrefab.AddComponent<DecorationFlagAnimator>(), "_decoration", builder.decorPrefab.GetComponent<Decoration>());
			return builder;
		}

		// The windows and components that each part of the game binds, in the scene named, each part
		// in its own file: buildings, resources and walls, army, battle, clans, chat and profiles,
		// shop, the start and settings, editor and tools.
		static partial void BuildingWindows(WindowsManager windows, string scene);
		static partial void ResourceWindows(WindowsManager windows, string scene);
		static partial void ArmyWindows(WindowsManager windows, string scene);
		static partial void BattleWindows(WindowsManager windows, string scene);
		static partial void ClanWindows(WindowsManager windows, string scene);
		static partial void ChatWindows(WindowsManager windows, string scene);
		static partial void ShopWindows(WindowsManager windows, string scene);
		static partial void StartWindows(WindowsManager windows, string scene);
		static partial void ToolWindows(WindowsManager windows, string scene);

		// Called last when the village, the battle and the editor scenes are built.
		static void Parts(WindowsManager windows, string scene)
		{
			BuildingWindows(windows, scene);
			ResourceWindows(windows, scene);
			ArmyWindows(windows, scene);
			BattleWindows(windows, scene);
			ClanWindows(windows, scene);
			ChatWindows(windows, scene);
			ShopWindows(windows, scene);
			StartWindows(windows, scene);
			ToolWindows(windows, scene);
		}

		// The WindowsManager with its shop, and the BaseWindow store with the worker prefab.
		static WindowsManager WindowsWithShop()
		{
			WindowsManager windows = Add<WindowsManager>("WindowsManager");
			// The shop stays closed until the HUD opens it (its Awake shows the first page).
			windows.Shop = Add<ShopScreen>("ShopScreen", windows.transform, false);
			BaseWindow baseWindow = Add<BaseWindow>("BaseWindow", windows.transform);
			baseWindow.WorkerPrefab = Engine.CreatePrefab("Worker", typeof(WorkerBase));
			WorkerBase worker = baseWindow.WorkerPrefab.GetComponent<WorkerBase>();
			Own<WorkerPathFinder>(worker, "_pathFinder");
			Own<WorkerAnimator>(worker, "_animator");
			// The clan flag sprites of each faction: shapes, colours and backgrounds.
			foreach (FlagInfo flags in new[] { baseWindow.NinjaFlagInfo, baseWindow.PirateFlagInfo })
			{
				flags.Paterns = Sprites(FlagSprites);
				flags.Colors = Sprites(FlagSprites);
				flags.Backgrounds = Sprites(FlagSprites);
			}
			// The windows turn the camera's input off and on.
			windows.cameraManager = (CameraManager)UnityEngine.Object.FindObjectOfType(typeof(CameraManager));
			// The popups: yes/no (shield, no gems, a name typed in its field) and buy with gems.
			windows.popUpWindow = Add<PopUpWindow>("PopUpWindow", windows.transform, false);
			foreach (string button in new[] { "okNetworkButton", "yesNetworkButton", "noNetworkButton" })
				Own<NetworkButton>(windows.popUpWindow, button);
			// What is typed in the popup's field shows in its input text, which the name window reads.
			Own<UnityEngine.UI.InputField>(windows.popUpWindow, "inputField").textComponent = Own<UnityEngine.UI.Text>(windows.popUpWindow, "inputText");
			windows.buyPopUpWindow = Add<BuyPopUpWindow>("BuyPopUpWindow", windows.transform, false);
			// The popup a login shows when buildings of the base fell in a defence.
			windows.attackedPopupWindow = Add<Window>("AttackedPopupWindow", windows.transform, false);
			Own<NetworkButton>(windows.buyPopUpWindow, "buyNetworkButton");
			// The panel a failed request shows outside Preloader carries the game's window with its reconnect, as Preloader's does.
			windows.NoInternetConnectionWindow = new GameObject("NoInternetConnectionWindow");
			windows.NoInternetConnectionWindow.transform.SetParent(windows.transform);
			windows.NoInternetConnectionWindow.SetActive(false);
			Add<NoInternetConnectionErrorWindow>("NoInternetConnectionErrorWindow", windows.NoInternetConnectionWindow.transform);
			return windows;
		}

		const int FlagSprites = 8;

		static Sprite[] Sprites(int count)
		{
			Sprite[] sprites = new Sprite[count];
			for (int i = 0; i < count; i++)
				sprites[i] = Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), new Vector2(0.5f, 0.5f));
			return sprites;
		}

		static void Village()
		{
			Common();
			SceneBuilderWithPrefabs();
			// Started after the builder: the base stands when its Start moves the tutorial on to the pointers.
			Add<LoadingCanvas>("LoadingCanvas");

			WindowsManager windows = WindowsWithShop();
			HeadUpDisplay hud = Add<HeadUpDisplay>("HeadUpDisplay", windows.transform);
			Own<UISilderAnimator>(hud, "goldAnimation");
			Own<UISilderAnimator>(hud, "oilAnimation");
			Own<UISilderAnimator>(hud, "expAnimation");
			Own<TextTimer>(hud, "shieldTimer");
			Add<BottomButtonsManager>("BottomButtonsManager", windows.transform);
			Add<RubishController>("RubishController");
			Set(Add<WallsMover>("WallsMover"), "arrowsPrefab", Engine.CreatePrefab("GroundArrows", typeof(GroundArrows)));
			Add<WallsUpgrader>("WallsUpgrader");
			// "Cannot attack" and the like.
			Add<MessagesManager>("MessagesManager", windows.transform);
			Parts(windows, "GameScene");
		}

		// What the village, the battle and the editor scenes share: camera, event system, touches,
		// ground, building parts, effects and the unit pools.
		static Camera Common()
		{
			// The isometric view: a holder turned as the camera looks (LookAtBuilding's offset, from the
			// field's south-west), the camera panning in the holder's plane; the whole field shows at
			// the default size.
			Transform holder = new GameObject("CameraHolder").transform;
			Vector3 forward = new Vector3(88.5f, -115.5f, 87.5f);
			holder.rotation = Quaternion.LookRotation(forward);
			holder.position = new Vector3(20f, 0f, 20f) - forward.normalized * 150f;
			Camera main = Add<Camera>("Main Camera", holder);
			main.transform.localPosition = Vector3.zero;
			main.transform.localRotation = Quaternion.identity;
			main.orthographic = true;
			main.gameObject.tag = "MainCamera";
			CameraManager cameraManager = main.gameObject.AddComponent<CameraManager>();
			cameraManager.cameraHolder = holder;
			cameraManager.defaultOrthographicSize = 22f;
			cameraManager.minCameraSize = 8f;
			cameraManager.maxCameraSize = 25f;
			cameraManager.resolutionForConfiguration = new Vector2(Screen.width, Screen.height);
			cameraManager.leftLimit = cameraManager.bottomLimit = -30f;
			cameraManager.rightLimit = cameraManager.topLimit = 30f;
			cameraManager.zoomInSpeed = 0.05f;
			cameraManager.autoZoomOutSpeed = 2f;
			cameraManager.touchMoveSpeed = 1f;
			Add<Camera>("UICamera").gameObject.AddComponent<CameraForUI>();
			Add<EventSystem>("EventSystem");
			Add<ObjectsTouchController>("ObjectsTouchController");
			BoxCollider ground = Add<BoxCollider>("Ground");
			ground.gameObject.layer = 9;
			ground.size = new Vector3(40f, 0.01f, 40f);
			ground.center = new Vector3(20f, 0f, 20f);
			BuildingsParts(Add<BuildingsPartsCollection>("BuildingsPartsCollection"));
			Add<EffectPool>("EffectPool");
			UnitsSpawner spawner = Add<UnitsSpawner>("UnitsSpawner");
			List<UnitsSpawner.UnitInfo> units = new List<UnitsSpawner.UnitInfo>();
			foreach (KeyValuePair<EUnitTypeID, Type> pair in UnitClasses)
			{
				bool flying = pair.Value == typeof(AirBomber) || pair.Value == typeof(HeavyAirUnit);
				GameObject prefab = Engine.CreatePrefab(pair.Key.ToString(), pair.Value, typeof(PathFinderController), typeof(UnitAnimator),
					flying ? typeof(BasePathFinder) : typeof(NavMeshAgent));
				Unit unit = (Unit)prefab.GetComponent(pair.Value);
				unit.UnitData.UnitType = pair.Key;
				// The pooled object is the unit's root, moved by its agent (ground) or path finder (air).
				UnityEngine.Object.DestroyImmediate(unit.GroundControlTransform.gameObject);
				unit.GroundControlTransform = prefab.transform;
				PathFinderController path = prefab.GetComponent<PathFinderController>();
				UnityEngine.Object.DestroyImmediate(path.navigationAgent.gameObject);
				path.navigationAgent = prefab.GetComponent<NavMeshAgent>();
				path.basePathFinder = prefab.GetComponent<BasePathFinder>();
				path.walkType = flying ? PathFinderController.WalkType.Flying : PathFinderController.WalkType.OnGround;
				path.unit = unit;
				unit.PathFinderControl = path;
				unit.MeshAnimatorComponent = prefab.GetComponent<UnitAnimator>();
				Set(unit.MeshAnimatorComponent, "_unit", unit);
				// Its looks (Units/TexturesConfig), as the project's prefabs: one level, a blank frame for each facing.
				foreach (string faction in new[] { "Ninja", "Pirate" })
				{
					TexturesConfig looks = Engine.CreatePrefab("Textures" + pair.Key + faction, typeof(TexturesConfig)).GetComponent<TexturesConfig>();
					List<CPostitionsOfLevel> facings = new List<CPostitionsOfLevel>();
					foreach (EUnitAnimationPosition facing in Enum.GetValues(typeof(EUnitAnimationPosition)))
						facings.Add(new CPostitionsOfLevel { AnimationPositionID = facing, TexturePath = "Units/" + pair.Key + faction, MaskPath = "", Meshes = new List<Mesh> { new Mesh() } });
					looks.UnitLevelData.Add(new CUnitLevelData { Level = 1, Data = new List<CTypeOfLevel> { new CTypeOfLevel { Data = facings, AnimationSpeed = 1f,
						AnimationTypeList = new List<EUnitAnimationType> { EUnitAnimationType.Idle, EUnitAnimationType.Walk, EUnitAnimationType.Action } } } });
					Resources.RegisterAsset("Units/TexturesConfig/Textures" + pair.Key + faction, looks);
				}
				Pooler pool = Add<Pooler>("Pool" + pair.Key, spawner.transform);
				pool.prefab = prefab;
				pool.totalAmount = 2;
				pool.amountPerFrame = 2;
				// A serialized class is never null in a scene: the unit's static data is blank until
				// WarriorSpawner first fills it from StaticData.
				units.Add(new UnitsSpawner.UnitInfo { typeID = pair.Key, unitPool = pool, unit = unit,
					data = (UnitsStaticData)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(UnitsStaticData)) });
			}
			spawner.units = units.ToArray();
			return main;
		}

		static void BuildingsParts(BuildingsPartsCollection parts)
		{
			parts.ArrowsPrefab = Part<BuildingArrows>();
			foreach (string arrow in new[] { "_arrowRight", "_arrowLeft", "_arrowForward", "_arrowBackward" })
			{
				BuildingArrow a = Own<BuildingArrow>(parts.ArrowsPrefab, arrow);
				a.gameObject.AddComponent<MeshRenderer>();
				a.ArrowsOffsetBySize = SizeRows(false);
			}
			parts.TimebarPrefab = Part<BuildingTimebar>();
			Own<UISilderAnimator>(parts.TimebarPrefab, "sliderAnimator");
			parts.ButtonsPrefab = Part<BuildingButtons>();
			parts.GridPrefab = Part<BuildingGrid>();
			parts.CollectButtonsPrefab = Part<BuildingCollectButtons>();
			parts.HealthbarPrefab = Part<BuildingHealthbar>();
			parts.TitlePrefab = Part<BuildingTitle>();
			parts.TimebarBarracksPrefab = Part<BuildingTimebar>();
			parts.RangeCirclePrefab = Part<BuildingRangeCircle>();
			parts.RangeCirclePrefabWithRed = Part<BuildingRangeCircle>();
			parts.GroundPrefab = Part<PartGroundUnderObject>();
			parts.DerbisPrefab = Part<PartDebrisObject>();
			parts.ScaffoldPrefab = Part<PartScaffoldNearObject>();
			parts.RearmIconPrefab = Part<RearmIcon>();
		}

		static T Part<T>() where T : Component
		{
			T part = Engine.CreatePrefab(typeof(T).Name, typeof(T)).GetComponent<T>();
			// The per-footprint tables of the part prefabs: sizes 1 to 5, no offset, unit scale.
			foreach (System.Reflection.FieldInfo f in typeof(T).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
			{
				if (f.FieldType == typeof(List<CArrowPositionBySize>)) f.SetValue(part, SizeRows(f.Name.Contains("Scale")));
				if (f.FieldType == typeof(List<CPositionBySize>)) f.SetValue(part, SizeRows(false).ConvertAll(r => new CPositionBySize { Size = r.Size }));
			}
			return part;
		}

		static List<CArrowPositionBySize> SizeRows(bool scale)
		{
			List<CArrowPositionBySize> rows = new List<CArrowPositionBySize>();
			for (int size = 1; size <= 5; size++)
				rows.Add(scale ? new CArrowPositionBySize { X = 1, Y = 1, Z = 1, Size = size } : new CArrowPositionBySize { Size = size });
			return rows;
		}
	}
}
