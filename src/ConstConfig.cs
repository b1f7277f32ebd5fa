
/*
 * Holds game-wide settings as static members: building type groups named for the AI, timings,
 * tutorial step ids, map and name limits, and a clan name pattern. const members are fixed and
 * copied into calling code at compile time, while the static fields can be reassigned at runtime.
 */
using UnityEngine;


public static class ConstConfig
{ 

	// 1. Base config


    public static  SceneBuilder.BuildingTypeID[] AI_RESOURCE_TYPES = new[] 
    {
        SceneBuilder.BuildingTypeID.ElixirStorage,
        SceneBuilder.BuildingTypeID.ElixirGenerator,
        SceneBuilder.BuildingTypeID.GoldMine,
        SceneBuilder.BuildingTypeID.GoldStorage
    };

    public static SceneBuilder.BuildingTypeID[] AI_DEFENCE_TYPES = new[] 
    {
        SceneBuilder.BuildingTypeID.ArrowTower,
        SceneBuilder.BuildingTypeID.FireTower,
        SceneBuilder.BuildingTypeID.AirDefense,
        SceneBuilder.BuildingTypeID.CannonTower,
        SceneBuilder.BuildingTypeID.Multirocket,
        SceneBuilder.BuildingTypeID.InvisibleTower
    };

    public static SceneBuilder.BuildingTypeID[] AI_WALL_TYPES = new[] 
    {
        SceneBuilder.BuildingTypeID.Wall
    };

    /// <summary>
    /// An empty group that lists no building types.
    /// </summary>
    public static SceneBuilder.BuildingTypeID[] AI_DEFAULT_TYPES = new SceneBuilder.BuildingTypeID[] 
    {
    };

	public const string GOOGLE_PLAY_STORE_URL = "https://play.google.com/store/apps/details?id=com.example.app";
	public const string APPLE_STORE_URL = "https://itunes.apple.com/us/app/example-app/id000000000?mt=8"; 
	
	public const int LOCAL_CLIENT_VERSION = 18;
	public const float UI_ELEMENT_ANIMATION_TIME = 30f;
	public const float AI_UPDATE_INTERVAL = 0.1f;
	public const float CASTLE_SPAWN_INTERVAL = 0.2f;
	public const float TRAP_TRIGGER_DELAY = 0.5f;
	public const int TUTORIAL_UNITS_TRAIN_COUNT = 20;
	public const int TUTORIAL_BUILD_CANNON_STEP_ID = 1505;
	public const int QUARAVEL_BONUS_2 = 100;
	public const int QUARAVEL_DOWNLOAD_BONUS_1 = 250;
	public static float BUILDING_BOUNDS_SCALE = 0.71f;
	public const int QUARAVEL_DOWNLOAD_BONUS_4 = 20;
	public const int BARACKS_SPEED = 4;
	public const int BARACKS_SPEED_DAY = 2;
	public const int SPELLFACTORY_SPEED = 4;
	public const int SPELLFACTORY_SPEED_DAY = 2;
	public static int MAX_SORTING_VALUE_UNITS = 97;
	public const int LEAGUES_COUNT = 16;
	public static int UNITS_WALL_DESTROYED_TRIGGER_SQR_RADIUS = 64;
	public const int NOTIFICATIONS_FLUSH_TICK_TIME = 5;
	/// <summary>
	/// BundlesManager.Start launches this many DownloadingThread coroutines, which all run on the
	/// main thread and take requests from one shared queue.
	/// </summary>
	public const int BUNDLE_DOWNLOAD_THREADS = 5;
	/// <summary>
	/// ResourcesManager waits this many seconds between cache sweeps.
	/// </summary>
	public const float RESOURCE_MANGER_UNLOAD_INTERVAL = 1.0f;
	/// <summary>
	/// An unreferenced cache entry must go this many seconds without access before a sweep unloads
	/// it.
	/// </summary>
	public const float RESOURCE_MANGER_CACHE_UNLOAD_TIME = 5.0f;
	/// <summary>
	/// This float is compared against the integer count of entries removed so far in one sweep, so
	/// 3 stops the sweep after its third unload.
	/// </summary>
	public const float RESOURCE_MANGER_MAX_UNLOADS_PER_BATCH = 3f;
	/// <summary>
	/// The pattern is anchored at both ends with +, so a name must be non-empty and made wholly of
	/// digits, space, !, _, -, ASCII letters, Cyrillic А through я, and the further listed Unicode
	/// ranges and accented letters.
	/// </summary>
	public static string CLAN_NAME_REGEXP_PATTERN = "^[0-9 !_\\-A-Za-zА-я\u0600-ۿݐ-ݿࢠ-ࣿﭐ-﷿ﹰ-\uFEFFÀ-ÃÇÉÊÍÒ-ÖÚâãçéêíò-õúüÅÄÖåäö]+$";
	public static double CLAN_TOURNAMENT_UPDATE_COOLDOWN = 10.0;
	public static int CLAN_TOURNAMENT_MAX_UPDATE_REQUESTS_NUMBER = 6;
	public static Vector3 UNIT_FORWARD_VECTOR_ON_SCENE = new Vector3(-1f, -1f, 0.0f);
	public static float WORKER_CHANGE_POSITION = 5f;
	/// <summary>
	/// A mutable process-wide flag that starts false.
	/// </summary>
	public static bool applicationIsQuitting = false;
	public static float PROJECTILE_SPEED = 15f;
	public static float TRAP_APPEAR_TIME = 1f;
	public static float PARTICLE_EFFECT_SPEED = 0.65f;
	public static int MAP_SIZE_X = 40;
	public static int MAP_SIZE_Z = 40;
	public static float TRAP_BOMB_CAMERA_OFFSET = 0.5f;
	public static float TRAP_SPIKE_CAMERA_OFFSET = 0.7f;
	public static float TRAP_BIGBOMB_CAMERA_OFFSET = 0.2f;
	public static float TRAP_AIRBOMB_CAMERA_OFFSET = -1.9f;
	public static float TRAP_AIRDESTROYER_CAMERA_OFFSET = 0.0f;
	public static int NAME_MINIMUM_LENGHT = 4;
	public static int NAME_MAXIMUM_LENGHT = 20;
	public static int TUTORIAL_MINIMUM_STEP_FOR_BARRACKS = 4700;
	public static double UNIT_FINISH_RETRY_INTERVAL = 3.0;
	public static int UNIT_FINISH_RETRY_COUNT = 5;
	public static float BARRACKS_TIMEBAR_SCALE_X = 0.4298274f;
	public static int TUTORIAL_FINISH_CREATE_CAMP_STEP = 4503;
	public static string FLAG_ANIMTION_TEXTURE_PATH = "Buildings/DecorFlags/DecorFlag";
	public static int RACIAL_DECORATION_TYPE = 12;
	public static int RESTORE_BUILDING_TIME = 12;
	public static int UNIT_SHARE_TARGET_RADIUS = 15;
	public static int TUTORIAL_GOLDMINE_STEP = 450;
	public static int TUTORIAL_CARPNER_STEP = 500;
	public static int TUTORIAL_BOMB_STEP = 1400;
	public static int TUTORIAL_ESENCE_STEP = 2200;
	public static int TUTORIAL_TRAININGCENTER_STEP = 4000;
	public static int TUTORIAL_CAMP_STEP = 4400;
	public static int TUTORIAL_START_TRAINING_UNITS_STEP = 4800;
	public static int TUTORIAL_FINISH_TRAINING_UNITS_STEP = 4805;
}
