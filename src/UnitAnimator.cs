/*
 * Unit-specific animator. Initialize binds it to the unit's transform and level texture data,
 * loads the Down direction and ties cycle time to the unit's attack and movement speeds. Action
 * animations play once: the end of each cycle calls EndHit, which returns an Action animation to
 * Idle. Other animation types loop.
 */
using System;
using UnityEngine;
using Bundles;

public class UnitAnimator : BaseUnitAnimator
{
    [SerializeField] CEffectGlow _glowEffect;
    public bool UseRestartOnNewHit = true;

    [SerializeField]
    private Unit _unit;

    public void RemoveGlowEffect()
    {
        _glowEffect.RemoveGlowEffect(_mesh.MeshMaterail);
    }

    public void ApplyGlowEffect(Color color)
    {
        _glowEffect.ApplyGlowEffect(_posData.FinalMaskTexurePath, _mesh.MeshMaterail, color);
    }

    public void Initialize(EUnitTypeID unitType, bool isNinja, int level, Transform entity)
    {
        _currentPosition = entity;
        // Texture data depends on unit type, level and faction.
        _TexturesData = ScriptableSingleton<UnitsSettings>.Instance.GetLevelData(unitType, level, isNinja);
        // Looping is forced on for the initial load, then set from the type: Action plays once,
        // everything else loops.
        _animator.IsLoop = true;
        LoadData(AnimationTypeCurrent, EUnitAnimationPosition.Down);
        _animator.IsLoop = !(AnimationTypeCurrent == EUnitAnimationType.Action);
        AttachToSpeedChange();
        UpdateSpeed();
    }

    public int CurrentFrameIndex
    {
        get { return _animator.Index; }
    }

    protected override void LogicForChangeArt()
    {
        if (_lastAnimDirect != _currentAnimDirect)
        {
            LoadData(AnimationTypeCurrent, _currentAnimDirect);
            _animator.IsLoop = !(AnimationTypeCurrent == EUnitAnimationType.Action);
        }
    }

    private bool _attachToUnit;

    private void AttachToSpeedChange()
    {
        _attachToUnit = true;
        // Speed changes on the unit data recompute the cycle time, and each finished cycle calls
        // EndHit.
        _unit.UnitData.OnAttackSpeedChange += UpdateSpeed;
        _unit.UnitData.OnMovementSpeedChange += UpdateSpeed;
        _animator.OnEndCycle += EndHit;
    }

    protected override void UpdateSpeed()
    {
        if (AnimationTypeCurrent == EUnitAnimationType.Action)
        {
            // Cycle time moves away from the original attack speed by the attack speed change
            // divided by the type speed: original 1, current 1.5 and speed 2 give 1 - 0.25 = 0.75.
            _animator.SetTimeForCycle(_unit.UnitData.OriginalAttackSpeed - (_unit.UnitData.AttackSpeed- _unit.UnitData.OriginalAttackSpeed)/_speed);
        }
        else if (AnimationTypeCurrent == EUnitAnimationType.Walk)
        {
            // Walk cycle time is half the movement speed value.
            _animator.SetTimeForCycle(_unit.UnitData.MovementSpeed/2f);
        }
        else
        {
            base.UpdateSpeed();
        }
    }

    public void StartHit()
    {
        // When enabled, every new hit restarts the animation from its first frame.
        if (UseRestartOnNewHit)
        {
            _animator.ResetAnimator();
            _animator.StartAnimator();
        }
    }

    public void EndHit()
    {
        // Only a finished Action reverts to Idle, with looping and movement-based facing on again.
        if (AnimationTypeCurrent == EUnitAnimationType.Action)
        {
            SetAnimation(EUnitAnimationType.Idle);
        }
    }

}
