/*
 * Loads the "dlc" data ref on Awake and returns the string list in the DLCKeyItemList column,
 * using the given DLC id directly as the entry key.
 */
using System.Collections.Generic;
using Databox;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DLCDataManager : MonoBehaviour
{
    public static DLCDataManager Inst;
    private readonly string refName = "dlc";

    private string tableName = "DLCData";
    private string dlcKeyItemList = "DLCKeyItemList";

    private void Awake()
    {
        Inst = this;
        GameDataCenter.Inst.Load(refName);
    }

    public List<string> GetDLCItemListByID(string dlcId)
    {
        return GameDataCenter.Inst.GetStringList(refName, dlcId, tableName, dlcKeyItemList);
    }
}
