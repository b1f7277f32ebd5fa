/*
 * Shows one pooled panel element for each unit type that has active units, reuses an element
 * already made for a type, and totals the housing space those units take up. OnEnable walks the
 * registry's active units and either refreshes the element stored in _elements or pops a new one
 * and records it there. RemoveUnit hands removal to the spawner and then returns the element to
 * _pool once its warrior count reaches zero.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using SimpleJSON;

public class BuildingInfoPanelContent : BuildingInfoPanelWithUnits
{
    // Use this for initialization
    private void OnEnable()
    {
        // Called before the loop, which reads, reuses and adds to _elements.
        InitElements();
        
        foreach(KeyValuePair<EUnitTypeID, List<Unit>> pair in ElementRegistrator.Instance.activeUnits)
        {
            // Types whose list is null or empty get no element and are not refreshed.
            if(pair.Value == null ||  pair.Value.Count <= 0)
                continue;

            CampPanelElement element = null;
            if (_elements.ContainsKey(pair.Key))
            {
                BuildingInfoPanelUnitElement el;
                _elements.TryGetValue(pair.Key, out el);
                element = el as CampPanelElement;
            }
            else
            {
                // A new element is scaled to one, bound to this panel and to the type, and then
                // stored, so the next enable reuses it instead of popping again.
                element = (_pool.Pop() as MPoolObject).GetComponent<CampPanelElement>();
                element.cachedTransform.localScale = Vector3.one;
                element.Initialize(this);
                element.SetInfo(pair.Key);
                
                _elements.Add(pair.Key, element);
            }
            element.UpdateInfo();
        }
    }

    /// <summary>
    /// True whenever the registry has a key for the type, even when its list is empty; OnEnable
    /// still skips those.
    /// </summary>
    protected override  bool IsElementNeeded(EUnitTypeID typeId)
    {
        if (ElementRegistrator.Instance.activeUnits.ContainsKey(typeId))
            return true;
        
        return false;
    }

    protected override BuildingInfoPanelUnitElement AddNewElement(EUnitTypeID typeId)
    {
        var element = (_pool.Pop() as MPoolObject).GetComponent<CampPanelElement>();
        return element;
    }

    public void RemoveUnit(EUnitTypeID typeID, NetworkButton removeButton)
    {
        if (_elements == null)
            return;
        if (_elements.ContainsKey(typeID) == false)
            return;

        // The spawner removal comes first so that UpdateInfo below reads the reduced count.
        UnitsSpawner.Instance.RemoveUnit(typeID, removeButton);

        CampPanelElement element = null;

        BuildingInfoPanelUnitElement el;
        _elements.TryGetValue(typeID, out el);
        element = el as CampPanelElement;
        
        if (element != null)
        {
            element.UpdateInfo();
            // At zero warriors the element goes back to the pool and its key is dropped, so a
            // later OnEnable pops a fresh one for that type.
            if (element.wariorsCount == 0)
            {
                _pool.Release(element);
                _elements.Remove(typeID);
            }
        }
    }

    public int GetCount()
    {
        // Adds count times housingSpace for each type; for example, 3 units of space 2 and 1 unit
        // of space 5 give 11.
        int housingSpaceSum = 0;
        foreach (KeyValuePair<EUnitTypeID, List<Unit>> pair in ElementRegistrator.Instance.activeUnits)
        {
            UnitsStaticData unitData = StaticData.Instance.GetUnitStaticData(pair.Key);
            housingSpaceSum += pair.Value.Count * unitData.housingSpace;
        }

        return housingSpaceSum;
    }
}
