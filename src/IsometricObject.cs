/*
 * Places objects with square footprints on a static occupancy grid that all instances share, and
 * drives the visuals for moving and selecting them. Awake caches the transform. Start then records
 * the grid position and claims cells, and later moves go through the map checks and Reposition.
 * The MovementStateProperty setter swaps the visual offset, placement grid, ground, arrows and OK
 * button, then calls the MovementStateWasChanged hook and raises the static event. Helper parts
 * are fetched lazily from BuildingsPartsCollection and handed back with Free. Each reference is
 * then nulled, so the next show fetches a new part.
 */
using UnityEngine;
using System;

public class IsometricObject : MonoBehaviour
{
    public EPriorityOfTextures PriorityOfTextures;

    /// <summary>
    /// Parent for the arrows, grid, scaffold and buttons. Ground and debris attach under the
    /// object's own transform instead.
    /// </summary>
    [SerializeField] protected Transform _partsTransformOfBuild       = null;
    private BuildingArrows          _buildingArrows                   = null;
    private       GameObject        groundUnderBuilding               = null;
    private       PartDebrisObject  _partsDerbis                      = null;
    private       PartScaffoldNearObject  _partsSacffold              = null;
    private       BuildingGrid      _buildingGrid                     = null;
    public bool                     isDraggable                       = false;
    public Transform                allVisualParts                    = null;
    public GameObject               shadowNinjas                      = null;
    public GameObject               shadowPirates                     = null;
    public BuildingNavMeshObstacles navMeshObstacles                  = null;
    public int                      size;
    [HideInInspector] public bool   isSelectedWallInRow               = false;
    
    /// <summary>
    /// Arguments are (new grid position, old grid position), both as (x, z).
    /// </summary>
    public event Action<Vector2, Vector2> repositionEvent             = null;
    
    public enum MovementState { isPlaced, isSelected, isMovingCorrect, isMovingWrong };

    private MovementState movementState                               = MovementState.isPlaced;

    private Vector3 defaultPositionForVisualParts;
    private Vector3 selectedPositionForVisualParts;

    protected BuildingButtons _buildingButtons;

    public static event Action<MovementState, IsometricObject> movementStateChangedEvent;
    /// <summary>
    /// Static grid shared by every instance, indexed [x, z]. Each cell holds the Building covering
    /// it, or null. An object covers size×size cells from its integer corner.
    /// </summary>
    public static Building[,] mapArray = new Building[ConstConfig.MAP_SIZE_X, ConstConfig.MAP_SIZE_Z];

    public Transform myTransform { get; private set; }
    public Vector2 lastPosition   { get; protected set; }
    public Vector3 centerPosition { get; protected set; }
    public Vector2 previousPosition { get; private set; }

    /// <summary>
    /// True when no build session exists, or when this object is that session's active building. In
    /// both cases the map writers below leave mapArray untouched, so only objects other than the
    /// active one claim and release cells.
    /// </summary>
    private bool isBuilding => SceneBuilder.BuildBuilding == null || (UnityEngine.Object)this == SceneBuilder.BuildBuilding.activeBuilding;

    public MovementState MovementStateProperty
    {
        get { return movementState; }
        set
        {
            // A wall selected as part of a row ignores state changes entirely, so neither the
            // visuals nor the events change for it.
            if (isSelectedWallInRow)
            { return; }

            movementState = value;          
            if (movementState == IsometricObject.MovementState.isSelected)
            {
                // Placed and selected states keep the visuals at the default offset and show the
                // ground. Moving states use the offset from Start, hide the ground and show the
                // coloured grid.
                allVisualParts.localPosition = defaultPositionForVisualParts;
                HideMovingGrid();
                ShowGroundUnderObject();
                if (CanShowArrowsUnderBuilding())
                    ShowSelectionArrows();

                if (isBuilding && _buildingButtons != null && _buildingButtons.OK != null)
                    _buildingButtons.OK.SetEnable();
            }
            else if (movementState == IsometricObject.MovementState.isPlaced)
            {
                allVisualParts.localPosition = defaultPositionForVisualParts;
                HideMovingGrid();
                ShowGroundUnderObject();
                HideSelectionArrows();

                if (isBuilding && _buildingButtons != null && _buildingButtons.OK != null)
                    _buildingButtons.OK.SetEnable();
            }
            else if (movementState == IsometricObject.MovementState.isMovingCorrect)
            {
                allVisualParts.localPosition = selectedPositionForVisualParts;
                ShowMovingGrid(BuildingGrid.NetState.movedCorrect);
                HideGroundUnderObject();
                if (CanShowArrowsUnderBuilding())
                    ShowSelectionArrows();

                if (isBuilding && _buildingButtons != null && _buildingButtons.OK != null)
                    _buildingButtons.OK.SetEnable();
            }
            else//MovementState.isMovingWrong
            {
                allVisualParts.localPosition = selectedPositionForVisualParts;
                ShowMovingGrid(BuildingGrid.NetState.movedWrong);
                HideGroundUnderObject();
                if (CanShowArrowsUnderBuilding())
                    ShowSelectionArrows();

                // Only the wrong-position state disables OK, so the OK button is off exactly while
                // the spot is wrong. The other three states re-enable it.
                if (isBuilding && _buildingButtons != null && _buildingButtons.OK != null)
                    _buildingButtons.OK.SetDisable();
            }
            // The subclass hook runs before static listeners are told, so listeners see the
            // subclass's reactions already applied.
            MovementStateWasChanged(movementState);

            if (movementStateChangedEvent != null)
            { movementStateChangedEvent(value, this); }
        }
    }    
    protected virtual void ShowSelectionArrows()
    {
        // Created on first show only. Repeat calls while arrows exist do nothing, so the size set
        // here stays until HideSelectionArrows.
        if (_buildingArrows == null)
        {
            _buildingArrows = BuildingsPartsCollection.AddPartToBuilding(BuildingPart.Arrows, _partsTransformOfBuild) as BuildingArrows;
            if (_buildingArrows != null)
            { _buildingArrows.SetSize(size); }
        }
    }

    public virtual void HideSelectionArrows()
    {
        // Unity's bool conversion also treats a destroyed part as absent.
        if (_buildingArrows)
        {
            _buildingArrows.Free();
            _buildingArrows = null;
        }
    }

    private bool CanShowArrowsUnderBuilding()
    {
        Building building = this as Building;

        // Arrows appear only outside visiting mode, and only for intact objects that are
        // draggable.
        return !SingletonMonoBehaviour<VisitManager>.Instance.isVisiting && 
            !building.Destroyed && 
            isDraggable;
            
    }

    protected void InitializeGround()
    {
        // Ground attaches under myTransform, so Awake must have run first.
        PartGroundUnderObject newGroud = BuildingsPartsCollection.AddPartToBuilding(BuildingPart.Ground, myTransform) as PartGroundUnderObject;

        if (newGroud != null)
        {
            groundUnderBuilding = newGroud.gameObject;
            newGroud.SetSize(size);
        }
    }

    public void ShowGroundUnderObject()
    {
        if (groundUnderBuilding != null)
            groundUnderBuilding.SetActive(true);
    }

    public void HideGroundUnderObject()
    {
        if (groundUnderBuilding != null)
            groundUnderBuilding.SetActive(false);
    }

    protected void InitializeDerbis()
    {
        // Debris is created once and parented to the root transform. Scaffolding below goes under
        // the parts transform instead.
        if (_partsDerbis == null)
        {
            _partsDerbis = BuildingsPartsCollection.AddPartToBuilding(BuildingPart.Derbis, myTransform) as PartDebrisObject;
            _partsDerbis.SetSize(size);
        }
    }

    protected void HideDerbis()
    {
        if (_partsDerbis)
        {
            _partsDerbis.Free();
            _partsDerbis = null;
        }
    }

    protected void InitializeSacffold()
    {
        if (_partsSacffold == null)
        {
            _partsSacffold = BuildingsPartsCollection.AddPartToBuilding(BuildingPart.Scaffold, _partsTransformOfBuild) as PartScaffoldNearObject;
            _partsSacffold.SetSize(size);
        }
    }

    protected void HideSacffold()
    {
        if (_partsSacffold)
        {
            _partsSacffold.Free();
            _partsSacffold = null;
        }
    }

    private void ShowMovingGrid(BuildingGrid.NetState state)
    {
        // The grid is created on the first moving state, and later moves only change its net
        // state. The placed and selected states free it.
        if (_buildingGrid == null)
        {
            _buildingGrid = BuildingsPartsCollection.AddPartToBuilding(BuildingPart.Grid, _partsTransformOfBuild) as BuildingGrid;
            if (_buildingGrid != null)
            { _buildingGrid.SetSize(size); }
        }
       
        if (_buildingGrid != null)
        { _buildingGrid.NetStateProperty = state; }
    }

    private void HideMovingGrid()
    {
        if (_buildingGrid != null)
        {
            _buildingGrid.Free();
            _buildingGrid = null;
        }
    }

    /// <summary>
    /// Recolours an existing grid without creating one. This is the only way to change it while
    /// isSelectedWallInRow blocks the state setter.
    /// </summary>
    public void SetBottomNetStateForGroupedWall(BuildingGrid.NetState state)
    {
        if (_buildingGrid != null)
        { _buildingGrid.NetStateProperty = state; }
    }

      
    public void Awake()
    {
        myTransform = transform;

        if (TutorialManager.Instance != null)
        {
            // When the tutorial is at one of these building steps, all pointers and GUI are hidden
            // through the command parser as soon as such an object wakes.
            if (TutorialManager.Instance.curentCommandName == "GoldMine_Building" ||
                TutorialManager.Instance.curentCommandName == "Carpner_BuildingComplete" ||
                TutorialManager.Instance.curentCommandName == "CannonTower_Building" ||
                TutorialManager.Instance.curentCommandName == "Essense_Building" ||
                TutorialManager.Instance.curentCommandName == "TraningCenter_Building" ||
                TutorialManager.Instance.curentCommandName == "Camp_Building")
            {
                CommandWrapperManager.Instance.parseCommandLine("pointer hideall");
                CommandWrapperManager.Instance.parseCommandLine("gui hideall");
            }
        }

    }
    
    protected virtual void Start()
    {
        myTransform = transform;
        // Grid position is taken from world x and z; y is ignored. Example: an object at (10, 0,
        // 20) with size 3 gets lastPosition (10, 20) and centerPosition (11.5, 0, 21.5).
        lastPosition = new Vector2(myTransform.position.x, myTransform.position.z);

        centerPosition = new Vector3(lastPosition.x + size / 2.0f, 0, lastPosition.y + size / 2.0f);
        // Claims cells without bounds or overlap checks, so the starting position must already be
        // valid.
        TakePositionOnMapArrayImmediately((int)lastPosition.x, (int)lastPosition.y);
        defaultPositionForVisualParts = Vector3.zero;
        // Used by the moving states; placed and selected states use defaultPositionForVisualParts.
        selectedPositionForVisualParts = new Vector3(-4.7f, 6, -4.7f);
    }

    public virtual void Reposition(Vector2 _newPosition, bool saveOnServer)
    {
        if (myTransform == null)
            return;

        // Only a real move is saved. Repositioning to the same cell with saveOnServer true skips
        // the save but still raises repositionEvent.
        bool saveChangesOnServer = saveOnServer && _newPosition != lastPosition;
        // previousPosition keeps the position from before this move.
        previousPosition = lastPosition;

        Vector3 newWorldPosition = myTransform.position;
        // The z of 0 is dropped when this passes to the Vector2 event parameter, so listeners
        // receive the old (x, z) pair.
        Vector3 oldPosition = new Vector3(lastPosition.x, lastPosition.y, 0);
        newWorldPosition.x = _newPosition.x;
        newWorldPosition.z = _newPosition.y;

        lastPosition   = new Vector2(newWorldPosition.x, newWorldPosition.z);
        centerPosition = new Vector3(lastPosition.x + size / 2.0f, 0, lastPosition.y + size / 2.0f);
        // Height is forced to 0 whatever the transform had.
        newWorldPosition.y = 0;
        myTransform.position = newWorldPosition;

        if (saveChangesOnServer)
            SaveBuildingPositionOnServer();

        if (repositionEvent != null)
        { repositionEvent(lastPosition, oldPosition); }
    }

    /// <summary>
    /// Works on a copy. It frees this object's current cells, then claims the target square. If any
    /// target cell is taken, it returns false and the shared map is unchanged. Example: with size
    /// 2, x = -1 or x = MAP_SIZE_X - 1 fails before any copying.
    /// </summary>
    public bool TakePositionOnMapArray(int x, int y)
    {
        if (x + size > ConstConfig.MAP_SIZE_X || x < 0)
            return false;

        if (y + size > ConstConfig.MAP_SIZE_Z || y < 0)
            return false;

        Building[,] tmpMapArray = (Building[,])mapArray.Clone();

        ClearPositionFromMapArray(ref tmpMapArray, (int)lastPosition.x, (int)lastPosition.y);

        for (int i = x; i < x + size; i++)
            for (int j = y; j < y + size; j++)
            {
                if (tmpMapArray[i, j] == null)
                {
                    if (!isBuilding)
                        tmpMapArray[i, j] = (Building)this;
                }

                else
                    return false;
            }
        // The shared map is replaced only after every target cell was found free.
        mapArray = (Building[,])tmpMapArray.Clone();

        return true;

    }

    public void TakePositionOnMapArrayImmediately(int x, int y)
    {
        if (!isBuilding)
        {
            for (int i = x; i < x + size; i++)
                for (int j = y; j < y + size; j++)
                    mapArray[i, j] = (Building)this;
        }
    }

    /// <summary>
    /// Out-of-bounds squares are rejected first. Example: size 3 needs 0 ≤ x ≤ MAP_SIZE_X - 3.
    /// </summary>
    public bool PositionIsFree(int x, int y)
    {
        if (x + size > ConstConfig.MAP_SIZE_X || x < 0)
            return false;

        if (y + size > ConstConfig.MAP_SIZE_Z || y < 0)
            return false;

        Building[,] tmpMapArray = mapArray;

        ClearPositionFromMapArray(ref tmpMapArray, (int)lastPosition.x, (int)lastPosition.y);

        for (int i = x; i < x + size; i++)
            for (int j = y; j < y + size; j++)
            {
                if (tmpMapArray[i, j] != null)
                    return false;
            }

        return true;
    }

    /// <summary>
    /// Same test as PositionIsFree but run on a copy, leaving mapArray unchanged. Cells held by
    /// this object count as free.
    /// </summary>
    public bool PositionIsFreeWithClone(int x, int y)
    {
       
        if (x + size > ConstConfig.MAP_SIZE_X || x < 0)
            return false;

        if (y + size > ConstConfig.MAP_SIZE_Z || y < 0)
            return false;

        Building[,] tmpMapArray = (Building[,])mapArray.Clone();

        ClearPositionFromMapArray(ref tmpMapArray, (int)lastPosition.x, (int)lastPosition.y);

        for (int i = x; i < x + size; i++)
            for (int j = y; j < y + size; j++)
            {
                if (tmpMapArray[i, j] != null)
                    return false;
            }

        return true;
    }

    /// <summary>
    /// Nulls the size×size square at (x, y) in the given array without bounds checks. The overload
    /// below checks bounds and writes mapArray directly.
    /// </summary>
    public void ClearPositionFromMapArray(ref Building[,] tmpMapArray, int x, int y)
    {
        if (!isBuilding)
        {
            for (int i = x; i < x + size; i++)
                for (int j = y; j < y + size; j++)
                    tmpMapArray[i, j] = null;
        }
    }
    
    public void ClearPositionFromMapArray(int x, int y)
    {
        if (!isBuilding)
        {
            // An out-of-range corner clears nothing rather than clearing a partial square.
            if (x + size > ConstConfig.MAP_SIZE_X || x < 0)
                return;

            if (y + size > ConstConfig.MAP_SIZE_Z || y < 0)
                return;

            for (int i = x; i < x + size; i++)
                for (int j = y; j < y + size; j++)
                    mapArray[i, j] = null;

        }
    }
    
    public void Destroy()
    {
        // Unity's bool test is false once the object is destroyed, so a second call does nothing.
        if (this)
        {
            // Cells are cleared at the current transform position truncated to ints, except in the
            // wrong-moving state.
            if (movementState != MovementState.isMovingWrong)
                ClearPositionFromMapArray((int)(transform.position.x), (int)(transform.position.z));

            DestroyImmediate(gameObject);
        }
    }

    public void ActivateBuildingButtons()
    {
        // Buttons are created once. The state setter reads its OK button from here, so without
        // this call the setter leaves OK alone.
        if (_buildingButtons == null)
           _buildingButtons = BuildingsPartsCollection.AddPartToBuilding(BuildingPart.Buttons, _partsTransformOfBuild) as BuildingButtons;
    }

    public void DeactivateBuildingButtons()
    {
        if (_buildingButtons != null)
        {
            _buildingButtons.Free();
            _buildingButtons = null;
        }
    }

    /// <summary>
    /// Empty hook for subclasses. Reposition calls it only when saving was requested and the
    /// position changed.
    /// </summary>
    public virtual void SaveBuildingPositionOnServer()
    {
    }

    /// <summary>
    /// Empty hook, called on each accepted state change before movementStateChangedEvent fires.
    /// </summary>
    public virtual void MovementStateWasChanged(MovementState _ms)
    {
    }
}
