/*
 * Reads and writes ship part layouts in the "shippart_layout" database. Each layout is a table
 * named by its integer ID, and each entry holds one PartSaveData under the "part" column.
 * GetShipPartLayout returns an empty list when the entry list is null. SetShipPartLayout replaces
 * the whole table with entries keyed by list position and saves the database straight away.
 */
using System.Collections.Generic;
using GameData.ShipParts;
using UnityEngine;

public class ShipPartLayoutDataManager : MonoBehaviour
{
    //Static Inst
    public static ShipPartLayoutDataManager Inst;

    //Database
    private readonly string refName = "shippart_layout";

    //Table Name
    //Dynamic name

    //ValueName
    private string valueName = "part";


    private void Awake()
    {
        Inst = this;
        GameDataCenter.Inst.Load(refName);
    }

    public List<PartSaveData> GetShipPartLayout(int layoutId)
    {
        List<PartSaveData> partDataList = new List<PartSaveData>();
        var idPartList = GameDataCenter.Inst.GetEntryList(refName, layoutId.ToString());
        // A null entry list yields an empty result instead of an exception.
        if (idPartList != null)
        {
            foreach (var idPart in idPartList)
            {
                partDataList.Add(GameDataCenter.Inst.GetPartSaveData(refName, idPart, layoutId.ToString(), valueName));
            }
        }

        return partDataList;
    }

    public void SetShipPartLayout(int layoutId, List<PartSaveData> partSaveDataList)
    {
        // Removing the table first means parts that were dropped from the list are not left
        // behind. Entries are rekeyed "0" to "n-1" in list order.
        GameDataCenter.Inst.RemoveTable(refName, layoutId.ToString());
        for (int i = 0; i < partSaveDataList.Count; i++)
        {
            GameDataCenter.Inst.SetPartSaveData(refName, i.ToString(), layoutId.ToString(), valueName, partSaveDataList[i]);
        }
        GameDataCenter.Inst.Save(refName);

    }
}
