/*
 * Drives the orthographic camera for map panning and pinch zoom, clamping its local position to
 * limits that widen or shrink with the zoom. Update handles touches only when the static
 * canMoveOrZoom flag is set, no units are being spawned on the enemy field, neither touch id 0 nor
 * 1 is over UI, and no window is showing. Two fingers zoom. One finger pans relative to the world
 * point where the touch was anchored. With no touches, or more than two, an over-zoomed camera
 * eases back to the minimum size and a pending pan glides to its target. LookAtBuilding,
 * MoveToBuilding and MoveToPoint let other code aim the camera.
 */
using UnityEngine;

using System.Collections;
using UnityEngine.EventSystems;

public class CameraManager : MonoBehaviour
{
    private const float DRAG_THRESHOLD = 0.1f;

    [Header("Camera size configurations")]
    public float defaultOrthographicSize;
    public Vector2 resolutionForConfiguration;

    [Header("Camera position limit configurations")]
    public float leftLimit;
    public float rightLimit;
    public float topLimit;
    public float bottomLimit;

    [Header("Animation parameters")]
    public float zoomInSpeed;
    public float autoZoomOutSpeed;

    [Header("Zoom limit")]
    public float maxCameraSize;
    public float minCameraSize;
    public float touchMoveSpeed;

    [Header("Target Objects")]
    public Transform cameraHolder;

    /// <summary>
    /// Cached once in Awake from the camera's forward direction; it is not refreshed if the camera
    /// later rotates.
    /// </summary>
    public Vector3 forward { get; private set; }

    private Vector3 firstTouchPosition;
    /// <summary>
    /// Set after a pinch or after more than two touches, so the next single touch re-anchors
    /// instead of panning from a stale point.
    /// </summary>
    private bool needToFindFirstTouchPositionAgain;
    private Vector3 firstZoomPosition;
    /// <summary>
    /// Share of the move toward the clamped pan target applied in the drag frame itself; the
    /// remaining 10% is glided over after the fingers lift.
    /// </summary>
    private float repositionFraction = 0.9f;
    /// <summary>
    /// Glide progress runs from 0 to 1; at 1 no glide runs, so it starts at 1.
    /// </summary>
    private float repositionFractionCounter = 1;
    private Vector3 repositionCameraStart;
    private Vector3 repositionCameraTarget;
    private Camera myCamera;
    private Transform myTransform;

    /// <summary>
    /// canMoveOrZoom gates all input and is set true in Start. camWasDraggedOrZoomed turns true on
    /// a real drag or pinch and false once no touches remain.
    /// </summary>
    public static bool canMoveOrZoom;
    public static bool camWasDraggedOrZoomed;

    public static CameraManager Instance { get; private set; }

	void Awake()
    {
        Instance = this;
        myCamera = GetComponent<Camera>();
        myTransform = transform;
        forward = myTransform.forward;
    }

	void Start()
	{
	    myCamera.orthographicSize = defaultOrthographicSize;

	    canMoveOrZoom = true;

        // The limits were tuned for resolutionForConfiguration, so the horizontal limits scale by
        // that aspect over the device aspect. For example, 16:9 (1.78) on a 4:3 screen (1.33)
        // gives a factor of about 1.33, which widens the x limits.
        float factor = resolutionForConfiguration.x / resolutionForConfiguration.y / myCamera.aspect;
	    leftLimit *= factor;
	    rightLimit *= factor;
	}

	void Update()
	{
	    if (!CanBeDraggeedOrZoomed())
	        return;

	    if (canMoveOrZoom && 
            !EventSystem.current.IsPointerOverGameObject(0) &&
            !EventSystem.current.IsPointerOverGameObject(1) &&
            !WindowsManager.anyWindowShowing)
		{
			if (Input.touchCount == 2)
			{
			    if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved)
				{
					camWasDraggedOrZoomed = true;
					needToFindFirstTouchPositionAgain = true;

					// Store both touches.
					Touch touchZero = Input.GetTouch(0);
					Touch touchOne = Input.GetTouch(1);
					
					// Find the position in the previous frame of each touch.
					Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
					Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;
					
					// Find the magnitude of the vector (the distance) between the touches in each frame.
					float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
					float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;
					
					// Find the difference in the distances between each frame.
					float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;
					// When the fingers move closer, the difference is positive and the size grows
					// (zoom out). The size covers Time.deltaTime*10 of the gap toward size +
					// diff*zoomInSpeed each frame.
					myCamera.orthographicSize = Mathf.Lerp(myCamera.orthographicSize, myCamera.orthographicSize + deltaMagnitudeDiff * zoomInSpeed, Time.deltaTime * 10f);

					// ORTHOGRAPHIC SIZE
					myCamera.orthographicSize = Mathf.Clamp(myCamera.orthographicSize, minCameraSize - 0.5f, maxCameraSize);

					// cameraMovementBounds:
					Vector3 cameraPosClamped = myTransform.localPosition;
					// Position is re-clamped after the size changes because the limits depend on
					// the zoom.
					ClampCameraPosition(ref cameraPosClamped);
					myTransform.localPosition = cameraPosClamped;
				}
			}

			
		    else if (Input.touchCount == 1)
			{
				// A fresh touch, or the first single touch after a pinch, only records its world
				// anchor; panning starts on the next frame.
				if (needToFindFirstTouchPositionAgain || Input.GetTouch(0).phase == TouchPhase.Began)
				{
					needToFindFirstTouchPositionAgain = false;
					firstTouchPosition = myCamera.ScreenToWorldPoint(Input.GetTouch(0).position);
				}
				else if (Input.touchCount == 1)
				{
				    // Panning is also skipped when the default pointer is over UI.
				    if (Input.GetTouch(0).phase == TouchPhase.Moved && !EventSystem.current.IsPointerOverGameObject())
					{
						Vector3 cameraPos = myTransform.localPosition;
						Vector3 touchPos = myCamera.ScreenToWorldPoint(Input.GetTouch(0).position);
						float dist = (touchPos - firstTouchPosition).magnitude;
					    // Moves under 0.1 world units count as taps and leave
					    // camWasDraggedOrZoomed unchanged.
					    if (dist >= DRAG_THRESHOLD)
					    {
                            camWasDraggedOrZoomed = true;

					        // Moves the camera opposite to the finger's world displacement from
					        // the anchor.
					        cameraPos -= touchPos - firstTouchPosition;

					        ClampCameraPosition(ref cameraPos);


					        // Only 90% of the move is applied now; start and target are saved so
					        // that the glide below finishes the rest after release.
					        myTransform.localPosition = Vector3.Lerp(myTransform.localPosition, cameraPos, repositionFraction);

					        repositionFractionCounter = 0;
					        repositionCameraTarget = cameraPos;
					        repositionCameraStart = myTransform.localPosition;
					    }
					}
				}
			} else
			{
			    // More than two touches only reset the anchor, while zero touches clear the drag
			    // flag.
			    if (Input.touchCount > 2)
			    {
			        needToFindFirstTouchPositionAgain = true;
			    }
                else
                {
                    // Используется для того, чтобы при касании карты не обновлялись здания.
                    camWasDraggedOrZoomed = false;
                }

				// A pinch can leave the size up to 0.5 below minCameraSize; after release it eases
				// back by autoZoomOutSpeed*deltaTime of the gap each frame, re-clamping the
				// position as the limits shift.
				if (myCamera.orthographicSize < minCameraSize)
				{
					myCamera.orthographicSize = Mathf.Lerp(myCamera.orthographicSize, minCameraSize, Time.deltaTime * autoZoomOutSpeed);

					#region Perform the centered position
					
					// cameraMovementBounds:
					Vector3 cameraPosClamped = myTransform.localPosition;
					ClampCameraPosition(ref cameraPosClamped);
					myTransform.localPosition = cameraPosClamped;
					#endregion
				}

				// The glide advances 3 per second, so it ends about a third of a second after
				// release, capped at exactly 1.
				if (repositionFractionCounter < 1)
				{
					repositionFractionCounter += Time.deltaTime * 3;
					if (repositionFractionCounter > 1)
					{
						repositionFractionCounter = 1;
					}
					myTransform.localPosition = Vector3.Lerp(repositionCameraStart, repositionCameraTarget, repositionFractionCounter);
				}
			}
		}
	}

	/// <summary>
	/// Parenting to the building first makes the fixed offset (-88.5, 115.5, -87.5) relative to the
	/// building. Reparenting keeps that world position and expresses it in cameraHolder space
	/// before clamping.
	/// </summary>
	public void LookAtBuilding(Transform building)
	{
		myTransform.parent = building;

		Vector3 pos = new Vector3(-88.5f, 115.5f, -87.5f);

		myTransform.localPosition = pos;
		myTransform.parent = cameraHolder;

		Vector3 posClamped = myTransform.localPosition;
		ClampCameraPosition(ref posClamped);
		myTransform.localPosition = posClamped;
	}

	public void LookAtPosition(Vector3 pos)
	{
		myTransform.localPosition = pos;
	}

	public void MoveToBuilding(Transform bulding, float speed)
    {
		// Each call starts its own coroutine, and any earlier ones keep running.
		StartCoroutine(MoveToBuildingCor(bulding, speed));
    }

    IEnumerator MoveToBuildingCor(Transform bulding, float speed)
    {
		// The target uses the same offset from the building as LookAtBuilding, expressed in
		// cameraHolder space and clamped.
		Vector3 newPos = cameraHolder.InverseTransformPoint(bulding.TransformPoint(new Vector3(-88.5f, 115.5f, -87.5f)));
		ClampCameraPosition(ref newPos);
		float dist = Vector3.Distance(myTransform.localPosition, newPos);
		// The loop ends only within 1 unit of the target, comparing local positions.
		while (dist > 1)
		{
			// MoveTowards advances Time.deltaTime / speed units per step, so a larger speed
			// argument gives slower motion.
			myTransform.localPosition = Vector3.MoveTowards(myTransform.localPosition, newPos, Time.deltaTime / speed);
			dist = Vector3.Distance(myTransform.localPosition, newPos);
			yield return new WaitForSeconds(Time.deltaTime);
		}
		
		yield return null;
    }

	public void MoveToPoint(Vector3 point, float speed)
	{
		StartCoroutine(MoveToPointCor(point, speed));
	}

	private IEnumerator MoveToPointCor(Vector3 point, float speed)
	{
		float dist = Vector3.Distance(myTransform.position, point);
		// The target keeps the point's x and y and sets z to 0, the same z that
		// ClampCameraPosition enforces; this target is not clamped.
		Vector3 newPos = new Vector3(point.x, point.y, 0);
		while (dist > 1)
		{
			myTransform.localPosition = Vector3.MoveTowards(myTransform.localPosition, newPos, Time.deltaTime / speed);
			dist = Vector3.Distance(myTransform.localPosition, newPos);
			yield return new WaitForSeconds(Time.deltaTime);
		}

		yield return null;
	}

	/// <summary>
	/// The limits hold for defaultOrthographicSize. Zooming in by delta raises top and lowers
	/// bottom by delta, and moves left and right outward by delta*aspect. For example, default 10,
	/// size 8 and aspect 1.5 give a delta of 2 and x limits 3 wider on each side. If rightLimit
	/// minus |shiftX| is not positive, x is pinned to 0.
	/// </summary>
	void ClampCameraPosition(ref Vector3 cameraPos)
	{
		Vector4 cameraLimits = new Vector4(leftLimit, topLimit, rightLimit, bottomLimit);
		float orthographicSizeDelta = defaultOrthographicSize - myCamera.orthographicSize;

		float shiftX = orthographicSizeDelta * myCamera.aspect;

		cameraLimits.y += orthographicSizeDelta;
		cameraLimits.w -= orthographicSizeDelta;

		if (rightLimit - Mathf.Abs(shiftX) > 0)
		{
			cameraLimits.z += shiftX;
			cameraLimits.x -= shiftX;
		}
		else
		{
			cameraLimits.z = 0;
			cameraLimits.x = 0;
		}

		// CLAMP
		if (cameraPos.y > cameraLimits.y)
		{
			cameraPos.y = cameraLimits.y;
		}
		else if (cameraPos.y < cameraLimits.w)
		{
			cameraPos.y = cameraLimits.w;
		}

		if (cameraPos.x > cameraLimits.z)
		{
			cameraPos.x = cameraLimits.z;
		}
		else if (cameraPos.x < cameraLimits.x)
		{
			cameraPos.x = cameraLimits.x;
		}

		cameraPos.z = 0;
	}

    private bool CanBeDraggeedOrZoomed()
    {
        if (TouchOnEnemyField.Instance != null && TouchOnEnemyField.Instance.unitsAreBeingSpawned)
            return false;

        return true;
    }

	public bool isEnabled 
	{
		get 
		{ 
			return myCamera.enabled;
		}
		set 
		{ 

		}
	}

	/// <summary>
	/// Prefers Camera.main and otherwise takes the first non-null camera from FindObjectsOfType;
	/// when none exists it logs an error and returns null.
	/// </summary>
	public static GameObject getCamera()
	{
		var activeObject = Camera.main != null && Camera.main.gameObject != null ? Camera.main.gameObject : null;
		if (activeObject == null)
		{
			var cams = FindObjectsOfType(typeof (Camera)) as Camera[];
			foreach (Camera c in cams)
			{
				if (c != null && c.gameObject != null)
				{
					activeObject = c.gameObject;
					break;
				}
			}
		}
		if (activeObject == null)
			Log.Error(string.Format("SFXManager CameraObject = null"));

		return activeObject;
	}
}
