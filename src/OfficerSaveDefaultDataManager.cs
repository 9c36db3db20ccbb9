/*
 * In Awake, loads the "officer_save_default" database and turns every entry of its Officers table,
 * through its "Officer" value, into an OfficerSaveData kept in officersSaveDataList in entry-list
 * order. GameDataCenter.Inst must exist before Awake runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameData.Officers;

public class OfficerSaveDefaultDataManager : MonoBehaviour
{
    #region Singleton

    public static OfficerSaveDefaultDataManager Inst;

    private void Awake()
    {
        Inst = this;
        GameDataCenter.Inst.Load(refName);

        officersSaveDataList = new List<OfficerSaveData>();

        ICollection<string> collections = GameDataCenter.Inst.GetEntryList(refName, tableName);

        foreach (var entryID in collections)
        {
            officersSaveDataList.Add(
                GameDataCenter.Inst.GetOfficerSaveData(refName, entryID, tableName, valueName));
        }
    }
    #endregion

    private readonly string refName = "officer_save_default";

    private string tableName = "Officers";
    private string valueName = "Officer";

    /// <summary>
    /// Filled once in Awake; nothing in this class rebuilds it.
    /// </summary>
    public List<OfficerSaveData> officersSaveDataList;
}
