/*
 * Sets the player's airframe once, when the action activates: it passes the serialized ship name
 * and frame id to the shipyard tutorial controller. It has no update or deactivate work, and the
 * inherited IsPassed always returns true.
 */
using UnityEngine;

using ShipEditor;
using UnityEngine.Rendering.Universal;

namespace Tutorials
{
    [CreateAssetMenu(menuName = "Tutorials/Actions/Shipyard/SetPlayerAirframeAction")]
    public class SetPlayerAirframeAction : TutorialAction
    {
        [SerializeField]
        string shipName;

        [SerializeField]
        int frameId;

        public override void OnActivate(AbstractGameModeController controller)
        {
            TutorialShipyardController tsc = controller as TutorialShipyardController;
            if( tsc != null )
            {
                tsc.SetPlayerAirframe( shipName, frameId );
            }
        }

        public override void UpdateAction(AbstractGameModeController controller)
        {
        }

        public override void OnDeactivate(AbstractGameModeController controller)
        {
        }
    }
}
