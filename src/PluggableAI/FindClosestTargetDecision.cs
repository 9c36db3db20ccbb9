/*
 * Picks the nearest enemy that is neither null nor down, makes it the engaged target, and reports
 * whether one was found. Evaluating the decision therefore changes the engaged target as a side
 * effect.
 */
using UnityEngine;
using PluggableAI;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Decisions/FindClosestTargetDecision")]
    public class FindClosestTargetDecision : Decision
    {
        public override bool Decide(Airship airship)
        {
            return FindClosestTarget(airship);
        }

        private bool FindClosestTarget(Airship airship)
        {
            Airship closestTarget = null;

            StateController stateController = airship.StateController;
            float closestDistance = float.MaxValue;

            foreach (var enemyAirship in stateController.GetEnemyShips())
            {
                if (enemyAirship == null || enemyAirship.IsShipDown())
                {
                    continue;
                }

                var distance = stateController.GetTargetDistance(enemyAirship);
                // Enemies at equal distance resolve to the first one in the enemy list.
                if (distance < closestDistance)
                {
                    closestDistance = distance;
                    closestTarget = enemyAirship;
                }
            }

            if (closestTarget != null)
            {
                airship.StateController.SetEngagedTarget(closestTarget);
                return true;
            }

            // With no living enemies the engaged target is left unchanged and the decision is
            // false.
            return false;
        }
    }
}
