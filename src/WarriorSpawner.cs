/// <summary>
/// WarriorSpawner - Handles the making of warriors in barrack & the spawning of those warriors at the training camp
/// </summary>
using UnityEngine;
using System.Collections.Generic;
using System;

public class WarriorSpawner
{
	/// <summary>
	/// Raised from the start reply in the first SpawnWarriorInfo constructor, only when the server
	/// accepts the start (errorID 0).
	/// </summary>
	public static event Action onStartCreatingUnit = null;
	/// <summary>
	/// Raised after a cancel reply, after a successful finish reply in IsNeedSpawn, and after a
	/// rejected start request.
	/// </summary>
	public static event Action onUnitFinishedOrCancelled = null;
	/// <summary>
	/// Raised after the skip-all server reply whether or not errorId is 0, unless the loop left
	/// early because no army camp exists.
	/// </summary>
	public static event Action onSkipCreateUnitsComplete = null;

	/// <summary>
	/// Dictionary for each camps queued in the barrack
	/// </summary>
	public Dictionary<int, Dictionary<EUnitTypeID, List<SpawnWarriorInfo>>> warriorQueue;
	/// <summary>
	/// Holds the entry each barrack is training. UpdateWarriorSpawn sets it when it starts an
	/// entry. It is removed when the barrack's queue empties, when the cancelled last entry is the
	/// active one, or after a successful skip all.
	/// </summary>
	public Dictionary<int, SpawnWarriorInfo> activeWarriorInSpawn;
	/// <summary>
	/// Unit descriptors passed to Initialize. GetUnitByID searches this array and may fill in the
	/// data of its elements.
	/// </summary>
	UnitsSpawner.UnitInfo[] units;
	/// <summary>
	/// Per-type counts from StartSpawnWarriorPostpone. It is null until the first request, and
	/// UpdateWarriorSpawn sets it back to null after replaying it.
	/// </summary>
	Dictionary<EUnitTypeID, int> postponedUnits;
	double startTraining;
	
	
	/// <summary>
	/// Must run before any other instance method, because the queue dictionaries are created here.
	/// A second call drops everything already queued.
	/// </summary>
	public void Initialize(UnitsSpawner.UnitInfo[] units)
	{
		this.units = units;
		warriorQueue = new Dictionary<int, Dictionary<EUnitTypeID, List<SpawnWarriorInfo>>>();
		activeWarriorInSpawn = new Dictionary<int, SpawnWarriorInfo>();
	}
	
	public bool hasPostponedUnits
	{
		// The null test is needed because postponedUnits is created lazily and is reset to null
		// after a replay.
		get { return postponedUnits != null && postponedUnits.Keys.Count > 0; }
	}

	/// <summary>
	/// Get warrior unit data by id
	/// </summary>
	/// <param name="typeID">Type of unity</param>
	/// <returns>Return the found unit</returns>
	UnitsSpawner.UnitInfo GetUnitByID(EUnitTypeID typeID)
	{
		for(int i = 0; i < units.Length; i++)
		{
			if(units[i].typeID == typeID)
			{
				// A housing space of 0 is treated as data not yet loaded. The element is filled
				// from static data with the matching id, so later lookups skip the search. If no
				// id matches, the element is still returned with its zero housing space.
				if (units[i].data.housingSpace == 0)
				{
					for (int j = 0; j < StaticData.Instance.unitsStaticData.Count; j++)
					{
						if (StaticData.Instance.unitsStaticData[j].id == (int)typeID)
						{
							units[i].data = StaticData.Instance.unitsStaticData[j];
							break;
						}
					}
				}

				return units[i];
            }
		}
		
		// Returned when typeID is absent from units. Every caller returns at once on null.
		return null;
	}

	/// <summary>
	/// Sums count × creationTime over every barrack and type. Example: 3 queued of a type with
	/// creationTime 20 plus 2 of a type with 45 gives 60 + 90 = 150. Types missing from static data
	/// add 0. Barrack boost is not applied, unlike productionTime.
	/// </summary>
	public double GetTotalSpawnTime()
	{
		double result = 0;
		foreach (KeyValuePair<int, Dictionary<EUnitTypeID, List<SpawnWarriorInfo>>> keyPair in warriorQueue)
		{
			foreach (KeyValuePair<EUnitTypeID, List<SpawnWarriorInfo>> subKeyPair in keyPair.Value)
			{
				double spawnTime = 0;
				foreach (var unit in StaticData.Instance.unitsStaticData)
				{
					if (unit.id == (int)subKeyPair.Key)
					{
						spawnTime = unit.creationTime;
						break;
					}
				}
				result += subKeyPair.Value.Count * spawnTime;
			}
		}
		return result;
	}
	
	/// <summary>
	/// Starts spawn of warriors
	/// </summary>
	/// <param name="TypeID">Warrior ID</param>
	/// <param name="networkButton">Network button for starting this process</param>
	public void StartSpawnWarrior(EUnitTypeID TypeID, NetworkButton networkButton)
	{
		UnitsSpawner.UnitInfo activeUnit = GetUnitByID(TypeID);
		
		if (activeUnit == null) return;
		
		// The barracks is the building ElementRegistrator reports for the current cycle, not one
		// chosen by id.
		Barracks barrack = ElementRegistrator.Instance.GetCurrentCycleBuilding() as Barracks;

		// Housing space is reserved in the barrack when the unit is queued. Example: capacity 18
		// of 20 rejects housing 3 (21 > 20) with no feedback, but accepts housing 2 (capacity
		// becomes 20). SpawnWarrior or a rejected start gives the space back.
		if (barrack.capacity + activeUnit.data.housingSpace <= barrack.totalCapacity)
		{
			barrack.capacity += activeUnit.data.housingSpace;
		}
		else
		{
			return;
		}

		int barrackID = barrack.id;

		// The per-barrack and per-type lists are created on first use. SpawnWarrior and
		// BreakWarriorSpawn remove empty type lists again.
		if (!warriorQueue.ContainsKey(barrackID))
		{
			warriorQueue.Add(barrackID, new Dictionary<EUnitTypeID, List<SpawnWarriorInfo>>());
		}

		if (!warriorQueue[barrackID].ContainsKey(TypeID))
		{
			warriorQueue[barrackID].Add(TypeID, new List<SpawnWarriorInfo>());
		}
		
		Warrior warrior = activeUnit.unit as Warrior;


		// This constructor sends the start request to the server at once. The entry stays
		// waitForStart until the reply arrives.
		warriorQueue[barrackID][TypeID].Add(new SpawnWarriorInfo(warrior, barrack, warrior.UnitData.TrainingTime, networkButton));
		
		// Called after the add, so the count AddElementsToPool takes includes this entry.
		AddElementsToPool(activeUnit);
	}

	public void StartSpawnWarriorPostpone(EUnitTypeID TypeID, NetworkButton networkButton)
	{
		// Only counts the request. No capacity is reserved and no server call is made until
		// UpdateWarriorSpawn replays these through StartSpawnWarrior with a null button.
		if (postponedUnits == null) postponedUnits = new Dictionary<EUnitTypeID, int>();

		if (!postponedUnits.ContainsKey(TypeID))
		{
			postponedUnits.Add(TypeID, 1);
		}
		else
		{
			postponedUnits[TypeID] ++;
		}
	}
	
	/// <summary>
	/// Continue spawn of warriors
	/// </summary>
	/// <param name="TypeID">Warrior ID</param>
	/// <param name="time">Time</param>
	public void ContinueSpawnWarrior(EUnitTypeID TypeID, double time, int unitID, int barrackID)
	{
		// Rebuilds an entry the server already knows, given its id and end time, in the barrack
		// chosen by barrackID rather than the current-cycle one. It returns without queuing if the
		// type, the barracks list or the barrack is missing, or if the capacity check fails.
		UnitsSpawner.UnitInfo activeUnit = GetUnitByID(TypeID);
		
		if (activeUnit == null) return;

		Barracks barrack = null;

        if (!ElementRegistrator.Instance.activeBuilds.ContainsKey(SceneBuilder.BuildingTypeID.Barracks)) return;

		List<Building> barracksList = ElementRegistrator.Instance.activeBuilds[SceneBuilder.BuildingTypeID.Barracks];

		for(int i = 0; i <barracksList.Count; i ++)
		{
			if (barracksList[i].id == barrackID)
			{
				barrack = barracksList[i] as Barracks;
				break;
			}
		}

        if (barrack == null) return;

		if (barrack.capacity + activeUnit.data.housingSpace <= barrack.totalCapacity)
		{
			barrack.capacity += activeUnit.data.housingSpace;
		}
		else
		{
			return;
		}
		if (!warriorQueue.ContainsKey(barrackID))
		{
			warriorQueue.Add(barrackID, new Dictionary<EUnitTypeID, List<SpawnWarriorInfo>>());
		}
		
		if (!warriorQueue[barrackID].ContainsKey(TypeID))
		{
			warriorQueue[barrackID].Add(TypeID, new List<SpawnWarriorInfo>());
		}
		
		Warrior warrior = activeUnit.unit as Warrior;
		
		// The restoring constructor sends no request. A positive time becomes the barrack's next
		// finish time.
		warriorQueue[barrackID][TypeID].Add(new SpawnWarriorInfo(warrior, unitID, time, barrack, warrior.UnitData.TrainingTime));
		
		AddElementsToPool(activeUnit);
	}
	
	/// <summary>
	/// Update spawning of warriors
	/// </summary>
	public void UpdateWarriorSpawn()
	{
		// Works over a copy of the barrack ids because replaying postponed units through
		// StartSpawnWarrior can add a barrack key mid-pass.
		foreach(int keyID in new List<int>(warriorQueue.Keys)) 
		{ 
			// Each barrack goes through two phases. The first finds the first started entry, polls
			// it and spawns it if it is ready. The second runs only when nothing has started and
			// no cancel is pending; it starts the first entry that fits in a camp.
			bool hasStartedEntry = false;
			bool isNeedBreak = false;
			foreach(EUnitTypeID keyTypeID in warriorQueue[keyID].Keys) 
			{ 
				bool breakInner = false;
				if(warriorQueue[keyID][keyTypeID].Count > 0)
				{
					for(int i = 0; i < warriorQueue[keyID][keyTypeID].Count; i++)
					{
                        if (warriorQueue[keyID][keyTypeID][i].isStartedBuild)
						{
							hasStartedEntry = true;
							// Gives the camp that would receive this unit, or null when camps lack
							// room.
							Camp freeCamp = IsSpaceInCamps(warriorQueue[keyID][keyTypeID][i].data.housingSpace);
							// Because of the && short-circuit, IsNeedSpawn (with its pause resume
							// and finish request) runs only while some camp has room.
							if (freeCamp != null && warriorQueue[keyID][keyTypeID][i].IsNeedSpawn())
							{
								if (hasPostponedUnits)
								{
									// Postponed units are replayed only at the moment some started
									// entry is ready and has a camp.
									foreach (KeyValuePair<EUnitTypeID, int> pair in postponedUnits)
									{
										for (int iSpawn = 0; iSpawn < pair.Value; iSpawn++)
										{
											StartSpawnWarrior(pair.Key, null);
										}
									}
									postponedUnits = null;
								}

								// A true result means the type list was emptied and its key
								// removed from the dictionary being enumerated. Breaking out here
								// avoids the enumerator's InvalidOperationException.
								if (SpawnWarrior(warriorQueue[keyID][keyTypeID][i], freeCamp))
								{
									breakInner = true;
									break;
								}
							}
							
							// Only the first started entry is examined, whether or not it spawned.
							// So at most one unit per barrack is handled per call.
							isNeedBreak = true;
							break;
						}
					}

					if (isNeedBreak)
					{
						break;
					}
				}
					
				if(breakInner) break;
			} 
			double nextFinishTime = 0;
			// TryGetValue leaves 0 when the barrack has no record, so the second phase still runs.
			// A value of -1 marks a cancel still waiting for its reply.
			SpawnWarriorInfo.nextUnitFinishTime.TryGetValue(keyID, out nextFinishTime);
			if (!hasStartedEntry && nextFinishTime != -1)
			{
				foreach (EUnitTypeID keyTypeID in warriorQueue[keyID].Keys)
				{
					for (int i = 0; i < warriorQueue[keyID][keyTypeID].Count; i++)
					{
						Camp freeCamp = IsSpaceInCamps(warriorQueue[keyID][keyTypeID][i].data.housingSpace);
						if (freeCamp != null)
						{
							// Add-then-assign keeps exactly one active entry per barrack and
							// overwrites the previous one.
							if (!activeWarriorInSpawn.ContainsKey(keyID))
							{
								activeWarriorInSpawn.Add(keyID, warriorQueue[keyID][keyTypeID][i]);
							}
							activeWarriorInSpawn[keyID] = warriorQueue[keyID][keyTypeID][i];
							warriorQueue[keyID][keyTypeID][i].StartBuild();
							// Returning ends the whole pass, so barracks later in key order are
							// handled on the next call.
							return;
						}
						else if (!warriorQueue[keyID][keyTypeID][i].isPaused)
						{
							// Entries that fit no camp are paused, so their due time shifts by the
							// paused span once resumed. PauseSpawn does nothing while
							// waitForStart.
							warriorQueue[keyID][keyTypeID][i].PauseSpawn();
						}

					}
				}
			}
		} 
	}
	
	/// <summary>
	/// Get the space available in camps
	/// </summary>
	/// <returns>Return the free space</returns>
	protected int GetSpaceInCamps()
	{
		// Computes free space across army camps that are not being built. Example: camps 15/20 and
		// 30/30 give total 50, current 45, result 5. With no camps registered the result is 0.
		int total = 0;
		int current = 0;

		if (ElementRegistrator.Instance.activeBuilds.ContainsKey(SceneBuilder.BuildingTypeID.ArmyCamp))
		{
			for(int i = 0; i < ElementRegistrator.Instance.activeBuilds[SceneBuilder.BuildingTypeID.ArmyCamp].Count; i++) 
			{
				Camp camp = ElementRegistrator.Instance.activeBuilds[SceneBuilder.BuildingTypeID.ArmyCamp][i] as Camp;
				if (camp.isBeingBuild)
					continue;
				current += camp.currentUnitsCapacity;
				total += camp.totalUnitsCapacity;
			}

			return (total - current);
		}
		else
		{
			return 0;
		}
	}

	public Camp IsSpaceInCamps(int sizeInCamp)
	{
		// Rejects at once when total free space is too small. Note this total skips camps being
		// built, while the scan below does not skip them.
		if (GetSpaceInCamps() < sizeInCamp)
		{
			return null;
		}

		// Among camps that fit the unit, returns the first one that is under half full; otherwise
		// the first that fits. Example, size 2: A at 12/20 fits but is not under half (12 < 10 is
		// false), so A is kept. B at 4/20 fits and 4 < 10, so B is returned.
		Camp activeCamp = null;
		Camp candidateCamp = null;
		int spaceInBuildings = 0;

		if (ElementRegistrator.Instance.activeBuilds.ContainsKey(SceneBuilder.BuildingTypeID.ArmyCamp))
		{
			for (int i = 0; i < ElementRegistrator.Instance.activeBuilds[SceneBuilder.BuildingTypeID.ArmyCamp].Count; i++)
			{
				Camp camp = ElementRegistrator.Instance.activeBuilds[SceneBuilder.BuildingTypeID.ArmyCamp][i] as Camp;
				
				if (camp.totalUnitsCapacity >= camp.currentUnitsCapacity + sizeInCamp)
				{
					candidateCamp = camp;
				}
				else
				{
					// Camps too full for the whole unit add their free space to spaceInBuildings.
					// One with any room may become candidate; each later one replaces the previous
					// with a 50% chance.
					spaceInBuildings += camp.totalUnitsCapacity - camp.currentUnitsCapacity;
					if (camp.totalUnitsCapacity > camp.currentUnitsCapacity)
					{
						if (candidateCamp == null || UnityEngine.Random.value < .5f)
						{
							candidateCamp = camp;
						}
					}
					continue;
				}
		
				if (activeCamp == null)
				{
					activeCamp = camp;
				}
				
				if (candidateCamp.currentUnitsCapacity < candidateCamp.totalUnitsCapacity / 2)
				{
					activeCamp = candidateCamp;
					break;
				}
				else if (candidateCamp.currentUnitsCapacity > camp.currentUnitsCapacity)
				{
					activeCamp = candidateCamp;
				}
			}
			// When no camp fits but the partial spaces add up to the size, a randomly picked
			// partly free camp is returned. Example, size 5: camps with free 2 and 4 sum to 6, so
			// either may be chosen.
			if (activeCamp == null && spaceInBuildings >= sizeInCamp)
			{
				activeCamp = candidateCamp;
			}
		}
		return activeCamp;
	}
	
	/// <summary>
	/// Spawn warrior
	/// </summary>
	/// <param name="info">Spawn warrior info</param>
	/// <param name="activeCamp">Current camp</param>
	/// <returns>Returns TRUE if was created </returns>
	private bool SpawnWarrior(SpawnWarriorInfo info, Camp activeCamp)
	{
		// Spawns at the barrack position with a random x offset up to the barrack size. The
		// faction comes from UserData.
		Warrior warrior = UnitsSpawner.Instance.Spawn(
			info.typeID,
			info.barrack.transform.position + new Vector3(UnityEngine.Random.Range(0, info.barrack.size), 0, 0),
			info.id,
			UserData.isNinjaFaction ? EFractionType.Ninja : EFractionType.Monk) as Warrior;
		
		// Releases the housing space reserved in the barrack when the entry was queued, then moves
		// that space into the camp's count.
		info.barrack.capacity -= info.data.housingSpace;

		warrior.AttachToBuild(activeCamp);

		activeCamp.currentUnitsCapacity += info.data.housingSpace;
	
		warriorQueue[info.barrack.id][info.typeID].Remove(info);
		
		// Returns true only when this type's list became empty and its key was removed; callers
		// enumerating the keys rely on this. The emptied barrack dictionary itself stays in
		// warriorQueue.
		if(warriorQueue[info.barrack.id][info.typeID].Count == 0)
		{
			warriorQueue[info.barrack.id].Remove(info.typeID);
            if(warriorQueue[info.barrack.id].Count == 0)
			{
                activeWarriorInSpawn.Remove(info.barrack.id);
			}
			return true;
		}

		return false;
	}

	public void SkipAll(int barrackID, int cost, NetworkButton skipNetworkButton)
	{
		// Does nothing when the barrack has nothing queued. Otherwise the server charges cost, and
		// on errorId 0 every queued entry is spawned at once.
		if (warriorQueue.ContainsKey(barrackID))
		{
			ClientServerManager.Instance.InstantFinishCreatingAllUnits(barrackID, skipNetworkButton, cost, delegate(int errorId)
			{
				if (errorId == 0)
				{
					// The keys are copied to an array because SpawnWarrior removes type keys while
					// this loop runs.
					EUnitTypeID[] unitTypeIDs = new EUnitTypeID[warriorQueue[barrackID].Keys.Count];
					int index = 0;
					foreach (var typeId in warriorQueue[barrackID].Keys)
					{
						unitTypeIDs[index] = typeId;
						index ++;
					}

					for (int j = 0; j < unitTypeIDs.Length; j++)
					{
						for(int i = 0; i < warriorQueue[barrackID][unitTypeIDs[j]].Count; i++)
						{
							Camp freeCamp = IsSpaceInCamps(warriorQueue[barrackID][unitTypeIDs[j]][i].data.housingSpace);
							if (freeCamp != null)
							{
								SpawnWarriorInfo spawnInfo = warriorQueue[barrackID][unitTypeIDs[j]][i];
								SpawnWarrior(spawnInfo, freeCamp);
							}
							else
							{
								List<Building> targetCamps;
								// When no camp has room, the camp with the most free space is used
								// anyway. With no army camps at all the method returns, and the
								// event and UI update below are skipped.
								if (ElementRegistrator.Instance.activeBuilds.TryGetValue(SceneBuilder.BuildingTypeID.ArmyCamp, out targetCamps)
								    && targetCamps.Count > 0)
								{
									Camp camp = targetCamps[0] as Camp;
									for (int loc_i = 1; loc_i < targetCamps.Count; loc_i++)
									{
										Camp current = targetCamps[loc_i] as Camp;
										if (camp.totalUnitsCapacity - camp.currentUnitsCapacity <
										    current.totalUnitsCapacity - current.currentUnitsCapacity)
										{
											camp = current;
										}
									}
									SpawnWarriorInfo spawnInfo = warriorQueue[barrackID][unitTypeIDs[j]][i];
									SpawnWarrior(spawnInfo, camp);
								}
								else
								{
									return;
								}
							}
							// SpawnWarrior removed the entry at i, so the next entry has shifted
							// into i. The loop ends through the break once the type key is gone.
							i--;
							if (!warriorQueue[barrackID].ContainsKey(unitTypeIDs[j]))
							{
								break;
							}
						}
					}

					activeWarriorInSpawn.Remove(barrackID);
				}

				if (onSkipCreateUnitsComplete != null) 
				{
					onSkipCreateUnitsComplete();
				}

				TrainUnitsUI.Instance.SkipAllProgress();
			});
		}
	}
	
	/// <summary>
	/// Cancels the warrior spawn
	/// </summary>
	/// <param name="info">Spawn warrior info for cancelling</param>
	public void CancelWarriorSpawn(SpawnWarriorInfo info, NetworkButton cancelButton)
	{
        // Removes the most recently queued entry of info's type in its barrack, which need not be
        // info itself.
        int spawnInfoId;
		if(BreakWarriorSpawn(info.barrack.id, info.typeID, out spawnInfoId))
		{
			// Setting -1 before the request stops UpdateWarriorSpawn from starting another entry
			// and makes IsNeedSpawn return false. The reply then stores the server's next time
			// stamp. errorId is not checked.
			if (!SpawnWarriorInfo.nextUnitFinishTime.ContainsKey(info.barrack.id)) SpawnWarriorInfo.nextUnitFinishTime.Add(info.barrack.id, -1);
			SpawnWarriorInfo.nextUnitFinishTime[info.barrack.id] = -1;
			ClientServerManager.Instance.CancleCreatingUnit(spawnInfoId, cancelButton, delegate(int errorId, double NextTimeStamp) 
            {
				SpawnWarriorInfo.nextUnitFinishTime[info.barrack.id] = NextTimeStamp;
				UnitsSpawner.Instance.warriorSpawner.UpdateWarriorSpawn();
				if (onUnitFinishedOrCancelled != null) {
					onUnitFinishedOrCancelled();
				}
			});
		}
	}

	/// <summary>
	/// Same as the overload above, keyed by type and barrack id instead of an entry.
	/// </summary>
	public void CancelWarriorSpawn(EUnitTypeID EUnitTypeID, int barrackID, NetworkButton cancelButton)
	{
		int unitId;
		if (BreakWarriorSpawn(barrackID, EUnitTypeID, out unitId))
		{
			if (!SpawnWarriorInfo.nextUnitFinishTime.ContainsKey(barrackID)) SpawnWarriorInfo.nextUnitFinishTime.Add(barrackID, -1);
			SpawnWarriorInfo.nextUnitFinishTime[barrackID] = -1;
			ClientServerManager.Instance.CancleCreatingUnit(unitId, cancelButton, delegate(int errorId, double NextTimeStamp)
			{
				SpawnWarriorInfo.nextUnitFinishTime[barrackID] = NextTimeStamp;
				UnitsSpawner.Instance.warriorSpawner.UpdateWarriorSpawn();
				if (onUnitFinishedOrCancelled != null) {
					onUnitFinishedOrCancelled();
				}
			});
		}
	}

	public bool BreakWarriorSpawn(int barrackID, EUnitTypeID typeID, out int id)
	{
		// id stays -1 and false is returned when that barrack has no entry of the type.
		id = -1;
		if (warriorQueue.ContainsKey(barrackID) && warriorQueue[barrackID].ContainsKey(typeID) && warriorQueue[barrackID][typeID].Count > 0)
		{
			// Takes the last, most recently queued entry. The active record is cleared only if it
			// is that entry. No housing space is returned here.
			if (activeWarriorInSpawn.ContainsKey(barrackID) && activeWarriorInSpawn[barrackID] == warriorQueue[barrackID][typeID][warriorQueue[barrackID][typeID].Count - 1])
			{
				activeWarriorInSpawn.Remove(barrackID);
			}

			id = warriorQueue[barrackID][typeID][warriorQueue[barrackID][typeID].Count - 1].id;
			warriorQueue[barrackID][typeID].RemoveAt(warriorQueue[barrackID][typeID].Count - 1);
			if (warriorQueue[barrackID][typeID].Count == 0)
			{
				warriorQueue[barrackID].Remove(typeID);
			}

			if (warriorQueue[barrackID].Count == 0)
			{
				activeWarriorInSpawn.Remove(barrackID);
			}

			return true;
		}

		return false;
	}
	
	/// <summary>
	/// Add free elements to pool for new adding units(warriors)
	/// </summary>
	/// <param name="activeUnit">Unti info for adding</param>
	private void AddElementsToPool(UnitsSpawner.UnitInfo activeUnit)
	{
		// Counts queued entries of this type across all barracks. At most one pool element is
		// added per call, matching the single entry queued before each call.
		int lenQueue = 0;
		
		foreach(int keyID in warriorQueue.Keys)
		{
			if(warriorQueue[keyID].ContainsKey(activeUnit.typeID))
			{
				lenQueue += warriorQueue[keyID][activeUnit.typeID].Count;
			}
		}
		
		if(lenQueue >  activeUnit.unitPool.GetLength())
		{
			activeUnit.unitPool.AddNewElementToPool(); 
		}
	}

	public int GetPostponedUnitsCountByType(EUnitTypeID typeId)
	{
		// Returns 0 when nothing is postponed or this type was never postponed.
		if (!hasPostponedUnits || !postponedUnits.ContainsKey(typeId)) return 0;
		return postponedUnits[typeId];
	}

	/// <summary>
	/// Info data for warrior
	/// </summary>
	public class SpawnWarriorInfo
	{
		/// <summary>
		/// Shared per-barrack finish time: 0 means none or cleared, -1 means a cancel is pending,
		/// and any other value is the server time the next unit finishes. StartBuild reads it to
		/// chain units.
		/// </summary>
		public static Dictionary<int, double> nextUnitFinishTime = new Dictionary<int, double>(); 

		public Barracks barrack;
		public Warrior unit;
		/// <summary>
		/// Server time at which this unit is due. Pauses and barrack upgrades push it forward.
		/// </summary>
		public double lastTime;
		public double buildTime;
		/// <summary>
		/// Server-side id from the start reply or the restoring constructor. It is also used to
		/// cancel and to finish.
		/// </summary>
		public int id;
		/// <summary>
		/// True while a finish request is outstanding, which blocks duplicate requests.
		/// </summary>
		bool isStartedCorutin;
		public bool isStartedBuild { get; private set; }
		/// <summary>
		/// Set once the server confirms the finish; UpdateWarriorSpawn then spawns the unit.
		/// </summary>
		bool needSpawn;
		/// <summary>
		/// Server time of the previous IsNeedSpawn call, used to freeze the timer during upgrades.
		/// </summary>
		double lastTimeStamp;

		public EUnitTypeID typeID { get; private set; }
		public UnitsStaticData data { get; private set; }

		/// <summary>
		/// True until the server accepts the start. StartBuild and PauseSpawn do nothing meanwhile.
		/// </summary>
		public bool waitForStart { get; private set; }

		/// <summary>
		/// Time of the last failed finish request, -1 after a success. Retries wait
		/// UNIT_FINISH_RETRY_INTERVAL after it.
		/// </summary>
		double _unitFinishRetryStamp = -1;
		bool _isPaused;
		double _startPauseTime;
		float _unitFinishRetryCounter;
		/// <summary>
		/// Starts at 0 and is refreshed only after a -1 has been seen. It is set to -1, then takes
		/// the next value read. It is the fallback due time on error 220.
		/// </summary>
		double reservedNextTime;

		/// <summary>
		/// Initializes a new instance of the <see cref="SpawnWarriorInfo"/> class
		/// </summary>
		/// <param name="unit">Warrior unit</param>
		/// <param name="barrack">Barracks</param>
		/// <param name="buildTime">Time build</param>
		public SpawnWarriorInfo(Warrior unit, Barracks barrack, double buildTime, NetworkButton networkButton)
		{
			this.waitForStart = true;
			this.isStartedBuild = false;
			this.unit = unit;
			this.barrack = barrack;
			this.buildTime = buildTime;

			typeID = unit.UnitData.UnitType;
			int unitType = unit.UnitData.GetUnitType();
			for(int i = 0; i < StaticData.Instance.unitsStaticData.Count; i++)
			{
				if (StaticData.Instance.unitsStaticData[i].id == unitType)
				{
					this.data = StaticData.Instance.unitsStaticData[i];
					break;
				}
			}

			ClientServerManager.Instance.StartCreatingUnit(unitType, barrack.id, networkButton, delegate(int errorID, double time, int id) 
            {
				if (errorID == 0)
				{
					waitForStart = false;
					this.id = id;
					double nextTime = 0;
					// The combined test is true when the barrack has no recorded finish time or it
					// is 0. Otherwise lastTime is left for StartBuild to take from
					// nextUnitFinishTime.
					if (!nextUnitFinishTime.ContainsKey(barrack.id) ||
						!nextUnitFinishTime.TryGetValue(barrack.id, out nextTime) ||
						!nextUnitFinishTime.ContainsKey(barrack.id) || nextUnitFinishTime[barrack.id] == 0)
					{
						this.lastTime = time;	
					}
	
					if (isStartedBuild)
					{
						StartBuild();
					}
					
					if (onStartCreatingUnit != null)
					{
						onStartCreatingUnit();
					}
				}
				else
				{
					// A rejected start gives back the housing space and drops this entry, if it
					// is still queued. It is moved to the end so the removal takes this entry.
					WarriorSpawner spawner = UnitsSpawner.Instance.warriorSpawner;
					List<SpawnWarriorInfo> typeQueue;
					if (spawner.warriorQueue.ContainsKey(barrack.id) && spawner.warriorQueue[barrack.id].TryGetValue(typeID, out typeQueue) && typeQueue.Remove(this))
					{
						typeQueue.Add(this);
						// BreakWarriorSpawn returns no housing space, so the reservation is
						// released here.
						barrack.capacity -= this.data.housingSpace; //breaking
						int spawnInfoId;
						spawner.BreakWarriorSpawn(barrack.id, typeID, out spawnInfoId);
					}
					// Runs an update pass so another queued entry can start after the rejection.
					UnitsSpawner.Instance.warriorSpawner.UpdateWarriorSpawn();
					if (onUnitFinishedOrCancelled != null)
					{
						onUnitFinishedOrCancelled();
					}
				}
			});
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SpawnWarriorInfo"/> class
		/// </summary>
		/// <param name="unit">Warrior unit</param>
		/// <param name="time">Time</param>
		/// <param name="barrack">Barracks</param>
		/// <param name="buildTime">Time build</param>
		public SpawnWarriorInfo(Warrior unit, int id, double endTime, Barracks barrack, double buildTime)
		{
			this.isStartedBuild = false;
			this.waitForStart = false;
			this.unit = unit;
			this.barrack = barrack;
			this.buildTime = buildTime;
			this.id = id;
			this.lastTime = endTime;
			typeID = unit.UnitData.UnitType;
			int unitType = unit.UnitData.GetUnitType();
			// Only a positive end time is recorded as the barrack's next finish time.
			if (endTime > 0)
			{
				if (!nextUnitFinishTime.ContainsKey(barrack.id)) nextUnitFinishTime.Add(barrack.id, 0);			
				nextUnitFinishTime[barrack.id] = endTime;
			}

			for(int i = 0; i < StaticData.Instance.unitsStaticData.Count; i++)
			{
				if (StaticData.Instance.unitsStaticData[i].id == unitType)
				{
					this.data = StaticData.Instance.unitsStaticData[i];
					break;
				}
			}
		}

		public double productionTime 
		{
			// While the barrack is boosted, the time is divided by BOOST_BARRACKS_BONUS.
			get { return !barrack.IsBoosted() ? buildTime : buildTime / StaticData.BOOST_BARRACKS_BONUS; }
		}

		public void StartBuild()
		{
			// Has no effect until the server has accepted the start.
			if (!waitForStart)
			{
				isStartedBuild = true;
				needSpawn = false;
				// From here on, buildTime comes from static data rather than the warrior's
				// TrainingTime.
				this.buildTime = data.creationTime;
				double nextTime =0;
				// A nonzero barrack finish time, from a restore or the previous finish reply,
				// becomes this unit's due time.
				if (nextUnitFinishTime.TryGetValue(barrack.id, out nextTime) && nextTime != 0)
				{
					this.lastTime = nextUnitFinishTime[barrack.id];
				}
				if (isPaused)
				{
					// A paused entry resumes with due time now + creationTime.
					ResumeSpawn(UserData.Instance.serverTimestamp + this.buildTime);
				}
				unit.UnitData.UnitID = id;
			}
		}

		public bool IsNeedSpawn()
		{
			// Resuming adds the paused span to lastTime.
			if (isPaused)
			{
				ResumeSpawn();
			}
			if (!waitForStart)
			{
				double nextTime = 0;
				if (nextUnitFinishTime.TryGetValue(barrack.id, out nextTime))
				{
					// While a cancel reply is pending this never reports ready and sends no
					// request.
					if (nextTime == -1)
					{
						reservedNextTime = -1;
						return false;
					}

					if (reservedNextTime == -1)
					{
						reservedNextTime = nextTime;
					}
				}

				// Until the finish is confirmed, the barrack's shared time is cleared to 0, so a
				// later start reply sets lastTime from its own time.
				if (!needSpawn)
				{
					if (!nextUnitFinishTime.ContainsKey(barrack.id)) nextUnitFinishTime.Add(barrack.id, 0);
					nextUnitFinishTime[barrack.id] = 0;
				}

				if (!barrack.isBeingUpgraded)
				{
					if (UserData.Instance.serverTimestamp >= lastTime && isStartedBuild && !isStartedCorutin && !needSpawn &&
					    UserData.Instance.serverTimestamp - _unitFinishRetryStamp >= ConstConfig.UNIT_FINISH_RETRY_INTERVAL)
					{
						isStartedCorutin = true;

						ClientServerManager.Instance.FinishCreatingUnit(id, delegate(int errorID, double time) 
                        {
							isStartedCorutin = false;
							if (errorID == 0)
							{
                                _unitFinishRetryCounter = 0;
                                _unitFinishRetryStamp = -1;
								needSpawn = true;

								if (!nextUnitFinishTime.ContainsKey(barrack.id)) nextUnitFinishTime.Add(barrack.id, 0);
								// The reply time becomes the barrack's next finish time, which the
								// following entry's StartBuild adopts.
								nextUnitFinishTime[barrack.id] = time;

								UnitsSpawner.Instance.warriorSpawner.UpdateWarriorSpawn();
								if (onUnitFinishedOrCancelled != null)
								{
									onUnitFinishedOrCancelled();
								}
							}
							else if (_unitFinishRetryCounter >= ConstConfig.UNIT_FINISH_RETRY_COUNT) {
								// Once the failure count reaches UNIT_FINISH_RETRY_COUNT, the
								// no-connection window is shown instead of counting further.
								WindowsManager.findInstance.NoInternetConnectionWindow.SetActive(true);
							}
							else 
                            {
								_unitFinishRetryStamp = UserData.Instance.serverTimestamp;
								_unitFinishRetryCounter++;
								if (errorID == 220) 
								{
									lastTime = reservedNextTime; 
								}
							}
						});
					}
				}
				else if (lastTimeStamp > 0)
				{
					// While the barrack is upgrading, the elapsed time is added to lastTime so the
					// timer stands still. Example: last poll 1000, now 1005, lastTime 1030 → 1035.
					lastTime += UserData.Instance.serverTimestamp - lastTimeStamp;
				}
			}
			lastTimeStamp = UserData.Instance.serverTimestamp;
			return needSpawn;
		}

		public void PauseSpawn()
		{
			// Ignored while already paused or while the start reply is still awaited.
			if (!_isPaused && !waitForStart)
			{
				_isPaused = true;
				_startPauseTime = UserData.Instance.serverTimestamp;
			}
		}
		public bool isPaused { get { return _isPaused; } }

		public void ResumeSpawn(double finishedTime = -1)
		{
			_isPaused = false;
		    // A lastTime of 0 or less is left unchanged. Otherwise a given finish time replaces
		    // it, or the paused span is added. Example: paused at 500, resumed at 530, lastTime
		    // 520 → 550.
		    if (lastTime > 0)
		    {
		        if (finishedTime > 0)
		        {
		            lastTime = finishedTime;
		        }
		        else
		        {
		            lastTime += UserData.Instance.serverTimestamp - _startPauseTime;
		        }
		    }
		}
    }
}
