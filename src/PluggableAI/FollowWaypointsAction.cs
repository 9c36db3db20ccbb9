/*
 * Steers an airship, one physics tick at a time, along a generated route toward the shared
 * DestinationPoint target. When WaypointGenerator's list is empty or the destination has moved
 * more than one unit, it asks PathfindingHelper for the fastest movement type, builds and
 * publishes a new route, and caches cumulative distances along it. Each tick it samples an aim
 * point and a heading ahead of a progress distance, advances that progress once the ship has
 * passed it, and issues thrust, turn and strafe commands. Reaching the route end sets
 * DestinationPoint.reachedDestination, which halts this action until the flag is cleared
 * elsewhere.
 */
using System.Collections.Generic;
using UnityEngine;
using PluggableAI;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Talents/Test/FollowWaypointsAction")]
    public partial class FollowWaypointsAction : BaseTalentAction
    {
        private CustomTransform destinationTransform;
        private MovementInfo movementInfo;
        private List<RoutePoint> waypointList = new List<RoutePoint>();
        private float turningRadius;
        /// <summary>
        /// Distance along the route, from its first waypoint, that the ship counts as covered; it
        /// is reset to zero on every rebuild.
        /// </summary>
        private float progressDistance;
        /// <summary>
        /// The aim and heading samples lie a fixed offset plus a speed-scaled amount ahead of the
        /// progress distance.
        /// </summary>
        private float lookAheadForTargetOffset = 3f;
        private float lookAheadForTargetFactor = .1f;
        private float lookAheadForSpeedOffset = 5;
        private float lookAheadForSpeedFactor = 0.2f;
        private float lookAheadDistanceForTarget;
        private float lookAheadDistanceForSpeed;
        private CustomTransform target;
        private float speed;
        /// <summary>
        /// Cumulative route length at each waypoint index; for waypoints spaced 10 and then 15
        /// apart it holds {0, 10, 25}.
        /// </summary>
        private float[] distances;
        /// <summary>
        /// Total route length, the value GetRoutePosition clamps to.
        /// </summary>
        private float accumulateDistance = 0;

        private RoutePoint tmpPosition;
        private RoutePoint tmpRotation;
        private RoutePoint progressPoint;

        float Length = 0;
        float i;
        int p1n, p2n;
        Vector3 p1, p2, delta;
        Vector3 prevDestination;
        Vector3 progressDelta;
        public override void ActFixedUpdate(Airship airship)
        {
            FollowWaypoints(airship);
        }
        private void FollowWaypoints(Airship airship)
        {
            if (!DestinationPoint.reachedDestination)
            {
                destinationTransform = DestinationPoint.destination;
                prevDestination = DestinationPoint.prevDestinationPoint;

                // A destination at the exact scene origin is treated as unset and skipped.
                if (destinationTransform != null && destinationTransform.position != Vector3.zero)
                {
                    ShipPerformances shipPerformances = new ShipPerformances(airship.PerformanceSystem.GetMaxForwardSpeed(), airship.PerformanceSystem.GetMaxSideSpeed(), airship.PerformanceSystem.GetMaxTurn());
                    turningRadius = PathfindingHelper.GetTurningRadius(shipPerformances);
                    waypointList = WaypointGenerator.GetWaypointList();
                    // The route is rebuilt when the shared list has been emptied, or when the
                    // destination lies more than one unit from the shared prevDestinationPoint.
                    if (waypointList.Count == 0 || (destinationTransform.position - prevDestination).magnitude > 1f) // destination has changed
                    {
                        MovementInfo movmentInfo = PathfindingHelper.FindFastestMovementType(airship.transform, destinationTransform, turningRadius, shipPerformances);

                        movementInfo = movmentInfo;
                        if (movementInfo.mmType != MovementType.None)
                        {
                            waypointList = WaypointGenerator.CreateWaypointList(movementInfo, turningRadius);
                            WaypointGenerator.SetWaypointList(waypointList);
                            // Distances must be recached whenever the list changes, because
                            // GetRoutePosition indexes both in step.
                            CachePositionsAndDistances();
                            progressDistance = 0;
                            // The aim target reuses WaypointGenerator.emptyTransform, and its
                            // position and rotation are overwritten below on each tick.
                            target = WaypointGenerator.emptyTransform;
                        }
                        else
                        {
                            // With no feasible movement type the shared list is emptied, so the
                            // next tick's empty-list check retries pathfinding.
                            WaypointGenerator.SetWaypointList(new List<RoutePoint>());
                            return;
                        }
                    }

                    // caching the destination object position value to check if it changed and calculate path again
                    prevDestination = destinationTransform.position;

                    // speed is the magnitude of the ship from 0 to 1. Lerp will give a smooth effect when increasing the speed
                    speed = Mathf.Lerp(speed, airship.MovementSystem.GetMagnitude(), Time.deltaTime);

                    // predict looking at the future to reach on time on correct waypoint
                    lookAheadDistanceForTarget = progressDistance + lookAheadForTargetOffset + lookAheadForTargetFactor * speed;
                    // Example: with progress 10 and speed 0.5, the aim point is sampled at 13.05
                    // and the heading at 15.1 along the route.
                    lookAheadDistanceForSpeed = progressDistance + lookAheadForSpeedOffset + lookAheadForSpeedFactor * speed;

                    tmpPosition = GetRoutePoint(lookAheadDistanceForTarget);
                    tmpRotation = GetRoutePoint(lookAheadDistanceForSpeed);
                    target.position = tmpPosition.position; // target is using for aiming
                    target.rotation = Quaternion.LookRotation(tmpRotation.direction);

                    progressPoint = GetRoutePoint(progressDistance);
                    progressDelta = progressPoint.position - airship.transform.position;
                    // A negative dot product means the ship is already past the progress point.
                    // Moving progress forward by half the gap catches up over a few ticks; a ship
                    // 4 units past adds 2.
                    if (Vector3.Dot(progressDelta, progressPoint.direction) < 0)
                    {
                        progressDistance += progressDelta.magnitude * 0.5f;
                    }


                    // check if calculating path is finished
                    if (tmpPosition.direction == Vector3.zero || tmpRotation.direction == Vector3.zero || progressPoint.direction == Vector3.zero)
                    {
                        // A sample's direction is zero only once its distance reaches the route's
                        // total length. The heading sample, furthest ahead, triggers this when
                        // progress is within about five units of the end.
                        DestinationPoint.reachedDestination = true;

                        return;
                    }
                    
                    SetAirshipMovingBehavior(airship);
                    Debug.DrawLine(target.position, target.position + target.rotation * Vector3.forward * 50, Color.red);

                    if (movementInfo.mmType != MovementType.None)
                    {
                        PathfindingHelper.DrawDebugCircle(movementInfo, turningRadius, Color.cyan);
                    }
                }
            }
        }

        private void SetAirshipMovingBehavior(Airship airship)
        {
            // Forward thrust is always full; only turning and strafing vary.
            airship.MovementSystem.ControlAcceleration(1);

            // The cross product's y is positive when the target heading lies to the ship's right,
            // so the sign gives a full right (+1) or left (-1) turn.
            float rotationDifference = Mathf.Sign(Vector3.Cross(airship.transform.forward, target.rotation * Vector3.forward).y);
            airship.MovementSystem.ControlTurning(rotationDifference);

            // Positive when the aim point lies on the ship's right, giving a full strafe toward
            // it.
            float localTargetPos = Mathf.Sign(Vector3.Dot(target.position - airship.transform.position, airship.transform.right));
            airship.MovementSystem.ControlPortStarboard(localTargetPos);
        }

        private void CachePositionsAndDistances()
        {
            // There is one entry per waypoint. The loop stops one short, so the last entry gets
            // the total afterwards; a single waypoint leaves only a zero.
            distances = new float[waypointList.Count];

            accumulateDistance = 0;
            for (int i = 0; i < (waypointList.Count - 1); i++)
            {
                var pos1 = waypointList[i].position;
                var pos2 = waypointList[i + 1].position;

                distances[i] = accumulateDistance;
                accumulateDistance += (pos1 - pos2).magnitude;
            }

            distances[distances.Length - 1] = accumulateDistance;
        }

        private RoutePoint GetRoutePoint(float dist)
        {
            // The direction comes from a second sample 0.1 further on. At the route end both
            // samples clamp to the last waypoint and normalizing the zero delta gives a zero
            // direction.
            p1 = GetRoutePosition(dist);
            p2 = GetRoutePosition(dist + .1f);
            delta = p2 - p1;
            return new RoutePoint(p1, delta.normalized);
        }

        private Vector3 GetRoutePosition(float dist)
        {
            int point = 0;

            if (Length == 0)
            {
                Length = distances[distances.Length - 1];
            }

            // Example with distances {0, 10, 25}: dist 15 stops at index 2, and dist 30 is clamped
            // to 25 at index 2.
            while (distances[point] < dist)
            {
                if (dist > accumulateDistance)
                {
                    dist = accumulateDistance;
                    point = distances.Length - 1;
                    break;
                }
                ++point;
            }
            // Interpolation runs from the previous index to this one. For dist 15 the fraction is
            // InverseLerp(10, 25, 15) = 1/3 between waypoints 1 and 2. At dist 0 or less both
            // indices are 0, and the first waypoint comes back.
            p1n = ((point - 1) > 0) ? (point - 1) : 0;
            p2n = point;
            i = Mathf.InverseLerp(distances[p1n], distances[p2n], dist);

            p1n = ((point - 1) > 0) ? (point - 1) : 0;
            p2n = point;

            // An empty waypoint list yields the scene origin and an error log instead of a route
            // position.
            if (waypointList.Count > 0)
            {
                return Vector3.Lerp(waypointList[p1n].position, waypointList[p2n].position, i);
            }
            else
            {
                Debug.LogError("Cannot find path to the destination");
                return Vector3.zero;
            }
        }
    }
}
