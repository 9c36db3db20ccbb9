/*
 * Opens the start-of-tutorial panel through whichever tutorial controller is active, combat or
 * shipyard, when the step activates; other controller types get nothing.
 */
using UnityEngine;


namespace Tutorials
{
    [CreateAssetMenu(menuName = "Tutorials/Actions/DisplayTutorialTextAction")]
    public class DisplayTutorialTextAction : TutorialAction
    {
        public override void OnActivate(AbstractGameModeController controller)
        {
            // Combat is tested first; the two controller types are handled by separate calls of
            // the same name.
            if (controller is TutorialCombatController combatController)
            {
                combatController.DisplayStartTutorialPanel();
            }
            else if (controller is TutorialShipyardController shipyardController)
            {
                shipyardController.DisplayStartTutorialPanel();
            }
        }

        public override void UpdateAction(AbstractGameModeController controller)
        {
            //Empty
        }

        public override void OnDeactivate(AbstractGameModeController controller)
        {
            //Empty
        }
    }
}
