/*
 * Holds the player's state as a Unity singleton: resources, experience, level, trophies, faction,
 * tutorial progress, clan, shields and raw sections of the game-state JSON. ParseAndSaveData is
 * the full load. It copies server values into backing fields without raising events, reconciles
 * tutorial and faction values with cached preferences, and hands JSON sections to other managers.
 * It then sets initialized and requests clan data. UpdateModel applies partial updates through the
 * public properties, so their static Action events fire and gold and oil changes also refresh
 * ResourceDestributor. Update advances serverTimestamp every frame, and HasShield compares against
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class UserData : SingletonMonoBehaviour<UserData>
{
    /// <summary>
    /// Building ids passed to GetBuildingProductionSpeed by the gold and elixir storage fill-time
    /// estimates.
    /// </summary>
    private const int GOLD_MINE_BUILDING_ID = 1;
    private const int ESSENCE_GENERATOR_BUILDING_ID = 2;

    public bool IsQuaravelFirstBinded;
    public bool IsQuaravelBonusRecieved;
    public bool IsQuaravelBarrakUpdate;
    public bool IsQuaravelDownloadBonusReceived;
    /// <summary>
    /// Client faction code. The static properties below read 0 as ninja, 1 as pirate and 2 as both.
    /// </summary>
    public int faction;
    public int headquarterLevel = 1;
    public bool sendFactionToServer = true;
    /// <summary>
    /// Kept in CustomPlayerPrefs as a string and parsed on every read; with nothing stored it reads
    /// as 0. Each set saves the prefs at once.
    /// </summary>
    public double LastSendMessageTime
    {
        get
        {
            string LastSendMessage = CustomPlayerPrefs.GetString("LastSendMessageTime", "0");
            return double.Parse(LastSendMessage);
        }
        set
        {
            CustomPlayerPrefs.SetString("LastSendMessageTime", value.ToString());
            CustomPlayerPrefs.Save();
        }
    }
    /// <summary>
    /// Advanced by Update with each frame's elapsed seconds; HasShield compares against it.
    /// </summary>
    public double serverTimestamp;
    public StatisticLocalData statistics = new StatisticLocalData();
    private string _vName;
    private uint _shieldSeconds;

    public double user_clan_request_timestamp;
    public int clanId;
    public ClanInfo myClanInfo;
    public int myClanPermission;

    //User data: Statistics        
    public int attacksWon;
    public int defencesWon;
    public int troopsDonated;
    public int troopsRecieved;
    public int league;
    public int quaravelId;
    public int tutorialFinish;
    public int tutorialStep;

    /// <summary>
    /// ParseAndSaveData writes these directly, bypassing the properties, so it raises no change
    /// events. UpdateModel goes through the properties instead.
    /// </summary>
    protected int level;
    protected int currentGold;
    protected int totalGold;
    protected int currentBlackOil;
    protected int totalBlackOil;
    protected int gems;
    protected int trophies;
    protected int trophiesInLeague;
    //USER EXP
    protected int experience;
    protected int totalExperience;
    protected int lastLevel;

    /// <summary>
    /// Raw JSON sections kept for later reads. For example, GetDonatedUnits reads user_units from
    /// gamestateNode, and GetBuildingProductionSpeed walks buildingsNode.
    /// </summary>
    public JSONNode gamestateNode;
    public JSONNode singleplayerNode;
    public JSONNode userAttacksNode;
    public List<UserFightData> userAttacksData;
    public JSONNode userDefencesNode;
    public JSONNode replyNode;
    public JSONNode buildingsNode;
    private List<UserFightData> userDefencesData;
    public int friendRequestsSentCount;

    public int madeATransaction;

    public int userVerifiedOnRegister;

    public bool initialized = false;

    public JSONNode userDataNode;
    /// <summary>
    /// Donated unit ids grouped by unit type; GetDonatedUnits rebuilds it.
    /// </summary>
    public Dictionary<EUnitTypeID, List<int>> clanCastleUnitsData;

    /// <summary>
    /// Static events, so subscribers do not need the instance. The two-int events receive the
    /// current value and then the total, e.g. (currentGold, totalGold).
    /// </summary>
    public static Action<int, int> OnGoldCurrentValueChanged;
    public static Action<int, int> OnOilCurrentValueChanged;
    public static Action<int, int> OnExpCurrentValueChanged;
    public static Action<int> OnGemsCurrentValueChanged;
    public static Action<uint> OnShieldTimeChanged;
    public static Action<int> OnUserLevelChange;
    public static Action<int> OnUserTrophiesChange;
    public static Action<int> OnUserTrophiesInLeagueChange;
    public string villageName
    {
        get
        {
            // Only this check trims. A whitespace-only name reads back as empty, but a non-blank
            // name is returned with its surrounding spaces intact.
            if (string.IsNullOrEmpty(_vName.Trim()))
            {
                return string.Empty;
            }
            else
            {
                return _vName;
            }
        }
        set
        {
            _vName = value;
        }
    }
    public List<UserFightData> UserAttacksData
    {
        get
        {
            return userAttacksData;
        }
    }
    public List<UserFightData> UserDefencesData
    {
        get
        {
            return userDefencesData;
        }
    }

    private void Update()
    {

        // Keeps serverTimestamp running between updates: after 0.5 s of frames it is 0.5 higher.
        serverTimestamp += Time.deltaTime;
    }

    public uint ShieldSeconds
    {
        get
        {
            return _shieldSeconds;
        }
        // Every assignment notifies OnShieldTimeChanged, even when the value is unchanged.
        set
        {
            _shieldSeconds = value;
            if (OnShieldTimeChanged != null)
            {
                OnShieldTimeChanged(_shieldSeconds);
            }
        }
    }
    /// <summary>
    /// The setters of these three static properties are empty, so assigning to them has no effect.
    /// </summary>
    public static bool isPirateFaction
    {
        get
        {
            return SingletonMonoBehaviour<UserData>.Instance.faction == 1;
        }
        set { }
    }
    public static bool isBothFaction
    {
        get
        {
            return SingletonMonoBehaviour<UserData>.Instance.faction == 2;
        }
        set { }
    }
    public static bool isNinjaFaction
    {
        get
        {
            return SingletonMonoBehaviour<UserData>.Instance.faction == 0;
        }
        set { }
    }
    /// <summary>
    /// Stored in CustomPlayerPrefs rather than a field, with -1 meaning no id is stored. The setter
    /// does not call Save, unlike LastSendMessageTime.
    /// </summary>
    public int UserId
    {
        get
        {
            if (CustomPlayerPrefs.HasKey("UserId"))
            {
                return CustomPlayerPrefs.GetInt("UserId");
            }
            return -1;
        }
        set
        {
            CustomPlayerPrefs.SetInt("UserId", value);
        }
    }

    /// <summary>
    /// True only once myClanInfo holds a non-empty clan name, which LoadMyClanData fills; clanId
    /// alone does not decide it.
    /// </summary>
    public bool UserIsInClan
    {
        get
        {
            return (!(myClanInfo == null || string.IsNullOrEmpty(myClanInfo.clanName)));
        }
    }


    /// <summary>
    /// Full load from the game-state node. The node is stored and shared first, then clan
    /// tournament data is parsed, then scalar fields follow. The dependent managers are initialised
    /// near the end, and initialized is set just before the clan request.
    /// </summary>
    public void ParseAndSaveData(SimpleJSON.JSONNode node)
    {
        gamestateNode = node;
        if (SingletonMonoBehaviour<ReplyManager>.Instance != null)
        {
            SingletonMonoBehaviour<ReplyManager>.Instance.userNode = node;
        }

        //USER DATA
        userDataNode = node["user_data"];
        SingletonMonoBehaviour<ClanTournamentManager>.Instance.ParseServerData(node["clan_tournament"]);

        // Flags arrive as integers, and only exactly 1 counts as true.
        if (userDataNode["is_quaravel_bonus_recieved"] != null)
        {
            IsQuaravelBonusRecieved = userDataNode["is_quaravel_bonus_recieved"].AsInt == 1 ? true : false;

        }
        if (userDataNode["is_quaravel_download_bonus_recieved"] != null)
        {
            IsQuaravelDownloadBonusReceived = userDataNode["is_quaravel_download_bonus_recieved"].AsInt == 1 ? true : false;
        } if (userDataNode["is_quaravel_first_binded"] != null)
        {
            IsQuaravelFirstBinded = userDataNode["is_quaravel_first_binded"].AsInt == 1 ? true : false;

        }
        if (userDataNode["id"] != null)
        {
            UserId = userDataNode["id"].AsInt;
        }

        if (userDataNode["quaravel_id"] != null)
        {
            quaravelId =
            userDataNode["quaravel_id"].AsInt;
        }

        // The village name also drives the tutorial check below: a non-empty name counts as past
        // the tutorial.
        villageName = userDataNode["name"].Value;

        bool isNeedToSync = false;

        if (userDataNode["tutorial_step"] != null)
        {
            tutorialStep =
            userDataNode["tutorial_step"].AsInt;

        }

        // A cached tutorial step (the default -1 means none) overrides the server value. The key
        // is deleted after use, and the sync flag is set so the server receives the local value.
        int tutorialStepCash = CustomPlayerPrefs.GetInt("TutorialStep", -1);
        if (tutorialStepCash != -1)
        {
            tutorialStep = tutorialStepCash;
            CustomPlayerPrefs.DeleteKey("TutorialStep");
            isNeedToSync = true;
        }
        if (userDataNode["tutorial_finish"] != null)
        {
            tutorialFinish =
            userDataNode["tutorial_finish"].AsInt;
        }


        // Same pattern for the finish flag: a cached value wins, is deleted, and triggers a sync.
        int finishTutorialCash = CustomPlayerPrefs.GetInt("FinishTutorial", -1);
        if (finishTutorialCash != -1)
        {
            tutorialFinish = finishTutorialCash;
            CustomPlayerPrefs.DeleteKey("FinishTutorial");
            isNeedToSync = true;

        }

        // A player who already has a village name is treated as finished: finish becomes 1, the
        // step becomes 99999999, and a sync is requested.
        if (tutorialFinish != 1 && !string.IsNullOrEmpty(villageName))
        {
            tutorialFinish = 1;
            tutorialStep = 99999999;
            isNeedToSync = true;
        }
        // A single SetTutorialStep call sends both the step and the finish flag when any of the
        // three overrides above applied.
        if (isNeedToSync)
        {
            SingletonMonoBehaviour<ClientServerManager>.Instance.SetTutorialStep(tutorialStep, tutorialFinish);

            isNeedToSync = false;
        }

        if (userDataNode["country"] != null)
        {
            statistics.userCountry = userDataNode["country"];
        }

        // The server faction is converted to a client code. A result of 0 falls back to the
        // faction saved in prefs, which itself defaults to 0.
        faction = Helper.FactionServerToClient(userDataNode["faction"].AsInt);

        if (faction == 0)
        {
            faction = CustomPlayerPrefs.GetInt("faction", 0);
        }

        if (userDataNode["user_clan_request_timestamp"] != null)
        {
            user_clan_request_timestamp = userDataNode["user_clan_request_timestamp"].AsDouble;
        }
        if (userDataNode["clan_id"] != null)
        {
            clanId = userDataNode["clan_id"].AsInt;
        }

        // Resources and trophies go into the backing fields, not the properties, so the load
        // raises no change events and no storage refreshes.
        if (userDataNode["gold"] != null)
        {
            currentGold = userDataNode["gold"].AsInt;
        }
        if (userDataNode["total_gold"] != null)
        {
            totalGold = userDataNode["total_gold"].AsInt;
        }
        if (userDataNode["elixir"] != null)
        {
            currentBlackOil = userDataNode["elixir"].AsInt;
        }
        if (userDataNode["total_elixir"] != null)
        {
            totalBlackOil = userDataNode["total_elixir"].AsInt;
        }
        if (userDataNode["gems"] != null)
        {
            gems = userDataNode["gems"].AsInt;
        }
        if (userDataNode["trophies"] != null)
        {
            trophies = userDataNode["trophies"].AsInt;
        }
        if (userDataNode["trophies_league"] != null)
        {
            trophiesInLeague = userDataNode["trophies_league"].AsInt;
        }

        if (userDataNode["shield"] != null)
        {
            // ShieldSeconds is set through its property, so OnShieldTimeChanged fires here. The
            // int is cast to uint, so a negative value wraps to a large number.
            ShieldSeconds = (uint)userDataNode["shield"].AsInt;
        }

        // user shields cooldown
        JSONNode shieldsNode = node["user_shields_cooldowns"];
        // Cooldown timestamps are routed by shield_id into shield1Cooldown to shield3Cooldown.
        // Other ids are ignored, and shields missing from the array keep their previous value.
        for (int i = 0; i < shieldsNode.Count; ++i)
        {
            int shieldId = shieldsNode[i]["shield_id"].AsInt;
            switch (shieldId)
            {
                case 1:
                    shield1Cooldown = shieldsNode[i]["timestamp"].AsDouble;
                    break;
                case 2:
                    shield2Cooldown = shieldsNode[i]["timestamp"].AsDouble;
                    break;
                case 3:
                    shield3Cooldown = shieldsNode[i]["timestamp"].AsDouble;
                    break;
                default:
                    break;
            }
        }
        //EXP
        if (userDataNode["exp"] != null)
        {
            experience = userDataNode["exp"].AsInt;
        }
        if (userDataNode["total_exp"] != null)
        {
            totalExperience = userDataNode["total_exp"].AsInt;
        }

        //LEVEL
        if (userDataNode["level"] != null)
        {
            level = userDataNode["level"].AsInt;
        }
        // When present, the league is also written to prefs as a string and saved.
        if (userDataNode["league"] != null)
        {
            league = userDataNode["league"].AsInt;
            if (CustomPlayerPrefs.HasKey("league"))
            {
                string savedLeague = CustomPlayerPrefs.GetString("league", string.Empty);
                string data = userDataNode["league"];
                if ((savedLeague.Length > 0) && data.Length > 0)
                {
                    int oldLeague = int.Parse(savedLeague);
                    int newLeague = int.Parse(data);
                    if (oldLeague != newLeague)
                    {
                    }
                }
            }
            CustomPlayerPrefs.SetString("league", league.ToString());
            CustomPlayerPrefs.Save();
        }

        if (userDataNode["attacks_won"] != null)
        {
            attacksWon = userDataNode["attacks_won"].AsInt;
        }
        if (userDataNode["defences_won"] != null)
        {
            defencesWon = userDataNode["defences_won"].AsInt;
        }

        if (userDataNode["troops_donated"] != null)
        {
            troopsDonated = userDataNode["troops_donated"].AsInt;
        }

        if (userDataNode["troops_recieved"] != null)
        {
            troopsRecieved = userDataNode["troops_recieved"].AsInt;
        }


        if (node["user_singleplayer"] != null)
        {
            singleplayerNode = node["user_singleplayer"];
        }
        CounterByStringKey.Init();

        if (node["user_buildings"] != null)
        {
            buildingsNode = node["user_buildings"];
        }
        // Researches, spells and achievements go to their own managers only when their section is
        // in the node.
        if (node["user_researches"] != null)
        {
            SingletonMonoBehaviour<ResearcesManager>.Instance.Initialize(node["user_researches"]);
        }

        if (node["user_spells"] != null)
        {
            SingletonMonoBehaviour<SpellsManager>.Instance.Initialize(node["user_spells"]);
        }

        if (node["user_achievments"] != null)
        {
            AchievementHandler.Init(node["user_achievments"]);
        }

        // Workers are initialised only when both the free and the total builder counts are
        // present.
        if ((userDataNode["builders"] != null) && (userDataNode["total_builders"] != null))
        {
            WorkerModel.Initialize(userDataNode["builders"].AsInt, userDataNode["total_builders"].AsInt);
        }

        if (userDataNode["friends_request_count"] != null)
        {
            friendRequestsSentCount = userDataNode["friends_request_count"].AsInt;
        }

        if (userDataNode["first_purchase"] != null)
        {
            madeATransaction = userDataNode["first_purchase"].AsInt;
        }

        if (userDataNode["verified_on_register"] != null)
        {
            userVerifiedOnRegister = userDataNode["verified_on_register"].AsInt;
        }

        // These three managers are initialised on every call, after the user fields above are set.
        SingletonMonoBehaviour<WorkerHandler>.Instance.Init();

        SingletonMonoBehaviour<TutorialManager>.Instance.LoadSteps();

        SingletonMonoBehaviour<PushNotificationsManager>.Instance.Init();

        // initialized turns true before the clan request. That request's callback sets myClanInfo
        // later.
        initialized = true;
        LoadMyClanData();
    }

    /// <summary>
    /// Replaces both lists with new objects built from user_attacks and user_defendes. The bool is
    /// true for entries of the attack list and false for the defence list.
    /// </summary>
    public void UpdateFightsData(JSONNode node)
    {
        userAttacksNode = node["user_attacks"];
        userAttacksData = new List<UserFightData>();
        foreach (JSONNode subnode in userAttacksNode.Childs)
        {
            UserFightData tempUserFightData = new UserFightData(subnode, true);
            userAttacksData.Add(tempUserFightData);
        }
        userDefencesNode = node["user_defendes"];
        userDefencesData = new List<UserFightData>();
        foreach (JSONNode subnode in userDefencesNode.Childs)
        {
            UserFightData tempUserFightData = new UserFightData(subnode, false);
            userDefencesData.Add(tempUserFightData);
        }
    }

    /// <summary>
    /// Partial update that applies only the keys present, with a null node doing nothing. Values go
    /// through their properties so listeners, ResourceDestributor and the level change handling
    /// react. Worker counts go to WorkerModel.Instance, and league is set on the field without an
    /// event.
    /// </summary>
    public void UpdateModel(JSONNode userModel)
    {
        if (userModel != null)
        {
            if (userModel["gems"] != null)
            {
                Gems = userModel["gems"].AsInt;
            }
            if (userModel["gold"] != null)
            {
                CurrentGold = userModel["gold"].AsInt;
            }
            if (userModel["total_gold"] != null)
            {
                TotalGold = userModel["total_gold"].AsInt;
            }
            if (userModel["elixir"] != null)
            {
                CurrentBlackOil = userModel["elixir"].AsInt;
            }
            if (userModel["total_elixir"] != null)
            {
                TotalBlackOil = userModel["total_elixir"].AsInt;
            }
            if (userModel["exp"] != null)
            {
                Experience = userModel["exp"].AsInt;
            }
            if (userModel["total_exp"] != null)
            {
                TotalExperience = userModel["total_exp"].AsInt;
            }


            if (userModel["builders"] != null)
            {
                WorkerModel.Instance.SetFreeWorkersValue(userModel["builders"].AsInt);
            }
            if (userModel["total_builders"] != null)
            {
                WorkerModel.Instance.SetTotalWorkersValue(userModel["total_builders"].AsInt);
            }
            if (userModel["level"] != null)
            {
                Level = userModel["level"].AsInt;
            }
            if (userModel["league"] != null)
            {
                league = userModel["league"].AsInt;
            }
            // handle shield time change
            if (userModel["shield"] != null)
            {
                ShieldSeconds = (uint)userModel["shield"].AsInt;
            }
        }
    }

    /// <summary>
    /// Requests clan clanId when it is non-zero. The callback stores the result on errorId 0 and
    /// sets myClanInfo to null on any other error. With clanId 0 nothing changes, so an earlier
    /// myClanInfo stays.
    /// </summary>
    public void LoadMyClanData()
    {
        if (clanId != 0)
        {
            SingletonMonoBehaviour<ClientServerManager>.Instance.GetClanData(clanId, null, delegate (int errorId, ClanInfo clanInfo)
            {
                if (errorId == 0)
                {
                    myClanInfo = clanInfo;
                }
                else
                {
                    myClanInfo = null;
                }
            });
        }
    }

    /// <summary>
    /// Scans user_units for entries with is_donated 1 and groups their ids by unit type: donated
    /// units 10 and 11 of type 3 give {3: [10, 11]}. The new dictionary replaces
    /// clanCastleUnitsData, and if gamestateNode is null nothing changes.
    /// </summary>
    public void GetDonatedUnits()
    {
        if (SingletonMonoBehaviour<UserData>.Instance.gamestateNode != null)
        {
            JSONNode unitsNode = SingletonMonoBehaviour<UserData>.Instance.gamestateNode["user_units"];
            Dictionary<EUnitTypeID, List<int>> dict = new Dictionary<EUnitTypeID, List<int>>();
            for (int i = 0; i < unitsNode.Count; i++)
            {
                if (unitsNode[i]["is_donated"].AsInt == 1)
                {

                    EUnitTypeID unitType = (EUnitTypeID)unitsNode[i]["unit_id"].AsInt;
                    List<int> unitIds = null;
                    dict.TryGetValue(unitType, out unitIds);
                    if (unitIds == null)
                    {
                        unitIds = new List<int>();
                        dict.Add(unitType, unitIds);
                    }
                    unitIds.Add(unitsNode[i]["id"].AsInt);
                }
            }

            SingletonMonoBehaviour<UserData>.Instance.clanCastleUnitsData = dict;
        }
    }

    #region GoldSunctions

    public int TotalGold
    {
        get { return totalGold; }
        // Setting the total also reports the current value, because listeners receive both
        // together.
        set
        {
            totalGold = value;
            if (OnGoldCurrentValueChanged != null)
            {
                OnGoldCurrentValueChanged(currentGold, totalGold);
            }
        }
    }

    #endregion GoldSunctions

    #region OilSunctions

    public int CurrentBlackOil
    {
        get
        {
            return currentBlackOil;
        }
        // Unlike the total setter, changing the current amount also refreshes the oil storage data
        // in ResourceDestributor.
        set
        {
            currentBlackOil = value;
            if (OnOilCurrentValueChanged != null)
            {
                OnOilCurrentValueChanged(currentBlackOil, totalBlackOil);
            }
            ResourceDestributor.Instance.UpdateOilStorageData();
        }
    }

    public int TotalBlackOil
    {
        get { return totalBlackOil; }
        set
        {
            totalBlackOil = value;
            if (OnOilCurrentValueChanged != null)
            {
                OnOilCurrentValueChanged(currentBlackOil, totalBlackOil);
            }
        }
    }

    #endregion OilSunctions

    #region GemsSunctions

    public int Gems
    {
        get { return gems; }
        set
        {
            gems = value;
            if (OnGemsCurrentValueChanged != null)
            {
                OnGemsCurrentValueChanged(gems);
            }
        }
    }

    #endregion GemsSunctions

    #region Trophies Functions

    /// <summary>
    /// UpdateModel does not set Trophies or TrophiesInLeague; their events fire only when these
    /// properties are assigned.
    /// </summary>
    public int Trophies
    {
        get { return trophies; }
        set
        {
            trophies = value;
            if (OnUserTrophiesChange != null)
            {
                OnUserTrophiesChange(trophies);
            }
        }
    }

    public int TrophiesInLeague
    {
        get { return trophiesInLeague; }
        set
        {
            trophiesInLeague = value;
            if (OnUserTrophiesInLeagueChange != null)
            {
                OnUserTrophiesInLeagueChange(trophiesInLeague);
            }
        }
    }

    #endregion Trophies Functions

    #region EXPSunctions

    public int Experience
    {
        get
        {
            return experience;
        }
        set
        {
            experience = value;
            if (OnExpCurrentValueChanged != null)
            {
                OnExpCurrentValueChanged(experience, totalExperience);
            }
        }
    }

    public int TotalExperience
    {
        get { return totalExperience; }
        set
        {
            totalExperience = value;
            if (OnExpCurrentValueChanged != null)
            {
                OnExpCurrentValueChanged(experience, totalExperience);
            }
        }
    }

    #endregion

    #region LEVELSunctions

    public int Level
    {
        get
        {
            return level;
        }
        set
        {
            // The previous level is kept before overwriting, so the setter can tell a real change
            // from a repeated assignment.
            lastLevel = level;
            level = value;
            // Listeners, the level-up sound and the analytics event fire only if someone is
            // subscribed to level changes. They fire only when the assigned level differs from the
            // previous one.
            if (OnUserLevelChange != null && level != lastLevel)
            {
                Sounds.UIOnLevelUp();
                LevelUpDDNAEvent.create().execute();
                OnUserLevelChange(level);
            }
        }
    }
    #endregion LEVELSunctions

    #region UpgradeTimeCalculation
    public int CurrentGold
    {
        get
        {
            return currentGold;
        }
        // Like CurrentBlackOil, setting the current gold also refreshes the gold storage data.
        set
        {
            currentGold = value;
            if (OnGoldCurrentValueChanged != null)
            {
                OnGoldCurrentValueChanged(currentGold, totalGold);
            }
            ResourceDestributor.Instance.UpdateGoldStorageData();
        }
    }


    /// <summary>
    /// Seconds to fill storage: the missing amount divided by per-second production, truncated to
    /// int. Total 10000, current 4000 and production of 1 per second give 6000.
    /// </summary>
    public int TimeRequiredToFillElixirStorage()
    {
        return (int)(((float)(totalBlackOil - currentBlackOil) / GetBuildingProductionSpeed(ESSENCE_GENERATOR_BUILDING_ID)));
    }

    public int TimeRequiredToFillGoldStorage()
    {
        return (int)(((float)(totalGold - currentGold) / GetBuildingProductionSpeed(GOLD_MINE_BUILDING_ID)));
    }

    /// <summary>
    /// Sums the hourly production of every building in buildingsNode with the given id, each at its
    /// own level, then converts the sum to per second. Two buildings producing 1800 per hour each
    /// give 3600 / 3600 = 1. With no matching building the result is 0.
    /// </summary>
    public float GetBuildingProductionSpeed(int productorId)
    {
        float speed = 0;
        JSONNode buildingNode = null;
        int buildingId = 0, buildingLevel = 0;
        for (int i = 0; i < buildingsNode.Count; i++)
        {
            buildingNode = buildingsNode[i].AsObject;
            buildingId = buildingNode["building_id"].AsInt;
            if (buildingId != productorId)
            {
                continue;
            }
            buildingLevel = buildingNode["level"].AsInt;
            speed += SingletonMonoBehaviour<StaticData>.Instance.GetBuildingDataForId(buildingId).GetLevelsData(buildingLevel).getProductionAmount();
        }

        speed = speed / 60 / 60; // hardcoded - speed from server per hour
        return speed;
    }
    #endregion UpgradeTimeCalculation

    #region Clan fields
    public bool IsClanLeader
    {
        get
        {
            // Both checks need clanId above 0 as well as the matching permission, so a permission
            // value without a clan gives false.
            return (clanId > 0 && myClanPermission == 4); //4 - Leader
        }
    }
    public bool IsCoClanLeader
    {
        get
        {
            return (clanId > 0 && myClanPermission == 3); //3 - CoLeader
        }
    }
    #endregion

    #region Shield Fields

    /// <summary>
    /// Cooldown timestamps per shield id, filled by ParseAndSaveData and 0 until the server sends
    /// one.
    /// </summary>
    public double shield1Cooldown = 0;
    public double shield2Cooldown = 0;
    public double shield3Cooldown = 0;

    public bool HasShield
    {
        get
        {
            // Treats ShieldSeconds as a point on the serverTimestamp clock; equality still counts
            // as shielded.
            return (ShieldSeconds >= serverTimestamp);
        }
    }
    #endregion Shield Fields
}

/// <summary>
/// Tournament reward state: id, reward timestamp and whether it was already rewarded. Each key is
/// read only when present, so a null node or a missing key leaves the defaults, with IsRewarded
/// false.
/// </summary>
[Serializable]
public class CTournamentRewards
{
    public int ID;
    public double RewardingTimestamp;
    public Boolean IsRewarded = false;

    public CTournamentRewards()
    { }

    public CTournamentRewards(SimpleJSON.JSONNode node)
    {
        if (node != null)
        {
            SimpleJSON.JSONNode tmpNode = node["rewarding_timestamp"];
            if (tmpNode != null)
            {
                RewardingTimestamp = tmpNode.AsDouble;
            }
            tmpNode = node["id"];
            if (tmpNode != null)
            {
                ID = tmpNode.AsInt;
            }
            tmpNode = node["is_rewarded"];
            if (tmpNode != null)
            {
                IsRewarded = tmpNode.AsBool;
            }
        }
    }
}
