/*
 * Sets AnimationSpeed to speed on each level entry in unitInfo whose animation types include
 * typean. Ticking copy triggers this once, even in edit mode.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class UnitsRemoveIdle : MonoBehaviour
{
    public TexturesConfig unitInfo;

    public bool copy = false;

    public EUnitAnimationType typean;

    public float speed = 1.0F;

    // Update is called once per frame
    void Update()
    {
        if (copy)
        {
            // The flag is cleared first, so one tick applies the speed in a single frame.
            copy = false;
            if (unitInfo != null)
            {
                List<CUnitLevelData> levelDataList = unitInfo.GetLevelData(); 
                foreach (CUnitLevelData crit in levelDataList)
                {
                    foreach (CTypeOfLevel l in crit.Data)
                    {
                        // Entries without typean keep their speed.
                        if (l.AnimationTypeList.Contains(typean))
                        {
                            l.AnimationSpeed = speed;
                        }
                    }
                }
            }
        }
    }
}
