/*
 * Holds the opponent's base for the war scene, filled from server JSON. ParseAndSaveData reads a
 * multiplayer reply: stats from user_model; the buildings, rubbish, traps and decorations lists;
 * units grouped by type; and an optional clan. It also writes the enemy headquarter level into
 * UserData statistics. ParseAndSaveSingleplayerMapData reads only id, name and the four layout
 * lists from differently named keys. The record classes below each parse one JSON element. Their
 * second constructors build an entry from type, level and position alone, leaving id and
 * timestamps at 0.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;

public class WarEnemyData : MonoBehaviour
{
    public int id;
    public int faction;
    public string enemyName;

    public int gold;
    public int totalGold;
    public int elixir;
    public int totaElixir;
    public int trophies;
    public int builders;
    public int totalBuilders;
    public float shieldSeconds;
    public int experience;
    public int totalExperience;
    public int level;
    public int quaravelId;
    public int league;
    public LastSinglplayerMatchData lastSinglplayerMatchData;

    public List<EnemyBuildingData> enemyBuildings;
    public List<EnemyObstaclesData> enemyObstacles;
    public List<EnemyTrapData> enemyTraps;
    public List<EnemyDecorationData> enemyDecorations;
    public List<Unit> enemyUnits;

   

    public Dictionary<EUnitTypeID, List<WarEnemyUnit>> unitsData;

    public SaveMapJson editorMap;
    public string editorMapJSON;

    public ClanInfo clanInfo;

    public static WarEnemyData Instance;

    public void ParseAndSaveData(SimpleJSON.JSONNode node)
    {
        // The static Instance is set here rather than in Awake, so it points at the component that
        // last parsed multiplayer data.
        Instance = this;

        SimpleJSON.JSONNode enemyData = node["user_model"];
        quaravelId = enemyData["quaravel_id"].AsInt;
        id = enemyData["id"].AsInt;

        league = enemyData["league"].AsInt;

        // The server's faction number is mapped to the client's numbering by Helper.
        faction = Helper.FactionServerToClient(enemyData["faction"].AsInt);
        enemyName = enemyData["name"].Value;

        gold = enemyData["gold"].AsInt;
        totalGold = enemyData["total_gold"].AsInt;
        elixir = enemyData["elixir"].AsInt;
        totaElixir = enemyData["total_elixir"].AsInt;
        trophies = enemyData["trophies"].AsInt;
        builders = enemyData["builders"].AsInt;
        totalBuilders = enemyData["total_builders"].AsInt;
        // The shield is kept as a float number of seconds.
        shieldSeconds = enemyData["shield"].AsFloat;
        experience = enemyData["exp"].AsInt;
        totalExperience = enemyData["total_exp"].AsInt;
        level = enemyData["level"].AsInt;

        SimpleJSON.JSONNode buildings = node["user_buildings"];
        // Each list is rebuilt from scratch, so data from a previous opponent is dropped.
        enemyBuildings = new List<EnemyBuildingData>();
        for (int i = 0; i < buildings.Count; i++)
        {
            enemyBuildings.Add(new EnemyBuildingData(buildings[i]));

            // The headquarter level goes into the player's statistics; if several headquarter
            // entries appear, the last one wins.
            if (buildings[i]["building_id"].AsInt == (int)SceneBuilder.BuildingTypeID.Headquarter)
            {
                SingletonMonoBehaviour<UserData>.Instance.statistics.defStrholdLvl = buildings[i]["level"].AsInt;
            }
        }

        SimpleJSON.JSONNode rubbish = node["user_rubbish"];
        enemyObstacles = new List<EnemyObstaclesData>();
        for (int i = 0; i < rubbish.Count; i++)
        {
            enemyObstacles.Add(new EnemyObstaclesData(rubbish[i]));
        }

        SimpleJSON.JSONNode traps = node["user_traps"];
        enemyTraps = new List<EnemyTrapData>();
        for (int i = 0; i < traps.Count; i++)
        {
            enemyTraps.Add(new EnemyTrapData(traps[i]));
        }

        SimpleJSON.JSONNode decorations = node["user_decorations"];
        enemyDecorations = new List<EnemyDecorationData>();
        for (int i = 0; i < decorations.Count; i++)
        {
            enemyDecorations.Add(new EnemyDecorationData(decorations[i]));
        }

        SimpleJSON.JSONNode units = node["user_units"];
        enemyUnits = new List<Unit>();

        for (int i = 0; i < units.Count; i++)
        {
            UnitsStaticData unit = new UnitsStaticData(units[i]);
            Unit u = new Unit();
            enemyUnits.Add(new Unit());
        }

        // Units are grouped by unit_id: entries with ids 3, 3, 5 give two keys, with lists of two
        // and one WarEnemyUnit.
        unitsData = new Dictionary<EUnitTypeID, List<WarEnemyUnit>>();
        for (int i = 0; i < units.Count; i++)
        {
            EUnitTypeID id = (EUnitTypeID)units[i]["unit_id"].AsInt;
            List<WarEnemyUnit> localUnits = null;
            // TryGetValue leaves localUnits null for a new type, which triggers creating and
            // registering its list.
            unitsData.TryGetValue(id, out localUnits);
            if (localUnits == null)
            {
                localUnits = new List<WarEnemyUnit>();
                unitsData.Add(id, localUnits);
            }
            localUnits.Add(new WarEnemyUnit(units[i]));
        }

        // unitsData.Count is the number of distinct unit types.
        Log.Simple("Finish Parse enemy data. Enemy count: " + unitsData.Count);

        // Otherwise clanInfo is cleared, so a clan from an earlier opponent does not carry over.
        if (node["user_clan_model"] != null)
        {
            clanInfo = new ClanInfo(node["user_clan_model"]);
        }
        else
        {
            clanInfo = null;
        }
    }

    // Singleplayer
    public void ParseAndSaveSingleplayerMapData(SimpleJSON.JSONNode node)
    {
        id = node["id"].AsInt;
        enemyName = node["name"].Value;

        SimpleJSON.JSONNode buildings = node["buildings"];
        enemyBuildings = new List<EnemyBuildingData>();
        for (int i = 0; i < buildings.Count; i++)
        {
            enemyBuildings.Add(new EnemyBuildingData(buildings[i]));
        }

        SimpleJSON.JSONNode rubbish = node["rubbish"];
        enemyObstacles = new List<EnemyObstaclesData>();
        for (int i = 0; i < rubbish.Count; i++)
        {
            enemyObstacles.Add(new EnemyObstaclesData(rubbish[i]));
        }

        SimpleJSON.JSONNode traps = node["traps"];
        enemyTraps = new List<EnemyTrapData>();
        for (int i = 0; i < traps.Count; i++)
        {
            enemyTraps.Add(new EnemyTrapData(traps[i]));
        }

        SimpleJSON.JSONNode decorations = node["decorations"];
        enemyDecorations = new List<EnemyDecorationData>();
        for (int i = 0; i < decorations.Count; i++)
        {
            enemyDecorations.Add(new EnemyDecorationData(decorations[i]));
        }

    }
}

/// <summary>
/// One enemy building as stored by the server, with grid position and the production and building
/// timestamps.
/// </summary>
[System.Serializable]
public class EnemyBuildingData
{
    public int id;
    public int typeId;
    public int level;
    public Vector2 position;
    public double lastCollectTime;
    public double buildingTime;

    public EnemyBuildingData(SimpleJSON.JSONNode node)
    {
        id = node["id"].AsInt;
        typeId = node["building_id"].AsInt;
        level = node["level"].AsInt;

        // Positions are read as integers and stored in the float Vector2.
        position.x = node["position_x"].AsInt;
        position.y = node["position_y"].AsInt;

        lastCollectTime = node["production_timestamp"].AsDouble;
        buildingTime = node["building_timestamp"].AsDouble;
    }

    /// <summary>
    /// Builds an entry without a server id; id and both timestamps stay 0.
    /// </summary>
    public EnemyBuildingData(int _typeId, int _level, Vector2 _position)
    {
        typeId = _typeId;
        level = _level;
        position.x = _position.x;
        position.y = _position.y;
    }
}

/// <summary>
/// One obstacle, read from the rubbish_id key.
/// </summary>
[System.Serializable]
public class EnemyObstaclesData
{
    public int id;
    public int typeId;
    public Vector2 position;

    public EnemyObstaclesData(SimpleJSON.JSONNode node)
    {
        id = node["id"].AsInt;
        typeId = node["rubbish_id"].AsInt;

        position.x = node["position_x"].AsInt;
        position.y = node["position_y"].AsInt;
    }

    public EnemyObstaclesData(int _typeId, Vector2 _position)
    {
        typeId = _typeId;
        position.x = _position.x;
        position.y = _position.y;
    }
}

/// <summary>
/// One trap with its level, armed state and building timestamp.
/// </summary>
[System.Serializable]
public class EnemyTrapData
{
    public int id;
    public int typeId;
    public Vector2 position;
    public int level;
    public bool isArmed;
    public double buildingTime;

    public EnemyTrapData(SimpleJSON.JSONNode node)
    {
        id = node["id"].AsInt;
        typeId = node["trap_id"].AsInt;

        position.x = node["position_x"].AsInt;
        position.y = node["position_y"].AsInt;

        level = node["level"].AsInt;
        // Only the value 1 means armed; any other number reads as unarmed.
        isArmed = node["is_armed"].AsInt == 1;
        buildingTime = node["building_timestamp"].AsDouble;
    }

    /// <summary>
    /// The layout-only constructor leaves isArmed false and id 0.
    /// </summary>
    public EnemyTrapData(int _typeId, int _level, Vector2 _position)
    {
        typeId = _typeId;
        level = _level;
        position.x = _position.x;
        position.y = _position.y;
    }
}

/// <summary>
/// One decoration with its type and grid position.
/// </summary>
[System.Serializable]
public class EnemyDecorationData
{
    public int id;
    public int typeId;
    public Vector2 position;

    public EnemyDecorationData(SimpleJSON.JSONNode node)
    {
        id = node["id"].AsInt;
        typeId = node["decoration_id"].AsInt;

        position.x = node["position_x"].AsInt;
        position.y = node["position_y"].AsInt;
    }

    public EnemyDecorationData(int _typeId, Vector2 _position)
    {
        typeId = _typeId;
        position.x = _position.x;
        position.y = _position.y;
    }
}

/// <summary>
/// Result figures of the last singleplayer match, copied from a BattleMapElement.
/// </summary>
public class LastSinglplayerMatchData
{
    public int lootGold;
    public int lootOil;
    public int totalGold;
    public int totalOil;
    public int stars;
    public int progress;

    public LastSinglplayerMatchData(BattleMapElement element)
    {
        lootGold = element.lootGold;
        lootOil = element.lootOil;
        totalGold = element.totalGold;
        totalOil = element.totalOil;
        stars = element.activeStars;
        progress = element.lastProgress;
    }
    /// <summary>
    /// Every loot, total and star field becomes element times 100, and progress is 0: an argument
    /// of 2 gives 200 in each of the five fields.
    /// </summary>
    public LastSinglplayerMatchData(int element)
    {
        lootGold = element * 100;
        lootOil = element * 100;
        totalGold = element * 100;
        totalOil = element * 100;
        stars = element * 100;
        progress = 0;
    }
}

/// <summary>
/// One enemy unit entry, with its donation flag and donated level.
/// </summary>
public class WarEnemyUnit
{
    public int id;
    public EUnitTypeID typeId;
    public bool isDonated;
    public int DonatedLevel;
    public WarEnemyUnit(SimpleJSON.JSONNode node)
    {      
        DonatedLevel = node["donated_level"].AsInt;
        // A donated_level of 0 is stored as 1.
        if (DonatedLevel == 0)
        {
            DonatedLevel = 1;
        }
        id = node["id"].AsInt;
        typeId = (EUnitTypeID)node["unit_id"].AsInt;
        // Only 1 marks the unit as donated.
        isDonated = node["is_donated"].AsInt == 1;        
    }
}
