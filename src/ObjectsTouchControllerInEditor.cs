/*
 * Declares the same selection, drag and one-time move state as ObjectsTouchController, plus a
 * dragPositionOffset. It has no methods, so the class itself does nothing with these fields.
 */
using UnityEngine;

public class ObjectsTouchControllerInEditor : MonoBehaviour
{
    #region GameLogic properties

    private float selectTimerLimit = .4f;
    private IsometricObject selectedObject;
    private int fieldSize = 39, rayLength = 300;
    private GameObject firstTouchedObject;
    private bool firstTouchedObjectIsSelectedWall;
    private Vector3 touchPointOffset;

    private float selcetTimer;

    private bool canDoDrag;
    private bool objectWasDraggedToTheWrongPlace;
    private Transform draggableObject;
    private Vector3 draggableObjectStartPosition;
    private Vector3 lastDraggedPosition;
    private IsometricObject draggableIsometricObject;

    private bool canSkipDeselect;

    private Vector3 dragPositionOffset;

    #endregion

    bool canDragOneTime;
    Vector3 positionForOneDrag;
}
