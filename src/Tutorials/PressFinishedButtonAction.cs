/*
 * Marks a shipyard tutorial action as passed once the tutorial editor manager raises its
 * finished-button event. Activation clears the flag and subscribes the handler. Deactivation
 * unsubscribes it, so presses after the step ends no longer count.
 */
using UnityEngine;

using ShipEditor;
using UnityEngine.Rendering.Universal;

namespace Tutorials
{
    [CreateAssetMenu(menuName = "Tutorials/Actions/Shipyard/PressFinishedButtonAction")]
    public class PressFinishedButtonAction : TutorialAction
    {
        /// <summary>
        /// Set only by the event handler and cleared on each activation, so a press from an earlier
        /// activation does not carry over.
        /// </summary>
        bool isPassed;

        public override void OnActivate(AbstractGameModeController controller)
        {
            isPassed = false;
            TutorialShipyardController tsc = controller as TutorialShipyardController;
            if( tsc != null )
            {
                ShipEditorTutorialManager shipMan = tsc.ShipEditorManager;
                shipMan.onPressFinished += OnPressFinished;
            }
        }

        public override void UpdateAction(AbstractGameModeController controller)
        {
        }

        public override void OnDeactivate(AbstractGameModeController controller)
        {
            TutorialShipyardController tsc = controller as TutorialShipyardController;
            if( tsc != null )
            {
                ShipEditorTutorialManager shipMan = tsc.ShipEditorManager;
                shipMan.onPressFinished -= OnPressFinished;
            }
        }

        public override bool IsPassed()
        {
            return isPassed;
        }

        void OnPressFinished()
        {
            isPassed = true;
        }
    }
}
