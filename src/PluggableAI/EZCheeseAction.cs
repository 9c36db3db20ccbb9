/*
 * On each Act call, sets the integrity of every part of the airship's engaged target to zero; with
 * no engaged target it does nothing.
 */
using UnityEngine;
using PluggableAI;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Talents/VIP/EZCheeseAction")]
    public class EZCheeseAction : BaseTalentAction
    {
        public override void Act(Airship airship)
        {
            SetZeroEnemyPartIntegrity(airship);
        }

        private void SetZeroEnemyPartIntegrity(Airship airship)
        {
            // Does nothing when no engaged target exists.
            var target = airship.StateController.GetEngagedTarget();
            if (target == null)
            {
                return;
            }
            var targetParts = target.PartSystem.PartList;
            foreach(GenericPart part in targetParts)
            {
                // This runs on every Act call, so the parts are zeroed again each time the action
                // fires.
                part.IntegrityPercentage = 0;
            }
        }
    }
}
