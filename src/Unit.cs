/*
 * Holds a unit's numeric stats and its scene behaviour. CUnitData takes the level from the
 * research manager or from a forced override, and on each level change reloads speeds, range,
 * damage and health from the static entry whose id equals the unit type. Unit wires that data into
 * its animator, path finder and faction-dependent mesh offset and scale, and dispatches per-frame
 * work on the current animation state. On destruction it unregisters itself, raises
 * UnitDestroyEvent and shows a death effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CynoTorLibrary.BaseScript;
using UnityEngine;

[Serializable]
public class CUnitData
{
    public EUnitTypeID UnitType;
    int _id;

    public int UnitID { get { return _id; } set { _id = value; } }

    public System.Action OnAttackSpeedChange;
    public System.Action OnMovementSpeedChange;
    int _anotherLevel;

    /// <summary>
    /// Without an override, a changed level is cached before UpdateStaticData runs. That call reads
    /// UnitLevel again, and because the values now match, it does not refresh a second time. The
    /// level is 0 when no research manager exists.
    /// </summary>
    public int UnitLevel
    {
        get
        {
            if (_useLevelFlag)
            {
                return _anotherLevel;
            }
            int level = 0;
            if (ResearcesManager.Instance != null)
            {
                level = ResearcesManager.Instance.GetCurrentUnitLevel(UnitType);
            }
            if (level != _anotherLevel)
            {
                _anotherLevel = level;
                UpdateStaticData();
            }
            return level;
        }
    }

    bool _useLevelFlag;
    /// <summary>
    /// The flag is never cleared here, so from now on UnitLevel returns this value and no longer
    /// asks the research manager.
    /// </summary>
    public void UseAnotherLevel(int lvl)
    {
        _useLevelFlag = true;
        _anotherLevel = lvl;
        UpdateStaticData();
    }
    UnitsStaticData _unitStaticDataInfo;

    /// <summary>
    /// Looked up lazily and cached. It stays null until static data is loaded and contains an entry
    /// whose id equals the integer value of UnitType.
    /// </summary>
    public UnitsStaticData UnitStaticDataInfo
    {
        get
        {
            if (_unitStaticDataInfo == null && StaticData.Instance != null && StaticData.Instance.unitsStaticData != null)
                _unitStaticDataInfo = StaticData.Instance.unitsStaticData.FirstOrDefault(u => u.id == GetUnitType());
            return _unitStaticDataInfo;
        }
    }

    public float Damage;
    public float OriginalDamage;
    public float ExtraDamage;

    float _movementSpeed;

    public float MovementSpeed
    {
        get { return _movementSpeed; }
        // The change callback fires on every assignment, even for an unchanged value, and that
        // includes each UpdateStaticData run.
        set
        {
            _movementSpeed = value;
            if (OnMovementSpeedChange != null)
                OnMovementSpeedChange();
        }
    }

    float _attackSpeed;

    public float AttackSpeed
    {
        get { return _attackSpeed; }
        set
        {
            _attackSpeed = value;
            if (OnAttackSpeedChange != null)
                OnAttackSpeedChange();
        }
    }

    public float AttackRange;
    public float Health;
    public float TotalHealth;
    public double TrainingTime;
    public int SizeInCamp;

    /// <summary>
    /// Unlike the getter, this repeats the lookup every time, so reloaded static data is picked up.
    /// If static data is missing, the old entry is kept.
    /// </summary>
    void UpdateDataInfo()
    {
        if (StaticData.Instance != null && StaticData.Instance.unitsStaticData != null)
            _unitStaticDataInfo = StaticData.Instance.unitsStaticData.FirstOrDefault(u => u.id == GetUnitType());
    }

    public float OriginalAttackSpeed;
    /// <summary>
    /// Copies the base stats first, then the damage and hitpoints for UnitLevel. Health is set
    /// equal to TotalHealth, so each refresh restores full health. When there is no data for the
    /// level, damage and health keep their old values.
    /// </summary>
    public void UpdateStaticData()
    {
        UpdateDataInfo();

        if (UnitStaticDataInfo != null)
        {
            SizeInCamp = UnitStaticDataInfo.housingSpace;
            OriginalAttackSpeed =
			    AttackSpeed = UnitStaticDataInfo.attackSpeed;
            AttackRange = UnitStaticDataInfo.attackRange;
            TrainingTime = UnitStaticDataInfo.creationTime;
            MovementSpeed = UnitStaticDataInfo.movementSpeed;
            var data = UnitStaticDataInfo.GetLevelsData(UnitLevel);
            if (data != null)
            {
                OriginalDamage =
                    Damage = data.damage;
                ExtraDamage = data.extraDamage;
				TotalHealth = 
					Health = data.hitpoints;
            }
        }
    }

    public int GetUnitType()
    {
		return (int)UnitType;
    }
}

/// <summary>
/// Per-faction mesh offset and texture scale. Passing true picks the Ninja value and passing false
/// picks the Pirat value.
/// </summary>
[Serializable]
public class CTextursOffset
{
    public Transform MeshTransform;
    public Vector3 MeshOffsetNinja;
    public Vector3 MeshOffsetPirat;
    public Vector3 TextureScaleNinja;
    public Vector3 TextureScalePirat;
    public void MeshOffset(bool isNinja)
    {
        MeshTransform.localPosition = isNinja ? MeshOffsetNinja : MeshOffsetPirat;
    }
    public Vector3 Scale(bool isNinja)
    {
        return isNinja ? TextureScaleNinja : TextureScalePirat;
    }
}

public class Unit : MonoBehaviour
{
    /// <summary>
    /// Raised from DestroyUnit with the unit being removed.
    /// </summary>
    public static event System.Action<Unit> UnitDestroyEvent;

    public PathFinderController PathFinderControl;
    public EUnitAttachment UnitAttachment;
    public UnitAnimator MeshAnimatorComponent;
    public Transform AnimationSheetControlTransform;
    public Transform GroundControlTransform;
    public Transform ShadowTransform;
    public CUnitData UnitData;

    public bool BuildingWasAttach;
    public Building AttachedBuilding;

    public int maxSortingValue;

    protected bool IsBattle;

    public CTextursOffset TextureOffset;

    /// <summary>
    /// When _useFakeFaction is set, _isNinjaFace decides the faction used for visuals instead of
    /// CurrentFaction.
    /// </summary>
    [SerializeField]
    public bool _useFakeFaction = false, _isNinjaFace;


	protected EFractionType currentFaction;

	public EFractionType CurrentFaction
	{
		get { return currentFaction; }
	}

    protected bool _isNinjaFaction
    {
        get
        {
			if (_useFakeFaction)
				return _isNinjaFace;
			return CurrentFaction == EFractionType.Ninja;
        }
    }

    public void UpdateScale()
    {
        AnimationSheetControlTransform.localScale = TextureOffset.Scale(_isNinjaFaction);
    }

    /// <summary>
    /// currentFaction is assigned first because every call that follows reads it through
    /// _isNinjaFaction.
    /// </summary>
    public void SetupData(EFractionType faction)
    {
		currentFaction = faction;
		
        MeshAnimatorComponent.Initialize(UnitData.UnitType, _isNinjaFaction, UnitData.UnitLevel, GroundControlTransform);
        AnimationSheetControlTransform.localScale = TextureOffset.Scale(_isNinjaFaction);
        TextureOffset.MeshOffset(_isNinjaFaction);
        UpdateSortingOrder();
        
        PathFinderControl.SetSpeed(UnitData.MovementSpeed);
    }

    protected virtual void OnDisable()
    {
        PathFinderControl.ReachDestinationEvent -= ReachedDestination;
    }

    /// <summary>
    /// IsBattle is recomputed on each enable. While it is true, the Walk case in Update skips path
    /// movement.
    /// </summary>
    protected virtual void OnEnable()
    {
        PathFinderControl.ReachDestinationEvent += ReachedDestination;

        IsBattle = GameManagers.Instance.isBattle || GameManagers.Instance.isEditor;
    }

    // Update is called once per frame
    protected virtual void Update()
    {
        // Only Action, Walk and Idle do any work; any other animation state leaves the frame
        // untouched.
        switch (MeshAnimatorComponent.AnimationTypeCurrent)
        {
            case EUnitAnimationType.Action:
                Action();
                break;
            case EUnitAnimationType.Walk:
                UpdateSortingOrder();
                if (IsBattle == false)
                {
                    PathFinderControl.UpdateMovement();
                }
                break;
            case EUnitAnimationType.Idle:
                Idle();
                break;
        }
    }

    /// <summary>
    /// Remove always runs first, before the attachment check. A registered, unattached unit raises
    /// the event, loses its ground object and unsubscribes. Any other unit raises the event and is
    /// destroyed only if it still has a ground object. The death effect and the research
    /// unsubscription run in both cases.
    /// </summary>
    protected void DestroyUnit()
    {
        if (ElementRegistrator.Instance.Remove(this) && UnitAttachment == EUnitAttachment.None)
        {
            if (UnitDestroyEvent != null)
            {
                UnitDestroyEvent(this);
            }

            if (GroundControlTransform != null)
                Destroy(GroundControlTransform.gameObject);

            PathFinderControl.ReachDestinationEvent -= ReachedDestination;
        }
        else
        {
            if (GroundControlTransform != null)
            {
                if (UnitDestroyEvent != null)
                {
                    UnitDestroyEvent(this);
                }
                Destroy(GroundControlTransform.gameObject);
            }
        }

        EffectPool.ShowDeathEffect(this);

        ResearcesManager.Instance.finishUnitResearch -= OnFinishUnitResearch;
    }

    public virtual void Idle()
    {

    }

    public virtual void Action()
    {

    }

    public virtual void Walk()
    {

    }

    public virtual void Die()
    {

    }

    /// <summary>
    /// Stores the building, clears BuildingWasAttach and re-places the sprite.
    /// </summary>
    public virtual void AttachToBuild(Building building)
    {
        AttachedBuilding = building;
        BuildingWasAttach = false;
        UpdateSortingOrder();
    }

    protected virtual void OnStateChanged(EUnitAnimationType state)
    {

    }

    protected virtual void ReachedDestination()
    {
        UpdateSortingOrder();
    }

    public void UpdateSortingOrder()
    {
        AnimationSheetControlTransform.position = MapObjectGeometry.GetNewPositionWithOffset(GroundControlTransform);
    }

    /// <summary>
    /// Idle and Action also stop the path finder, while Walk only changes the animation. Any other
    /// state skips the animator, but OnStateChanged is called in every case.
    /// </summary>
    public void SetState(EUnitAnimationType state, bool changeDirect = true)
    {
        switch (state)
        {
            case EUnitAnimationType.Idle:
                MeshAnimatorComponent.SetAnimation(state, changeDirect);
                PathFinderControl.Stop(false);
                break;
            case EUnitAnimationType.Walk:
                MeshAnimatorComponent.SetAnimation(state, changeDirect);
                break;
            case EUnitAnimationType.Action:
                MeshAnimatorComponent.SetAnimation(state, changeDirect);
                PathFinderControl.Stop(false);
                break;
        }

        OnStateChanged(state);
    }

    /// <summary>
    /// Reinitializes only when newLevel exceeds the current level, and then passes
    /// UnitData.UnitLevel rather than newLevel. For example, with a forced level of 2,
    /// UpdateLevel(3) rebuilds at level 2.
    /// </summary>
    public void UpdateLevel(int newLevel)
    {
        if (newLevel > UnitData.UnitLevel)
        {
            MeshAnimatorComponent.Initialize(UnitData.UnitType, _isNinjaFaction, UnitData.UnitLevel, GroundControlTransform);
        }
    }

    /// <summary>
    /// The base implementation ignores isMovingToCoords.
    /// </summary>
    public virtual void MoveToPoint(Vector3 point, float stopOffset, bool isMovingToCoords = false)
    {
        PathFinderControl.MoveToPoint(point, stopOffset);
    }

    /// <summary>
    /// Both arguments are ignored; the unit re-runs SetupData with the faction stored in UserData.
    /// </summary>
    protected void OnFinishUnitResearch(EUnitTypeID type, int level)
    {
        SetupData(UserData.isNinjaFaction ? EFractionType.Ninja : EFractionType.Pirate);
    }
}
