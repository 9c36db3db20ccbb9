using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Talents/Default/DefaultNoCaptainAction")]
    public class DefaultNoCaptainAction : BaseCaptainTacticAction
    {
        [Header("To prevent fixed engaged Bow to goes within minimum distance from engaged target")]
        public bool PreventGoingIntoMinDis = true;
        // Debug variable
        private bool debuged = false;

        public override void OnActivate(Airship airship)
        {
            base.OnActivate(airship);

            // VIP ships keep their existing officer flags; every other ship hands captain,
            // navigator and gunner control to this action.
            if (!airship.StateController.HasFlag(BattleOfficerActiveStates.VIP))
            {
                airship.StateController.SetFlag(BattleOfficerActiveStates.Captain);
                airship.StateController.SetFlag(BattleOfficerActiveStates.Navigator);
                airship.StateController.SetFlag(BattleOfficerActiveStates.Gunner);
            }
            
            // Override obstacle flags
            airship.StateController.OverrideAllObstacleFlags(ObstacleFlags);

            // Overide fixed flag
            airship.StateController.FixedEngageSide = null;
        }

        public override void Act(Airship airship)
        {
            // Check engage target. Might be null in these case: Airship is destroyed, has no enemy ships or base is destroyed
            if (airship.StateController.GetEngagedTarget() == null)
                return;

            // Order matters: waypoints use the engage distance, the destination uses the
            // waypoints, and the side choice then steers toward that destination.
            OnDefaultNoCaptainAct(airship);
        }

        private void OnDefaultNoCaptainAct(Airship airship)
        {

            UpdateActionWaypoints(airship, airship.navData.DisFromEngagedHostile);
            FindCurrentDestinationPoint(airship, airship.navData.IsReachingBattleBorder);
            MaintainHighFirePowerEngageSide(airship);
        }

        protected override void CalculateDisFromEngagedHostile(Airship airship)
        {
            // Check engage target. Might be null in these case: Airship is destroyed, has no enemy ships or base is destroyed
            if (airship.StateController.GetEngagedTarget() == null)
                return;

            // Engage distance starts as the range at which the strongest section's guns cover the
            // target.
            disFromEngagedHostile = GetCoverageDistanceViaSectionFirePower(airship);

            // Add boarding distance if is within boarding range
            if (disFromEngagedHostile < BoardingActionManager.BOARDING_DISTANCE + airship.PerformanceSystem.GetCurrentBoardingRange())
            {
                disFromEngagedHostile += BoardingActionManager.BOARDING_DISTANCE + airship.PerformanceSystem.GetCurrentBoardingRange();
            }
            
            
            // if flag ship is in the way, check whether should move flagship forward
            if(airship.PerformanceSystem.IsNeedUpdatePotencySection && 
               airship.navData.CurrentFocusOrientation != OrientationTypes.Bow && 
               airship.StateController.GetFlagShip() != null &&
               airship.StateController.GetAllyShips().Find(x => x.navData.DisFromEngagedHostile == disFromEngagedHostile))
            {
                // Shifts the engage distance by this ship's formation offset from the flagship so
                // allies on the same distance do not stack in one spot.
                disFromEngagedHostile -= FollowFlagshipHelper.GetFleetFormationPosition(airship, airship.StateController.GetFlagShip(),
                    FollowFlagshipHelper.FindSelfShipIndex(airship)).x;
            }
        }

        // Control moving and rotation
        protected override void MoveAndTurn(Airship airship)
        {
            // Check engage target. Might be null in these case: Airship is destroyed, has no enemy ships or base is destroyed
            if (airship.StateController.GetEngagedTarget() == null)
                return;

            // With a fixed bow side, the move call also receives whether the ship is already
            // inside its minimum distance, which keeps it from pushing closer.
            if (PreventGoingIntoMinDis)
            {
                // Check variable to avoid ship go closer to it's mimumum distance
                if (airship.StateController.FixedEngageSide.GetValueOrDefault() != OrientationTypes.Bow)
                {
                    // Move closer
                    MoveToDestinationPos(airship, 1f);
                }
                else
                {
                    // Move closer
                    MoveToDestinationPos(airship, 1f, airship.navData.IsInvadingBattleMinimumDistance());
                }
            }
            else
            {
                // Move closer
                MoveToDestinationPos(airship, 1f);
            }

            // Check variable to keep in flank of target
            bool isInFlank = airship.StateController.FixedEngageSide.GetValueOrDefault() != OrientationTypes.Bow;

            if (isInFlank)
            {
                // Control the our ship's flank to keep on with the enemy
                ControlTurning(airship, airship.navData.DisFromEngagedHostile);
            }
            else
            {
                // Control the our ship to face the enemy
                ControlTurning(airship, float.MaxValue);
            }
        }

        private bool deb(Airship x)
        {
            return x.navData.DisFromEngagedHostile == disFromEngagedHostile;
        }
    }
}
