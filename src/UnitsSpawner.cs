/*
 * Keeps the player's units: each UnitInfo entry ties a unit type to its pool and static data,
 * Spawn takes a pooled object for a type and sets it up, and the Remove methods take units back
 * and give their housing space back to the camp they were attached to. Barrack production is
 * handed to a WarriorSpawner, built in Awake over the same units array and advanced every frame
 * from Update. During a visit, Start rebuilds the visited player's units from the visit state
 * through CreateUnitsOnScene, which queues units still in production and places the rest in camps
 * with room. The first instance to run Awake becomes the static Instance.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class UnitsSpawner : MonoBehaviour
{
    /// <summary>
    /// One entry per unit type; Spawn and RemoveUnit stop at the first entry whose typeID matches.
    /// </summary>
    [Serializable]
    public class UnitInfo
    {
        public EUnitTypeID        typeID;
        public Pooler             unitPool;
        public Unit                 unit;
        public UnitsStaticData  data;
    }

    public  UnitInfo[]  units;
    /// <summary>
    /// Set only by the first UnitsSpawner to run Awake; later ones leave it pointing at the first.
    /// </summary>
    private static UnitsSpawner instance;
    
    /// <summary>
    /// Raised by Spawn with the new unit's type, before SetupData has run on it.
    /// </summary>
    public event Action<EUnitTypeID> spawnedUnit;

    /// <summary>
    /// Grows by one on every Spawn and is never reset, so each unit gets a distinct, rising
    /// avoidance priority.
    /// </summary>
    private int unitOrderNumber;

    /// <summary>
    /// Server ids already handled by CreateUnitsOnScene, so calling it again with the same state
    /// does not place a unit twice.
    /// </summary>
    private List<int> spawnedUnitsIds;
    
    public static UnitsSpawner Instance {
        get { return instance; }
    }

    public WarriorSpawner warriorSpawner { get; private set; }

    public Dictionary<int, Dictionary<EUnitTypeID, List<WarriorSpawner.SpawnWarriorInfo>>> warriorQueue {
        get { return warriorSpawner.warriorQueue; }
    }
    
    public Dictionary<int, WarriorSpawner.SpawnWarriorInfo> activeWarriorInSpawn {
        get { return warriorSpawner.activeWarriorInSpawn; }
    }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }

        spawnedUnitsIds = new List<int>();

        warriorSpawner = new WarriorSpawner();
        // Built in Awake, so other scripts' Start methods can already read the queue properties
        // through it.
        warriorSpawner.Initialize( units );
    }

    private void Start()
    {
        // Outside a visit, Start spawns nothing.
        if ( SingletonMonoBehaviour<VisitManager>.Instance.isVisiting )
        {
            // The visited player's faction is stored as an integer under user_model and cast
            // straight to EFractionType.
            EFractionType faction = ( EFractionType ) SingletonMonoBehaviour<VisitManager>.Instance.visitData.gamestateNode["user_model"]["faction"].AsInt;    
            CreateUnitsOnScene(SingletonMonoBehaviour<VisitManager>.Instance.visitData.gamestateNode, faction);
        }
    }

    public double GetTotalSpawnTime()
    {
        return warriorSpawner.GetTotalSpawnTime();
    }

    /// <summary>
    /// Expects node["user_units"] to be an array of objects with id, unit_id,
    /// production_barrack_id, production_timestamp and is_donated. The duplicate pass edits that
    /// array in place, so the caller's node loses the removed entries.
    /// </summary>
    public void CreateUnitsOnScene(JSONNode node, EFractionType faction)
    {
        JSONNode units = node[ "user_units" ];

        // If we have units with the same id's we must remove the duplicates
        for ( int i = 0; i < units.Count; i++ )
        {
            int searchedId = units[i]["id"].AsInt;

            for ( int j = 0; j < units.Count; j++ )
            {
                if ( j == i )
                {
                    continue;
                }

                // Keeps the first entry for each id: once pass i has run, no later entry shares
                // its id, so no index below i ever matches. Example: ids [5, 7, 5] become [5, 7].
                if ( units[j]["id"].AsInt == searchedId )
                {
                    units.Remove( j );

                    // Stays on the same index, because Remove shifts the next entry into it.
                    j--;
                }
            }
        }


        for (int i = 0; i < units.Count; i ++)
        {

            int id = units[i]["id"].AsInt;
            int UnitId = units[i]["unit_id"].AsInt;
            double productionTimestamp = 0;
            int productionBarrackId = -1;

            // The id is recorded before the checks below, so units dropped for missing static data
            // or for being donated stay recorded; only the no-camp case takes the id out again.
            if (!spawnedUnitsIds.Contains(id))
            {
                spawnedUnitsIds.Add(id);

                UnitsStaticData unitStaticData = null;

                // Linear search with no break, so if two static entries share an id the last one
                // wins.
                for (int j = 0; j < SingletonMonoBehaviour<StaticData>.Instance.unitsStaticData.Count; j++ )
                {
                    if ( SingletonMonoBehaviour<StaticData>.Instance.unitsStaticData[j].id == UnitId )
                    {
                        unitStaticData = SingletonMonoBehaviour<StaticData>.Instance.unitsStaticData[j];
                    }
                }

                // Check if data is found.
                // HINT: some old users use old unit types, which are not existent in the current new version of the game.
                if ( unitStaticData == null )
                {
                    continue;
                }

                //spawn queue
                if (units[i]["production_barrack_id"].AsInt != 0)
                {
                    productionTimestamp = units[i]["production_timestamp"].AsDouble;
                    productionBarrackId = units[i]["production_barrack_id"].AsInt;

					warriorSpawner.ContinueSpawnWarrior( ( EUnitTypeID ) UnitId, productionTimestamp, id, productionBarrackId );
                }
                else
                {
                    // Donated units are not placed in camps here.
                    if ( units[i]["is_donated"].AsInt == 1 )
                    {
                        continue;
                    }

                    Camp camp = warriorSpawner.IsSpaceInCamps( unitStaticData.housingSpace );

                    // If no camps..
                    if ( camp == null )
                    {
                        // Skips only this troop once no camp can hold its housing space. Its id
                        // is dropped from spawnedUnitsIds, so a later call can still place it.
                        spawnedUnitsIds.Remove(id);
                        continue;
                    }

                    // Offsets the unit from the camp's position using bounds at a quarter and
                    // three quarters of the camp size on x and z, with y kept at zero; for a camp
                    // of size 4 the bounds are (1, 0, 1) and (3, 0, 3).
                    Vector3 spawnPosition = camp.myTransform.position + Helper.RandomVector3( new Vector3( camp.size * 0.25f, 0, camp.size * 0.25f ), new Vector3( camp.size * 0.75f, 0, camp.size * 0.75f ) );

                    Warrior warrior = Spawn( (EUnitTypeID) UnitId, spawnPosition, id, faction ) as Warrior;
                  
                    // The placed unit takes the camp as its attached building and adds its housing
                    // space to the camp; the Remove methods subtract the same amount.
                    warrior.AttachToBuild( camp );

                    camp.currentUnitsCapacity += unitStaticData.housingSpace;
                }
            }
        }
    }

    /// <summary>
    /// Queues a batch of one type in a barrack: only the first id carries firstTime, and the rest
    /// are passed 0. unitIDs needs at least one element.
    /// </summary>
    public void CreateGroupWarrior(EUnitTypeID type, double firstTime, int barrackID, int[] unitIDs)
    {
        warriorSpawner.ContinueSpawnWarrior( type, firstTime, unitIDs[0], barrackID );

        for ( int i = 1; i < unitIDs.Length; i++ )
        {
            warriorSpawner.ContinueSpawnWarrior( type, 0, unitIDs[i], barrackID );
        }
    }

    public void StartSpawnWarrior(EUnitTypeID TypeID, NetworkButton networkButton)
    {
        warriorSpawner.StartSpawnWarrior( TypeID, networkButton );
    }

    public void StartSpawnWarriorPostpone( EUnitTypeID TypeID, NetworkButton networkButton )
    {
        warriorSpawner.StartSpawnWarriorPostpone( TypeID, networkButton );
    }
    
    /// <summary>
    /// Takes the first matching entry's pooled object at the given position, finds its Unit among
    /// the children and stamps the server id on it. Outside battle and editor the unit is
    /// registered with ElementRegistrator, which the Remove methods later take units from. Returns
    /// null when units has no entry for the type, for example after RemoveAllUnit.
    /// </summary>
    public Unit Spawn(EUnitTypeID typeID, Vector3 position, int ID, EFractionType faction)
    {
        for (int i = 0; i < units.Length; i ++)
        {
            if (units[i].typeID == typeID)
            {
                var unitGameObject = units[i].unitPool.GetGameObject(position);
                var unit = unitGameObject.GetComponentInChildren<Unit>();
                unit.UnitData.UnitID = ID;

                var isBattleOrEditor = SingletonMonoBehaviour<GameManagers>.Instance.isBattle || SingletonMonoBehaviour<GameManagers>.Instance.isEditor;

                if(!isBattleOrEditor && SingletonMonoBehaviour<ElementRegistrator>.Instance != null)
                {
                     SingletonMonoBehaviour<ElementRegistrator>.Instance.Register(unit);                   
                }
                
                
                unit.PathFinderControl.avoidancePriority = unitOrderNumber++;

                if (spawnedUnit != null)
                {
                    spawnedUnit(unit.UnitData.UnitType);
                }

                unit.SetupData( faction );

                return unit;
            }
        }
        return null;
    }
    
    /// <summary>
    /// Takes one unit of the type back from ElementRegistrator, frees its camp space, returns its
    /// object to the pool and tells the server, with errors ignored by the empty callback. Closes
    /// the popup once no unit of that type is active. Does nothing if units has no entry for the
    /// type or the registrator returns none.
    /// </summary>
    public void RemoveUnit(EUnitTypeID typeID, NetworkButton removeButton)
    {
        for (int i = 0; i < units.Length; i ++)
        {
            if (units[i].typeID == typeID)
            {
                var unit = SingletonMonoBehaviour<ElementRegistrator>.Instance.Remove(typeID);

                if (unit != null)
                {
                    // Decrease housing space for the camp to which we return the unit
                    if ( unit.AttachedBuilding != null )
                    {
                        Camp camp = unit.AttachedBuilding as Camp;
                        
                        if ( camp != null )
                        {
                            camp.currentUnitsCapacity -= unit.UnitData.UnitStaticDataInfo.housingSpace;
                        }
                    }

                    units[i].unitPool.Release(unit.GroundControlTransform.gameObject);
                    SingletonMonoBehaviour<ClientServerManager>.Instance.RemoveUnit(unit.UnitData.UnitID, removeButton, delegate(int errorId) { });    
                    if (SingletonMonoBehaviour<ElementRegistrator>.Instance.GetActiveUnitsCount(typeID) == 0)
                    {
                        WindowsManager.findInstance.ClosePopupWindow();
                       
                    }
                }
                break;
            }
        }
    }
    
    /// <summary>
    /// Unregisters one unit by its server id and gives its housing space back; unlike RemoveUnit,
    /// it neither releases the object to the pool nor tells the server.
    /// </summary>
    public void RemoveUnitByID(EUnitTypeID typeID, int unitID)
    {
        Unit unit = SingletonMonoBehaviour<ElementRegistrator>.Instance.RemoveByUnitID( typeID, unitID );

        if ( unit != null && unit.AttachedBuilding != null )
        {
            // Decrease housing space for the camp to which we return the unit
            if ( unit.AttachedBuilding != null )
            {
                Camp camp = unit.AttachedBuilding as Camp;
                
                if ( camp != null )
                {
                    camp.currentUnitsCapacity -= unit.UnitData.UnitStaticDataInfo.housingSpace;
                }
            }
        }
    }

    /// <summary>
    /// Removes every registered unit of each type, then empties units, so later Spawn and Remove
    /// calls find no types.
    /// </summary>
    public void RemoveAllUnit()
    {
        for (int i = 0; i < units.Length; i ++)
        {
            Unit unit = SingletonMonoBehaviour<ElementRegistrator>.Instance.Remove(units[i].typeID);

            while (unit != null)
            {
                // Decrease housing space for the camp to which we return the unit
                if ( unit.AttachedBuilding != null )
                {
                    Camp camp = unit.AttachedBuilding as Camp;

                    if ( camp != null )
                    {
                        camp.currentUnitsCapacity -= unit.UnitData.UnitStaticDataInfo.housingSpace;
                    }
                }

                units[i].unitPool.Release(unit.GroundControlTransform.gameObject);

                // Remove hands back the next unit of this type until none remain, which ends the
                // loop.
                unit = SingletonMonoBehaviour<ElementRegistrator>.Instance.Remove(units[i].typeID);
            }
        }

        units = new UnitInfo[0];
    }

    private void Update()
    {
        if (warriorSpawner != null)
        {
            // Advances barrack production every frame.
            warriorSpawner.UpdateWarriorSpawn();    
        }
    }

    /// <summary>
    /// Cancels a queued warrior either by its queue entry or, in the overload below, by type and
    /// barrack.
    /// </summary>
    public void RemoveWarriorSpawn(WarriorSpawner.SpawnWarriorInfo info, NetworkButton cancelButton)
    {
        warriorSpawner.CancelWarriorSpawn( info, cancelButton );
    }

    public void RemoveWarriorSpawn( EUnitTypeID typeID, int barrackID, NetworkButton cancelButton )
    {
        warriorSpawner.CancelWarriorSpawn( typeID, barrackID, cancelButton );
    }

    public void SkipAllUnit( int barrackID, int cost, NetworkButton skipNetworkButton )
    {
        warriorSpawner.SkipAll( barrackID, cost, skipNetworkButton );
    }
}
