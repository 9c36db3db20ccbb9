/*
 * Movement helpers for tactic actions that circle an engaged target. UpdateActionWaypoints lays a
 * ring of waypoints around the target into StateController.ActionWaypoints.
 * FindCurrentDestinationPoint picks one of those waypoints by moving
 * StateController.WaypointProgress and writes it as the destination. MoveToDestinationPos and
 * ControlTurning then drive acceleration, strafing and turning from that destination and the
 * target. FindCurrentDestinationPoint reads ActionWaypoints and NodeDistance, so
 * UpdateActionWaypoints has to run before it; subclasses supply MoveAndTurn to combine these
 * steps.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PluggableAI
{ 
    public abstract class BaseTacticAction : BaseTalentAction
    {
        /// <summary>
        /// When true, FindCurrentDestinationPoint skips ring nodes lying in the port, bow or
        /// starboard bands around the target whenever this airship's section of that orientation
        /// has potency above zero.
        /// </summary>
        public bool isAvoidFireArcNode = true;
        /// <summary>
        /// Lets progress wrap from the last node to the first and still count as moving forward.
        /// </summary>
        public bool isLoopWaypoint = true;

        /// <summary>
        /// Full cone width in degrees: a node within half of it (10 degrees by default) of the
        /// travel direction can become the lock node.
        /// </summary>
        protected float frontNodeAngle = 20;
        /// <summary>
        /// Number of nodes in the ring; 40 spaces them 9 degrees apart.
        /// </summary>
        public int waypointAmount = 40;

        /// <summary>
        /// Reused between rebuilds: it only grows, and only its first waypointAmount entries are
        /// copied out.
        /// </summary>
        protected List<CustomTransform> customTransforms = new List<CustomTransform>();

        protected abstract void MoveAndTurn(Airship airship);

        protected virtual void MoveToDestinationPos(Airship airship, float ratio, bool cantGoForward = false)
        {
            // The destination, in scene coordinates, is taken relative to the ship and rotated by
            // the negated Euler angles so that z reads as ahead or behind and x as right or left;
            // normalizing keeps both within -1 to 1.
            Vector3 destinationOffset = WorldOriginManager.GetScenePosFromWorldCoords(airship.StateController.GetDestinationPos().GetValueOrDefault()) - airship.transform.position;
            Vector3 normalizedEulerDestinationOffset = (Quaternion.Euler(-airship.transform.eulerAngles) * destinationOffset).normalized;

            if (normalizedEulerDestinationOffset.z != 0)
            {
                // With cantGoForward the sign is flipped, so a destination straight ahead (z = 1)
                // gives a full reverse acceleration of -1.
                if (cantGoForward)
                {
                    airship.MovementSystem.ControlAcceleration(-normalizedEulerDestinationOffset.z);
                }
                else
                {
                    // A bow-locked ship uses the forward component itself as acceleration instead
                    // of ratio.
                    if (airship.StateController.FixedEngageSide != null && airship.StateController.FixedEngageSide == OrientationTypes.Bow)
                    {
                        airship.MovementSystem.ControlAcceleration(normalizedEulerDestinationOffset.z);
                    }
                    else
                    {
                        // Only the sign of z is used here: with ratio 0.5, z = 0.1 still gives
                        // 0.5.
                        float accleration = normalizedEulerDestinationOffset.z > 0 ? ratio : -ratio;
                        airship.MovementSystem.ControlAcceleration(accleration);

                    }

                }
            }

            if (normalizedEulerDestinationOffset.x != 0)
            {
                // Port detection always hands control to the acceleration-based side handler;
                // starboard detection does so only when forward movement is allowed.
                if (airship.navData.AnyPortSideBoolDetected() || (airship.navData.AnyStarboardBoolDetected() && !cantGoForward))
                {
                    // just use accel.
                    BaseAiNavigator.HandleSideUsingAccelOnDetect(airship);
                }

                // Strafing toward the destination happens only when neither side detects anything,
                // again at the full ratio in the direction of x.
                if (!airship.navData.AnyPortSideBoolDetected() && !airship.navData.AnyStarboardBoolDetected())
                {
                    float accleration = normalizedEulerDestinationOffset.x > 0 ? ratio : -ratio;
                    airship.MovementSystem.ControlPortStarboard(accleration);

                }
            }

            Debug.DrawLine(airship.transform.position, WorldOriginManager.GetScenePosFromWorldCoords(airship.StateController.GetDestinationPos().GetValueOrDefault()), new Color(0.98f, 0.37f, 1));
        }

        protected virtual void MoveByStateController(Airship airship)
        {
            // Applies the forward and sideways values the state controller already holds, without
            // using the destination.
            airship.MovementSystem.ControlAcceleration(airship.StateController.GetCurrentForwardAcceleration());
            airship.MovementSystem.ControlPortStarboard(airship.StateController.GetCurrentPortStarboardAcceleration());
        }

        /// <summary>
        /// With a fixed engage side the ship turns so that side faces the engaged target once it is
        /// close enough; without one it falls back to the plain turning calculation. With the
        /// default checkDistance of float.MaxValue, the too-far branch is not taken for ordinary
        /// distances.
        /// </summary>
        protected virtual  void ControlTurning(Airship airship, float checkDistance = float.MaxValue)
        {
            if (airship.StateController.FixedEngageSide != null)
            {
                Airship en = airship.StateController.GetEngagedTarget();
                // No engaged target means no turning command at all on this path.
                if (en == null) return;

                Vector3 destinationOffset = WorldOriginManager.GetScenePosFromWorldCoords(airship.StateController.GetDestinationPos().GetValueOrDefault()) - airship.transform.position;
                float distance = Vector3.Distance(en.transform.position, airship.transform.position);

                // Calc vector of our ship
                float speed = Vector3.Dot(airship.ShipRigidbody.velocity - en.ShipRigidbody.velocity, destinationOffset.normalized);

                //Lock check
                Vector3 engageLockVector = new Vector3();
                if (airship.StateController.FixedEngageSide == OrientationTypes.Starboard) engageLockVector = airship.transform.right;
                else if (airship.StateController.FixedEngageSide == OrientationTypes.Port) engageLockVector = -airship.transform.right;
                else if (airship.StateController.FixedEngageSide == OrientationTypes.Bow) engageLockVector = airship.transform.forward;
                else if (airship.StateController.FixedEngageSide == OrientationTypes.Stern) engageLockVector = -airship.transform.forward;

                // Angle between the direction to the target and the locked side; 0 means that side
                // already points at the target.
                float lockAngle = Vector3.Angle(en.transform.position - airship.transform.position, engageLockVector);

                // The angle that can rotate in s
                float angleInSeconds = speed / (airship.PerformanceSystem.CurrentTurnSpeed * Mathf.Deg2Rad);

                // The margin grows as the locked side turns toward the target: at 45 degrees
                // it doubles, at 90 it stays the same. A zero angle divides by zero.
                float angleProtection = angleInSeconds * (90f / lockAngle);

                // Worked example: closing speed 10 and a turn speed of 45 degrees per second
                // (about 0.785 rad/s) give angleInSeconds near 12.7. A lockAngle of 45 then makes
                // angleProtection about 25.5, so with checkDistance 300 the side-facing turn
                // starts once the target is within about 351 units.
                if (distance > checkDistance + angleProtection + angleProtection)
                {
                    // too far  
                    airship.MovementSystem.ControlTurning(PhysicsHelper.CalculateShipTurning(airship, 0));
                }
                else
                {
                    Quaternion lookRotation = Quaternion.LookRotation(en.transform.position - airship.transform.position);

                    // The look rotation toward the target is offset by the engage side's rotation
                    // so that this side, not the bow, faces the target; the result is also stored
                    // as the target rotation.
                    lookRotation = lookRotation * PathfindingHelper.GetEngageSideRotation(airship.StateController.FixedEngageSide.Value);

                    airship.StateController.SetTargetRotation(lookRotation);
                    airship.MovementSystem.ControlTurning(PhysicsHelper.CalculateShipTurning(airship, lookRotation, 0));
                }


                // Editor-only debug drawing of the protection circle around a point near the
                // destination; it does not affect control.
                if (Application.isEditor)
                {
                    if (distance > checkDistance)
                    {

                        float rotationOffset = 0;
                        if (airship.StateController.FixedEngageSide == OrientationTypes.Starboard) rotationOffset = 270;
                        else if (airship.StateController.FixedEngageSide == OrientationTypes.Port) rotationOffset = 90;

                        var axis = Quaternion.Euler(0, rotationOffset, 0) * destinationOffset.normalized;
                        WorldCoords testPosition = airship.StateController.GetDestinationPos().GetValueOrDefault() - destinationOffset.normalized * angleInSeconds + axis * angleProtection;

                        PathfindingHelper.DrawCircle(angleProtection, WorldOriginManager.GetScenePosFromWorldCoords(testPosition), Color.white);
                        return;
                    }
                }
            }
            else
            {
                // Determine turn angle by time function
                airship.MovementSystem.ControlTurning(PhysicsHelper.CalculateShipTurning(airship, 0));
            }
          
        }

        /// <summary>
        /// Lays waypointAmount nodes evenly on a circle of radius checkDistance around the engaged
        /// target and copies them into StateController.ActionWaypoints. The default of -1 puts each
        /// node one unit from the target on the opposite side of its angle and makes NodeDistance
        /// negative.
        /// </summary>
        protected virtual void UpdateActionWaypoints(Airship airship, float checkDistance = -1)
        {
            Airship en = airship.StateController.GetEngagedTarget();

            if (en == null)
            {
                return;
            }
            
            Vector3 targetPosition = en.Position();
            int loopCount = 1;

            if (airship.StateController.FixedEngageSide != null)
            {
                if (airship.StateController.FixedEngageSide == OrientationTypes.Port)
                {
                    loopCount = -1;
                }
            }
            else
            {

                Vector3 cachedOffset = targetPosition - airship.Position();
                // Without a fixed side, the ring direction follows which side the target is on: a
                // negative value means the target lies to the ship's left, and loopCount becomes
                // -1, as it does for a fixed port side.
                if (Vector3.Dot(Vector3.Cross(airship.CacheTransform.forward, cachedOffset), airship.CacheTransform.up) < 0)
                {
                    loopCount = -1;
                }
            }

            float angleOffset = Mathf.PI * 2 / waypointAmount;
            // NodeDistance is the arc length between neighbouring nodes: radius 300 with 40 nodes
            // gives about 47.1 units.
            airship.StateController.NodeDistance = Mathf.PI * 2 * checkDistance / waypointAmount;

            int index = 0;
            for (int i = 0; i < waypointAmount; i++)
            {
                // Angles run from world +z toward +x. With loopCount -1 the index is reversed, so
                // with 40 nodes node 0 sits at 2π (the same point as 0) and node 1 at 351 degrees
                // instead of 9.
                var angle = (loopCount == 1) ? angleOffset * i : angleOffset * (waypointAmount - i);
                var point = targetPosition + checkDistance * new Vector3(Mathf.Sin(angle), 0, Mathf.Cos(angle));

                // Add new node to list
                if (customTransforms.Count > index)
                {
                    customTransforms[index].position = point;
                }
                else
                {
                    customTransforms.Add(new CustomTransform {position = point});
                }

                index++;
            }
            
            // The array is rebuilt, and progress reset to 0, only when the node count changes;
            // otherwise existing entries are updated in place, so objects already stored there are
            // kept.
            if (airship.StateController.ActionWaypoints == null || airship.StateController.ActionWaypoints.Length != index)
            {
                airship.StateController.ActionWaypoints = new CustomTransform[index];
                airship.StateController.WaypointProgress = 0;
            }

            for (int i = 0; i < index; i++)
            {
                if (airship.StateController.ActionWaypoints[i] == null)
                {
                    // A new CustomTransform is built from the cache entry's position and rotation,
                    // so the array does not hold the cache objects themselves.
                    airship.StateController.ActionWaypoints[i] = new CustomTransform(customTransforms[i].position, customTransforms[i].rotation);
                }
                else
                {
                    airship.StateController.ActionWaypoints[i].position = customTransforms[i].position;
                    airship.StateController.ActionWaypoints[i].rotation = customTransforms[i].rotation;
                }
            }
           
        }

        /// <summary>
        /// Chooses the waypoint to head for and writes it as the destination. A lock node is the
        /// nearest node inside the forward cone that is more than 45 degrees off the line to the
        /// target. A near node is the nearest node in the forward half that is closer than the
        /// current node at index WaypointProgress. This method needs ActionWaypoints to be non-null
        /// and WaypointProgress to be a valid index.
        /// </summary>
        protected virtual void FindCurrentDestinationPoint(Airship airship, bool checkLeaveBattle = false)
        {
            Airship en = airship.StateController.GetEngagedTarget();

            if (en == null)
            {
                return;
            }
            
            Vector3 targetPosition = en.Position();
            Vector3 airshipPosition = airship.Position();

            Vector3 targetDirection = targetPosition - airshipPosition;

            CustomTransform[] waypoints = airship.StateController.ActionWaypoints;

            int nearPointIndex = -1;
            int lockPointIndex = -1;
            int PointAmount = waypoints.Length;
            Vector3 shipForwardVector =  airship.CacheTransform.forward;
            Vector3 sideVector =  airship.CacheTransform.right;

            //To handle fix angle controlling
            OrientationTypes? fixedSide =  airship.StateController.FixedEngageSide;


            // An empty array leaves progress and destination untouched.
            if (PointAmount > 0)
            {
                float nearDistance;
                if (waypoints[airship.StateController.WaypointProgress] == null)
                {
                    nearDistance = Vector3.Distance(airshipPosition, targetPosition);
                }
                else
                {
                    nearDistance = Vector3.Distance(airshipPosition, waypoints[airship.StateController.WaypointProgress].position);
                }

                // Starting at float.MaxValue makes the squared comparison run against infinity, so
                // the first node inside the cone always qualifies.
                float lookForwardLockDistance = float.MaxValue;
                for (int i = 0; i < PointAmount; i++)
                {
                    if (waypoints[i] == null)
                    {
                        continue;
                    }

                    // When the arc rule is off, the current node is skipped at once; when it is
                    // on, the current node must still reach the arc check so progress can step
                    // past it.
                    if (i == airship.StateController.WaypointProgress && !isAvoidFireArcNode)
                    {
                        continue;
                    }

                    Vector3 pointPosition = waypoints[i].position;

                    // Nodes farther than 900 units from the player's ship are ignored when
                    // checkLeaveBattle is set.
                    if (checkLeaveBattle)
                    {
                        if (Vector3.Distance(pointPosition, PlayerManager.Inst.Airship.GetPlayerShip().Position()) > 900)
                        {
                            continue;
                        }
                    }

                    if (isAvoidFireArcNode)
                    {
                        // The angle is measured against the target's port direction.
                        float targetToNodeAngle = Vector3.Angle(pointPosition - targetPosition, -en.CacheTransform.right);

                        // Bands by angle: 0 to 22.5 maps to Port, 67.5 to 112.5 to Bow, and 157.5
                        // to 180 to Starboard; nodes in the gaps between bands are not affected.
                        // Example: a node at 100 degrees is in the Bow band.
                        if (targetToNodeAngle <= 22.5f || (targetToNodeAngle >= 67.5f && targetToNodeAngle <= 112.5f) || (targetToNodeAngle >= 157.5f))
                        {
                            OrientationTypes orientation = OrientationTypes.Bow;
                            if (targetToNodeAngle <= 22.5f)
                            {
                                orientation = OrientationTypes.Port;
                            }
                            if (targetToNodeAngle >= 157.5f)
                            {
                                orientation = OrientationTypes.Starboard;
                            }
                            // If this airship's section of that orientation has potency, the node
                            // is never a candidate. If it is the current node, progress steps to
                            // the next index (wrapping to 0) and the near distance is measured
                            // from that node instead.
                            if (airship.PerformanceSystem.GetCurrentPotencyOfSection(orientation) > 0)
                            {
                                if (airship.StateController.WaypointProgress != i)
                                {
                                    continue;
                                }
                                airship.StateController.WaypointProgress = (airship.StateController.WaypointProgress + 1) % PointAmount;

                                nearDistance = Vector3.Distance(airshipPosition, waypoints[airship.StateController.WaypointProgress].position);
                                continue;
                            }
                        }
                    }

                    if (i == airship.StateController.WaypointProgress)
                    {
                        continue;
                    }

                    Vector3 offset = pointPosition - airshipPosition;
                    float distance = offset.sqrMagnitude;
                    // Nodes are judged against the direction the ship travels in: forward
                    // normally, left for a bow lock and right for a stern lock.
                    Vector3 flyVector = shipForwardVector;
                    if (fixedSide != null)
                    {
                        if (fixedSide == OrientationTypes.Bow)
                        {
                            flyVector = -sideVector;
                        }
                        else if (fixedSide == OrientationTypes.Stern)
                        {
                            flyVector = sideVector;
                        }
                    }

                    float angle = Vector3.Angle(offset, flyVector);

                    if (angle <= (frontNodeAngle * 0.5f) && Vector3.Angle(offset, targetDirection) > 45f && distance < lookForwardLockDistance * lookForwardLockDistance)
                    {
                        lockPointIndex = i;
                        lookForwardLockDistance = offset.magnitude;
                    }

                    // Distances are compared squared against the squared best so far. The near
                    // test admits only nodes in the forward half that beat the current node's
                    // distance.
                    if (angle < 90f && distance < nearDistance * nearDistance)
                    {
                        nearPointIndex = i;
                        nearDistance = offset.magnitude;
                    }
                }

                // A lock node ahead in index order becomes the destination at once; a lock node at
                // or behind the current index is treated as the near node instead.
                if (lockPointIndex != -1)
                {
                    if (airship.StateController.WaypointProgress < lockPointIndex)
                    {
                        airship.StateController.WaypointProgress = lockPointIndex;
                        airship.StateController.SetDestinationPos(waypoints[airship.StateController.WaypointProgress].position);
                        return;
                    }

                    nearPointIndex = lockPointIndex;
                }

                // With no candidate, the current node is kept.
                if (nearPointIndex == -1)
                {
                    nearPointIndex = airship.StateController.WaypointProgress;
                }

                // Is going in loop, the transition from the last node to the first counts as going forward
                if (isLoopWaypoint && (airship.StateController.WaypointProgress <= nearPointIndex || (airship.StateController.WaypointProgress == PointAmount - 1 && nearPointIndex == 0)))
                {
                    // When moving forward in the loop, the choice moves one node further once the
                    // current destination is within three quarters of NodeDistance. Example: a
                    // NodeDistance of 47.1 gives a buffer of about 35.3 units.
                    if (airship.StateController.GetDestinationPos() != null)
                    {
                        Vector3 nodeOffset = WorldOriginManager.GetScenePosFromWorldCoords(airship.StateController.GetDestinationPos().Value) - airshipPosition;
                        float TransitionBuffer = airship.StateController.NodeDistance * 0.75f;
                        if (nodeOffset.sqrMagnitude < TransitionBuffer * TransitionBuffer)
                        {
                            nearPointIndex = (nearPointIndex + 1) % PointAmount;
                        }

                        if (nearPointIndex != airship.StateController.WaypointProgress)
                        {
                            airship.StateController.WaypointProgress = nearPointIndex;
                        }
                    }
                }
                else if (nearPointIndex != airship.StateController.WaypointProgress)
                {
                    // When moving backward, or with looping off, the candidate is taken only if it
                    // lies at a smaller angle from the ship's forward direction than the current
                    // destination.
                    if (airship.StateController.GetDestinationPos() != null)
                    {
                        Vector3 pos = WorldOriginManager.GetScenePosFromWorldCoords(airship.StateController.GetDestinationPos().Value);
                        Vector3 pos2 = waypoints[nearPointIndex].position;

                        float diffAngle = Vector3.Angle(pos - airshipPosition, shipForwardVector);
                        float diffAngle2 = Vector3.Angle(pos2 - airshipPosition, shipForwardVector);

                        if (diffAngle > diffAngle2)
                        {
                            airship.StateController.WaypointProgress = nearPointIndex;

                        }
                    }

                    
                }

                // A null node falls back to node 0, and a null node 0 falls back to the target's
                // own position.
                if (waypoints[airship.StateController.WaypointProgress] == null)
                {
                    if (waypoints[0] == null)
                    {
                        airship.StateController.SetDestinationPos(targetPosition);
                        return;
                    }
                    airship.StateController.SetDestinationPos(waypoints[0].position);
                }
                else
                {
                    airship.StateController.SetDestinationPos(waypoints[airship.StateController.WaypointProgress].position);
                }
                
            }
        }
        
    }
}
