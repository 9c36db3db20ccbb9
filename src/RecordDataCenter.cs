/*
 * Record data center, published through the static Inst on Awake, that hands loading, default
 * creation, auto-save and manual save straight to TransactionRecordManager.Inst.
 */
using GameData;
using PlayerData;
using UnityEngine;

public class RecordDataCenter : DataCenterDatabox
{
    public static RecordDataCenter Inst;

    private void Awake()
    {
        Inst = this;
    }

    /// <summary>
    /// Each of these methods needs TransactionRecordManager.Inst to be assigned before it is
    /// called.
    /// </summary>
    public void LoadAllRecordData(string directoryPath)
    {
        TransactionRecordManager.Inst.Load(directoryPath);
    }

    public void CreateDefault()
    {
        TransactionRecordManager.Inst.CreateDefault();
    }

    public void TriggerAutoSave(DataCenterEvents onSavedCallback)
    {
        TransactionRecordManager.Inst.AutoSaveToTemp(onSavedCallback, true);
    }

    public void ManualSave(string slot)
    {
        TransactionRecordManager.Inst.ManualSave(slot);
    }
}
