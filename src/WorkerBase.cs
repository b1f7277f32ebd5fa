/*
 * Drives one builder worker that lives at a BuildersHut and walks between its hut and the
 * buildings it works on. StartWork and FinishWork send it off through the path finder. On arrival,
 * ReachedDestination uses IsBusy to choose between working and idling. While working, a timer
 * keeps moving it to random spots inside the building's footprint. Update runs the path finder and
 * jump height while walking, and while working it faces the building and ticks the timer.
 * Reposition events from the hut or the building send the worker after them.
 */
using System;
using CynoTorLibrary.BaseScript;
using UnityEngine;
using Random = UnityEngine.Random;

public class WorkerBase : MonoBehaviour {

    [SerializeField]
    private CTextursOffset _textureOffset;
    [SerializeField]
    private WorkerPathFinder _pathFinder;
    [SerializeField]
    private WorkerAnimator _animator;

    [SerializeField]
    private Transform _groundControlTransform;
    [SerializeField]
    private Transform _animationSheetControlTransform;

    /// <summary>
    /// Ensures the animator is initialised only once, by whichever of SetHomeHut or SetBuilding
    /// runs first.
    /// </summary>
    private bool _animationInited;

    public Building HomeBuilding;
    public Building AttachedBuilding;

    public bool IsBusy;

    private BaseTimer _timer;

    public int BuildingServerID;
    public int WorkerID;

    /// <summary>
    /// Sprite height recorded by the last UpdateSortingOrder. A jump snaps back to it when the jump
    /// height drops to near zero.
    /// </summary>
    private float _normalHeigth;


    private float _jumpCoof = 0.24f;

    private void Awake() {
        _textureOffset.MeshOffset(UserData.isNinjaFaction);
        _animationSheetControlTransform.localScale = _textureOffset.Scale(UserData.isNinjaFaction);
        // ChangeWorkPosition runs when the timer elapses.
        _timer = new BaseTimer(ChangeWorkPosition);
    }


    /// <summary>
    /// Only Action and Walk need per-frame work, so the timer advances only while the worker is
    /// working in place.
    /// </summary>
    private void Update() {
        switch (_animator.AnimationTypeCurrent) {
            case EUnitAnimationType.Action:
                _animator.LookAt(AttachedBuildCenter(), false);
                if (_timer != null && _timer.IsEnabled) {
                    _timer.Update(Time.deltaTime);
                }
                break;
            case EUnitAnimationType.Walk:
                _pathFinder.UpdateMovement();

                // While jumping, the sprite rises by JumpHeigth * 0.24 each frame; for example,
                // 0.5 adds 0.12. Sorting is skipped until landing so the recorded normal height is
                // not overwritten mid-jump.
                if (_pathFinder.IsJumping) {
                    if (_pathFinder.JumpHeigth <= 0.1f) {
                        var position = _animationSheetControlTransform.position;
                        position.y                             = _normalHeigth;
                        _animationSheetControlTransform.position = position;
                    }else
                        _animationSheetControlTransform.transform.position +=new Vector3(0,_pathFinder.JumpHeigth*_jumpCoof,0);
                } else {
                    UpdateSortingOrder();
                }
                break;
        }
    }

    /// <summary>
    /// Places the worker on its hut without walking and subscribes to path-finder arrivals.
    /// </summary>
    public void SetHomeHut(BuildersHut build,int workerInnerID) {
        IsBusy = false;
        WorkerID = workerInnerID;
        HomeBuilding = build;
        HomeBuilding.repositionEvent += RepositionHomeHut;

        _groundControlTransform.transform.position = HomeBuilding.myTransform.position;
        _pathFinder.SetInitPosition(HomeBuilding.myTransform.position);

        _pathFinder.ReachDestinationEvent += ReachedDestination;

        InitAnimation();
      
        UpdateSortingOrder();
    }

    /// <summary>
    /// A busy worker stays at its building when the hut moves.
    /// </summary>
    private void RepositionHomeHut(Vector2 pos, Vector2 lastPos) {
        if (!IsBusy) {
            SetState(EUnitAnimationType.Walk);
            _pathFinder.MoveToPoint(GetHomePosition());
        }
    }

    private Vector3 GetHomePosition() {
        return HomeBuilding.GetMinBoundsPosition();
    }

	/// <summary>
	/// Puts the worker straight onto the building in the working state and starts position changes
	/// without walking there first.
	/// </summary>
	public void SetBuilding(Building build) {
        IsBusy = true;
        BuildingServerID = build.id;
	    AttachedBuilding = build;
        AttachedBuilding.repositionEvent += RepositionEvent;

        _groundControlTransform.transform.position = AttachedBuilding.myTransform.position;

        _pathFinder.SetInitPosition(AttachedBuilding.myTransform.position);

        InitAnimation();

        SetState(EUnitAnimationType.Action);

        UpdateSortingOrder();

        _timer.Start(ConstConfig.WORKER_CHANGE_POSITION,false);
    }

    private void RepositionEvent(Vector2 pos, Vector2 lastPos) {
        SetState(EUnitAnimationType.Walk);
        _pathFinder.MoveToPoint(AttachedBuildCenter());
    }

    public void DestoryWorker() {
        Destroy(_groundControlTransform.gameObject);
    }

    /// <summary>
    /// Walks to the building's centre. The arrival callback then switches to Action and starts the
    /// timer.
    /// </summary>
    public void StartWork(Building build) {
        IsBusy = true;

        BuildingServerID = build.id;
        AttachedBuilding = build;
        AttachedBuilding.repositionEvent += RepositionEvent;

        SetState(EUnitAnimationType.Walk);
        _pathFinder.MoveToPoint(AttachedBuildCenter());
    }

    /// <summary>
    /// Clears IsBusy and the building before walking, so that arrival at home turns into idle.
    /// </summary>
    public void FinishWork() {
        IsBusy = false;
        _timer.Stop(false);
        if (AttachedBuilding != null) {
            AttachedBuilding.repositionEvent -= RepositionEvent;
        }
        AttachedBuilding = null;
        SetState(EUnitAnimationType.Walk);
        _pathFinder.MoveToPoint(GetHomePosition());
    }

    private void InitAnimation() {
        if (!_animationInited) {
            _animationInited = true;
            _animator.Initialize(UserData.isNinjaFaction, _groundControlTransform);
            SetState(EUnitAnimationType.Idle);
        }
    }

    /// <summary>
    /// Picks a random point in the square footprint. For example, size 3 with x 0.5 and z 0.2 gives
    /// an offset of (1.5, 0, 0.6). The timer stops advancing while walking and is restarted on
    /// arrival.
    /// </summary>
    private void ChangeWorkPosition() {
        if (AttachedBuilding == null) {
            _timer.Stop(false);
            return;
        }
        SetState(EUnitAnimationType.Walk);
        float x = Random.Range(0,1f);
        float z = Random.Range(0,1f);
        _pathFinder.MoveToPoint(AttachedBuilding.myTransform.position + new Vector3(x * (AttachedBuilding.size), 0, z * (AttachedBuilding.size)));
    }

    /// <summary>
    /// Idle and Action pass true to the path finder's Stop and Walk passes false. The animator's
    /// third argument is true only for Walk and Action.
    /// </summary>
    private void SetState(EUnitAnimationType state, bool changeDirect = true) {
        switch (state) {
            case EUnitAnimationType.Idle:
                _animator.SetAnimation(state, changeDirect, false);
                _pathFinder.Stop(true);
                break;
            case EUnitAnimationType.Walk:
                _animator.SetAnimation(state, changeDirect, true);
                _pathFinder.Stop(false);
                break;
            case EUnitAnimationType.Action:
                _animator.SetAnimation(state, changeDirect, true);
                _pathFinder.Stop(true);
                break;
        }
    }

    private void ReachedDestination() {
        if (IsBusy) {
            SetState(EUnitAnimationType.Action);
            _animator.LookAt(AttachedBuildCenter(), false);

            _timer.Start(ConstConfig.WORKER_CHANGE_POSITION, false);

        } else
            SetState(EUnitAnimationType.Idle, false);

        UpdateSortingOrder();
    }

    /// <summary>
    /// For example, size 4 gives the building position plus (2, 0, 2). With no building it returns
    /// the zero vector.
    /// </summary>
    private Vector3 AttachedBuildCenter() {
        if (AttachedBuilding == null)
            return Vector3.zero;

        float halfSize = AttachedBuilding.size/2f;
        return AttachedBuilding.myTransform.position + new Vector3(halfSize, 0, halfSize);
    }

    /// <summary>
    /// Recomputes the sprite position from the ground transform and records its height as the
    /// baseline for jumps.
    /// </summary>
    private void UpdateSortingOrder() {
        _animationSheetControlTransform.position = MapObjectGeometry.GetNewPositionWithOffset(_groundControlTransform);

        _normalHeigth = _animationSheetControlTransform.position.y;
    }
}
