/*
 * Engineer officer type with no default active skill and a five-skill debug set.
 */
using System.Collections.Generic;
using UnityEngine;

public class Engineer : BaseOfficer
{
    public override OfficerTypes OfficerType => OfficerTypes.Engineer;

    public Engineer(int id, string uuid = "") : base(id, uuid) { }
    public Engineer(OfficersData data, string uuid = "") : base(data, uuid) { }

    /// <summary>
    /// Returning null makes IsHasOverrideDefaultSkill return true for every engineer.
    /// </summary>
    public override ActiveSkillsData DefaultActiveSkill()
    {
        return null;
    }

    /// <summary>
    /// Replaces only the active list; level and passive skills are left as they were.
    /// </summary>
    public override void InitDebugSkills()
    {
        activeSkillsList = new List<ActiveSkillsData>()
        {
            OfficerSkillManager.Inst.GetActiveSkill(171),
            OfficerSkillManager.Inst.GetActiveSkill(181),
            OfficerSkillManager.Inst.GetActiveSkill(191),
            OfficerSkillManager.Inst.GetActiveSkill(201),
            OfficerSkillManager.Inst.GetActiveSkill(211)
        };
    }
}
