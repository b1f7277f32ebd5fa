/*
 * Fills the clan castle info panel with one row per unit type that has donated units, and keeps
 * those rows in step when a unit is removed. On enable, and only when the player is in a clan, it
 * asks the server for donated units and then walks the clan castle unit lists in UserData. For
 * each type it reuses a row already keyed in _elements or pops a new one from _pool. The rows are
 * ClanCastlePanelElement instances that call back into RemoveUnit. GetCount totals housing space
 * across all donated units.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildingClanCastleInfoPanelContent : BuildingInfoPanelWithUnits {

    private void OnEnable()
    {
        // A clan id of zero or below means no clan, so no server request is made and no rows are
        // built.
        if (UserData.Instance.clanId <= 0)
        {
            return;
        }
        // The result argument is not read; rows are built from the unit lists in UserData after
        // the request returns.
        ClientServerManager.Instance.GetDonatedUnits((result) => {

            InitElements();
            foreach (KeyValuePair<EUnitTypeID, List<int>> unitPair in UserData.Instance.clanCastleUnitsData)
            {
                // Types with a null or empty id list get no row, so a type whose last unit was
                // removed shows nothing.
                if (unitPair.Value == null || unitPair.Value.Count == 0)
                    continue;
                ClanCastlePanelElement element = null;
                if (_elements.ContainsKey(unitPair.Key))
                {
                    BuildingInfoPanelUnitElement tempEl;
                    _elements.TryGetValue(unitPair.Key, out tempEl);
                    element = tempEl as ClanCastlePanelElement;
                }
                else
                {
                    // A new row comes from the pool, is reset to unit scale and linked back to
                    // this panel so its remove button reaches RemoveUnit. It is then bound to its
                    // type before being keyed in _elements.
                    element = (_pool.Pop() as MPoolObject).GetComponent<ClanCastlePanelElement>();
                    element.cachedTransform.localScale = Vector3.one;
                    element.Initialize(this);
                    element.SetInfo(unitPair.Key);
                    
                    _elements.Add(unitPair.Key, element);
                }

                // Both reused and new rows recount here, so existing rows pick up changed list
                // lengths.
                element.UpdateInfo();
            }
        });
    }

    /// <summary>
    /// Reports a type as needed whenever it has a key in the clan castle unit data, even when its
    /// id list is empty.
    /// </summary>
    protected override bool IsElementNeeded(EUnitTypeID typeId)
    {
        return UserData.Instance.clanCastleUnitsData.ContainsKey(typeId);
    }

    public void RemoveUnit(EUnitTypeID typeID, NetworkButton removeButton)
    {
        if(_elements == null || _elements.ContainsKey(typeID) == false)
        {
            return;
        }
        // The last donated unit of the type leaves the castle first, so the row's recount sees the
        // reduced list.
        List<int> ids = UserData.Instance.clanCastleUnitsData[typeID];
        // The type's list must be non-empty here. The server gets the id of the last unit, the
        // error callback ignores the outcome, and the local list is trimmed at once without
        // waiting for the reply.
        ClientServerManager.Instance.RemoveUnit(ids[ids.Count - 1], removeButton, delegate(int errorId) { });
        ids.RemoveAt(ids.Count - 1);

        ClanCastlePanelElement element = null;
        BuildingInfoPanelUnitElement tempEl;
        _elements.TryGetValue(typeID, out tempEl);
        element = tempEl as ClanCastlePanelElement;
        if (element != null)
        {
            element.UpdateInfo();

            // Once the recount reaches zero housing, the row goes back to the pool and its key is
            // dropped, so a later OnEnable pops a fresh row if the type returns.
            if (element.wariorsCount == 0)
            {
                _pool.Release(element);
                _elements.Remove(typeID);
            }
        }
    }

    public int GetCount()
    {
        // Sums list length times each type's housing space. For example, 3 units of space 5 plus 2
        // of space 1 give 15 + 2 = 17.
        int housingResult = 0;
        foreach(KeyValuePair<EUnitTypeID, List<int>> pair in UserData.Instance.clanCastleUnitsData)
        {
            UnitsStaticData st_data = StaticData.Instance.GetUnitStaticData(pair.Key);
            housingResult += pair.Value.Count * st_data.housingSpace;
        }
        return housingResult;
    }
}
