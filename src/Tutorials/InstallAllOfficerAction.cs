/*
 * Passes once the shipyard's current officer inventory holds no officer of any configured type.
 * Each frame UpdateAction assumes success, then scans every inventory entry against every listed
 * type and revokes the pass on the first match.
 */
using System.Collections.Generic;
using ShipEditor;
using UnityEngine;

namespace Tutorials
{
    [CreateAssetMenu(menuName = "Tutorials/Actions/Shipyard/InstallAllOfficerAction")]
    public class InstallAllOfficerAction : TutorialAction
    {
        /// <summary>
        /// An empty list makes the step pass on the first update.
        /// </summary>
        [SerializeField]
        private OfficerTypes[] officerTypeList;
        private bool isPassed;
        public override void OnActivate(AbstractGameModeController controller)
        {
            isPassed = false;
        }

        public override void UpdateAction(AbstractGameModeController controller)
        {
            if(isPassed)
                return;
            
            // Set before scanning, so a non-shipyard controller or an empty inventory passes.
            isPassed = true;
            if (controller is TutorialShipyardController shipyardController)
            {
                foreach(KeyValuePair<int, OfficersData> officerPair in shipyardController.ShipEditorManager.GetCurrentOffierInventory())
                {
                    foreach(OfficerTypes officerType in officerTypeList)
                    {
                        if(officerPair.Value.OFFICERTYPES == officerType)
                        {
                            isPassed = false;
                            return;
                        }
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
