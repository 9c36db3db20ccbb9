/*
 * Quartermaster officer type with no default active skill and a five-skill debug set.
 */
using System.Collections.Generic;
using UnityEngine;

public class Quartermaster : BaseOfficer
{
    public override OfficerTypes OfficerType => OfficerTypes.Quartermaster;

    public Quartermaster(int id, string uuid = "") : base(id, uuid) { }
    public Quartermaster(OfficersData data, string uuid = "") : base(data, uuid) { }

    /// <summary>
    /// Null makes IsHasOverrideDefaultSkill always true for this type.
    /// </summary>
    public override ActiveSkillsData DefaultActiveSkill()
    {
        return null;
    }

    /// <summary>
    /// Only the active list is replaced; level and passives stay untouched.
    /// </summary>
    public override void InitDebugSkills()
    {
        activeSkillsList = new List<ActiveSkillsData>()
        {
            OfficerSkillManager.Inst.GetActiveSkill(221),
            OfficerSkillManager.Inst.GetActiveSkill(231),
            OfficerSkillManager.Inst.GetActiveSkill(241),
            OfficerSkillManager.Inst.GetActiveSkill(251),
            OfficerSkillManager.Inst.GetActiveSkill(261)
        };
    }
}
