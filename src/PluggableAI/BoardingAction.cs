/*
 * Boarding tactic: the ship closes to a short holding distance from its engaged target while
 * keeping its highest-integrity section towards it. Each fixed tick CalculateDisFromEngagedHostile
 * sets that distance from BoardingPlusCollider, and Act uses it to rebuild waypoints and pick a
 * destination.
 */
using UnityEngine;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Talents/Captain/BoardingAction")]
    public class BoardingAction : BaseCaptainTacticAction
    {
        float currentDis;
        public override void OnActivate( Airship airship )
        {
            base.OnActivate(airship);

            
            
            // VIP ships keep their current officer flags; other ships get captain, navigator and
            // gunner control.
            if (!airship.StateController.HasFlag(BattleOfficerActiveStates.VIP))
            {
                airship.StateController.SetFlag(BattleOfficerActiveStates.Captain);
                airship.StateController.SetFlag(BattleOfficerActiveStates.Navigator);
                airship.StateController.SetFlag(BattleOfficerActiveStates.Gunner);
            }

            // Override the Obstacle Flags
            airship.StateController.OverrideAllObstacleFlags(ObstacleFlags);

            // Set engage side and turn
            airship.StateController.FixedEngageSide = null;
            airship.StateController.SetCurrentTurning(0);
        }
        
        public override void Act( Airship airship )
        {
            if (airship.StateController.GetEngagedTarget() == null) return;
            OnBoardingAct(airship);
        }

        private void OnBoardingAct(Airship airship)
        {
            // Runs first so the waypoint and turning code see a side. Right after activation the
            // side is null, so a section is always chosen here.
            MaintainHighestIntegritySection(airship);
            UpdateActionWaypoints(airship, disFromEngagedHostile);
            FindCurrentDestinationPoint(airship, airship.navData.IsReachingBattleBorder);
        }

        protected override void MoveAndTurn( Airship airship )
        {
            var target = airship.StateController.GetEngagedTarget();
            if (target == null) return;

            // Kept in a field but read only on the next line.
            currentDis = AINavHelper.GetDistanceToLocalMagnitude(airship, target.transform);
            // Within boarding distance plus boarding range, the ship is told it cannot go forward.
            MoveToDestinationPos(airship, 1, currentDis < BoardingActionManager.BOARDING_DISTANCE + airship.PerformanceSystem.GetCurrentBoardingRange());


            // Only decide what side to stay at to speed up execution
            if ( airship.StateController.FixedEngageSide != null )
            {
                // With Bow as the engage side no turning call is made. With no side, the turn uses
                // float.MaxValue instead of the holding distance.
                if ( airship.StateController.FixedEngageSide != OrientationTypes.Bow)
                {
                    ControlTurning(airship, disFromEngagedHostile);
                }
            }
            else
            {
                ControlTurning(airship, float.MaxValue);
            }
        }

        protected override void CalculateDisFromEngagedHostile( Airship airship )
        {
            var target = airship.StateController.GetEngagedTarget();
            // With no target, the previous holding distance stays in place.
            if (!target) return;
            disFromEngagedHostile = BoardingPlusCollider(airship, target);
        }
        
    }
}
