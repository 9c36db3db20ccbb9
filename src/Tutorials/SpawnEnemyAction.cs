/*
 * Spawns an enemy ship of the configured id at the given position and rotation through the combat
 * tutorial controller on activation, and on deactivation removes the EnemyInfo and EnemySelection
 * entries from the UI whitelist.
 */
using UnityEngine;

namespace Tutorials
{
    [CreateAssetMenu(menuName = "Tutorials/Actions/Combat/SpawnEnemyAction")]
    public class SpawnEnemyAction : TutorialAction
    {
        [SerializeField]
        private int shipId;
        [SerializeField]
        private Vector3 position;
        /// <summary>
        /// Passed as a Vector3 alongside position; how it is read is up to SpawnEnemyShip.
        /// </summary>
        [SerializeField]
        private Vector3 rotation;

        public override void OnActivate(AbstractGameModeController controller)
        {
            if (controller is TutorialCombatController combatController)
            {
                combatController.SpawnEnemyShip(shipId, position, rotation);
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
                // Both flags are cleared whatever state earlier steps left them in.
                combatController.SetUIWhiteList(TutorialCombatController.Combat_UI_Flag.EnemyInfo, false);
                combatController.SetUIWhiteList(TutorialCombatController.Combat_UI_Flag.EnemySelection, false);
            }
        }
    }
}
