/*
 * Manages the single building preview the player is currently placing. Each start method first
 * resets any existing preview. It then asks SceneBuilder for an object at the screen-centre ground
 * point, moves it to a free cell nearby, and marks it selected while marking the previous preview
 * as placed. ApplyBuild passes the preview's type and cell to SceneBuilder.TryCreatingBuilding,
 * and the callback resets the preview. For walls, a successful result immediately starts another
 * wall next to the last one. The fields activeBuilding, typeID, lastPos and prevBuiltBuilding
 * carry state between these calls.
 */
using System;
using UnityEngine;

public class BuildBuilder
{   
    /// <summary>
    /// Used by ApplyBuild's final branch. Both StartBuilding overloads set it, but
    /// StartBuildNextWall does not.
    /// </summary>
    private Building.Type activeBuildingType;
    private IsometricObject _prevBuiltBuilding;

    /// <summary>
    /// Raised by Reset before the preview is destroyed, with the preview and whether the build was
    /// applied.
    /// </summary>
    public static event Action<IsometricObject, bool> tmpBuildingResetEvent;
    public Building activeBuilding { get; set; }
    public int typeID { get; private set; }

    public bool buildingIsBeingCreated
    {
        get { return activeBuilding != null; }
    }

    public IsometricObject prevBuiltBuilding
    {
        get
        {
            return _prevBuiltBuilding;
        }
        set
        {
            _prevBuiltBuilding = value;
        }
    }

    private SceneBuilder builder
    {
        get { return SceneBuilder.Instance; }
    }

    /// <summary>
    /// Ends the current preview. Listeners are told first, then the object is destroyed and
    /// cancelled, and typeID becomes -1. It is called with false when a new preview starts, and
    /// with the TryCreatingBuilding result from the callbacks.
    /// </summary>
    public void Reset(bool isApply)
    {
        if (activeBuilding != null)
        {
            if (tmpBuildingResetEvent != null)
            {
                tmpBuildingResetEvent(activeBuilding, isApply);
            }
            activeBuilding.Destroy();
            activeBuilding.OnCancelled();
        }
        activeBuilding = null;
        typeID = -1;
    }

    /// <summary>
    /// Starts a plain building preview. Unlike the two-argument overload, it always selects the
    /// preview and never flags a blocked cell.
    /// </summary>
    public void StartBuilding(int typeID)
    {
        Reset(false);
        activeBuildingType = Building.Type.Building;
        this.typeID = typeID;
        activeBuilding = builder.BuildIsometricObject(0, typeID, SetBasePosition(), activeBuildingType, -1);
        activeBuilding.ActivateBuildingButtons();
        activeBuilding.Reposition(SetSpawnPosition(), true);
        activeBuilding.MovementStateProperty = IsometricObject.MovementState.isSelected;
        DeselectPrevBuilding(activeBuilding);
    }

    public void StartBuilding(int typeID, Building.Type type)
    {
        Reset(false);
        this.typeID = typeID;
        activeBuildingType = type;
        activeBuilding = builder.BuildIsometricObject(0, typeID, SetBasePosition(), type, -1);
        // Only obstacles are made draggable here.
        if (type == Building.Type.Obstacle)
        {
            activeBuilding.isDraggable = true;
        }
        activeBuilding.ActivateBuildingButtons();
        activeBuilding.Reposition(SetSpawnPosition(), true);
        // The preview is selected only when a TutorialManager instance exists and no tutorial is
        // running; otherwise it keeps its current state.
        if (SingletonMonoBehaviour<TutorialManager>.Instance && !SingletonMonoBehaviour<TutorialManager>.Instance.isTutorial())
        {
            activeBuilding.MovementStateProperty = IsometricObject.MovementState.isSelected;
        }
        // SetSpawnPosition can fall back to an occupied cell. If so, the preview is put in the
        // wrong-position state, based on its position truncated to integer cells.
        if (!activeBuilding.PositionIsFree((int)activeBuilding.transform.position.x, (int)activeBuilding.transform.position.z))
        {
            activeBuilding.MovementStateProperty = IsometricObject.MovementState.isMovingWrong;
        }
        DeselectPrevBuilding(activeBuilding);
    }

    /// <summary>
    /// Picks the cell that continues the wall line, in this order: +x if there is a wall at -x and
    /// +x is free; +z if there is a wall at -z and +z is free; -x if there is a wall at +x and -x
    /// is free; -z if there is a wall at +z and -z is free; otherwise +x. Example: the last wall is
    /// at (5,7), there is a wall at (4,7) and none at (6,7), so the new wall goes to (6,7).
    /// </summary>
    public void StartBuildNextWall(Vector3 lastPos)
    {
        int x = (int)lastPos.x;
        int z = (int)lastPos.z;

        Vector3 newPos = lastPos;
        // Each bounds test comes before the mapArray read it guards, so && short-circuiting keeps
        // every index inside the map.
        if (x < ConstConfig.MAP_SIZE_X - 1 && !(IsometricObject.mapArray[x + 1, z] is Wall) && x > 0 && IsometricObject.mapArray[x - 1, z] is Wall)
        {
            newPos = newPos + new Vector3(1.0f, 0.0f, 0.0f);
        }
        else
        {
            if (z < ConstConfig.MAP_SIZE_Z - 1 && !(IsometricObject.mapArray[x, z + 1] is Wall) && z > 0 && IsometricObject.mapArray[x, z - 1] is Wall)
            {
                newPos = newPos + new Vector3(0.0f, 0.0f, 1.0f);
            }
            else
            {
                if (x > 0 && !(IsometricObject.mapArray[x - 1, z] is Wall) && x < ConstConfig.MAP_SIZE_X - 1 && IsometricObject.mapArray[x + 1, z] is Wall)
                {
                    newPos = newPos - new Vector3(1.0f, 0.0f, 0.0f);
                }
                else
                {
                    if (z < ConstConfig.MAP_SIZE_Z - 1 && IsometricObject.mapArray[x, z + 1] is Wall && z > 0 && !(IsometricObject.mapArray[x, z - 1] is Wall))
                    {
                        newPos = newPos - new Vector3(0.0f, 0.0f, 1.0f);
                    }
                    else
                    {
                        newPos = newPos + new Vector3(1.0f, 0.0f, 0.0f);
                    }
                }
            }
        }

        // The wall type ID is set directly here because no caller passes one.
        Reset(false);
        typeID = (int)SceneBuilder.BuildingTypeID.Wall;
        activeBuilding = builder.BuildIsometricObject(0, (int)SceneBuilder.BuildingTypeID.Wall, newPos, Building.Type.Building, -1);
        activeBuilding.ActivateBuildingButtons();
        ((Wall)activeBuilding).Reposition(new Vector2(newPos.x, newPos.z), true);
        activeBuilding.MovementStateProperty = IsometricObject.MovementState.isSelected;
        DeselectPrevBuilding(activeBuilding);
    }

    /// <summary>
    /// Marks the previous preview as placed and remembers the new one, so at most one preview
    /// started here stays selected.
    /// </summary>
    private void DeselectPrevBuilding(Building newBuilding)
    {
        if (_prevBuiltBuilding != null)
        {
            _prevBuiltBuilding.MovementStateProperty = IsometricObject.MovementState.isPlaced;
        }
        _prevBuiltBuilding = newBuilding;
    }

    //build new building
    private Vector3 lastPos;
    /// <summary>
    /// Stores the preview position in lastPos for the wall chain, logs a product-received event,
    /// then requests creation. Traps and decorations are sent with their own type. Walls are sent
    /// as Building and use the wall callback. Anything else goes through the overload that takes
    /// activeBuildingType.
    /// </summary>
    public void ApplyBuild()
    {   
        lastPos = activeBuilding.myTransform.position;
        int myTypeID = typeID;
        TransactionDDNAEvent.RegisterProductRecieved( "build",
                                                      activeBuilding.GetProductName(0), 1 );

		if( activeBuilding is Trap )
        {
            builder.TryCreatingBuilding(Building.Type.Trap, myTypeID, new Vector2(lastPos.x, lastPos.z), ApplyBuildResult);
		}
        else if( activeBuilding is Decoration )
        {
            builder.TryCreatingBuilding(Building.Type.Decoration, myTypeID, new Vector2(lastPos.x, lastPos.z), ApplyBuildResult);
		}
        else if ( activeBuilding is Wall )
        {
            builder.TryCreatingBuilding(Building.Type.Building, myTypeID, new Vector2(lastPos.x, lastPos.z), ApplyWallResult);
		}
        else
        {
            builder.TryCreatingBuilding(myTypeID, new Vector2(lastPos.x, lastPos.z), activeBuildingType, ApplyBuildResult);
		}
    }

    private void ApplyBuildResult(bool result)
    {
        Reset(result);
    }
    
    /// <summary>
    /// On success, the next wall preview is started from lastPos so the player can lay walls one
    /// after another. On failure it only resets.
    /// </summary>
    private void ApplyWallResult(bool result)
    {
        Reset(result);
        if (result)
        {
            StartBuildNextWall(lastPos);
        }
    }

    //set initial posiiton for building while aplying
    private Vector3 SetBasePosition()
    {
        Ray ray = Camera.main.ScreenPointToRay(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0));
        RaycastHit hit;

        if (!Physics.Raycast(ray, out hit, 500.0f, 1 << 9))
        {
            return new Vector3(20.0f, 0.0f, 20.0f);
        }
        Vector3 retVal = new Vector3(Mathf.Clamp(hit.point.x, 0, ConstConfig.MAP_SIZE_X - 1), 0, Mathf.Clamp(hit.point.z, 0, ConstConfig.MAP_SIZE_Z - 1));
        return retVal;
    }

    /// <summary>
    /// Uses the same ray with a 300-unit range, truncated to whole cells. A miss returns the map
    /// centre without checking that it is free. Otherwise it tries the hit cell, then the block
    /// from start-6 to start+5 on both axes, then a wider band. As a last resort it returns the hit
    /// cell even if that cell is occupied.
    /// </summary>
    private Vector2 SetSpawnPosition()
    {
        Ray ray = Camera.main.ScreenPointToRay(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0));
        RaycastHit hit;

        if (!Physics.Raycast(ray, out hit, 300.0f, 1 << 9))
        {
            return new Vector2(ConstConfig.MAP_SIZE_X * 0.5f, ConstConfig.MAP_SIZE_Z * 0.5f);
        }
        int startX = Mathf.Clamp((int)hit.point.x, 0, ConstConfig.MAP_SIZE_X - 1);
        int startZ = Mathf.Clamp((int)hit.point.z, 0, ConstConfig.MAP_SIZE_Z - 1);

        if (activeBuilding.PositionIsFree(startX, startZ))
        {
            return new Vector2(startX, startZ);
        }


        // The scan runs row by row from the low-x, low-z corner and takes the first free cell,
        // which may not be the nearest. Indices outside the map are clamped, so cells on the edge
        // can be tested several times.
        for (int i = startX - 6; i < startX + 6; i++)
        {
            for (int j = startZ - 6; j < startZ + 6; j++)
            {
                if (activeBuilding.PositionIsFree(Mathf.Clamp(i, 0, ConstConfig.MAP_SIZE_X - 1), Mathf.Clamp(j, 0, ConstConfig.MAP_SIZE_Z - 1)))
                {
                    return new Vector2(Mathf.Clamp(i, 0, ConstConfig.MAP_SIZE_X - 1), Mathf.Clamp(j, 0, ConstConfig.MAP_SIZE_Z - 1));
                }
            }
        }

        for( int i = startX - 10; i < startX + 10; i++) {
			if( i < startX - 6 || i >= startX + 6) {
				for( int j = startZ - 6; j < startZ + 6; j++) {
					if( j < startZ - 6 || j >= startZ + 6) {
						if( activeBuilding.PositionIsFree(Mathf.Clamp(i, 0, ConstConfig.MAP_SIZE_X - 1), Mathf.Clamp(j, 0, ConstConfig.MAP_SIZE_Z - 1))) {
							return new Vector2(Mathf.Clamp(i, 0, ConstConfig.MAP_SIZE_X - 1), Mathf.Clamp(j, 0, ConstConfig.MAP_SIZE_Z - 1));
						}
					}
				}
			}
		}

        // StartBuilding(int, Building.Type) detects this occupied fallback and flags the preview.
        return new Vector2(startX, startZ);
    }
}
