/*
 * Keeps a parasite fighter engaged: whenever its current target is missing or shot down, it scans
 * the enemy ships and engages the one at the smallest distance reported by the state controller.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace PluggableAI
{
    /// <summary>
    /// Find closest target
    /// </summary>
    [CreateAssetMenuAttribute(menuName = "PluggableAI/ParasiteFighter/Action/FindClosestEngageTargetAction")]
    public class FindClosestEngageTargetAction : ParasiteAction
    {

        public override void Act(ParasiteFighter fighter)
        {
            ParasiteStateController stateController = fighter.StateController;

            Airship target = stateController.GetEngagedTarget();
            if (target == null || target.IsShipDown())
            {
                FindClosestTarget(fighter);
            }
        }

        private void FindClosestTarget(ParasiteFighter fighter)
        {
            Airship closestTarget = null;
            ParasiteStateController stateController = fighter.StateController;
            float distance = float.MaxValue;

            foreach (Airship target in stateController.GetEnemyShips())
            {
                // Null and downed ships are ignored; on equal distances the first ship in the list
                // is kept.
                if (target == null || target.IsShipDown())
                    continue;

                float targetDistance = stateController.GetTargetDistance(target);

                if (targetDistance < distance)
                {
                    distance = targetDistance;
                    closestTarget = target;
                }

            }

            // When no live enemy is found the engaged target is left as it was, even if it is
            // down.
            if (closestTarget != null)
            {
                fighter.StateController.SetEngagedTarget(closestTarget);
            }
        }
    }
}
