/*
 * Passes load, default creation and save calls to four world managers, officer, item, merchant and
 * industry, in that fixed order. For autosave it counts their completion calls, so the single
 * caller callback fires once all four have reported.
 */
using Databox;
using UnityEngine;
using UnityEngine.SceneManagement;

public class WorldDataCenter : DataCenterDatabox
{
    public static WorldDataCenter Inst;

    /// <summary>
    /// Completion count for the current autosave, reset to 0 at each TriggerAutoSave.
    /// </summary>
    private int objectSavedCount;
    private DataCenterEvents onSavedCallback;

    void Awake()
    {
        Inst = this;
    }

    public void LoadAllWorldData(string directoryPath)
    {
        OfficerWorldManager.Inst.Load(directoryPath);
        ItemWorldManager.Inst.Load(directoryPath);
        MerchantWorldManager.Inst.Load(directoryPath);
        IndustryWorldManager.Inst.Load(directoryPath);
    }

    public void CreateDefault()
    {
        OfficerWorldManager.Inst.CreateDefault();
        ItemWorldManager.Inst.CreateDefault();
        MerchantWorldManager.Inst.CreateDefault();
        IndustryWorldManager.Inst.CreateDefault();
    }

    /// <summary>
    /// Resets the count and stores the callback before any manager starts, so a manager that
    /// reports back at once is still counted.
    /// </summary>
    public void TriggerAutoSave(DataCenterEvents onSavedCallback)
    {
        objectSavedCount = 0;
        this.onSavedCallback = onSavedCallback;
        OfficerWorldManager.Inst.AutoSaveToTemp(OnSaved, true);
        ItemWorldManager.Inst.AutoSaveToTemp(OnSaved, true);
        MerchantWorldManager.Inst.AutoSaveToTemp(OnSaved, true);
        IndustryWorldManager.Inst.AutoSaveToTemp(OnSaved, true);
    }

    public void ManualSave(string slot)
    {
        OfficerWorldManager.Inst.ManualSave(slot);
        ItemWorldManager.Inst.ManualSave(slot);
        MerchantWorldManager.Inst.ManualSave(slot);
        IndustryWorldManager.Inst.ManualSave(slot);
    }

    private void OnSaved()
    {
        ++objectSavedCount;

        // Fires on exactly the fourth report; adding a manager means changing this count, and a
        // fifth report does not fire the callback again.
        if (objectSavedCount == 4)
            onSavedCallback?.Invoke();
    }
}
