/*
 * Scales a set of parts up from zero to show a boost icon, keeps them pulsing while it is shown,
 * and scales them back down to hide it; parts flagged for rotation also spin. SetStateOfBoost sets
 * the _state property, whose setter resets the shared clock _currtime and direction flag _invert.
 * Update then runs ChangeState during Show or Hide and Idle once fully shown. Awake must run
 * before any of this, because it records each part's base scale that every later scale is
 * multiplied from.
 */
using UnityEngine;

[System.Serializable]
public class CBoostElement
{
    public Transform CacheTransform;
    /// <summary>
    /// Overwritten in Awake with the transform's starting local scale, so any serialized value is
    /// replaced.
    /// </summary>
    public Vector3 BseScale;
    public bool IsRotatedObject;
    /// <summary>
    /// Degrees turned each frame in ScaleAnimation; not multiplied by Time.deltaTime, so the spin
    /// rate follows the frame rate.
    /// </summary>
    public float RotateSpeed = 5;
}


/// <summary>
/// Effect of boost
/// </summary>
public class BoostEffect : MonoBehaviour 
{
    [SerializeField]
    private CBoostElement[] AnimationsPart;
    [SerializeField]
    private AnimationCurve Curve;
    [SerializeField]
    private AnimationCurve CurveState;
    [SerializeField]
    private float ScaleSpeed = 1;
    [SerializeField]
    private float ShowHideSpeed = 1.5f;


    /// <summary>
    /// Starts as Hide with _enable false, so nothing animates until the first Show request.
    /// </summary>
    private EBoostAnimationState _saveState = EBoostAnimationState.Hide;
    private EBoostAnimationState _state
    {
        get
        {
            return _saveState;
        }
        set
        {
            if (_saveState != value)
            {
                // Once fully shown the state is Idle, so a repeated Show request is ignored and
                // the pulse keeps running instead of restarting the grow-in.
                if ((value == EBoostAnimationState.Show) && (_saveState == EBoostAnimationState.Idle))
                    return;

                _saveState = value;
                _enable = true;
                if (value == EBoostAnimationState.Show)
                {
                    // Idle takes over with _currtime at or just past ShowHideSpeed, so the pulse
                    // starts by counting down.
                    _invert = true;
                    _currtime = 0;
                }
                if (value == EBoostAnimationState.Hide)
                {
                    // Hide plays CurveState backward from its end, whatever point a Show had
                    // reached.
                    _currtime = ShowHideSpeed;
                }
            }
        }
    }

    private float _currtime = 0;
    private bool _invert = false;

    private bool _enable = false;    

    void Awake()
    {
        foreach (var _anim in AnimationsPart)
        {
            _anim.BseScale = _anim.CacheTransform.localScale;
            // Parts start invisible until a Show transition scales them up.
            _anim.CacheTransform.localScale = Vector3.zero;
        }
    }

    void Update()
    {
        // _enable turns false when a hide finishes, which stops all per-frame work.
        if (_enable)
        {
            if (_state != EBoostAnimationState.Idle)
                ChangeState();
            else
                Idle();
        }
    }

    /// <summary>
    /// if active show icon
    /// else hide icon
    /// </summary>
    public void SetStateOfBoost(bool val)
    {
        if (val)
            _state = EBoostAnimationState.Show;
        else
            _state = EBoostAnimationState.Hide;
    }

    /// <summary>
    /// Moves _currtime back and forth between 0 and ScaleSpeed and samples Curve at _currtime /
    /// ScaleSpeed; e.g. with ScaleSpeed 1 and entry at 1.5, it counts down to 0, flips, counts up
    /// past 1 and flips again.
    /// </summary>
    private void Idle()
    {
        _currtime += _invert ? -Time.deltaTime : Time.deltaTime;

        ScaleAnimation(Curve.Evaluate(_currtime / ScaleSpeed));

        if (_invert)
        {
            if (_currtime <= 0)
                _invert = !_invert;
        }
        else
        {
            if (_currtime > ScaleSpeed)
                _invert = !_invert;
        }
    }

    private void ChangeState()
    {
        // Show runs the clock forward and Hide runs it backward over the same CurveState.
        _currtime += (_state == EBoostAnimationState.Hide) ? -Time.deltaTime : Time.deltaTime;
        ScaleAnimation(CurveState.Evaluate(_currtime / ShowHideSpeed));

        // The hide is complete; the parts keep the scale from this last sample.
        if (_currtime <= 0)
            _enable = false;

        if (_currtime >= ShowHideSpeed)
        {
            _enable = true;
            // Setting Idle is a real state change, so the setter also keeps _enable true.
            _state = EBoostAnimationState.Idle;
        }
    }

    private void ScaleAnimation(float val)
    {
        foreach (var _anim in AnimationsPart)
        {
            // Each part is scaled relative to its own base scale; rotated parts spin about their
            // local Z axis at their own position.
            _anim.CacheTransform.localScale = _anim.BseScale * val;
            if (_anim.IsRotatedObject)
                _anim.CacheTransform.RotateAround(_anim.CacheTransform.position, _anim.CacheTransform.TransformDirection(new Vector3(0, 0, 1)), _anim.RotateSpeed);
        }
    }
}
