/*
 * Records one attack on an enemy base and turns it into a result. One frame after Start it totals
 * the health of every non-wall enemy building and the gold and elixir held in headquarters, mines
 * and storages. Static and spawner events then feed it spawns, spell casts, building hits and
 * destructions, which update the destruction percentage, stars, stolen loot and HUD animations.
 * The end button, the timer, a delayed call after all units die, or reaching 100% all lead to
 * WarWasEnded. Its guard means only the first call fills the static warResult, saves the fight and
 * opens the result window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class WarRegister : MonoBehaviour 
{
    [SerializeField] private WinWindow winWindow;
    [SerializeField] private BattleHudController battleHud;

    /// <summary>
    /// Percentage before the latest building destruction, kept so the damage text can animate from
    /// the old value to the new one.
    /// </summary>
    public int prevProgressPercentage;
    public int progressPercentage;
    /// <summary>
    /// Capped at 3 by AddStar.
    /// </summary>
    public int stars;
    public int stolenGold;
    /// <summary>
    /// Enemy gold still left to steal. It starts as the total from GetBuildingsInfo and shrinks
    /// with each loot, never below 0.
    /// </summary>
    public int avaliableGold;
    public int stolenElixir;
    public int avaliableElixir;
    public int trophiesEarned;

    /// <summary>
    /// Recreated in OnEnable. Each entry holds the warrior, warLifeSeconds at spawn and the spawn
    /// position.
    /// </summary>
    public List<SpawnedWarrior> spawnedWarriors;
    /// <summary>
    /// Number of casts per spell id, filled by SpellSpawned.
    /// </summary>
    public Dictionary<SpellTypeID, int> spawnedSpells;

    public List<BuildingWithLoot> buildingsWithLoot;

    /// <summary>
    /// Seconds since the war started. It is frozen once the war ends and is used as the spawn time
    /// of each warrior.
    /// </summary>
    public float warLifeSeconds;

    /// <summary>
    /// Sum of totalHealth over non-wall buildings. It is the denominator of progressPercentage, so
    /// walls never count toward destruction.
    /// </summary>
    float totalEnemyBuildingsHealth;
    float totalEnemyBuildingsHealthStolen;

    /// <summary>
    /// Guard that makes WarWasEnded run its body once, even though the button, the timer and Invoke
    /// calls can all reach it.
    /// </summary>
    bool warWasEnded;

    /// <summary>
    /// Ensures the 50% star is granted at most once.
    /// </summary>
    bool starFor50PercentsWasAdded;

    /// <summary>
    /// Snapshots of the available totals before any loot. The singleplayer result uses them to
    /// award the full amount on a 100% win.
    /// </summary>
    int availableGoldOnStart;
    int availableElixirOnStart;

    /// <summary>
    /// Static so other code can read the result of the current war through the type.
    /// </summary>
    public static WarResult warResult;

    public static event System.Action onWarWasEndedEvent;

    /// <summary>
    /// Raised once the starting totals are known. The arguments are passed as (elixir, gold).
    /// </summary>
    public static event System.Action<int, int> onAvailableResourcesCalculated;

    public static WarRegister Instance;

    /// <summary>
    /// Instance events of the spawner are subscribed here rather than in OnEnable and removed again
    /// in OnDisable. The result object is keyed by the enemy's id.
    /// </summary>
    void Start() 
    {
        Instance = this;
        warResult = new WarResult(SingletonMonoBehaviour<WarController>.Instance.warEnemyData.id);
        StartCoroutine(GetBuildingsInfo());

        WarUnitSpawner.Instance.unitSpawnedEvent += UnitSpawned;  
        WarUnitSpawner.Instance.allUnitSpanedEvent += AllUnitsSpawned;
        WarUnitSpawner.Instance.allUnitDestroyedEvent += AllUnitsDestroyed;
      
    }

    void Update()
    {
        // Time counts only between the war's start and its end, so time spent before the first
        // unit is placed is excluded.
        if (SingletonMonoBehaviour<WarController>.Instance.warWasStarted && !warWasEnded)
        {
            warLifeSeconds += Time.deltaTime;
        }
    }

    /// <summary>
    /// Runs as a coroutine and yields once, so the storage update and building scan happen one
    /// frame after Start rather than during it.
    /// </summary>
    IEnumerator GetBuildingsInfo()
    {
        yield return null;

        // The enemy's gold and elixir go into its headquarters and storages, which hold the loot.
        ResourceDestributor.Instance.UpdateAllStorageData();

        Dictionary<SceneBuilder.BuildingTypeID, List<Building>> buildings = SingletonMonoBehaviour<ElementRegistrator>.Instance.activeBuilds;
        foreach (KeyValuePair<SceneBuilder.BuildingTypeID, List<Building>> pair in buildings)
        {
            for (int i = 0; i < pair.Value.Count; i++)
            {
                // Walls contribute neither health nor loot.
                if (pair.Value[i] is Wall)
                    continue;

                totalEnemyBuildingsHealth += pair.Value[i].totalHealth;

                if (BuildingCanBeLooted(pair.Value[i]))
                {
                    BuildingWithLoot newBuilding = new BuildingWithLoot(pair.Value[i]);
                    buildingsWithLoot.Add(newBuilding);

                    // In multiplayer the available totals are the sums of each lootable building's
                    // loot. A "both" building adds to both totals.
                    if (!SingletonMonoBehaviour<WarController>.Instance.warIsSingleplayer)
                    {
                        if (newBuilding.lootType == BuildingWithLoot.LootType.gold)
                        {
                            avaliableGold += newBuilding.totalGoldLoot;
                        }
                        else if (newBuilding.lootType == BuildingWithLoot.LootType.elixir)
                        {
                            avaliableElixir += newBuilding.totalElixirLoot;
                        }
                        else if (newBuilding.lootType == BuildingWithLoot.LootType.both)
                        {
                            avaliableGold += newBuilding.totalGoldLoot;
                            avaliableElixir += newBuilding.totalElixirLoot;
                        }
                    }
                }
            }
        }

        // In singleplayer the scanned sums are discarded and the enemy data's gold and elixir are
        // used instead. The lootable buildings are still recorded so hits can yield loot.
        if (SingletonMonoBehaviour<WarController>.Instance.warIsSingleplayer)
        {
            avaliableGold = SingletonMonoBehaviour<WarController>.Instance.warEnemyData.gold;
            avaliableElixir = SingletonMonoBehaviour<WarController>.Instance.warEnemyData.elixir;
        }

        availableElixirOnStart = avaliableElixir;
        availableGoldOnStart = avaliableGold;
        if (onAvailableResourcesCalculated != null)
            onAvailableResourcesCalculated(availableElixirOnStart, availableGoldOnStart);
    }

    void OnEnable()
    {
        spawnedWarriors = new List<SpawnedWarrior>();
        spawnedSpells = new Dictionary<SpellTypeID, int>();

        WarUnitSpawner.firstUnitSpawnedEvent += FirstUnitSpawned;
        TouchOnEnemyField.OnSpellShoudBeSpawned += SpellSpawned;
        Warrior.unitDeadEvent += UnitDied;
        Building.hitInWarEvent += BuildingHit;
        Building.destroyedInWarEvent += BuildingDestroyed;

        BattleHudController.endBattleButtonPressedEvent += WarWasEnded;

        WarTimer.onTimerIsOverEvent += WarWasEnded;
    }

    void OnDisable()
    {
        WarUnitSpawner.firstUnitSpawnedEvent -= FirstUnitSpawned;
        WarUnitSpawner.Instance.unitSpawnedEvent -= UnitSpawned;   
        WarUnitSpawner.Instance.allUnitSpanedEvent -= AllUnitsSpawned;
        TouchOnEnemyField.OnSpellShoudBeSpawned -= SpellSpawned;
        WarUnitSpawner.Instance.allUnitDestroyedEvent -= AllUnitsDestroyed;
        Warrior.unitDeadEvent -= UnitDied;
        Building.hitInWarEvent -= BuildingHit;
        Building.destroyedInWarEvent -= BuildingDestroyed;

        BattleHudController.endBattleButtonPressedEvent -= WarWasEnded;

        WarTimer.onTimerIsOverEvent -= WarWasEnded;
    }

    /// <summary>
    /// Placing the first unit is what starts the war, and with it the timer in Update.
    /// </summary>
    void FirstUnitSpawned()
    {
        SingletonMonoBehaviour<WarController>.Instance.WarWasStarted();
    }

    /// <summary>
    /// Records the spawn time from warLifeSeconds before telling the warrior it has spawned.
    /// </summary>
    void UnitSpawned(Warrior warrior, Vector2 spawnPosition)
    {
        spawnedWarriors.Add(new SpawnedWarrior(warrior, warLifeSeconds, spawnPosition));
        warrior.OnSpawned();
    }

    /// <summary>
    /// The position is ignored. Only the currently selected spell id is counted, starting at 1 on
    /// its first cast.
    /// </summary>
    void SpellSpawned(Vector3 spawnPosition)
    {
        SpellTypeID id = SingletonMonoBehaviour<SpellsManager>.Instance.GetSelectedSpellId();

        if (spawnedSpells.ContainsKey (id))
        {
            int count = 0;
            spawnedSpells.TryGetValue (id, out count);

            spawnedSpells [id] = count + 1;
        }
        else
        {
            spawnedSpells.Add(id, 1);
        }
    }

    void AllUnitsSpawned()
    {
        WarUnitSpawner.Instance.allUnitDestroyedEvent += AllUnitsDestroyed;
    }

    void UnitDied(Warrior warrior)
    {
    }

    /// <summary>
    /// Ends the war one second later through Unity's Invoke by method name. Renaming WarWasEnded
    /// would silently break this call.
    /// </summary>
    void AllUnitsDestroyed()
    {
        Invoke ("WarWasEnded", 1);
    }

    /// <summary>
    /// Converts damage on a lootable building into stolen resources. The matching BuildingWithLoot
    /// entry decides how much loot this hit yields. A "both" building runs the gold block and then
    /// the elixir block. Effects play only when the hit yielded something, and the loop stops at
    /// the first matching entry.
    /// </summary>
    void BuildingHit(Building building, float hitValue)
    {
        if (BuildingCanBeLooted(building))
        {
            for (int i = 0; i < buildingsWithLoot.Count; i++)
            {
                if (buildingsWithLoot[i].building == building)
                {
                    if (buildingsWithLoot[i].lootType == BuildingWithLoot.LootType.gold ||
                        buildingsWithLoot[i].lootType == BuildingWithLoot.LootType.both)
                    {
                        int lootValue = buildingsWithLoot[i].GetGoldLootFromHit(hitValue);
                        
                        // A mine plays the same collect animation for gold and for elixir.
                        // Headquarters and storages have separate gold and essence effects.
                        if (building is Headquarter)
                        {
                            Headquarter hq = (Headquarter)building;
                            if (lootValue > 0)
                                hq.ShowGoldEffect();
                        }
                        else if (building is Mine)
                        {
                            Mine mine = (Mine)building;
                            if (lootValue > 0)
                                mine.AnimationCollect();
                        }
                        else if (building is Storage)
                        {
                            Storage storage = (Storage)building;
                            if (lootValue > 0)
                                storage.ShowGoldEffect();
                        }

                        // Called even when lootValue is 0, so the HUD animators are still set up
                        // for that hit.
                        AddStolenGold(lootValue, building);
                    }
                    if (buildingsWithLoot[i].lootType == BuildingWithLoot.LootType.elixir ||
                        buildingsWithLoot[i].lootType == BuildingWithLoot.LootType.both)
                    {
                        int lootValue = buildingsWithLoot[i].GetElixirLootFromHit(hitValue);

                        if (building is Headquarter)
                        {
                            Headquarter hq = (Headquarter)building;
                            if (lootValue > 0)
                                hq.ShowEssenceEffect();
                        }
                        else if (building is Mine)
                        {
                            Mine mine = (Mine)building;
                            if (lootValue > 0)
                                mine.AnimationCollect();
                        }
                        else if (building is Storage)
                        {
                            Storage storage = (Storage)building;
                            if (lootValue > 0)
                                storage.ShowEssenceEffect();
                        }

                        AddStolenElixir(lootValue, building);
                    }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Walls end the method at once: no camera shake, no server removal and no progress change.
    /// </summary>
    void BuildingDestroyed(Building building)
    {
        if (building is Wall)
        {
            return;
        }   
        
        CameraShaker.Instance.StartShake();

        // Tells the server the building was removed. The callback does nothing.
        SingletonMonoBehaviour<ClientServerManager>.Instance.FightRemoveBuilding(building.id, (id) => { });

        totalEnemyBuildingsHealthStolen += building.totalHealth;

        prevProgressPercentage = progressPercentage;
        // Example: buildings worth 2000 health, with 999 destroyed so far, give 49.95, which
        // rounds to 50. That passes the "> 49" test and grants the 50% star. Results above 100 are
        // clamped by the next lines.
        progressPercentage = Mathf.RoundToInt(totalEnemyBuildingsHealthStolen / totalEnemyBuildingsHealth * 100);

        if (progressPercentage > 100)
            progressPercentage = 100;

        // Reaching 100% adds two stars and schedules the end after one second. Because this is an
        // else-if, the 50% star is not added in the same call. AddStar's cap of 3 keeps the total
        // valid whatever the order in which stars arrive.
        if (progressPercentage == 100)
        {
            AddStar();
            AddStar();
            Invoke ("WarWasEnded", 1);
        }
        else if (!starFor50PercentsWasAdded && progressPercentage > 49)
        {
            starFor50PercentsWasAdded = true;
            AddStar();
        }

        // Destroying the headquarters is an independent star, also capped by AddStar.
        if (building is Headquarter)
        {
            AddStar();
            warResult.headquarterWasDestroyed = true;
        }

        // A destroyed lootable building hands over whatever loot its hits had not already taken.
        if (BuildingCanBeLooted(building))
        {
            for (int i = 0; i < buildingsWithLoot.Count; i++)
            {
                if (buildingsWithLoot[i].building == building)
                {
                    if (buildingsWithLoot[i].lootType == BuildingWithLoot.LootType.gold ||
                        buildingsWithLoot[i].lootType == BuildingWithLoot.LootType.both)
                    {
                        int loot = buildingsWithLoot[i].GetGoldLootThatWasleft();
                        AddStolenGold(loot, building);
                    }

                    if (buildingsWithLoot[i].lootType == BuildingWithLoot.LootType.elixir ||
                        buildingsWithLoot[i].lootType == BuildingWithLoot.LootType.both)
                    {
                        int loot = buildingsWithLoot[i].GetElixirLootThatWasleft();
                        AddStolenElixir(loot, building);
                    }
                    break;
                }
            }
        }

        // The damage panel may be absent, so its animation is only set up when an instance exists.
        if (OverallDamagePanel.Instance != null)
            OverallDamagePanel.Instance.damageTextAnimator.setup(prevProgressPercentage, progressPercentage);
    }

    /// <summary>
    /// Finishes the war once. It raises the end event, locks the camera and then takes one of two
    /// paths. If no unit was ever placed, it sends the player home. Otherwise it decides win or
    /// loss, fills warResult, saves the fight and opens the result window. Revenge is cleared on
    /// both paths.
    /// </summary>
    public void WarWasEnded()
    {
        if (!warWasEnded)
        {
            warWasEnded = true;

            if (onWarWasEndedEvent != null)
                onWarWasEndedEvent();

            CameraManager.canMoveOrZoom = false;

            int leagueGoldBonus = 0;
            int leagueElixirBonus = 0;

            if (SingletonMonoBehaviour<WarController>.Instance.warWasStarted)
            {
                bool win = false;

                warResult.fightProgress = progressPercentage;

                // Win rule: more than 50% destroyed, or at least one star. Since 50% already
                // grants a star, exactly 50% also wins, as does any headquarters kill.
                if (progressPercentage > 50 || stars > 0)
                {
                    win = true;
                    if (!SingletonMonoBehaviour<WarController>.Instance.warIsSingleplayer)
                    {
                        warResult.stars = stars;

                        // Multiplayer win: trophies come from the HUD's base winning amount scaled
                        // by stars through Helper. The defender loses the same number that the
                        // attacker gains.
                        float winTrophies = BattleHudController.Instance.basicNumberOfWinningTrophies;
                        trophiesEarned = Helper.GetWinTrophiesByStars(winTrophies, stars);

                        warResult.attackersTrophies = trophiesEarned;
                        warResult.defendersTrophies = -trophiesEarned;

                        // League bonuses are only set on a multiplayer win. Everywhere else they
                        // stay 0, and that decides which window branch runs below.
                        LeagueStaticData league = SingletonMonoBehaviour<StaticData>.Instance.GetLeague(SingletonMonoBehaviour<UserData>.Instance.league);

                        leagueGoldBonus = league.goldBonus;
                        leagueElixirBonus = league.elixirBonus;

                        warResult.bonusLeagueGold = leagueGoldBonus;
                        warResult.bonsuLeagueElixir = leagueElixirBonus;
                    }
                    else
                    {
                        EditRegisteredDataForSinleplayer();
                    }
                    SaveFightOnServer();
                }
                else
                {
                    if (!SingletonMonoBehaviour<WarController>.Instance.warIsSingleplayer)
                    {
                        // Multiplayer loss: the defender's change is the negated base losing
                        // amount. The attacker's value goes through
                        // Helper.GetTrophiesForNewPlayer.
                        trophiesEarned = BattleHudController.Instance.basicNumberOfLoosingTrophies;

                        warResult.attackersTrophies = Helper.GetTrophiesForNewPlayer(trophiesEarned);
                        warResult.defendersTrophies = -trophiesEarned;

                    }
                    else
                    {
                        EditRegisteredDataForSinleplayer();
                    }
                    SaveFightOnServer();
                }

                // With no league bonus, a loss shows the Helper-adjusted trophies, matching
                // warResult. The else branch is only reached on a multiplayer win with a bonus, so
                // it shows trophiesEarned directly after displaying the bonus.
                if (leagueGoldBonus == 0 && leagueElixirBonus == 0)
                {
                    winWindow.Init(win, 
                        stolenGold, stolenElixir, 
                        win ? trophiesEarned : Helper.GetTrophiesForNewPlayer(trophiesEarned),
                        progressPercentage, 
                        OverallDamagePanel.Instance != null ? OverallDamagePanel.Instance.TotalStars : 0, 
                        spawnedWarriors, spawnedSpells);
                }
                else
                {
                    winWindow.ShowLeagueBonus(leagueGoldBonus, leagueElixirBonus);
                    winWindow.Init(win, 
                        stolenGold, stolenElixir, 
                        trophiesEarned,
                        progressPercentage, 
                        OverallDamagePanel.Instance != null ? OverallDamagePanel.Instance.TotalStars : 0, 
                        spawnedWarriors, spawnedSpells);
                }   
            }
            else
            {
                SingletonMonoBehaviour<WarController>.Instance.GoHome();
            }

            SingletonMonoBehaviour<WarController>.Instance.SetRevenge(false);
        }   
    }

    /// <summary>
    /// Merges this singleplayer run with the enemy data's record of the last match, keeping the
    /// higher stars and the higher progress. It relies on WarWasEnded having set
    /// warResult.fightProgress first, so the 100% check sees this run's progress. Nothing changes
    /// when no earlier record exists.
    /// </summary>
    public void EditRegisteredDataForSinleplayer()
    {
        LastSinglplayerMatchData data = SingletonMonoBehaviour<WarController>.Instance.warEnemyData.lastSinglplayerMatchData;

        if (data != null)
        {
            if (stars > data.stars)
                warResult.stars = stars;
            else
                warResult.stars = data.stars;
            
            // A full clear raises the stolen amounts to at least the starting totals.
            if (warResult.fightProgress == 100)
            {
                if (stolenGold < availableGoldOnStart)
                {
                    stolenGold = availableGoldOnStart;
                }
                if (stolenElixir < availableElixirOnStart)
                {
                    stolenElixir = availableElixirOnStart;
                }
            }

            // Mines are zeroed and everything is reported under storages. Example: stolenGold 300,
            // totalGold 1000 and lootGold 800 give 300 + 1000 − 800 = 500.
            warResult.stolenGoldFromMines = 0;
            warResult.stolenGoldFromStorages = stolenGold + data.totalGold - data.lootGold;
            warResult.stolenElixirFromMines = 0;
            warResult.stolenElixirFromStorages = stolenElixir + data.totalOil - data.lootOil;

            if (warResult.fightProgress < data.progress)
                warResult.fightProgress = data.progress;
        }
    }

    /// <summary>
    /// Blocks the loading screen from starting until the save callback re-enables it.
    /// </summary>
    public void SaveFightOnServer()
    {
        int leagueBefore = SingletonMonoBehaviour<UserData>.Instance.league;

        LoadingCanvas.Instance.canStartLoading = false;
        // Multiplayer, not a replay: the server save and the local history entry are made
        // together. The local save does not wait for the callback.
        if (!SingletonMonoBehaviour<WarController>.Instance.warIsSingleplayer && !SingletonMonoBehaviour<ReplyManager>.Instance.reply)
        {
            SingletonMonoBehaviour<ClientServerManager>.Instance.SaveFight((errorId) => 
                {
                    LoadingCanvas.Instance.canStartLoading = true;
                    int leagueNow = SingletonMonoBehaviour<UserData>.Instance.league;

                    // The league is read before the request and again in the callback. A
                    // difference shows the promotion window and persists the new league.
                    if (leagueNow != leagueBefore)
                    {
                        WindowsManager.findInstance.ShowLeaguePromoted();

                        CustomPlayerPrefs.SetString("league", SingletonMonoBehaviour<UserData>.Instance.league.ToString());
                        CustomPlayerPrefs.Save();
                    }
                });
            
            TrySaveFightLocaly();
        }
        else if (!SingletonMonoBehaviour<ReplyManager>.Instance.reply && !SingletonMonoBehaviour<TutorialManager>.Instance.isTutorial())
        {
            SingletonMonoBehaviour<ClientServerManager>.Instance.SaveSinglepayerFight((errorId) => 
                {
                    LoadingCanvas.Instance.canStartLoading = true;
                });
        }
        else
        {
            // Nothing is saved here, so loading is re-enabled at once.
            LoadingCanvas.Instance.canStartLoading = true;
        }
    }

    /// <summary>
    /// Appends this attack to the player's in-memory attack history, built from warResult plus
    /// opponent details. It does nothing when there is no history list or when in replay mode.
    /// </summary>
    void TrySaveFightLocaly()
    {
        if (SingletonMonoBehaviour<UserData>.Instance.UserAttacksData == null ||
            SingletonMonoBehaviour<ReplyManager>.Instance.reply)
            return;

        UserFightData fightData = new UserFightData(warResult);
        fightData.timestamp = SingletonMonoBehaviour<UserData>.Instance.serverTimestamp;
        fightData.isAttack = true;
        fightData.units = new List<UserFightUnit>();

        fightData.opponentId = SingletonMonoBehaviour<WarController>.Instance.warEnemyData.id;
        // Falls back to "User " followed by the enemy id when the enemy has no name.
        fightData.opponentName = string.IsNullOrEmpty(SingletonMonoBehaviour<WarController>.Instance.warEnemyData.enemyName) ? "User " + SingletonMonoBehaviour<WarController>.Instance.warEnemyData.id : SingletonMonoBehaviour<WarController>.Instance.warEnemyData.enemyName;
        fightData.opponentPalringId = SingletonMonoBehaviour<WarController>.Instance.warEnemyData.quaravelId;
        fightData.opponentFaction = SingletonMonoBehaviour<WarController>.Instance.warEnemyData.faction;
        fightData.opponentTrophies = SingletonMonoBehaviour<WarController>.Instance.warEnemyData.trophies;
        fightData.opponentLeague = SingletonMonoBehaviour<WarController>.Instance.warEnemyData.league;

        // Clan fields are left unset when the enemy has no clan.
        if (SingletonMonoBehaviour<WarController>.Instance.warEnemyData.clanInfo != null)
        {
            fightData.opponentClanId = SingletonMonoBehaviour<WarController>.Instance.warEnemyData.clanInfo.clanId;
            fightData.opponentClanEmblemBack = SingletonMonoBehaviour<WarController>.Instance.warEnemyData.clanInfo.symbol.emblem_back;
            fightData.opponentClanEmblemImage = SingletonMonoBehaviour<WarController>.Instance.warEnemyData.clanInfo.symbol.emblem_image;
            fightData.opponentClanEmblemShape = SingletonMonoBehaviour<WarController>.Instance.warEnemyData.clanInfo.symbol.emblem_shape;
            fightData.opponentClanName = SingletonMonoBehaviour<WarController>.Instance.warEnemyData.clanInfo.clanName;
        }


        // Groups spawned warriors by unit static id with a count. The level stored is that of the
        // first warrior seen with that id.
        foreach (SpawnedWarrior warrior in spawnedWarriors)
        {
            UserFightUnit existUnit = fightData.units.Find(u => u.unit_id == warrior.warrior.UnitData.UnitStaticDataInfo.id);
            if (existUnit == null)
            {
                existUnit = new UserFightUnit(warrior.warrior.UnitData.UnitStaticDataInfo.id, warrior.warrior.UnitData.UnitLevel, 0, 0, 1);
                existUnit.count = 1;
                fightData.units.Add(existUnit);
            }
            else
            {
                existUnit.count++;
            }
        }

        fightData.spells = new List<UserFightSpell>();

        // One entry per spell id, carrying the cast count gathered by SpellSpawned.
        foreach(KeyValuePair<SpellTypeID, int> pair in spawnedSpells)
        {
            UserFightSpell newSpell = new UserFightSpell((int)pair.Key, 0, 0, 0, 0);
            newSpell.count = pair.Value;
            fightData.spells.Add(newSpell);
        }

        SingletonMonoBehaviour<UserData>.Instance.UserAttacksData.Add(fightData);
    }

    bool BuildingCanBeLooted(Building building)
    {
        if (building is Mine || building is Headquarter || building is Storage)
        {
            return true;
        }
        else
            return false;
    }

    /// <summary>
    /// Stars never exceed 3. Extra calls are ignored and do not update the panel.
    /// </summary>
    void AddStar()
    {
        if (stars < 3)
        {
            stars++;
            if (OverallDamagePanel.Instance != null)
                OverallDamagePanel.Instance.AddStar();
        }
    }

    /// <summary>
    /// Adds loot to the totals and animates the HUD from the old values to the new ones. Loot from
    /// a mine counts as mine gold, while headquarters and storage loot counts as storage gold.
    /// Before and after are the player's current gold plus all gold stolen so far, each capped at
    /// TotalGold. Example: CurrentGold 900, 50 stolen earlier and loot 100 give after = 1050,
    /// capped to 1000 with TotalGold 1000, and before = 950. The slider then moves from 0.95 to
    /// 1.0.
    /// </summary>
    void AddStolenGold(int loot, Building building)
    {
        stolenGold += loot;

        if (ReplyUI.Instance != null && SingletonMonoBehaviour<ReplyManager>.Instance.reply)
            ReplyUI.Instance.GrabResources(loot, 0);
        
        if (building is Mine)
        {
            warResult.stolenGoldFromMines += loot;
        }
        else
        {
            warResult.stolenGoldFromStorages += loot;
        }

        int goldA = SingletonMonoBehaviour<UserData>.Instance.CurrentGold + stolenGold;
        int goldB = SingletonMonoBehaviour<UserData>.Instance.CurrentGold + stolenGold - loot;

        if (goldA > SingletonMonoBehaviour<UserData>.Instance.TotalGold)
            goldA = SingletonMonoBehaviour<UserData>.Instance.TotalGold;
        if (goldB > SingletonMonoBehaviour<UserData>.Instance.TotalGold)
            goldB = SingletonMonoBehaviour<UserData>.Instance.TotalGold;

        // The enemy's available gold animates from its value before this loot to after, clamped at
        // 0.
        int availableA = avaliableGold;
        avaliableGold -= loot;
        if (avaliableGold < 0)
            avaliableGold = 0;
        int availableB = avaliableGold;

        BattleHudController.Instance.currentGoldAnimator.setup(goldB, goldA);
        BattleHudController.Instance.availableGoldAnimator.setup(availableA, availableB);

        float percentageB = (float)goldB / SingletonMonoBehaviour<UserData>.Instance.TotalGold;
        float percentageA = (float)goldA / SingletonMonoBehaviour<UserData>.Instance.TotalGold;

        BattleHudController.Instance.currentGoldSliderAnimator.setup(percentageB, percentageA);
    }

    /// <summary>
    /// Elixir counterpart of AddStolenGold. It uses the player's CurrentBlackOil and TotalBlackOil
    /// for the capped before and after values, and shrinks avaliableElixir the same way.
    /// </summary>
    void AddStolenElixir(int loot, Building building)
    {
        stolenElixir += loot;

        if (ReplyUI.Instance != null && SingletonMonoBehaviour<ReplyManager>.Instance.reply)
            ReplyUI.Instance.GrabResources(0, loot);

        if (building is Mine)
        {
            warResult.stolenElixirFromMines += loot;
        }
        else
        {
            warResult.stolenElixirFromStorages += loot;
        }

        int elixirA = SingletonMonoBehaviour<UserData>.Instance.CurrentBlackOil + stolenElixir;
        int elixirB = SingletonMonoBehaviour<UserData>.Instance.CurrentBlackOil + stolenElixir - loot;

        if (elixirA > SingletonMonoBehaviour<UserData>.Instance.TotalBlackOil)
            elixirA = SingletonMonoBehaviour<UserData>.Instance.TotalBlackOil;
        if (elixirB > SingletonMonoBehaviour<UserData>.Instance.TotalBlackOil)
            elixirB = SingletonMonoBehaviour<UserData>.Instance.TotalBlackOil;

        int availableA = avaliableElixir;
        avaliableElixir -= loot;
        if (avaliableElixir < 0)
            avaliableElixir = 0;
        int availableB = avaliableElixir;

        BattleHudController.Instance.currentElixirAnimator.setup(elixirB, elixirA);
        BattleHudController.Instance.availableElixirAnimator.setup(availableA, availableB);

        float percentageB = (float)elixirB / SingletonMonoBehaviour<UserData>.Instance.TotalBlackOil;
        float percentageA = (float)elixirA / SingletonMonoBehaviour<UserData>.Instance.TotalBlackOil;

        BattleHudController.Instance.currentElixirSliderAnimator.setup(percentageB, percentageA);
    }
}
