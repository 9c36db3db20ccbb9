/*
 * Captain officer type, whose default active skill is the one with ID 271 and whose debug set
 * lists six fixed skill IDs.
 */
using System.Collections.Generic;
using UnityEngine;

public class Captain : BaseOfficer
{
    public override OfficerTypes OfficerType => OfficerTypes.Captain;

    public Captain(int id, string uuid = "") : base(id, uuid) { }
    public Captain(OfficersData data, string uuid = "") : base(data, uuid) { }

    public override ActiveSkillsData DefaultActiveSkill()
    {
        return OfficerSkillManager.Inst.GetActiveSkill(271);
    }

    /// <summary>
    /// Replaces the active list without touching level or passives; the list ends with ID 271, the
    /// same one DefaultActiveSkill returns.
    /// </summary>
    public override void InitDebugSkills()
    {
        activeSkillsList = new List<ActiveSkillsData>()
        {
            OfficerSkillManager.Inst.GetActiveSkill(21),
            OfficerSkillManager.Inst.GetActiveSkill(31),
            OfficerSkillManager.Inst.GetActiveSkill(41),
            OfficerSkillManager.Inst.GetActiveSkill(51),
            OfficerSkillManager.Inst.GetActiveSkill(61),
            OfficerSkillManager.Inst.GetActiveSkill(271)
        };
    }
}
