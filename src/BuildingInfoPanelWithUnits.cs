/*
 * Base component for panels that list unit rows from a pool. Awake builds an empty, extensible
 * pool, and subclasses keep one element per unit type in _elements. InitElements creates that
 * dictionary on the first call, and on later calls returns to the pool every element whose type
 * IsElementNeeded rejects.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildingInfoPanelWithUnits : MonoBehaviour
{
    protected bool _isFree;
    protected bool _poolInited;
    protected IPool _pool;

    [SerializeField] private MPoolObject _prefab;
    [SerializeField] private GameObject _container;

    protected Dictionary<EUnitTypeID, BuildingInfoPanelUnitElement> _elements;

    #region Mono Behaviour Methods
    private void Awake()
    {
        _pool = new MPool();
        _pool.IsExtensible = true;

        _pool.InitializePull(_prefab, _container, 0);
    }
    #endregion

    #region Protected Methods
    protected void InitElements()
    {
        if (_elements == null)
        {
            _elements = new Dictionary<EUnitTypeID, BuildingInfoPanelUnitElement>();
        }
        else
        {
            // Iterates over a copy because removing entries from a dictionary while enumerating it
            // throws.
            foreach (var item in new List<KeyValuePair<EUnitTypeID, BuildingInfoPanelUnitElement>>(_elements))
            {
                if (!IsElementNeeded(item.Key))
                {
                    _pool.Release(item.Value);
                    _elements.Remove(item.Key);
                }
            }
        }
    }

    protected virtual bool IsElementNeeded(EUnitTypeID typeId)
    {
        return true;
    }

    /// <summary>
    /// Returns null by default; subclasses create and register the element.
    /// </summary>
    protected virtual BuildingInfoPanelUnitElement AddNewElement(EUnitTypeID typeId)
    {
        return null;
    }
    #endregion
}
