/*
 * Extends RTLMirror by switching a RectTransform between two sets of horizontal pivot and anchor
 * values before the base mirroring runs; only the X components change and Y is kept.
 */
using UnityEngine;

public class RTLMirrorSide : RTLMirror
{
    [SerializeField]
    private RectTransform _rootTransform;

    /// <summary>
    /// Used while RTL is on; the three fields without the RTL prefix are used otherwise.
    /// </summary>
    [SerializeField]
    private float _RTLminX;
    [SerializeField]
    private float _RTLmaxX;
    [SerializeField]
    private float _RTLpivotX;

    [SerializeField]
    private float _minX;
    [SerializeField]
    private float _maxX;
    [SerializeField]
    private float _pivotX;

    public override void RTLState(bool isRTL = false)
    {
        if (isRTL)
        {
            _rootTransform.pivot = new Vector2(_RTLpivotX, _rootTransform.pivot.y);
            _rootTransform.anchorMax = new Vector2(_RTLmaxX, _rootTransform.anchorMax.y);
            _rootTransform.anchorMin = new Vector2(_RTLminX, _rootTransform.anchorMin.y);
        }
        else
        {
            _rootTransform.pivot = new Vector2(_pivotX, _rootTransform.pivot.y);
            _rootTransform.anchorMax = new Vector2(_maxX, _rootTransform.anchorMax.y);
            _rootTransform.anchorMin = new Vector2(_minX, _rootTransform.anchorMin.y);
        }
        // The base call then applies the scale flip to the repositioned transform.
        base.RTLState(isRTL);
    }
}
