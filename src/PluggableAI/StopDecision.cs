using UnityEngine;
using System.Collections.Generic;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Decisions/StopDecision")]
    public class StopDecision : Decision
    {
        public override bool Decide(Airship airship)
        {
            return CheckWillStop(airship);
        }

        private bool CheckWillStop(Airship airship)
        {
            // With no ship destination, the result depends on whether the player profile also
            // lacks a destination.
            if (airship.StateController.GetDestinationPos() == null)
            {
                return PlayerManager.Inst.Profile.DestinationCoords == null;
            }
            else
            {
                // A ship with a destination counts as stopped only when its movement magnitude is
                // exactly zero and it lies within 5 scene units of that destination. For example,
                // 4 units gives true and 6 gives false, and any motion keeps the result false.
                if (airship.MovementSystem.GetMagnitude() == 0)
                {
                    return Vector3.Distance(WorldOriginManager.GetScenePosFromWorldCoords(airship.StateController.GetDestinationPos().GetValueOrDefault()), airship.Position()) < 5f;
                }
            }

            return false;
        }
    }
}
