/*
 * True when the StateController holds a non-null, non-empty ActionWaypoints array; a null or empty
 * array gives false.
 */
using UnityEngine;
using PluggableAI;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Other/Decisions/WaitingForWaypointsDecision")]
    public class WaitingForWaypointsDecision : Decision
    {
        public override bool Decide(Airship airship)
        {
            return airship.StateController.ActionWaypoints != null && airship.StateController.ActionWaypoints.Length > 0;
        }
    }
}
