/*
 * Passes the first time the shipyard's colour tab is opened, listening to the
 * ShipEditorTutorialManager's onOpenColorTab event between activation and deactivation.
 */
using ShipEditor;
using UnityEngine;

namespace Tutorials
{
    [CreateAssetMenu(menuName = "Tutorials/Actions/Shipyard/OpenColorTabAction")]
    public class OpenColorTabAction : TutorialAction
    {
        private bool isPassed;
        public override void OnActivate(AbstractGameModeController controller)
        {
            isPassed = false;
            if (controller is TutorialShipyardController shipyardController)
            {
                // Nothing is subscribed under a non-shipyard controller, so the step cannot pass
                // there.
                shipyardController.ShipEditorManager.onOpenColorTab += OnOpenColorTab;
            }
        }

        public override void UpdateAction(AbstractGameModeController controller)
        {
            
        }

        public override void OnDeactivate(AbstractGameModeController controller)
        {
            if (controller is TutorialShipyardController shipyardController)
            {
                shipyardController.ShipEditorManager.onOpenColorTab -= OnOpenColorTab;
            }
        }

        public override bool IsPassed() => isPassed;

        private void OnOpenColorTab(bool isOn)
        {
            // Closing the tab reports false and is ignored; a pass is never undone.
            if(isOn)
            {
                isPassed = true;
            }
        }
    }
}
