/*
 * Plays a unit's frame-by-frame mesh animation by swapping the mesh on a filter each frame and
 * mirroring directions through the sign of the x scale. Each Update works out facing from how the
 * tracked transform moved since the previous frame. It reloads texture and meshes when the facing
 * row changes, advances the index animator, and assigns that frame's mesh. LoadData finds the
 * level data for the animation type and direction and requests the texture asynchronously.
 * ResourceLoaded applies the texture only if its request id is still the latest, so the mesh array
 * and animator are set up only once a texture arrives. Update does nothing until then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Bundles;

public class BaseUnitAnimator : MonoBehaviour
{
    [SerializeField]
    protected CMeshData _mesh;

    /// <summary>
    /// Frame meshes for the current type and direction; null until the first successful texture
    /// load, and Update returns early while it is null.
    /// </summary>
    protected Mesh[] _meshesOfUnit;

    protected IndexAnimator _animator = new IndexAnimator();
    protected DirectionCalculate _direct = new DirectionCalculate();
    protected List<CTypeOfLevel> _TexturesData;
    /// <summary>
    /// When false, Update no longer derives facing from movement, so direction changes only through
    /// LookAt.
    /// </summary>
    protected bool _mustChangeDirection = true;

    /// <summary>
    /// Facing recorded at the end of the previous Update; LogicForChangeArt compares it with the
    /// current row to detect a turn.
    /// </summary>
    protected EUnitAnimationPosition _lastAnimDirect;
    /// <summary>
    /// Tracked transform's position at the end of the previous Update; the difference to the
    /// current position gives the movement used for facing.
    /// </summary>
    public Vector3 LastPosition = Vector3.zero;
    protected Transform _currentPosition;
    public float _speed;
    public bool UseReastartIndexOnChangeAnimation = true;

    public EUnitAnimationPosition GetAnimationPosition
    {
        get
        {
            return (EUnitAnimationPosition)_direct.CurrentRow;
        }
    }
    public bool IsFlip
    {
        get
        {
            return _direct.IsFliped;
        }
    }
    public float GetFrameTime
    {
        get { return _animator.FrameTime; }
    }

    protected int _row
    {
        get { return _direct.CurrentRow; }
    }
    protected bool _flip
    {
        get { return _direct.IsFliped; }
    }

    private CachedResourceRequest<Texture2D> _currentResourceRequest;
    /// <summary>
    /// Bumped on every LoadData; a load callback carrying an older id is ignored.
    /// </summary>
    private int _currentRequestId = 1;

    protected string _texturePath;

    protected CPostitionsOfLevel _posData;
    public EUnitAnimationType AnimationTypeCurrent;
    private CTypeOfLevel _typeData;
    protected EUnitAnimationPosition _currentAnimDirect
    {
        get
        {
            return (EUnitAnimationPosition)_direct.CurrentRow;
        }
    }

    private void Update()
    {
        if (_meshesOfUnit == null) return;

        if (_currentPosition != null)
        {
            if (_mustChangeDirection)
            {
                // Last minus current points opposite the movement, the same convention LookAt uses
                // (own position minus target); a zero difference is skipped so a standing unit
                // keeps its facing.
                var dif = LastPosition - _currentPosition.position;
                if (dif != Vector3.zero)
                {
                    _direct.ChangeIndexOfDirection(dif);
                }
            }
        }

        // Runs before the animator advances, so a turn detected this frame starts its reload
        // immediately.
        LogicForChangeArt();

        _animator.UpdateTime(Time.deltaTime);
        // The index stays within the mesh array because the animator was initialized with its
        // length.
        _mesh.SetMeshOnFilter(_meshesOfUnit[_animator.Index]);
        var scaleV = Mathf.Abs(transform.localScale.x);
        // Abs keeps the magnitude, and the sign comes from the flip flag, so mirrored directions
        // reuse the same meshes.
        this.transform.SetScaleX(_flip ? -scaleV : scaleV);
        if (_currentPosition != null)
        {
            LastPosition = _currentPosition.position;
        }
        // Stored after LogicForChangeArt so the next frame compares against this frame's facing.
        _lastAnimDirect = _currentAnimDirect;
    }

    // Call LookAt only from Update method!
    public void LookAt(Vector3 posit, bool isHard = false)
    {   
        // With no tracked transform, the origin is used as the unit's own position.
        Vector3 curPosition = Vector3.zero;
        if (_currentPosition != null)
        {
            curPosition = _currentPosition.position;
        }
        // Y is zeroed so only the horizontal offset picks the direction.
        var v_direction = new Vector3(curPosition.x - posit.x, 0, curPosition.z - posit.z);
        _direct.ChangeIndexOfDirection(v_direction, isHard);
    }

    /// <summary>
    /// Warning - call only from Update method!
    /// </summary>
    public void SetAnimation(EUnitAnimationType typeid, bool mustChangeDirection = true, bool isLoop = true)
    {
        // Repeating the current type returns here, so the loop and direction flags passed with it
        // are not applied.
        if (typeid == AnimationTypeCurrent) return;
        _animator.IsLoop = isLoop;

        AnimationTypeCurrent = typeid;
        _mustChangeDirection = mustChangeDirection;
        LoadData(AnimationTypeCurrent, _currentAnimDirect);
    }

    protected void LoadData(EUnitAnimationType typeid, EUnitAnimationPosition dir)
    {
        // Material is created from the default settings material only when none exists yet.
        if (_mesh.MeshMaterail == null) _mesh.MeshMaterail = new Material(ScriptableSingleton<UnitsSettings>.Instance.DefaultMaterial);

        // Takes the first entry whose type list contains the requested type.
        if(_TexturesData != null) _typeData = _TexturesData.Where(l => l.AnimationTypeList.Contains(typeid)).FirstOrDefault();
        if(_typeData != null) _posData = _typeData.Data.Where(l => l.AnimationPositionID == dir).FirstOrDefault();
        // The previous request is freed before a new one is made, so at most one texture request
        // is held.
        if(_currentResourceRequest != null) Bundles.ResourcesManager.Instance.FreeResource(_currentResourceRequest);
        // Incremented even when no new request follows, so a pending callback from the freed
        // request is still rejected.
        _currentRequestId++;
        if (_posData != null)
        {
            _currentResourceRequest = Bundles.ResourcesManager.Instance.RequestResource<Texture2D>(_posData.FinalTexurePath, ResourceLoaded, _currentRequestId);
        }
    }

    // When the texture is loaded, check that the request is still current and apply it to the mesh material
    private void ResourceLoaded(CachedResourceRequest<Texture2D> request)
    {
        // Applies only the latest request and only when it reports no error.
        if (_currentRequestId == request.requestId && string.IsNullOrEmpty(request.error))
        {
            
            _mesh.MeshMaterail.mainTexture = request.resource;
            _mesh.UpdateMeshRenderMaterial();
            // Meshes come from the position data chosen in the same LoadData that issued this
            // request, and the animator is sized to their count.
            _meshesOfUnit = _posData.Meshes.ToArray();
            _animator.InitAnimator(_meshesOfUnit.Length);
            _animator.IsShutle = _typeData.UseShuttle;
            _speed = _typeData.AnimationSpeed;

            // Cycle time is set from the type's speed before UpdateState decides whether to
            // restart the frame index.
            UpdateSpeed();
            UpdateState();
        }
    }

    /// <summary>
    /// Restarts at the first frame only when NeedRestartIndex says so, and shows that frame at once
    /// rather than waiting for the next Update.
    /// </summary>
    protected void UpdateState()
    {
        if (NeedRestartIndex())
        {
            _animator.InitAnimator(_meshesOfUnit.Length);
            _mesh.SetMeshOnFilter(_meshesOfUnit[_animator.Index]);
        }
    }
    protected virtual bool NeedRestartIndex()
    {
        // By default, only Action animations restart, and only while
        // UseReastartIndexOnChangeAnimation is set.
        return AnimationTypeCurrent == EUnitAnimationType.Action && UseReastartIndexOnChangeAnimation;
    }
    protected virtual void LogicForChangeArt()
    {
        // Reloads the art only when the facing row changed since the last frame.
        if (_lastAnimDirect != _currentAnimDirect)
        {
            LoadData(AnimationTypeCurrent, _currentAnimDirect);
        }
    }

    public void OnDestroy()
    {
        // Skipped while the application is quitting; otherwise the held texture request is
        // released.
        if (!ConstConfig.applicationIsQuitting && _currentResourceRequest != null)
        {
            SingletonMonoBehaviour<Bundles.ResourcesManager>.Instance.FreeResource(_currentResourceRequest);
        }
    }

    protected virtual void UpdateSpeed()
    {
        // Default cycle time is the speed taken from the loaded type data.
        _animator.SetTimeForCycle(_speed);
    }
}
