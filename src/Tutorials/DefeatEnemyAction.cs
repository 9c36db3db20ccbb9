/*
 * Passes once every enemy ship of the combat tutorial is down, checking each frame, and on
 * deactivation cancels the player input's manual control.
 */
using UnityEngine;
namespace Tutorials
{
    [CreateAssetMenu(menuName = "Tutorials/Actions/Combat/DefeatEnemyAction")]
    public class DefeatEnemyAction : TutorialAction
    {
        private bool isPassed;
        public override void OnActivate(AbstractGameModeController controller)
        {
            isPassed = false;
        }

        public override void UpdateAction(AbstractGameModeController controller)
        {
            if(isPassed)
                return;

            if(controller is TutorialCombatController combatController)
            {
                // UpdateShipDown refreshes state before IsShipDown is read; the first ship still
                // up ends the check for this frame.
                foreach(Airship airship in combatController.EnemyAirships)
                {
                    airship.UpdateShipDown();
                    if (!airship.IsShipDown())
                    {
                        return;
                    }
                }
            }

            // Also reached with no enemy ships or under a non-combat controller, passing the step
            // at once.
            isPassed = true;
        }

        public override void OnDeactivate(AbstractGameModeController controller)
        {
            PlayerManager.Inst.Input.CancelManualControl();
        }

        public override bool IsPassed() => isPassed;
    }
}
