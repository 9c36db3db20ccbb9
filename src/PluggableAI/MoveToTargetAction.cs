/*
 * Drives a ship toward a world-coordinate destination and starts the player's cruise drive when
 * conditions allow. Act first resolves the profile's chosen location into DestinationCoords and
 * the ship's destination. Then, on the normal routine with a destination set, it calls
 * ProcessStartingDrive. ActFixedUpdate, which returns early whenever a manual direction is set,
 * throttles and turns toward that destination or defers to the obstacle navigator.
 */
using UnityEngine;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Actions/MoveToTargetAction")]
    public class MoveToTargetAction : BaseTalentAction
    {
        public override void Act(Airship airship)
        {

            // A location id of -1 skips the lookup and leaves the current destination as it is.
            if (PlayerManager.Inst.Profile.DestinationLocationId != -1)
            {
                TravelController travelController = SceneController.Inst
                    .GetGameController<TravelController>();

                if (travelController == null) return;

                AbstractLocationPoint newLocation = travelController
                    .GetLocationById(PlayerManager.Inst.Profile.DestinationLocationId);

                if (newLocation != null)
                {
                    // The profile coordinates are updated even when the ship then keeps a null
                    // destination and returns early.
                    PlayerManager.Inst.Profile.DestinationCoords = newLocation.WorldCoords;

                    //Fix for destination being null after surrending and then continue battle
                    if (airship.StateController.GetDestinationPos() == null)
                        return;

                    airship.StateController.SetDestinationPos(newLocation.WorldCoords);
                }
            }

            if (airship.navData.IsBackToNormalRoutine)
            {
                if (airship.StateController.GetDestinationPos() != null)
                {
                    // The drive starts only when the voyage is neither paused nor cancelled, no
                    // cinematic is playing, the tutorial encounter has ended, and the drive is not
                    // already active, interrupted or starting.
                    bool canTriggerCruising = !WorldMap.IsPauseOrCancelVoyage &&
                   !TimelineManager.Inst.isInCinematicSequence && TimelineManager.Inst.IsTutorialEncounterEnded
                        && !PlayerManager.Inst.Airship.CruisingProcesser.DriveIsActivated &&
                             !PlayerManager.Inst.Airship.CruisingProcesser.IsInterrupted &&
                        !PlayerManager.Inst.Airship.CruisingProcesser.IsCruisingProcessStarted;

                    if (canTriggerCruising)
                    {
                        PlayerManager.Inst.Airship.CruisingProcesser.ProcessStartingDrive();
                    }
                }
            }

        }


        public override void ActFixedUpdate(Airship airship)
        {
            if (airship.StateController.GetManualDirection() != Vector3.zero)
                return;

            if (airship.StateController.GetDestinationPos() != null && !WorldMap.IsPauseOrCancelVoyage)
            {
                if (airship.navData.IsBackToNormalRoutine)
                {
                    // Strafe is zeroed, so only forward throttle and turning act while travelling.
                    airship.MovementSystem.ControlPortStarboard(0);
                    Forward(airship);
                    TurningShip(airship);
                }
                else
                {
                    TravelAiNavigator.OnDetectObstacle(airship);
                }
            }
        }

        private void Forward(Airship airship)
        {
            Vector3 accel = PhysicsHelper.CalculateShipAcceleration(airship);


            if (IsHasShipLeftBehind(airship))
            {
                // With a straggler, acceleration drops to half, or to 0.15 when the ship must stop
                // and wait; 0.8 becomes 0.4 or 0.12.
                if (!airship.navData.NeedToStopAndWaitForFleet) accel *= 0.5f;
                else accel *= 0.15f;
            }

            airship.MovementSystem.ControlAcceleration(accel.z);
        }

        private void TurningShip(Airship airship)
        {
            // Turning is only set when the ship is farther than 5 units from the destination;
            // closer in, no new turn value is given.
            if (Mathf.Abs(Vector3.Distance(
                WorldOriginManager.GetScenePosFromWorldCoords((WorldCoords)airship.StateController.GetDestinationPos()),
                airship.transform.position)) > 5f)
            {
                airship.MovementSystem.ControlTurning(PhysicsHelper.CalculateShipTurning(airship, 0));
            }
        }

        /// <summary>
        /// True when an ally other than this ship is flagged as left behind; an empty list gives
        /// false.
        /// </summary>
        private bool IsHasShipLeftBehind(Airship airship)
        {
            var allyShips = airship.StateController.GetAllyShips();
            if (allyShips.Count == 0)
                return false;
            foreach (var ship in allyShips)
            {
                if (ship != airship)
                {
                    if (ship.StateController.IsShipHasLeftBehind)
                        return true;
                }
            }
            return false;
        }
    }
}
