/*
 * Holds a serialized passive skill id and forwards every other field to
 * OfficerPassiveSkillsDataManager.Inst, looked up by that id on each access, so the manager must
 * exist before any property is read. The only other local state is a cached lowercase key built
 * from the name.
 */
using System;
using System.Text.RegularExpressions;

[Serializable]
public class PassiveSkillsData
{
    /// <summary>
    /// Matches a roman numeral from 1 to 39 as the whole string. The lookahead rules out an empty
    /// match, so IsMatch is true only for numerals.
    /// </summary>
    private static readonly Regex romanRegex = new Regex(@"^(?=[XVI])X{0,3}(IX|IV|V?I{0,3})$");

    /// <summary>
    /// Cache for GetSkillNameToLowerCase. The computed value always starts with "skill" and so is
    /// never empty, which means it is built once per instance.
    /// </summary>
    private string skillNameLowerCase;

    [UnityEngine.SerializeField]
    private int id;

    public int ID
    {
        get
        {
            return id;
        }
        set
        {
            id = value;
        }
    }

    public string Name
    {
        get
        {
            return OfficerPassiveSkillsDataManager.Inst.GetNameByID(id);
        }
    }

    public string DisplayLvName
    {
        get
        {
            return OfficerPassiveSkillsDataManager.Inst.GetDisplayLvByID(id);
        }
    }

    public string Description
    {
        get
        {
            return OfficerPassiveSkillsDataManager.Inst.GetDescriptionByID(id);
        }
    }

    public int Upgradefrom
    {
        get
        {
            return OfficerPassiveSkillsDataManager.Inst.GetUpgradeFromByID(id);
        }
    }

    public string Icon
    {
        get
        {
            return OfficerPassiveSkillsDataManager.Inst.GetIconByID(id);
        }
    }

    public int Passiveeffect
    {
        get
        {
            return OfficerPassiveSkillsDataManager.Inst.GetPassiveEffectByID(id);
        }
    }

    public int Activationeffect
    {
        get
        {
            return OfficerPassiveSkillsDataManager.Inst.GetActivationEffectByID(id);
        }
    }

    public int Deactivationeffect
    {
        get
        {
            return OfficerPassiveSkillsDataManager.Inst.GetDeactivationEffectByID(id);
        }
    }

    public System.Collections.Generic.List<PerformanceTypes> PERFORMANCETYPES 
    { 
        get
        {
            return OfficerPassiveSkillsDataManager.Inst.GetPerformanceTypesByID(id);
        }
    }
    public System.Collections.Generic.List<float> Bonus
    {
        get
        {
            return OfficerPassiveSkillsDataManager.Inst.GetBonusByID(id);
        }
    }
    public System.Collections.Generic.List<ModTypes> MODTYPES 
    { 
        get
        {
            return OfficerPassiveSkillsDataManager.Inst.GetModTypesByID(id);
        }
    }

    /// <summary>
    /// Builds a key of "skill" plus the lowercased name with a trailing roman-numeral level
    /// removed. For example, the name "Iron Will II" splits into three parts, the last part "II"
    /// matches the pattern, and " II" is removed to leave "Iron Will", giving "skilliron will". A
    /// one-word name, or one whose last word is not a numeral, is kept whole.
    /// </summary>
    public string GetSkillNameToLowerCase()
    {
        if (string.IsNullOrEmpty(skillNameLowerCase))
        {
            string[] nameSplit = Name.Split(' ');
            string trimmedName = Name;
            if (nameSplit.Length > 1)
            {
                string trimLv = nameSplit[nameSplit.Length - 1];

                if (romanRegex.IsMatch(trimLv))
                {
                    // Replace removes every occurrence of the space and numeral in the name, not
                    // only the last one.
                    trimmedName = Name.Replace(" " + trimLv, "");
                }
            }

            skillNameLowerCase = "skill" + trimmedName.ToLower();
        }

        return skillNameLowerCase;
    }
}
