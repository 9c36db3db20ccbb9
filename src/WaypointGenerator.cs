/*
 * Builds a route as a list of points with headings: the start, points along an arc about the start
 * circle, a straight run from departure to reentry, an arc about the end circle, then the end. The
 * helpers append to one static list, which each CreateWaypointList call replaces and returns and
 * GetWaypointList exposes. Turn sides come from characters of the movement type's name.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public partial class RoutePoint
{
    public Vector3 position;
    public Vector3 direction;

    public RoutePoint() 
    {
        position = Vector3.zero;
        direction = Vector3.zero;
    }
    public RoutePoint(Vector3 position, Vector3 direction)
    {
        this.position = position;
        this.direction = direction;
    }
}
// We use a custom transform here because transform is read-only and cannot be new()ed
public class CustomTransform
{
    public Vector3 position { get; set; }
    public Quaternion rotation { get; set; }

    public CustomTransform() 
    {
        position = Vector3.zero;
        rotation = Quaternion.identity;
    }
    public CustomTransform(Vector3 position, Quaternion rotation) 
    {
        this.position = position;
        this.rotation = rotation;
    }
}

public static class WaypointGenerator
{
    public static CustomTransform emptyTransform;

    private static List<RoutePoint> waypointList = new List<RoutePoint>();

    /// <summary>
    /// World-unit spacing along arcs; the straight run uses twice this.
    /// </summary>
    private static float stepDistance = 10;

    public static List<RoutePoint> CreateWaypointList(MovementInfo movementInfo, float turningRadius)
    {
        // A new list, so lists handed out earlier are left unchanged.
        waypointList = new List<RoutePoint>();

        if (movementInfo.mmType != MovementType.None && emptyTransform == null)
        {
            emptyTransform = new CustomTransform();
        }

        RoutePoint StartRoutePoint = new RoutePoint(movementInfo.startTransform.position, movementInfo.startTransform.forward);
        RoutePoint EndRoutePoint = new RoutePoint(movementInfo.endTransform.position, movementInfo.endTransform.rotation * Vector3.forward);
        // Departure and reentry share the unit heading along the straight run.
        RoutePoint depart = new RoutePoint(movementInfo.departurePoint, (movementInfo.reentryPoint - movementInfo.departurePoint).normalized);
        RoutePoint reentry = new RoutePoint(movementInfo.reentryPoint, (movementInfo.reentryPoint - movementInfo.departurePoint).normalized);
        // An 'R' as the first character of the type name makes the start arc clockwise; the third
        // character does the same for the end arc.
        bool isStartRight = System.Enum.GetName(typeof(MovementType), movementInfo.mmType)[0] == 'R';
        bool isEndRight = System.Enum.GetName(typeof(MovementType), movementInfo.mmType)[2] == 'R';

        waypointList.Add(StartRoutePoint);
        CreateWaypointInCircleArc(StartRoutePoint, depart, movementInfo.startCenter, stepDistance, turningRadius, isStartRight);
        CreateWaypointOnStraightLine(depart, reentry);
        CreateWaypointInCircleArc(reentry , EndRoutePoint, movementInfo.endCenter, stepDistance, turningRadius, isEndRight, true);
        waypointList.Add(EndRoutePoint);

        return waypointList;
    }

    private static void CreateWaypointInCircleArc(RoutePoint startPoint, RoutePoint endPoint, Vector3 centerPoint,
                                  float stepDistance, float turningRadius, bool isClockwise, bool addExtra=false) 
    {
        float totalAngle = PathfindingHelper.AngleBetweenVectors(startPoint.position - centerPoint, endPoint.position - centerPoint, !isClockwise, isClockwise);
        float initialAngle = PathfindingHelper.AngleBetweenVectors(startPoint.position - centerPoint, startPoint.direction, false, true);

        int direction = isClockwise ? -1 : 1;
        // Counter used to keep track of how much we have interpolated
        float curr = 0;
        // step is the arc length over stepDistance, so angleStep is stepDistance over the radius,
        // in degrees: a counter-clockwise 90° arc at radius 20 gives 28.6°, adding points at 28.6,
        // 57.3 and 85.9°.
        float step = totalAngle * Mathf.Deg2Rad * turningRadius / stepDistance;
        float angleStep = totalAngle / step;
        float absMaxAngle = direction * totalAngle;
        // Points never pass the arc end; the next segment supplies the end itself. A zero
        // totalAngle gives a NaN step and adds nothing.
        while (direction * (curr + direction * angleStep) <= absMaxAngle)
        {
            // Get additional progress from this step
            curr += direction * angleStep;
            Vector3 proj = PathfindingHelper.RotateVector(startPoint.position - centerPoint, curr);
            Vector3 pos = centerPoint + proj;
            // Each heading keeps the angle the start heading made with the start radius.
            Vector3 dir = PathfindingHelper.RotateVector(proj, initialAngle);
            waypointList.Add(new RoutePoint(pos ,dir));
        }
    }

    private static void CreateWaypointOnStraightLine(RoutePoint startPoint, RoutePoint endPoint) 
    {
        float totalDistance = (endPoint.position - startPoint.position).magnitude;
        // Not normalized, unlike depart and reentry.
        Vector3 forwardDirection = endPoint.position - startPoint.position;
        float curr = 0;
        while (curr < 1)
        {
            Vector3 pos = Vector3.Lerp(startPoint.position, endPoint.position, curr);
            waypointList.Add(new RoutePoint(pos, forwardDirection));
            // Spacing is twice stepDistance: an 80-unit line gives fractions 0, 0.25, 0.5 and
            // 0.75, then the reentry point; a zero-length line gives only the start and end.
            curr += (2 * stepDistance / totalDistance);
        }
        waypointList.Add(endPoint);
    }

    public static void SetWaypointList(List<RoutePoint> mWaypointList)
    {
        waypointList = mWaypointList;
    }

    public static List<RoutePoint> GetWaypointList()
    {
        return waypointList;
    }
}
