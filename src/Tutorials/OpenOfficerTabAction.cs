/*
 * Passes the first time the shipyard raises onOpenOfficerTab, the handler being attached on
 * activation and removed on deactivation through the ShipEditorTutorialManager.
 */
using ShipEditor;
using UnityEngine;

namespace Tutorials
{
    [CreateAssetMenu(menuName = "Tutorials/Actions/Shipyard/OpenOfficerTabAction")]
    public class OpenOfficerTabAction : TutorialAction
    {
        private bool isPassed;
        public override void OnActivate(AbstractGameModeController controller)
        {
            isPassed = false;
            if (controller is TutorialShipyardController shipyardController)
            {
                // Under any other controller no handler is attached and the step cannot pass.
                shipyardController.ShipEditorManager.onOpenOfficerTab += OnOpenOfficerTab;
            }
        }

        public override void UpdateAction(AbstractGameModeController controller)
        {
            
        }

        public override void OnDeactivate(AbstractGameModeController controller)
        {
            if (controller is TutorialShipyardController shipyardController)
            {
                shipyardController.ShipEditorManager.onOpenOfficerTab -= OnOpenOfficerTab;
            }
        }

        public override bool IsPassed() => isPassed;

        /// <summary>
        /// The event carries no open or closed value, unlike onOpenColorTab, so any raise counts.
        /// </summary>
        private void OnOpenOfficerTab()
        {
            isPassed = true;
        }
    }
}
