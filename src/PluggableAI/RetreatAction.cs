/*
 * Sends a ship away from the ships GetEnemyShips returns. OnActivate claims the officer roles
 * unless the ship is a VIP, marks it as retreating and sets one destination on the far side from
 * the enemies. Act is empty, so that destination is not recomputed while the action stays active.
 * OnDeactivate clears IsRetreating.
 */
using UnityEngine;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Talents/Captain/RetreatAction")]
    public class RetreatAction : BaseCaptainTacticAction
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

            airship.StateController.CalculateDirectionToTarget();

            airship.StateController.IsRetreating = true;


            FindRetreatDestination(airship);
        }
        public override void OnDeactivate(Airship airship)
        {
            // unset status before dettached from retreat talent
            airship.StateController.IsRetreating = false;
        }
        public override void Act(Airship airship)
        {
        }

        protected override void MoveAndTurn(Airship airship)
        {
            if (airship.StateController.GetEngagedTarget() == null) return;

            MoveToDestinationPos(airship, 1.0f, false);

            // Turning gets float.MaxValue as its distance, and with no engaged target neither
            // moving nor turning happens.
            ControlTurning(airship, float.MaxValue);
        }

        /// <summary>
        /// The average starts from the ship's own position with a count of 1, so the ship itself is
        /// one point of it, while null and inactive enemies are skipped. Example: ship at the
        /// origin and one enemy at (100, 0, 0) give the centroid (50, 0, 0), mirrored through the
        /// ship to (-50, 0, 0). The offset is then scaled by 400 plus MaximumDistance, so with
        /// MaximumDistance 600 the destination is (-50000, 0, 0). The offset is not normalised and
        /// grows with the distance to the centroid. With no active enemies the destination is the
        /// ship's own position.
        /// </summary>
        private void FindRetreatDestination(Airship airship)
        {
            // find destination at opposite direction to enemy

            Vector3 combineEnemyPos = airship.transform.position;

            var enemies = airship.StateController.GetEnemyShips();

            int calculatedAmount = 1;

            for (int i = 0; i < enemies.Count; i++)
            {
                if (enemies[i] == null)
                    continue;
                if (!enemies[i].gameObject.activeSelf)
                    continue;

                combineEnemyPos += enemies[i].Position();
                calculatedAmount++;
            }

            if (calculatedAmount > 0)
            {
                combineEnemyPos /= calculatedAmount;
            }

            // find direction from enemy by inverse out from self direction
            Vector3 selfDir = airship.transform.InverseTransformPoint(combineEnemyPos);

            selfDir *= -1;

            Vector3 desPos = airship.transform.TransformPoint(selfDir);

            // The offset from the ship is scaled, so the destination lies on the side away from the
            // enemies wherever the ship is.
            desPos = airship.transform.position + (desPos - airship.transform.position) * (safeDistanceOffset + airship.PerformanceSystem.MaximumDistance);

            airship.StateController.SetDestinationPos(WorldOriginManager.GetWorldCoordsFromScenePos(desPos));

        }

        private readonly float safeDistanceOffset = 400;

        protected override void CalculateDisFromEngagedHostile(Airship airship)
        {
            // nothing to do
        }
    }
}
