/*
 * Steers a ship around its engaged target along a half-ring of waypoints that runs toward the side
 * of the target holding the section FindLeastFirePowerPotencySection returns. On each Act,
 * OnOutmaneuverAct rebuilds the ring in UpdateActionWaypoints. FindCurrentDestinationPoint then
 * picks one node and hands its position to SetDestinationPos, and MoveAndTurn moves and turns
 * toward that destination. The node array, the current node index (WaypointProgress) and
 * NodeDistance are kept on the ship's StateController, so they carry over between calls.
 * UpdateActionWaypoints has to run before the selection, because only it allocates the array that
 * the selection indexes.
 */
using UnityEngine;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Talents/Captain/OutmaneuverAction")]
    public class OutmaneuverAction : BaseCaptainTacticAction
    {
        /// <summary>
        /// Claims the captain, navigator and gunner roles unless the ship already has the VIP flag,
        /// and replaces every obstacle flag with this asset's ObstacleFlags. It also clears
        /// FixedEngageSide, so until a side is fixed again UpdateActionWaypoints picks its sweep
        /// direction from which side of the target the ship is on.
        /// </summary>
        public override void OnActivate(Airship airship)
        {
            base.OnActivate(airship);

            // prevent override vip state
            if (!airship.StateController.HasFlag(BattleOfficerActiveStates.VIP))
            {
                airship.StateController.SetFlag(BattleOfficerActiveStates.Captain);
                airship.StateController.SetFlag(BattleOfficerActiveStates.Navigator);
                airship.StateController.SetFlag(BattleOfficerActiveStates.Gunner);
            }

            airship.StateController.OverrideAllObstacleFlags(ObstacleFlags);
            airship.StateController.FixedEngageSide = null;

            // confirmed with designer that captain auto
            // target bear direction will not get override
            // from other talent (or manual control)
            // each time
            airship.StateController.CalculateDirectionToTarget();
        }

        /// <summary>
        /// Runs only while the ship holds the captain role. A flagship always runs the tactic. Any
        /// other ship skips it while IsRegrouping is set, a flag RegroupAction sets in its Act and
        /// clears when deactivated, so an escort heading back to formation does not also follow
        /// this ring.
        /// </summary>
        public override void Act(Airship airship)
        {
            if (airship.StateController.HasFlag(BattleOfficerActiveStates.Captain))
            {
                if (airship.navData.IsFlagShip)
                {
                    OnOutmaneuverAct(airship);
                }
                else
                {
                    if (!airship.StateController.IsRegrouping)
                    {
                        OnOutmaneuverAct(airship);
                    }

                }
            }
        }

        private void OnOutmaneuverAct(Airship airship)
        {
            MaintainHighFirePowerEngageSide(airship);
            // disFromEngagedHostile is passed by value, so the ring radius is the value held
            // before this call. UpdateActionWaypoints then overwrites the field with a
            // weapon-range distance that only the next ring and MoveAndTurn see.
            UpdateActionWaypoints(airship, disFromEngagedHostile);
            FindCurrentDestinationPoint(airship, airship.navData.IsReachingBattleBorder);
        }

        protected override void MoveAndTurn(Airship airship)
        {
            if (airship.StateController.GetEngagedTarget() == null) return;

            // The third argument is always false here, unlike SternRakeAction, which can pass
            // whether the ship is inside the battle minimum distance.
            MoveToDestinationPos(airship, 1.0f, false);

            ControlTurning(airship, disFromEngagedHostile);
        }

        // find see if enemy have weak sections
        // if they got then focus to target
        // if no field, then def to its strongest section
        protected override void CalculateDisFromEngagedHostile(Airship airship)
        {
            if (airship.StateController.GetEngagedTarget() == null) return;

            // UpdateActionWaypoints also assigns this field, from weapon range for the fixed
            // engage side, so the value MoveAndTurn turns with depends on which of the two wrote
            // last.
            disFromEngagedHostile =
                GetCoverageDistanceViaSectionFirePower(airship);
        }

        /// <summary>
        /// Places n = waypointAmount nodes π/n radians apart at radius checkDistance. Node 0 lies
        /// on the side of the target opposite the section FindLeastFirePowerPotencySection returns,
        /// and the last node stops one step short of that section's side. Both values of goingRight
        /// start from the same node 0 and sweep around in opposite senses.
        /// </summary>
        protected override void UpdateActionWaypoints(Airship airship, float checkDistance = -1)
        {
            Airship target = airship.StateController.GetEngagedTarget();
            if (target == null)
                return;

            OrientationTypes leastFireSection = target.PerformanceSystem.FindLeastFirePowerPotencySection();

            disFromEngagedHostile = airship.PerformanceSystem.GetCoverageDistanceBasedOnWeaponRange(airship.StateController.FixedEngageSide ?? OrientationTypes.Starboard, FocusFirePowerPercent);

            // The array is replaced only when it is missing or when waypointAmount has changed.
            // WaypointProgress is reset to 0 along with it, since an index into the old array may
            // be out of range for the new one.
            if (airship.StateController.ActionWaypoints == null || airship.StateController.ActionWaypoints.Length != waypointAmount)
            {
                airship.StateController.ActionWaypoints = new CustomTransform[waypointAmount];

                airship.StateController.WaypointProgress = 0;
            }

            bool goingRight;
            if(airship.StateController.FixedEngageSide == OrientationTypes.Starboard)
            {
                goingRight = true;
            }
            else if(airship.StateController.FixedEngageSide == OrientationTypes.Port)
            {
                goingRight = false;
            }
            else
            {
                // A non-negative dot product puts the ship on the target's right-hand half, so a
                // ship exactly on the target's fore-and-aft line counts as going right.
                goingRight = Vector3.Dot(target.transform.right, (airship.transform.position - target.transform.position)) >= 0;
            }


            int dir = goingRight ? 1 : -1;

            Vector3 calculatedDestination;
            calculatedDestination = airship.StateController.ActionWaypoints[0] == null ?
                airship.StateController.GetEngagedTarget().Position() : airship.StateController.ActionWaypoints[0].position;

            float currentEnemyAngle = target.Rotation().eulerAngles.y * Mathf.Deg2Rad;

            // Half a circle split into n steps: with 8 nodes each step is 22.5 degrees, so the
            // nodes cover 0 to 157.5 degrees from the start.
            float stepAngle = Mathf.PI / waypointAmount;

            // This is a full circumference divided by n, which is twice the arc between
            // neighbouring nodes here; FindCurrentDestinationPoint weighs it when deciding whether
            // to leave the last node. Example: radius 100 and 8 nodes give about 78.5, while
            // neighbours lie about 39.3 apart along the arc.
            airship.StateController.NodeDistance = 2 * Mathf.PI * checkDistance / waypointAmount;

            for (int i = 0; i < waypointAmount; i++)
            {
                // For goingRight the angle grows from the target's yaw. Otherwise it counts down
                // from π, and the extra π added below brings node 0 to yaw plus 2π, which is the
                // same point, so only the sweep direction differs.
                float angleOffset = dir == 1 ?
                    (stepAngle * i + currentEnemyAngle) :
                    (stepAngle * (waypointAmount - i) + currentEnemyAngle);

                if (!goingRight)
                {
                    angleOffset += Mathf.PI;
                }

                // Example with 4 nodes, target yaw 0, radius 100, the Bow case and goingRight:
                // angleOffset is 0, 45, 90 and 135 degrees. That gives x,z offsets (0, -100),
                // (-70.7, -70.7), (-100, 0) and (-70.7, 70.7), so the path starts behind the
                // target and ends short of its bow at (0, 100). The other cases are the same ring
                // turned so it ends toward their own section.
                switch (leastFireSection)
                {
                    case OrientationTypes.Bow:
                        {
                            calculatedDestination = target.Position() + checkDistance * new Vector3(-Mathf.Sin(angleOffset), 0f, -Mathf.Cos(angleOffset));
                        }
                        break;
                    case OrientationTypes.Starboard:
                        {
                            calculatedDestination = target.Position() + checkDistance * new Vector3(-Mathf.Cos(angleOffset), 0f, Mathf.Sin(angleOffset));
                        }
                        break;
                    case OrientationTypes.Stern:
                        {
                            calculatedDestination = target.Position() + checkDistance * new Vector3(Mathf.Sin(angleOffset), 0f, Mathf.Cos(angleOffset));
                        }
                        break;
                    case OrientationTypes.Port:
                        {
                            calculatedDestination = target.Position() + checkDistance * new Vector3(Mathf.Cos(angleOffset), 0f, -Mathf.Sin(angleOffset));
                        }
                        break;
                }


                if (airship.StateController.ActionWaypoints[i] != null)
                {
                    airship.StateController.ActionWaypoints[i].position = calculatedDestination;
                }
                else
                {
                    airship.StateController.ActionWaypoints[i] = new CustomTransform() { position = calculatedDestination };
                }
            }

            for (int i = 1; i < waypointAmount; i++)
            {
                Debug.DrawLine(
                    airship.StateController.ActionWaypoints[i - 1].position,
                    airship.StateController.ActionWaypoints[i].position,
                    Color.Lerp(Color.red
                    , Color.green
                    , (float)i / waypointAmount)
                    );
            }
        }

        /// <summary>
        /// Picks the ring node to head for and passes its position to SetDestinationPos. Starting
        /// from the current node, it can step past that node when isAvoidFireArcNode is set. It
        /// prefers the nearest node inside the forward cone that is also within 45 degrees of the
        /// bearing to the target, and it keeps a ship that is on the final node from dropping back
        /// to the first few nodes. An empty chosen slot falls back to node 0, then to the target's
        /// own position.
        /// </summary>
        protected override void FindCurrentDestinationPoint(Airship airship, bool checkLeaveBattle = false)
        {
            Airship targetShip = airship.StateController.GetEngagedTarget();
            if (targetShip == null)
                return;

            Vector3 engageTargetPosition = targetShip.Position();
            Vector3 selfPosition = airship.Position();

            Vector3 targetDir = engageTargetPosition - selfPosition;

            // Calculate where should ship heading to //
            CustomTransform[] nodes = airship.StateController.ActionWaypoints;

            int reachableLastIndex = -1;
            int reachableMiddleIndex = -1;

            int parallelArrayCount = nodes.Length;

            Vector3 direction = airship.CacheTransform.forward;
            Vector3 rightDirection = airship.CacheTransform.right;

            //use to avoid change destination waypoint by frontend nodes when battle station haven't reach yet
            OrientationTypes? engageType = airship.StateController.FixedEngageSide;
            // Progress on entry. The fire-arc step may advance WaypointProgress during the loop,
            // but the last-node checks below keep using this value.
            int currentNodeProgress = airship.StateController.WaypointProgress;

            if (parallelArrayCount > 0)
            {
                float selectNodeDistance;

                if (nodes[airship.StateController.WaypointProgress] == null)
                {
                    selectNodeDistance = Vector3.Distance(selfPosition, engageTargetPosition);
                }
                else
                {
                    selectNodeDistance = Vector3.Distance(selfPosition, nodes[airship.StateController.WaypointProgress].position);
                }

                // Squaring float.MaxValue gives infinity in float arithmetic, so the first node
                // that reaches the middle-candidate check is taken as the candidate.
                float shortestToTarget = float.MaxValue;

                Vector3 toNode;
                float nodeSqrDistance;
                float angle;

                for (int i = 0; i < parallelArrayCount; i++)
                {
                    CustomTransform node = nodes[i];

                    // The current node only goes through the fire-arc check; it is never compared
                    // against itself.
                    if (node == null || (i == airship.StateController.WaypointProgress && !isAvoidFireArcNode))
                        continue;

                    Vector3 nodePosition = node.position;

                    if (isAvoidFireArcNode)
                    {
                        // Angle measured against the target's port direction, so near 0, 90 or
                        // 180 degrees the node is treated as lying in a fire arc.
                        float nodeAngle = Vector3.Angle(nodePosition - engageTargetPosition, -targetShip.CacheTransform.right);
                        if (nodeAngle <= 22.5f || (nodeAngle >= 67.5f && nodeAngle <= 112.5f) || nodeAngle >= 157.5f)
                        {
                            OrientationTypes tempOrientationSelection = OrientationTypes.Bow;

                            if (nodeAngle <= 22.5f)
                            {
                                tempOrientationSelection = OrientationTypes.Port;
                            }

                            if (nodeAngle >= 157.5f)
                            {
                                tempOrientationSelection = OrientationTypes.Starboard;
                            }

                            //check node in enemy firing arc or not
                            if ((int)airship.PerformanceSystem.GetCurrentPotencyOfSection(tempOrientationSelection) > (int)OrientationPotencyLevel.Neutral)
                            {
                                // Only the current node advances progress by one (wrapping);
                                // any other node in such a zone is ignored.
                                if (airship.StateController.WaypointProgress != i)
                                    continue;

                                // Example: with progress at 2 and node 2 in a zone, progress
                                // becomes 3. When the loop reaches i = 3, that node is now the
                                // current one and is tested the same way, so a run of consecutive
                                // zoned nodes can be passed in one call. From the last node,
                                // progress wraps to 0, which this loop has already passed.
                                airship.StateController.WaypointProgress = (airship.StateController.WaypointProgress + 1) % parallelArrayCount;
                                selectNodeDistance = Vector3.Distance(selfPosition, nodes[airship.StateController.WaypointProgress].position);
                                continue;
                            }
                        }
                    }

                    if (i == airship.StateController.WaypointProgress)
                        continue;

                    toNode = nodePosition - selfPosition;
                    nodeSqrDistance = toNode.sqrMagnitude;

                    Vector3 tempDirection = direction;

                    if (engageType != null)
                    {
                        if (engageType == OrientationTypes.Bow)
                        {
                            tempDirection = -rightDirection;
                        }
                        else if (engageType == OrientationTypes.Stern)
                        {
                            tempDirection = rightDirection;
                        }
                    }

                    angle = Vector3.Angle(toNode, tempDirection);
                    if (angle <= frontNodeAngle * 0.5f)
                    {
                        float angleToTarget = Vector3.Angle(toNode, targetDir);

                        if (angleToTarget > 45f)
                            continue;

                        if (nodeSqrDistance < shortestToTarget * shortestToTarget)
                        {
                            reachableMiddleIndex = i;
                            shortestToTarget = toNode.magnitude;
                        }
                    }

                    if (angle < 90f)
                    {
                        if (nodeSqrDistance < selectNodeDistance * selectNodeDistance)
                        {
                            Vector3 temp = nodes[currentNodeProgress].position - selfPosition;

                            if (currentNodeProgress == waypointAmount - 1)
                            {
                                if (reachableMiddleIndex != -1)
                                {
                                    if (reachableMiddleIndex > waypointAmount / 2)
                                    {
                                        reachableLastIndex = currentNodeProgress;
                                        selectNodeDistance = temp.magnitude;
                                    }
                                    //new distance to midNode is close
                                    else if (airship.StateController.NodeDistance * 0.75f * (waypointAmount - reachableMiddleIndex) < temp.sqrMagnitude)
                                    {
                                        reachableLastIndex = reachableMiddleIndex;
                                        selectNodeDistance = toNode.magnitude;
                                    }
                                    else
                                    {
                                        reachableLastIndex = currentNodeProgress;
                                        selectNodeDistance = temp.magnitude;
                                    }
                                }
                                else
                                {
                                    reachableLastIndex = currentNodeProgress;
                                    selectNodeDistance = temp.magnitude;
                                }
                            }
                        }
                    }
                }

                // Any middle candidate overrides the loop's last-node choice, so those branches
                // only changed selectNodeDistance for the nodes after them.
                if (reachableMiddleIndex != -1)
                {
                    reachableLastIndex = reachableMiddleIndex;
                }

                if (reachableMiddleIndex == -1)
                {
                    if (reachableLastIndex == -1)
                    {
                        if (currentNodeProgress == waypointAmount - 1)
                        {
                            reachableLastIndex = currentNodeProgress;
                        }
                        else
                        {
                            reachableLastIndex = airship.StateController.WaypointProgress;
                        }
                    }
                }

                if (reachableLastIndex != airship.StateController.WaypointProgress)
                {
                    // A ship that started on the final node refuses a jump to nodes 0, 1 or 2, so
                    // it is not sent back to the beginning of the ring.
                    if (reachableLastIndex < 3 && currentNodeProgress == waypointAmount - 1)
                    {
                        reachableLastIndex = currentNodeProgress;
                    }

                    airship.StateController.WaypointProgress = reachableLastIndex;
                }

                if (nodes[airship.StateController.WaypointProgress] == null)
                {
                    if (nodes[0] == null)
                    {
                        airship.StateController.SetDestinationPos(engageTargetPosition);
                        return;
                    }
                    else
                    {
                        airship.StateController.SetDestinationPos(nodes[0].position);
                        return;
                    }
                }
                else
                {
                    airship.StateController.SetDestinationPos(nodes[airship.StateController.WaypointProgress].position);
                }
            }
        }

        /// <summary>
        /// Places the destination disFromEngagedHostile from the target, straight out from the
        /// section FindLeastFirePowerPotencySection returns: Bow ahead, Starboard to the right,
        /// Stern behind, Port to the left. The point is converted with
        /// WorldOriginManager.GetWorldCoordsFromScenePos, and a section matching none of the cases
        /// leaves the zero vector. Unlike the ring, it yields a single point and touches no
        /// waypoints.
        /// </summary>
        protected void TempFindCurrentDestinationPoint(Airship airship)
        {
            Airship targetShip = airship.StateController.GetEngagedTarget();
            if (targetShip == null)
                return;

            Vector3 dir = airship.StateController.GetDirectionFromTarget();

            OrientationTypes leastFireSection = targetShip.PerformanceSystem.FindLeastFirePowerPotencySection();

            Vector3 calculatedDestination = new Vector3();
            switch (leastFireSection)
            {
                case OrientationTypes.Bow:
                    {
                        calculatedDestination = targetShip.transform.position + targetShip.transform.forward * disFromEngagedHostile;
                    }
                    break;
                case OrientationTypes.Starboard:
                    {
                        calculatedDestination = targetShip.transform.position + targetShip.transform.right * disFromEngagedHostile;
                    }
                    break;
                case OrientationTypes.Stern:
                    {
                        calculatedDestination = targetShip.transform.position - targetShip.transform.forward * disFromEngagedHostile;
                    }
                    break;
                case OrientationTypes.Port:
                    {
                        calculatedDestination = targetShip.transform.position - targetShip.transform.right * disFromEngagedHostile;
                    }
                    break;
            }

            airship.StateController.SetDestinationPos(WorldOriginManager.GetWorldCoordsFromScenePos(calculatedDestination));
        }
    }
}
