/*
 * Runs the player's clan castle: it sets up the clan flag sprites, spawns donated defenders in
 * battle and shows the cooldown bar for the next unit request. Awake publishes the castle as the
 * static Instance, and Start loads level data, applies tutorial or destroyed rules, sets the flag
 * and fetches donated units. In battle, InitAI may arm the castle; StartSpawnWarriors then queues
 * donated enemy units, and Update drains the queue one unit per spawn interval. Outside battle,
 * Update drives the request timebar instead. RebuildCastle asks the server to start and then
 * finish an upgrade before resetting the castle's rebuilt state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ClanCastle : Building
{
    #region Variables
    public bool castleIsDestroyed = false;
    /// <summary>
    /// Only one of the two flag setups is filled in per call, chosen by the faction that owns the
    /// clan being shown.
    /// </summary>
    [SerializeField] ClanCastleFlag pirateFlagInfo;
    [SerializeField] ClanCastleFlag ninjaFlagInfo;
    [SerializeField] GameObject flagObject;
    #endregion

    #region Singleton
    /// <summary>
    /// Set in Awake; CanRequestUnits and CheckTimebar read the request time through it rather than
    /// through this.
    /// </summary>
    public static ClanCastle Instance;
    #endregion

    /// <summary>
    /// Fills three stacked sprite renderers for one faction's flag from pattern, color and
    /// background indexes.
    /// </summary>
    [Serializable]
    public class ClanCastleFlag
    {

        [SerializeField] Sprite[] paterns;
        [SerializeField] Sprite[] colors;
        [SerializeField] Sprite[] backgrounds;
        [SerializeField] SpriteRenderer paternSprite;
        [SerializeField] SpriteRenderer colorSprite;
        [SerializeField] SpriteRenderer backgroundSprite;
        [SerializeField] float localOffset;
        [SerializeField] Faction faction;


        /// <summary>
        /// The symbol's emblem_shape picks the pattern, emblem_back the color and emblem_image the
        /// background.
        /// </summary>
        public void Set(SymbolManager symbol)
        {
            Set(symbol.emblem_shape, symbol.emblem_back, symbol.emblem_image);
        }

        public void Set(int paternIndex, int colorIndex, int backgroundIndex)
        {
            var gotColors = ColorSprites;
            var gotPatterns = PatternSprites;
            var gotBorders = BorderSprites;

            // Out-of-range indexes are clamped instead of throwing: with 5 patterns, index 7 shows
            // pattern 4 and index -2 shows pattern 0.
            paternSprite.sprite = gotPatterns[Mathf.Clamp(paternIndex, 0, gotPatterns.Length - 1)];
            colorSprite.sprite = gotColors[Mathf.Clamp(colorIndex, 0, gotColors.Length - 1)];
            backgroundSprite.sprite = gotBorders[Mathf.Clamp(backgroundIndex, 0, gotBorders.Length - 1)];

            // The background renderer is moved to localOffset on y each time, whatever the chosen
            // sprite.
            var localPostion = backgroundSprite.transform.localPosition;
            localPostion.y = localOffset;
            backgroundSprite.transform.localPosition = localPostion;
        }

        /// <summary>
        /// When a BaseWindow exists its faction sprite sets take precedence, so the serialized
        /// arrays are only the fallback; the two properties below follow the same rule.
        /// </summary>
        Sprite[] ColorSprites
        {
            get
            {
                if (BaseWindow.Instance != null)
                {
                    return faction == Faction.ninja ? BaseWindow.Instance.NinjaFlagInfo.Colors : BaseWindow.Instance.PirateFlagInfo.Colors;
                }
                return colors;
            }
        }
        Sprite[] PatternSprites
        {
            get
            {
                if (BaseWindow.Instance != null)
                {
                    return faction == Faction.ninja ? BaseWindow.Instance.NinjaFlagInfo.Paterns : BaseWindow.Instance.PirateFlagInfo.Paterns;
                }
                return paterns;
            }
        }
        Sprite[] BorderSprites
        {
            get
            {
                if (BaseWindow.Instance != null)
                {
                    return faction == Faction.ninja ? BaseWindow.Instance.NinjaFlagInfo.Backgrounds : BaseWindow.Instance.PirateFlagInfo.Backgrounds;
                }
                return backgrounds;
            }
        }

    }

    #region New Code
    #region Enums
    /// <summary>
    /// Moves from READY_TO_SPAWN to SPAWING to SPAWED during a battle; Update spawns only while it
    /// is SPAWING.
    /// </summary>
    public ClanCastleState state;
    #endregion

    #region Privates
    /// <summary>
    /// Pairs each donated unit with its type, in the order StartSpawnWarriors enqueued them.
    /// </summary>
    Queue<KeyValuePair<EUnitTypeID, WarEnemyUnit>> unitsToSpawn;
    const float timeBetwenSpawns = ConstConfig.CASTLE_SPAWN_INTERVAL;
    /// <summary>
    /// Starts at 0, so the first unit spawns on the first frame of SPAWING.
    /// </summary>
    float spawnTimer = 0;
    #endregion

    /// <summary>
    /// Outside battle no AI is added and state keeps its default.
    /// </summary>
    protected override void InitAI()
    {
        if (GameManagers.Instance.isBattle)
        {
            buildingAI = gameObject.AddComponent<AI.ClanCastleAI>();
            buildingAI.Init(this);
            // Arms the castle when the enemy has unit data or a replay is running; && binds
            // tighter than ||, so the replay test stands alone.
            if (WarEnemyData.Instance != null && WarEnemyData.Instance.unitsData.Count > 0
                || ReplyManager.Instance.reply)
                state = ClanCastleState.READY_TO_SPAWN;
        }
    }


    void Awake()
    {
        // Instance is set before the base Awake runs.
        ClanCastle.Instance = this;
        base.Awake();
    }

    #region Override methods
    // Use this for initialization
    void Start()
    {
        // Only the shadow matching the castle's faction stays visible.
        shadowNinjas.SetActive(faction == Faction.ninja);
        shadowPirates.SetActive(faction == Faction.pirate);

        LoadStaticData(typeId);

        base.Start();

        if (isBeingBuild)
            ShowBuildingProcessTexture();

        if (castleIsDestroyed)
        {
            isDraggable = false;
            warState = WarState.isDestroyed;
        }
        else if (TutorialManager.Instance.isTutorial())
        {
            isDraggable = false;
            warState = WarState.isDestroyed;
            // A tutorial castle is shown with level 0 textures, cannot be dragged, counts as
            // destroyed and hides its flag.
            _buildingVisuals.SetupTexture(TexturesBundleType, 0, (int)PriorityOfTextures == 0 ? EFractionType.all : faction.ToEFactionType());
            flagObject.SetActive(false);
        }

        // Runs after the tutorial branch, whose own else-if also hides the flag during the
        // tutorial.
        UpdateFlag();
        UserData.Instance.GetDonatedUnits();
    }

    /// <summary>
    /// Looks up data for the building's typeId field; missing data only logs and leaves health and
    /// build time as they were.
    /// </summary>
    private void LoadStaticData(int typeIp)
    {
        var bsd = StaticData.Instance.GetBuildingDataForId(typeId);
        if (bsd != null)
        {
            LoadStaticData(bsd);

            // GetCurrentLevelData reads the staticData field and ignores bsd, so it relies on
            // LoadStaticData(bsd) having run just before.
            totalBuildingTime = GetCurrentLevelData(bsd).buildingTime;
            totalHealth = GetCurrentLevelData(bsd).hitpoints;
            // Each load restores full health for the current level.
            health = totalHealth;
        }
        else
        {
            Log.Simple("There is no static data for this typeId", "color=yellow");
        }
    }

    // Update is called once per frame
    public void Update()
    {
        // Don't bother with spawning if it's not time to spawn units yet
        if (state == ClanCastleState.SPAWING)
        {
            spawnTimer -= Time.deltaTime;
            if (spawnTimer <= 0)
            {
                // Adding the interval, rather than resetting to it, keeps the leftover time, so at
                // most one unit spawns per frame and the average rate stays even.
                spawnTimer += timeBetwenSpawns;
                spawnNextWarrior();
            }
        }

        // The request timebar and base building updates only run outside battle.
        if (!GameManagers.Instance.isBattle)
        {
            CheckTimebar();
            base.Update();
        }
    }
    #endregion

    #region Spawning ninjas
    /// <summary>
    /// Начало проигрывания анимации появления солдат.
    /// Создает очередь солдат, с каждым вызовом
    /// спавнит по солдату с короткой задержкой, лишь бы
    /// солдаты спавнились по очереди.
    /// </summary>
    public void StartSpawnWarriors()
    {
        if (WarEnemyData.Instance != null)
        {
            state = ClanCastleState.SPAWING;
            unitsToSpawn = new Queue<KeyValuePair<EUnitTypeID, WarEnemyUnit>>();

            // Only units marked isDonated are queued, grouped by unit type in the dictionary's
            // enumeration order.
            foreach (var unitType in WarEnemyData.Instance.unitsData)
                for (int i = 0; i < unitType.Value.Count; i++)
                    if (unitType.Value[i].isDonated)
                        unitsToSpawn.Enqueue(new KeyValuePair<EUnitTypeID, WarEnemyUnit>(unitType.Key, unitType.Value[i]));
        }
        else
            state = ClanCastleState.SPAWED;
    }

    /// <summary>
    /// Each call spawns one unit; the call after the queue runs out clears the enemy unit data and
    /// ends spawning.
    /// </summary>
    private void spawnNextWarrior()
    {
        if (unitsToSpawn != null && unitsToSpawn.Count > 0)
        {
            var currentUnit = unitsToSpawn.Dequeue();
            Vector3 spawnPosition = transform.position;

            // Units appear at the castle's position, with the castle's faction and their donated
            // level.
            WarUnitSpawner.Instance.SpawnEnemyWarrior(currentUnit.Key, spawnPosition, currentUnit.Value.id, faction == Faction.ninja ? EFractionType.ninja : EFractionType.pirates, currentUnit.Value.DonatedLevel);
        }
        else
        {
            WarEnemyData.Instance.unitsData.Clear();
            state = ClanCastleState.SPAWED;
        }
    }
    #endregion

    #region New Timebar

    public bool CanRequestUnits()
    {
        // This is true once more than 1200 of timeSinceRequest's units have passed since the last
        // request.
        return ClanCastle.Instance.timeSinceRequest() > 1200; //20 minutes
    }

    public void CheckTimebar()
    {
        // Request timestamps are in seconds, as in timeSinceRequest. This branch holds for
        // 1200 * 1000 seconds after the last request; the check inside ends the bar after 1200.
        if (UserData.Instance.user_clan_request_timestamp + 1200 * 1000 > UserData.Instance.serverTimestamp) //20 minutes
        {
            // For example, a request made 300 seconds ago gives SetTime(300, 1200), so the bar
            // shows 300 of 1200 seconds.
            float gotTime = ClanCastle.Instance.timeSinceRequest();
            if (gotTime < 1200)
                SetTime(gotTime, 1200);
            else
            {
                // Once the cooldown ends the bar is removed unless the castle is building,
                // upgrading or destroyed, which keeps a bar shown.
                if (!isBeingBuild && !isBeingUpgraded && !Destroyed)
                    RemoveTimebar();
                else
                    AddTimebar();
            }
        }
        else
        {
            if (!isBeingBuild && !isBeingUpgraded && !Destroyed)
                RemoveTimebar();
            else
                AddTimebar();
        }
    }

    /// <summary>
    /// Server time minus the last clan request time, both read from UserData.
    /// </summary>
    public float timeSinceRequest()
    {
        return (float)(UserData.Instance.serverTimestamp - UserData.Instance.user_clan_request_timestamp);
    }
    #endregion

    /// <summary>
    /// Reloads level data after the upgrade so build time and hitpoints match the new level and
    /// health is refilled.
    /// </summary>
    public override void FinishUpgrade()
    {
        base.FinishUpgrade();
        LoadStaticData(typeId);
    }


    #region Clan Rebuild
    /// <summary>
    /// This method is used to fast upgrade castle, which means starting an upgrade
    /// and ending it.
    /// </summary>
    public void RebuildCastle()
    {
        // Both server calls must report error 0; any other error ends the chain and leaves the
        // castle as it was.
        ClientServerManager.Instance.StartUpgradeBuilding(this, null, (finishTimestamp, errorId) =>
        {
            // Successfully started, finish it now
            if (errorId == 0)
            {
                ClientServerManager.Instance.FinishUpgradeBuilding(id, (finishErrorId) =>
                {
                    // Successfully finished upgrading, reset states
                    if (finishErrorId == 0)
                    {
                        UpgradeAsQuaravelBonus();
                    }
                });
            }
        });
    }

    /// <summary>
    /// Called after a successful rebuild; the level checks below run before FinishUpgradeBuilding,
    /// so they see the level the castle had before it.
    /// </summary>
    public void UpgradeAsQuaravelBonus()
    {
        castleIsDestroyed = false;
        // A castle rebuilt from level 0 was left out of the registry; it joins it now.
        if (level == 0)
            ElementRegistrator.Instance.Register(this);
        isDraggable = true;
        if (BottomButtonsManager.Instance != null && level == 0)
            BottomButtonsManager.Instance.FinishedRebuildingClanCastle();
        FinishUpgradeBuilding();
    }
    #endregion

    public void UpdateFlag()
    {
        // Checked in order: own clan outside battle, enemy clan in a multiplayer battle, tutorial,
        // replay with the other user's clan, otherwise hidden.
        if (UserData.Instance.UserIsInClan && !GameManagers.Instance.isBattle)
        {
            flagObject.SetActive(true);
            // UserData stores faction as an int, so it is compared with the enum's cast value.
            if (UserData.Instance.faction == (int)Faction.pirate)
                pirateFlagInfo.Set(UserData.Instance.myClanInfo.symbol);
            else
                ninjaFlagInfo.Set(UserData.Instance.myClanInfo.symbol);
        }
        else if (GameManagers.Instance.isBattle &&
            !WarController.Instance.warIsSingleplayer &&
            WarEnemyData.Instance != null &&
            WarEnemyData.Instance.clanInfo != null &&
            WarEnemyData.Instance.clanInfo.clanId != 0)
        {
            // An enemy clanId of 0 counts as no clan, which hides the flag in the last branch.
            flagObject.SetActive(true);
            if (WarEnemyData.Instance.faction == (int)Faction.pirate)
                pirateFlagInfo.Set(WarEnemyData.Instance.clanInfo.symbol);
            else
                ninjaFlagInfo.Set(WarEnemyData.Instance.clanInfo.symbol);
        }
        else if (TutorialManager.Instance.isTutorial())
        {
            flagObject.SetActive(false);
        }
        else if(ReplyManager.Instance.reply && ReplyManager.Instance.GetOtherUserClanInfo() != null)
        {
            // This branch sets flag sprites but does not change whether flagObject is active.
            if (ReplyManager.Instance.GetOtherUnitFaction() == Faction.pirate)
                pirateFlagInfo.Set(ReplyManager.Instance.GetOtherUserClanInfo().symbol);
            else
                ninjaFlagInfo.Set(ReplyManager.Instance.GetOtherUserClanInfo().symbol);
        }
        else
        {
            flagObject.SetActive(false);
        }
    }

    /// <summary>
    /// Both level lookups ignore bsd and read the staticData field by level.
    /// </summary>
    protected override BuildingLevelStaticData GetCurrentLevelData(BuildingsStaticData bsd = null)
    {
        return staticData.GetLevelsData(level);
    }
    /// <summary>
    /// Reads one level above the current level.
    /// </summary>
    protected override BuildingLevelStaticData GetNextLevelData(BuildingsStaticData bsd = null)
    {
        return staticData.GetLevelsData(level + 1);
    }
    #endregion
}
