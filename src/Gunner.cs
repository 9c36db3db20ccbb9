/*
 * Gunner officer type whose default active skill is ID 315 and whose debug set lists six skills.
 */
using System.Collections.Generic;
using UnityEngine;

public class Gunner : BaseOfficer
{
    public override OfficerTypes OfficerType => OfficerTypes.Gunner;

    public Gunner(int id, string uuid = "") : base(id, uuid) { }
    public Gunner(OfficersData data, string uuid = "") : base(data, uuid) { }

    /// <summary>
    /// ID 315 is not among the debug skills, so after InitDebugSkills the override check depends on
    /// whether a listed skill shares its Scriptableobjectname.
    /// </summary>
    public override ActiveSkillsData DefaultActiveSkill()
    {
        return OfficerSkillManager.Inst.GetActiveSkill(315);
    }

    public override void InitDebugSkills()
    {
        activeSkillsList = new List<ActiveSkillsData>()
        {
            OfficerSkillManager.Inst.GetActiveSkill(121),
            OfficerSkillManager.Inst.GetActiveSkill(131),
            OfficerSkillManager.Inst.GetActiveSkill(141),
            OfficerSkillManager.Inst.GetActiveSkill(151),
            OfficerSkillManager.Inst.GetActiveSkill(161),
            OfficerSkillManager.Inst.GetActiveSkill(274)
        };
    }
}
