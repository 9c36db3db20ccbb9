/*
 * Navigator officer type with no default active skill and no debug skills.
 */
using System.Collections.Generic;
using UnityEngine;

public class Navigator : BaseOfficer
{
    public override OfficerTypes OfficerType => OfficerTypes.Navigator;

    public Navigator(int id, string uuid = "") : base(id, uuid) { }
    public Navigator(OfficersData data, string uuid = "") : base(data, uuid) { }

    public override ActiveSkillsData DefaultActiveSkill()
    {
        return null;
    }

    /// <summary>
    /// An empty, non-null list keeps loops over ActiveSkillsList working.
    /// </summary>
    public override void InitDebugSkills()
    {
        activeSkillsList = new List<ActiveSkillsData>();
    }
}
