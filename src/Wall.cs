/*
 * A wall segment that joins visually and for pathfinding with neighbouring walls on the map grid.
 * UpdateWallsAtPosition checks the four adjacent mapArray cells, picks a Type from the neighbours
 * at +x and +z, applies matching UVs through SetSide and, in battle, switches OffMeshLinks through
 * UpdateWallLinks; with updateChild it also re-runs placement once on each adjacent wall.
 * Placement is redone after start, movement, repositioning, upgrade and destruction. Link costs
 * come from costInLevels by level and shrink as health drops.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Wall : Building
{
    /// <summary>
    /// Backing field for type; the property setter also toggles the two link managers.
    /// </summary>
    private Type _type;
    private IsometricObject.MovementState previousState;
    /// <summary>
    /// Read once in Awake; it chooses which obstacle object is shown and whether links are updated.
    /// </summary>
    private bool isBattle;

    [SerializeField] private GameObject obstacleNormal;
    [SerializeField] private GameObject obstacleWar;

    [SerializeField] private LinksManager rightLinkManager;
    [SerializeField] private LinksManager leftLinkManager;
    [SerializeField] private OffMeshLink rightMeshLink;
    [SerializeField] private OffMeshLink leftMeshLink;
    [SerializeField] private OffMeshLink forwardCrossMeshLink;
    [SerializeField] private OffMeshLink rightCrossMeshLink;

    /// <summary>
    /// Path cost per level, indexed by level minus one and clamped to the table; it needs at least
    /// one entry.
    /// </summary>
    [SerializeField] private float[] costInLevels;
    /// <summary>
    /// Counts of same-row walls along x (both directions) and along z, each from 0 to 2, reset on
    /// every update.
    /// </summary>
    public int neighborLeftCount;
    public int neighborRightCount;

    /// <summary>
    /// Static across all walls: the wall that most recently showed its title.
    /// </summary>
    private static Wall _prevSelectedWall = null;

    #region define
    public static event Action<Vector3> wallDestroyEvent;

    public enum Type
    {
        NoneSide,
        LeftSide,
        RightSide,
        TwoSide
    }

    public Type type {
        get {
            return _type;
        }
        private set {
            // Each Type enables a fixed set of link managers: RightSide only the right one,
            // LeftSide only the left one, TwoSide both and NoneSide neither. DetectLinks consults
            // only the active ones.
            switch (value)
            {
                case Type.NoneSide:         
                    rightLinkManager.gameObject.SetActive(false);
                    leftLinkManager.gameObject.SetActive(false);
                    break;
                case Type.RightSide:
                    rightLinkManager.gameObject.SetActive(true);
                    leftLinkManager.gameObject.SetActive(false);
                    break;
                case Type.LeftSide:
                    rightLinkManager.gameObject.SetActive(false);
                    leftLinkManager.gameObject.SetActive(true);
                    break;
                case Type.TwoSide:
                    rightLinkManager.gameObject.SetActive(true);
                    leftLinkManager.gameObject.SetActive(true);
                    break;
            }
            _type = value;
        }
    }

    #endregion
    private void Awake()
    {
        base.Awake();

        // Setting the type first leaves both link managers inactive until placement runs.
        type = Type.NoneSide;
        isBattle = GameManagers.Instance.isBattle;
        obstacleNormal.SetActive(!isBattle);
        obstacleWar.SetActive(isBattle);
    }

    private void Start()
    {
        LoadStaticData(typeId);
        base.Start();
        if (isBeingBuild)
        {
            ShowBuildingProcessTexture();
        }
        SetSide(Type.NoneSide);

        // Yielding null moves placement to the next frame, after Start has run on objects that
        // started this frame; EStart then places the wall and sets its link costs.
        StartCoroutine(EStart());
    }

    IEnumerator EStart()
    {
        yield return null;
        PlaceWall(true);

        SetWallMovementCost();
    }

    protected override void UpdateBounds() {
        // Square footprint of size by 1 by size, centred on centerPosition.
        _bounds = new Bounds(centerPosition, new Vector3(size, 1, size));
    }

    private new void LoadStaticData(int typeIp)
    {
        var buildingInfo = StaticData.Instance.GetBuildingDataForId(typeId);

        if (buildingInfo != null)
        {
            LoadStaticData(buildingInfo);
        }
        else
        {
            // With no data for typeId, nothing is loaded and only a yellow log is written.
            Log.Simple("There is no static data for this typeId", "color=yellow");
        }
    }

    public override void MovementStateWasChanged(MovementState ms)
    {

        // Outside a selected row, leaving the selected state refreshes the neighbours through
        // PlaceWall(true) and then resets this wall to NoneSide, and placing refreshes too. Inside
        // a row, only the side is reset.
        if (!isSelectedWallInRow)
        {
            if (previousState == MovementState.isSelected && ms != MovementState.isSelected)
            {
                PlaceWall(true);
                SetSide(Type.NoneSide);
            }

            if (ms == MovementState.isPlaced)
            {
                PlaceWall(true);
            }
        }
        else
        {
            if (previousState == MovementState.isSelected && ms != MovementState.isSelected)
            {
                SetSide(Type.NoneSide);
            }
        }

        base.MovementStateWasChanged(ms);
        // Stored after the base call so the next change is compared with this state.
        previousState = ms;
    }

    protected override void AddBuildingTitle()
    {
    // Hides the wall that showed a title before, so walls using this path show one title at a
    // time.
    if (_prevSelectedWall != null && _prevSelectedWall != this) {
      _prevSelectedWall.HideTitle();
    }

        base.AddBuildingTitle();
        _prevSelectedWall = this;
    }

    public void PlaceWall(bool updateChild)
    {
        // The position is truncated to a grid cell, so x 4.7 maps to cell 4; the title is hidden
        // after every placement.
        var posX = (int) myTransform.position.x;
        var posY = (int) myTransform.position.z;
        UpdateWallsAtPosition(posX, posY, updateChild);

    HideTitle();
    }

    /// <summary>
    /// Обновление тайловой карты и текстур вокруг существуещего забора.
    /// Типы текстур - NoneSide, TwoSide, RightSide, LeftSide
    /// </summary>
    public void UpdateWallsAtPosition(int posX, int posY, bool updateChild)
    {
        // Skipped for the wall currently active in SceneBuilder.BuildBuilding.
        if (SceneBuilder.BuildBuilding.activeBuilding != this)
        {
            // A neighbour at +x adds 2 and one at +z adds 1, and the sum is cast to Type: +x only
            // gives RightSide, +z only LeftSide, both TwoSide and none NoneSide. A neighbour
            // counts only when its isSelectedWallInRow matches this wall's.
            var value = 0;
            neighborLeftCount = 0;
            neighborRightCount = 0;

            //Check LEFT building
            if (posX < ConstConfig.MAP_SIZE_X - 1 && mapArray[posX + 1, posY] != null && mapArray[posX + 1, posY] is Wall)
            {
                if (isSelectedWallInRow == mapArray[posX + 1, posY].isSelectedWallInRow) {
                    neighborLeftCount++;
                    value += 2;
                }

                // Neighbours are updated with updateChild false, which keeps the refresh to one
                // ring and stops the recursion.
                if (updateChild)
                {
                    ((mapArray[posX + 1, posY]) as Wall).PlaceWall(false);
                }
            }

            //Check RIGHT building
            if (posY < ConstConfig.MAP_SIZE_Z - 1 && mapArray[posX, posY + 1] != null && mapArray[posX, posY + 1] is Wall)
            {
                if (isSelectedWallInRow == mapArray[posX, posY + 1].isSelectedWallInRow) {
                    neighborRightCount++;
                    value++;
                }

                if (updateChild)
                {
                    ((mapArray[posX, posY + 1]) as Wall).PlaceWall(false);
                }
            }

            // Only the +x and +z neighbours set the texture; the -x and -z checks below add only
            // to the counts.
            SetSide((Type) value); //Set Us texture
            //Check LEFT building
            if (posX > 0 && mapArray[posX - 1, posY] != null && mapArray[posX - 1, posY] is Wall)
            {
                if (isSelectedWallInRow == mapArray[posX - 1, posY].isSelectedWallInRow) {
                    neighborLeftCount++;
                }

                if (updateChild)
                {
                    ((Wall)mapArray[posX - 1, posY]).PlaceWall(false);
                }
            }
            //Check RIGHT building
            if (posY > 0 && mapArray[posX, posY - 1] != null && mapArray[posX, posY - 1] is Wall)
            {
                if (isSelectedWallInRow == mapArray[posX, posY - 1].isSelectedWallInRow) {
                    neighborRightCount++;
                }

                if (updateChild)
                {
                    ((Wall)mapArray[posX, posY - 1]).PlaceWall(false);
                }
            }

            // Links use both counts, which include neighbours on either side of each axis.
            if (isBattle)
                UpdateWallLinks((Type) value, neighborLeftCount, neighborRightCount);
        }
    }

    /// <summary>
    /// Установить одну из 4 текстур в зависимости от значения
    /// 0 - NoneSide
    /// 1 - LeftSide
    /// 2 - RightSide
    /// 3 - TwoSide
    /// </summary>
    public void SetSide(Type type)
    {
        // The type is set before the visuals check, so the link managers update even without a
        // level texture. Each case picks one quarter of the texture by its UV offset, with 0.5
        // tiling.
        this.type = type;
        if (buildingVisuals == null || buildingVisuals.currentLevelTexture == null)
        {
            return;
        }

        switch (type)
        {
            case Type.NoneSide:
                (buildingVisuals.currentLevelTexture as BuildingLevelTextureWall).meshFilter.mesh.uv =
                    UpdateMesh(new Vector2(0f, 0.5f), new Vector2(0.5f, 0.5f));
                break;
            case Type.TwoSide:
                (buildingVisuals.currentLevelTexture as BuildingLevelTextureWall).meshFilter.mesh.uv =
                    UpdateMesh(new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f));
                break;
            case Type.RightSide:
                (buildingVisuals.currentLevelTexture as BuildingLevelTextureWall).meshFilter.mesh.uv =
                    UpdateMesh(new Vector2(0.5f, 0.0f), new Vector2(0.5f, 0.5f));
                break;
            case Type.LeftSide:
                (buildingVisuals.currentLevelTexture as BuildingLevelTextureWall).meshFilter.mesh.uv =
                    UpdateMesh(new Vector2(0.0f, 0.0f), new Vector2(0.5f, 0.5f));
                break;
        }
    }

    /// <summary>
    /// Enable links from current side
    /// </summary>
    private void UpdateWallLinks(Type type, int neighborLeftCount, int neighborRightCount)
    {
        // The product is non-zero only when there are same-row neighbours along both axes, and 4
        // means two on each axis. Example: counts 1 and 2 give 2, so the straight links go off,
        // the right cross link comes on and the forward cross link stays off. Otherwise the type
        // decides: LeftSide enables only the left link, and TwoSide or NoneSide the forward cross
        // link.
        var value = neighborLeftCount * neighborRightCount;
        if (value != 0)
        {
            leftMeshLink.gameObject.SetActive(false);
            rightMeshLink.gameObject.SetActive(false);
            forwardCrossMeshLink.gameObject.SetActive(value == 4);
            rightCrossMeshLink.gameObject.SetActive(true);
        }
        else
        {
            leftMeshLink.gameObject.SetActive(type == Type.LeftSide);
            rightMeshLink.gameObject.SetActive(type == Type.RightSide);
            forwardCrossMeshLink.gameObject.SetActive(type == Type.TwoSide || type == Type.NoneSide);
            rightCrossMeshLink.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Update mesh UV to define texture
    /// </summary>
    private Vector2[] UpdateMesh(Vector2 uvOffset, Vector2 uvTilling)
    {
        // Corners are the offset, the offset plus tiling, the offset plus x tiling and the offset
        // plus y tiling: offset (0.5, 0) with tiling 0.5 gives (0.5, 0), (1, 0.5), (1, 0) and
        // (0.5, 0.5). The mesh must have four vertices in that order.
        var uvs = new Vector2[4];
        uvs[0] = uvOffset;
        uvs[1] = uvTilling + uvOffset;
        uvs[2] = new Vector2(uvTilling.x, 0) + uvOffset;
        uvs[3] = new Vector2(0, uvTilling.y) + uvOffset;
        return uvs;
    }

    public override void Reposition(Vector2 _newPosition, bool saveOnServer)
    {
        base.Reposition(_newPosition, saveOnServer);     
        // PlaceWall runs after the base move and reads the wall's position at that point.
        PlaceWall(true);
    }

    public float DetectLinks(Vector3 position)
    {
        // The right manager is asked first, and the first active manager whose OnLinks succeeds
        // wins. Otherwise the result is the last value OnLinks wrote, or 0 when both managers are
        // inactive.
        float priorityLink = 0f;
        if (rightLinkManager.gameObject.activeSelf && rightLinkManager.OnLinks(position, out priorityLink))
        {
            return priorityLink;
        }

        if (leftLinkManager.gameObject.activeSelf && leftLinkManager.OnLinks(position, out priorityLink))
        {
            return priorityLink;
        }

        return priorityLink;
    }

    public void SelectRow()
    {
    WallsMover.Instance.LoadNewRow(SceneBuilder.Instance.GetWallRow(myTransform.position), this);
    }

    public void RotateRowButton()
    {
        WallsMover.Instance.RotateWall();
    }

    public void UpgradeRowButton(NetworkButton upgradeRowButton)
    {
        WallsUpgrader.Instance.UpgradeRow(upgradeRowButton);
    }

    public void SetWallMovementCost()
    {
        // Level minus one is clamped to the table: level 5 with three entries uses index 2, and
        // level 0 uses index 0. All four links get the same cost.
        int addingLevel = level - 1;
        if (addingLevel +1 > costInLevels.Length)
        {
            addingLevel = costInLevels.Length -1;
        }

        if (addingLevel < 0)
        {
            addingLevel = 0;
        }

        rightMeshLink.costOverride = costInLevels[addingLevel];   
        leftMeshLink.costOverride = costInLevels[addingLevel];
        rightCrossMeshLink.costOverride = costInLevels[addingLevel];
        forwardCrossMeshLink.costOverride = costInLevels[addingLevel];
    }

    public override void DestroyedInWar()
    {
        // The position is saved before Destroy, and the cell is cleared before PlaceWall(true) so
        // neighbours recompute without this wall; the event then gets the saved position.
        var explodedWallPos = myTransform.position;
        ClearPositionFromMapArray((int)myTransform.position.x, (int)myTransform.position.z);
        PlaceWall(true);
        Destroy();
        if (wallDestroyEvent != null)
        {
			wallDestroyEvent(explodedWallPos);
        }
    }

    public override void FinishUpgrade()
    {
        base.FinishUpgrade();
        // Re-runs placement so the side UVs are applied to whatever level texture is current after
        // the upgrade.
        PlaceWall(true);
    }

    public override void GotHit(DamageData hit)
    {
        base.GotHit(hit);
        if (rightMeshLink && leftMeshLink && rightCrossMeshLink && forwardCrossMeshLink)
        {
            // Indexed by level - 1 and clamped to the table, like SetWallMovementCost. Full health gives
            // half of the way from 1 to the level cost.
            var cost = Mathf.Lerp(1, costInLevels[Mathf.Clamp(level - 1, 0, costInLevels.Length - 1)], (health / totalHealth) * 0.5f);
            // A health ratio of 0.5 with a level cost of 10 gives t 0.25 and a cost of 3.25; zero
            // health gives 1.
            forwardCrossMeshLink.costOverride =  rightCrossMeshLink.costOverride =  leftMeshLink.costOverride =  rightMeshLink.costOverride = cost;
        }
    }

    public override void OnCancelled()
    {
        base.OnCancelled();

    // Hides the title of the previously titled wall when it is a different wall.
    if (_prevSelectedWall != null && _prevSelectedWall != this) {
      _prevSelectedWall.HideTitle();
    }

    }
}
