/*
 * Drives one Warrior's combat behaviour. UpdateAI looks for a target when the current one is gone,
 * hands it to nearby units that have no live target and share the same priority target, and paths
 * toward it. Tick runs the state machine: it advances movement, sends enemy units to walls or
 * buildings at off-mesh links, and switches between MOVE, IDLE and ATTACK by comparing squared
 * distance with squared attack range. currentTarget, primaryTarget, lastTargetPosition and state
 * are shared by all these paths, and ResetTarget clears them so the next UpdateAI searches again.
 * Init must run first because it binds the warrior and the event handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AI
{
    public class WarriorAI : AbstractAI
    {
        /// <summary>
        /// IDLE means stopped and ready for a range check, MOVE means pathing toward currentTarget,
        /// and ATTACK is set once Tick has found the target in range and attackable.
        /// </summary>
        protected WARRIOR_AI_STATE state;

        protected Warrior warrior;
        protected IWarObject _currentTarget;
        /// <summary>
        /// Target chosen by the last search or move command. If it dies, Tick resets both targets
        /// even when currentTarget, such as a wall taken at an off-mesh link, is still alive.
        /// </summary>
        protected IWarObject primaryTarget;

        /// <summary>
        /// Target position recorded by moveToTarget or StartMovingToTarget. UpdateAI re-paths only
        /// after the target has moved away from it.
        /// </summary>
        protected Vector3 lastTargetPosition;

        /// <summary>
        /// True from the start of a target search in UpdateAI until ShareTarget finishes.
        /// </summary>
        public bool Searching;

        /// <summary>
        /// Buildings already returned by the scan in FindClosestBuildingForBomber, so that repeated
        /// calls give a different building each time.
        /// </summary>
        List<Building> bomberChecked;
        /// <summary>
        /// Set once a bomber falls back to FindClosestBuilding in Tick. After that, the bomber-only
        /// rerouting in Tick no longer runs.
        /// </summary>
        bool bomberSearchAllBuilding;

        public IWarObject currentTarget
        {
            get { return _currentTarget; }
            set
            {
                _currentTarget = value;
            }
        }

        /// <summary>
        /// Binds the AI to its Warrior and throws for any other component type.
        /// </summary>
        public override void Init(MonoBehaviour obj)
        {
            warrior = obj as Warrior;

            if (warrior == null)
            {
                throw new Exception("WarriorAI can't be used on non Warrior objects");
            }

            warrior.reachDestinationEvent += OnReachDestination;
            warrior.PathFinderControl.ReachDestinationEvent += OnPathReachDestination;

            // Only enemy ground units that are not bombers react to walls being destroyed.
            if (warrior.UnitAttachment == EUnitAttachment.Enemy && warrior.PathFinderControl.walkType == PathFinderController.WalkType.OnGround &&
                !(warrior is Bomber))
            {
                Wall.wallDestroyEvent += OnWallDestroyEvent;
            }

            bomberChecked = new List<Building>();

            state = WARRIOR_AI_STATE.IDLE;
        }

        protected override void UpdateAI()
        {
            // Searches, shares and moves only when there is no live target. FindTarget may return
            // null, and moveToTarget then returns without moving.
            if (currentTarget == null || !currentTarget.isAlive)
            {
                Searching = true;

                currentTarget = primaryTarget = FindTarget();

                ShareTarget(warrior.warPosition, ConstConfig.UNIT_SHARE_TARGET_RADIUS);

                moveToTarget();
            }
            else if (Vector3.SqrMagnitude(currentTarget.warPosition - lastTargetPosition) > 0) // перемещение цели
            {
                // Any change in target position counts as movement, but the unit re-paths only
                // when it is also out of range. For example, AttackRange 2 gives attackRangeSqr 4,
                // so a distanceSqr of 9 (3 units) triggers moveToTarget and 3 does not.
                float distanceSqr = SqrDistanceToTarget(warrior.warPosition, currentTarget);
                float attackRangeSqr = warrior.UnitData.AttackRange*warrior.UnitData.AttackRange;
                if (distanceSqr > attackRangeSqr)
                {
                    moveToTarget();
                }
            }
        }

        /// <summary>
        /// Gives this unit's target to each warrior found within radius on the "Unit" layer that
        /// has the same priorityTarget and no live target of its own. Units that already have a
        /// live target keep it. Each found unitAI is cast to WarriorAI.
        /// </summary>
        private void ShareTarget(Vector3 center, float radius)
        {
            int layerMask = 1 << LayerMask.NameToLayer("Unit");

            Collider[] units = Physics.OverlapSphere(center, radius, layerMask);

            if (units != null)
            {
                foreach (var item in units)
                {
                    // This local warrior shadows the field; this.warrior is the unit doing the
                    // sharing.
                    Warrior warrior = item.gameObject.GetComponentInChildren<Warrior>();

                    if (warrior != null && this.warrior.priorityTarget == warrior.priorityTarget)
                    {
                        WarriorAI warriorAI = (WarriorAI) warrior.unitAI;

                        if (warriorAI.currentTarget == null || !warriorAI.currentTarget.isAlive)
                        {
                            warriorAI.currentTarget = warriorAI.primaryTarget = currentTarget;
                            moveToTarget();
                        }
                    }
                }
            }

            // Clears the flag that UpdateAI set before the search.
            Searching = false;
        }

        /// <summary>
        /// Paths toward currentTarget, logs the move and enters MOVE. A null or dead target leaves
        /// everything unchanged.
        /// </summary>
        protected void moveToTarget()
        {
            if (currentTarget == null || !currentTarget.isAlive)
            {
                return;
            }

            // Stored so that UpdateAI can detect later target movement.
            lastTargetPosition = currentTarget.warPosition;

            if (currentTarget is Building)
            {
                warrior.PathFinderControl.MoveToBuilding(currentTarget as Building);
            }
            else
            {
                warrior.PathFinderControl.MoveToPoint(currentTarget.warPosition, 0f);
            }

            // A step is recorded only while ReplyManager's reply flag is off. It holds the
            // building's typeId or the unit's UnitType, the agent's destination and
            // warLifeSeconds.
            if (!ReplyManager.Instance.reply)
            {
                warrior.warriorSteps.Add(new WarriorStep()
                {
                    targetID = currentTarget is Building ? (currentTarget as Building).typeId : (int) ((Unit) currentTarget).UnitData.UnitType,
                    position = warrior.PathFinderControl.navigationAgent.destination,
                    time = WarRegister.Instance.warLifeSeconds
                });
            }

            warrior.ResetAttack();

            state = WARRIOR_AI_STATE.MOVE;
        }

        /// <summary>
        /// Runs in this order: enemy off-mesh link handling, which may return early; the
        /// dead-target reset; then either the range check that starts an attack (IDLE or ATTACK) or
        /// the movement update with its arrival check (MOVE).
        /// </summary>
        protected override void Tick()
        {
            if (warrior.UnitAttachment == EUnitAttachment.Enemy)
            {
                // Bombers with a path that are not already heading for a wall inspect their next
                // off-mesh link.
                if (warrior is Bomber && warrior.PathFinderControl.navigationAgent.hasPath && !(currentTarget is Wall))
                {
                    if (warrior.PathFinderControl.navigationAgent.nextOffMeshLinkData.offMeshLink)
                    {
                        Wall wall = warrior.PathFinderControl.navigationAgent.nextOffMeshLinkData.offMeshLink.GetComponentInParent<Wall>();

                        // If the link belongs to a wall, the wall becomes the target.
                        if (wall)
                        {
                            currentTarget = wall;
                            warrior.PathFinderControl.MoveToBuilding(wall);
                            state = WARRIOR_AI_STATE.MOVE;
                            return;
                        }
                        else if (wall == null && !bomberSearchAllBuilding)
                        {
                            // If the link has no wall and the fallback is unused, reroutes to a
                            // bomber building, or to the closest building of any kind when none is
                            // left, which also disables further fallback. Only the path changes;
                            // currentTarget stays as it was.
                            IWarObject building = FindClosestBuildingForBomber();
                            if (building == null)
                            {
                                building = FindClosestBuilding();
                                bomberSearchAllBuilding = true;
                            }

                            // Stop and ResetPath clear the old route before the new move order.
                            warrior.PathFinderControl.navigationAgent.Stop();
                            warrior.PathFinderControl.navigationAgent.ResetPath();

                            if (building is Building) warrior.PathFinderControl.MoveToBuilding(building as Building);
                            else if (building != null) warrior.PathFinderControl.MoveToPoint(building.warPosition, 0f);
                            state = WARRIOR_AI_STATE.MOVE;

                            return;
                        }
                    }
                   else if(!warrior.PathFinderControl.navigationAgent.nextOffMeshLinkData.offMeshLink && !bomberSearchAllBuilding)
                    {
                        // Same reroute when the path has no upcoming off-mesh link.
                        IWarObject building = FindClosestBuildingForBomber();
                        if (building == null)
                        {
                            building = FindClosestBuilding();
                            bomberSearchAllBuilding = true;
                        }

                        warrior.PathFinderControl.navigationAgent.Stop();
                        warrior.PathFinderControl.navigationAgent.ResetPath();

                        if (building is Building) warrior.PathFinderControl.MoveToBuilding(building as Building);
                        else if (building != null) warrior.PathFinderControl.MoveToPoint(building.warPosition, 0f);
                        state = WARRIOR_AI_STATE.MOVE;

                        return;
                    }

                }

                if (warrior.PathFinderControl.navigationAgent)
                {
                    NavMeshAgent agent = warrior.PathFinderControl.navigationAgent;

                    if (agent.nextOffMeshLinkData.offMeshLink)
                    {
                        // A ranged unit that can already hit its target from the link's start
                        // point stops there instead of crossing. With AttackRange 5, a target 4
                        // units from startPos qualifies (16 <= 25).
                        if (warrior.attackType == AttackType.Range && currentTarget != null && currentTarget.isAlive && !(currentTarget is WarDestination))
                        {
                            float distanceSqr = SqrDistanceToTarget(agent.nextOffMeshLinkData.startPos, currentTarget);
                            float attackRangeSqr = warrior.UnitData.AttackRange * warrior.UnitData.AttackRange;

                            if (distanceSqr <= attackRangeSqr)
                            {
                                warrior.PathFinderControl.MoveToPoint(agent.nextOffMeshLinkData.startPos, 0f);
                                state = WARRIOR_AI_STATE.MOVE;

                                return;
                            }
                        }

                        // Otherwise, a wall owning the link becomes the target. A bomber with no
                        // wall takes FindClosestBuildingForBomber's result, which may be null.
                        Wall wall = agent.nextOffMeshLinkData.offMeshLink.GetComponentInParent<Wall>();

                        if (wall)
                        {
                            currentTarget = wall;
                            warrior.PathFinderControl.MoveToBuilding(wall);
                            state = WARRIOR_AI_STATE.MOVE;
                        }
                        else if (wall == null && warrior is Bomber)
                        {
                            currentTarget = FindClosestBuildingForBomber();
                            if (currentTarget is Building) warrior.PathFinderControl.MoveToBuilding(currentTarget as Building);
                            else if (currentTarget != null) warrior.PathFinderControl.MoveToPoint(currentTarget.warPosition, 0f);
                            state = WARRIOR_AI_STATE.MOVE;
                        }
                    }
                }
            }

            if (currentTarget != null)
            {
                if (currentTarget != null)
                {
                    // Losing either the current or the primary target drops both and returns to
                    // IDLE.
                    if (!currentTarget.isAlive || (primaryTarget != null && !primaryTarget.isAlive))
                    {
                        ResetTarget();
                        return;
                    }
                }

                // In IDLE or ATTACK the unit attacks only while in range. Being out of range or
                // failing checkCanAttack resets the target, and UpdateAI then searches again.
                if (state != WARRIOR_AI_STATE.MOVE)
                {
                    float sqrDistance =
                        SqrDistanceToTarget(warrior.GroundControlTransform.position, currentTarget);

                    float range = warrior.UnitData.AttackRange;

                    // A WarDestination has range 0, so it counts as reached only at squared
                    // distance 0, and it is never attacked.
                    if (currentTarget is WarDestination)
                        range = 0f;

                    float sqrRange = range * range;

                    if (sqrDistance > sqrRange)
                    {
                        ResetTarget();
                    }
                    else
                    {
                        if (checkCanAttack(currentTarget))
                        {
                            state = WARRIOR_AI_STATE.ATTACK;

                            if (!(currentTarget is WarDestination))
                            {
                                // Attack is called on every Tick spent in this branch, not only
                                // when ATTACK is first entered.
                                warrior.Attack(currentTarget);
                            }
                        }
                        else
                        {
                            ResetTarget();
                        }
                    }
                }
                else
                {
                    float sqrDistance =
                        SqrDistanceToTarget(warrior.GroundControlTransform.position, currentTarget);

                    float range = warrior.UnitData.AttackRange;


                    if (currentTarget is WarDestination)
                        range = 0f;

                    float sqrRange = range * range;

                    // In MOVE the path is advanced each Tick and arrival is checked afterwards.
                    warrior.PathFinderControl.UpdateMovement();

                    if (warrior.attackType == AttackType.Range || currentTarget is Warrior)
                    {
                        // For ranged units, or for warrior targets, with range 0, a squared
                        // distance up to 0.5 rounds to 0 and counts as arrival.
                        if (range == 0 && Mathf.Round(sqrDistance) <= range)
                        {
                            OnReachDestination();
                        }

                        // Arrival means being within attack range. OnReachDestination sets IDLE,
                        // so the next Tick takes the attack branch.
                        if (sqrDistance <= sqrRange)
                        {
                            OnReachDestination();
                        }
                    }
                    else
                    {
                        if (sqrDistance <= sqrRange)
                        {
                            OnReachDestination();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears both targets and enters IDLE, so the next UpdateAI starts a new search.
        /// </summary>
        public void ResetTarget()
        {
            currentTarget = primaryTarget = null;
            state = WARRIOR_AI_STATE.IDLE;
        }

        /// <summary>
        /// The base check only requires the target to be alive; subclasses can add conditions.
        /// </summary>
        protected virtual bool checkCanAttack(IWarObject target)
        {
            return target.isAlive;
        }

        /// <summary>
        /// Stops the path finder, passing true, and returns to IDLE.
        /// </summary>
        protected void OnReachDestination()
        {
            state = WARRIOR_AI_STATE.IDLE;
            warrior.PathFinderControl.Stop(true);
        }
        
        /// <summary>
        /// When the path finder reports arrival while _isMovingToPoint is set, clears that flag and
        /// both targets so that a new target is searched for.
        /// </summary>
        protected void OnPathReachDestination()
        {
            if (_isMovingToPoint)
            {
                _isMovingToPoint = false;
                currentTarget = primaryTarget = null;
            }
        }

        /// <summary>
        /// Drops the target for units within the trigger radius of the destroyed wall, unless they
        /// are attacking something other than a wall. The radius constant is already squared and is
        /// compared with the squared distance.
        /// </summary>
        protected void OnWallDestroyEvent(Vector3 wallPosition)
        {
            if (state != WARRIOR_AI_STATE.ATTACK || currentTarget is Wall)
            {
                float sqrDistance = Vector3.SqrMagnitude(warrior.warPosition - wallPosition);

                if (sqrDistance <= ConstConfig.UNITS_WALL_DESTROYED_TRIGGER_SQR_RADIUS)
                {
                    ResetTarget();
                }
            }
        }

        /// <summary>
        /// Buildings are measured to their bounds, which gives 0 inside them, and other objects to
        /// their warPosition. A large building is therefore in range at its edge.
        /// </summary>
        private float SqrDistanceToTarget(Vector3 position, IWarObject target)
        {
            if (target is Building)
            {
                return (target as Building).bounds.SqrDistance(position);
            }
            else
            {
                return Vector3.SqrMagnitude(target.warPosition - position);
            }
        }

        /// <summary>
        /// Returns null when activeTypes is null. Bombers first try FindClosestBuildingForBomber,
        /// and then the closest valid unit wins. Only friendly units fall back to a priority
        /// building and then to any building; any other unit gets null when no unit qualifies.
        /// </summary>
        protected virtual IWarObject FindTarget()
        {
            if (warrior.activeTypes == null) return null;


            bool isAttackCastle = warrior.UnitAttachment == EUnitAttachment.Friendly;

            if (warrior is Bomber)
            {
                IWarObject target = FindClosestBuildingForBomber();

                if (target != null)
                    return target;
            }

            IWarObject closestUnit = FindClosestUnit();

            if (closestUnit != null)
            {
                return closestUnit;
            }

            IWarObject priorityTarget = FindClosestPriorityBuilding();
            if (priorityTarget != null && isAttackCastle)
            {
                return priorityTarget;
            }

            IWarObject otherBuilding = FindClosestBuilding();
            if (otherBuilding != null && isAttackCastle)
            {
                return otherBuilding;
            }

            if (closestUnit != null && otherBuilding != null)
            {
                float distUnit = SqrDistanceToTarget(warrior.warPosition, closestUnit);
                float distOtherBuilding = SqrDistanceToTarget(warrior.warPosition, otherBuilding);

                if (distOtherBuilding < distUnit && isAttackCastle)
                {
                    return otherBuilding;
                }

                return closestUnit;
            }

            if (closestUnit != null)
            {
                return closestUnit;
            }

            if (otherBuilding != null && isAttackCastle)
            {
                return otherBuilding;
            }

            return null;
        }

        protected IWarObject FindClosestUnit()
        {
            // The nearest unit that passes the filters.
            IWarObject closest = null;
            float closestSqrDistance = float.MaxValue;
            foreach (var unit in WarUnitSpawner.Instance.spawnedWarrior)
            {
                Warrior item = (Warrior)unit;

                if (!item || !item.isAlive)
                {
                    continue;
                }

                bool isOtherUnit = item.UnitAttachment != warrior.UnitAttachment;

                // If targetAttachment is Enemy, only units of the other side qualify. With any
                // other value, only units on this warrior's own side qualify.
                if (isOtherUnit && warrior.targetAttachment != EUnitAttachment.Enemy)
                {
                    continue;
                }
                else if(!isOtherUnit && warrior.targetAttachment == EUnitAttachment.Enemy)
                {
                    continue;
                }

                // Air attackers skip ground units and ground attackers skip flyers; any other
                // attackTargetType accepts both.
                if (warrior.attackTargetType == AttackTargetType.Air && item.PathFinderControl.walkType == PathFinderController.WalkType.OnGround)
                {
                    continue;
                }

                if (warrior.attackTargetType == AttackTargetType.Ground && item.PathFinderControl.walkType == PathFinderController.WalkType.Flying)
                {
                    continue;
                }

                if (item == warrior)
                {
                    continue;
                }

                if (!ExtraTargetCheck(item))
                {
                    continue;
                }

                // Distance is measured between the two ground control transforms.
                float sqrDistance = Vector3.SqrMagnitude(warrior.GroundControlTransform.position - item.GroundControlTransform.position);
                if (sqrDistance < closestSqrDistance)
                {
                    closestSqrDistance = sqrDistance;
                    closest = item;
                }
            }

            return closest;
        }

        /// <summary>
        /// Before the tutorial is finished (tutorialFinish not 1), clan castle buildings are
        /// excluded. Everything else passes.
        /// </summary>
        protected virtual bool ExtraTargetCheck(IWarObject unit)
        {
            if (UserData.Instance.tutorialFinish != 1)
            {
                if (unit is Building && (unit as Building).BuildingType == SceneBuilder.BuildingTypeID.ClanCastle)
                    return false;
            }
            
            return true;
        }

        /// <summary>
        /// Finds the nearest non-destroyed building by bounds distance. Walls are skipped unless
        /// Wall is in activeTypes; other types are included whether listed or not.
        /// </summary>
        protected Building FindClosestBuilding()
        {
            Building closestBuilding = null;
            float distance = float.MaxValue;

            foreach (var keyValue in ElementRegistrator.Instance.activeBuilds)
            {
                bool isActiveType = Array.IndexOf(warrior.activeTypes, keyValue.Key) != -1;

                if (!isActiveType)
                {
                    if (keyValue.Key == SceneBuilder.BuildingTypeID.Wall)
                        continue;
                }

                foreach (var item in keyValue.Value)
                {
                    if (item.warState == Building.WarState.isDestroyed)
                    {
                        continue;
                    }

                    {
                        if (!ExtraTargetCheck(item))
                        {
                            continue;
                        }

                        float sqrDist = item.bounds.SqrDistance(warrior.GroundControlTransform.position);

                        if (sqrDist < distance)
                        {
                            closestBuilding = item;
                            distance = sqrDist;
                        }

                    }
                }
            }

            return closestBuilding;
        }

        /// <summary>
        /// When no walls are registered, returns the closest unit if there is one, or, for friendly
        /// units, the closest building. Otherwise it scans like FindClosestBuilding but ignores
        /// buildings in bomberChecked and appends its result there. Successive calls therefore
        /// return different buildings until none remain and null comes back.
        /// </summary>
        protected IWarObject FindClosestBuildingForBomber()
        {
            int count = 0;
            Building closestBuilding = null;
            float distance = float.MaxValue;

            if (!ElementRegistrator.Instance.activeBuilds.ContainsKey(SceneBuilder.BuildingTypeID.Wall) || ElementRegistrator.Instance.activeBuilds[SceneBuilder.BuildingTypeID.Wall] == null ||
               ElementRegistrator.Instance.activeBuilds[SceneBuilder.BuildingTypeID.Wall].Count == 0)
            {

                bool isAttackCastle = warrior.UnitAttachment == EUnitAttachment.Friendly;

                IWarObject closestUnit = FindClosestUnit();

                if (closestUnit != null)
                {
                    return closestUnit;
                }

                IWarObject otherBuilding = FindClosestBuilding();
                if (otherBuilding != null && isAttackCastle)
                {
                    return otherBuilding;
                }
            }

            foreach (var keyValue in ElementRegistrator.Instance.activeBuilds)
            {
                bool isActiveType = Array.IndexOf(warrior.activeTypes, keyValue.Key) != -1;

                if (!isActiveType)
                {
                    if (keyValue.Key == SceneBuilder.BuildingTypeID.Wall)
                        continue;
                }

                foreach (var item in keyValue.Value)
                {
                    count++;

                    if (item.warState == Building.WarState.isDestroyed)
                    {
                        continue;
                    }

                    {
                        if (!ExtraTargetCheck(item))
                        {
                            continue;
                        }
                        float sqrDist = item.bounds.SqrDistance(warrior.GroundControlTransform.position);

                        if (sqrDist < distance && !bomberChecked.Contains(item))
                        {
                            closestBuilding = item;
                            distance = sqrDist;
                        }
                    }
                }
            }


            bomberChecked.Add(closestBuilding);

            return closestBuilding;
        }

        /// <summary>
        /// Works like FindClosestBuilding but only considers building types listed in activeTypes.
        /// </summary>
        protected Building FindClosestPriorityBuilding()
        {
            Building closestBuilding = null;
            float distance = float.MaxValue;

            foreach (var keyValue in ElementRegistrator.Instance.activeBuilds)
            {
                bool isActiveType = Array.IndexOf(warrior.activeTypes, keyValue.Key) != -1;

                if (!isActiveType) continue;

                foreach (var item in keyValue.Value)
                {
                    if (item.warState == Building.WarState.isDestroyed)
                    {
                        continue;
                    }

                    {
                        if (!ExtraTargetCheck(item))
                        {
                            continue;
                        }
                        float sqrDist = item.bounds.SqrDistance(warrior.GroundControlTransform.position);

                        if (sqrDist < distance)
                        {
                            closestBuilding = item;
                            distance = sqrDist;
                        }
                    }
                }
            }

            return closestBuilding;
        }

        void OnDestroy()
        {
            // Removing a handler that was never added does nothing, so units that did not
            // subscribe are unaffected.
            Wall.wallDestroyEvent -= OnWallDestroyEvent;
        }

        /// <summary>
        /// Replaces the current target with a WarDestination at point. lastTargetPosition is set to
        /// point so that UpdateAI sees no movement, and Tick checks arrival with range 0.
        /// </summary>
        public override void StartMovingToTarget(Vector3 point)
        {
            base.StartMovingToTarget(point);

            state = WARRIOR_AI_STATE.MOVE;

            currentTarget = primaryTarget = new WarDestination(point);
            lastTargetPosition = point;
        }
    }
}
