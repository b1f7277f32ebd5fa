/*
 * Groups four directional arrows under a building. InitData places the container at a fixed
 * serialized local offset, and SetSize passes one size to every arrow, which then looks up its own
 * offset.
 */
using UnityEngine;

public class BuildingArrows: BuildingPartBase
{
    [SerializeField]
    private BuildingArrow _arrowRight;
    [SerializeField]
    private BuildingArrow _arrowLeft;
    [SerializeField]
    private BuildingArrow _arrowForward;
    [SerializeField]
    private BuildingArrow _arrowBackward;
    [SerializeField]
    private Vector3 _offsetArrowsContainer;

    /// <summary>
    /// The pos argument is not used here; scale and rotation are reset so the container takes only
    /// its parent's transform plus the offset.
    /// </summary>
    public override void InitData(Transform parent, Vector3 pos)
    {
        transform.parent = parent;
        transform.localScale = Vector3.one;
        transform.localPosition = _offsetArrowsContainer;
        transform.localEulerAngles = Vector3.zero;
    }

    public void SetSize(int size)
    {
        _arrowRight.ApplySize(size);
        _arrowLeft.ApplySize(size);
        _arrowForward.ApplySize(size);
        _arrowBackward.ApplySize(size);
    }
}
