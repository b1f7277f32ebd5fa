/*
 * Spawns units on the battlefield during attacks and replays. It copies UnitsSpawner's pools and
 * types into two parallel arrays, and arrayIndex, set by SetActiveWarrior, picks the pool that
 * every spawn method draws from, so spawning a type needs SetActiveWarrior for that type first. A
 * touch on the enemy field either places one unit of the active type, once the position passes
 * IsCanSpawn, or, in clan castle mode, releases every clan castle unit one at a time from a
 * coroutine. Spawned units are tracked in spawnedWarrior, and the destroy handler raises
 * allUnitDestroyedEvent once no attackers remain anywhere.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WarUnitSpawner : MonoBehaviour
{
	/// <summary>
	/// Same order as types: pools[i] serves types[i], and both are copied from
	/// UnitsSpawner.Instance.units in Init.
	/// </summary>
	private Pooler[] pools;

	private EUnitTypeID[] types;

	/// <summary>
	/// Index of the active type in types and pools; it keeps its old value when SetActiveWarrior
	/// gets a type that is not listed.
	/// </summary>
	private int arrayIndex;

	/// <summary>
	/// firstUnitSpawnedEvent fires only on the first spawn, and never fires if it had no listener
	/// at that moment.
	/// </summary>
	private bool isFirstSpawned;

	public EUnitTypeID activeUnitType { get; private set; }

	public static WarUnitSpawner Instance { get; private set; }

	/// <summary>
	/// Per-type id lists read by SpawnReplyUnit; replyCastleUnitsData plays the same role for
	/// SpawnReplyDeffendedUnit. Nothing in this class fills either of them.
	/// </summary>
	public Dictionary<EUnitTypeID, List<int>> unitsData;

	public Dictionary<EUnitTypeID, List<int>> replyCastleUnitsData;

	/// <summary>
	/// While true, a touch releases clan castle units; SetActiveWarrior clears it.
	/// </summary>
	public bool isSpawningClanCastleUnits;

	/// <summary>
	/// Set by SpawnClanCastleWarrior and never cleared in this class.
	/// </summary>
	public bool spawnDonatedUnits;

	public GameObject flagStandPrefab;

	private FlagStand flagStand;

	public List<Unit> spawnedWarrior { get; private set; }

	private int currentSpawnIndex;

	/// <summary>
	/// One Vector2 per clan castle unit, with x the type cast to int and y its unit id;
	/// currentSpawnIndex is the next entry the coroutine places.
	/// </summary>
	private List<Vector2> clanUnitsToSpawn;

	private void Awake()
	{
		spawnedWarrior = new List<Unit>();

		isFirstSpawned = false;

		Instance = this;

		// Both are static events, so OnDestroy has to unsubscribe, or the handlers stay attached
		// to a destroyed object.
		TouchOnEnemyField.OnUnitShoudBeSpawned += TouchOnEnemyField_OnUnitShoudBeSpawned;

		Unit.UnitDestroyEvent += Unit_unitDestroyEvent;

		flagStand = null;
	}

	private void Start()
	{
		Init();
	}

	/// <summary>
	/// Needs UnitsSpawner.Instance to have run Awake; runs from Start, or earlier from
	/// SetActiveWarrior while types is still null.
	/// </summary>
	private void Init()
	{
		pools = new Pooler[UnitsSpawner.Instance.units.Length];
		types = new EUnitTypeID[pools.Length];

		for (int i = 0; i < UnitsSpawner.Instance.units.Length; i++)
		{
			pools[i] = UnitsSpawner.Instance.units[i].unitPool;
			types[i] = UnitsSpawner.Instance.units[i].typeID;
		}

		foreach (var unitData in SingletonMonoBehaviour<ElementRegistrator>.Instance.userUnits)
		{
			for (int i = 0; i < pools.Length; i++)
			{
				if (unitData.Key == types[i])
				{
					// Prewarms each pool with as many objects as the player owns of that type.
					pools[i].InitializeElements(unitData.Value.Count, 5);
					break;
				}
			}
		}
	}

	private void Unit_unitDestroyEvent(Unit obj)
	{
		if (spawnedWarrior.Contains(obj))
		{
			spawnedWarrior.Remove(obj);
		}

		// Fires only when no ally warriors other than healers are on the field, ElementRegistrator
		// counts no units, no clan castle units wait in UserData, and the clan release list is
		// absent or finished.
		if (GetMySpawnedUnitsCount() <= 0 && allUnitDestroyedEvent != null 
			&& SingletonMonoBehaviour<ElementRegistrator>.Instance.GetUnitsCount() <= 0 && SingletonMonoBehaviour<UserData>.Instance.clanCastleUnitsData.Count <= 0
			&& (clanUnitsToSpawn == null || currentSpawnIndex >= clanUnitsToSpawn.Count))
		{
			allUnitDestroyedEvent();
		}
	}

	private int GetMySpawnedUnitsCount()
	{		
		// Healers are left out, so a field holding only healers counts as zero. Every entry is
		// cast to Warrior.
		var count = spawnedWarrior.FindAll(u => ((Warrior)u).UnitAttachment == EUnitAttachment.Ally && !((Warrior)u is Healer)).Count;

		return count;
	}

	private void TouchOnEnemyField_OnUnitShoudBeSpawned(Vector3 spawnPosition)
	{
		// Touches place units only in a battle, and not while ReplyManager.reply is set.
		if (SingletonMonoBehaviour<GameManagers>.Instance.isBattle && !SingletonMonoBehaviour<ReplyManager>.Instance.reply)
		{
			if (isSpawningClanCastleUnits)
			{
				if (SingletonMonoBehaviour<UserData>.Instance.clanCastleUnitsData.Count <= 0)
				{
					return;
				}

				// The flag stand marks the drop point until the last clan unit is out.
				GameObject flagStandObj = Instantiate(flagStandPrefab) as GameObject;
				flagStand = flagStandObj.GetComponent<FlagStand>();
				flagStand.SetPosition(spawnPosition);

				currentSpawnIndex = 0;
				clanUnitsToSpawn = new List<Vector2>();

				// Flattens the per-type id lists into one ordered list; for example, a type with
				// ids [11, 12] gives (type, 11) and (type, 12).
				foreach (KeyValuePair<EUnitTypeID, List<int>> unitsData in SingletonMonoBehaviour<UserData>.Instance.clanCastleUnitsData)
				{
					for (int i = 0; i < unitsData.Value.Count; i++)
					{
						clanUnitsToSpawn.Add(new Vector2((int)unitsData.Key, unitsData.Value[i]));
					}
				}

				StartCoroutine(SpawnClanWarriorsWithDelay(0.1f, spawnPosition));

				// Cleared right away, so a second touch finds no clan units and returns at the
				// check above, while the coroutine works from clanUnitsToSpawn.
				SingletonMonoBehaviour<UserData>.Instance.clanCastleUnitsData = new Dictionary<EUnitTypeID, List<int>>();
			}
			else
			{
				if (IsCanSpawn(spawnPosition))
				{
					SpawnWarrior(spawnPosition);
				}
			}
		}
	}

	/// <summary>
	/// Places one clan unit per run and then restarts itself: with three units they appear about
	/// 0.1 s, 0.6 s and 1.1 s after the touch, and the flag stand is destroyed after the third.
	/// </summary>
	private IEnumerator SpawnClanWarriorsWithDelay(float waitTime, Vector3 spawnPosition)
	{
		yield return new WaitForSeconds(waitTime);

		// Points arrayIndex at this unit's pool and also clears isSpawningClanCastleUnits, so
		// later touches place normal units.
		SetActiveWarrior((EUnitTypeID)(int)clanUnitsToSpawn[currentSpawnIndex].x);
		SpawnClanCastleWarrior((EUnitTypeID)(int)clanUnitsToSpawn[currentSpawnIndex].x, spawnPosition, (int)clanUnitsToSpawn[currentSpawnIndex].y);

		currentSpawnIndex++;

		if (currentSpawnIndex < clanUnitsToSpawn.Count)
		{
			StartCoroutine(SpawnClanWarriorsWithDelay(0.5f, spawnPosition));
		}
		else
		{
			Destroy(flagStand.gameObject);
		}
	}

	/// <summary>
	/// Accepts x and z in [-5, 45). The int cast truncates toward zero, so x = -0.7 becomes tile 0
	/// and x = 12.9 becomes tile 12. Raises unitCanntSpawnEvent on every refusal, whether the
	/// position is out of range or the tile is occupied.
	/// </summary>
	private bool IsCanSpawn(Vector3 spawnPosition)
	{
		if (spawnPosition.x >= -5.0f && spawnPosition.x < 45.0f && spawnPosition.z >= -5.0f && spawnPosition.z < 45.0f)
		{
			int tx = (int)spawnPosition.x;
			int ty = (int)spawnPosition.z;

			if (!SingletonMonoBehaviour<GroundOutlineController>.Instance.IsPositionFree(tx, ty))
			{
				if (unitCanntSpawnEvent != null)
				{
					unitCanntSpawnEvent();
				}

				return false;
			}
			else
			{
				return true;
			}
		}
		else
		{
			if (unitCanntSpawnEvent != null)
			{
				unitCanntSpawnEvent();
			}

			return false;
		}
	}

	/// <summary>
	/// Uses the first id in unitsData for the type without taking it off the list, and spawns
	/// nothing when the list is missing or empty. allUnitSpanedEvent fires whenever allUnitsSpawned
	/// is true, even if nothing was spawned.
	/// </summary>
	public void SpawnReplyUnit(EUnitTypeID type, Vector3 pos, EFractionType faction, bool allUnitsSpawned = false)
	{
		SetActiveWarrior(type);

		List<int> data = new List<int>();
		if (unitsData.TryGetValue(type, out data))
		{
			if (data.Count > 0)
			{
				Unit unit = pools[arrayIndex].GetGameObject(pos).GetComponentInChildren<Unit>();

				if (data[0] != -1)
				{
					unit.UnitData.UnitID = data[0];
				}

				if (unitSpawnedEvent != null)
				{
					unitSpawnedEvent(unit as Warrior, new Vector2(pos.x, pos.z));
				}

				if (!isFirstSpawned && firstUnitSpawnedEvent != null)
				{
					firstUnitSpawnedEvent();
				}
				isFirstSpawned = true;

				unit.SetupData( faction );
				
				spawnedWarrior.Add(unit);
			}
		}


		if (allUnitsSpawned && this.allUnitSpanedEvent != null)
		{
			allUnitSpanedEvent();
		}
	}

	/// <summary>
	/// Works like SpawnReplyUnit, but reads replyCastleUnitsData and makes the unit an Enemy after
	/// SetupData, so unitSpawnedEvent listeners see it before that change.
	/// </summary>
	public void SpawnReplyDeffendedUnit(EUnitTypeID type, Vector3 pos, EFractionType faction)
	{
		SetActiveWarrior(type);

		List<int> data = new List<int>();
		if (replyCastleUnitsData.TryGetValue(type, out data))
		{
			if (data.Count > 0)
			{
				Unit unit = pools[arrayIndex].GetGameObject(pos).GetComponentInChildren<Unit>();

				if (data[0] != -1)
				{
					unit.UnitData.UnitID = data[0];
				}

				if (unitSpawnedEvent != null)
				{
					unitSpawnedEvent(unit as Warrior, new Vector2(pos.x, pos.z));
				}

				if (!isFirstSpawned && firstUnitSpawnedEvent != null)
				{
					firstUnitSpawnedEvent();
				}
				isFirstSpawned = true;

				unit.SetupData( faction );
				unit.UnitAttachment = EUnitAttachment.Enemy;

				spawnedWarrior.Add(unit);
			}
		}
	}

	/// <summary>
	/// Spawns from the pool at arrayIndex, so type must be the one last passed to SetActiveWarrior.
	/// Needs a first id that is not 0, and -1 keeps the pooled id. Takes one unit of the type out
	/// of ElementRegistrator, raises allUnitSpanedEvent once every list in activeUnits is empty,
	/// and refreshes the war unit HUD.
	/// </summary>
	public void SpawnWarrior( EUnitTypeID type, Vector3 pos)
	{
		List<int> data = new List<int>();
		if ( SingletonMonoBehaviour<ElementRegistrator>.Instance.userUnits.TryGetValue( type, out data ) )
		{
			if ( data.Count > 0 && data[0] != 0 )
			{
				Unit unit = pools[arrayIndex].GetGameObject( pos ).GetComponentInChildren<Unit>();

				if ( data[0] != -1 )
				{
					unit.UnitData.UnitID = data[0];
				}

				SingletonMonoBehaviour<ElementRegistrator>.Instance.Remove(type);

				if ( unitSpawnedEvent != null )
				{
					unitSpawnedEvent( unit as Warrior, new Vector2( pos.x, pos.z ) );
				}

				if ( !isFirstSpawned && firstUnitSpawnedEvent != null )
				{
					firstUnitSpawnedEvent();
				}
				isFirstSpawned = true;

				unit.SetupData( UserData.isNinjaFaction ? EFractionType.Ninjas : EFractionType.People );             

				spawnedWarrior.Add( unit );
			}

		}

		bool allUnitsSpawned = true;
        	
		foreach (var unitData in SingletonMonoBehaviour<ElementRegistrator>.Instance.activeUnits)
		{
			if (unitData.Value.Count > 0)
			{
				allUnitsSpawned = false;
				break;
			}
		}
		
		if (allUnitsSpawned && allUnitSpanedEvent != null)
		{
			allUnitSpanedEvent();
		}

		WindowsManager.findInstance.warUnitHUD.UpdatePanel();
	}

	/// <summary>
	/// Unlike SpawnWarrior, this takes nothing from ElementRegistrator and runs SetupData before
	/// unitSpawnedEvent; the caller must have set arrayIndex for the type.
	/// </summary>
	public void SpawnClanCastleWarrior( EUnitTypeID type, Vector3 pos, int unitID )
	{
		spawnDonatedUnits = true;
		
		Unit unit = pools[arrayIndex].GetGameObject(pos).GetComponentInChildren<Unit>();
		unit.UnitData.UnitID = unitID;
		unit.SetupData( UserData.isNinjaFaction ? EFractionType.Ninjas : EFractionType.People );
			
		if ( unitSpawnedEvent != null )
		{
			unitSpawnedEvent( unit as Warrior, new Vector2( pos.x, pos.z ) );
		}
			
		if ( !isFirstSpawned && firstUnitSpawnedEvent != null )
		{
			firstUnitSpawnedEvent();
		}
		isFirstSpawned = true;           

		spawnedWarrior.Add( unit );

		bool allUnitsSpawned = true;
        	
		foreach ( var unitData in SingletonMonoBehaviour<ElementRegistrator>.Instance.activeUnits )
		{
			if ( unitData.Value.Count > 0 )
			{
				allUnitsSpawned = false;
				break;
			}
		}
		
		if ( allUnitsSpawned && allUnitSpanedEvent != null )
		{
			allUnitSpanedEvent();
		}

		WindowsManager.findInstance.warUnitHUD.UpdatePanel();
	}

	public void SpawnWarrior( Vector3 pos )
	{
		SpawnWarrior( activeUnitType, pos );
	}

	/// <summary>
	/// Switches the active type only for this spawn and restores it at the end, so the player's
	/// selection is kept. An entry with a real id is consumed and gets the level and id; an entry
	/// with id -1 stays in the list.
	/// </summary>
	public void SpawnEnemyWarrior(EUnitTypeID type, Vector3 pos, int unitID, EFractionType faction, int level)
	{
		EUnitTypeID oldUnitType = activeUnitType;
		SetActiveWarrior(type);

		List<WarEnemyUnit> data = new List<WarEnemyUnit>();
		if (WarEnemyData.Instance.unitsData.TryGetValue(type, out data))
		{
			if (data.Count > 0)
			{
				Unit unit = pools[arrayIndex].GetGameObject(pos).GetComponentInChildren<Unit>();
				// A defender from the start, so the spawn listeners see it as one.
				unit.UnitAttachment = EUnitAttachment.Enemy;

				if (data[0].id != -1)
				{
					unit.UnitData.UseAnotherLevel(level);
					unit.UnitData.UnitID = data[0].id; 

					data.Remove(data[0]);
				}
               
                if (unitSpawnedEvent != null)
                {
                    unitSpawnedEvent(unit as Warrior, new Vector2(pos.x, pos.z));
                }

				if (!isFirstSpawned && firstUnitSpawnedEvent != null)
				{
					firstUnitSpawnedEvent();
				}
				isFirstSpawned = true;

				spawnedWarrior.Add(unit);
				unit.SetupData( faction );
				
			}
		}
		
		SetActiveWarrior(oldUnitType);
	}

	public void SetActiveWarrior(EUnitTypeID type)
	{
		isSpawningClanCastleUnits = false;
		activeUnitType = type;
		
		// Lazy Init lets this run before Start.
		if (types == null)
		{
			Init();
		}

		for (int i = 0; i < types.Length; i++)
		{
			if (types[i] == type)
			{
				arrayIndex = i;
				break;
			}
		}
	}

	private void OnDestroy()
	{
		TouchOnEnemyField.OnUnitShoudBeSpawned -= TouchOnEnemyField_OnUnitShoudBeSpawned;

		Unit.UnitDestroyEvent -= Unit_unitDestroyEvent;
	}

	public static event Action firstUnitSpawnedEvent;

	public static event Action unitCanntSpawnEvent;

	public event Action<Warrior, Vector2> unitSpawnedEvent;

	public event Action allUnitDestroyedEvent;

	public event Action allUnitSpanedEvent;
}
