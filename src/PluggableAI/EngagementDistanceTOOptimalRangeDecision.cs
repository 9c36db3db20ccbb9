/*
 * Decides whether the distance to the engaged target passes a chosen comparison against one of the
 * airship's range values. DistanceType picks the optimal, minimum or maximum distance, OffsetRatio
 * shrinks it by a fraction, and OperationCheck selects the comparison. A missing airship, state
 * controller or target returns false.
 */
using UnityEngine;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/EnemyCombatAI/Decisions/EngagementDistanceTOOptimalRangeDecision")]
    public class EngagementDistanceTOOptimalRangeDecision : Decision
    {
        public float OffsetRatio;

        public Operation OperationCheck;
        public DistanceTypes DistanceType;

        public override bool Decide(Airship airship)
        {
            if (airship == null || airship.StateController == null)
            {
                return false;
            }

            Airship target = airship.StateController.GetEngagedTarget();
            if (target == null) return false;

            float distanceToCompare = 0f;
            switch (DistanceType)
            {
                case DistanceTypes.OptimalDistance:
                    distanceToCompare = airship.PerformanceSystem.OptimalDistance;
                    break;
                case DistanceTypes.MinimumDistance:
                    distanceToCompare = airship.PerformanceSystem.MinimumDistance;
                    break;
                case DistanceTypes.MaximumDistance:
                    distanceToCompare = airship.PerformanceSystem.MaximumDistance;
                    break;
            }

            // The offset is subtracted for every operation. Example: an optimal distance of 500
            // with OffsetRatio 0.1 gives a threshold of 450, so Greater is true at 460 and false
            // at 440. A negative ratio raises the threshold instead.
            float offset = distanceToCompare * OffsetRatio;

            float distance = Vector3.Distance(target.transform.position, airship.transform.position);
            switch (OperationCheck)
            {
                case Operation.Greater:
                    return distance > (distanceToCompare - offset);
                case Operation.Less:
                    return distance < (distanceToCompare - offset);
                case Operation.GreaterEqual:
                    return distance >= (distanceToCompare - offset);
                case Operation.LessEqual:
                    return distance <= (distanceToCompare - offset);
            }

            return false;
        }
        

        public enum Operation
        {
            Greater,
            Less,
            GreaterEqual,
            LessEqual,
        }

        public enum DistanceTypes
        {
            OptimalDistance,
            MinimumDistance,
            MaximumDistance,
        }
    }
}
