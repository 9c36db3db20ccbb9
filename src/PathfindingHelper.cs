using UnityEngine;

/// <summary>
/// Plane geometry for AI paths on the x-z plane. Angles are in degrees; positive is
/// counter-clockwise seen from above, so a right (clockwise) turn sweeps a negative angle.
/// </summary>
public static class PathfindingHelper
{
    private const int CIRCLE_SEGMENTS = 36;

    /// <summary>
    /// Rotation applied after looking at a target so that the given side faces it.
    /// </summary>
    public static Quaternion GetEngageSideRotation(OrientationTypes side)
    {
        switch (side)
        {
            case OrientationTypes.Starboard:
                return Quaternion.Euler(0, -90, 0);
            case OrientationTypes.Stern:
                return Quaternion.Euler(0, 180, 0);
            case OrientationTypes.Port:
                return Quaternion.Euler(0, 90, 0);
            default:
                return Quaternion.identity;
        }
    }

    public static Vector3 RotateVector(Vector3 vector, float angle)
    {
        return Quaternion.Euler(0, -angle, 0) * vector;
    }

    /// <summary>
    /// Angle from one vector to another. With counterClockwise it is the sweep going that way
    /// (0 to 360), with clockwise the sweep going the other way (0 to -360), otherwise the shorter
    /// signed angle.
    /// </summary>
    public static float AngleBetweenVectors(Vector3 from, Vector3 to, bool counterClockwise, bool clockwise)
    {
        float angle = (Mathf.Atan2(to.z, to.x) - Mathf.Atan2(from.z, from.x)) * Mathf.Rad2Deg;
        if (angle > 180f) angle -= 360f;
        if (angle <= -180f) angle += 360f;

        if (counterClockwise && angle < 0f) angle += 360f;
        if (clockwise && angle > 0f) angle -= 360f;
        return angle;
    }

    /// <summary>
    /// Radius of the circle the ship follows turning at full speed: speed over turn rate.
    /// </summary>
    public static float GetTurningRadius(ShipPerformances performances)
    {
        if (performances.maxTurnRate <= 0f)
        {
            return float.MaxValue;
        }

        return performances.maxForwardSpeed / (performances.maxTurnRate * Mathf.Deg2Rad);
    }

    /// <summary>
    /// Tries the four turn-straight-turn paths (RSR, LSL, RSL, LSR) from the ship to the end pose
    /// and returns the quickest. Paths whose circles are too close for the crossing leg are
    /// skipped; none left gives MovementType.None.
    /// </summary>
    public static MovementInfo FindFastestMovementType(Transform start, CustomTransform end, float turningRadius, ShipPerformances performances)
    {
        MovementInfo fastest = new MovementInfo { startTransform = start, endTransform = end };
        foreach (MovementType type in new[] { MovementType.RSR, MovementType.LSL, MovementType.RSL, MovementType.LSR })
        {
            MovementInfo info = CalculateMovement(type, start, end, turningRadius, performances);
            if (info != null && info.travelTime < fastest.travelTime)
            {
                fastest = info;
            }
        }

        return fastest;
    }

    private static MovementInfo CalculateMovement(MovementType type, Transform start, CustomTransform end, float radius, ShipPerformances performances)
    {
        string name = type.ToString();
        bool isStartRight = name[0] == 'R';
        bool isEndRight = name[2] == 'R';

        Vector3 startPos = Flat(start.position);
        Vector3 startForward = Flat(start.forward).normalized;
        Vector3 endPos = Flat(end.position);
        Vector3 endForward = Flat(end.rotation * Vector3.forward).normalized;

        // Turning centres lie one radius to the turning side.
        Vector3 startCenter = startPos + RightOf(startForward) * (isStartRight ? radius : -radius);
        Vector3 endCenter = endPos + RightOf(endForward) * (isEndRight ? radius : -radius);

        Vector3 centers = endCenter - startCenter;
        float distance = centers.magnitude;
        Vector3 lineDirection;
        float lineLength;
        if (isStartRight == isEndRight)
        {
            // Outer tangent: parallel to the line between the centres.
            if (distance <= 0f)
            {
                return null;
            }
            lineDirection = centers / distance;
            lineLength = distance;
        }
        else
        {
            // Inner tangent: the leg crosses between the circles, so they must not overlap.
            if (distance < 2f * radius)
            {
                return null;
            }
            lineLength = Mathf.Sqrt(distance * distance - 4f * radius * radius);
            float side = isStartRight ? 2f * radius : -2f * radius;
            float lineAngle = Mathf.Atan2(centers.z, centers.x) - Mathf.Atan2(side, lineLength);
            lineDirection = new Vector3(Mathf.Cos(lineAngle), 0, Mathf.Sin(lineAngle));
        }

        Vector3 departure = startCenter - RightOf(lineDirection) * (isStartRight ? radius : -radius);
        Vector3 reentry = departure + lineDirection * lineLength;

        float startArc = Mathf.Abs(AngleBetweenVectors(startPos - startCenter, departure - startCenter, !isStartRight, isStartRight));
        float endArc = Mathf.Abs(AngleBetweenVectors(reentry - endCenter, endPos - endCenter, !isEndRight, isEndRight));
        float length = (startArc + endArc) * Mathf.Deg2Rad * radius + lineLength;

        return new MovementInfo
        {
            mmType = type,
            startTransform = start,
            endTransform = end,
            startCenter = startCenter,
            endCenter = endCenter,
            departurePoint = departure,
            reentryPoint = reentry,
            travelTime = performances.maxForwardSpeed > 0f ? length / performances.maxForwardSpeed : float.MaxValue
        };
    }

    public static void DrawCircle(float radius, Vector3 center, Color color)
    {
        Vector3 previous = center + Vector3.forward * radius;
        for (int i = 1; i <= CIRCLE_SEGMENTS; i++)
        {
            Vector3 next = center + RotateVector(Vector3.forward * radius, 360f * i / CIRCLE_SEGMENTS);
            Debug.DrawLine(previous, next, color);
            previous = next;
        }
    }

    public static void DrawCircle(float radius, Airship airship)
    {
        DrawCircle(radius, airship.CacheTransform.position, Color.white);
    }

    public static void DrawDebugCircle(MovementInfo movementInfo, float turningRadius, Color color)
    {
        DrawCircle(turningRadius, movementInfo.startCenter, color);
        DrawCircle(turningRadius, movementInfo.endCenter, color);
    }

    private static Vector3 Flat(Vector3 vector)
    {
        return new Vector3(vector.x, 0, vector.z);
    }

    // The direction a quarter turn clockwise, seen from above.
    private static Vector3 RightOf(Vector3 direction)
    {
        return new Vector3(direction.z, 0, -direction.x);
    }
}
