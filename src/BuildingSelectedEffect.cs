/*
 * Plays a one-shot bulge on a target: Apply records the base scale and builds an ease-in-out
 * curve, Update grows the scale for half of AnimationTime and then shrinks it back, and the
 * component then destroys itself. When applied through BuildingVisuals, canApplySelectedEffect is
 * cleared for the duration and set back at the end.
 */
using UnityEngine;



/// <summary>
/// Effect add for selected building
/// </summary>
public class BuildingSelectedEffect : MonoBehaviour {
    private const float BASE_SCALE_INCREASE = 0.15f;

    [SerializeField]
    private float ScaleFactor = 0.75f;
    [SerializeField]
    private float AnimationTime = 0.5f;

    [SerializeField]
    private AnimationCurve Curve;

    private Transform _target;

    private BuildingVisuals _buildingVisuals;

    private float _currtime = 0;
    private bool _invert = false;

    private bool _enable = false;

    private Vector3 _baseScale;

    void Update()
    {
        if (_enable)
            Tick();
    }

    private void Tick()
    {
        if (Curve != null)
        {
            // Only the first half of the curve is used; the clock turns back at AnimationTime / 2.
            if (_currtime >= AnimationTime / 2 && !_invert)
                _invert = true;

            _currtime += !_invert ? Time.deltaTime : -Time.deltaTime;

            var _value = Curve.Evaluate(_currtime / AnimationTime);

            ScaleAnimation(_value);

            if (_invert)
                if (_currtime <= 0)
                {
                    _enable = false;
                    // Destroy removes only this component and takes effect after the current
                    // frame, so the flag reset below still runs.
                    Destroy(this);
                    if (_buildingVisuals != null)
                    {
                        _buildingVisuals.canApplySelectedEffect = true;
                    }
                }
        }
    }

    public void Apply(BuildingVisuals target)
    {
        _buildingVisuals = target;
        _buildingVisuals.canApplySelectedEffect = false;
        Apply(_buildingVisuals.transform);
    }

    public void Apply(Transform target)
    {
        _target = target;
        _baseScale = _target.localScale;
        // The curve goes from 1 to 1 + 0.15 * ScaleFactor; with the defaults it ends at 1.1125,
        // but only its midpoint is reached, so the peak scale is base * 1.05625.
        Curve = AnimationCurve.EaseInOut(0, 1, 1, 1 + BASE_SCALE_INCREASE * ScaleFactor);

        _enable = true;
    }

    private void ScaleAnimation(float val)
    {
        _target.localScale = _baseScale * val;
    }
}
