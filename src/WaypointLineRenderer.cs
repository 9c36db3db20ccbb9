/*
 * Draws one tapered line per waypoint of the first CircleWaypoints found. Each line runs 20 units
 * from its waypoint along the waypoint's forward rotation, on its own child object named by index.
 * All of this is built once in Start, so later waypoint changes are not redrawn.
 */
using UnityEngine;

public partial class WaypointLineRenderer : MonoBehaviour
{
    private Vector3[] positions;
    LineRenderer[] lineRenderers;
    CircleWaypoints waypointContainer;
    AnimationCurve curve;

    GameObject lineObject;

    public Material lineMaterial;

    // Start is called before the first frame update
    void Start()
    {
        waypointContainer = FindObjectOfType<CircleWaypoints>();

        // waypointAmount sizes the array and also bounds the loop over allWaypoints.
        lineRenderers = new LineRenderer[waypointContainer.waypointAmount];

        positions = new Vector3[2];
        curve = new AnimationCurve();
        curve.AddKey(0f, 1f);
        curve.AddKey(1f, 0.1f);

        for (int i = 0; i < waypointContainer.waypointAmount; i++)
        {
            lineObject = new GameObject(i.ToString());
            lineObject.transform.parent = transform;
            lineRenderers[i] = lineObject.AddComponent<LineRenderer>();

            positions[0] = waypointContainer.allWaypoints[i].position;
            positions[1] = positions[0] + (waypointContainer.allWaypoints[i].rotation * Vector3.forward).normalized * 20f;

            lineRenderers[i].SetPositions(positions);
            lineRenderers[i].widthCurve = curve;
            // Because the curve runs from 1 to 0.1, each line's width runs from 2 at its waypoint
            // down to 0.2 at its tip.
            lineRenderers[i].widthMultiplier = 2f;

            lineRenderers[i].material = lineMaterial;
        }
    }
}
