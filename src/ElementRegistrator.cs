/*
 * Keeps per-type lists of the scene's buildings, traps, decorations, obstacles, unfinished
 * buildings and units, with counters beside them, and answers lookups such as a building type's
 * highest level. Register and Remove choose a dictionary by the runtime subtype of Building:
 * Obstacle, Decoration, Trap, or otherwise a regular building. Units are tracked twice. userUnits
 * holds IDs per type, and activeUnits holds Unit references, into which FakeRegister can add null
 * placeholders with ID -1. Building data is cleared on every scene load, but unit data only when
 * level 1 or the editor scene loads. A list of barracks and spell factories supports stepping
 * forward and back through them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Регистрация объектов на сцене для дальнейшего доступа к ним, находящихся
/// на сцене
/// </summary>
public class ElementRegistrator : SingletonMonoBehaviour<ElementRegistrator>
{
	#region Events

	/// <summary>
	/// Register raises this after updating the obstacle count and list. It fires even when the list
	/// already held that building.
	/// </summary>
	public event Action<Building> obstacleRegisterEvent;

	public event Action<Building> trapRegisterEvent;

	/// <summary>
	/// Fires only when the decoration was newly added to its list. A repeated registration returns
	/// first, although the counter has already been raised.
	/// </summary>
	public event Action<Building> decorationRegisterEvent;

	#endregion

	#region Instance properties

	/// <summary>
	/// Rebuilt by UpdateCycleBuildingsList. The Cycle methods index into it and assume it has been
	/// built.
	/// </summary>
	private List<Building> cycleBuildings;
	private int currentCycleIndex;

	#endregion

	/// <summary>
	/// Список активных зданий
	/// </summary>
	public Dictionary<SceneBuilder.BuildingTypeID, List<Building>> activeBuilds{ get; private set; }

	/// <summary>
	/// Количество активных зданий
	/// </summary>
	public int buildingCount{ get; private set; }

	/// <summary>
	/// Список активных фишек
	/// </summary>
	public Dictionary<SceneBuilder.TrapTypeID, List<Building>> activeTraps{ get; private set; }

	/// <summary>
	/// Количество активных фишек
	/// </summary>
	public int trapsCount{ get; private set; }

	/// <summary>
	/// Список активных декораций
	/// </summary>
	public Dictionary<SceneBuilder.DecorationTypeID, List<Building>> activeDecorations{ get; private set; }

	/// <summary>
	/// Количество активных декораций
	/// </summary>
	public int decorationsCount{ get; private set; }

	/// <summary>
	/// Filled only by RegisterNotFinishedBuilding. GetBuildingsCount merges it with activeBuilds by
	/// building id.
	/// </summary>
	public Dictionary<SceneBuilder.BuildingTypeID, List<Building>> notFinishedBuilds{ get; private set; }
	public int notFinishedBuildingsCount{ get; private set; }

	/// <summary>
	/// Unit references per type. Entries can be null placeholders from FakeRegister, which
	/// GetUnitsCount counts and RemoveByUnitID skips.
	/// </summary>
	public Dictionary<EUnitTypeID, List<Unit>> activeUnits{ get; private set; }
	public int unitsCount{ get; private set; }

	/// <summary>
	/// Unit IDs per type. Register adds each ID once, while FakeRegister appends -1 once per
	/// placeholder, so -1 can repeat.
	/// </summary>
	public Dictionary<EUnitTypeID, List<int>> userUnits{ get; private set; }

	/// <summary>
	/// Список активных препятствий
	/// </summary>
	public Dictionary<SceneBuilder.BuildingTypeID, List<Building>> activeObstacle{ get; private set; }

	/// <summary>
	/// Количество активных препятствий
	/// </summary>
	public int obstacleCount{ get; private set; }

	#region Unity specific functions

	/// <summary>
	/// Creates every dictionary. notFinishedBuildingsCount and trapsCount keep their default of 0.
	/// </summary>
	private void Awake()
	{
		activeBuilds = new Dictionary<SceneBuilder.BuildingTypeID, List<Building>>();
		activeTraps = new Dictionary<SceneBuilder.TrapTypeID, List<Building>>();
		activeDecorations = new Dictionary<SceneBuilder.DecorationTypeID, List<Building>>();
		notFinishedBuilds = new Dictionary<SceneBuilder.BuildingTypeID, List<Building>>();
		activeUnits = new Dictionary<EUnitTypeID, List<Unit>>();
		userUnits = new Dictionary<EUnitTypeID, List<int>>();
		activeObstacle = new Dictionary<SceneBuilder.BuildingTypeID, List<Building>>();
		buildingCount = 0;
		unitsCount = 0;
		obstacleCount = 0;
		decorationsCount = 0;
	}

	#endregion

	#region Logic

	/// <summary>
	/// Zeroes unitsCount along with the building counters. The unit dictionaries are left for
	/// ClearAll or OnLevelWasLoaded to empty.
	/// </summary>
	public void ClearAllBuilding()
	{
		buildingCount = 0;
		notFinishedBuildingsCount = 0;
		obstacleCount = 0;
		unitsCount = 0;
		decorationsCount = 0;
		if (activeBuilds != null)
		{
			activeBuilds.Clear();
		}
		if (activeObstacle != null)
		{
			activeObstacle.Clear();
		}
		if (notFinishedBuilds != null)
		{
			notFinishedBuilds.Clear();
		}
		if (activeTraps != null)
		{
			activeTraps.Clear();
		}
		if (activeDecorations != null)
		{
			activeDecorations.Clear();
		}
	}

	public void ClearAll()
	{
		ClearAllBuilding();

		activeUnits.Clear();
		userUnits.Clear();
	}
    
	/// <summary>
	/// Unity calls this after a scene loads with that scene's build index. Units survive loads of
	/// scenes other than index 1 and the editor scene.
	/// </summary>
	private void OnLevelWasLoaded(int level)
	{
		ClearAllBuilding();
		if (level == 1 || SingletonMonoBehaviour<GameManagers>.Instance.isEditor)
		{
			if (activeUnits != null)
			{
				activeUnits.Clear();
			}
			if (userUnits != null)
			{
				userUnits.Clear();
			}
		}
	}

	/// <summary>
	/// Регистрация зданий
	/// </summary>
	public void Register(Building building)
	{
		// typeId is cast to whichever enum matches the subtype. The BuildingTypeID cast is used by
		// the obstacle and regular branches.
		var bTypeID = (SceneBuilder.BuildingTypeID)building.typeId;
		if (building is Obstacle)
		{
			obstacleCount++;
			RegisterBuilding(building, bTypeID, activeObstacle);
			if (obstacleRegisterEvent != null)
			{
				obstacleRegisterEvent(building);
			}
		}
		else if (building is Decoration)
		{
			decorationsCount++;
			var type = (SceneBuilder.DecorationTypeID)building.typeId;
			if(activeDecorations.ContainsKey(type) == false)
				activeDecorations.Add(type, new List<Building>());
			// The decoration counter has already risen at this point, so a duplicate still counts
			// but raises no event.
			if(activeDecorations[type].Contains(building)) return;
            activeDecorations[type].Add(building);
			if (decorationRegisterEvent != null)
			{
				decorationRegisterEvent(building);
			}
		}
		else if (building is Trap)
		{
			trapsCount++;
			RegisterBuilding(building, (SceneBuilder.TrapTypeID)building.typeId, activeTraps);
			if (trapRegisterEvent != null)
			{
				trapRegisterEvent(building);
			}
		}
		else
		{
			// A destroyed clan castle is neither counted nor listed.
			if (building is ClanCastle && (building as ClanCastle).castleIsDestroyed)
			   return;

			buildingCount++;
			RegisterBuilding(building, bTypeID, activeBuilds);
		}
	}

	public void RegisterNotFinishedBuilding(Building building)
	{
		var id = (SceneBuilder.BuildingTypeID)building.typeId;
		notFinishedBuildingsCount++;
		RegisterBuilding(building, id, notFinishedBuilds);
	}

	/// <summary>
	/// Creates the type's list on first use. Outside the editor scene a building already listed is
	/// not appended again. In the editor scene the same building can be appended twice. The
	/// caller's counter rises either way.
	/// </summary>
	private void RegisterBuilding(Building building,
	                              SceneBuilder.BuildingTypeID typeID,
	                              Dictionary<SceneBuilder.BuildingTypeID, List<Building>> registrator)
	{
		if (!registrator.ContainsKey(typeID))
		{
			registrator.Add(typeID, new List<Building>());
		}
		if (!SingletonMonoBehaviour<GameManagers>.Instance.isEditor && registrator[typeID].Contains(building)) return;
		registrator[typeID].Add(building);
	}

	/// <summary>
	/// Same logic as the BuildingTypeID overload, for dictionaries keyed by TrapTypeID.
	/// </summary>
	private void RegisterBuilding(Building building,
	                              SceneBuilder.TrapTypeID typeID,
	                              Dictionary<SceneBuilder.TrapTypeID, List<Building>> registrator)
	{
		if (!registrator.ContainsKey(typeID))
		{
			registrator.Add(typeID, new List<Building>());
		}
		if (!SingletonMonoBehaviour<GameManagers>.Instance.isEditor && registrator[typeID].Contains(building)) return;
		registrator[typeID].Add(building);
	}

	/// <summary>
	/// Удаление зданий из геометрии
	/// </summary>
	public void Remove(Building building)
	{
		// Each branch lowers its counter before the lookup, so the counter falls even when the
		// building was not listed. An emptied type key is kept.
		if (building is Obstacle)
		{
			obstacleCount--;
			var typeID = (SceneBuilder.BuildingTypeID)building.typeId;
			if (!activeObstacle.ContainsKey(typeID)) return;
			if (activeObstacle[typeID].Contains(building))
			{
				activeObstacle[typeID].Remove(building);
			}
		}
		else if (building is Decoration)
		{
			decorationsCount--;
			var type = (SceneBuilder.DecorationTypeID)building.typeId;
			if (!activeDecorations.ContainsKey(type)) return;
			if (activeDecorations[type].Contains(building))
			{
				activeDecorations[type].Remove(building);
			}
		}
		else if (building is Trap)
		{
			trapsCount--;
			var typeID = (SceneBuilder.TrapTypeID)building.typeId;
			if (!activeTraps.ContainsKey(typeID)) return;
			if (activeTraps[typeID].Contains(building))
			{
				activeTraps[typeID].Remove(building);
			}
		}
		else
		{
			buildingCount--;
			var typeID = (SceneBuilder.BuildingTypeID)building.typeId;
			if (!activeBuilds.ContainsKey(typeID)) return;
			if (activeBuilds[typeID].Contains(building))
			{
				activeBuilds[typeID].Remove(building);
			}
		}
	}

	public void RemoveNotFinishedBuilding(Building building)
	{
		// As in Remove, the counter drops even if the building is not found.
		notFinishedBuildingsCount--;
		var typeID = (SceneBuilder.BuildingTypeID)building.typeId;
		if (!notFinishedBuilds.ContainsKey(typeID)) return;
		if (notFinishedBuilds[typeID].Contains(building))
		{
			notFinishedBuilds[typeID].Remove(building);
		}
	}

	/// <summary>
	/// Регистрация юнитов
	/// </summary>
	public void Register(Unit unit)
	{
		// unitsCount rises on every call, duplicates included.
		unitsCount++;
		var type = unit.UnitData.UnitType;
		if (!userUnits.ContainsKey(type))
		{
			userUnits.Add(type, new List<int>());
		}
		if (!userUnits[type].Contains(unit.UnitData.UnitID))
		{
			userUnits[type].Add(unit.UnitData.UnitID);
		}
		if (!activeUnits.ContainsKey(type))
		{
			activeUnits.Add(type, new List<Unit>());
		}
		if (activeUnits[type].Contains(unit))
		{
			return;
		}

		// A different Unit instance carrying an already listed UnitID is also rejected, so each ID
		// appears at most once per type.
		bool alreadyRegistered = false;
		for (int i = 0; i < activeUnits[type].Count; i++)
		{
			if (activeUnits[type][i].UnitData.UnitID == unit.UnitData.UnitID)
			{
				alreadyRegistered = true;
				break;
			}
		}
		if (!alreadyRegistered)
		{
			activeUnits[type].Add(unit);
		}
	}

	/// <summary>
	/// Удаление юнита
	/// </summary>
	public bool Remove(Unit unit)
	{
		// Returns false only when the type has no activeUnits key. It returns true even if this
		// unit was not in the list.
		unitsCount--;
		var type = unit.UnitData.UnitType;
		if (userUnits.ContainsKey(type) && userUnits[type].Contains(unit.UnitData.UnitID))
		{
			userUnits[type].Remove(unit.UnitData.UnitID);
		}
		if (!activeUnits.ContainsKey(type)) return false;
		if (activeUnits[type].Contains(unit))
		{
			activeUnits[type].Remove(unit);
		}
		return true;
	}

	public int GetActiveUnitsCount(EUnitTypeID typeID)
	{
		if (activeUnits.ContainsKey(typeID))
		{
			return activeUnits[typeID].Count;
		}
		else
		{
			return 0;
		}
	}

	/// <summary>
	/// Drops the userUnits key once its list empties. Returns the first non-null unit with the
	/// matching ID, or null. The activeUnits key is kept even when emptied, unlike in
	/// Remove(EUnitTypeID).
	/// </summary>
	public Unit RemoveByUnitID(EUnitTypeID typeID, int unitID)
	{
		unitsCount--;
		// userUnits is left alone when no unit of this type is registered there.
		if (userUnits.ContainsKey(typeID) && userUnits[typeID].Contains(unitID))
		{
			userUnits[typeID].Remove(unitID);
			if (userUnits[typeID].Count == 0)
				userUnits.Remove(typeID);
		}

		List<Unit> list;
		if (activeUnits.TryGetValue(typeID, out list) && list.Count > 0)
		{
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i] != null && list[i].UnitData.UnitID == unitID)
				{
					var unit = list[i];
					activeUnits[typeID].Remove(unit);
					return unit;
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Удаление первого юнита в списке
	/// </summary>
	public Unit Remove(EUnitTypeID typeID)
	{
		unitsCount--;
		if (userUnits.ContainsKey(typeID) && userUnits[typeID].Count > 0)
		{
			userUnits[typeID].RemoveAt(0);
			if (userUnits[typeID].Count == 0)
				userUnits.Remove(typeID);
		}

		List<Unit> list;
		if (activeUnits.TryGetValue(typeID, out list) && list.Count > 0)
		{
			var unit = list[0];
			activeUnits[typeID].Remove(list[0]);
			// list is the same object stored in activeUnits, so this sees the shortened list. With
			// one unit, the unit is removed, the count reaches 0 and the key is dropped.
			if (list.Count == 0)
				activeUnits.Remove(typeID);
			return unit;
		}

		return null;
	}

	public bool RemoveAndDestroy(EUnitTypeID typeID)
	{
		// A null placeholder is still removed here, but the method then returns false.
		var unit = Remove(typeID);
		if (unit != null)
		{
			GameObject.Destroy(unit.GroundControlTransform.gameObject);
			return true;
		}
		return false;
	}

	public void FakeRegister(EUnitTypeID typeID, int count)
	{
		// With count 3, this adds three -1 IDs, three null units and 3 to unitsCount. A count of 0
		// or below adds nothing but still creates both keys.
		List<Unit> list = new List<Unit>();
		if (!userUnits.ContainsKey(typeID))
		{
			userUnits.Add(typeID, new List<int>());
		}
		for (int i = 0; i < count; i++)
		{
			userUnits[typeID].Add(-1);
			list.Add(null);
			unitsCount++;
		}
		if (!activeUnits.ContainsKey(typeID))
		{
			activeUnits.Add(typeID, new List<Unit>());
		}
		activeUnits[typeID].AddRange(list);
	}

	/// <summary>
	/// Recomputed from the lists on each call rather than read from unitsCount.
	/// </summary>
	public int GetUnitsCount()
	{
		int count = 0;
		if (activeUnits.Values != null)
		{
			foreach (var unitList in activeUnits.Values)
			{
				// Outside the tutorial only friendly non-healer warriors and null placeholders from
				// FakeRegister count; other unit subtypes are skipped.
				if(!SingletonMonoBehaviour<TutorialManager>.Instance.isTutorial())
					count += unitList.FindAll(u => u == null || (!(u is Healer) && u is Warrior && ((Warrior)u).UnitAttachment == EUnitAttachment.Friendly)).Count;
				else count += unitList.Count;
			}
		}
		return count;
	}

	/// <summary>
	/// Returns 0 when no barracks are registered.
	/// </summary>
	public int GetBarracksMaxLevel()
	{
		List<Building> buildings = null;
		ElementRegistrator.Instance.activeBuilds.TryGetValue(SceneBuilder.BuildingTypeID.Barracks, out buildings);
		int maxLevel = 0;
		if (buildings != null)
		{
			for (int i = 0; i < buildings.Count; i++)
			{
				if (buildings[i].level > maxLevel)
				{
					maxLevel = buildings[i].level;
				}
			}
		}
		return maxLevel;
	}

	/// <summary>
	/// Same scan as GetBarracksMaxLevel, applied to laboratories.
	/// </summary>
	public int GetLaboratoryMaxLevel()
	{
		List<Building> buildings = null;
		ElementRegistrator.Instance.activeBuilds.TryGetValue(SceneBuilder.BuildingTypeID.Laboratory, out buildings);
		int maxLevel = 0;
		if (buildings != null)
		{
			for (int i = 0; i < buildings.Count; i++)
			{
				if (buildings[i].level > maxLevel)
				{
					maxLevel = buildings[i].level;
				}
			}
		}
		return maxLevel;
	}

	public int GetSpellFactoryMaxLevel()
	{
		List<Building> buildings = null;
		ElementRegistrator.Instance.activeBuilds.TryGetValue(SceneBuilder.BuildingTypeID.SpellFactory, out buildings);

		int maxLevel = 0;
		if (buildings != null)
		{
			for (int i = 0; i < buildings.Count; i++)
			{
				if (buildings[i].level > maxLevel)
				{
					maxLevel = buildings[i].level;
				}
			}
		}

		return maxLevel;
	}

	public SpellFactory GetSpellFactory()
	{
		List<Building> buildings = null;
		ElementRegistrator.Instance.activeBuilds.TryGetValue(SceneBuilder.BuildingTypeID.SpellFactory, out buildings);
		// Uses the first registered spell factory. Returns null when none is registered or the
		// entry is not a SpellFactory.
		return buildings != null && buildings.Count > 0 ? buildings[0] as SpellFactory : null;
	}

	/// <summary>
	/// Gathers barracks, then spell factories, skipping any being built or upgraded, and sets the
	/// index to WindowsManager's lastShownBuilding. For barracks A and B plus factory C with C last
	/// shown, the index becomes 2. If that building is absent, the index stays 0.
	/// </summary>
	public void UpdateCycleBuildingsList()
	{
		cycleBuildings = new List<Building>();
		currentCycleIndex = 0;
		List<Building> barracks = null;
		List<Building> spellFactory = null;
		List<Building> totalBuildings = new List<Building>();
		ElementRegistrator.Instance.activeBuilds.TryGetValue(SceneBuilder.BuildingTypeID.Barracks, out barracks);
		ElementRegistrator.Instance.activeBuilds.TryGetValue(SceneBuilder.BuildingTypeID.SpellFactory, out spellFactory);
		if (barracks != null && barracks.Count > 0)
		{
			totalBuildings.AddRange(barracks);
		}
		if (spellFactory != null && spellFactory.Count > 0)
		{
			totalBuildings.AddRange(spellFactory);
		}

		
		for (int i = 0; i < totalBuildings.Count; i++)
		{
			if (totalBuildings[i].isBeingBuild || totalBuildings[i].isBeingUpgraded)
				continue;
			cycleBuildings.Add(totalBuildings[i]);
		}

		for (int i = 0; i < cycleBuildings.Count; i++)
		{
			if(cycleBuildings[i] == WindowsManager.findInstance.lastShownBuilding)
			{
				currentCycleIndex = i;
			}
		}
	}

	public int CycleBuildingsCount()
	{
		if (cycleBuildings == null) return 0;
		return cycleBuildings.Count;
	}

	public Building GetCurrentCycleBuilding()
	{
		// Throws when the list is empty or UpdateCycleBuildingsList has not run.
		return cycleBuildings[currentCycleIndex];
	}

	public void CycleNextBuilding()
	{
		// Wraps forward: with 3 buildings, index 2 becomes 0.
		currentCycleIndex++;
		if (currentCycleIndex >= cycleBuildings.Count)
		{
			currentCycleIndex = 0;
		}
	}

	public void CyclePrevBuilding()
	{
		// Wraps back: index 0 becomes Count - 1.
		currentCycleIndex--;
		if (currentCycleIndex < 0)
		{
			currentCycleIndex = cycleBuildings.Count - 1;
		}
	}

	/// <summary>
	/// Returns the registry's own list when present, so changing it changes the registry. Otherwise
	/// returns a new empty list.
	/// </summary>
	public List<Building> GetBarracks()
	{
		List<Building> barracks = null;
		ElementRegistrator.Instance.activeBuilds.TryGetValue(SceneBuilder.BuildingTypeID.Barracks, out barracks);
		if (barracks != null)
		{
			return barracks;
		}
		else
		{
			return new List<Building>();
		}
	}

	public static bool CanShowClanWindows()
	{
		if (SingletonMonoBehaviour<ElementRegistrator>.Instance != null)
		{
			List<Building> clanBuildings = null;
			ElementRegistrator.Instance.activeBuilds.TryGetValue(SceneBuilder.BuildingTypeID.ClanCastle, out clanBuildings);
			if (clanBuildings != null && clanBuildings.Count > 0)
			{
				// Only the first registered clan castle is checked, and it must be above level 1.
				return clanBuildings[0].level > 1;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns a copy, so callers can change it without touching the registry.
	/// </summary>
	public List<Building> GetMines(bool isGold)
	{
		List<Building> list = new List<Building>();
		List<Building> mines = null;
		ElementRegistrator.Instance.activeBuilds.TryGetValue(isGold ? SceneBuilder.BuildingTypeID.GoldMine : SceneBuilder.BuildingTypeID.ElixirGenerator, out mines);
		if (mines != null)
		{
			list.AddRange(mines);
		}
		return list;
	}

	/// <summary>
	/// Количество установленных зданий
	/// </summary>
	public static int GetBuildingsCount(SceneBuilder.BuildingTypeID id)
	{
		// Counts distinct ids across finished and unfinished buildings, so a building in both
		// lists counts once. For ids {4, 5} active and {5, 7} unfinished, the result is 3.
		List<Building> list = new List<Building>();
		var idList = new List<int>();
		if (ElementRegistrator.Instance.activeBuilds.TryGetValue(id, out list))
		{
			for (int i = 0; i < list.Count; i++)
			{
				if (!idList.Contains(list[i].id)) idList.Add(list[i].id);
			}
		}

		if (ElementRegistrator.Instance.notFinishedBuilds.TryGetValue(id, out list))
		{
			for (int i = 0; i < list.Count; i++)
			{
				if (!idList.Contains(list[i].id)) idList.Add(list[i].id);
			}
		}

		return idList.Count;
	}

	public static int GetBuildingsCount(SceneBuilder.TrapTypeID id)
	{
		var num = 0;
		List<Building> list = new List<Building>();
		if (ElementRegistrator.Instance.activeTraps.TryGetValue(id, out list))
		{
			// Plain list length, so duplicate entries each count.
			num = list.Count;
		}
		return num;
	}

	public static int GetBuildingsCount(SceneBuilder.DecorationTypeID id)
	{
		var num = 0;
			
		List<Building> list = new List<Building>();
		if (ElementRegistrator.Instance.activeDecorations.TryGetValue(id, out list))
		{
			num = list.Count;
		}
		return num;
	}

	public static int GetHQLevel()
	{
		// Reads the first registered headquarters and throws if none is registered.
		return ElementRegistrator.Instance.activeBuilds[SceneBuilder.BuildingTypeID.Headquarter][0].level;
	}

	public bool HasUnitsForBattle()
	{
		int num = 0;
		// Every type except Healer counts, including null placeholders.
		foreach (var elem in activeUnits)
		{
			if (elem.Key != EUnitTypeID.Healer)
			{
				num += elem.Value.Count;
			}
		}
		return num > 0;
	}

	public int GetUnitsCountOnScene()
	{
		// Only barbarians are counted.
		if (activeUnits.ContainsKey(EUnitTypeID.Barbarian))
			return ElementRegistrator.Instance.activeUnits[EUnitTypeID.Barbarian].Count;
		return 0;
	}

	#endregion
}

/// <summary>
/// Immutable pair of unit type and id, both set only by the constructor.
/// </summary>
public class UserUnit
{
	public UserUnit(EUnitTypeID typeID, int id)
	{
		this.typeID = typeID;
		this.id = id;
	}

	public EUnitTypeID typeID{ get; private set; }

	public int id{ get; private set; }
}
