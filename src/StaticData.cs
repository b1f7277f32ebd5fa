/*
 * Holds the game's static configuration as a singleton. CreateDataNode must run first: it makes
 * new lists and parses JSON from either the bundled "static" resource or the copy cached in
 * CustomPlayerPrefs. ParseDataFromNode then turns each top-level section into typed records,
 * passes the building, trap, decoration and shield lists to ShopHandler, and registers bundle
 * servers. The lookup methods find records by id with linear scans and return null on a miss.
 * Version numbers and the raw JSON are kept in CustomPlayerPrefs, where -1 or an empty string
 * means nothing has been stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UnityEngine;


public class StaticData : SingletonMonoBehaviour<StaticData>
{
    public List<AchievementsStaticData> AchievementsStaticDataList;
    public List<ObstaclesStaticData> obstaclesData;
    public List<BuildingsStaticData> buildingsData;
    public List<CCInApp> inAppPackages;
    public List<TrapStaticData> TrapsStaticDataList;
    public List<DecorationStaticData> decorationStaticData;
    public List<ShieldStaticData> shieldsData;
    public List<LeagueStaticData> leaguesData;
    public List<MatchCostStaticData> matchCostData;
    public List<SpellsStaticData> spellsStaticData;
    public List<FightsStaticData> fightsStaticData;
    public List<TournamentsRewardStaticData> tournamentsRewardStaticData;
    public List<NewsStaticData> newsStaticData;

    public List<UnitsStaticData> unitsStaticData;

    /// <summary>
    /// When true, CreateDataNode ignores the cached JSON string and loads the bundled text
    /// resource.
    /// </summary>
    public bool useLocalStatic;
    public JSONNode staticDataNode;

    public bool SingleplayerNeedRedownload;
    public bool TutorialNeedRedownload;

    /// <summary>
    /// Multiplier applied in getMaxProduction on top of per-building production.
    /// </summary>
    private int BOOST_PRODUCTION_BONUS = 2;
    public static int BOOST_BARRACKS_BONUS = 4;
    [HideInInspector]
    public int createClanPrice = 40000;
    [HideInInspector]
    public int totalClanMembers = 50;

    /// <summary>
    /// Multiplies the highest-level production of one building (gold per hour if nonzero, else
    /// elixir) by the number of such buildings allowed at the last conditions entry and by
    /// BOOST_PRODUCTION_BONUS. For example, 3 buildings × 500 × 2 gives 3000. An unknown buildingID
    /// makes getBuildingDataByID return null and the call throw.
    /// </summary>
    public int getMaxProduction(int buildingID)
    {

        BuildingLevelStaticData data = getBuildingDataByID(buildingID).GetLastLevelData();
        // conditionsData is indexed from 1, so passing its count reads the last (top HQ-level) entry.
        int capacityPerBuilding = getBuildingDataByID(buildingID).GetBuildsCountPerLevel(getBuildingDataByID(buildingID).conditionsData.Count);
        int max = capacityPerBuilding * data.getProductionAmount() * BOOST_PRODUCTION_BONUS;

        return max;
    }

    /// <summary>
    /// The headquarters' highest level equals the number of upgrade entries it has in the static
    /// data.
    /// </summary>
    public int getMaxHeadquarterLevel()
    {

        return getBuildingDataByID((int)SceneBuilder.BuildingTypeID.Headquarter).getLevelsCount();
    }

    private BuildingsStaticData getBuildingDataByID(int buildingID)
    {
        // FirstOrDefault returns the first match among duplicate ids, and null when there is none.
        return buildingsData.FirstOrDefault(element => element.id == buildingID);
    }

    #region Accessors

    /// <summary>
    /// Returns -1 until a version has been stored, so any real version compares as different.
    /// </summary>
    public int StaticVersion
    {
        get
        {

            if (CustomPlayerPrefs.HasKey("StaticVersion"))
                return CustomPlayerPrefs.GetInt("StaticVersion");
            else return -1;
        }
        set
        {

            CustomPlayerPrefs.SetInt("StaticVersion", value);
        }
    }

    public int SinglePlayerVersion
    {
        get
        {

            if (CustomPlayerPrefs.HasKey("SinglePlayerVersion"))
                return CustomPlayerPrefs.GetInt("SinglePlayerVersion");
            else return -1;
        }
        set
        {

            CustomPlayerPrefs.SetInt("SinglePlayerVersion", value);
        }
    }

    public int TutorialVersion
    {
        get
        {

            if (CustomPlayerPrefs.HasKey("TutorialVersion"))
                return CustomPlayerPrefs.GetInt("TutorialVersion");
            else return -1;
        }
        set
        {

            CustomPlayerPrefs.SetInt("TutorialVersion", value);
        }
    }

    /// <summary>
    /// The full static JSON is cached as one string; an empty string means none has been saved yet.
    /// </summary>
    public string StaticDataInString
    {

        get
        {

            if (CustomPlayerPrefs.HasKey("StaticData"))
                return CustomPlayerPrefs.GetString("StaticData");
            else return string.Empty;
        }
        set
        {

            CustomPlayerPrefs.SetString("StaticData", value);
        }
    }

    #endregion Accessors

    /// <summary>
    /// Each call replaces the list objects, so references taken from the old lists no longer see
    /// new data. staticDataNode must be set here before ParseDataFromNode reads it.
    /// </summary>
    public void CreateDataNode()
    {
        AchievementsStaticDataList = new List<AchievementsStaticData>();
        obstaclesData = new List<ObstaclesStaticData>();
        buildingsData = new List<BuildingsStaticData>();
        TrapsStaticDataList = new List<TrapStaticData>();
        decorationStaticData = new List<DecorationStaticData>();
        shieldsData = new List<ShieldStaticData>();
        leaguesData = new List<LeagueStaticData>();
        matchCostData = new List<MatchCostStaticData>();
        unitsStaticData = new List<UnitsStaticData>();
        spellsStaticData = new List<SpellsStaticData>();
        inAppPackages = new List<CCInApp>();
        fightsStaticData = new List<FightsStaticData>();
        tournamentsRewardStaticData = new List<TournamentsRewardStaticData>();

        if (useLocalStatic)
        {
            // Loads the TextAsset named "static" from a Resources folder.
            string localStaticJson = ((TextAsset) Resources.Load("static", typeof(TextAsset))).text;
            Log.Simple("Local StaticDataInString: " + localStaticJson);
            staticDataNode = JSON.Parse(localStaticJson);

        }
        else
        {
            Log.Simple("StaticDataInString: " + StaticDataInString);
            staticDataNode = JSON.Parse(StaticDataInString);
        }
    }

    /// <summary>
    /// Only appends to the lists, so it belongs right after CreateDataNode; calling it again
    /// without that would add every record a second time. Each section is looked up by key, and an
    /// absent key has Count 0 and leaves its list unchanged.
    /// </summary>
    public void ParseDataFromNode()
    {
        // parse rubbish
        JSONNode obst = staticDataNode["rubbish"];

        for (int i = 0; i < obst.Count; i++)
        {
            ObstaclesStaticData newObstacle = new ObstaclesStaticData(obst[i]);
            obstaclesData.Add(newObstacle);
        }


        JSONNode nodeBuildings = staticDataNode["buildings"];

        for (int i = 0; i < nodeBuildings.Count; i++)
        {
            BuildingsStaticData newBuilding = new BuildingsStaticData(nodeBuildings[i]);
            buildingsData.Add(newBuilding);
        }

        JSONNode nodeUnits = staticDataNode["units"];

        for (int i = 0; i < nodeUnits.Count; i++)
        {
            UnitsStaticData newUnits = new UnitsStaticData(nodeUnits[i]);
            unitsStaticData.Add(newUnits);
        }

        JSONNode nodeTraps = staticDataNode["traps"];
        for (int i = 0; i < nodeTraps.Count; i++)
        {
            TrapStaticData newTraps = new TrapStaticData(nodeTraps[i]);
            TrapsStaticDataList.Add(newTraps);
        }

        JSONNode nodeDecorations = staticDataNode["decorations"];
        for (int i = 0; i < nodeDecorations.Count; i++)
        {

            DecorationStaticData newData = new DecorationStaticData(nodeDecorations[i]);
            decorationStaticData.Add(newData);
        }

        //Shields
        JSONNode nodeShields = staticDataNode["shields"];
        for (int i = 0; i < nodeShields.Count; i++)
        {

            ShieldStaticData newData = new ShieldStaticData(nodeShields[i]);
            shieldsData.Add(newData);
        }

        JSONNode nodeLeague = staticDataNode["league"];
        // A placeholder league with id 0 goes in at index 0, before the parsed leagues.
        // GetLeague(0) therefore finds it, and LeaguesCount is one more than the number of JSON
        // league entries.
        LeagueStaticData emptyLeague = new LeagueStaticData(0, "Empty League", 0, 300, 0, 0);
        leaguesData.Add(emptyLeague);
        for (int i = 0; i < nodeLeague.Count; i++)
        {

            LeagueStaticData newLeague = new LeagueStaticData(nodeLeague[i]);
            leaguesData.Add(newLeague);
        }

        JSONNode nodeCosts = staticDataNode["match_costs"];
        for (int i = 0; i < nodeCosts.Count; i++)
        {

            MatchCostStaticData newCost = new MatchCostStaticData(nodeCosts[i]);
            matchCostData.Add(newCost);
        }

        JSONNode nodeSpells = staticDataNode["spells"];
        for (int i = 0; i < nodeSpells.Count; i++)
        {

            SpellsStaticData newSpell = new SpellsStaticData(nodeSpells[i]);
            spellsStaticData.Add(newSpell);
        }

        // The key is spelled "achievments", matching what this code expects in the JSON.
        JSONNode nodeAchiev = staticDataNode["achievments"];
        for (int i = 0; i < nodeAchiev.Count; i++)
        {

            AchievementsStaticData newSpell = new AchievementsStaticData(nodeAchiev[i]);
            AchievementsStaticDataList.Add(newSpell);
        }

        JSONNode nodeFights = staticDataNode["fights"];
        for (int i = 0; i < nodeFights.Count; i++)
        {
            FightsStaticData newSpell = new FightsStaticData(nodeFights[i]);
            fightsStaticData.Add(newSpell);
        }

        JSONNode nodeTournamentsReward = staticDataNode["clan_tournament"];
        for (int i = 0; i < nodeTournamentsReward.Count; i++)
        {

            TournamentsRewardStaticData newSpell = new TournamentsRewardStaticData(nodeTournamentsReward[i]);
            tournamentsRewardStaticData.Add(newSpell);
        }

        JSONNode nodeNews = staticDataNode["news"];
        for (int i = 0; i < nodeNews.Count; i++)
        {

            NewsStaticData newSpell = new NewsStaticData(nodeNews[i]);
            newsStaticData.Add(newSpell);
        }

        // Runs only after buildings, traps, decorations and shields are filled, because it
        // receives those lists.
        ShopHandler.Init(buildingsData, TrapsStaticDataList, decorationStaticData, shieldsData);

        // Each bundle_servers entry passes its url field to the bundles manager, in array order.
        JSONNode nodeServers = staticDataNode["bundle_servers"];
        for (int i = 0; i < nodeServers.Count; i++)
        {
            var url = (string)nodeServers[i]["url"];
            SingletonMonoBehaviour<Bundles.BundlesManager>.Instance.AddBundleServer(url);
        }

        JSONNode nodeInApp = staticDataNode["inapp_packages"];
        for (int i = 0; i < nodeInApp.Count; i++)
        {
            inAppPackages.Add(new CCInApp(nodeInApp[i]));
        }

        Log.Simple("Finished parsing static data.");
    }



    #region Get Data




    /// <summary>
    /// On a miss it logs the missing id and then every known obstacle id before returning null.
    /// </summary>
    public ObstaclesStaticData GetObstacleDataForId(int typeId)
    {

        for (int i = 0; i < obstaclesData.Count; i++)
        {
            if (obstaclesData[i].id == typeId)
                return obstaclesData[i];
        }

        Log.Simple("NO ID: " + typeId, "b", "color=red", "size=20");

        for (int i = 0; i < obstaclesData.Count; i++)
        {

            Log.Simple("OD: " + obstaclesData[i].id);
        }

        return null;
    }

    /// <summary>
    /// A linear scan where the first entry with a matching id wins; null means the id is unknown.
    /// </summary>
    public BuildingsStaticData GetBuildingDataForId(int typeId)
    {

        for (int i = 0; i < buildingsData.Count; i++)
        {
            if (buildingsData[i].id == typeId)
                return buildingsData[i];
        }
        return null;
    }

    public TrapStaticData GetTrapDataForId(int typeId)
    {

        for (int i = 0; i < TrapsStaticDataList.Count; i++)
        {
            if (TrapsStaticDataList[i].id == typeId)
                return TrapsStaticDataList[i];
        }

        return null;
    }

    public DecorationStaticData GetDecorationDataForId(int typeId)
    {

        for (int i = 0; i < decorationStaticData.Count; i++)
        {
            if (decorationStaticData[i].id == typeId)
                return decorationStaticData[i];
        }

        return null;
    }

    /// <summary>
    /// Indexes match_costs by position, treating entry 0 as headquarters level 1; for example,
    /// level 3 reads entry 2. A level of 0 or below, or one past the list's end, throws.
    /// </summary>
    public int GetMatchPrice(int headquarterLevel)
    {
        return matchCostData[headquarterLevel - 1].priceGold;
    }


    public SpellsStaticData GetSpellDataForId(int typeId)
    {

        for (int i = 0; i < spellsStaticData.Count; i++)
        {
            if (spellsStaticData[i].id == typeId)
                return spellsStaticData[i];
        }

        return null;
    }

    /// <summary>
    /// Reads the list through the singleton Instance rather than this object, so it answers from
    /// the singleton's data on whichever instance it is called.
    /// </summary>
    public UnitsStaticData GetUnitStaticData(EUnitTypeID unitTypeId)
    {
        for (int i = 0; i < SingletonMonoBehaviour<StaticData>.Instance.unitsStaticData.Count; i++)
        {
            if (SingletonMonoBehaviour<StaticData>.Instance.unitsStaticData[i].id == (int) unitTypeId)
                return SingletonMonoBehaviour<StaticData>.Instance.unitsStaticData[i];
        }
        return null;
    }

    /// <summary>
    /// Returns null when no league has that id; id 0 matches the placeholder added during parsing.
    /// </summary>
    public LeagueStaticData GetLeague(int leagueID)
    {
        return leaguesData.Find(l => l.id == leagueID);
    }
    #endregion Get Data


    public int LeaguesCount
    {
        get { return leaguesData.Count; }
    }


    [Serializable]
    public class CCondition
    {
        private string _cond = "condition_{0}";
        private string _plid = "condition_{0}_quaravel_id";
        private string _rewa = "condition_{0}_reward";
        private string _rexp = "condition_{0}_reward_exp";

        public CCondition(int id, JSONNode node)
        {
            Number = id;
            Condition = Value(node, _cond);
            QuaravelID = Value(node, _plid);
            RewardGems = Value(node, _rewa); ;
            RewardEXP = Value(node, _rexp); ;
        }
        /// <summary>
        /// Overrides only the condition key template; the id and reward keys still use the default
        /// templates.
        /// </summary>
        public CCondition(int id, string cond, JSONNode node)
        {
            // Number must be set before any Value call, because the key templates are formatted
            // with it.
            Number = id;
            _cond = cond;
            Condition = Value(node, _cond);
            QuaravelID = Value(node, _plid);
            RewardGems = Value(node, _rewa); ;
            RewardEXP = Value(node, _rexp); ;
        }

        public int Number
        {
            get;
            set;
        }

        public int Condition
        {
            get;
            set;
        }

        public int QuaravelID
        {
            get;
            set;
        }

        public int RewardGems
        {
            get;
            set;
        }

        public int RewardEXP
        {
            get;
            set;
        }

        /// <summary>
        /// Returns -1 when the node is null or the formatted key lookup compares equal to null;
        /// otherwise it returns the value as an integer.
        /// </summary>
        private int Value(JSONNode node, string template)
        {
            if (node != null)
            {
                JSONNode js = node[Value(template)];
                if (js != null)
                    return js.AsInt;
            }
            return -1;
        }
        private string Value(string template)
        {
            return string.Format(template, Number);
        }
        public override string ToString()
        {
            return string.Format("[CCondition: Number={0}, Condition={1}, QuaravelID={2}, RewardGems={3}, RewardEXP={4}]", Number, Condition, QuaravelID, RewardGems, RewardEXP);
        }
    }

    [Serializable]
    public class AchievementsStaticData
    {
        /// <summary>
        /// Every achievement gets exactly three tiers numbered 1 to 3 in Conditions and three in
        /// ConditionsExtra, whatever the JSON holds, with missing keys giving -1.
        /// </summary>
        public AchievementsStaticData(JSONNode node)
        {

            Conditions = new List<CCondition>();
            ConditionsExtra = new List<CCondition>();
            AchievementID = node["id"].AsInt;
            AchievementName = node["name"].Value;
            QuaravelId = node["quaravel_id"].AsInt;
            Conditions.Add(new CCondition(1, node));
            Conditions.Add(new CCondition(2, node));
            Conditions.Add(new CCondition(3, node));

            ConditionsExtra.Add(new CCondition(1, "condition_{0}_extra", node));
            ConditionsExtra.Add(new CCondition(2, "condition_{0}_extra", node));
            ConditionsExtra.Add(new CCondition(3, "condition_{0}_extra", node));
        }

        public int AchievementID
        {
            get;
            set;
        }

        public string AchievementName
        {
            get;
            set;
        }

        public int QuaravelId
        {
            get;
            set;
        }

        public List<CCondition> Conditions
        {
            get;
            set;
        }

        public List<CCondition> ConditionsExtra
        {
            get;
            set;
        }

        public override string ToString()
        {
            string cond = string.Empty;
            // All is used only to visit every condition; the lambda always returns true so the
            // walk never stops early.
            Conditions.All(c => { cond += c.ToString(); return true; });
            return string.Format("[AchievementsStaticData: AchievementID={0}, AchievementName={1}, QuaravelId={2}, Conditions={3}]", AchievementID, AchievementName, QuaravelId, cond);
        }

        /// <summary>
        /// stars is used as a zero-based index capped at the last tier: 0 gives tier 1, 1 gives
        /// tier 2, and 5 gives tier 3. A negative value throws.
        /// </summary>
        public CCondition GetConditionValues(int stars)
        {
            int i = Mathf.Min(stars, Conditions.Count - 1);
            return Conditions[i];
        }
        public CCondition GetConditionExtraValues(int stars)
        {
            int i = Mathf.Min(stars, ConditionsExtra.Count - 1);
            return ConditionsExtra[i];
        }

    }

    [Serializable]
    public class CCInApp
    {
        private string _id = "id";
        private string _packageId = "package_id";
        private string _gems = "gems";
        public CCInApp(JSONNode node)
        {
            ID = node[_id].AsInt;
            PackageID = node[_packageId].Value;
            Gems = node[_gems].AsInt;
        }

        public int ID { get; set; }
        public string PackageID { get; set; }
        public int Gems { get; set; }

        public override string ToString()
        {
            return string.Format("[CCInApp: ID={0}, PackageID={1}, Gems={2}]", ID, PackageID, Gems);
        }
    }

    [Serializable]
    public class TrapStaticData
    {
        public int id;
        public string title;
        public int size;
        public string attack_type;
        public string attack_target;
        public List<BuildingConditionsStaticData> conditionsData;
        private List<TrapLevelStaticData> levelsData;


        public TrapStaticData(JSONNode node)
        {
            id = node["id"].AsInt;
            title = node["name"].Value;
            // size comes from the "height" key.
            size = node["height"].AsInt;
            attack_type = node["attack_type"].Value;
            attack_target = node["attack_target"].Value;
            JSONNode nodeLevel = node["upgrades"];

            levelsData = new List<TrapLevelStaticData>();
            for (int i = 0; i < nodeLevel.Count; i++)
            {

                TrapLevelStaticData action = new TrapLevelStaticData(nodeLevel[i]);
                levelsData.Add(action);

            }

            JSONNode nodeConditions = node["conditions"];

            conditionsData = new List<BuildingConditionsStaticData>();
            for (int i = 0; i < nodeConditions.Count; i++)
            {

                BuildingConditionsStaticData cond = new BuildingConditionsStaticData(nodeConditions[i]);
                conditionsData.Add(cond);

            }
        }

        public int GetLevelsCount()
        {
            if (levelsData != null)
                return levelsData.Count;
            else
                return 1;
        }

        /// <summary>
        /// Clamps the index into range; with 3 levels, 7 becomes 2 and -1 becomes 0. An empty level
        /// list throws.
        /// </summary>
        public TrapLevelStaticData GetLevelsData(int index)
        {
            if (index >= levelsData.Count)
                index = levelsData.Count - 1;
            else if (index < 0)
                index = 0;

            return levelsData[index];
        }

        public TrapLevelStaticData GetLastLevelData()
        {
            if (levelsData == null)
                return null;

            return levelsData[levelsData.Count - 1];
        }

        /// <summary>
        /// The cost to build is the first level's gold price; the other two cost slots are always 0
        /// for traps.
        /// </summary>
        public CCoast GetCoastValue()
        {
            TrapLevelStaticData obj = levelsData[0];

            return new CCoast(obj.buildingPriceGold, 0, 0);
        }

        public float GetBuildingTime()
        {
            TrapLevelStaticData obj = levelsData[0];
            return (float) obj.buildingTime;
        }

        /// <summary>
        /// i is one-based, so i = 1 reads conditionsData[0].
        /// </summary>
        public int GetBuildsCountPerLevel(int i)
        {
            return conditionsData[i - 1].maxBuildingsCount;
        }

        public int GetHQRequairedPreLevel()
        {
            return levelsData[0].neededHeadquarterLevel;
        }
    }

    [Serializable]
    public class TrapLevelStaticData
    {
        public int level;
        public int neededHeadquarterLevel;
        public int buildingPriceGold;
        public int rearmPriceGold;
        public double buildingTime;
        public int rewardExp;
        public float damage;
        public float damageRadius;
        public float activateRadius;

        public TrapLevelStaticData(JSONNode node)
        {
            level = node["level"].AsInt;
            neededHeadquarterLevel = node["condition_headquarter_level"].AsInt;
            buildingPriceGold = node["condition_gold"].AsInt;
            rearmPriceGold = node["condition_rearm_gold"].AsInt;
            // condition_time is read as a float and then widened to double.
            buildingTime = node["condition_time"].AsFloat;
            rewardExp = node["reward_exp"].AsInt;
            damage = node["damage"].AsFloat;
            damageRadius = node["damage_radius"].AsFloat;
            activateRadius = node["activate_radius"].AsFloat;
        }
    }
}

/// <summary>
/// Static definition of one removable obstacle: its map footprint, clearing cost, clearing time and
/// experience reward.
/// </summary>
[Serializable]
public class ObstaclesStaticData
{
    public int id;
    public string title;
    public int size;
    public int collectPriceGold;
    public int collectPriceBlackOil;
    public float collectTime;
    public float experienceReward;

    public ObstaclesStaticData(JSONNode node)
    {
        id = node["id"].AsInt;
        title = node["name"].Value;
        size = node["height"].AsInt;
        collectPriceGold = node["condition_gold"].AsInt;
        // The elixir cost is stored in a field named for black oil.
        collectPriceBlackOil = node["condition_elixir"].AsInt;
        collectTime = node["condition_time"].AsFloat;
        // The reward is read as an integer and then stored as a float.
        experienceReward = node["reward_exp"].AsInt;
    }
}

/// <summary>
/// Static definition of one building type, with its upgrades in levelsData and, in conditionsData,
/// how many may be built at each headquarters level.
/// </summary>
[Serializable]
public class BuildingsStaticData
{
    public int id;
    public string title;
    public int size;
    public int isDestroyed;
    public List<BuildingConditionsStaticData> conditionsData;
    private List<BuildingLevelStaticData> levelsData;


    public BuildingsStaticData(JSONNode node)
    {

        id = node["id"].AsInt;
        title = node["name"].Value;
        size = node["height"].AsInt;
        isDestroyed = node["is_destroyed"].AsInt;
        JSONNode nodeLevel = node["upgrades"];

        levelsData = new List<BuildingLevelStaticData>();
        for (int i = 0; i < nodeLevel.Count; i++)
        {

            BuildingLevelStaticData action = new BuildingLevelStaticData(nodeLevel[i]);
            levelsData.Add(action);
        }

        JSONNode nodeConditions = node["conditions"];

        conditionsData = new List<BuildingConditionsStaticData>();
        for (int i = 0; i < nodeConditions.Count; i++)
        {

            BuildingConditionsStaticData cond = new BuildingConditionsStaticData(nodeConditions[i]);
            conditionsData.Add(cond);
        }
    }

    /// <summary>
    /// Clamps the index like TrapStaticData.GetLevelsData; with 4 levels, index 9 returns level
    /// index 3.
    /// </summary>
    public BuildingLevelStaticData GetLevelsData(int index)
    {

        if (levelsData == null)
            return null;

        if (index >= levelsData.Count)
            index = levelsData.Count - 1;
        else if (index < 0)
            index = 0;

        return levelsData[index];
    }

    public int getLevelsCount()
    {
        return levelsData.Count;
    }

    public BuildingLevelStaticData GetLastLevelData()
    {

        if (levelsData == null)
            return null;

        return levelsData[levelsData.Count - 1];
    }

    /// <summary>
    /// The first upgrade entry gives the price of constructing the building, in gold, elixir and
    /// gems.
    /// </summary>
    public CCoast GetCoastValue()
    {

        BuildingLevelStaticData obj = levelsData[0];

        return new CCoast(obj.buildingPriceGold, obj.buildingPriceBlackOil, obj.buildingPriceGems);
    }

    public float GetBuildingTime()
    {
        BuildingLevelStaticData obj = levelsData[0];

        return obj.buildingTime;
    }

    /// <summary>
    /// i is one-based, so i = 1 reads conditionsData[0]. getMaxProduction passes
    /// conditionsData.Count to read the last entry.
    /// </summary>
    public int GetBuildsCountPerLevel(int i)
    {

        return conditionsData[i - 1].maxBuildingsCount;
    }

    public int GetHQRequairedPreLevel()
    {
        return levelsData[0].neededHeadquarterLevel;
    }
}

/// <summary>
/// Stats for one building level, read from one entry of a building's "upgrades" array.
/// </summary>
[Serializable]
public class BuildingLevelStaticData
{
    public int level;
    public float hitpoints;
    public int neededHeadquarterLevel;
    public int buildingPriceGold;
    public int buildingPriceBlackOil;
    public int buildingPriceGems;
    public float buildingTime;
    public float experienceReward;

    public int capacityGold;
    public int capacityBlackOil;
    public int collectingGoldPerHour;
    public int collectingOilPerHour;
    public int totalUnitsCapacity;
    public int boostCost;
    public float damagePerShot;
    public float damagePerSecond;
    public float blindRadius;
    public float attackRadius;
    public float attackSpeed;


    public int capacitySpell;
    public int capacityTroop;

    public BuildingLevelStaticData(JSONNode node)
    {
        level = node["level"].AsInt;
        hitpoints = node["hitpoints"].AsFloat;
        experienceReward = node["reward_exp"].AsInt;
        neededHeadquarterLevel = node["condition_headquarter_level"].AsInt;
        buildingPriceGold = node["condition_gold"].AsInt;
        buildingPriceBlackOil = node["condition_elixir"].AsInt;
        buildingPriceGems = node["condition_gem"].AsInt;
        buildingTime = node["condition_time"].AsFloat;
        capacityGold = node["capacity_gold"].AsInt;
        capacityBlackOil = node["capacity_elixir"].AsInt;
        collectingGoldPerHour = node["production_gold_per_hour"].AsInt;
        collectingOilPerHour = node["production_elixir_per_hour"].AsInt;
        // Both totalUnitsCapacity and capacityTroop are read from "capacity_troop".
        totalUnitsCapacity = node["capacity_troop"].AsInt;
        boostCost = node["boost_cost"].AsInt;
        damagePerShot = node["damage_per_shot"].AsFloat;
        capacitySpell = node["capacity_spell"].AsInt;
        capacityTroop = node["capacity_troop"].AsInt;
        blindRadius = node["blind_radius"].AsFloat;
        attackRadius = node["attack_radius"].AsFloat;
        attackSpeed = node["attack_speed"].AsFloat;
        // For example, 20 damage per shot with attack_speed 0.5 gives 40. If attack_speed is
        // absent or 0, the result is Infinity, or NaN when damage_per_shot is also 0.
        damagePerSecond = damagePerShot / attackSpeed;
    }

    /// <summary>
    /// Gold takes priority: gold 0 with elixir 400 returns 400, and gold 300 returns 300 whatever
    /// the elixir rate.
    /// </summary>
    public int getProductionAmount()
    {

        return collectingGoldPerHour == 0 ? collectingOilPerHour : collectingGoldPerHour;
    }
}

/// <summary>
/// One entry of a building's or trap's "conditions" array, giving the maximum count allowed at a
/// headquarters level. Callers reach entries by one-based position, not by headquarterLevel.
/// </summary>
[Serializable]
public class BuildingConditionsStaticData
{
    public int headquarterLevel;
    public int maxBuildingsCount;

    public BuildingConditionsStaticData(JSONNode node)
    {
        headquarterLevel = node["headquarter_level"].AsInt;
        maxBuildingsCount = node["count"].AsInt;
    }
}
