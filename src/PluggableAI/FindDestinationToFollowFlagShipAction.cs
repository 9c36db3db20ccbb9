/*
 * Places two formation waypoints for a fleet ship on every call. Index 0 is its slot beside the
 * flagship now, and index 1 is the slot it should hold while cruising. DirectMovementAction steers
 * player escorts to index 1 while the player's cruise drive is on, and to index 0 otherwise.
 */
using UnityEngine;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Other/Actions/FindDestinationToFollowFlagShipAction")]
    public class FindDestinationToFollowFlagShipAction : Action
    {
        public override void Act(Airship airship)
        {
            // A flagship must exist here, since its transform is read straight away.
            Airship flagShip = airship.StateController.GetFlagShip();
            Transform flagShipTransform = flagShip.transform;
                                    
            int selfIndex = FollowFlagshipHelper.FindSelfShipIndex(airship);

            // The offset depends on this ship's index in the fleet and is added to both waypoints,
            // which keeps the formation shape.
            Vector3 formationOffset = FollowFlagshipHelper.GetFleetFormationPosition(airship, flagShip, selfIndex);
                        
            // The array is rebuilt only when it is missing or not exactly two long; otherwise the
            // existing waypoints are overwritten in place.
            if (airship.StateController.ActionWaypoints == null || airship.StateController.ActionWaypoints.Length != 2)
            {
                CustomTransform[] wps = new CustomTransform[]
                {
                    new CustomTransform(),
                    new CustomTransform()
                };
                airship.StateController.ActionWaypoints = wps;
            }
                        
            airship.StateController.ActionWaypoints[0].position = flagShipTransform.position + formationOffset;

            //Use flagship destination if in cruising
            if (airship.StateController.GetFlagShip() &&
            airship.StateController.GetFlagShip().navData.IsPlayer &&
                    PlayerManager.Inst.Airship.CruisingProcesser.DriveIsActivated)
            {
                if(AINavManager.Inst.FinishedCountdownManualCruising)
                {
                    //override the destination towards the player heading direction
                    Vector3 testFront = PlayerManager.Inst.Airship.GetPlayerShip().transform.position
                        + PlayerManager.Inst.Airship.GetPlayerShip().transform.forward * 2000f;

                    WorldCoords playerDest = WorldOriginManager.worldCoords;
                    playerDest += testFront;
                    airship.StateController.ActionWaypoints[1].position =
                        WorldOriginManager.GetScenePosFromWorldCoords(playerDest) + formationOffset;
                }
                else
                {
                    // Before the countdown finishes, index 1 follows the flagship's own
                    // destination, and a missing destination falls back to a default WorldCoords.
                    airship.StateController.ActionWaypoints[1].position =
                        WorldOriginManager.GetScenePosFromWorldCoords(airship.StateController.GetFlagShip().StateController.GetDestinationPos().GetValueOrDefault()) + formationOffset;
                }
                                
            }
            else
            {
                // Outside cruise, both waypoints share the same position.
                airship.StateController.ActionWaypoints[1].position = flagShipTransform.position + formationOffset;
            }

            // Both waypoints take the flagship's heading, so a ship arriving at its slot lines up
            // with the flagship.
            airship.StateController.ActionWaypoints[0].rotation = flagShipTransform.rotation;
            airship.StateController.ActionWaypoints[1].rotation = flagShipTransform.rotation;
        }
    }
}
