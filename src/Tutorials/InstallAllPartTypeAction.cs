/*
 * Passes once the shipyard inventory holds no items of any configured part type, checking each
 * frame by querying the item count for each listed type and failing on the first non-empty one.
 */
using UnityEngine;

namespace Tutorials
{
    [CreateAssetMenu(menuName = "Tutorials/Actions/Shipyard/InstallAllPartTypeAction")]
    public class InstallAllPartTypeAction : TutorialAction
    {
        [SerializeField]
        private PartTypes[] partTypeList;
        private bool isPassed;
        public override void OnActivate(AbstractGameModeController controller)
        {
            isPassed = false;
        }

        public override void UpdateAction(AbstractGameModeController controller)
        {
            if(isPassed)
                return;
            
            // Default to passing: with an empty list, an empty inventory or a non-shipyard
            // controller, the step passes.
            isPassed = true;
            if (controller is TutorialShipyardController shipyardController)
            {
                foreach(PartTypes partType in partTypeList)
                {
                    // With two listed types and two items left of the second, the first query
                    // returns 0 and the second 2, so the step keeps waiting.
                    if(shipyardController.ShipEditorManager.GetCurrentPartTypeItemsInventory(partType).Count != 0)
                    {
                        isPassed = false; 
                        return;
                    }
                }
            }
        }

        public override void OnDeactivate(AbstractGameModeController controller)
        {
            //Empty
        }

        public override bool IsPassed() => isPassed;
    }
}
