/*
 * Holds a mesh animator assigned in the inspector and exposes it through a property.
 */
using UnityEngine;

public class BuildingAnimation : MonoBehaviour
{

    [SerializeField]
    private BaseMeshAnimator _baseMeshAnimator;
    public BaseMeshAnimator baseMeshAnimator
    {
        get
        {
            return _baseMeshAnimator;
        }
        set
        {

        }
    }
}
