/*
 * Passes when the player changes the ship colour and then closes the colour tab. Both events come
 * from the shipyard's ShipEditorTutorialManager: a colour change sets a flag, and a tab toggle to
 * closed with that flag set passes the step. Handlers are attached on activation and detached on
 * deactivation, only under the shipyard controller.
 */
using ShipEditor;
using UnityEngine;

namespace Tutorials
{
    [CreateAssetMenu(menuName = "Tutorials/Actions/Shipyard/ChangeColorAction")]
    public class ChangeColorAction : TutorialAction
    {
        private bool isPassed;
        /// <summary>
        /// Stays true once set, so several colour changes before closing count the same as one.
        /// </summary>
        private bool isColorChanged;
        public override void OnActivate(AbstractGameModeController controller)
        {
            isPassed = false;
            isColorChanged = false;
            if (controller is TutorialShipyardController shipyardController)
            {
                ShipEditorTutorialManager manager = shipyardController.ShipEditorManager;
                manager.onChangeShipColor += OnChangeShipColor;
                manager.onOpenColorTab += OnOpenColorTab;
            }
        }

        public override void UpdateAction(AbstractGameModeController controller)
        {
            
        }

        public override void OnDeactivate(AbstractGameModeController controller)
        {
            if (controller is TutorialShipyardController shipyardController)
            {
                ShipEditorTutorialManager manager = shipyardController.ShipEditorManager;
                manager.onChangeShipColor -= OnChangeShipColor;
                manager.onOpenColorTab -= OnOpenColorTab;
            }
        }

        public override bool IsPassed() => isPassed;

        private void OnChangeShipColor(Color color)
        {
            isColorChanged = true;
        }
        private void OnOpenColorTab(bool isOn)
        {
            // Opening the tab again, or closing it before any change, does not pass.
            if(!isOn && isColorChanged)
            {
                isPassed = true;
            }
        }
    }
}
