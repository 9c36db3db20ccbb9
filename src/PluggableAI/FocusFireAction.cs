/*
 * Holds one engage side toward the engaged target. OnActivate keeps an existing FixedEngageSide,
 * or derives one from the target's bearing and passes it to the nav data as the focus orientation.
 * Each Act calls MaintainHighFirePowerEngageSide, rebuilds waypoints at the hostile distance and
 * picks the current destination. MoveAndTurn then moves there and turns with the same Bow
 * minimum-distance guard used by the other assault tactics.
 */
using UnityEngine;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Talents/Captain/FocusFireAction")]
    public class FocusFireAction : BaseCaptainTacticAction
    {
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

            // A side already set by an earlier tactic carries over. Only when none is set is a
            // side derived from the target's bearing.
            if (airship.StateController.FixedEngageSide == null)
            {
                CalculateRelativeRotationFromTarget(airship);
            }
            else
            {
                airship.StateController.FixedEngageSide = airship.StateController.FixedEngageSide;
            }
        }

        public override void Act(Airship airship)
        {
            if (airship.StateController.GetEngagedTarget() == null)
            {
                return;
            }

            OnFocusFireAct(airship);
        }

        private void OnFocusFireAct(Airship airship)
        {
            MaintainHighFirePowerEngageSide(airship);
            UpdateActionWaypoints(airship, airship.navData.DisFromEngagedHostile);
            FindCurrentDestinationPoint(airship, airship.navData.IsReachingBattleBorder);
        }

        private void CalculateRelativeRotationFromTarget(Airship airship)
        {
            var engagedTarget = airship.StateController.GetEngagedTarget();
            if (engagedTarget == null)
            {
                return;
            }
            var targetPos = engagedTarget.transform.position - airship.transform.position;
            // Vector3.Angle gives 0 to 180 degrees from the bow. When the target is more than 90
            // degrees from the right vector, which puts it on the left, the angle is mirrored to
            // 360 minus that value. This gives a 0 to 360 bearing that grows clockwise through the
            // right side. For example, a target due left is 90 from forward and 180 from right, so
            // its bearing is 270.
            var angle = Vector3.Angle(airship.transform.forward, targetPos);
            angle = Vector3.Angle(airship.transform.right, targetPos) > 90 ? 360 - angle : angle;

            // The four ranges share their edges, and later checks overwrite earlier ones. So
            // exactly 45 gives Starboard, 135 gives Stern, and 225 and 315 give Port. Every
            // bearing from 0 to 360 sets some side.
            if ((angle >= 315 && angle <= 360) || (angle >= 0 && angle <= 45))
            {
                airship.StateController.FixedEngageSide = OrientationTypes.Bow;
            }

            if (angle >= 45 && angle <= 135)
            {
                airship.StateController.FixedEngageSide = OrientationTypes.Starboard;
            }

            if (angle >= 135 && angle <= 225)
            {
                airship.StateController.FixedEngageSide = OrientationTypes.Stern;
            }

            if (angle >= 225 && angle <= 315)
            {
                airship.StateController.FixedEngageSide = OrientationTypes.Port;
            }

            airship.navData.SetFocusOrientation(airship.StateController.FixedEngageSide.GetValueOrDefault());
        }

        protected override void MoveAndTurn(Airship airship)
        {
            if (airship.StateController.GetEngagedTarget() == null)
            {
                return;
            }

            // A Bow side with PreventGoingIntoMinDis set passes the minimum-distance check as
            // cantGoForward to the base movement.
            if (PreventGoingIntoMinDis && airship.StateController.FixedEngageSide.GetValueOrDefault() == OrientationTypes.Bow)
            {
                MoveToDestinationPos(airship, 1, airship.navData.IsInvadingBattleMinimumDistance());
            }
            else
            {
                MoveToDestinationPos(airship, 1);
            }

            ControlTurning(airship, airship.navData.DisFromEngagedHostile);
        }

        protected override void CalculateDisFromEngagedHostile(Airship airship)
        {
            if (airship.StateController.GetEngagedTarget() == null)
            {
                return;
            }

            // The keep-away distance comes from GetCoverageDistanceViaSectionFirePower. It is left
            // unchanged when there is no target.
            disFromEngagedHostile = GetCoverageDistanceViaSectionFirePower(airship);
        }
    }
}
