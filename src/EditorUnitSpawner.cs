/*
 * Places warriors in the editor scene when the enemy field is touched, taking each object from the
 * pool that UnitsSpawner provides for its unit type. Awake marks the war as singleplayer and
 * subscribes to the touch and unit-destroy events. Start then disables the component, so touches
 * are ignored until another caller enables it. SetActiveWarrior chooses a type and finds its pool
 * index, initializing the pools if needed. A touch passes a bounds check and a free-cell check
 * before spawning. Spawned units are tracked in spawnedWarrior, removed when destroyed, and
 * returned to their pools by Deactivate.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class EditorUnitSpawner : SingletonMonoBehaviour<EditorUnitSpawner>
{
    #region Instance properties

    /// <summary>
    /// Initialize fills pools and types as parallel arrays, so index i pairs a pool with the unit
    /// type it produces.
    /// </summary>
    private Pooler[] pools;
    private EUnitTypeID[] types;

    #endregion

    #region Events

    // Игра началась
    public static event Action firstUnitSpawnedEvent;

    // юнит не может быть размещен
    public static event Action unitCanntSpawnEvent;

    // юнит размещен
    public event Action<Warrior> unitSpawnedEvent;

    #endregion

    #region Properties

    // Текущий тип юнита
    public EUnitTypeID activeUnitType { get; private set; }

    public List<Unit> spawnedWarrior{ get; private set; }

    #endregion

    #region Logic

    /// <summary>
    /// For each tracked unit, scans types for a match and releases the unit's
    /// GroundControlTransform object to that pool. It then disables the component, so the enabled
    /// check in the touch handler drops later touches.
    /// </summary>
    public void Deactivate()
    {
        for (int i = 0; i < spawnedWarrior.Count; i++)
        {
            for (int j = 0; j < pools.Length; j++)
            {
                if (spawnedWarrior[i].UnitData.UnitType == types[j])
                {
                    pools[j].Release(spawnedWarrior[i].GroundControlTransform.gameObject);
                }
            }
        }

        enabled = false;
    }

    private void Awake()
    {
        SingletonMonoBehaviour<WarController>.Instance.warIsSingleplayer = true;
        spawnedWarrior = new List<Unit>();
        // These static events are unsubscribed in OnDestroy, so they stop calling this instance
        // once it is destroyed.
        TouchOnEnemyField.OnUnitShoudBeSpawned += TouchOnEnemyField_OnUnitShoudBeSpawned;
        Unit.UnitDestroyEvent += Unit_unitDestroyEvent;
    }

    private void Start()
    {
        enabled = false;
    }

    /// <summary>
    /// Copies each UnitsSpawner entry's pool and type ID, then calls InitializeElements(100, 5) on
    /// every pool.
    /// </summary>
    public void Initialize()
    {
        pools = new Pooler[UnitsSpawner.Instance.units.Length];
        types = new EUnitTypeID[pools.Length];
        for (var i = 0; i < UnitsSpawner.Instance.units.Length; i++)
        {
            pools[i] = UnitsSpawner.Instance.units[i].unitPool;
            types[i] = UnitsSpawner.Instance.units[i].typeID;
        }

        for (var i = 0; i < pools.Length; i++)
        {
            pools[i].InitializeElements(100, 5);
        }
    }

    private void Unit_unitDestroyEvent(Unit obj)
    {
        if (spawnedWarrior.Contains(obj))
        {
            spawnedWarrior.Remove(obj);
        }
    }

    private void TouchOnEnemyField_OnUnitShoudBeSpawned(Vector3 spawnPosition)
    {
        if (enabled && IsCanSpawn(spawnPosition))
        {
            SpawnWarrior(spawnPosition);
        }
    }

    /// <summary>
    /// Truncation alone would turn -0.5 into cell 0, so the range check runs first and keeps such
    /// positions out. For a position with x 3.7 and z 12.2, the free-cell check uses cell (3, 12).
    /// Both rejection paths raise unitCanntSpawnEvent before returning false.
    /// </summary>
    private bool IsCanSpawn(Vector3 spawnPosition)
    {
        if (spawnPosition.x >= 0 &&
            spawnPosition.x < ConstConfig.MAP_SIZE_X &&
            spawnPosition.z >= 0 &&
            spawnPosition.z < ConstConfig.MAP_SIZE_Z)
        {
            var x = (int)spawnPosition.x;
            var z = (int)spawnPosition.z;
            if (SingletonMonoBehaviour<GroundOutlineController>.Instance.IsPositionFree(x, z) == false)
            {
                if (unitCanntSpawnEvent != null)
                {
                    unitCanntSpawnEvent();
                }
                return false;
            }
            return true;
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

    public void SpawnWarrior(EUnitTypeID type, Vector3 pos)
    {
        // The pool comes from arrayIndex, which SetActiveWarrior last set. The Unit is looked up
        // among the pooled object's children.
        var unit = pools[arrayIndex].GetGameObject(pos).GetComponentInChildren<Unit>();
        unit.SetState(EUnitAnimationType.Idle, true);
        spawnedWarrior.Add(unit);
        if (unitSpawnedEvent != null)
        {
            // The as cast passes null for a unit that is not a Warrior.
            unitSpawnedEvent(unit as Warrior);
        }
    }

    public void SpawnWarrior(Vector3 pos)
    {
        SpawnWarrior(activeUnitType, pos);
    }

    /// <summary>
    /// Index into pools for the active type. It keeps its previous value, starting at 0, when
    /// SetActiveWarrior finds no matching type.
    /// </summary>
    private int arrayIndex;

    public void SetActiveWarrior(EUnitTypeID type)
    {
        activeUnitType = type;

        // Building the pools on first use lets a type be chosen before Initialize has been called
        // elsewhere. The loop keeps the first matching index.
        if (types == null)
        {
            Initialize();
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

    #endregion

    private void OnDestroy()
    {
        TouchOnEnemyField.OnUnitShoudBeSpawned -= TouchOnEnemyField_OnUnitShoudBeSpawned;
        Unit.UnitDestroyEvent -= Unit_unitDestroyEvent;
    }
}
