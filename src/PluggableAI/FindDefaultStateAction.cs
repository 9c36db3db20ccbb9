/*
 * Each Act call activates the first of the ship's active skills and passes true as the second
 * argument. The list must hold at least one entry, or indexing it throws.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Actions/FindDefaultStateAction")]

    public class FindDefaultStateAction : BaseTalentAction
    {
        public override void Act(Airship airship)
        {
            List<ActiveSkillsData> skillsData = airship.OfficerSkillSystem.GetActiveSkills();
            airship.OfficerSkillSystem.ActivateSkill(skillsData[0], true);
        }
    }
}
