/*
 * While the Gunner flag is set, each Act call stops the trigger on every weapon whose firing state
 * is anything other than Idle. Weapons that are already idle are left untouched.
 */
using UnityEngine;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Talents/Gunnery/HoldFireAction")]
    public class HoldFireAction : BaseGunnerAction
    {

        public override void Act(Airship airship)
        {
            if (airship.StateController.HasFlag(BattleOfficerActiveStates.Gunner))
            {
                HoldFire(airship);
            }
        }
        private void HoldFire(Airship airship)
        {
            foreach (WeaponPart turret in airship.PartSystem.GetWeaponParts())
            {
                if (turret.FiringState != FiringStates.Idle)
                {
                    turret.StopTriggerFiring();
                }

            }
        }

    }
}
