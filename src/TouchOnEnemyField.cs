/*
 * Turns touches on the enemy ground into spawn requests raised through two static events, leaving
 * the actual spawning to their subscribers. Each finger gets a WarTouch record, stored by
 * fingerId, when its touch begins off the UI. While the finger is held on ground hit by the
 * raycast, its timer grows, and from firstSpawnDelay onward it spawns repeatedly. On release, a
 * short tap spawns once. The spawn is a spell whenever SpellsManager reports one selected,
 * otherwise a unit, and unitsAreBeingSpawned mirrors whether any live touch has long-press
 * spawned.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TouchOnEnemyField : MonoBehaviour
{
	public static event System.Action<Vector3> OnUnitShoudBeSpawned;
	public static event System.Action<Vector3> OnSpellShoudBeSpawned;

    [HideInInspector]
    public bool unitsAreBeingSpawned;

    private float firstSpawnDelay = 0.4f; // delay between key-down and unit spawn. First unit delay time.
    private float delayBetweenSpawns = 0.1f; // delay between next unit spawns
    private float toucTimer; // timer for countdown delay
    private int rayLength = 300;
    /// <summary>
    /// Indexed by fingerId; a slot is null while that finger has no active touch.
    /// </summary>
    private WarTouch[] touches = new WarTouch[5];

    public static TouchOnEnemyField Instance;

    private void Awake()
    {
        Instance = this;
    }

    private void Update()
    {
        // Any pointer over UI skips the whole frame, so no touch timers advance.
        if (EventSystem.current.IsPointerOverGameObject())
            return;

        for (int i = 0; i < Input.touchCount && i < 5; i++)
        {
            Touch currentTouch = Input.GetTouch(i);
            // fingerId is used as the array index, so ids 5 and above are ignored.
            if (currentTouch.fingerId >= touches.Length)
                continue;

            if (currentTouch.phase == TouchPhase.Began)
            {
                if (!EventSystem.current.IsPointerOverGameObject(currentTouch.fingerId))
                    TouchBegan(currentTouch, i);
            }
            else if (currentTouch.phase == TouchPhase.Stationary || currentTouch.phase == TouchPhase.Moved)
                TouchIsDown(currentTouch);
            else
                TouchEnded(currentTouch);
        }
    }

    private void TouchBegan(Touch currentTouch, int touchIndex)
    {
        touches[currentTouch.fingerId] = new WarTouch(currentTouch);
    }

    private void TouchIsDown(Touch currentTouch)
    {
        Ray ray = Camera.main.ScreenPointToRay(currentTouch.position);

        // Returning before the raycast freezes the hold timer while the camera is dragged or
        // zoomed.
        if (CameraManager.camWasDraggedOrZoomed)
            return;

        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, rayLength, 512))
        {
            int touchId = currentTouch.fingerId;
            // Touches that began over UI never got a record.
            if (touches[touchId] == null)
                return;

            if (touches[touchId].touchTimer < firstSpawnDelay)
            {
                touches[touchId].touchTimer += Time.deltaTime;
            }
            else
            {
                if (SingletonMonoBehaviour<SpellsManager>.Instance.hasSpellSelected)
                    SpawnSpell(hit.point);
                else
                    SpawnUnit(hit.point);

                // Rewinding to 0.4 - 0.1 = 0.3 means the next spawn needs 0.1 s more of holding,
                // so repeats come about every delayBetweenSpawns.
                touches[touchId].touchTimer = firstSpawnDelay - delayBetweenSpawns;
                touches[touchId].unitsWereSpawnedByLongTouch = true;
                unitsAreBeingSpawned = true;
            }
        }
    }

    private void TouchEnded(Touch currentTouch)
    {
        Ray ray = Camera.main.ScreenPointToRay(currentTouch.position);
        RaycastHit hit;

        int touchId = currentTouch.fingerId;
        if (touches[touchId] == null)
            return;
        // A selected spell is cast on release even after a long press or camera drag; a unit is
        // spawned only for a plain tap.
        if (Physics.Raycast(ray, out hit, rayLength, 512))
        {
            if (SingletonMonoBehaviour<SpellsManager>.Instance.hasSpellSelected)
                SpawnSpell(hit.point);
            else if (!touches[touchId].unitsWereSpawnedByLongTouch && !CameraManager.camWasDraggedOrZoomed)
                SpawnUnit(hit.point);
        }

        // Cleared before the recheck so the ending finger no longer counts.
        touches[touchId] = null;
        unitsAreBeingSpawned = CheckIfUnitsAreBeingSpawned();
    }

    /// <summary>
    /// True while at least one still-active touch has spawned by long press.
    /// </summary>
    private bool CheckIfUnitsAreBeingSpawned()
    {
        for (int i = 0; i < touches.Length; i++)
        {
            if (touches[i] != null && touches[i].unitsWereSpawnedByLongTouch)
            {
                return true;
            }
        }
        return false;
    }

    public void SpawnUnit(Vector3 groundHitPoint)
    {
        // Raised only when something has subscribed.
        if (OnUnitShoudBeSpawned != null)
            OnUnitShoudBeSpawned(groundHitPoint);
    }

    public void SpawnSpell(Vector3 groundHitPoint)
    {
        if (OnSpellShoudBeSpawned != null)
            OnSpellShoudBeSpawned(groundHitPoint);
    }
}

/// <summary>
/// Per-finger hold state; touch is the snapshot from the Began frame and is not refreshed.
/// </summary>
public class WarTouch
{
    public Touch touch;
    public float touchTimer;
    public bool unitsWereSpawnedByLongTouch;

    public WarTouch(Touch touch)
    {
        this.touch = touch;
        touchTimer = 0;
        unitsWereSpawnedByLongTouch = false;
    }
}
