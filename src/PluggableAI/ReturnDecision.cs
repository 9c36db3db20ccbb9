/*
 * Decides that a parasite fighter should return to its carrier when any one of four conditions
 * holds: too little ammo, too far from the carrier, no engaged target, or the carrier's rider bay
 * not deployed. The checks short-circuit in that order.
 */
using UnityEngine;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/ParasiteFighter/Decisions/ReturnDecision")]
    public class ReturnDecision : ParasiteDecision
    {
        public override bool Decide(ParasiteFighter fighter)
        {
            return IsAmmoInsufficient(fighter) || IsFarFromAirship(fighter) || IsNoEngagement(fighter) || IsShipDisableRiderBay(fighter);
        }

        private bool IsAmmoInsufficient(ParasiteFighter fighter)
        {
            // True only when the remaining ammo cannot cover one more volley and CurrentShot is
            // zero.
            return fighter.CurrentAmmo < fighter.AmmoPerVolley && fighter.CurrentShot == 0;
        }

        private bool IsFarFromAirship(ParasiteFighter fighter)
        {
            if (fighter.CurrentAirship == null)
            {
                return false;
            }

            // Squared lengths are compared to avoid a square root; the limit is 750 units.
            return (fighter.CurrentAirship.transform.position - fighter.transform.position).sqrMagnitude > 750 * 750;
        }

        private bool IsNoEngagement(ParasiteFighter fighter)
        {
            return fighter.StateController.GetEngagedTarget() == null;
        }

        private bool IsShipDisableRiderBay(ParasiteFighter fighter)
        {
            // With no carrier, this check and the distance check both return false, so only the
            // ammo and target checks can trigger a return.
            if (fighter.CurrentAirship == null)
            {
                return false;
            }

            return !fighter.CurrentAirship.PartSystem.IsRiderBayDeploy();
        }
    }
}
