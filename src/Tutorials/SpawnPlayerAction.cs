/*
 * Spawns the player's airship with the configured id, name, position and rotation through the
 * combat tutorial controller when the step activates; other controllers are ignored, and the
 * update and deactivation hooks are empty.
 */
using UnityEngine;

namespace Tutorials
{
    [CreateAssetMenu(menuName = "Tutorials/Actions/Combat/SpawnPlayerAction")]
    public class SpawnPlayerAction : TutorialAction
    {
        [SerializeField]
        private int shipId;
        /// <summary>
        /// Handed to SpawnPlayerAirship with the id; its use is up to the controller.
        /// </summary>
        [SerializeField]
        private string shipName;
        [SerializeField]
        private Vector3 position;
        [SerializeField]
        private Vector3 rotation;

        public override void OnActivate(AbstractGameModeController controller)
        {
            if(controller is TutorialCombatController combatController)
            {
                combatController.SpawnPlayerAirship(shipId, shipName, position, rotation);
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
