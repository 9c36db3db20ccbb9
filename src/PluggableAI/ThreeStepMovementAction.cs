/*
 * Drives an airship, every physics tick, toward a scene object named DestinationObject along a
 * route built by PathfindingHelper and WaypointGenerator. When the object moves more than one unit
 * from its last recorded position, a new route is built, published and cached as cumulative
 * distances. Each tick samples an aim point and a heading ahead of a progress distance, advances
 * that progress once the ship has passed it, and steers toward the samples. All controls are
 * zeroed when no route exists, when no movement type was found, or when the ship is within one
 * unit of the end transform. Route, progress and last object position persist on the instance
 * between ticks.
 */
using System.Collections.Generic;
using UnityEngine;
using PluggableAI;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Talents/Test/ThreeStepMovementAction")]
    public partial class ThreeStepMovementAction : BaseTalentAction
    {
        private GameObject destObject;
        private CustomTransform destTransform;
        /// <summary>
        /// Last seen object position. Starting at zero means an object more than one unit from the
        /// origin triggers a route build on the first tick.
        /// </summary>
        private Vector3 prevDestObjectPos;
        private MovementInfo movementInfo;
        private List<RoutePoint> waypointList = new List<RoutePoint>();
        private float turningRadius;
        private float progressDistance;
        private float lookAheadForTargetOffset = 3;
        private float lookAheadForTargetFactor = .1f;
        private float lookAheadForSpeedOffset = 5;
        private float lookAheadForSpeedFactor = 0.2f;
        private float lookAheadDistanceForTarget;
        private float lookAheadDistanceForSpeed;
        private CustomTransform target;
        private float speed;
        /// <summary>
        /// Cumulative route length at each waypoint index; it stays null until the first route is
        /// built.
        /// </summary>
        private float[] distances;
        private float accumulateDistance = 0;
        
        float Length = 0;
        float i;
        int p1n, p2n;

        public ThreeStepMovementAction()
        {
            prevDestObjectPos = Vector3.zero;
        }

        public override void ActFixedUpdate(Airship airship)
        {
            FollowWaypoints(airship);
        }

        private void FollowWaypoints(Airship airship)
        {
            // The object is looked up by name every physics tick, and its transform is read after
            // the null check below.
            destObject = GameObject.Find("DestinationObject");

            // An object at the exact scene origin is treated as no destination, and no commands
            // are issued.
            if (destObject != null && destObject.transform.position != Vector3.zero)
            {
                destTransform = new CustomTransform(destObject.transform.position, destObject.transform.rotation);
                ShipPerformances shipPerformances = new ShipPerformances(airship.PerformanceSystem.GetMaxForwardSpeed(), airship.PerformanceSystem.GetMaxSideSpeed(), airship.PerformanceSystem.GetMaxTurn());
                turningRadius = PathfindingHelper.GetTurningRadius(shipPerformances);

                // The comparison uses this instance's own last position, so a route is rebuilt
                // only when the object moves, not when the shared list is emptied.
                if ((destObject.transform.position - prevDestObjectPos).magnitude > 1f) // destination has changed
                {
                    MovementInfo movmentInfo = PathfindingHelper.FindFastestMovementType(airship.transform, destTransform, turningRadius, shipPerformances);

                    movementInfo = movmentInfo;
                    if (movementInfo.mmType != MovementType.None)
                    {
                        waypointList = WaypointGenerator.CreateWaypointList(movementInfo, turningRadius);
                        WaypointGenerator.SetWaypointList(waypointList);
                        CachePositionsAndDistances();
                        progressDistance = 0;
                        target = WaypointGenerator.emptyTransform;
                    }
                    else
                    {
                        // Only the shared list is emptied here. The cached route and distances
                        // remain, and the None movement type makes the stop check below zero the
                        // controls.
                        WaypointGenerator.SetWaypointList(new List<RoutePoint>());
                    }
                }

                // caching the destination object position value to check if it changed and calculate path again
                prevDestObjectPos = destObject.transform.position;

                // No route has been built yet, so the ship is held still.
                if (distances == null)
                {
                    StopMoving(airship);
                    return;
                }

                // speed is the magnitude of the ship from 0 to 1. Lerp will give a smooth effect when increasing the speed
                speed = Mathf.Lerp(speed, airship.MovementSystem.GetMagnitude(), Time.deltaTime);

                // predict looking at the future to reach on time on correct waypoint
                lookAheadDistanceForTarget = progressDistance + lookAheadForTargetOffset + lookAheadForTargetFactor * speed;
                // Example: with progress 10 and speed 0.5, the aim point is sampled at 13.05 and
                // the heading at 15.1 along the route.
                lookAheadDistanceForSpeed = progressDistance + lookAheadForSpeedOffset + lookAheadForSpeedFactor * speed;

                RoutePoint tmpPosition = GetRoutePoint(lookAheadDistanceForTarget);
                RoutePoint tmpRotation = GetRoutePoint(lookAheadDistanceForSpeed);
                target.position = tmpPosition.position; // target is using for aiming
                target.rotation = Quaternion.LookRotation(tmpRotation.direction);

                RoutePoint progressPoint = GetRoutePoint(progressDistance);
                Vector3 tmpProgressDelta = progressPoint.position - airship.transform.position;
                // A negative dot product means the ship is past the progress point; progress moves
                // up by half the gap, so a ship 4 units past adds 2.
                if (Vector3.Dot(tmpProgressDelta, progressPoint.direction) < 0)
                {
                    progressDistance += tmpProgressDelta.magnitude * 0.5f;
                }

                // check if calculating path is finished
                if (tmpPosition.direction == Vector3.zero || tmpRotation.direction == Vector3.zero || progressPoint.direction == Vector3.zero)
                {
                    // The heading sample, furthest ahead, reaches the route's total length first,
                    // about five units before the end. No new steering is issued then, and
                    // controls are zeroed only within one unit of the end transform or with no
                    // movement type.
                    StopAirshipMovingBehavior(airship, movementInfo);

                    return;
                }

                SetAirshipMovingBehavior(airship);
                // The stop check runs after steering, so near the end transform its zero commands
                // replace the ones just issued.
                StopAirshipMovingBehavior(airship, movementInfo);
                Debug.DrawLine(target.position, target.position + target.rotation * Vector3.forward * 50, Color.red);

                if (movementInfo.mmType != MovementType.None)
                {
                    // The debug lines join the start circle's centre to the departure point, the
                    // end circle's centre to the reentry point, and the two centres to each other.
                    Debug.DrawLine(movementInfo.startCenter, movementInfo.departurePoint, Color.white);
                    Debug.DrawLine(movementInfo.endCenter, movementInfo.reentryPoint, Color.white);
                    Debug.DrawLine(movementInfo.startCenter, movementInfo.endCenter, Color.white);

                    PathfindingHelper.DrawDebugCircle(movementInfo, turningRadius, Color.cyan);
                }
            }
        }

        private void SetAirshipMovingBehavior(Airship airship)
        {
            // Thrust is always full forward; only turning and strafing follow the target.
            airship.MovementSystem.ControlAcceleration(1);

            // The cross product's y is positive when the target heading lies to the ship's right,
            // giving +1 (right) or -1 (left).
            float rotationDifference = Mathf.Sign(Vector3.Cross(airship.transform.forward, target.rotation * Vector3.forward).y);
            airship.MovementSystem.ControlTurning(rotationDifference);

            // +1 strafes toward an aim point on the ship's right, and -1 toward one on its left.
            float localTargetPos = Mathf.Sign(Vector3.Dot(target.position - airship.transform.position, airship.transform.right));
            airship.MovementSystem.ControlPortStarboard(localTargetPos);
        }

        private void StopAirshipMovingBehavior(Airship airship, MovementInfo movementInfo)
        {
            if (movementInfo.mmType != MovementType.None)
            {
                // Arrival is judged against the movement info's end transform rather than the
                // route samples, with a one-unit tolerance.
                if (Vector3.Distance(airship.transform.position, movementInfo.endTransform.position) < 1f)
                {
                    StopMoving(airship);
                }
            }
            else
            {
                StopMoving(airship);
            }
        }

        private void StopMoving(Airship airship)
        {
            airship.MovementSystem.ControlAcceleration(0);
            airship.MovementSystem.ControlPortStarboard(0);
            airship.MovementSystem.ControlTurning(0);
        }

        private void CachePositionsAndDistances()
        {
            // There is one entry per waypoint. The last entry gets the total after the loop, and a
            // single-waypoint list yields just {0}.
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
            Vector3 p1 = GetRoutePosition(dist);
            // The direction comes from a second sample 0.1 further along. At the route end both
            // samples clamp to the last waypoint, and the zero delta gives a zero direction, which
            // FollowWaypoints treats as finished.
            Vector3 p2 = GetRoutePosition(dist + .1f);
            Vector3 delta = p2 - p1;
            return new RoutePoint(p1, delta.normalized);
        }

        private Vector3 GetRoutePosition(float dist)
        {
            int point = 0;

            if (Length == 0)
            {
                Length = distances[distances.Length - 1];
            }

            // Scans to the first cumulative distance at or above dist. Beyond the total, the
            // distance is clamped to the route end and the scan stops.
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
            // Example with distances {0, 10, 25}: dist 15 stops at index 2 and blends waypoints 1
            // and 2 by InverseLerp(10, 25, 15) = 1/3. Dist 30 clamps to 25 and returns waypoint 2,
            // and dist 0 or less returns waypoint 0.
            p1n = ((point - 1) > 0) ? (point - 1) : 0;
            p2n = point;
            i = Mathf.InverseLerp(distances[p1n], distances[p2n], dist);

            p1n = ((point - 1) > 0) ? (point - 1) : 0;
            p2n = point;
            return Vector3.Lerp(waypointList[p1n].position, waypointList[p2n].position, i);
        }
    }
}
