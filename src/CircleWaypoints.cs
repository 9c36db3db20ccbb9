/*
 * Builds a ring of evenly spaced waypoints around this object on the horizontal plane when it
 * wakes. Each waypoint stores a position and a rotation, and isWaypointClockwise picks which way
 * the rotation turns from the ring's outward direction.
 */
using UnityEngine;

public class CircleWaypoints : MonoBehaviour
{
    public CustomTransform[] allWaypoints;
    public int waypointAmount = 16;
    public float radius = 350f;
    [System.NonSerialized]public int currentWaypointIndex;
    private Vector3 waypointPos;
    private Quaternion waypointRot;
    public bool isWaypointClockwise;
    private int directionSign;

    private void Awake()
    {
        // The array is reallocated here, so any waypoints assigned in the inspector are replaced;
        // a waypointAmount of 0 gives an empty ring.
        allWaypoints = new CustomTransform[waypointAmount];
        //If a waypoint fleet circles clockwise, directionSign will = 1
        //If it is counter clockwise, directionSign = -1
        directionSign = isWaypointClockwise ? 1 : -1;
        
        for (int i = 0; i < waypointAmount; i++)
        {
            // The angle steps by 2π/waypointAmount from +z toward +x; with 16 waypoints and radius
            // 350, i = 0 sits at +350 z and i = 4 at +350 x from the centre.
            waypointPos = transform.position + radius * new Vector3(Mathf.Sin(2 * Mathf.PI * i / waypointAmount), 0f, Mathf.Cos(2 * Mathf.PI * i / waypointAmount));
            // The outward offset is rotated by ±90 before LookRotation, and directionSign picks
            // the sign.
            waypointRot = Quaternion.LookRotation(PathfindingHelper.RotateVector(waypointPos - transform.position, directionSign * 90).normalized);
    
            allWaypoints[i] = new CustomTransform(waypointPos, waypointRot);
        }
    }
}
