/*
 * Enables the configured whitelist and glow flags on the combat tutorial's UI for as long as the
 * step is active, and turns the same flags off on deactivation.
 */
using UnityEngine;

namespace Tutorials
{
    [CreateAssetMenu(menuName = "Tutorials/Actions/Combat/CombatUIWhiteListAction")]
    public class CombatUIWhiteListAction : TutorialAction
    {
        /// <summary>
        /// Flags made available while active; deactivation sets the same flags back to false.
        /// </summary>
        [SerializeField]
        private TutorialCombatController.Combat_UI_Flag whitelistUI;
        /// <summary>
        /// Flags highlighted while active, switched off together with the whitelist.
        /// </summary>
        [SerializeField]
        private TutorialCombatController.Combat_UI_Flag glowUI;

        public override void OnActivate(AbstractGameModeController controller)
        {
            if (controller is TutorialCombatController combatController)
            {
                combatController.SetUIWhiteList(whitelistUI, true);
                combatController.SetUIGlow(glowUI, true);
            }
        }

        public override void UpdateAction(AbstractGameModeController controller)
        {
            //Empty
        }

        public override void OnDeactivate(AbstractGameModeController controller)
        {
            if (controller is TutorialCombatController combatController)
            {
                combatController.SetUIWhiteList(whitelistUI, false);
                combatController.SetUIGlow(glowUI, false);
            }
        }
    }
}
