/*
 * Hands the steering of the player's own ship to manual control: activation turns manual turning
 * and manual direction on for that ship, and deactivation turns them off. On each fixed update, a
 * ship holding the captain role derives its turning from the manual direction. The boarding
 * distance is then recomputed, and MoveAndTurn moves by the state controller and applies the
 * current turning.
 */
using UnityEngine;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Talents/Captain/YieldTheHelmAction")]
    public class YieldTheHelmAction : BaseCaptainTacticAction
    {
        public override void OnActivate(Airship airship)
        {
            base.OnActivate(airship);

            // prevent override vip state
            if (!airship.StateController.HasFlag(BattleOfficerActiveStates.VIP))
            {
                airship.StateController.SetFlag(BattleOfficerActiveStates.Captain);
                airship.StateController.SetFlag(BattleOfficerActiveStates.Navigator);
                airship.StateController.SetFlag(BattleOfficerActiveStates.Gunner);
            }

            airship.StateController.OverrideAllObstacleFlags(ObstacleFlags);
            airship.StateController.FixedEngageSide = null;

            if (airship == PlayerManager.Inst.Airship.GetPlayerShip())
            {
                // enable manual control
                airship.StateController.SetManualTurnEnable(true);
                airship.StateController.SetManualDirectionEnable(true);
            }
        }

        public override void OnDeactivate(Airship airship)
        {
            base.OnDeactivate(airship);

            if (airship == PlayerManager.Inst.Airship.GetPlayerShip()) 
            {
                // disable manual control
                airship.StateController.SetManualTurnEnable(false);
                airship.StateController.SetManualDirectionEnable(false);
            }
        }

        /// <summary>
        /// Distance and movement run on every call; only the turning calculation needs the captain
        /// role.
        /// </summary>
        public override void ActFixedUpdate(Airship airship)
        {
            if (airship.StateController.HasFlag(BattleOfficerActiveStates.Captain))
            {
                Turn(airship);
            }

            CalculateDisFromEngagedHostile(airship);
            MoveAndTurn(airship);
        }

        protected override void MoveAndTurn(Airship airship)
        {
            MoveByStateController(airship);

            airship.MovementSystem.ControlTurning(
                airship.StateController.GetCurrentTurning());
        }

        protected override void CalculateDisFromEngagedHostile(Airship airship)
        {
            Airship targetShip = airship.StateController.GetEngagedTarget();
            if(targetShip == null)
            {
                return;
            }
            disFromEngagedHostile =
                BoardingActionManager.BOARDING_DISTANCE +
                airship.PerformanceSystem.GetCurrentBoardingRange() +
                airship.PerformanceSystem.MinimumDistance -
                targetShip.GetShipDeckWidth() - 
                targetShip.GetShipDeckWidth();

            // The check reduces to MinimumDistance being less than twice the target's deck width.
            // Example: if BOARDING_DISTANCE plus the boarding range is 30, MinimumDistance is 20
            // and the deck width is 15, the sum is 30 + 20 - 30 = 20, which is below 30, so it
            // becomes 50.
            if (disFromEngagedHostile < BoardingActionManager.BOARDING_DISTANCE + airship.PerformanceSystem.GetCurrentBoardingRange())
            {
                disFromEngagedHostile += 
                    BoardingActionManager.BOARDING_DISTANCE + 
                    airship.PerformanceSystem.GetCurrentBoardingRange();
            }
        }

        private void Turn(Airship airship)
        {
            airship.StateController.CalculateTurningFromManualDirection();

        }
    }
}
