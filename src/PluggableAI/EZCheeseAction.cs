using UnityEngine;
using PluggableAI;

namespace PluggableAI
{
    /// <summary>
    /// VIP talent that drops every part of the engaged target to zero integrity on each Act call.
    /// </summary>
    [CreateAssetMenu(menuName = "PluggableAI/Talents/VIP/EZCheeseAction")]
    public class EZCheeseAction : BaseTalentAction
    {
        public override void Act(Airship airship)
        {
            SetZeroEnemyPartIntegrity(airship);
        }

        private void SetZeroEnemyPartIntegrity(Airship airship)
        {
            // This assumes an engaged target exists. A null target is not checked for here.
            var targetParts = airship.StateController.GetEngagedTarget().PartSystem.PartList;
            foreach(GenericPart part in targetParts)
            {
                part.IntegrityPercentage = 0;
            }
        }
    }
}
