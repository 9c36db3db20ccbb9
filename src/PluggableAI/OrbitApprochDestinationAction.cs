/*
 * Picks the next orbit waypoint for a ship and stores it as the ship's destination in world
 * coordinates. With no destination yet, the nearest waypoint is chosen. Otherwise, the waypoint
 * equal to the current destination is found, and once the ship is within 10 units of it, the next
 * one in the loop is taken.
 */
using UnityEngine;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Actions/OrbitApprochDestinationAction")]
    public class OrbitApprochDestinationAction : BaseTalentAction
    {
        public override void Act(Airship airship)
        {
            FindApprochDestination(airship);
        }

        private void FindApprochDestination(Airship airship)
        {
            CustomTransform[] actionWaypoints = airship.StateController.ActionWaypoints;
            int nextActionIndex = 0;

            if (actionWaypoints != null)
            {
                // Index 0 is read without a check, so the array must hold at least one entry.
                if (airship.StateController.GetDestinationPos() == null)
                {
                    float nearestWaypointDist = Vector3.Distance(airship.transform.position, actionWaypoints[0].position);
                    for (int i = 1; i < actionWaypoints.Length; i++)
                    {
                        if (Vector3.Distance(airship.transform.position, actionWaypoints[i].position) < nearestWaypointDist)
                        {
                            nextActionIndex = i;
                            nearestWaypointDist = Vector3.Distance(airship.transform.position, actionWaypoints[i].position);
                        }
                    }
                }
                else
                {
                    Vector3 currentDestination = WorldOriginManager.GetScenePosFromWorldCoords((WorldCoords)airship.StateController.GetDestinationPos());
                    int nearestThreshold = 10;
                    for (int i = 0; i < actionWaypoints.Length; i++)
                    {
                        if (actionWaypoints[i] != null)
                        {
                            // Vector3 equality in Unity tolerates tiny differences; when nothing
                            // matches, the index stays 0.
                            if (currentDestination == actionWaypoints[i].position)
                                nextActionIndex = i;
                        }
                    }

                    Vector3 distanceToFrontWaypoints = currentDestination - airship.transform.position;
                    if (distanceToFrontWaypoints.magnitude < nearestThreshold) 
                    {
                        // The modulo wraps the loop: with 4 waypoints, index 3 advances to 0.
                        nextActionIndex = (nextActionIndex + 1) % actionWaypoints.Length;
                    }
                }

                // The scene position is added to the world origin coordinates and validated for
                // its tile before being set.
                WorldCoords approachingPos = WorldOriginManager.worldCoords;

                approachingPos += actionWaypoints[nextActionIndex].position;

                approachingPos.ValidateTilePosition();

                airship.StateController.SetDestinationPos(approachingPos);
            }
        }
    }
}
