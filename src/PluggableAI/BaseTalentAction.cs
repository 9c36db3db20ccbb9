/*
 * Adds a skill tag and skill type to Action for gunner and tactic actions.
 */
using UnityEngine;

namespace PluggableAI
{ 
    public abstract class BaseTalentAction : Action
    {
        public SkillTags tag;
        public SkillType type;
    }
}
