/*
 * Holds the shared state of every officer kind: identity, level, the table row it was built from,
 * and the active and passive skill lists rebuilt from that row. A constructor fills officerData
 * either by looking up an ID through OfficersManager or from a given OfficersData.
 * InitOfficerSkill must run afterward, because it reads officerData and is where both skill lists
 * are created. Subclasses supply the type tag, a default active skill and a debug skill set.
 */
using System.Collections.Generic;

public abstract class BaseOfficer
{
    protected string uuid;
    protected int currentLevel;
    protected int baseId;
    protected OfficersData officerData;
    protected List<ActiveSkillsData> activeSkillsList;
    protected List<PassiveSkillsData> passiveSkillsList;

    public abstract OfficerTypes OfficerType { get; }
    public abstract void InitDebugSkills();
    public abstract ActiveSkillsData DefaultActiveSkill();

    public string UUID { get => uuid; set => uuid = value; }
    public int CurrentLevel => currentLevel;
    public int BaseID { get => baseId; set => baseId = value; }
    public List<ActiveSkillsData> ActiveSkillsList => activeSkillsList;
    public List<PassiveSkillsData> PassiveSkillsList => passiveSkillsList;
    public OfficersData OfficerData => officerData;

    /// <summary>
    /// An id of -1 skips the lookup and leaves officerData null.
    /// </summary>
    protected BaseOfficer(int id, string uuid = "")
    {
        baseId = id;
        this.uuid = uuid;
        if (id != -1)
            officerData = OfficersManager.Inst.GetOfficerData(id);
    }

    protected BaseOfficer(OfficersData data, string uuid = "")
    {
        officerData = data;
        baseId = officerData.ID;
        this.uuid = uuid;
    }

    public void InitOfficerSkill(int level)
    {
        // Levels of zero or below are raised to 1, so at least the level-1 row is always read.
        currentLevel = level > 0 ? level : 1;
        passiveSkillsList = new List<PassiveSkillsData>();
        activeSkillsList = new List<ActiveSkillsData>();

        // Walks every level up to the current one in order, so an upgrade met at a higher level
        // can find and replace the skill granted at a lower one; an entry of -1 is an empty slot
        // and is skipped.
        for (int lv = 1; lv <= currentLevel; lv++)
        {
            foreach (int skillId in officerData.GetActiveSkillIDFromLevel(lv))
            {
                if (skillId == -1)
                    continue;

                ActiveSkillsData skill = OfficerSkillManager.Inst.GetActiveSkill(skillId);
                if (skill.Upgradefrom == -1)
                {
                    activeSkillsList.Add(skill);
                    continue;
                }

                ActiveSkillsData previousSkill = OfficerSkillManager.Inst.GetActiveSkill(skill.Upgradefrom);
                // Compared with ==, which for this class is reference equality, so the upgrade
                // takes the old skill's slot only when the manager returns the same instance;
                // otherwise it is appended.
                int index = activeSkillsList.FindIndex(s => s == previousSkill);
                if (index != -1)
                    activeSkillsList[index] = skill;
                else
                    activeSkillsList.Add(skill);
            }

            foreach (int skillId in officerData.GetPassiveSkillIDFromLevel(lv))
            {
                if (skillId == -1)
                    continue;

                PassiveSkillsData passive = OfficerSkillManager.Inst.GetPassiveSkill(skillId);
                passiveSkillsList.Add(passive);
                // Unlike the active list, the upgraded passive goes to the end and its predecessor
                // is then removed, so passive order does not follow slots.
                if (passive.Upgradefrom != -1)
                    passiveSkillsList.Remove(OfficerSkillManager.Inst.GetPassiveSkill(passive.Upgradefrom));
            }
        }
    }

    /// <summary>
    /// Returns true when the officer type has no default skill, or when some active skill shares
    /// the default's Scriptableobjectname; it reads activeSkillsList, so the skills must be set up
    /// first.
    /// </summary>
    public bool IsHasOverrideDefaultSkill()
    {
        ActiveSkillsData defaultSkill = DefaultActiveSkill();
        if (defaultSkill == null)
            return true;

        foreach (ActiveSkillsData skill in activeSkillsList)
        {
            if (skill.Scriptableobjectname == defaultSkill.Scriptableobjectname)
                return true;
        }
        return false;
    }
}
