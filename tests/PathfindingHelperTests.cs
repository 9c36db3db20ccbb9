/*
 * Checks the ship path planner on a bare transform at the origin facing +z. The tests use the
 * first ShipPerformances value as the speed and the third as the turn rate in degrees per second.
 * From these, GetTurningRadius gives the circle radius that FindFastestMovementType and
 * WaypointGenerator then build on.
 */
using UnityEngine;
using Xunit;

public class PathfindingHelperTests
{
    /// <summary>
    /// Radius = 10 / (45° in radians) = 10 / 0.785, which is about 12.73.
    /// </summary>
    static readonly ShipPerformances Performances = new ShipPerformances(10, 5, 45);

    static Transform Ship()
    {
        // A new object has identity rotation, so the ship faces +z.
        return new GameObject("Ship").transform;
    }

    [Fact]
    public void TurningRadiusIsSpeedOverTurnRate()
    {
        Assert.Equal(10f / (45f * Mathf.Deg2Rad), PathfindingHelper.GetTurningRadius(Performances), 3);
    }

    [Fact]
    public void StraightAheadNeedsNoTurn()
    {
        float radius = PathfindingHelper.GetTurningRadius(Performances);
        var info = PathfindingHelper.FindFastestMovementType(Ship(), new CustomTransform(new Vector3(0, 0, 200), Quaternion.identity), radius, Performances);

        Assert.NotEqual(MovementType.None, info.mmType);
        // A target 200 ahead at speed 10 takes 20.
        Assert.Equal(20f, info.travelTime, 2);
        // A departure point at the origin means the ship leaves its start circle at once, with no
        // turn.
        Assert.Equal(0f, info.departurePoint.magnitude, 2);
    }

    [Fact]
    public void TangentLegTouchesBothCircles()
    {
        float radius = PathfindingHelper.GetTurningRadius(Performances);
        // The target is 100 to the right and faces +x, so the path must turn.
        var info = PathfindingHelper.FindFastestMovementType(Ship(), new CustomTransform(new Vector3(100, 0, 0), Quaternion.Euler(0, 90, 0)), radius, Performances);
        Vector3 leg = (info.reentryPoint - info.departurePoint).normalized;

        Assert.Equal(radius, (info.departurePoint - info.startCenter).magnitude, 2);
        Assert.Equal(radius, (info.reentryPoint - info.endCenter).magnitude, 2);
        // A dot product of zero between the straight leg and each radius means the leg meets both
        // turning circles at a right angle, so it is tangent to them.
        Assert.Equal(0f, Vector3.Dot(leg, (info.departurePoint - info.startCenter).normalized), 2);
        Assert.Equal(0f, Vector3.Dot(leg, (info.reentryPoint - info.endCenter).normalized), 2);
    }

    [Fact]
    public void WaypointsFollowTheirOwnHeading()
    {
        float radius = PathfindingHelper.GetTurningRadius(Performances);
        var info = PathfindingHelper.FindFastestMovementType(Ship(), new CustomTransform(new Vector3(-100, 0, 50), Quaternion.Euler(0, 180, 0)), radius, Performances);
        var points = WaypointGenerator.CreateWaypointList(info, radius);

        for (int i = 1; i < points.Count; i++)
        {
            Vector3 step = points[i].position - points[i - 1].position;
            // Steps under 0.01 are skipped, because normalizing a near-zero step gives no usable
            // direction.
            if (step.magnitude > 0.01f)
            {
                // A dot product above 0.5 keeps each step within 60 degrees of its waypoint's
                // heading.
                Assert.True(Vector3.Dot(step.normalized, points[i].direction.normalized) > 0.5f);
            }
        }
    }

    [Fact]
    public void SweepAnglesFollowTheTurningSide()
    {
        Assert.Equal(90f, PathfindingHelper.AngleBetweenVectors(Vector3.right, Vector3.forward, true, false), 3);
        // The same pair of vectors measured the other way round gives -270, the rest of the full
        // turn, with the opposite sign.
        Assert.Equal(-270f, PathfindingHelper.AngleBetweenVectors(Vector3.right, Vector3.forward, false, true), 3);
        Assert.Equal(0f, (PathfindingHelper.RotateVector(Vector3.forward, 90) - Vector3.left).magnitude, 3);
        // The starboard engage rotation, applied in the ship's frame, turns forward into left.
        Assert.Equal(0f, (Quaternion.LookRotation(Vector3.forward) * PathfindingHelper.GetEngageSideRotation(OrientationTypes.Starboard) * Vector3.forward - Vector3.left).magnitude, 3);
    }
}
