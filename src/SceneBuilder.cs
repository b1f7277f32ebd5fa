/*
 * Spawns and tracks the isometric objects of a base map. On Start it clears the shared map grid
 * and placement helper. For the player's own base or a visited one, MakeFirstSceneSetup then turns
 * a gamestate JSON node into buildings, traps, decorations and obstacles, each made by
 * BuildIsometricObject from a prefab list keyed by type id. After that it spawns units, sets
 * IsBuildFinished and raises onSceneBuilt. TryCreatingBuilding places a new object by asking the
 * server first and spawning it only from the response, or spawns directly in editor mode.
 * BuildBuilding.prevBuiltBuilding holds the last placed or selected object, and each new placement
 * or selection sets the previous one to placed.
 */
using System.Collections.Generic;
using UnityEngine;

public class SceneBuilder : SingletonMonoBehaviour<SceneBuilder> {
	#region CLASSES
	/// <summary>
	/// Values are compared with the building_id numbers read from the server in
	/// MakeFirstSceneSetup; 11 has no member.
	/// </summary>
	public enum BuildingTypeID{
		None = 0,
		GoldMine = 1,
		ElixirGenerator = 2,
		GoldStorage = 3,
		ElixirStorage = 4, 
		CannonTower = 5, 
		ArrowTower = 6, 
		Multirocket = 7, 
		AirDefense = 8, 
		FireTower = 9, 
		InvisibleTower = 10, 
		Wall = 12, 
		ArmyCamp = 13,	
		Barracks = 14,	
		Laboratory = 15,
		SpellFactory = 16,		
		BuilderHut = 17,
		Headquarter = 18,
		ClanCastle = 19		
	}
	public enum DecorationTypeID{
		None = 0, 
		AloeVera = 1, 
		WhiteFlag = 2, 
		RedFlowerbed = 3, 
		BlueFlowerbed = 4, 
		Fountain = 5, 
		Sakura = 6, 
		BonsaiTree = 7, 
		Statue = 8, 
		Gravestone = 9, 
		FactionDecoration = 10, 
		FactionFlag = 12,
		Postaments = 14,		
		NationalFlag1 = 16,
		NationalFlag2 = 17,
		NationalFlag3 = 18,
		NationalFlag4 = 19,
		NationalFlag5 = 20,
		NationalFlag6 = 21,
		NationalFlag7 = 22,
		NationalFlag8 = 23,
		NationalFlag9 = 24,
		NationalFlag10 = 25,
		NationalFlag11 = 26,
		NationalFlag12 = 27,
		NationalFlag13 = 28,
		NationalFlag14 = 29,
		NationalFlag15 = 30,
		NationalFlag16 = 31,
		NationalFlag17 = 32,
		NationalFlag18 = 33,
		NationalFlag19 = 34,
		NationalFlag20 = 35,
		NationalFlag21 = 36,
		NationalFlag22 = 37,
		NationalFlag23 = 38,
		NationalFlag24 = 39,
		NationalFlag25 = 40,
		NationalFlag26 = 41,
		NationalFlag27 = 42,
		NationalFlag28 = 43,
		NationalFlag29 = 44,
		NationalFlag30 = 45,
		NationalFlag31 = 46,
		NationalFlag32 = 47,
		NationalFlag33 = 48,
		NationalFlag34 = 49,
		NationalFlag35 = 50,
		NationalFlag36 = 51,
		NationalFlag37 = 52,
		NationalFlag38 = 53,
		NationalFlag39 = 54,
	}
	public enum TrapTypeID{
		None = 0, 
		Dynamite = 1,
		Thorns = 2,
		SuperBomb = 3,
		AirTrap = 4,
		AirDemolisher = 5
	}
	#endregion

	/// <summary>
	/// Set to this component in Start; before that it holds null or whatever an earlier instance
	/// set.
	/// </summary>
	public static SceneBuilder Instance = null;

	public GameObject decorPrefab;
	
	/// <summary>
	/// Prefab lookup tables filled in the Inspector; BuildIsometricObject spawns the prefab of the
	/// first entry whose typeId matches.
	/// </summary>
	public List<BuildingForScene> buildingsForScene;
	public List<BuildingForScene> obstaclesForScene;
	public List<BuildingForScene> trapsForScene;
	
	public List<BuildingOnScene> buildingsOnScene;
	public List<BuildingOnScene> obstaclesOnScene;
	public List<BuildingOnScene> trapsOnScene;
	public List<BuildingOnScene> decorationOnScene;
	
	public GameObject deathPrefab;
	
	/// <summary>
	/// Raised at the end of MakeFirstSceneSetup, after IsBuildFinished turns true; being static,
	/// its handlers stay subscribed across instances until removed.
	/// </summary>
	public static event System.Action onSceneBuilt;
	
	/// <summary>
	/// Replaced with a new instance in every Start, which drops the previous prevBuiltBuilding and
	/// activeBuilding.
	/// </summary>
	private static BuildBuilder buildBuilding;
	public static BuildBuilder BuildBuilding{
		get{
			return buildBuilding;
		}
		private set{
			buildBuilding = value;
		}
	}
	
	/// <summary>
	/// Reset in Start and set only by MakeFirstSceneSetup, so it stays false in any mode where
	/// Start builds nothing unless that method is called from elsewhere.
	/// </summary>
	private static bool isBuildFinished = false;
	public static bool IsBuildFinished{
		get{
			return isBuildFinished;
		}
	}
	
	// Use this for initialization
	void Start () {
		Instance = this;		
		isBuildFinished = false;
		
		// Recreated empty before anything is spawned, so no entries from an earlier scene remain;
		// GetWallRow reads cells of this grid by map x and z.
		IsometricObject.mapArray = new Building[ConstConfig.MAP_SIZE_X, ConstConfig.MAP_SIZE_Z];
		
		BuildBuilding = new BuildBuilder();
		
		
		/*-------------------BUILD SECENE---------------------------*/
		
		if(UserData.Instance.gamestateNode != null && !GameManagers.Instance.isBattle && !GameManagers.Instance.isEditor && !VisitManager.Instance.isVisiting && !ReplyManager.Instance.reply) {
			// Only the player's own base is built here. A visit builds from the visited player's
			// gamestate; battles, replays and the level editor build nothing in Start.
			MakeFirstSceneSetup(UserData.Instance.gamestateNode);
        } else if (UserData.Instance.gamestateNode != null && !GameManagers.Instance.isBattle && VisitManager.Instance.isVisiting && !ReplyManager.Instance.reply) {
			// A visit still requires the player's own gamestate to be loaded, but builds from the
			// visited player's node.
			MakeFirstSceneSetup(VisitManager.Instance.visitData.gamestateNode); 
		}		
    }
	
	/// <summary>
	/// Overload with reordered parameters that forwards its arguments unchanged.
	/// </summary>
	public void TryCreatingBuilding(Building.Type type, int typeID, Vector2 mySpawnPosition, System.Action<bool> callback) {
		TryCreatingBuilding(typeID, mySpawnPosition, type, callback);
	}
	
	/// <summary>
	/// Places a new object of the given kind at a map position, whose y becomes world z, and
	/// reports success through callback. Outside the editor the callback runs only when the server
	/// response arrives, not during this call.
	/// </summary>
	public void TryCreatingBuilding(int typeID, Vector2 mySpawnPosition, Building.Type type, System.Action<bool> callback) {	
		
		// In editor mode no request is sent: an earlier placed object, if any, is set placed and
		// finished, the active building is cleared and the callback gets true; with no earlier
		// object the callback is not called at all.
		if(GameManagers.Instance.isEditor) {

			if (BuildBuilding.prevBuiltBuilding != null) {
				BuildBuilding.prevBuiltBuilding.MovementStateProperty = IsometricObject.MovementState.isPlaced;
				Building builing = BuildBuilding.prevBuiltBuilding as Building;
				if(builing is Trap) {
					Trap trap = builing as Trap;
					trap.TryFinishCreatingBuilding();
				} else {
					builing.TryFinishCreatingBuilding();
				}

				BuildBuilding.activeBuilding = null;
				callback(true);
			}
			return;
		}
	
		// Each kind uses its own request and reads its model from a different response key;
		// anything that is neither trap nor decoration, obstacles included, goes through the
		// building request.
		if(type == Building.Type.Trap) {
			ClientServerManager.Instance.CreateTrap(typeID, mySpawnPosition, (WWWResult wwwResult) => {
				// The editor flag was false when the request was sent; if it is true by the time
				// the response arrives, BuildInEditor spawns the object locally and the server
				// result is ignored.
				if(!BuildInEditor(type, typeID, mySpawnPosition, callback)) {
					if(!wwwResult.error.hasError) {
						CreatingBuildingPositiveResult(wwwResult.jsonNode["user_trap_model"], mySpawnPosition, typeID, type, wwwResult, callback);
					} else {
						if(callback != null) {
							callback(false);
						}
					}
				}
			});
		} else if(type == Building.Type.Decoration) {				
			ClientServerManager.Instance.CreateDecoration(typeID, mySpawnPosition, (WWWResult wwwResult) => {
				if(!BuildInEditor(type, typeID, mySpawnPosition, callback)) {
					if(!wwwResult.error.hasError) {
						CreatingBuildingPositiveResult(wwwResult.jsonNode["user_decoration_model"], mySpawnPosition, typeID, type, wwwResult, callback);
					} else {
						if(callback != null) {
							callback(false);
						}
					}
				}
			});
		} else {
			ClientServerManager.Instance.StartCreatingBuilding(typeID, mySpawnPosition, (WWWResult wwwResult) => {		
				if(!BuildInEditor(type, typeID, mySpawnPosition, callback)) {
					if(!wwwResult.error.hasError) {									
						CreatingBuildingPositiveResult(wwwResult.jsonNode["user_building_model"], mySpawnPosition, typeID, type, wwwResult, callback);
					} else {
						if(callback != null) {
							callback(false);
						}
					}
				}
			});
		}
	}
	
	/// <summary>
	/// The Vector2 argument converts implicitly to Vector3 (x, y, 0), and its y becomes world z, so
	/// map (5, 7) spawns at (5, 0, 7). The new object gets the server id, a build start from
	/// building_timestamp and a worker, and becomes prevBuiltBuilding.
	/// </summary>
	private void CreatingBuildingPositiveResult(SimpleJSON.JSONNode buildingNode, Vector3 mySpawnPosition, int typeID, Building.Type type, WWWResult wwwResult, System.Action<bool> callback) {
		string[] allPaths = new string[]{
			"Sound/SFX/BUILDINGS/building_start"
        };		
        SFXManager.PlaySFX(allPaths);
		
		UserData.Instance.serverTimestamp = wwwResult.jsonNode["timestamp"].AsDouble;
		// The server timestamp stays a double; the statistic takes it truncated by the int cast,
		// so 1234.9 becomes 1234.
		UserData.Instance.statistics.userLastBuild = (int) UserData.Instance.serverTimestamp;
			
		
		// The earlier placed object is fixed in place before the new one replaces it as
		// prevBuiltBuilding.
		if(BuildBuilding.prevBuiltBuilding != null) {
			BuildBuilding.prevBuiltBuilding.MovementStateProperty = IsometricObject.MovementState.isPlaced;
		}
		
		Vector3 newPosition = new Vector3(mySpawnPosition.x, 0f, mySpawnPosition.y);
		
		Building building = BuildIsometricObject(buildingNode["id"].AsInt, typeID, newPosition, type);						
		// A new building or trap is at level 1, as MakeFirstSceneSetup reads a level-0 one.
		if(type == Building.Type.Building || type == Building.Type.Trap) {
			building.level = 1;
		}
		building.StartCreatingBuilding(buildingNode["building_timestamp"].AsDouble);
		
		BuildBuilding.prevBuiltBuilding = building;
		
		WorkerHandler.Instance.StartWorkWithObject(building);																						
		// Local user data is refreshed from the user_model sent in the same response.
		UserData.Instance.UpdateModel(wwwResult.jsonNode["user_model"]);				

		if(TutorialManager.Instance != null) {
			TutorialManager.Instance.SetKeyComplete("StartBuild");
		}
		
		if(callback != null) {
			callback(true);
		}
	}
	
	/// <summary>
	/// Only in editor mode does this spawn the object, with id 0 and build timestamp 0, make
	/// obstacles draggable and return true. Otherwise it does nothing and returns false, leaving
	/// the caller to handle the server result.
	/// </summary>
	private bool BuildInEditor(Building.Type type, int typeID, Vector2 mySpawnPosition, System.Action<bool> callback) {
		bool isEditor = GameManagers.Instance.isEditor;
		if(isEditor) {
			Vector3 newPosition = new Vector3(mySpawnPosition.x, 0f, mySpawnPosition.y);
			Building building = BuildIsometricObject(0, typeID, newPosition, type);						
			building.StartCreatingBuilding(0);
			
			if(type == Building.Type.Obstacle) {
				building.isDraggable = true;
			}

			if(callback != null) {
				callback(true);
			}
		}
		return isEditor;
	}
	/// <summary>
	/// Builds a whole base from a gamestate node in a fixed order: buildings, traps, decorations,
	/// obstacles, then units. Server positions are one higher than map cells, so 1 is subtracted:
	/// position_x 10 becomes x 9. Faction stays -1 when the node has no user_model, which makes
	/// BuildIsometricObject use the local player's faction.
	/// </summary>
	public void MakeFirstSceneSetup(SimpleJSON.JSONNode node) {
        SimpleJSON.JSONNode userBuildings = node["user_buildings"];
		int faction = -1;
		if(node["user_model"] != null) {
			faction = Helper.FactionServerToClient(node["user_model"]["faction"].AsInt);
		}		
		bool hasDeadBuildings = false;
        for (int i = 0; i < userBuildings.Count; i++) {                    
            int id = userBuildings[i]["id"].AsInt;
            int buildingID = userBuildings[i]["building_id"].AsInt;
			// The headquarter level is stored on the user data even when the node is a visited
			// base.
			if(buildingID == (int)BuildingTypeID.Headquarter) {
				UserData.Instance.headquarterLevel = userBuildings[i]["level"].AsInt;
			}

            Vector3 spawnPosition = new Vector3(userBuildings[i]["position_x"].AsFloat - 1, 0, userBuildings[i]["position_y"].AsFloat - 1);							
            Building build = BuildIsometricObject(id, buildingID, spawnPosition, Building.Type.Building, faction);
						
			// A missing level leaves the object at its prefab level with no timestamps. Level 0
			// shows as level 1 with building_timestamp stored as serverFinishBuildingTimestamp,
			// except a clan castle, which keeps level 0 and is marked destroyed. Level 1 or more
			// is kept and building_timestamp goes to serverFinishUpgradeTimestamp instead.
			int level = 0;
            if (userBuildings[i]["level"] != null) {
				level = userBuildings[i]["level"].AsInt;
				if(userBuildings[i]["boost_timestamp"] != null) {
					build.BoostTimeEnd = userBuildings[i]["boost_timestamp"].AsDouble;
				}
                if (level == 0) {
					if(userBuildings[i]["building_timestamp"] != null) {
						build.serverFinishBuildingTimestamp = userBuildings[i]["building_timestamp"].AsDouble;
					}

					if(build is ClanCastle) {
						((ClanCastle) build).castleIsDestroyed = true;
						build.level = level;
					} else {
						build.level = level == 0 ? level + 1 : level;
					}                    
				} else {
					build.level = userBuildings[i]["level"].AsInt == 0 ? userBuildings[i]["level"].AsInt + 1 : userBuildings[i]["level"].AsInt;
					if(userBuildings[i]["building_timestamp"] != null) {
						build.serverFinishUpgradeTimestamp = userBuildings[i]["building_timestamp"].AsDouble;
					}
				}
				
				// Reached only when level is present; camps load static data for their type after
				// the level is set.
				if(build is Camp) {
					((Camp) build).LoadStaticData(build.typeId);
				}
            }
			
			// Only buildings are registered here; traps, decorations and obstacles from this
			// method are not.
			ElementRegistrator.Instance.Register(build);
            
			// Only gold mines and elixir generators read production_timestamp, stored as
			// lastCollectTime; the cast to Mine relies on these type ids using a Mine prefab.
			if (buildingID == (int)BuildingTypeID.GoldMine || buildingID == (int)BuildingTypeID.ElixirGenerator) {
                if (userBuildings[i]["production_timestamp"] != null) {					
                    Mine buildingScript = build as Mine;                                          
					buildingScript.lastCollectTime = userBuildings[i]["production_timestamp"].AsDouble;
                }
            }			
			// Value reads the destroyed flag as sent, the string "1" or the number 1.
			string isDestroyed = userBuildings[i]["is_destroyed"].Value;
			if(isDestroyed == "1") {
				hasDeadBuildings = true;
				build.Destroyed = true;
                build.ShowDestroyedTexture();
			}

			
			// Initialize runs last for each building, after level, timestamps, registration and
			// destroyed state are in place.
			build.Initialize();
        }
		
		
        /*BUILD TRAPS*/
		
        SimpleJSON.JSONNode userTraps = node["user_traps"];
        for (int i = 0; i < userTraps.Count; i++) {
                    
            int id = userTraps[i]["id"].AsInt;
            int trapID = userTraps[i]["trap_id"].AsInt;

            Vector3 spawnPosition = new Vector3(userTraps[i]["position_x"].AsFloat - 1, 0, userTraps[i]["position_y"].AsFloat - 1);

            Trap sc;
            sc = BuildIsometricObject(id, trapID, spawnPosition, Building.Type.Trap, faction) as Trap;
			
			// A trap is armed only when is_armed is exactly 1; any other value leaves it disarmed.
			sc.SetArmedState(userTraps[i]["is_armed"].AsInt == 1);
            if (userTraps[i]["level"] != null) {				
                int level = userTraps[i]["level"].AsInt;
				
				// Trap levels follow the building rule without the clan castle case: level 0 shows
				// as 1 with serverFinishBuildingTimestamp, higher levels are kept with
				// serverFinishUpgradeTimestamp.
				if(level == 0) {
					level = 1;
					sc.level = level;
					if(userTraps[i]["building_timestamp"] != null) {
						sc.serverFinishBuildingTimestamp = userTraps[i]["building_timestamp"].AsDouble;
					}
				} else {
					sc.level = userTraps[i]["level"].AsInt;
					if(userTraps[i]["building_timestamp"] != null) {
						sc.serverFinishUpgradeTimestamp = userTraps[i]["building_timestamp"].AsDouble;
					}
				}				
			}			
        }
		
        /*BUILD DECORATIONS*/
        SimpleJSON.JSONNode userDecorations = node["user_decorations"];
        for (int i = 0; i < userDecorations.Count; i++) {
                    
            int id = userDecorations[i]["id"].AsInt;
            int decorationID = userDecorations[i]["decoration_id"].AsInt;

            Vector3 spawnPosition = new Vector3(userDecorations[i]["position_x"].AsFloat - 1, 0, userDecorations[i]["position_y"].AsFloat - 1);

            // All decorations share decorPrefab; the type id selects their static data inside
            // BuildIsometricObject.
            Decoration sc = BuildIsometricObject(id, decorationID, spawnPosition, Building.Type.Decoration, faction) as Decoration;
			// Appending the loop index gives clones of the same prefab differing names, e.g. index
			// 3 adds "3" to the end.
			sc.name = sc.name + i;
        }
		
		/*BUILD OBSTACLES*/
        SimpleJSON.JSONNode userRubbish = node["user_rubbish"];
        for (int i = 0; i < userRubbish.Count; i++) {
                    
            int id = userRubbish[i]["id"].AsInt;
            int trapID = userRubbish[i]["rubbish_id"].AsInt;

            Vector3 spawnPosition = new Vector3(userRubbish[i]["position_x"].AsFloat - 1, 0, userRubbish[i]["position_y"].AsFloat - 1);
			// Obstacle coordinates above 38 are capped at 38 after the shift, so position_x 45
			// becomes 44 and then 38; low values are not capped.
			if(spawnPosition.x > 38) {
				spawnPosition.x = 38;
			}
			if(spawnPosition.z > 38) {
				spawnPosition.z = 38;
			}
			
            Obstacle sc = (Obstacle) BuildIsometricObject(id, trapID, spawnPosition, Building.Type.Obstacle, faction);

			if(userRubbish[i]["collect_timestamp"] != null) {
				sc.serverCollectTimestamp = userRubbish[i]["collect_timestamp"].AsDouble;
			}
			
			sc.name = sc.name + i;
        }
		
		// Units spawn only when the player's own gamestate is loaded and ReplyManager.reply is not
		// set. Faction -1 defers to UserData.isNinjaFaction; otherwise 0 selects NINJA and any
		// other value KUNGFU.
		if(UserData.Instance.gamestateNode != null && !ReplyManager.Instance.reply) {			
			UnitsSpawner.Instance.CreateUnitsOnScene(node, (faction == -1 ? UserData.isNinjaFaction : faction == 0) ? EFractionType.NINJA : EFractionType.KUNGFU);
		}
		
		// The flag is set before the event fires, so handlers already see IsBuildFinished as true.
		isBuildFinished = true;
		if(onSceneBuilt != null) {
			onSceneBuilt();
		}
    }

	/// <summary>
	/// Spawns one object of the given kind from the first list entry whose typeId matches and
	/// stamps it with id, type id and faction; an unmatched type id spawns nothing and returns
	/// null. Faction -1 becomes 0 for a ninja player and 1 otherwise, then is cast to
	/// Building.Faction.
	/// </summary>
	public Building BuildIsometricObject(int id, int typeID, Vector3 spawnPosition, Building.Type type, int faction = -1) {
		if(faction == -1) {
			faction = (UserData.isNinjaFaction ? 0 : 1);
		}
		Building building = null;
		switch(type) {
			case Building.Type.Obstacle:
				for(int i = 0; i < obstaclesForScene.Count; i++) {
					if(obstaclesForScene[i].typeId == typeID) {					
						building = SpawnBulding(obstaclesForScene[i].prefab, spawnPosition);
						break;
					}
				}
				break;
			case Building.Type.Building:
				for(int i = 0; i < buildingsForScene.Count; i++) {
					if(buildingsForScene[i].typeId == typeID) {					
						building = SpawnBulding(buildingsForScene[i].prefab, spawnPosition);
						break;
					}
				}
				break;
			case Building.Type.Trap:
				for(int i = 0; i < trapsForScene.Count; i++) {
					if(trapsForScene[i].typeId == typeID) {					
						building = SpawnBulding(trapsForScene[i].prefab, spawnPosition);
						break;
					}
				}
				break;
			case Building.Type.Decoration:
				// Decorations skip the lookup lists: every type uses decorPrefab and only
				// LoadStaticData tells them apart.
				building = SpawnBulding(decorPrefab, spawnPosition);
				Decoration decoration = building as Decoration;
				if(decoration != null) {
					decoration.LoadStaticData(typeID);
				}
				break;
		}
		
		if(building != null) {
			building.id = id;
			building.typeId = typeID;
            building.SetFaction((Building.Faction) faction);
		}

		return building;
	}
	
	/// <summary>
	/// Spawns the prefab at the position with no rotation and returns its Building component, or
	/// null when the root object has none.
	/// </summary>
	private Building SpawnBulding(GameObject prefab, Vector3 spawnPosition) {
		GameObject go = Instantiate(prefab, spawnPosition, Quaternion.identity) as GameObject;				
		Building newBuilding = go.GetComponent<Building>();
		return newBuilding;
	}
	
	/// <summary>
	/// Finds the straight wall run through a map cell: row 1 grows along x and row 2 along z, each
	/// side stepping one cell per pass and stopping at the map edge or first non-wall. The longer
	/// row wins, ties go to the x row, and an off-map position returns null. With walls at (3,2),
	/// (4,2), (5,2) and (4,3), pos (4,2) gives row 1 of three and row 2 of two, so row 1 is
	/// returned.
	/// </summary>
	public List<Wall> GetWallRow(Vector3 pos) {
		// The cast truncates toward zero, so 4.7 maps to cell 4.
		int x = (int)pos.x;
		int z = (int)pos.z; 
		
		if (x >= 0 && x < ConstConfig.MAP_SIZE_X && z >= 0 && z < ConstConfig.MAP_SIZE_Z) {
			
			List<Wall> wallRow1 = new List<Wall>();
			List<Wall> wallRow2 = new List<Wall>();
			// Both rows start with the cell at pos itself, which enters the list as null when that
			// cell holds no wall.
			wallRow1.Add(IsometricObject.mapArray [x, z] as Wall);
			wallRow2.Add(IsometricObject.mapArray [x, z] as Wall);
			
			int a = 0;
			int b = 0;
			
			bool isCheckA = true;
			bool isCheckB = true;
			
			while (true) {
				a++;
				// The edge test comes before the array read, so indexing never leaves the grid;
				// once a side has stopped it stays stopped.
				if (a + x >= ConstConfig.MAP_SIZE_X) {
					isCheckA = false;
				}
				if (isCheckA) {
					if (IsometricObject.mapArray [x + a, z] is Wall)
						wallRow1.Add(IsometricObject.mapArray [x + a, z] as Wall);
						else
						isCheckA = false;
				}
				
				
				if (x - a < 0) {
					isCheckB = false;
				}
				if (isCheckB) {
					if (IsometricObject.mapArray [x - a, z] is Wall)
						wallRow1.Add(IsometricObject.mapArray [x - a, z] as Wall);
						else
						isCheckB = false;
				}
				
				// The loop ends only after both sides have stopped.
				if (!isCheckA && !isCheckB)
					break;
				
			}
			
			isCheckA = true;
			isCheckB = true;
			
			while (true) {
				b++;
				if (b + z >= ConstConfig.MAP_SIZE_Z) {
					isCheckA = false;
				} 
				if (isCheckA) {
					if (IsometricObject.mapArray [x, z + b] is Wall)
						wallRow2.Add(IsometricObject.mapArray [x, z + b] as Wall);
						else
						isCheckA = false;
				}
				
				if (z - b < 0) {
					isCheckB = false;
				} 
				if (isCheckB) {
					if (IsometricObject.mapArray [x, z - b] is Wall)
						wallRow2.Add(IsometricObject.mapArray [x, z - b] as Wall);
						else
						isCheckB = false;
				}
				
				if (!isCheckA && !isCheckB)
					break;
				
			}
			
			if (wallRow1.Count < wallRow2.Count)
				return wallRow2;
			else
				return wallRow1;
		} else
			return null;
	}
	
	/// <summary>
	/// Makes the given object the current selection: a different earlier object is set placed
	/// first. A Building whose visuals allow it gets a new BuildingSelectedEffect component,
	/// applied at once, so selecting the same object again adds another one.
	/// </summary>
	public void OnBuildingSelected(IsometricObject build) {
		if(BuildBuilding.prevBuiltBuilding != null && BuildBuilding.prevBuiltBuilding != build) {
			BuildBuilding.prevBuiltBuilding.MovementStateProperty = IsometricObject.MovementState.isPlaced;
		}
		BuildBuilding.prevBuiltBuilding = build;	
		
		if(build is Building) {
			Building building = build as Building;
			if(building.buildingVisuals.canApplySelectedEffect) {
				BuildingSelectedEffect effect = building.allVisualParts.gameObject.AddComponent<BuildingSelectedEffect>();
				effect.Apply(building.buildingVisuals);
			}
		}
	}
}

/// <summary>
/// One Inspector entry mapping a type id to the prefab BuildIsometricObject spawns for it.
/// </summary>
[System.Serializable]
public class BuildingForScene {
	public int typeId;
	public GameObject prefab;
}

[System.Serializable]
public class BuildingOnScene {
	public int id;
	public int typeId;
	public GameObject buildingGameObject;
	public Building building;
}
