/*
 * Pool-backed factory for building parts. Awake registers the static Instance and builds the pool.
 * AddPartToBuilding maps a BuildingPart value to its prefab, takes an instance from the pool and
 * initializes it under the given parent, and BuildingPartBase.Free later returns it through
 * FreeObject.
 */
using UnityEngine;

public class BuildingsPartsCollection : MonoBehaviour
{
    /// <summary>
    /// Set by the most recent Awake; every static lookup and every part's Free goes through this
    /// reference.
    /// </summary>
    public static BuildingsPartsCollection Instance;

    #region AddicitonalPartsPrefabs

    [SerializeField] public MPoolObject ArrowsPrefab;
    [SerializeField] public MPoolObject TimebarPrefab;
    [SerializeField] public MPoolObject ButtonsPrefab;
    [SerializeField] public MPoolObject GridPrefab;
    [SerializeField] public MPoolObject CollectButtonsPrefab;
    [SerializeField] public MPoolObject HealthbarPrefab;
    [SerializeField] public MPoolObject TitlePrefab;
    [SerializeField] public MPoolObject TimebarBarracksPrefab;
    [SerializeField] public MPoolObject RangeCirclePrefab;
    [SerializeField] public MPoolObject RangeCirclePrefabWithRed;
    [SerializeField] public MPoolObject GroundPrefab;
    [SerializeField] public MPoolObject DerbisPrefab;
    [SerializeField] public MPoolObject ScaffoldPrefab;
    [SerializeField] public MPoolObject RearmIconPrefab;

	private PoolGeneratorDynamic _pool;
	private PoolGeneratorDynamic GetPoolPrefab
	{
	    get
	    { 
			// Builds a pool on first use only if none exists yet; Awake always creates one of its
			// own.
			if (_pool == null)
			{
				_pool = new PoolGeneratorDynamic();
                _pool.InitRoot(gameObject);
        }
	    return _pool;
	    }
    }
#endregion

    private void Awake()
    {
        Instance = this;
	    _pool = new PoolGeneratorDynamic();
		_pool.InitRoot(gameObject);
	
	}
    /// <summary>
    /// Add new part to building from POOL
    /// </summary>
    public static BuildingPartBase AddPartToBuilding(BuildingPart partType, Transform parent)
    {
        // Callers get null while no collection has run Awake.
        if (Instance == null)
            return null;

        MPoolObject buildPrefab = null;
        // The position stays zero, so the base InitData puts a part at its parent's origin; parts
        // that override InitData decide their own placement.
        Vector3 position = new Vector3();
        switch (partType)
        {
            case BuildingPart.Timebar:
                buildPrefab = Instance.TimebarPrefab;
            break;

            case BuildingPart.Buttons:
                buildPrefab = Instance.ButtonsPrefab ;
            break;

            case BuildingPart.Grid:
                buildPrefab = Instance.GridPrefab;
            break;

            case BuildingPart.CollectButtons:
                buildPrefab = Instance.CollectButtonsPrefab;
            break;

            case BuildingPart.Healthbar:
                buildPrefab = Instance.HealthbarPrefab;
            break;

            case BuildingPart.Title:
                buildPrefab = Instance.TitlePrefab;
            break;

            case BuildingPart.TimebarBarracks:
                buildPrefab = Instance.TimebarBarracksPrefab;
            break;

            case BuildingPart.RangeCirclePrefab:
                buildPrefab = Instance.RangeCirclePrefab;
            break;

            case BuildingPart.RangeCirclePrefabWithRed:
                buildPrefab = Instance.RangeCirclePrefabWithRed;
            break;

            case BuildingPart.Arrows:
                buildPrefab = Instance.ArrowsPrefab;
            break;

            case BuildingPart.Ground:
                buildPrefab = Instance.GroundPrefab;
            break;

            case BuildingPart.Derbis:
                buildPrefab = Instance.DerbisPrefab;
            break;

            case BuildingPart.Scaffold:
                buildPrefab = Instance.ScaffoldPrefab;
            break;

            case BuildingPart.RearmIcon:
                buildPrefab = Instance.RearmIconPrefab;
                break;

        }

        // If the pooled object is not a BuildingPartBase, the cast gives null, InitData is skipped
        // and null is returned.
        var newObj = Instance.GetPoolPrefab.Take(buildPrefab) as BuildingPartBase;

        if (newObj!=null)
            newObj.InitData(parent, position);
        return newObj;
    }
    /// <summary>
    /// Push Part with _pool
    /// </summary>
    public void FreeObject (BuildingPartBase part)
    {
        GetPoolPrefab.Push(part);
    }

}
