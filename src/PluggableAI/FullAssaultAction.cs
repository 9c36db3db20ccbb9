/*
 * Closes on the engaged target using the base movement code. OnActivate sets crew flags unless the
 * ship is a VIP, replaces the obstacle flags and clears FixedEngageSide. Each Act calls
 * MaintainHighFirePowerEngageSide, rebuilds waypoints at the hostile distance and picks the
 * current destination. MoveAndTurn then drives to that destination and turns, with separate
 * handling for a Bow side.
 */
using UnityEngine;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Talents/Captain/FullAssaultAction")]
    public class FullAssaultAction : BaseCaptainTacticAction
    {
        private float currentDis;
        [Header("To prevent fixed engaged Bow to goes within minimum distance from engaged target")]
        public bool PreventGoingIntoMinDis = true;


        public override void OnActivate(Airship airship)
        {
            base.OnActivate(airship);

            if (!airship.StateController.HasFlag(BattleOfficerActiveStates.VIP))
            {
                airship.StateController.SetFlag(BattleOfficerActiveStates.Captain);
                airship.StateController.SetFlag(BattleOfficerActiveStates.Navigator);
                airship.StateController.SetFlag(BattleOfficerActiveStates.Gunner);
            }

            airship.StateController.OverrideAllObstacleFlags(ObstacleFlags);
            airship.StateController.FixedEngageSide = null;
        }

        public override void Act(Airship airship)
        {
            if (airship.StateController.GetEngagedTarget() == null)
            {
                return;
            }

            FullAssaultAct(airship);
        }

        private void FullAssaultAct(Airship airship)
        {
            MaintainHighFirePowerEngageSide(airship);
            UpdateActionWaypoints(airship, airship.navData.DisFromEngagedHostile);
            FindCurrentDestinationPoint(airship, airship.navData.IsReachingBattleBorder);
        }

        protected override void MoveAndTurn(Airship airship)
        {
            var todoTarget = airship.StateController.GetEngagedTarget();

            if (todoTarget == null)
            {
                return;
            }

            currentDis = AINavHelper.GetDistanceToLocalMagnitude(airship, todoTarget.transform);
            // With PreventGoingIntoMinDis set and a Bow side, the minimum-distance check is passed
            // as cantGoForward to the inherited MoveToDestinationPos.
            if (PreventGoingIntoMinDis && airship.StateController.FixedEngageSide.GetValueOrDefault() == OrientationTypes.Bow)
            {
                MoveToDestinationPos(airship, 1, airship.navData.IsInvadingBattleMinimumDistance());
            }
            else
            {
                MoveToDestinationPos(airship, 1);
            }

            // Only a Bow side replaces the hostile distance with float.MaxValue as the turning
            // check distance. A null side is compared as the enum's default value.
            if (airship.StateController.FixedEngageSide.GetValueOrDefault() != OrientationTypes.Bow)
            {
                ControlTurning(airship, airship.navData.DisFromEngagedHostile);
            }
            else
            {
                ControlTurning(airship, float.MaxValue);
            }
        }

        protected override void CalculateDisFromEngagedHostile(Airship airship)
        {
            if (airship.StateController.GetEngagedTarget() == null)
            {
                return;
            }

            // The hostile distance comes from OutsideBoardingPlusRangeCoverageToFirepower. With no
            // target, the previous value is kept.
            disFromEngagedHostile = OutsideBoardingPlusRangeCoverageToFirepower(airship);
        }
    }
}
