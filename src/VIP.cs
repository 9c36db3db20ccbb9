/*
 * VIP officer type with no default active skill and a three-skill debug set.
 */
using System.Collections.Generic;
using UnityEngine;

public class VIP : BaseOfficer
{
    public override OfficerTypes OfficerType => OfficerTypes.VIP;

    public VIP(int id, string uuid = "") : base(id, uuid) { }
    public VIP(OfficersData data, string uuid = "") : base(data, uuid) { }
    
    /// <summary>
    /// Null makes IsHasOverrideDefaultSkill always true for a VIP.
    /// </summary>
    public override ActiveSkillsData DefaultActiveSkill()
    {
        return null;
    }

    /// <summary>
    /// Replaces only the active list, keeping the order given.
    /// </summary>
    public override void InitDebugSkills()
    {
        activeSkillsList = new List<ActiveSkillsData>()
        {
            OfficerSkillManager.Inst.GetActiveSkill(1),
            OfficerSkillManager.Inst.GetActiveSkill(11),
            OfficerSkillManager.Inst.GetActiveSkill(0)
        };
    }
}
