/*
 * Builds two in-memory lists of RandomEncounterData: one from the "random_encounter" database and
 * one from "random_spectacle". Both are read from a table named RandomEncounterData. Awake fills
 * both lists through the Load methods, and the ReLoad methods repeat the same steps after
 * GameDataCenter.Reload. Every load or reload assigns a new list instead of clearing the old one,
 * so a caller still holding the earlier list keeps its old contents. The properties return the
 * list itself, so callers can change it in place.
 */
using System.Collections.Generic;
using UnityEngine;

public class RandomEncounterDataManager : MonoBehaviour
{
    //Static Inst
    public static RandomEncounterDataManager Inst;

    //Database
    private readonly string encounterRefName = "random_encounter";
    private readonly string spectacleRefName = "random_spectacle";

    //Table Name
    private readonly string tableName = "RandomEncounterData";

    /// <summary>
    /// Null until Awake runs LoadEncounterData.
    /// </summary>
    private List<RandomEncounterData> randomEncounterDataList;
    private List<RandomEncounterData> randomSpectacleDataList;

    public List<RandomEncounterData> RandomEncounterDataList => randomEncounterDataList;

    public List<RandomEncounterData> RandomSpectacleDataList => randomSpectacleDataList;

    private void Awake()
    {
        Inst = this;

        // Encounters are loaded before spectacles. The two loads share no state, so their order
        // does not affect either list.
        LoadEncounterData();
        LoadSpectacleData();
    }

    public void LoadEncounterData()
    {
        GameDataCenter.Inst.Load(encounterRefName);
        randomEncounterDataList = new List<RandomEncounterData>();
        // Each entry ID becomes one RandomEncounterData, created with the database name and the ID
        // and added in the order the entry list yields them. An empty table leaves an empty list.
        var idList = GameDataCenter.Inst.GetEntryList(encounterRefName, tableName);
        foreach (var encounterid in idList)
        {
            var encounter = new RandomEncounterData(encounterRefName, encounterid);
            randomEncounterDataList.Add(encounter);
        }
    }

    public void LoadSpectacleData()
    {
        GameDataCenter.Inst.Load(spectacleRefName);
        randomSpectacleDataList = new List<RandomEncounterData>();
        // Spectacles use the same table name as encounters, and only the database name differs.
        var idList = GameDataCenter.Inst.GetEntryList(spectacleRefName, tableName);
        foreach (var encounterid in idList)
        {
            var encounter = new RandomEncounterData(spectacleRefName, encounterid);
            randomSpectacleDataList.Add(encounter);
        }
    }

    /// <summary>
    /// This calls Reload, so a database that is already loaded is read again from its file.
    /// </summary>
    public void ReLoadEncounterData()
    {
        GameDataCenter.Inst.Reload(encounterRefName);
        // The new list is assigned before it is filled, so the property sees the entries as they
        // are added.
        randomEncounterDataList = new List<RandomEncounterData>();
        var idList = GameDataCenter.Inst.GetEntryList(encounterRefName, tableName);
        foreach (var encounterid in idList)
        {
            var encounter = new RandomEncounterData(encounterRefName, encounterid);
            randomEncounterDataList.Add(encounter);
        }
    }

    public void ReLoadSpectacleData()
    {
        // Rebuilds the spectacle list in the same steps as LoadSpectacleData, after reloading the
        // database.
        GameDataCenter.Inst.Reload(spectacleRefName);
        randomSpectacleDataList = new List<RandomEncounterData>();
        var idList = GameDataCenter.Inst.GetEntryList(spectacleRefName, tableName);
        foreach (var encounterid in idList)
        {
            var encounter = new RandomEncounterData(spectacleRefName, encounterid);
            randomSpectacleDataList.Add(encounter);
        }
    }
}
