/*
 * Passes when the enemy ship information popup is shown, detected two ways: the combat
 * controller's onOpenEnemyInfoPanel event, and a per-frame poll of the persistent panel's first
 * popup. Either path sets the same flag, which only resets on activation.
 */
using UnityEngine;

namespace Tutorials
{
    [CreateAssetMenu(menuName = "Tutorials/Actions/Combat/OpenEnemyInfoAction")]
    public class OpenEnemyInfoAction : TutorialAction
    {
        private bool isPassed;

        public override void OnActivate(AbstractGameModeController controller)
        {
            isPassed = false;
            if(controller is TutorialCombatController combatController)
            {
                combatController.onOpenEnemyInfoPanel += OnOpenEnemyInfoPanel;
            }
        }

        public override void UpdateAction(AbstractGameModeController controller)
        {
            if(isPassed)
                return;

            // The poll catches the popup even if the event is not raised, and works under any
            // controller type.
            if (PersistencePanel.Inst.GetFirstPopup() != null &&
                PersistencePanel.Inst.GetFirstPopup() == PersistencePanel.Inst.EnemyShipInformationPopup)
            {
                isPassed = true;
            }
        }

        public override void OnDeactivate(AbstractGameModeController controller)
        {
            if (controller is TutorialCombatController combatController)
            {
                combatController.onOpenEnemyInfoPanel -= OnOpenEnemyInfoPanel;
            }
        }

        public override bool IsPassed() => isPassed;

        /// <summary>
        /// Only attached under the combat controller.
        /// </summary>
        private void OnOpenEnemyInfoPanel()
        {
            isPassed = true;
        }
    }
}
