/*
 * Moves a ship toward a formation point beside its flagship. Act works out the point from the
 * ship's place in the player's escort list, sets it as the destination and raises IsRegrouping,
 * which OutmaneuverAction checks to hold back non-flagships. OnDeactivate clears the flag again. A
 * flagship, or a ship without one, is left alone.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Talents/Captain/RegroupAction")]
    public class RegroupAction : BaseCaptainTacticAction
    {
        private Airship previousTarget;

        public override void OnActivate(Airship airship)
        {
            base.OnActivate(airship);

            airship.StateController.OverrideAllObstacleFlags(ObstacleFlags);
            airship.StateController.FixedEngageSide = null;
        }

        public override void Act(Airship airship)
        {
            // if airship is not flagship, then reset it to follow flagship state
            var target = airship.StateController.GetFlagShip();
            if (target != null && target != airship)
            {
                if (SetEscortsDesToFlagship(airship))
                {
                    airship.StateController.SetIsRegrouping(true);
                }

            }
        }

        public override void OnDeactivate(Airship airship)
        {
            base.OnDeactivate(airship);

            if (airship.StateController.IsRegrouping)
            {
                airship.StateController.SetIsRegrouping(false);
            }
        }

        protected override void MoveAndTurn(Airship airship)
        {
            MoveToDestinationPos(airship, 1.0f, false);

            // Unlike the combat tactics here, moving and turning run without any engaged-target
            // check.
            airship.MovementSystem.ControlTurning(
                PhysicsHelper.CalculateShipTurning(airship, 0.0f));
        }

        private readonly float fleetDistanceOffset = 100;
        private bool SetEscortsDesToFlagship(Airship airship)
        {
            List<AirshipPointer> fleetMembers = PlayerManager.Inst.Airship.GetEscortShipsPointer();

            Airship flagship = airship.StateController.GetFlagShip();
            if (flagship == airship)
            {
                // this caller is flagship
                // do nothing
                return false;
            }

            // memberIdx is this ship's 1-based position in the escort list, or the count plus 1
            // when it is not listed: with escorts A, B, C, ship B gets 2 and an unlisted ship gets
            // 4.
            int memberIdx = 1;
            foreach (var ap in fleetMembers)
            {
                var escortShip = ap.GetShip();
                if (escortShip == airship)
                {
                    break;
                }
                memberIdx++;
            }

            var offsetPos = FollowFlagshipHelper.GetFleetFormationPosition(airship, flagship, memberIdx);

            AINavHelper.SetTargetDesAsNewDestination(
                airship,
                flagship.transform.position + offsetPos);

            return true;
        }


        protected override void CalculateDisFromEngagedHostile(Airship airship)
        {
            airship.navData.DisFromEngagedHostile = 0.0f;
        }
    }
}
