/*
 * Base pooled unit row whose virtual hooks do nothing until a subclass overrides them.
 */
using UnityEngine;

public class BuildingInfoPanelUnitElement : MPoolObject
{
    #region Public Methods
    public virtual void SetInfo(EUnitTypeID unitTypeId)
    {

    }

    public virtual void UpdateInfo()
    {
    
    }
    #endregion
}
