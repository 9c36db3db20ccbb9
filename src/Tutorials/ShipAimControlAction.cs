/*
 * Passes when any enemy ship of the combat tutorial goes down, or when at least one player weapon
 * part keeps a target for more than one second of unscaled time. Each frame first checks enemy
 * ships, then scans the player ship's weapon parts for a current target; losing every target
 * resets both the timer and the pass flag. Deactivation cancels manual control.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Tutorials
{
    [CreateAssetMenu(menuName = "Tutorials/Actions/Combat/ShipAimControlAction")]
    public class ShipAimControlAction : TutorialAction
    {
        private float holdTiming;
        private bool isPassed;
        public override void OnActivate(AbstractGameModeController controller)
        {
            isPassed = false;
            holdTiming = 0;
        }

        public override void UpdateAction(AbstractGameModeController controller)
        {
            if(controller is TutorialCombatController combatController)
            {
                foreach(Airship airship in combatController.EnemyAirships)
                {
                    // State is refreshed before it is read; the first ship found down ends the
                    // frame with a pass.
                    airship.UpdateShipDown();
                    if (airship.IsShipDown())
                    {
                        isPassed = true;
                        return;
                    }
                }
                
            }

            List<WeaponPart> weaponParts = PlayerManager.Inst.Airship.GetPlayerShip().PartSystem.GetWeaponParts();
            bool foundTarget = false;
            foreach(WeaponPart weaponPart in weaponParts)
            {
                if(weaponPart.GetCurrentWeaponTarget() != null)
                {
                    foundTarget = true;
                    break;
                }
            }

            if(foundTarget)
            {
                holdTiming += Time.unscaledDeltaTime;
            }
            else
            {
                // With no early return on isPassed, a pass earned by the timer is lost again if
                // all targets drop before the step is left.
                isPassed = false;
                holdTiming = 0;
            }

            if(holdTiming > 1)
            {
                isPassed = true;
            }
        }
        public override void OnDeactivate(AbstractGameModeController controller)
        {
            PlayerManager.Inst.Input.CancelManualControl();
        }
        public override bool IsPassed() => isPassed;
    }
}
