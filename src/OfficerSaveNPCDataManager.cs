/*
 * Reads and writes per-layout NPC officer save data in the "officer_save_npc" database, using the
 * layout ID as the table name and the "Officer" value of each entry.
 */
using System.Collections.Generic;
using UnityEngine;
using GameData.Officers;

public class OfficerSaveNPCDataManager : MonoBehaviour
{
    #region Singleton
    public static OfficerSaveNPCDataManager Inst;

    private void Awake()
    {
        Inst = this;
        GameDataCenter.Inst.Load(refName);
    }
    #endregion

    private readonly string refName = "officer_save_npc";

    private string valueName = "Officer";

    public List<OfficerSaveData> GetOfficerSaveDataList(int layoutId)
    {
        List<OfficerSaveData> officerSaveDatas = new List<OfficerSaveData>();

        var entrys = GameDataCenter.Inst.GetEntryList(refName, layoutId.ToString());
        // A null entry list leaves the result empty rather than throwing.
        if (entrys != null)
        {
            foreach (var header in entrys)
            {
                officerSaveDatas.Add(GameDataCenter.Inst.GetOfficerSaveData(refName, header, layoutId.ToString(), valueName));
            }
        }

        return officerSaveDatas;
    }

    public void SetOfficerSaveDataList(int layoutId, List<OfficerSaveData> officerSaveDatas)
    {
        // The layout's table is removed before it is rewritten. New entries are keyed "0", "1" and
        // so on by list index, and the database is saved once after all writes.
        GameDataCenter.Inst.RemoveTable(refName, layoutId.ToString());

        for (int i = 0; i < officerSaveDatas.Count; i++)
        {
            GameDataCenter.Inst.SetOfficerSaveData(refName, i.ToString(), layoutId.ToString(), valueName, officerSaveDatas[i]);
        }

        GameDataCenter.Inst.Save(refName);
    }
}
