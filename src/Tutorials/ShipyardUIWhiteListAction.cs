/*
 * When activated, turns on the whitelist and the glow for the shipyard UI chosen in two serialized
 * flag fields, and turns the same flags off on deactivation. Both calls are made only when the
 * controller is a TutorialShipyardController. IsPassed is inherited, so this action never holds a
 * step back.
 */
using UnityEngine;

using ShipEditor;
using UnityEngine.Rendering.Universal;

namespace Tutorials
{
    [CreateAssetMenu(menuName = "Tutorials/Actions/Shipyard/ShipyardUIWhiteListAction")]
    public class ShipyardUIWhiteListAction : TutorialAction
    {
        /// <summary>
        /// Passed to SetUIWhiteList; glowUI is passed to SetUIGlow in the same way.
        /// </summary>
        [SerializeField]
        TutorialShipyardController.Shipyard_UI_Flag whitelistUI;

        [SerializeField]
        TutorialShipyardController.Shipyard_UI_Flag glowUI;

        public override void OnActivate(AbstractGameModeController controller)
        {
            TutorialShipyardController tsc = controller as TutorialShipyardController;
            if( tsc != null )
            {
                tsc.SetUIWhiteList( whitelistUI, true );
                tsc.SetUIGlow( glowUI, true );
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
                tsc.SetUIWhiteList( whitelistUI, false );
                tsc.SetUIGlow( glowUI, false );
            }
        }
    }
}
