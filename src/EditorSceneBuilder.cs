/*
 * Rebuilds the editor's isometric map, either as a single starting building or from saved enemy
 * data, and keeps it in sync with building events. BuildScene filters the four incoming lists by
 * tile, calls ClearAll to destroy everything registered with ElementRegistrator, then spawns each
 * entry through BuildIsometricObject, which picks the prefab by type and id. Coordinates in the
 * data are one higher than the spawned world position on both axes. Any building that raises the
 * start-creating event is finished instantly a few frames later, as long as this component is
 * alive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EditorSceneBuilder : SingletonMonoBehaviour<EditorSceneBuilder>
{
    private List<EnemyBuildingData> enemyBuildings;

    public WarEnemyData warEnemyData;
    private static EditorSceneBuilder instance;
    /// <summary>
    /// Static, so ids keep counting up across every ClearAll and BuildScene for as long as the
    /// class is loaded; each spawned object takes the next value.
    /// </summary>
    private static int counter = 0;
    /// <summary>
    /// Maps an "x_y" tile key to true once an entry has claimed that tile during the current
    /// BuildScene call.
    /// </summary>
    Dictionary<string, bool> occupiedTiles = new Dictionary<string, bool>();
    /// <summary>
    /// Subscribes for the life of this component; OnDestroy removes the same handler so the static
    /// event does not keep calling a destroyed object.
    /// </summary>
    private void Awake()
    {
        Building.startCreatingBuildingEvent += Building_startCreatingBuildingEvent;
    }

    /// <summary>
    /// Resets the map to a clean state holding one building of type 18 at world position (18, 0,
    /// 18).
    /// </summary>
    public void ClearMap()
    {
        ClearAll();
        BuildIsometricObject(18, new Vector3(18, 0, 18), Building.Type.Building);
    }

    private void OnDestroy()
    {
        Building.startCreatingBuildingEvent -= Building_startCreatingBuildingEvent;
    }

    void Building_startCreatingBuildingEvent(Building obj)
    {
        StartCoroutine(EStartCreateBuildingEvent(obj));
    }

    /// <summary>
    /// Waits three frames before checking, so a building that finishes on its own within those
    /// frames is left alone; otherwise it is completed at once.
    /// </summary>
    private IEnumerator EStartCreateBuildingEvent(Building obj)
    {
        yield return null;
        yield return null;
        yield return null;
        if (obj.isBeingBuild)
        {
            obj.InstatnFinishCreatingBuilding();
        }
    }

    /// <summary>
    /// Builds the default map only when the enemy data has no editor map.
    /// </summary>
    private void Start()
    {
        if (WarController.Instance.warEnemyData.editorMap == null)
        {
            ClearMap();
        }
    }

    /// <summary>
    /// Empties the tile grid and destroys every building, obstacle, decoration and trap that
    /// ElementRegistrator lists as active.
    /// </summary>
    public void ClearAll()
    {
        // Replaces the grid with an empty MAP_SIZE_X by MAP_SIZE_Z array, so no old occupant
        // remains.
        IsometricObject.mapArray = new Building[ConstConfig.MAP_SIZE_X, ConstConfig.MAP_SIZE_Z];
        enemyBuildings = new List<EnemyBuildingData>();

        foreach (KeyValuePair<SceneBuilder.BuildingTypeID, List<Building>> dic in ElementRegistrator.Instance.activeBuilds)
        {
            // Each Destroy is followed by i--, so after the loop's i++ the index stays at 0; the
            // loop stops only when the list's Count reaches 0, meaning Destroy must take the entry
            // out of this list.
            for (int i = 0; i < dic.Value.Count; i++)
            {
                dic.Value[i].Destroy();
                i--;

                if (dic.Value.Count == 0)
                    continue;
            }
        }

        foreach (KeyValuePair<SceneBuilder.BuildingTypeID, List<Building>> dic in ElementRegistrator.Instance.activeObstacle)
        {
            for (int i = 0; i < dic.Value.Count; i++)
            {
                dic.Value[i].Destroy();
                i--;

                if (dic.Value.Count == 0)
                    continue;
            }
        }

        foreach (KeyValuePair<SceneBuilder.DecorationTypeID, List<Building>> dic in ElementRegistrator.Instance.activeDecorations)
        {
            for (int i = 0; i < dic.Value.Count; i++)
            {
                dic.Value[i].Destroy();
                i--;

                if (dic.Value.Count == 0)
                    continue;
            }
        }

        foreach (KeyValuePair<SceneBuilder.TrapTypeID, List<Building>> dic in ElementRegistrator.Instance.activeTraps)
        {
            for (int i = 0; i < dic.Value.Count; i++)
            {
                dic.Value[i].Destroy();
                i--;

                if (dic.Value.Count == 0)
                    continue;
            }
        }
        // Runs after all the per-type loops, so the registry is cleared only once every object has
        // been destroyed.
        ElementRegistrator.Instance.ClearAllBuilding();
    }

    /// <summary>
    /// Builds a fresh scene from saved data; at most one object is kept per tile, and buildings
    /// take priority over obstacles, then decorations, then traps, because the lists are checked in
    /// that order against one shared set of keys.
    /// </summary>
    public void BuildScene(List<EnemyBuildingData> _enemyBuildings, List<EnemyObstaclesData> _enemyObstacles, List<EnemyDecorationData> _enemyDecorations, List<EnemyTrapData> _enemyTraps)
    {
        occupiedTiles = new Dictionary<string, bool>();

        List<EnemyBuildingData> __enemyBuildings = new List<EnemyBuildingData>();
        foreach (EnemyBuildingData data in _enemyBuildings)
        {
            // Positions are truncated to int before forming the key, so a building at (5.7, 3) and
            // a trap at (5, 3) both give "5_3" and the trap is dropped.
            string key = ((int)data.position.x).ToString() + "_" + ((int)data.position.y).ToString();
            if (!occupiedTiles.ContainsKey(key))
            {
                occupiedTiles.Add(key, true);
                __enemyBuildings.Add(data);
            }
        }

        List<EnemyObstaclesData> __enemyObstacles = new List<EnemyObstaclesData>();
        foreach (EnemyObstaclesData data in _enemyObstacles)
        {
            string key = ((int)data.position.x).ToString() + "_" + ((int)data.position.y).ToString();
            if (!occupiedTiles.ContainsKey(key))
            {
                occupiedTiles.Add(key, true);
                __enemyObstacles.Add(data);
            }
        }

        List<EnemyDecorationData> __enemyDecorations = new List<EnemyDecorationData>();
        foreach (EnemyDecorationData data in _enemyDecorations)
        {
            string key = ((int)data.position.x).ToString() + "_" + ((int)data.position.y).ToString();
            if (!occupiedTiles.ContainsKey(key))
            {
                occupiedTiles.Add(key, true);
                __enemyDecorations.Add(data);
            }
        }

        List<EnemyTrapData> __enemyTraps = new List<EnemyTrapData>();
        foreach (EnemyTrapData data in _enemyTraps)
        {
            string key = ((int)data.position.x).ToString() + "_" + ((int)data.position.y).ToString();
            if (!occupiedTiles.ContainsKey(key))
            {
                occupiedTiles.Add(key, true);
                __enemyTraps.Add(data);
            }
        }

        
        // Runs only after filtering, so the old scene is destroyed just before the new objects are
        // spawned.
        ClearAll();
        for (int i = 0; i < __enemyBuildings.Count; i++)
        {
            int buildingID = __enemyBuildings[i].typeId;
            // Data position (10, 12) spawns at world (9, 0, 11); SaveMapJson adds the 1 back when
            // it writes live objects.
            Vector3 spawnPosition = new Vector3(__enemyBuildings[i].position.x - 1, 0, __enemyBuildings[i].position.y - 1);
            Building building = BuildIsometricObject(buildingID, spawnPosition, Building.Type.Building);
            building.level = __enemyBuildings[i].level;
            // Runs after BuildIsometricObject has called SetFaction with the player's faction, and
            // sets the faction field from the enemy data.
            building.faction = (Building.Faction)WarController.Instance.warEnemyData.faction;
            // A nonzero collect time is applied only through the Mine subtype of the spawned
            // building.
            if (__enemyBuildings[i].lastCollectTime != 0)
            {
                (building as Mine).lastCollectTime = __enemyBuildings[i].lastCollectTime;
            }
            if (__enemyBuildings[i].buildingTime != 0)
            {
                building.serverFinishUpgradeTimestamp = __enemyBuildings[i].buildingTime;
            }
        }

        for (int i = 0; i < __enemyObstacles.Count; i++)
        {
            int buildingID = __enemyObstacles[i].typeId;
            Vector3 spawnPosition = new Vector3(__enemyObstacles[i].position.x - 1, 0, __enemyObstacles[i].position.y - 1);
            Building building = BuildIsometricObject(buildingID, spawnPosition, Building.Type.Obstacle);
            // Obstacles and decorations are made draggable here; buildings and traps are left as
            // spawned.
            building.isDraggable = true;
        }

        for (int i = 0; i < __enemyDecorations.Count; i++)
        {
            int buildingID = __enemyDecorations[i].typeId;
            Vector3 spawnPosition = new Vector3(__enemyDecorations[i].position.x - 1, 0, __enemyDecorations[i].position.y - 1);
            Building building = BuildIsometricObject(buildingID, spawnPosition, Building.Type.Decoration);
            building.isDraggable = true;
        }

        for (int i = 0; i < __enemyTraps.Count; i++)
        {
            int buildingID = __enemyTraps[i].typeId;
            Vector3 spawnPosition = new Vector3(__enemyTraps[i].position.x - 1, 0, __enemyTraps[i].position.y - 1);
            Building building = BuildIsometricObject(buildingID, spawnPosition, Building.Type.Trap);
            building.level = __enemyTraps[i].level;
            building.faction = (Building.Faction)WarController.Instance.warEnemyData.faction;
            if (__enemyTraps[i].buildingTime != 0)
            {
                building.serverFinishUpgradeTimestamp = __enemyTraps[i].buildingTime;
            }
        }
    }

    /// <summary>
    /// Spawns the first prefab whose typeId matches in the list for the given type and returns its
    /// Building, or null when no entry matches. On success it assigns a new id, the type id and the
    /// player's faction.
    /// </summary>
    public Building BuildIsometricObject(int typeID, Vector3 spawnPosition, Building.Type type)
    {
        List<BuildingForScene> buildingsForScene = SceneBuilder.Instance.buildingsForScene;
        List<BuildingForScene> obstaclesForScene = SceneBuilder.Instance.obstaclesForScene;
        List<BuildingForScene> trapsForScene = SceneBuilder.Instance.trapsForScene;

        Building myBuilding = null;
        switch (type)
        {
            case Building.Type.Obstacle:
                for (int i = 0; i < SceneBuilder.Instance.obstaclesForScene.Count; i++)
                {
                    if (obstaclesForScene[i].typeId == typeID)
                    {
                        myBuilding = SpawnBulding(obstaclesForScene[i].prefab, spawnPosition);
                        break;
                    }
                }
                break;
            case Building.Type.Building:
                for (int i = 0; i < buildingsForScene.Count; i++)
                {
                    if (buildingsForScene[i].typeId == typeID)
                    {
                        myBuilding = SpawnBulding(buildingsForScene[i].prefab, spawnPosition);
                        break;
                    }
                }
                break;
            case Building.Type.Decoration:
                // Every decoration uses the same prefab, and its look comes from LoadStaticData
                // with the type id, so no typeId lookup happens here.
                myBuilding = SpawnBulding(SceneBuilder.Instance.decorPrefab, spawnPosition);
                Decoration decoration = myBuilding as Decoration;
                if (decoration != null)
                {
                    decoration.LoadStaticData(typeID);
                }
                break;
            case Building.Type.Trap:
                for (int i = 0; i < trapsForScene.Count; i++)
                {
                    if (trapsForScene[i].typeId == typeID)
                    {
                        myBuilding = SpawnBulding(trapsForScene[i].prefab, spawnPosition);
                        break;
                    }
                }
                break;
        }

        if (myBuilding != null)
        {
            // Raised only when an object was spawned, so ids skip nothing for failed lookups.
            ++counter;
            // The free-tile check only logs; the object stays where it was spawned either way.
            if (myBuilding.PositionIsFree((int)spawnPosition.x, (int)spawnPosition.z))
            {
                Log.Simple("PositionIsFree " + myBuilding.name);
            }
            else
            {
                Log.Warning("Position NOT Free" + myBuilding.name);
            }
            myBuilding.id = counter;
            myBuilding.typeId = typeID;
            myBuilding.SetFaction(UserData.isNinjaFaction ? Building.Faction.ninja : Building.Faction.pirate);
        }
        return myBuilding;
    }

    private Building SpawnBulding(GameObject prefab, Vector3 spawnPosition)
    {
        // Instantiates with no rotation; the result is null if the prefab has no Building
        // component.
        Building building = (GameObject.Instantiate(prefab, spawnPosition, Quaternion.identity) as GameObject).GetComponent<Building>();
        return building;
    }
}
