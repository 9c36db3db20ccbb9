/*
 * Steers a ship along a half-ring of waypoints around its engaged target that starts straight
 * ahead of the target and runs toward its stern. While the ship holds the captain role, Act first
 * picks a node from the ring built on the previous call, then rebuilds the ring and then calls
 * MaintainHighFirePowerEngageSide. MoveAndTurn moves toward the chosen node and turns with
 * disFromEngagedHostile. Because the selection runs before the rebuild, it must cope with a
 * missing array, and the ring radius trails the distance UpdateActionWaypoints computes by one
 * call.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Talents/Captain/SternRakeAction")]
    public class SternRakeAction : BaseCaptainTacticAction
    {
        /// <summary>
        /// Read only in OnSternRakeAct. When it is true and the engage side is unset or the enum's
        /// zero member, MoveToDestinationPos receives whether the ship is inside the battle minimum
        /// distance instead of false.
        /// </summary>
        [Header("To prevent fixed engaged Bow to goes within minimum distance from engaged target")]
        public bool PreventGoingIntoMinDis = true;
        /// <summary>
        /// Same setup as OutmaneuverAction.OnActivate, except that CalculateDirectionToTarget is
        /// not called.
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
        }

        public override void Act(Airship airship)
        {
            if (airship.StateController.HasFlag(BattleOfficerActiveStates.Captain))
            {
                FindCurrentDestinationPoint(airship, airship.navData.IsReachingBattleBorder);
                // disFromEngagedHostile is passed before this call overwrites it, so the ring uses
                // whichever distance was written last, by a previous call or by
                // CalculateDisFromEngagedHostile.
                UpdateActionWaypoints(airship, disFromEngagedHostile);
                MaintainHighFirePowerEngageSide(airship);
            }
        }

        protected override void MoveAndTurn(Airship airship)
        {
            if (airship.StateController.GetEngagedTarget() == null) return;

            OnSternRakeAct(airship);
        }

        private void OnSternRakeAct(Airship airship)
        {
            if (PreventGoingIntoMinDis)
            {
                // GetValueOrDefault maps null to the enum's zero value, so an unset engage side
                // takes this branch as well as whichever member is zero.
                if (airship.StateController.FixedEngageSide.GetValueOrDefault() == default(OrientationTypes))
                {
                    bool invadingBattleMinDis = airship.navData.IsInvadingBattleMinimumDistance();
                    // if sternrake is active engaged with bow section, cant allow to dodge
                    MoveToDestinationPos(airship, 1.0f, invadingBattleMinDis);
                }
                else
                {
                    MoveToDestinationPos(airship, 1.0f, false);
                }
            }
            else
            {
                MoveToDestinationPos(airship, 1.0f, false);
            }

            ControlTurning(airship, disFromEngagedHostile);
        }

        protected override void CalculateDisFromEngagedHostile(Airship airship)
        {
            if (airship.StateController.GetEngagedTarget() == null) return;

            // When no side is fixed, this looks up the enum's zero member, while
            // UpdateActionWaypoints uses Starboard for the same case, so the two writers of
            // disFromEngagedHostile can produce different distances.
            disFromEngagedHostile =
                airship.PerformanceSystem.GetCoverageDistanceBasedOnWeaponRange(airship.StateController.FixedEngageSide.GetValueOrDefault(), FocusFirePowerPercent);
        }

        /// <summary>
        /// Builds the same π/n-spaced half-ring as OutmaneuverAction, but with a single orientation
        /// and no section lookup. Node 0 sits straight ahead of the target and the last node one
        /// step short of straight behind it, while goingRight decides which side of the target the
        /// ring passes.
        /// </summary>
        protected override void UpdateActionWaypoints(Airship airship, float checkDistance = -1)
        {
            Airship targetShip = airship.StateController.GetEngagedTarget();
            if (targetShip == null)
                return;

            disFromEngagedHostile = airship.PerformanceSystem.GetCoverageDistanceBasedOnWeaponRange(airship.StateController.FixedEngageSide ?? OrientationTypes.Starboard, FocusFirePowerPercent);



            if (airship.StateController.ActionWaypoints == null || airship.StateController.ActionWaypoints.Length != waypointAmount)
            {
                airship.StateController.ActionWaypoints = new CustomTransform[waypointAmount];

                airship.StateController.WaypointProgress = 0;
            }

            bool goingRight;
            if (airship.StateController.FixedEngageSide == OrientationTypes.Starboard)
            {
                goingRight = true;
            }
            else if (airship.StateController.FixedEngageSide == OrientationTypes.Port)
            {
                goingRight = false;
            }
            else
            {
                // With no fixed side, the ring passes on whichever side of the target the ship
                // already is, as the example below shows.
                goingRight = Vector3.Dot(targetShip.transform.right, (airship.transform.position - targetShip.transform.position)) >= 0;
            }


            int dir = goingRight ? 1 : -1;

            Vector3 calculatedDestination;
            calculatedDestination = airship.StateController.ActionWaypoints[0] == null ?
                airship.StateController.GetEngagedTarget().Position() : airship.StateController.ActionWaypoints[0].position;

            float currentEnemyAngle = targetShip.Rotation().eulerAngles.y * Mathf.Deg2Rad;

            float stepAngle = Mathf.PI / waypointAmount;

            // Derived from checkDistance, the radius passed in, not from the value just written to
            // disFromEngagedHostile.
            airship.StateController.NodeDistance = 2 * Mathf.PI * checkDistance / waypointAmount;

            for (int i = 0; i < waypointAmount; i++)
            {
                float angleOffset = dir == 1 ?
                    (stepAngle * i + currentEnemyAngle) :
                    (stepAngle * (waypointAmount - i) + currentEnemyAngle);

                if (!goingRight)
                {
                    angleOffset += Mathf.PI;
                }


                // (sin a, 0, cos a) is the forward direction for a heading of a radians. Example
                // with 4 nodes, yaw 0 and radius 100: goingRight gives (0, 100), (70.7, 70.7),
                // (100, 0), (70.7, -70.7), passing the target's right; otherwise (0, 100), (-70.7,
                // 70.7), (-100, 0), (-70.7, -70.7), passing its left.
                calculatedDestination = targetShip.Position() + checkDistance * new Vector3(
                    Mathf.Sin(angleOffset),
                    0,
                    Mathf.Cos(angleOffset));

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
                Debug.DrawLine(airship.StateController.ActionWaypoints[i - 1].position, airship.StateController.ActionWaypoints[i].position, Color.Lerp(Color.red, Color.green, (float)i / waypointAmount));

            }

        }

        /// <summary>
        /// Uses the same selection rules as OutmaneuverAction.FindCurrentDestinationPoint, except
        /// that a missing node array counts as zero nodes. In that case nothing is chosen and no
        /// destination is set, which can happen on the first Act here, since the ring is built only
        /// after this runs.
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

            int parallelArrayCount = nodes == null ? 0 : nodes.Length;

            Vector3 direction = airship.CacheTransform.forward;
            Vector3 rightDirection = airship.CacheTransform.right;

            //use to avoid change destination waypoint by frontend nodes when battle station haven't reach yet
            OrientationTypes? engageType = airship.StateController.FixedEngageSide;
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

                float shortestToTarget = float.MaxValue;

                Vector3 tempVector3;
                float tempFloat;
                float angle;

                for (int i = 0; i < parallelArrayCount; i++)
                {
                    CustomTransform node = nodes[i];

                    if (node == null || (i == airship.StateController.WaypointProgress && !isAvoidFireArcNode))
                        continue;

                    Vector3 nodePosition = node.position;

                    if (isAvoidFireArcNode)
                    {
                        // nodeAngle is unsigned. A node straight off the target's port side
                        // measures 0 and is tested as Port, one off its starboard side measures
                        // 180 and is tested as Starboard, and one straight ahead or astern
                        // measures 90 and is tested as Bow. A node at 45 degrees is in no zone and
                        // goes on to the distance checks.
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

                                // Reached only when this ship's own PerformanceSystem reports the
                                // zone's section above Neutral by numeric enum value. Progress
                                // then moves on one node, and the distance threshold follows the
                                // new current node.
                                airship.StateController.WaypointProgress = (airship.StateController.WaypointProgress + 1) % parallelArrayCount;
                                selectNodeDistance = Vector3.Distance(selfPosition, nodes[airship.StateController.WaypointProgress].position);
                                continue;
                            }
                        }
                    }

                    if (i == airship.StateController.WaypointProgress)
                        continue;

                    tempVector3 = nodePosition - selfPosition;
                    tempFloat = tempVector3.sqrMagnitude;

                    Vector3 tempDirection = direction;

                    // A fixed Bow side measures the cone from the ship's left (-right) and a fixed
                    // Stern side from its right. Port, Starboard or no fixed side use the ship's
                    // forward.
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

                    angle = Vector3.Angle(tempVector3, tempDirection);
                    // A node inside the cone but more than 45 degrees off the bearing to the
                    // target is dropped entirely, which also skips the last-node check below.
                    // Otherwise the nearest such node becomes the middle candidate.
                    if (angle <= frontNodeAngle * 0.5f)
                    {
                        float angleToTarget = Vector3.Angle(tempVector3, targetDir);

                        if (angleToTarget > 45f)
                            continue;

                        if (tempFloat < shortestToTarget * shortestToTarget)
                        {
                            reachableMiddleIndex = i;
                            shortestToTarget = tempVector3.magnitude;
                        }
                    }

                    // Only a node in front and closer than the current threshold matters here, and
                    // only when the ship entered on the final node. It then decides between
                    // staying there and the middle candidate seen so far in the loop.
                    if (angle < 90f)
                    {
                        if (tempFloat < selectNodeDistance * selectNodeDistance)
                        {
                            Vector3 temp = nodes[currentNodeProgress].position - selfPosition;

                            if (currentNodeProgress == waypointAmount - 1)
                            {
                                if (reachableMiddleIndex != -1)
                                {
                                    // Integer division: with 8 nodes this is 4, so middle
                                    // candidates 5 to 7 keep the ship on the last node.
                                    if (reachableMiddleIndex > waypointAmount / 2)
                                    {
                                        reachableLastIndex = currentNodeProgress;
                                        selectNodeDistance = temp.magnitude;
                                    }
                                    //new distance to midNode is close
                                    else if (airship.StateController.NodeDistance * 0.75f * (waypointAmount - reachableMiddleIndex) < temp.sqrMagnitude)
                                    {
                                        // Compares NodeDistance × 0.75 × the number of nodes after
                                        // the candidate with the squared distance to the entry
                                        // node. With NodeDistance 78.5, 8 nodes and candidate 2,
                                        // the left side is about 353, so this branch runs once the
                                        // entry node is farther than about 18.8 units. The
                                        // candidate replaces the index after the loop anyway, so
                                        // what lasts from here is the tighter selectNodeDistance.
                                        reachableLastIndex = reachableMiddleIndex;
                                        selectNodeDistance = tempVector3.magnitude;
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

                if (reachableMiddleIndex != -1)
                {
                    reachableLastIndex = reachableMiddleIndex;
                }

                if (reachableMiddleIndex == -1)
                {
                    // Nothing was chosen. A ship that entered on the last node stays there,
                    // undoing any wrap to 0 from the fire-arc step; otherwise the possibly
                    // advanced progress is kept.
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
    }
}
