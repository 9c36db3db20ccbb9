/*
 * Lets the player mark a destination by pressing and releasing the left mouse button: the press
 * point becomes the destination position and the drag direction its facing, and both ends are
 * shown by a tapered two-point line. On the first frame with a player ship, that ship gets a
 * default AI state and target and is moved to a start transform. Every other frame reads the
 * mouse. Each such frame also pulls the current waypoint list from WaypointGenerator, which the
 * editor gizmo draws as green spheres.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class DestinationPicker : MonoBehaviour
{
    private Vector3 mousePos;
    PlayerAirship playerAirship;
    Airship airship;

    public Airship engagedTarget;
    public PluggableAI.State defaultState;
    public Transform startTransform;
    public float distance = 360f;

    public LineRenderer lineRenderer;
    /// <summary>
    /// Index 0 holds the press point and index 1 the release point.
    /// </summary>
    Vector3[] positions = new Vector3[2];

    GameObject destObject;
    List<RoutePoint> waypointList;

    // Start is called before the first frame update
    void Start()
    {
        playerAirship = FindObjectOfType<PlayerAirship>();

        // Width runs from 1 at the press end to 0.1 at the release end.
        AnimationCurve curve = new AnimationCurve();
        curve.AddKey(0f, 1f);
        curve.AddKey(1f, 0.1f);

        lineRenderer.widthCurve = curve;

        destObject = new GameObject("DestinationObject");
        waypointList = new List<RoutePoint>();
    }

    // Update is called once per frame
    void Update()
    {
        GameObject shipObject = playerAirship != null ? playerAirship.transform.GetChild(0).gameObject : null;
        // Setup runs once, on the first frame that has a ship and no cached airship. Every other
        // frame goes to the input branch, including frames with no player ship.
        if (airship == null && shipObject != null)
        {
            airship = shipObject.GetComponent<Airship>();
            airship.StateController.SetCurrentState(defaultState);
            airship.StateController.SetEngagedTarget(engagedTarget);
            ResetAllAirShips(airship);
        }
        else
        {
            // Update Input
            mousePos = Input.mousePosition;
            // Pick Destination Point
            if (Input.GetMouseButtonDown(0))
            {
                // Camera height is used as the screen depth, so the point lands that far in front
                // of the camera. It is kept until release.
                positions[0] = Camera.main.ScreenToWorldPoint(new Vector3(mousePos.x, mousePos.y, Camera.main.transform.position.y));
            }

            if (Input.GetMouseButtonUp(0))
            {
                positions[1] = Camera.main.ScreenToWorldPoint(new Vector3(mousePos.x, mousePos.y, Camera.main.transform.position.y));
                lineRenderer.SetPositions(positions);
                // Set Transform for Destination Point
                destObject.transform.position = positions[0];
                // The destination faces along the drag. For example, a press at (0,0,0) and a
                // release at (0,0,10) face +Z.
                destObject.transform.rotation = Quaternion.LookRotation(positions[1] - positions[0]);
            }

            // Get Waypoints from the Destination Point
            waypointList = WaypointGenerator.GetWaypointList();
        }
    }

    void ResetAllAirShips(Airship airship)
    {
        airship.transform.position = startTransform.position;
        airship.transform.rotation = startTransform.rotation;
    }

    void OnDrawGizmos()
    {
        if (Application.isPlaying)
        {
            Gizmos.color = Color.green;
            // Waypoints are only drawn in play mode, after Start has created the list.
            if (waypointList.Count > 0)
            {
                for (int i = 0; i < waypointList.Count; i++)
                {
                    Gizmos.DrawWireSphere(waypointList[i].position, 1f);
                }
            }
        }
    }
}

/// <summary>
/// Static state shared across scripts: a destination transform, the previous destination point and
/// a reached flag.
/// </summary>
public static class DestinationPoint
{
    public static CustomTransform destination = new CustomTransform();
    public static Vector3 prevDestinationPoint = Vector3.zero;
    
    public static bool reachedDestination = false;
}
