/*
 * Applies the same one-database wrapper pattern as BaseRecordManager to the WorldDataCenter
 * singleton, and adds typed accessors for merchant, item and production-order data. InitData names
 * the database and sets it up, and every member afterward forwards that name. Load redirects the
 * target to "<directory><name>", then clears and reloads it, and falls back to CreateDefault if
 * the result is empty. Saves redirect, let OnBeforeSave fill the store, and then write. A dirty
 * flag, raised by SetDataChanged or Load and cleared by the auto-save methods, decides whether
 * AutoSave writes; ManualSave ignores it.
 */
using System.Collections;
using System.Collections.Generic;
using Databox;
using UnityEngine;
using PlayerData.Inventory;

/// <summary>
/// 世界存檔資料管理器
/// </summary>
public class BaseWorldManager : MonoBehaviour {
    /// <summary>
    /// World database name from InitData; the item, merchant and industry managers pass
    /// "ItemWorld", "MerchantWorld" and "IndustryWorld".
    /// </summary>
    private string refName;
    /// <summary>
    /// Both auto-save methods clear this on every call. ManualSave leaves it alone, so data saved
    /// manually still counts as changed for the next AutoSave.
    /// </summary>
    private bool isDataChanged;
    /// <summary>
    /// Holds the directory passed to the latest Load or save, not the full database path.
    /// </summary>
    public string lastestLoadPath;


    /// <summary>
    /// Must come before every other call, or refName stays null and the database is never set up.
    /// </summary>
    public void InitData(string objName) {
        refName = objName;
        OnInitData();
    }

    // ================================ 提供外部API實作 ================================ 
    // 標記資料需要保存
    public void SetDataChanged() {
        isDataChanged = true;
    }

    // 自動保存(如果需要)
    public void AutoSave(bool forceSave = false) {
        if(isDataChanged | forceSave) {
            // The path ends in a separator because SetDataPath appends refName to it, giving
            // "<saveDirectory><slot>/<refName>".
            Save(PlayerManager.Inst.SaveInfo.saveDirectory + PlayerManager.Inst.AutoSaveSlot + "/");
        }
        isDataChanged = false; //保存完後重設flag
    }
    public void AutoSaveToTemp(DataCenterBase.DataCenterEvents onSavedCallback, bool forceSave = false) {
        // For example, saveDirectory "Saves/" and refName "ItemWorld" give the target
        // "Saves/.tmpSave/ItemWorld"; onSavedCallback goes on to WorldDataCenter.Save.
        if(isDataChanged | forceSave) {
            Save(PlayerManager.Inst.SaveInfo.saveDirectory + @".tmpSave" + "/", onSavedCallback);
        }
        isDataChanged = false; //保存完後重設flag
    }

    // 手動保存
    public void ManualSave(string slot) {
        // Ignores the dirty flag and writes to "<saveDirectory><slot>/<name>", for example
        // "Saves/2/MerchantWorld".
        Save(PlayerManager.Inst.SaveInfo.saveDirectory + slot + "/");
    }

    public virtual void Load(string path) {
        // The redirect must come first so that Clear and Reload act on the new path. CreateDefault
        // runs only when the reloaded database is null or empty, and overrides call base.Load
        // before reading anything.
        SetDataPath(path);
        // 清空暫存的資料
        WorldDataCenter.Inst.Clear(refName);
        // 重新讀取
        WorldDataCenter.Inst.Reload(refName);

        // 防呆機制
        if(WorldDataCenter.Inst.IsDatabaseNullOrEmpty(refName)) {
            CreateDefault();
        }
        // AutoSave always targets AutoSaveSlot, so data loaded from a manual slot is written into
        // the autosave slot on the next AutoSave.
        isDataChanged = true; //一讀取就直接覆寫
    }

    public void Clear() {
        // Subclasses call this to empty the database before writing fresh data in CreateDefault or
        // OnBeforeSave.
        WorldDataCenter.Inst.Clear(refName);
    }

    /// <summary>
    /// Load calls this when the reloaded database is null or empty; the subclasses override it to
    /// clear and seed their data.
    /// </summary>
    public virtual void CreateDefault() { }

    // ================================ 子功能OnXXXX事件實作 ================================ 
    protected virtual void OnBeforeSave() { }
    protected virtual void OnInitData() {
        // Overrides must call base, because InitData sets up WorldDataCenter only through this
        // method.
        WorldDataCenter.Inst.SetupDatabase(refName);
    }
    // ================================ 內部功能實作 ================================ 
    // 保存當前資料
    private void Save(string path) {
        SetDataPath(path);

        // Runs after the redirect and before the write, so data a subclass writes here lands in
        // this save.
        OnBeforeSave();
        WorldDataCenter.Inst.Save(refName);
    }

    // 保存當前資料
    private void Save(string path, DataCenterBase.DataCenterEvents onSavedCallback) {
        SetDataPath(path);

        OnBeforeSave();
        WorldDataCenter.Inst.Save(refName, onSavedCallback);
    }
    // 設定路徑參數
    private void SetDataPath(string directoryPath) {
        // directoryPath must end in a separator, because refName is appended directly.
        WorldDataCenter.Inst.RedirectDatabaseTarget(refName, directoryPath + refName);
        lastestLoadPath = directoryPath;
    }
    // ================================ 用來提供資料函式的小工具 ================================ 
    public bool IsDatabaseContainTable(string tableName) {
        return WorldDataCenter.Inst.IsDatabaseContainTable(refName, tableName);
    }

    public bool IsDatabaseContainEntry(string tableName, string entryName) {
        // The lookups and the Get and Set wrappers pass entryName before tableName to
        // WorldDataCenter, the reverse of their own parameters.
        return WorldDataCenter.Inst.IsDatabaseContainEntry(refName, entryName, tableName);
    }

    public bool IsDatabaseContainValue(string tableName, string entryName, string valueName) {
        return WorldDataCenter.Inst.IsDatabaseContainValue(refName, entryName, tableName, valueName);
    }

    public void RemoveTable(string tableName) {
        // The Remove wrappers pass tableName before entryName; keep each call's order as written.
        WorldDataCenter.Inst.RemoveTable(refName, tableName);
    }

    public void RemoveEntry(string tableName, string entryName) {
        WorldDataCenter.Inst.RemoveEntry(refName, tableName, entryName);
    }

    public void RemoveValue(string tableName, string entryName, string valueName) {
        WorldDataCenter.Inst.RemoveValue(refName, tableName, entryName, valueName);
    }

    public string[] GetTableList() {
        return WorldDataCenter.Inst.GetTableList(refName);
    }

    public ICollection<string> GetEntryList(string tableName) {
        return WorldDataCenter.Inst.GetEntryList(refName, tableName);
    }

    public string[] GetKeyListFromEntry(string tableName, string entryName) {
        return WorldDataCenter.Inst.GetKeyListFromEntry(refName, entryName, tableName);
    }

    public int GetEntryDataCount(string tableName, string entryName) {
        return WorldDataCenter.Inst.GetEntryDataCount(refName, entryName, tableName);
    }

    // ================================ 實際提供給外部讀取的函式 ================================ 
    public int GetInt(string tableName, string entryName, string valueName, int defaultValue = 0) {
        // defaultValue comes back for a missing value. GetString uses "" and GetLong uses 0, and
        // the list, dictionary and record getters pass no default at all.
        return WorldDataCenter.Inst.GetInt(refName, entryName, tableName, valueName, defaultValue);
    }
    public void Setint(string tableName, string entryName, string valueName, int value) {
        WorldDataCenter.Inst.SetInt(refName, entryName, tableName, valueName, value);
    }

    public List<int> GetIntList(string tableName, string entryName, string valueName) {
        return WorldDataCenter.Inst.GetIntList(refName, entryName, tableName, valueName);
    }
    public void SetIntList(string tableName, string entryName, string valueName, List<int> value) {
        WorldDataCenter.Inst.SetIntList(refName, entryName, tableName, valueName, value);
    }

    public string GetString(string tableName, string entryName, string valueName) {
        return WorldDataCenter.Inst.GetString(refName, entryName, tableName, valueName, "");
    }
    public void SetString(string tableName, string entryName, string valueName, string value) {
        WorldDataCenter.Inst.SetString(refName, entryName, tableName, valueName, value);
    }

    public long GetLong(string tableName, string entryName, string valueName) {
        return WorldDataCenter.Inst.GetLong(refName, entryName, tableName, valueName, 0);
    }
    public void SetLong(string tableName, string entryName, string valueName, long value) {
        WorldDataCenter.Inst.SetLong(refName, entryName, tableName, valueName, value);
    }

    public List<string> GetStringList(string tableName, string entryName, string valueName) {
        return WorldDataCenter.Inst.GetStringList(refName, entryName, tableName, valueName);
    }
    public void SetStringList(string tableName, string entryName, string valueName, List<string> value) {
        WorldDataCenter.Inst.SetStringList(refName, entryName, tableName, valueName, value);
    }

    public Dictionary<string, string> GetDictionaryString(string tableName, string entryName, string valueName) {
        return WorldDataCenter.Inst.GetDictionaryString(refName, entryName, tableName, valueName);
    }
    public void SetDictionaryString(string tableName, string entryName, string valueName, Dictionary<string, string> value) {
        WorldDataCenter.Inst.SetDictionaryString(refName, entryName, tableName, valueName, value);
    }

    public WorldCoords? GetWorldCoords(string tableName, string entryName, string valueName) {
        return WorldDataCenter.Inst.GetWorldCoords(refName, entryName, tableName, valueName);
    }
    public void SetWorldCoords(string tableName, string entryName, string valueName, WorldCoords? value) {
        WorldDataCenter.Inst.SetWorldCoords(refName, entryName, tableName, valueName, value);
    }

    public MerchantSaveData GetMerchantSaveData(string tableName, string entryName, string valueName) {
        // The merchant, item and production-order accessors are called by the subclasses with
        // their fixed table and value names.
        return WorldDataCenter.Inst.GetMerchantSaveData(refName, entryName, tableName, valueName);
    }
    public void SetMerchantSaveData(string tableName, string entryName, string valueName, MerchantSaveData value) {
        WorldDataCenter.Inst.SetMerchantSaveData(refName, entryName, tableName, valueName, value);
    }

    public ItemSaveData GetItemSaveData(string tableName, string entryName, string valueName) {
        return WorldDataCenter.Inst.GetItemSaveData(refName, entryName, tableName, valueName);
    }
    public void SetItemSaveData(string tableName, string entryName, string valueName, ItemSaveData value) {
        WorldDataCenter.Inst.SetItemSaveData(refName, entryName, tableName, valueName, value);
    }

    public IndustryProductOrder GetIndustryProductOrder(string tableName, string entryName, string valueName) {
        return WorldDataCenter.Inst.GetIndustryProductOrder(refName, entryName, tableName, valueName);
    }
    public void SetIndustryProductOrder(string tableName, string entryName, string valueName, IndustryProductOrder value) {
        WorldDataCenter.Inst.SetIndustryProductOrder(refName, entryName, tableName, valueName, value);
    }
}
