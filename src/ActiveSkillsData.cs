using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

[System.Serializable]
public class ActiveSkillsData
{
    [SerializeField] private int id;
    /// <summary>
    /// Matches a Roman-numeral tier suffix from 1 to 39. The whole word must be the numeral; an empty string does not match.
    /// </summary>
    private static readonly Regex romanRegex = new Regex(@"^(?=[XIV])X{0,3}(IX|IV|V?I{0,3})$");
    private string skillNameLowerCase;

    public int ID { get => id; set => id = value; }
    public string Name => OfficerActiveSkillsDataManager.Inst.GetNameByID(id);
    public string DisplayLvName => OfficerActiveSkillsDataManager.Inst.GetDisplayLvByID(id);
    public SkillTags SKILLTAGS => OfficerActiveSkillsDataManager.Inst.GetSkillTagsByID(id);
    public SkillType SKILLTYPE => OfficerActiveSkillsDataManager.Inst.GetSkillTypeByID(id);
    public string Description => OfficerActiveSkillsDataManager.Inst.GetDescriptionByID(id);
    public int Upgradefrom => OfficerActiveSkillsDataManager.Inst.GetUpgradeFromByID(id);
    public string Icon => OfficerActiveSkillsDataManager.Inst.GetIconByID(id);
    public int Passiveeffect => OfficerActiveSkillsDataManager.Inst.GetPassiveEffectByID(id);
    public int Activationeffect => OfficerActiveSkillsDataManager.Inst.GetActivationEffectByID(id);
    public int Deactivationeffect => OfficerActiveSkillsDataManager.Inst.GetDeactivationEffectByID(id);
    public string Scriptableobjectname => OfficerActiveSkillsDataManager.Inst.GetScriptableObjectNameByID(id);
    public string SkillSpeechID => OfficerActiveSkillsDataManager.Inst.GetSkillSpeechIDNameByID(id);
    public int Cooldown => OfficerActiveSkillsDataManager.Inst.GetCooldownByID(id);
    public List<PerformanceTypes> PerformanceTypeList => OfficerActiveSkillsDataManager.Inst.GetPerformanceTypesByID(id);
    public List<float> BonusList => OfficerActiveSkillsDataManager.Inst.GetBonusByID(id);
    public List<ModTypes> ModTypes => OfficerActiveSkillsDataManager.Inst.GetModTypesByID(id);
    public List<CostType> ActivationCostTypeList => OfficerActiveSkillsDataManager.Inst.GetActivationCostTypeByID(id); //skill activation cost type
    public List<int> ActivationCostList => OfficerActiveSkillsDataManager.Inst.GeActivationCostByID(id); //skill activation cost value
    public List<CostType> SustainedCostTypeList => OfficerActiveSkillsDataManager.Inst.GetSustainedCostTypeByID(id);
    public List<int> SustainedCostList => OfficerActiveSkillsDataManager.Inst.GeSustainedCostByID(id);

    /// <summary>
    /// The result is cached on first call and never refreshed, even if the name changes later.
    /// </summary>
    public string GetSkillNameToLowerCase()
    {
        if (string.IsNullOrEmpty(skillNameLowerCase))
        {
            string[] array = Name.Split(' ');
            string name = Name;

            if (array.Length > 1)
            {
                string subName = array[array.Length - 1];
                // Removes a trailing numeral tier, so "Broadside II" becomes "skillbroadside".
                // Only a last word that is wholly a numeral counts, so a name like "Full Broadside"
                // keeps its last word and becomes "skillfull broadside".
                if (romanRegex.IsMatch(subName))
                {
                    name = Name.Replace(" " + subName, "");
                }
            }
            skillNameLowerCase = "skill" + name.ToLower();
        }

        return skillNameLowerCase;
    }


}
