/*
 * True when the airship's part integrity, as a fraction of its total hit points, is below
 * HitPointRatio; for example, 300 of 1000 against 0.5.
 */
using UnityEngine;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/EnemyCombatAI/Decisions/HitPointDecision")]
    public class HitPointDecision : Decision
    {
        public float HitPointRatio;

        public override bool Decide(Airship airship)
        {
            return ((float)airship.ResourceSystem.AllPartIntegrity / (float)airship.PerformanceSystem.GetTotalHitPoint()) < HitPointRatio;
        }
    }
}
