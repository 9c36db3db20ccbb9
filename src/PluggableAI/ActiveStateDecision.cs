using UnityEngine;
using PluggableAI;

namespace PluggableAI
{
    /// <summary>
    /// True while the engaged target's GameObject is active. Returns false when no target has been set.
    /// </summary>
    [CreateAssetMenu(menuName = "PluggableAI/Decisions/ActiveState")]
    public class ActiveStateDecision : Decision
    {
        public override bool Decide(Airship airship)
        {
            if (airship == null || airship.StateController == null)
            {
                return false;
            }

            var engaged = airship.StateController.GetEngagedTarget();
            if (engaged == null)
            {
                return false;
            }

            var target = engaged.gameObject.activeSelf;
            if (!target)
                Debug.Log("Die");

            return target;
        }
    }
}
