/*
 * Chooses which point of the scene's CircleWaypoints loop the shared DestinationPoint holds,
 * working with a follower that sets reachedDestination on arrival. After an arrival, it steps the
 * loop index one point in the direction the ship faces and empties the shared waypoint list so a
 * route gets rebuilt. Otherwise, when that list is empty or the destination has moved, it finds
 * the nearest point, then picks the neighbour PathfindingHelper reports as quickest to reach.
 * Every call writes the chosen waypoint and its position back into DestinationPoint.
 */
using System.Collections.Generic;
using UnityEngine;
using PluggableAI;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Talents/Test/IdentifyWaypointAction")]
    public class IdentifyWaypointAction : BaseTalentAction
    {
        private List<RoutePoint> waypointList;
        private CircleWaypoints waypointContainer;
        private CustomTransform[] waypoints;

        private float distanceBetweenPoints, minDistance, minTravelTime;
        private float turningRadius;
        private int selectedPointIndex, fastestPointIndex, tmpIndex;
        private MovementInfo fastestMmInfo;
        /// <summary>
        /// Half-width of the neighbour window searched on each side of the nearest waypoint.
        /// </summary>
        private int k = 4;
        private int direction;

        public override void Act(Airship airship)
        {
            IdentifyWaypoint(airship);
        }

        private void IdentifyWaypoint(Airship airship)
        {
            // The container is looked up on every call, so a CircleWaypoints object must exist in
            // the scene.
            waypointContainer = FindObjectOfType<CircleWaypoints>();
            waypoints = waypointContainer.allWaypoints;

            if (DestinationPoint.reachedDestination)
            {
                // The index steps forward (+1) when the next point in the loop lies ahead of or
                // level with the ship's nose, and back (-1) otherwise.
                direction = Vector3.Dot(airship.transform.forward, waypointContainer.allWaypoints[(waypointContainer.currentWaypointIndex + 1) % waypoints.Length].position - airship.transform.position) >= 0 ? 1 : -1;
                waypointContainer.currentWaypointIndex += direction;
                // Adding the length before the modulo keeps the index non-negative: with 8 points,
                // index 0 stepping back gives 0 - 1 + 8 = 7, then 7 % 8 = 7.
                waypointContainer.currentWaypointIndex += waypoints.Length;
                waypointContainer.currentWaypointIndex %= waypoints.Length;
                DestinationPoint.reachedDestination = false;

                // Emptying the list makes the follower's empty-list check build a route to the new
                // point.
                WaypointGenerator.SetWaypointList(new List<RoutePoint>());
            }
            else
            {
                waypointList = WaypointGenerator.GetWaypointList();

                // Every call ends by storing the destination's position, so this difference
                // exceeds one unit only if the waypoint itself moved since the last call.
                if (waypointList.Count == 0 || (DestinationPoint.destination.position - DestinationPoint.prevDestinationPoint).magnitude > 1f) // destination has changed
                {
                    ShipPerformances shipPerformances = new ShipPerformances(airship.PerformanceSystem.GetMaxForwardSpeed(), airship.PerformanceSystem.GetMaxSideSpeed(), airship.PerformanceSystem.GetMaxTurn());
                    turningRadius = PathfindingHelper.GetTurningRadius(shipPerformances);

                    minDistance = float.MaxValue;
                    for (int i = 0; i < waypoints.Length; i++)
                    {
                        distanceBetweenPoints = Vector3.Distance(waypoints[i].position, airship.transform.position);
                        if (distanceBetweenPoints < minDistance)
                        {
                            selectedPointIndex = i;
                            minDistance = distanceBetweenPoints;
                        }
                    }

                    minTravelTime = float.MaxValue;
                    fastestPointIndex = -1;
                    for (int i = -k; i <= k; i++)
                    {
                        // The window wraps around the loop: with 8 points and nearest index 1,
                        // offset -4 gives (1 - 4 + 8) % 8 = 5.
                        tmpIndex = (selectedPointIndex + i + waypoints.Length) % waypoints.Length;

                        MovementInfo mmInfo = PathfindingHelper.FindFastestMovementType(airship.transform, waypoints[tmpIndex], turningRadius, shipPerformances);

                        // The lowest reported travel time wins, and the first one found wins on
                        // ties.
                        if (mmInfo.travelTime < minTravelTime)
                        {
                            fastestMmInfo = mmInfo;
                            fastestPointIndex = tmpIndex;
                            minTravelTime = mmInfo.travelTime;
                        }
                    }

                    waypointContainer.currentWaypointIndex = fastestPointIndex;
                }
            }

            DestinationPoint.destination = waypoints[waypointContainer.currentWaypointIndex];
            DestinationPoint.prevDestinationPoint = DestinationPoint.destination.position;
        }
    }
}
