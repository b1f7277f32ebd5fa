/*
 * Moves a unit through one of two movers chosen by walkType: a NavMeshAgent for ground units or a
 * BasePathFinder for flying ones. MoveToPoint flattens the target to a fixed height, hands it to
 * the matching mover and puts the unit in its walk state. Ground arrival is checked only when a
 * caller invokes UpdateMovement, which compares a squared distance with stopOffset. Flying arrival
 * comes from the BasePathFinder's own event, which Start subscribes to and OnDestroy removes. Both
 * routes end in ReachDestinationEvent.
 */
using System.Collections;
using UnityEngine;

public class PathFinderController : MonoBehaviour
{
    public enum WalkType
    {
        OnGround,
        Flying
    }

    public NavMeshAgent navigationAgent;
    public BasePathFinder basePathFinder;
    public Unit unit;
    private Transform myTransform;
    /// <summary>
    /// Set by each MoveToPoint and compared with a squared distance, so it works as a squared
    /// radius: an offset of 4 counts arrival within 2 units.
    /// </summary>
    private float stopOffset;
    public Vector3 lastTargetPoint;
    public WalkType walkType;

    public event System.Action ReachDestinationEvent;

    /// <summary>
    /// Copied from the agent in Start for ground units and set to 0 for flying ones; ground units
    /// keep the default 0 if their agent was not active and enabled at Start.
    /// </summary>
    public float stoppingDistance { get; set; }

    /// <summary>
    /// Flying units never report an off-mesh link, so callers can branch on this without checking
    /// walkType.
    /// </summary>
    public bool isOnOffMeshLink
    {
        get
        {
            switch (walkType)
            {
                case WalkType.Flying:
                    return false;
                case WalkType.OnGround:
                    return navigationAgent.isOnOffMeshLink;
            }

            return false;
        }
    }

    public OffMeshLinkData currentOffMeshLinkData
    {
        get
        {
            switch (walkType)
            {
                case WalkType.Flying:
                    return default(OffMeshLinkData);

                case WalkType.OnGround:
                    return navigationAgent.currentOffMeshLinkData;
            }

            return default(OffMeshLinkData);
        }
    }

    /// <summary>
    /// With no agent assigned, reads give 0 and writes are ignored.
    /// </summary>
    public int avoidancePriority
    {
        get
        {
            if (navigationAgent)
                return navigationAgent.avoidancePriority;
            else
                return 0;
        }
        set
        {
            if (navigationAgent)
            {
                navigationAgent.avoidancePriority = value;
            }
        }
    }

    void Awake()
    {
        myTransform = transform;
    }

    private void Start()
    {
        if (walkType == WalkType.OnGround)
        {
            if (navigationAgent && navigationAgent.isActiveAndEnabled)
            {
                navigationAgent.updateRotation = false;
                stoppingDistance = navigationAgent.stoppingDistance;
            }
        }
        else
        {
            stoppingDistance = 0;
            // Flying arrival is raised by BasePathFinder itself; OnDestroy removes this handler.
            basePathFinder.ReachDestinationEvent += ReachedDestination;   
        }
    }
    public void SetSpeed(float speed)
    {
        if (basePathFinder)
        {
            basePathFinder.speed = speed;
        }
        if (navigationAgent)
        {
            navigationAgent.speed = speed;
        }
    }

    private void ReachedDestination()
    {
        if (ReachDestinationEvent != null)
            ReachDestinationEvent();
    }

    private Vector3 GetAttackPoint(Building building)
    {
        return GetAttackPoint(building, unit.GroundControlTransform.position);
    }

    /// <summary>
    /// Point 2.1 × size out from the centre toward the warrior is turned −45° and then a random
    /// 10–79 whole degrees about the vertical, so it ends −35° to +34° from the warrior's side. It
    /// is then pulled toward the centre by its distance to the bounds, landing near the building's
    /// edge.
    /// </summary>
    private Vector3 GetAttackPoint(Building building, Vector3 warriorPosition)
    {
        Vector3 direction = (warriorPosition - building.centerPosition).normalized;
        Vector3 attackPoint = building.centerPosition + direction * building.size * 2.1f;
        Vector3 point = RotatePointAroundPivot(attackPoint, building.centerPosition, Vector3.up * -45);

        float angle = Random.Range(10, 80);
        point = RotatePointAroundPivot(point, building.centerPosition, Vector3.up * angle);
        direction = (point - building.centerPosition).normalized;
        point -= (direction * Mathf.Sqrt(building.bounds.SqrDistance(point)));
        return point;
    }

    private Vector3 RotatePointAroundPivot(Vector3 point, Vector3 pivot, Vector3 angles)
    {
        Vector3 dir = point - pivot;
        dir = Quaternion.Euler(angles) * dir;
        point = dir + pivot;
        return point;
    }

    public void MoveToBuilding(Building building)
    {
        Vector3 attackPoint = GetAttackPoint(building);
        MoveToPoint(attackPoint, 0);
    }

    public void MoveToPoint(Vector3 point, float stopOffset)
    {
        this.stopOffset = stopOffset;
        // Every destination shares height 0.18; lastTargetPoint stores the flattened point.
        point = new Vector3(point.x, 0.18f, point.z);
        if (walkType == WalkType.OnGround)
        {
            if (navigationAgent)
            {
                if (navigationAgent.isActiveAndEnabled)
                {
                    navigationAgent.SetDestination(point);
                    navigationAgent.Resume();
                }
                else
                {
                    // StartCoroutine cannot run on an inactive object, so nothing is queued then.
                    if(gameObject.activeSelf)
                    StartCoroutine(EWaitForNavAgent(point));
                }
            }
        }
        else
        {
            basePathFinder.SetDestination(point, stopOffset);
        }

        lastTargetPoint = new Vector3(point.x, 0.18f, point.z);
        unit.SetState(EUnitAnimationType.Walk);
    }
    /// <summary>
    /// Polls once per frame until the agent is active and enabled, then issues the same destination
    /// and walk state MoveToPoint would have.
    /// </summary>
    IEnumerator EWaitForNavAgent(Vector3 point)
    {
        while (!navigationAgent.isActiveAndEnabled)
        {
            yield return null;
        }
        navigationAgent.SetDestination(point);
        navigationAgent.Resume();
        unit.SetState(EUnitAnimationType.Walk);
    }

    /// <summary>
    /// Only ground units are handled here; flying units report arrival through the BasePathFinder
    /// event.
    /// </summary>
    public void UpdateMovement()
    {
        switch (walkType)
        {
            case WalkType.OnGround:
                WalkNavAgent();
            break;
        }
    }

    private void WalkNavAgent()
    {
        // Squared distance avoids a square root: a destination 3 units away gives 9, compared
        // directly with stopOffset.
        float distance = Vector3.SqrMagnitude(navigationAgent.destination - myTransform.position);

        // Outside battle arrival only raises the event; in battle the agent is also stopped.
        // Either way the event fires on each call while within the offset.
        if (!SingletonMonoBehaviour<GameManagers>.Instance.isBattle)
        {
            if (distance <= stopOffset)
            {
                ReachedDestination();
            }
        }
        else
        {
            if (distance <= stopOffset)
            {
                if (navigationAgent.isActiveAndEnabled)
                    navigationAgent.Stop(true);

                ReachedDestination();
            }
        }
    }

    private void OnDestroy()
    {
        if (walkType == WalkType.Flying && basePathFinder)
        {
            basePathFinder.ReachDestinationEvent -= ReachedDestination;
        }
    }

    public void Resume()
    {
        if (walkType == WalkType.OnGround)
            navigationAgent.Resume();
        else
            basePathFinder.Resume();
    }

    /// <summary>
    /// Halts both movers regardless of walkType, each only if assigned.
    /// </summary>
    public void Stop(bool stopUpdates)
    {
        if (navigationAgent && navigationAgent.isActiveAndEnabled)
        {
            navigationAgent.Stop(stopUpdates);
        }
        if (basePathFinder)
        {
            basePathFinder.Stop();
        }
    }
    
    /// <summary>
    /// Only the mover matching walkType is disabled.
    /// </summary>
    public void Disable()
    {
        switch (walkType)
        {
            case WalkType.OnGround:
                navigationAgent.enabled = false;
                break;
            case WalkType.Flying:
                basePathFinder.enabled = false;
                break;
        }
    }
}
