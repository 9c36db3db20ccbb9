using UnityEngine;
using PluggableAI;

namespace PluggableAI
{
    /// <summary>
    /// True while the engaged target's GameObject is active. This assumes a target has been set.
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

            var target = airship.StateController.GetEngagedTarget().gameObject.activeSelf;
            if (!target)
                Debug.Log("Die");

            return target;
        }
    }
}
