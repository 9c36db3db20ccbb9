/*
 * Tutorial step that hands its officer ids and levels to the shipyard controller's
 * AddOfficerInventory when it activates; other controllers are ignored, and the update and
 * deactivation hooks do nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Tutorials
{
    [CreateAssetMenu(menuName = "Tutorials/Actions/Shipyard/AddOfficerInventoryAction")]
    public class AddOfficerInventoryAction : TutorialAction
    {
        /// <summary>
        /// Sent together with levels; how the two lists pair up is left to the controller.
        /// </summary>
        [SerializeField]
        private List<int> officerIds;
        [SerializeField]
        private List<int> levels;
        public override void OnActivate(AbstractGameModeController controller)
        {
            if (controller is TutorialShipyardController shipyardController)
            {
                shipyardController.AddOfficerInventory(officerIds, levels);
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
