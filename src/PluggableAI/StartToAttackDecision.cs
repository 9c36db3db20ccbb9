/*
 * True once the engaged target is within the closest fire range of the ship's currently most
 * potent weapon section.
 */
using UnityEngine;
using PluggableAI;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Decisions/StartToAttackDecision")]
    public class StartToAttackDecision : Decision
    {
        public override bool Decide(Airship airship)
        {
            return ReachToAttackRange(airship);
        }

        private bool ReachToAttackRange(Airship airship)
        {
            // With no engaged target there is nothing to reach, so the decision is false.
            if (airship.StateController.GetEngagedTarget() == null)
                return false;

            OrientationTypes currentHighestOrientation = airship.PerformanceSystem.FindCurrentHighestPotencySection();
            // A target exactly at that range already counts: with a range of 300, a distance of
            // 300 returns true.
            if (airship.StateController.GetTargetDistance(airship.StateController.GetEngagedTarget()) <= airship.PerformanceSystem.GetClosestFireRangeOfSection(currentHighestOrientation))
            {
                return true;
            }

            return false;
        }
    }
}
