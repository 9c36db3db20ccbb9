/*
 * Wraps one officer table ID and reads every field on demand from OfficerDataManager, so only the
 * ID and a promotion cache are stored. Promotion requirements can be fetched as the full list or
 * by level; the by-level lookup goes through a dictionary filled on its first call. The per-level
 * skill ID lists feed BaseOfficer.InitOfficerSkill.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class OfficersData
{
    [SerializeField] private int id;
    /// <summary>
    /// Stays null until GetPromotionRequirementAtLevel first runs, and is never rebuilt afterward,
    /// so later table changes are not seen.
    /// </summary>
    private Dictionary<int, OfficerPromoteRequirement> promoteRequirementDict = null;
    
    public int ID { get => id; set => id = value; }
    public string Title   => OfficerDataManager.Inst.GetTitleByID(id);
    public string Gender => OfficerDataManager.Inst.GetGenderByID(id);
    public string Name => OfficerDataManager.Inst.GetNameByID(id);
    public string Middlename => OfficerDataManager.Inst.GetMiddleNameByID(id);
    public string Surname => OfficerDataManager.Inst.GetSurnameByID(id);
    public string Fullname => OfficerDataManager.Inst.GetFullNameByID(id);
    public string Alias => OfficerDataManager.Inst.GetAliasByID(id);
    public OfficerTypes OFFICERTYPES => OfficerDataManager.Inst.GetOfficerTypesByID(id);
    public int Upgradetoid => OfficerDataManager.Inst.GetUpgradeToIDByID(id);
    public int Visualid => OfficerDataManager.Inst.GetVisualIDByID(id);
    public int Voiceactor => OfficerDataManager.Inst.GetVoiceActorByID(id);
    public string Shortdescription => OfficerDataManager.Inst.GetShortDescriptionByID(id);
    public string Longdescription => OfficerDataManager.Inst.GetLongDescriptionByID(id);
    public string QuestLineID => OfficerDataManager.Inst.GetQuestLineIDByID(id);
    public string Speakerid => OfficerDataManager.Inst.GetSpeakerIDByID(id);
    public List<OfficerChapterData> ChapterDatas => OfficerDataManager.Inst.GetChapterItemsByID(id);

    public List<OfficerPromoteRequirement> GetAllPromoteRequirements()
    {
        return OfficerDataManager.Inst.GetPromoteRequirementDataByID(id);
    }
    public OfficerPromoteRequirement GetPromotionRequirementAtLevel(int level)
    {
        if (promoteRequirementDict == null)
        {
            promoteRequirementDict = new Dictionary<int, OfficerPromoteRequirement>();
            List<OfficerPromoteRequirement> promoteRequirements = OfficerDataManager.Inst.GetPromoteRequirementDataByID(id);
            foreach (var requirement in promoteRequirements)
            {
                // Dictionary.Add throws on a repeated Level, so each requirement list must hold
                // one entry per level.
                promoteRequirementDict.Add(requirement.Level, requirement);
            }
        }

        // A level with no requirement yields null, which callers must check.
        if (promoteRequirementDict.ContainsKey(level))
            return promoteRequirementDict[level];
        else
            return null;
    }

    /// <summary>
    /// InitOfficerSkill treats -1 entries in this list as empty slots.
    /// </summary>
    public List<int> GetActiveSkillIDFromLevel(int level)
    {
        return OfficerDataManager.Inst.GetActiveSkillIDByIDFromLevel(id, level); 
    }
    public List<int> GetPassiveSkillIDFromLevel(int level)
    {
        return OfficerDataManager.Inst.GetPassiveSkillIDByIDFromLevel(id, level);
    }
}
