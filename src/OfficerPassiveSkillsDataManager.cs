/*
 * Serves passive-skill definitions from the "passive_skill" database the same way the active-skill
 * manager does. Awake publishes Inst, loads the database and builds passiveSkillsDataList with one
 * ID-only PassiveSkillsData per entry. Each getter reads one column of the entry keyed by the
 * skill ID's ToString form. Getters need Awake to have run, and GameDataCenter.Inst must exist
 * before Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OfficerPassiveSkillsDataManager : MonoBehaviour
{
    #region Singleton
    public static OfficerPassiveSkillsDataManager Inst;

    private void Awake()
    {
        Inst = this;
        GameDataCenter.Inst.Load(refName);

        passiveSkillsDataList = new List<PassiveSkillsData>();
        foreach(var id in GetPassiveSkillIDList())
        {
            PassiveSkillsData data = new PassiveSkillsData();
            // Entry IDs must be integer strings; otherwise int.Parse throws FormatException and
            // Awake ends with a partial list. Leading zeros are lost, so "05" is later looked up
            // as "5".
            data.ID = int.Parse(id);
            passiveSkillsDataList.Add(data);
        }
    }

    #endregion

    private readonly string refName = "passive_skill";
    private string tableName = "PassiveSkillsData";
    private string nameValueName = "Name";
    private string displayLVValueName = "DisplayLv";
    private string descriptionValueName = "Description";
    private string upgradeFromValueName = "UpgradeFrom";
    private string iconValueName = "Icon";
    private string passiveEffectValueName = "PassiveEffect";
    private string activationEffectValueName = "ActivationEffect";
    private string deactivationEffectValueName = "DeactivationEffect";
    private string performanceTypesValueName = "PerformanceTypes";
    private string bonusValueName = "Bonus";
    private string modTypesValueName = "ModTypes";

    /// <summary>
    /// Holds one PassiveSkillsData per table entry, in entry-list order. Only ID is set here; the
    /// remaining values come from the getters.
    /// </summary>
    public List<PassiveSkillsData> passiveSkillsDataList;

    /// <summary>
    /// Awake iterates this collection of entry IDs to build passiveSkillsDataList.
    /// </summary>
    public ICollection<string> GetPassiveSkillIDList()
    {
        return GameDataCenter.Inst.GetEntryList(refName, tableName);
    }

    public string GetNameByID(int passiveskillid)
    {
        return GameDataCenter.Inst.GetString(refName, passiveskillid.ToString(), tableName, nameValueName, "");
    }
    public string GetDisplayLvByID(int passiveskillid)
    {
        return GameDataCenter.Inst.GetString(refName, passiveskillid.ToString(), tableName, displayLVValueName, "");
    }
    public string GetDescriptionByID(int passiveskillid)
    {
        return GameDataCenter.Inst.GetString(refName, passiveskillid.ToString(), tableName, descriptionValueName, "");
    }
    public int GetUpgradeFromByID(int passiveskillid)
    {
        return GameDataCenter.Inst.GetInt(refName, passiveskillid.ToString(), tableName, upgradeFromValueName, 0);
    }
    public string GetIconByID(int passiveskillid)
    {
        return GameDataCenter.Inst.GetString(refName, passiveskillid.ToString(), tableName, iconValueName, "");
    }
    public int GetPassiveEffectByID(int passiveskillid)
    {
        return GameDataCenter.Inst.GetInt(refName, passiveskillid.ToString(), tableName, passiveEffectValueName, 0);
    }
    public int GetActivationEffectByID(int passiveskillid)
    {
        return GameDataCenter.Inst.GetInt(refName, passiveskillid.ToString(), tableName, activationEffectValueName, 0);
    }
    public int GetDeactivationEffectByID(int passiveskillid)
    {
        return GameDataCenter.Inst.GetInt(refName, passiveskillid.ToString(), tableName, deactivationEffectValueName, 0);
    }
    /// <summary>
    /// PerformanceTypes, Bonus and ModTypes are three list columns read by separate calls, so any
    /// pairing between them by index depends on the data keeping their lengths equal.
    /// </summary>
    public List<PerformanceTypes> GetPerformanceTypesByID(int passiveskillid)
    {
        return GameDataCenter.Inst.GetPerformanceTypesList(refName, passiveskillid.ToString(), tableName, performanceTypesValueName);
    }
    public List<float> GetBonusByID(int passiveskillid)
    {
        return GameDataCenter.Inst.GetFloatList(refName, passiveskillid.ToString(), tableName, bonusValueName);
    }
    public List<ModTypes> GetModTypesByID(int passiveskillid)
    {
        return GameDataCenter.Inst.GetModTypesList(refName, passiveskillid.ToString(), tableName, modTypesValueName);
    }
}
