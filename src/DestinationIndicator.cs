/*
 * Waits until the player airship has a child, then puts that child's Airship into a default AI
 * state and moves it to a start transform. This happens once. During play it also draws the
 * waypoints from WaypointGenerator as small green wire spheres in the scene view.
 */
using UnityEngine;
using System.Collections.Generic;
using PluggableAI;

public class DestinationIndicator : MonoBehaviour
{
    public State defaultState;
    public Transform lineRendererContainer;
    private PlayerAirship playerAirship;
    private Airship airship;
    public Transform startTransform;
    List<RoutePoint> waypointList;
    // Start is called before the first frame update
    void Start()
    {
        playerAirship = FindObjectOfType<PlayerAirship>();
        waypointList = new List<RoutePoint>();
    }

    // Update is called once per frame
    void Update()
    {
        // GetChild(0) needs the player airship to have at least one child; if no PlayerAirship was
        // found in Start, this stays null and nothing happens.
        GameObject lastChild = playerAirship != null ? playerAirship.transform.GetChild(0).gameObject : null;
        // After airship is set, this branch never runs again, so the state reset and move happen
        // once per component.
        if(airship == null && lastChild != null)
        {
            airship = lastChild.GetComponent<Airship>();
            airship.StateController.SetCurrentState(defaultState);
            ResetAllAirShips(airship);
            return;
        }
    }

    void ResetAllAirShips(Airship airship) 
    {        
        airship.transform.position = startTransform.position;
        airship.transform.rotation = startTransform.rotation;
    }

    #region DebugGizmos 

    void OnDrawGizmos()
    {
        if (Application.isPlaying)
        {
            Gizmos.color = Color.green;
            // The list is fetched fresh on each gizmo pass, replacing the one created in Start.
            waypointList = WaypointGenerator.GetWaypointList();
            if (waypointList.Count > 0)
            {
                for (int i = 0; i < waypointList.Count; i++)
                {
                   
                    Gizmos.DrawWireSphere(waypointList[i].position, 3.0f);

                }
            }
        }
    }

    #endregion
}
