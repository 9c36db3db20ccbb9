/*
 * True while the StateController holds any destination position; it turns false once that position
 * is set to null, as StopTravelAction does.
 */
using UnityEngine;

using PluggableAI;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Decisions/TravelDestinationDecision")]
    public class TravelDestinationDecision : Decision
    {
        public override bool Decide(Airship airship)
        {
            return CheckDestination(airship);
        }

        private bool CheckDestination(Airship airship)
        {
            return airship.StateController.GetDestinationPos().HasValue;
        }
    }
}
