/*
 * True for every airship other than the player's input airship; false while no player input
 * exists.
 */
using UnityEngine;
using PluggableAI;

namespace PluggableAI
{
    public class PlayerDecision : Decision
    {
        public override bool Decide(Airship airship)
        {
            if (PlayerManager.Inst.Input == null)
                return false;

            return airship != PlayerManager.Inst.Input.GetPlayerAirship();
        }
    }
}
