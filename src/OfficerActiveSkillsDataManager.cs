/*
 * Serves active-skill definitions from the "active_skill" database, one entry per skill ID in the
 * ActiveSkillsData table. Awake publishes the component as Inst, loads the database and builds
 * activeSkillsDataList with one ActiveSkillsData per entry, filling in only the ID. Each getter
 * turns the integer skill ID into the entry key with ToString and reads a single column. The
 * getters therefore work only after Awake, and GameDataCenter.Inst must be set before Awake runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OfficerActiveSkillsDataManager : MonoBehaviour
{
    #region Singleton
    public static OfficerActiveSkillsDataManager Inst;

    /// <summary>
    /// Field initializers run before Unity calls Awake, so refName and tableName are already set
    /// here even though they are declared below.
    /// </summary>
    private void Awake()
    {
        Inst = this;
        GameDataCenter.Inst.Load(refName);

        activeSkillsDataList = new List<ActiveSkillsData>();
        foreach (var id in GetActiveSkillIDList())
        {
            ActiveSkillsData data = new ActiveSkillsData();
            // Every entry ID must be an integer string such as "1203". Any other ID makes
            // int.Parse throw FormatException, which stops Awake with the list only partly built.
            data.ID = int.Parse(id);
            activeSkillsDataList.Add(data);
        }
    }
    #endregion

    private readonly string refName = "active_skill";
    private readonly string tableName = "ActiveSkillsData";
    private readonly string nameValueName = "Name";
    private string displayLVValueName = "DisplayLv";
    private readonly string skillTagsValueName = "SkillTags";
    private readonly string skillTypeValueName = "SkillType";
    private readonly string descriptionValueName = "Description";
    private readonly string upgradeFromValueName = "UpgradeFrom";
    private readonly string iconValueName = "Icon";
    private readonly string passiveEffectValueName = "PassiveEffect";
    private readonly string activationEffectValueName = "ActivationEffect";
    private readonly string deactivationEffectValueName = "DeactivationEffect";
    private readonly string scriptableObjectNameValueName = "ScriptableObjectName";
    private readonly string skillSpeechIDValueName = "SkillSpeechID";
    private readonly string cooldownValueName = "Cooldown";
    private readonly string performanceTypesValueName = "PerformanceTypes";
    private readonly string bonusValueName = "Bonus";
    private readonly string modTypesValueName = "ModTypes";
    private readonly string costTypeValueName = "ActivationCostType";
    private readonly string costValueName = "ActivationCost";
    private readonly string sustainedCostTypeValueName = "SustainedCostType";
    private readonly string sustainedCostValueName = "SustainedCost";

    /// <summary>
    /// Holds one ActiveSkillsData per table entry, in entry-list order. This class sets only ID on
    /// each one; the getters below read the other values by ID.
    /// </summary>
    public List<ActiveSkillsData> activeSkillsDataList;

    /// <summary>
    /// Awake walks this collection of entry IDs to build activeSkillsDataList, so it and the
    /// getters all depend on tableName naming the same table.
    /// </summary>
    public ICollection<string> GetActiveSkillIDList() 
    {
        return GameDataCenter.Inst.GetEntryList(refName, tableName);
    }

    /// <summary>
    /// Keys are formed by calling ToString on the int, so skill 1203 is looked up under "1203". An
    /// entry ID written with leading zeros, such as "0120", parses to 120 in Awake but would be
    /// looked up as "120".
    /// </summary>
    public string GetNameByID(int activeskillid)
    {
        return GameDataCenter.Inst.GetString(refName, activeskillid.ToString(), tableName, nameValueName, "");
    }
    public string GetDisplayLvByID(int  passiveskillid)
    {
        return GameDataCenter.Inst.GetString(refName, passiveskillid.ToString(), tableName, displayLVValueName, "");
    }
    public SkillTags GetSkillTagsByID(int activeskillid)
    {
        return GameDataCenter.Inst.GetSkillTags(refName, activeskillid.ToString(), tableName, skillTagsValueName);
    }
    public SkillType GetSkillTypeByID(int activeskillid)
    {
        return GameDataCenter.Inst.GetSkillType(refName, activeskillid.ToString(), tableName, skillTypeValueName);
    }
    public string GetDescriptionByID(int activeskillid)
    {
        return GameDataCenter.Inst.GetString(refName, activeskillid.ToString(), tableName, descriptionValueName, "");
    }
    public int GetUpgradeFromByID(int activeskillid)
    {
        return GameDataCenter.Inst.GetInt(refName, activeskillid.ToString(), tableName, upgradeFromValueName, 0);
    }
    public string GetIconByID(int activeskillid)
    {
        return GameDataCenter.Inst.GetString(refName, activeskillid.ToString(), tableName, iconValueName, "");
    }
    public int GetPassiveEffectByID(int activeskillid)
    {
        return GameDataCenter.Inst.GetInt(refName, activeskillid.ToString(), tableName, passiveEffectValueName, 0);
    }
    public int GetActivationEffectByID(int activeskillid)
    {
        return GameDataCenter.Inst.GetInt(refName, activeskillid.ToString(), tableName, activationEffectValueName, 0);
    }
    public int GetDeactivationEffectByID(int activeskillid)
    {
        return GameDataCenter.Inst.GetInt(refName, activeskillid.ToString(), tableName, deactivationEffectValueName, 0);
    }
    public string GetScriptableObjectNameByID(int activeskillid)
    {
        return GameDataCenter.Inst.GetString(refName, activeskillid.ToString(), tableName, scriptableObjectNameValueName, "");
    }
    public string GetSkillSpeechIDNameByID(int activeskillid)
    {
        return GameDataCenter.Inst.GetString(refName, activeskillid.ToString(), tableName, skillSpeechIDValueName, "");
    }
    public int GetCooldownByID(int activeskillid)
    {
        return GameDataCenter.Inst.GetInt(refName, activeskillid.ToString(), tableName, cooldownValueName, 0);
    }
    /// <summary>
    /// The list getters from here down each read one list-valued column. Related lists, such as
    /// performance types, bonuses and mod types, or cost types and costs, are fetched by separate
    /// calls, so matching them up by index depends on the data keeping their lengths equal.
    /// </summary>
    public List<PerformanceTypes> GetPerformanceTypesByID(int activeskillid)
    {
        return GameDataCenter.Inst.GetPerformanceTypesList(refName, activeskillid.ToString(), tableName, performanceTypesValueName);
    }
    public List<float> GetBonusByID(int activeskillid)
    {
        return GameDataCenter.Inst.GetFloatList(refName, activeskillid.ToString(), tableName, bonusValueName);
    }
    public List<ModTypes> GetModTypesByID(int activeskillid)
    {
        return GameDataCenter.Inst.GetModTypesList(refName, activeskillid.ToString(), tableName, modTypesValueName);
    }
    public List<CostType> GetActivationCostTypeByID(int activeskillid)
    {
        return GameDataCenter.Inst.GetCostTypeList(refName, activeskillid.ToString(), tableName, costTypeValueName);
    }
    public List<int> GeActivationCostByID(int activeskillid)
    {
        return GameDataCenter.Inst.GetIntList(refName, activeskillid.ToString(), tableName, costValueName);
    }
    public List<CostType> GetSustainedCostTypeByID(int activeskillid)
    {
        return GameDataCenter.Inst.GetCostTypeList(refName, activeskillid.ToString(), tableName, sustainedCostTypeValueName);
    }
    public List<int> GeSustainedCostByID(int activeskillid)
    {
        return GameDataCenter.Inst.GetIntList(refName, activeskillid.ToString(), tableName, sustainedCostValueName);
    }
}
