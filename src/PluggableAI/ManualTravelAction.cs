/*
 * Applies the player's manual steering to an airship each physics tick, reading throttle, turn and
 * strafe values from its state controller. A zero manual direction leaves the ship untouched. When
 * the manual cruising countdown is allowed, a ship off its normal routine hands control to the
 * obstacle navigator, unless a location point has interrupted cruising.
 */
using UnityEngine;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Actions/ManualTravelAction")]
    public class ManualTravelAction : BaseTalentAction
    {
        public override void ActFixedUpdate(Airship airship)
        {
            if (airship.StateController.GetManualDirection() == Vector3.zero)
                return;



            if (AINavManager.Inst.AllowManualCruisingCountdown)
            {                              
                if (!airship.navData.IsBackToNormalRoutine && !PlayerManager.Inst.Airship.CruisingProcesser.IsInterruptByLocationPoint)
                {
                    TravelAiNavigator.OnDetectObstacle(airship);
                    return;
                }
                MoveAirshipUsingInput(airship);
            }
            else
            {
                MoveAirshipUsingInput(airship);
            }
        }

        private void HandleEscortShipWaypoints(Airship airship)
        {
            Vector3 flagShipPos = airship.StateController.GetFlagShip().transform.position;
            var escortAirshipPointerInFleet = PlayerManager.Inst.Airship.GetEscortShipsPointer();
            foreach (var escortAirshipPointer in escortAirshipPointerInFleet)
            {
                int selfIndex = FollowFlagshipHelper.FindSelfShipIndex(escortAirshipPointer.GetShip());
            }
        }

        private void MoveAirshipUsingInput(Airship airship)
        {
            // Turning must be computed from the manual direction before the getters below read it.
            airship.StateController.CalculateTurningFromManualDirection();


            // Forward throttle is halved while any other ally is flagged as left behind, so 1.0
            // becomes 0.5; turn and strafe are not reduced.
            if (IsHasShipLeftBehind(airship))
            {
                airship.MovementSystem.ControlAcceleration(airship.StateController.GetCurrentForwardAcceleration() * 0.5f);
            }
            else
            {
                airship.MovementSystem.ControlAcceleration(airship.StateController.GetCurrentForwardAcceleration());
            }

            airship.MovementSystem.ControlTurning(airship.StateController.GetCurrentTurning());

            airship.MovementSystem.ControlPortStarboard(airship.StateController.GetCurrentPortStarboardAcceleration());
        }

        /// <summary>
        /// True when an ally other than this ship is flagged as left behind; no allies gives false.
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
