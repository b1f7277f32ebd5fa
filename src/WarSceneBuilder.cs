/*
 * Spawns the enemy base for a war from WarController's enemy data: buildings, finished armed
 * traps, decorations and obstacles, in that order. Each one goes through BuildIsometricObject,
 * which picks a prefab from SceneBuilder's lists by typeId, instantiates it and sets id, typeId
 * and faction. BuildScene then adds per-type state such as level, castle destruction, collect
 * times and upgrade timestamps. Awake replaces the static map grid shared by IsometricObject with
 * a fresh one sized from ConstConfig.
 */
using UnityEngine;
using System.Collections.Generic;

public class WarSceneBuilder : MonoBehaviour
{
	private void Awake()
	{
		// Static field, so this grid is the one all IsometricObject code sees, and any earlier
		// scene's grid is dropped.
		IsometricObject.mapArray = new Building[ConstConfig.MAP_SIZE_X, ConstConfig.MAP_SIZE_Z];
	}

	public void BuildScene()
	{
		List<EnemyBuildingData> buildings = WarController.Instance.warEnemyData.enemyBuildings;

		for (int i = 0; i < buildings.Count; i++)
		{
			int id = buildings[i].id;
			int typeId = buildings[i].typeId;
			// Data coordinates are shifted down by one and the data's y becomes world z at height
			// 0, e.g. (5, 7) becomes (4, 0, 6).
			Vector3 position = new Vector3(buildings[i].position.x - 1, 0, buildings[i].position.y - 1);
			Building go = BuildIsometricObject(id, typeId, position, Building.Type.Building);
			go.level = buildings[i].level;
			go.faction = (Building.Faction)WarController.Instance.warEnemyData.faction;
			if (go is ClanCastle)
			{
				ClanCastle castle = (ClanCastle)go;
				// A castle of level 0 is marked destroyed, and its war state is set to match.
				castle.castleIsDestroyed = go.level == 0;
				if (castle.castleIsDestroyed)
				{
					go.warState = Building.WarState.isDestroyed;
				}
			}

			// A mine only takes a collect time when the data has a non-zero one.
			if (go is Mine && buildings[i].lastCollectTime != 0)
			{
				((Mine)go).lastCollectTime = buildings[i].lastCollectTime;
			}
			else if (go is SpellFactory)
			{
				SpellFactory spellFactory = go as SpellFactory;
				spellFactory.PlayAnimation();
				// A positive lastCollectTime is passed as the flag for the factory or barracks
				// animation state.
				spellFactory.RefreshAnimation(buildings[i].lastCollectTime > 0);
			}
			else if (go is Barracks)
			{
				Barracks barrack = go as Barracks;
				barrack.PlayAnimation();
				barrack.ShowAnimation(buildings[i].lastCollectTime > 0);
			}
			// Zero leaves the building's upgrade timestamp unchanged; a non-zero value is copied
			// over.
			if (buildings[i].buildingTime != 0)
			{
				go.serverFinishUpgradeTimestamp = buildings[i].buildingTime;
			}
		}

		List<EnemyTrapData> traps = WarController.Instance.warEnemyData.enemyTraps;

		for (int i = 0; i < traps.Count; i++)
		{
			// Traps still being built, or not armed, are skipped and never spawned.
			if (traps[i].buildingTime == 0 && traps[i].isArmed)
			{
				int id = traps[i].id;
				int typeId = traps[i].typeId;
				Vector3 position = new Vector3(traps[i].position.x - 1, 0, traps[i].position.y - 1);
				Trap trap = BuildIsometricObject(id, typeId, position, Building.Type.Trap) as Trap;
				trap.level = traps[i].level;
				trap.faction = (Building.Faction)WarController.Instance.warEnemyData.faction;
				trap.SetArmedState(true);
			}
		}

		List<EnemyDecorationData> decorations = WarController.Instance.warEnemyData.enemyDecorations;

		for (int i = 0; i < decorations.Count; i++)
		{
			int id = decorations[i].id;
			int typeId = decorations[i].typeId;
			Vector3 position = new Vector3(decorations[i].position.x - 1, 0, decorations[i].position.y - 1);
			// Decorations and obstacles get no extra state beyond what BuildIsometricObject sets.
			Building go = BuildIsometricObject(id, typeId, position, Building.Type.Decoration);
		}

		List<EnemyObstaclesData> obstacles = WarController.Instance.warEnemyData.enemyObstacles;

		for (int i = 0; i < obstacles.Count; i++)
		{
			int id = obstacles[i].id;
			int typeId = obstacles[i].typeId;
			Vector3 position = new Vector3(obstacles[i].position.x - 1, 0, obstacles[i].position.y - 1);
			Building go = BuildIsometricObject(id, typeId, position, Building.Type.Obstacle);
		}
	}

	/// <summary>
	/// Searches the type's prefab list linearly, and the first entry with a matching typeId wins.
	/// Decorations all use one prefab and load their data from typeID. If no list entry matches, or
	/// the type has no case, it returns null.
	/// </summary>
	public Building BuildIsometricObject(int id, int typeID, Vector3 spawnPosition, Building.Type type)
	{
		List<BuildingForScene> buildingsForScene = SceneBuilder.Instance.buildingsForScene;
		List<BuildingForScene> obstaclesForScene = SceneBuilder.Instance.obstaclesForScene;
		List<BuildingForScene> trapsForScene = SceneBuilder.Instance.trapsForScene;
		Building building = null;

		switch (type)
		{
			case Building.Type.Obstacle:
				{
					for (int i = 0; i < SceneBuilder.Instance.obstaclesForScene.Count; i++)
					{
						if (obstaclesForScene[i].typeId == typeID)
						{
							building = SpawnBulding(obstaclesForScene[i].prefab, spawnPosition);
							break;
						}
					}
				}
				break;
			case Building.Type.Building:
				{
					for (int i = 0; i < buildingsForScene.Count; i++)
					{
						if (buildingsForScene[i].typeId == typeID)
						{
							building = SpawnBulding(buildingsForScene[i].prefab, spawnPosition);
							break;
						}

					}
				}
				break;
			case Building.Type.Trap:
				{
					for (int i = 0; i < trapsForScene.Count; i++)
					{
						if (trapsForScene[i].typeId == typeID)
						{
							building = SpawnBulding(trapsForScene[i].prefab, spawnPosition);
							break;
						}

					}
				}
				break;
			case Building.Type.Decoration:
				building = SpawnBulding(SceneBuilder.Instance.decorPrefab, spawnPosition);
				Decoration newDecor = building as Decoration;
				if (newDecor != null)
				{
					newDecor.LoadStaticData(typeID);
				}
				break;
			default:
				break;
		}

		if (building != null)
		{
			building.id = id;
			building.typeId = typeID;
			// Faction 0 in the enemy data maps to ninja; any other value maps to pirate.
			building.SetFaction(WarController.Instance.warEnemyData.faction == 0 ? Building.Faction.ninja : Building.Faction.pirate);
		}
		return building;
	}

	private Building SpawnBulding(GameObject prefab, Vector3 spawnPosition)
	{
		// Spawned with identity rotation; the result is null if the prefab has no Building
		// component.
		GameObject go = Instantiate(prefab, spawnPosition, Quaternion.identity) as GameObject;
		var building = go.GetComponent<Building>();
		return building;
	}
}
