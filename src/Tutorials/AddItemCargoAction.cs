/*
 * Tutorial step that, on activation in the shipyard tutorial, passes its configured item ids to
 * the shipyard controller to be added as cargo; under any other controller it does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Tutorials
{
    [CreateAssetMenu(menuName = "Tutorials/Actions/Shipyard/AddItemCargoAction")]
    public class AddItemCargoAction : TutorialAction
    {
        /// <summary>
        /// Item ids handed over unchanged to AddItemCargo.
        /// </summary>
        [SerializeField]
        private List<string> itemIds;
        public override void OnActivate(AbstractGameModeController controller)
        {
            if (controller is TutorialShipyardController shipyardController)
            {
                shipyardController.AddItemCargo(itemIds);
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
