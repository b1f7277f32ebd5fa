/*
 * Turns single-finger touches into selection, long-press selection, dragging and dropping of
 * isometric objects, plus hover and click on 3D buttons. Update sends each touch phase to
 * TouchBegan, TouchIsDown or TouchEnded, which share the stored touch, the start position, the
 * first touched object and the hold timer. Once a drag starts, Update raycasts the finger onto
 * layer 9 every frame, and RepositionObject snaps the object to the grid. A building that
 * SceneBuilder marks active is selected and repositioned once. Deselection always runs
 * CheckForWrongPlacedObject first, so a bad drop is undone before the selection changes.
 */
using UnityEngine;

public class ObjectsTouchController : MonoBehaviour
{   
    #region Touch Properties

    private Touch touch;
    /// <summary>
    /// allowedTouchSlide is compared against a squared distance, so 50 means about 7 pixels of
    /// movement. swipeDeadZone is compared against a plain distance of 40 pixels.
    /// </summary>
    private float allowedTouchSlide = 50f, swipeDeadZone = 40f;

    private bool canDragOneTime;
    private Vector3 positionForOneDrag;

    #endregion

    #region GameLogic properties

    /// <summary>
    /// Seconds a finger must rest on a draggable object before it becomes selected without moving.
    /// </summary>
    private float selectTimerLimit = .4f;
    private IsometricObject selectedObject;
    private int fieldSize = 39, rayLength = 300;
    private GameObject firstTouchedObject;
    private bool firstTouchedObjectIsSelectedWall;
    /// <summary>
    /// Offset from the point hit on layer 9 to the object's position, added while dragging so the
    /// object does not jump to sit under the finger.
    /// </summary>
    private Vector3 touchPointOffset;
    private Vector2 touchBeganPosition;

    /// <summary>
    /// Only updated inside TouchMovedFar, so TouchEnded reads whatever value the last TouchIsDown
    /// call left.
    /// </summary>
    private float lastTouchSqrMagnitude;
    private float selcetTimer;

    private bool canDoDrag;
    private bool objectWasDraggedToTheWrongPlace;
    private Transform draggableObject;
    private Vector3 draggableObjectStartPosition;
    private Vector3 lastDraggedPosition;
    private IsometricObject draggableIsometricObject;

    /// <summary>
    /// Set when an object is selected during a hold or drag, so that the release which follows does
    /// not deselect it straight away.
    /// </summary>
    private bool canSkipDeselect;    
    #endregion

    #region UnityMethods

    void Update()
    {     
        //TOUCH LOGIC
        if (Input.touchCount == 1) // user is touching the screen with a single touch
        {
            // Touches over UI elements are skipped unless a drag is in progress, so a dragged
            // object can still be dropped when the finger lifts over UI.
            if (canDoDrag || !UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
            {
                touch = Input.GetTouch(0); // get the touch

                if (touch.phase == TouchPhase.Began)
                {
                    TouchBegan();
                }
                else if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
                {
                    TouchIsDown();
                }
                else if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                {
                    TouchEnded();
                }
            }            
        }

        // A one-time move, requested when a building becomes active, is held back while visiting
        // and runs as soon as visiting ends.
        if(canDragOneTime && !SingletonMonoBehaviour<VisitManager>.Instance.isVisiting)
        {
            canDragOneTime = false;
            RepositionObject(positionForOneDrag);
        }

        //If object was taken out from the storage deselect the last and select that object
        if (SceneBuilder.BuildBuilding.activeBuilding != null && SceneBuilder.BuildBuilding.activeBuilding != selectedObject)
        {
            DeselectSelectedObject(SceneBuilder.BuildBuilding.activeBuilding);
            SelectObject(SceneBuilder.BuildBuilding.activeBuilding);
            // The one-time move runs on the next frame, because the canDragOneTime check sits
            // earlier in this method.
            canDragOneTime = true;
            positionForOneDrag = selectedObject.myTransform.position;
            draggableIsometricObject = selectedObject;
            draggableObject = selectedObject.myTransform;
        }

        //OBJECTS DRAG
        if (canDoDrag && SingletonMonoBehaviour<VisitManager>.Instance.isVisiting == false && (draggableIsometricObject as Building).Destroyed == false)
        {                        
            // Reuses the touch stored by the last single-touch frame, so the object follows the
            // finger's most recent position.
            Ray ray = Camera.main.ScreenPointToRay(touch.position);
            RaycastHit hitInfo;
            if (Physics.Raycast(ray, out hitInfo, rayLength, (1 << 9)))
            {                
                RepositionObject(hitInfo.point + touchPointOffset);
            }
        }
    }

    #endregion
    
    void RepositionObject(Vector3 newPosition)
    {
        // Snaps to whole cells, then clamps to the range -1 to fieldSize + 2 - size. For a size-3
        // object, x = 45.6 rounds to 46 and clamps to 38.
        newPosition.x = Mathf.RoundToInt(newPosition.x);
        newPosition.z = Mathf.RoundToInt(newPosition.z);

        newPosition.x = Mathf.Clamp(newPosition.x, -1, fieldSize + 2 - draggableIsometricObject.size);
        newPosition.z = Mathf.Clamp(newPosition.z, -1, fieldSize + 2 - draggableIsometricObject.size);
        newPosition.y = .001f;

        // A wall that is part of a selected row is moved through WallsMover, and only when the
        // cell changes. Its transform is not set here.
        if (draggableIsometricObject.isSelectedWallInRow)
        {
            if (lastDraggedPosition != newPosition)
            {
                WallsMover.Instance.Reposition(newPosition, draggableIsometricObject.myTransform.position);
            }
        }
        else
        {
            // Other objects follow the finger on every call, but the free/occupied state is only
            // checked again when the snapped cell changes.
            draggableObject.position = newPosition;

            if (lastDraggedPosition != newPosition)
            {
                if (draggableIsometricObject.PositionIsFree((int)newPosition.x, (int)newPosition.z))
                {
                    draggableIsometricObject.MovementStateProperty = IsometricObject.MovementState.isMovingCorrect;
                }
                else
                {
                    draggableIsometricObject.MovementStateProperty = IsometricObject.MovementState.isMovingWrong;
                }
            }
        }        

        // Because y is always 0.001, the (-1, -1, -1) sentinel set when a drag starts never
        // matches, so the first call always counts as a change.
        lastDraggedPosition = newPosition;
    }
    void TouchBegan()
    {
        if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject()) return;

        // Each new touch starts with the hold timer at zero and no drag.
        selcetTimer = 0f;
        canDoDrag = false;
        
        if (Camera.main != null)
        {
            touchBeganPosition = touch.position;
            
            Ray ray = Camera.main.ScreenPointToRay(touch.position);
            RaycastHit hitInfo;
            // The mask ~(1 << 11) hits every layer except layer 11.
            if (Physics.Raycast(ray, out hitInfo, rayLength, ~(1 << 11)))
            {
                IsometricCollider isoCollider = hitInfo.collider.GetComponent<IsometricCollider>();

                if (isoCollider != null)
                {
                    // The owning isometric object is stored rather than the collider's own
                    // GameObject, so later comparisons match whichever child collider is touched.
                    firstTouchedObject = isoCollider.isometricObject.gameObject;

                    if (isoCollider.isometricObject.isSelectedWallInRow)
                    {
                        firstTouchedObjectIsSelectedWall = true;
                    }
                    else
                    {
                        firstTouchedObjectIsSelectedWall = false;
                    }                
                }
                else
                {
                    firstTouchedObject = hitInfo.collider.gameObject;
                    firstTouchedObjectIsSelectedWall = false;
                }

                RaycastHit fieldHitInfo;
                // The offset is only recomputed when the touched object itself has an
                // IsometricObject and the ray also hits layer 9. Otherwise the previous offset
                // stays.
                if (firstTouchedObject.GetComponent<IsometricObject>() != null && Physics.Raycast(ray, out fieldHitInfo, rayLength, (1 << 9)))
                {
                    touchPointOffset = firstTouchedObject.transform.position - fieldHitInfo.point;
                }
            }
        }  
    }

    void TouchIsDown()
    {
        if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject()) return;
        // Once dragging, this method does nothing more; the movement itself happens in Update.
        if (canDoDrag == true || Camera.main == null) return;

        Ray ray = Camera.main.ScreenPointToRay(touch.position);
        RaycastHit hitInfo;
        if (Physics.Raycast(ray, out hitInfo, rayLength, ~(1 << 11)))
        {                        
            if (hitInfo.collider.tag.Equals("3DButton"))
            {
                hitInfo.collider.GetComponent<PlaneButton>().Hower();
            }   
            else if(hitInfo.collider.tag == "IsometricCollider")
            {

                GameObject hitObject;
                IsometricCollider isoCollider = hitInfo.collider.GetComponent<IsometricCollider>();

                if (isoCollider != null)
                {
                    hitObject = isoCollider.isometricObject.gameObject;
                }
                else
                {
                    hitObject = hitInfo.collider.gameObject;
                }

                // While a building from storage is active, touching any other object sets
                // canSelectOther, which blocks selection and dragging of that object.
                bool canSelectOther = false;
                if(SceneBuilder.BuildBuilding.activeBuilding != null)
                {
                    canSelectOther = true;
                    if(hitObject == SceneBuilder.BuildBuilding.activeBuilding.gameObject)
                    {
                        canSelectOther = false;
                    }                    
                }

                if (isoCollider.isometricObject.isDraggable && firstTouchedObject == hitObject && canSelectOther == false)
                { 

                    IsometricObject hittedIsometricObject = isoCollider.isometricObject;

                    // Both halves need TouchMovedFar. A drag starts when the finger has slid past
                    // the limit on an object that is already selected, is a selected wall in a
                    // row, is the current draggable, or has been held past the timer limit.
                    if((TouchMovedFar() && (hittedIsometricObject.MovementStateProperty == IsometricObject.MovementState.isSelected || hittedIsometricObject.isSelectedWallInRow)) ||                        
                        (TouchMovedFar() && (draggableIsometricObject == hittedIsometricObject || selcetTimer >= selectTimerLimit || hittedIsometricObject.isSelectedWallInRow)))
                    {   
                        canDoDrag = true;
                        selcetTimer = 0;
                        CameraManager.canMoveOrZoom = false;

                        // Sentinel position that no snapped position can equal, so the first
                        // RepositionObject call refreshes the movement state.
                        lastDraggedPosition = new Vector3(-1, -1, -1);

                        // Deselect runs first so that a bad earlier placement is undone and the
                        // old selection is cleared before the dragged object is selected.
                        DeselectSelectedObject(isoCollider.isometricObject);
                        SelectObject(isoCollider.isometricObject);

                        canSkipDeselect = true;

                        draggableObject = hitObject.transform;
                        draggableObjectStartPosition = draggableObject.position;
                        draggableIsometricObject = draggableObject.GetComponent<IsometricObject>();

                    }
                    else if (selcetTimer < selectTimerLimit && !TouchMovedFar())
                    {
                        // The timer grows only while the finger stays on the same draggable object
                        // without sliding. At 60 frames per second, about 24 frames reach 0.4
                        // seconds.
                        selcetTimer += Time.deltaTime;

                        if (selcetTimer >= selectTimerLimit)
                        {
                            IsometricObject isometricObject = isoCollider.isometricObject;                       
                            if (selectedObject != isometricObject)
                            {
                                DeselectSelectedObject(isometricObject);
                                SelectObject(isometricObject);

                                canSkipDeselect = true;
                            }                            
                        }
                    }
                }
            }
            else
            {
                // Moving onto something that is not an isometric collider restarts the long-press
                // count.
                selcetTimer = 0f;
            }
        }
        else
        {
            selcetTimer = 0;
        }
    }

    void TouchEnded()
    {
        // While dragging, the release is handled even over UI so the dropped object is still
        // committed.
        if (!canDoDrag && UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject()) return;
        
        selcetTimer = 0;            
        // Camera movement, turned off when the drag started, is allowed again on every handled
        // release.
        CameraManager.canMoveOrZoom = true;

        if (Camera.main != null)
        {
            Ray ray = Camera.main.ScreenPointToRay(touch.position);
            RaycastHit hitInfo;

            // Commits a drop. A wall row is saved only if WallsMover reports its last position as
            // free. Another object takes its map cells at its truncated x and z. Any failure
            // raises objectWasDraggedToTheWrongPlace, and the next deselect undoes the move.
            if (draggableObject != null && canDoDrag) //Object Dragging logic                
            {
                Vector2 pos = new Vector2(draggableObject.position.x, draggableObject.position.z);

                if (draggableIsometricObject.isSelectedWallInRow)
                {
                    if (WallsMover.Instance.lastPositionWasFree == true)
                    {
                        WallsMover.Instance.SavePositionsOnArray();
                    }
                    else
                    {
                        objectWasDraggedToTheWrongPlace = true;
                    }
                }
                else if (draggableIsometricObject.TakePositionOnMapArray((int)pos.x, (int)pos.y))
                {
                    draggableIsometricObject.Reposition(pos, true);
                    draggableIsometricObject.MovementStateProperty = IsometricObject.MovementState.isSelected;
                }
                else
                {
                    objectWasDraggedToTheWrongPlace = true;
                }               
            }
            else if (IsTouchInDeadZone() || !CameraManager.camWasDraggedOrZoomed || lastTouchSqrMagnitude < allowedTouchSlide) //Deselect if you didn't click on game object
            {
                if (Physics.Raycast(ray, out hitInfo, rayLength, ~(1 << 11)))
                {
                    if (hitInfo.collider.tag.Equals("3DButton"))
                    {
                        hitInfo.collider.GetComponent<PlaneButton>().Click();
                        return;
                    }

                    GameObject hitObject;
                    IsometricCollider isoCollider = hitInfo.collider.GetComponent<IsometricCollider>();
                    

                    // For a short tap, tapping ground without an IsometricCollider clears the
                    // selection, and tapping the already selected object deselects it.
                    if(lastTouchSqrMagnitude < allowedTouchSlide)
                    {
                        if(isoCollider == null)
                        {
                            if (IsTouchInDeadZone() || !CameraManager.camWasDraggedOrZoomed)
                            {
                                DeselectSelectedObject(null);
                                canDoDrag = false;
                                return;
                            }
                        }
                        else if (isoCollider.isometricObject == selectedObject)
                        {
                            DeselectSelectedObject(null);
                            canDoDrag = false;
                            return;
                        }
                    }


                    if (objectWasDraggedToTheWrongPlace == false && selectedObject != null)
                    {
                        // An object that is left selected in an occupied spot is flagged, so the
                        // deselect below returns it to its start position.
                        if (!selectedObject.PositionIsFreeWithClone((int)selectedObject.myTransform.position.x, (int)selectedObject.myTransform.position.z))
                        {
                            objectWasDraggedToTheWrongPlace = true;                            
                        }
                    }


                    if (isoCollider != null)
                    {
                        hitObject = isoCollider.isometricObject.gameObject;
                    }
                    else
                    {
                        hitObject = hitInfo.collider.gameObject;
                    }


                    bool canSelectOther = false;
                    if(SceneBuilder.BuildBuilding.activeBuilding != null)
                    {
                        canSelectOther = true;
                        if(hitObject == SceneBuilder.BuildBuilding.activeBuilding.gameObject)
                        {
                            canSelectOther = false;
                        }
                    }

                    // Selection only changes when the release lands on the object first touched,
                    // so sliding from one object to another does nothing.
                    if (firstTouchedObject == hitObject && canSelectOther == false)
                    {
                        if (hitObject.tag == "IsometricObject")
                        {
                            IsometricObject isometricObject = isoCollider.isometricObject;

                            if (selectedObject != isometricObject)
                            {
                                DeselectSelectedObject(isometricObject);
                                SelectObject(isometricObject);
                            }
                            else if (canSkipDeselect)
                            {
                                // The release right after a hold or drag selection uses up the
                                // skip flag instead of deselecting.
                                canSkipDeselect = false;
                            }
                            else
                            {
                                DeselectSelectedObject(null);
                            }
                        }
                        else if (IsTouchInDeadZone() || !CameraManager.camWasDraggedOrZoomed)
                        {
                            DeselectSelectedObject(null);
                        }
                    }
                }
            }

            // Drag state is cleared after every release that gets this far, whichever branch ran.
            canDoDrag = false;
        }
    }

    #region Touch Logic Utilities

    bool IsTouchInDeadZone()
    {        
        // Example: a start at (100, 100) and a current point at (130, 120) are about 36 pixels
        // apart, so the touch is in the dead zone.
        if (Vector2.Distance(touchBeganPosition, touch.position) > swipeDeadZone)
        {
            return false;
        }

        return true;
    }

    bool TouchMovedFar()
    {
        lastTouchSqrMagnitude = (touchBeganPosition - touch.position).sqrMagnitude;
        // Only the Moved phase counts, so a Stationary finger never reports a far move, even when
        // it rests away from its start. An 8-pixel slide gives 64 > 50, which is true.
        if (touch.phase == TouchPhase.Moved && lastTouchSqrMagnitude > allowedTouchSlide)
        {
            return true;
        }        

        return false;
    }

    #endregion

    #region GameLogic Utilities
    void CheckForWrongPlacedObject()
    {
        if (objectWasDraggedToTheWrongPlace && draggableObject != null)
        {
            // A row of walls is only returned to its last correct spot when the touch did not
            // begin on a selected wall.
            if (draggableIsometricObject.isSelectedWallInRow)
            {
                if (firstTouchedObjectIsSelectedWall == false)
                {
                    objectWasDraggedToTheWrongPlace = false;

                    WallsMover.Instance.PlaceOnLastCorrectPosition();

                    firstTouchedObjectIsSelectedWall = false;
                }
            }
            else
            {
                objectWasDraggedToTheWrongPlace = false;

                // A non-wall object goes back to where the drag began, takes its map cells again
                // and is marked placed.
                draggableObject.position = draggableObjectStartPosition;
                draggableIsometricObject.TakePositionOnMapArrayImmediately((int)draggableObject.position.x, (int)draggableObject.position.z);
                draggableIsometricObject.MovementStateProperty = IsometricObject.MovementState.isPlaced;

                WallsMover.Instance.PlaceOnLastCorrectPosition();
            }
        }
        else if (WallsMover.Instance.lastPositionWasFree == false && firstTouchedObjectIsSelectedWall == false)
        {
            WallsMover.Instance.PlaceOnLastCorrectPosition();
        }
    }

    void SelectObject(IsometricObject _selectedObject)
    {
        // SceneBuilder is notified before selectedObject changes.
        SceneBuilder.Instance.OnBuildingSelected(_selectedObject);
        selectedObject = _selectedObject;
        selectedObject.MovementStateProperty = IsometricObject.MovementState.isSelected;

        if (selectedObject is Wall)
        {
            // Walls are recorded in WallsMover so that row operations know which wall was picked.
            WallsMover.Instance.lastSelectedWall = selectedObject;
        }
    }
    /// <summary>
    /// The incoming selection is passed so that deselecting a wall can keep the row when the next
    /// selection is also a wall in that row. Passing null clears everything.
    /// </summary>
    void DeselectSelectedObject(IsometricObject newSelectedObject)
    {
        CheckForWrongPlacedObject();        

        if (selectedObject is Wall)
        {
            DeselectWall(newSelectedObject);
        }
        else if (selectedObject != null)
        {
            DeselectRow(selectedObject);

            selectedObject.MovementStateProperty = IsometricObject.MovementState.isPlaced;
            
            //Reset your data
            selectedObject = null;
        }
        else
        {
            // With nothing selected, the row in WallsMover is still forgotten.
            WallsMover.Instance.ForgetRow();
        }
    }

    void DeselectRow(IsometricObject isometricObject)
    {
        if(isometricObject.isSelectedWallInRow == false)
        {
            WallsMover.Instance.ForgetRow();
        }
    }

    void DeselectWall(IsometricObject newSelectedObj)
    {
        if (selectedObject != null)
        {
            // The current wall stays selected if the new object is the same wall or is a selected
            // wall in the row. In that case selectedObject is not cleared.
            if (newSelectedObj == null || (selectedObject != newSelectedObj && !newSelectedObj.isSelectedWallInRow))
            {
                if (selectedObject.isSelectedWallInRow)
                {
                    WallsMover.Instance.ForgetRow();
                }

                selectedObject.MovementStateProperty = IsometricObject.MovementState.isPlaced;
                selectedObject = null;
            }
        }
    }
    #endregion
}
