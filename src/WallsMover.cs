/*
 * Holds one selected row of walls as children of this object's transform, so the row is moved and
 * rotated through this transform and the walls' local positions. LoadNewRow fills the walls array
 * and records each wall's starting position. Reposition and RotateWall then move the group, test
 * every wall's cell, and mark the row correct or wrong. SavePositionsOnArray commits a free
 * placement, PlaceOnLastCorrectPosition snaps the walls back to their recorded positions, and both
 * send the positions to the server, while ForgetRow releases the walls where they stand. The two
 * arrays share indexes, and every loop stops at the first null slot.
 */
using System.Collections.Generic;
using P31RestKit;
using UnityEngine;

public class WallsMover : MonoBehaviour {
    [HideInInspector]
    public bool lastPositionWasFree = false;

    [HideInInspector]
    public IsometricObject lastSelectedWall;
    /// <summary>
    /// Row members from index 0 with no gaps; the first null marks the end of the row. Awake
    /// replaces this with a fresh 40-slot array.
    /// </summary>
    public Wall[] walls = new Wall[40];

    private Transform myTransform;
    private Wall firstWall;
    private Vector3 lastFreePosition;
    /// <summary>
    /// Negated local position of the selected wall when it becomes the pivot; added to the other
    /// walls' world positions so they keep their places after the parent jumps onto the selected
    /// wall. It is zero once the selected wall sits at the local origin.
    /// </summary>
    private Vector3 centerWallOffset;
    /// <summary>
    /// Position each wall last held in a free placement, at the same index as in walls;
    /// PlaceOnLastCorrectPosition returns the walls here.
    /// </summary>
    private Vector3 [] lastCorrectPositions = new Vector3[40];

    public static WallsMover Instance;
    
    /// <summary>
    /// Centres of the walls with the smallest and the largest x + z, used as the two ends of the
    /// row when placing the arrows.
    /// </summary>
    private Vector3 startPoint;
    private Vector3 endPoint;
    private Vector3 centralPoint;
    [SerializeField]
    private GameObject arrowsPrefab;
    private GroundArrows arrows;
    private bool needUpdateNeighbor = false;

    /// <summary>
    /// Rotation count in 0..3; on even values RotateWall also reflects the row through the selected
    /// wall.
    /// </summary>
    private int rotateNum;

    #region Setup

    public void Awake() {
        Instance = this;
        myTransform = transform;
        lastFreePosition = new Vector3(0, 0, 0);
        centerWallOffset = new Vector3(0, 0, 0);
        walls = new Wall[40];
        lastCorrectPositions = new Vector3[40];
        lastPositionWasFree = false;
        lastSelectedWall = null;
        // Created once and reused for every row; it starts hidden.
        arrows = (Instantiate(arrowsPrefab) as GameObject).GetComponent<GroundArrows>();
        arrows.gameObject.SetActive(false);
    }

    #endregion

    #region Movement

    /// <summary>
    /// Moves the whole row so the selected wall's pivot lands on newPosition and returns whether
    /// every wall's cell is free; the result is also kept in lastPositionWasFree.
    /// </summary>
    public bool Reposition(Vector3 newPosition, Vector3 currentWallPosition) {
        // Re-pivots the group on the selected wall. With an unrotated, unscaled mover, a selected
        // local position of (2,0,0) gives centerWallOffset (-2,0,0), which the loop below adds to
        // every other wall. On later calls the selected local position is already zero, so the
        // offset is zero.
        if (lastSelectedWall != null) {
            myTransform.position = lastSelectedWall.myTransform.position;
            centerWallOffset = new Vector3(0, 0, 0) - lastSelectedWall.myTransform.localPosition;
            lastSelectedWall.myTransform.localPosition = new Vector3(0, 0, 0);
        }

        myTransform.position = newPosition;

        var checkIfFreePosition = true;
        // A wall's cell is its world x and z truncated toward zero, so (3.7, 0, 5.2) checks cell
        // (3,5). After the first blocked cell the remaining walls are still moved but no longer
        // tested.
        for (int i = 0; i < walls.Length; ++i) {
            if (walls[i] == null) {
                break;
            }

            walls[i].buildingVisuals.SetSelectedTexturesAnimation(true);
            if (walls[i] != lastSelectedWall) {
                walls[i].myTransform.position += centerWallOffset;
            }
            if (checkIfFreePosition) {
                if (!walls[i].PositionIsFree((int)walls[i].myTransform.position.x, (int)walls[i].myTransform.position.z)) {
                    checkIfFreePosition = false;
                }
            }
        }
        lastPositionWasFree = checkIfFreePosition;
        for (int i = 0; i < walls.Length; ++i) {
            if (walls[i] == null) {
                break;
            }

            walls[i].HideSelectionArrows();
            if (lastPositionWasFree) {
                walls[i].SetBottomNetStateForGroupedWall(BuildingGrid.NetState.movedCorrect);
            }
            else {
                walls[i].SetBottomNetStateForGroupedWall(BuildingGrid.NetState.movedWrong);
            }

            // The visual parts are shifted 91 units against the camera's forward direction, the
            // same shift LoadNewRow applies.
            walls[i].allVisualParts.localPosition = -CameraManager.Instance.forward * 91f;
        }

        return checkIfFreePosition;
    }

    /// <summary>
    /// Turns the row a quarter turn around the selected wall by combining two reflections, then
    /// tests the cells and either commits the row or marks it wrong. Does nothing without a
    /// selected wall.
    /// </summary>
    public void RotateWall() {
        if (lastSelectedWall == null)
            return;

        rotateNum += 1;
        rotateNum = rotateNum % 4;

        myTransform.position = lastSelectedWall.myTransform.position;
        centerWallOffset = new Vector3(0, 0, 0) - lastSelectedWall.myTransform.localPosition;
        lastSelectedWall.myTransform.localPosition = new Vector3(0, 0, 0);

        bool checkIfFreePosition = true;        
        for (int i = 0; i < walls.Length; ++i) {
            if (walls[i] == null) {
                break;
            }

            // Mirroring alone swaps local x and z; on every second step the wall is first
            // reflected through the selected wall. With a zero offset, a wall at local (1,0,0)
            // goes to (0,0,1), (-1,0,0), (0,0,-1) and back to (1,0,0) after four calls.
            if (rotateNum % 2 == 0)
                RotateInvert(walls[i]);
            RotateMirror(walls[i]);

            // The corner search restarts from the first wall. Centres are half of firstWall.size
            // along x and z from each wall's position, using that one size for every wall.
            if (i == 0) {
                startPoint = endPoint = walls[0].myTransform.position + new Vector3(0.5f, 0, 0.5f) * firstWall.size;
            }

            if (!walls[i].PositionIsFree((int)walls[i].myTransform.position.x, (int)walls[i].myTransform.position.z))
                checkIfFreePosition = false;

            var wallCenterPosition = walls[i].myTransform.position + new Vector3(0.5f, 0, 0.5f) * firstWall.size;
            if (wallCenterPosition.x + wallCenterPosition.z < startPoint.x + startPoint.z) {
                startPoint = wallCenterPosition;
            }
            else if (wallCenterPosition.x + wallCenterPosition.z > endPoint.x + endPoint.z) {
                endPoint = wallCenterPosition;
            }
        }
        lastPositionWasFree = checkIfFreePosition;
        for (int i = 0; i < walls.Length; ++i) {
            if (walls[i] == null) {
                break;
            }

            // In a free placement each wall is placed and its ground outline redrawn before
            // SavePositionsOnArray snaps and saves the whole row.
            if (lastPositionWasFree) {
                walls[i].SetBottomNetStateForGroupedWall(BuildingGrid.NetState.movedCorrect);
                GroundOutlineController.Instance.RecalculateTexture(walls[i]);
                walls[i].PlaceWall(true);
            }
            else {
                walls[i].SetBottomNetStateForGroupedWall(BuildingGrid.NetState.movedWrong);
            }
        }
        if (lastPositionWasFree) {
            SavePositionsOnArray();
        }
        else {
            // On a blocked rotation every wall's side is set from the row's direction and the wall
            // with the largest x + z gets NoneSide; this runs only with at least two walls in the
            // row.
            Wall rightSideWall = null;
            if (walls.Length > 1 && walls[0] != null && walls[1] != null) {
                // Equal x on the first two walls means the row runs along z, so walls take the
                // right side; otherwise they take the left side.
                var newSide = walls[0].myTransform.position.x == walls[1].myTransform.position.x ? Wall.Type.RightSide : Wall.Type.LeftSide;
                for (int i = 0; i < walls.Length; ++i) {
                    if (walls[i] == null) {
                        break;
                    }
                    if (rightSideWall == null ||
                        walls[i].myTransform.position.z + walls[i].myTransform.position.x > rightSideWall.myTransform.position.x + rightSideWall.myTransform.position.z
                    ) {
                        rightSideWall = walls[i];
                    }

                    walls[i].SetSide(newSide);
                }

                if (rightSideWall)
                    rightSideWall.SetSide(Wall.Type.NoneSide);
            }
        }
        // Arrows are shown for the new corner points whether or not the rotation was free.
        UpdateArrows();
    }

    /// <summary>
    /// Adds the pending offset, then swaps local x and z, reflecting the wall across the diagonal
    /// through the selected wall; the selected wall itself stays put.
    /// </summary>
    private void RotateMirror(Wall wall) {
        if(wall != lastSelectedWall) {
            wall.myTransform.position += centerWallOffset;
            var newLocalPos = wall.myTransform.localPosition;
            newLocalPos.x = wall.myTransform.localPosition.z;
            newLocalPos.z = wall.myTransform.localPosition.x;
            wall.myTransform.localPosition = newLocalPos;
        }
    }

    /// <summary>
    /// Reflects the wall through the selected wall's world position: pos + 2 * (selected - pos)
    /// equals 2 * selected - pos.
    /// </summary>
    private void RotateInvert(Wall wall) {
        if (wall != lastSelectedWall) {
            wall.myTransform.position += centerWallOffset;
            Vector3 mul = lastSelectedWall.myTransform.position - wall.myTransform.position;
            wall.myTransform.position += 2.0f * mul;
            // RotateMirror adds the offset again, so it is taken back out here.
            wall.myTransform.position -= centerWallOffset;
        }
    }

    #endregion

    #region Sorting

    /// <summary>
    /// Makes listOfWalls the current row: the previous row is released, the rotation count resets,
    /// and each wall is parented here, marked correct and recorded as its last correct position.
    /// listOfWalls must hold at least one and at most 40 walls, the size of both arrays.
    /// </summary>
    public void LoadNewRow(List<Wall> listOfWalls, Wall _firstWall) {
        rotateNum = 0;
        needUpdateNeighbor = true;
        ForgetRow();

        firstWall = _firstWall;
        myTransform.position = firstWall.myTransform.position;
        lastFreePosition = firstWall.myTransform.position;

        // A later wall replaces the start or the end only when its x + z is strictly beyond it.
        startPoint = endPoint = listOfWalls[0].centerPosition;
        for (int i = 0; i < listOfWalls.Count; ++i) {
            // find corner points
            var wallCenterPosition = listOfWalls[i].centerPosition;
            if (wallCenterPosition.x + wallCenterPosition.z < startPoint.x + startPoint.z) {
                startPoint = wallCenterPosition;
            }
            else if (wallCenterPosition.x + wallCenterPosition.z > endPoint.x + endPoint.z) {
                endPoint = wallCenterPosition;
            }

            listOfWalls[i].isSelectedWallInRow = true;
            walls[i] = listOfWalls[i];
            walls[i].myTransform.parent = myTransform;
            walls[i].SetBottomNetStateForGroupedWall(BuildingGrid.NetState.movedCorrect);
            lastCorrectPositions[i] = walls[i].myTransform.position;
            walls[i].allVisualParts.localPosition = -CameraManager.Instance.forward * 91f;
            walls[i].buildingVisuals.SetSelectedTexturesAnimation(true);
        }
        // Placing starts only after every wall has been added to the row.
        for (int i = 0; i < listOfWalls.Count; ++i) {
            listOfWalls[i].PlaceWall(true);
        }

        UpdateArrows();
    }

    /// <summary>
    /// Places four arrows: one a cell size past each end of the row and one on each side of its
    /// middle. With size 1, start (0.5,0,0.5) and end (2.5,0,0.5), the step is (1,0,0), the side
    /// offset (0,0,1), and the else branch passes (1.5,0,-0.5), (1.5,0,1.5), (3.5,0,0.5) and
    /// (-0.5,0,0.5).
    /// </summary>
    private void UpdateArrows() {
        centralPoint = (startPoint + endPoint) / 2;

        var fullOffsetVector = endPoint - startPoint;
        fullOffsetVector.y = 0;
        // Normalises by the larger of x and z, giving a unit step along the row. For a row 3 cells
        // along x, (3,0,0) becomes (1,0,0). A single-wall row has a zero vector here, and it is
        // left unscaled.
        var maxComponent = Mathf.Max(fullOffsetVector.x, fullOffsetVector.z);
        if (maxComponent != 0)
            fullOffsetVector /= maxComponent;
        var fullOffsetVectorCells = fullOffsetVector * firstWall.size;
        // Swapping x and z turns the step along the row into a step across it.
        var centerOffsetVectorCells = new Vector3(fullOffsetVectorCells.z, 0, fullOffsetVectorCells.x);
        if (fullOffsetVector.x == 0) {
            arrows.ShowArrows(startPoint - fullOffsetVectorCells, endPoint + fullOffsetVectorCells, centralPoint + centerOffsetVectorCells, centralPoint - centerOffsetVectorCells);
        }
        else {
            arrows.ShowArrows(centralPoint - centerOffsetVectorCells, centralPoint + centerOffsetVectorCells, endPoint + fullOffsetVectorCells, startPoint - fullOffsetVectorCells);
        }
        // Parenting the arrows to the first wall keeps them with it as the row moves.
        arrows.myTransform.parent = firstWall.myTransform;
        firstWall.HideSelectionArrows();
    }

    /// <summary>
    /// Commits the row where it stands: each wall snaps to its truncated cell, takes that cell in
    /// the map, and its new position becomes its last correct one. The row stays selected, and the
    /// walls go to the server only if there is at least one.
    /// </summary>
    public void SavePositionsOnArray() {
        Log.Simple("Save");
        lastFreePosition = myTransform.position;
        var wallsForServer = new Wall[40];
        for (int i = 0; i < walls.Length; ++ i) {
            if (walls[i] == null)
                break;

            var pos = new Vector2((int)walls[i].myTransform.position.x, (int)walls[i].myTransform.position.z);
            walls[i].Reposition(pos, false);
            walls[i].TakePositionOnMapArrayImmediately((int)pos.x, (int)pos.y);
            lastCorrectPositions[i] = walls[i].myTransform.position;
            walls[i].PlaceWall(true);
            GroundOutlineController.Instance.RecalculateTexture(walls[i]);
            wallsForServer[i] = walls[i];
        }

        if (wallsForServer[0] != null) {
            SaveWallsOnServer(wallsForServer);
        }
    }

    private void UpdateSorting() {

    }

    /// <summary>
    /// Returns every wall to its recorded position, resets its net state and selection, and
    /// unparents it, which ends the row; the restored positions are then sent to the server.
    /// </summary>
    public void PlaceOnLastCorrectPosition() {
        var wallsForServer = new Wall[40];
        for (int i = 0; i < walls.Length; ++i) {
            if (walls[i] == null)
                break;

            var pos = new Vector2((int)lastCorrectPositions[i].x, (int)lastCorrectPositions[i].z);
            walls[i].Reposition(pos, false);
            walls[i].TakePositionOnMapArrayImmediately((int)pos.x, (int)pos.y);
            walls[i].SetBottomNetStateForGroupedWall(BuildingGrid.NetState.normal);
            walls[i].isSelectedWallInRow = false;
            walls[i].myTransform.parent = null;
            walls[i].MovementStateProperty = IsometricObject.MovementState.isPlaced;
            walls[i].PlaceWall(true);
            walls[i].buildingVisuals.SetSelectedTexturesAnimation(false);
            wallsForServer[i] = walls[i];
            walls[i] = null;
        }

        if (arrows)
            arrows.gameObject.SetActive(false);

        lastPositionWasFree = true;

        if (wallsForServer[0] != null) {
            SaveWallsOnServer(wallsForServer);
        }
    }

	/// <summary>
	/// Sends a shallow copy of the array, so later changes to the passed array's slots do not alter
	/// what was sent.
	/// </summary>
	public void SaveWallsOnServer(Wall[] walls) {
		SingletonMonoBehaviour<ClientServerManager>.Instance.MoveWalls((Wall[])walls.Clone(), (int errorId) => {
		});
	}

    /// <summary>
    /// Releases the row without moving any wall: each is unparented, marked placed and stops its
    /// selection animation, and its slot is cleared. Net states are left as they are.
    /// </summary>
    public void ForgetRow() {
        for (int i = 0; i < walls.Length; ++i) {
            if (walls[i] == null) {
                break;
            }

            walls[i].isSelectedWallInRow = false;
            walls[i].myTransform.parent = null;
            walls[i].MovementStateProperty = IsometricObject.MovementState.isPlaced;
            walls[i].buildingVisuals.SetSelectedTexturesAnimation(false);
            walls[i] = null;
        }

        if (arrows)
            arrows.gameObject.SetActive(false);
    }

    #endregion
}
