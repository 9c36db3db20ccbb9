/*
 * Holds two lists of ScriptedEncounterData, built from the "scripted_encounter" and
 * "scripted_spectacle" databases and both read from a table named ScriptedEncounterData. Awake
 * runs both Load methods, and the ReLoad methods rebuild the same lists after
 * GameDataCenter.Reload. Every load replaces the list object. References taken earlier keep the
 * old entries, while the properties return the new list, which callers can modify in place.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScriptedEncounterDataManager : MonoBehaviour
{
    //Static Inst
    public static ScriptedEncounterDataManager Inst;

    //Database
    private readonly string encounterRefName = "scripted_encounter";
    private readonly string spectacleRefName = "scripted_spectacle";

    //Table Name
    private readonly string tableName = "ScriptedEncounterData";

    /// <summary>
    /// Null until Awake runs LoadEncounterData.
    /// </summary>
    private List<ScriptedEncounterData> scriptedEncounterDataList;
    private List<ScriptedEncounterData> scriptedSpectacleDataList;

    public List<ScriptedEncounterData> ScriptedEncounterDataList => scriptedEncounterDataList;

    public List<ScriptedEncounterData> ScriptedSpectacleDataList => scriptedSpectacleDataList;

    private void Awake()
    {
        Inst = this;

        // The two loads share no state, so the order of these calls does not affect either list.
        LoadEncounterData();
        LoadSpectacleData();
    }

    public void LoadEncounterData()
    {
        GameDataCenter.Inst.Load(encounterRefName);
        scriptedEncounterDataList = new List<ScriptedEncounterData>();
        // Entries are added in the order GetEntryList yields them, each created with the database
        // name and one entry ID. An empty table leaves an empty list.
        var idList = GameDataCenter.Inst.GetEntryList(encounterRefName, tableName);
        foreach (var encounterid in idList)
        {
            var encounter = new ScriptedEncounterData(encounterRefName, encounterid);
            // Adds through the property, which returns the field assigned just above, so this is
            // the same list as scriptedEncounterDataList.
            ScriptedEncounterDataList.Add(encounter);
        }
    }

    public void LoadSpectacleData()
    {
        GameDataCenter.Inst.Load(spectacleRefName);
        scriptedSpectacleDataList = new List<ScriptedEncounterData>();
        // Spectacles use the same table name as encounters, and only the database name differs.
        var idList = GameDataCenter.Inst.GetEntryList(spectacleRefName, tableName);
        foreach (var encounterid in idList)
        {
            var encounter = new ScriptedEncounterData(spectacleRefName, encounterid);
            scriptedSpectacleDataList.Add(encounter);
        }
    }

    public void ReLoadEncounterData()
    {
        // This reload calls Reload, as does the spectacle reload below.
        GameDataCenter.Inst.Reload(encounterRefName);
        // Assigning a fresh list first means entries from before the reload are not carried over.
        scriptedEncounterDataList = new List<ScriptedEncounterData>();
        var idList = GameDataCenter.Inst.GetEntryList(encounterRefName, tableName);
        foreach (var encounterid in idList)
        {
            var encounter = new ScriptedEncounterData(encounterRefName, encounterid);
            ScriptedEncounterDataList.Add(encounter);
        }
    }

    public void ReLoadSpectacleData()
    {
        // Rebuilds the spectacle list in the same steps as LoadSpectacleData, after reloading the
        // database.
        GameDataCenter.Inst.Reload(spectacleRefName);
        scriptedSpectacleDataList = new List<ScriptedEncounterData>();
        var idList = GameDataCenter.Inst.GetEntryList(spectacleRefName, tableName);
        foreach (var encounterid in idList)
        {
            var encounter = new ScriptedEncounterData(spectacleRefName, encounterid);
            scriptedSpectacleDataList.Add(encounter);
        }
    }
}
