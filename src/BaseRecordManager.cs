/*
 * Wraps one named database in the shared RecordDataCenter singleton, so subclasses read and write
 * tables, entries and values without passing the database name on each call. InitData must run
 * first: it stores the name and sets the database up, and every later call forwards that name as
 * its first argument. Load and each save first point the database at "<directory><name>". A save
 * then runs OnBeforeSave, so a subclass can write its live state into the store, before
 * RecordDataCenter writes it. A dirty flag lets AutoSave skip unchanged data, while ManualSave
 * always writes.
 */
using System.Collections;
using System.Collections.Generic;
using Databox;
using UnityEngine;

/// <summary>
/// 基於磁碟(硬碟或固態硬碟...等存儲裝置)的資料管理器
/// </summary>
public class BaseRecordManager : MonoBehaviour {
    /// <summary>
    /// Database name given to InitData; it stays null until then, so any call made earlier forwards
    /// a null name.
    /// </summary>
    private string refName;
    /// <summary>
    /// Dirty flag. SetDataChanged and Load raise it, and both auto-save methods clear it whether or
    /// not they wrote.
    /// </summary>
    private bool isDataChanged;
    /// <summary>
    /// Directory used by the most recent Load or save, because SetDataPath stores it for both; it
    /// holds the directory alone, without the database name.
    /// </summary>
    public string lastestLoadPath;


    /// <summary>
    /// Call once, before any other member; the subclasses do this from Awake.
    /// </summary>
    public void InitData(string objName) {
        refName = objName;
        OnInitData();
    }

    // ================================ 提供外部API實作 ================================ 
    // 就連結是否需要保存的Flag
    public void SetDataChanged() {
        isDataChanged = true;
    }

    // 自動保存(如果需要)
    public void AutoSave(bool forceSave = false) {
        // Both operands are plain bools, so the non-short-circuit | gives the same result as ||.
        if(isDataChanged | forceSave) {
            // The path ends in a separator because SetDataPath appends refName straight onto it,
            // giving "<saveDirectory><slot>/<refName>".
            Save(PlayerManager.Inst.SaveInfo.saveDirectory + PlayerManager.Inst.AutoSaveSlot + "/");
        }
        isDataChanged = false; //保存完後重設flag
    }
    /// <summary>
    /// Works like AutoSave but targets the ".tmpSave" folder under the save directory and hands
    /// onSavedCallback to RecordDataCenter.Save; the flag is cleared as soon as that call returns.
    /// </summary>
    public void AutoSaveToTemp(DataCenterBase.DataCenterEvents onSavedCallback, bool forceSave = false) {
        if(isDataChanged | forceSave) {
            Save(PlayerManager.Inst.SaveInfo.saveDirectory + @".tmpSave" + "/", onSavedCallback);
        }
        isDataChanged = false; //保存完後重設flag
    }

    // 手動保存
    public void ManualSave(string slot) {
        // Writes regardless of the dirty flag and leaves the flag as it is; for example,
        // saveDirectory "Saves/" with slot "3" gives the target "Saves/3/<name>".
        Save(PlayerManager.Inst.SaveInfo.saveDirectory + slot + "/");
    }

    /// <summary>
    /// The order matters: the target must be redirected before Clear and Reload so the reload reads
    /// the new path, and CreateDefault runs only if the reloaded database is null or empty.
    /// Overrides call base.Load first and then read from the refreshed data.
    /// </summary>
    public virtual void Load(string path) {
        SetDataPath(path);
        // 清空讀取主界面用來暫存的資料
        RecordDataCenter.Inst.Clear(refName);
        // 重新讀取
        RecordDataCenter.Inst.Reload(refName);

        // 防呆機制
        if(RecordDataCenter.Inst.IsDatabaseNullOrEmpty(refName)) {
            CreateDefault();
        }
        // AutoSave writes to AutoSaveSlot, so a database loaded from another directory is written
        // into that slot on the next AutoSave.
        isDataChanged = true; //一讀取就直接覆寫
    }

    public void Clear() {
        // Subclasses call this before rebuilding their data in CreateDefault or OnBeforeSave.
        RecordDataCenter.Inst.Clear(refName);
    }

    // ================================ 為了方便Inspector的UI按鈕製作的wrapper ================================ 
    public virtual void CreateDefault() { }

    // ================================ 子功能OnXXXX事件實作 ================================ 
    protected virtual void OnBeforeSave() { }
    /// <summary>
    /// Overrides must call base, because InitData reaches RecordDataCenter.SetupDatabase only
    /// through here.
    /// </summary>
    protected virtual void OnInitData() {
        RecordDataCenter.Inst.SetupDatabase(refName);
    }
    // ================================ 內部功能實作 ================================ 
    // 保存當前資料
    private void Save(string path) {
        SetDataPath(path);

        // Runs after the redirect and before the write, so anything a subclass stores here is part
        // of this save.
        OnBeforeSave();
        RecordDataCenter.Inst.Save(refName);
    }

    // 保存當前資料
    private void Save(string path, DataCenterBase.DataCenterEvents onSavedCallback) {
        SetDataPath(path);

        // Same order as the other Save overload; only the callback is added.
        OnBeforeSave();
        RecordDataCenter.Inst.Save(refName, onSavedCallback);
    }
    // 設定路徑參數
    private void SetDataPath(string directoryPath) {
        // The name is appended with no separator, so Load callers must also pass a directory that
        // ends in one: "Saves/3/" plus "TransactionRecord" gives "Saves/3/TransactionRecord".
        RecordDataCenter.Inst.RedirectDatabaseTarget(refName, directoryPath + refName);
        lastestLoadPath = directoryPath;
    }
    // ================================ 用來提供資料函式的小工具 ================================ 
    public bool IsDatabaseContainTable(string tableName) {
        return RecordDataCenter.Inst.IsDatabaseContainTable(refName, tableName);
    }

    public bool IsDatabaseContainEntry(string tableName, string entryName) {
        // The data center takes the entry name before the table name here, and in the Get and Set
        // wrappers below, so the wrapper swaps the order of its own parameters.
        return RecordDataCenter.Inst.IsDatabaseContainEntry(refName, entryName, tableName);
    }

    public bool IsDatabaseContainValue(string tableName, string entryName, string valueName) {
        return RecordDataCenter.Inst.IsDatabaseContainValue(refName, entryName, tableName, valueName);
    }

    public void RemoveTable(string tableName) {
        // The Remove wrappers pass tableName before entryName, unlike the lookups; keep each
        // call's argument order as written.
        RecordDataCenter.Inst.RemoveTable(refName, tableName);
    }

    public void RemoveEntry(string tableName, string entryName) {
        RecordDataCenter.Inst.RemoveEntry(refName, tableName, entryName);
    }

    public void RemoveValue(string tableName, string entryName, string valueName) {
        RecordDataCenter.Inst.RemoveValue(refName, tableName, entryName, valueName);
    }

    public string[] GetTableList() {
        return RecordDataCenter.Inst.GetTableList(refName);
    }

    public ICollection<string> GetEntryList(string tableName) {
        return RecordDataCenter.Inst.GetEntryList(refName, tableName);
    }

    public string[] GetKeyListFromEntry(string tableName, string entryName) {
        return RecordDataCenter.Inst.GetKeyListFromEntry(refName, entryName, tableName);
    }

    public int GetEntryDataCount(string tableName, string entryName) {
        return RecordDataCenter.Inst.GetEntryDataCount(refName, entryName, tableName);
    }

    // ================================ 實際提供給外部讀取的函式 ================================ 
    public int GetInt(string tableName, string entryName, string valueName, int defaultValue = 0) {
        // The data center returns defaultValue when the value is missing. GetString and GetLong
        // below fix their defaults at "" and 0.
        return RecordDataCenter.Inst.GetInt(refName, entryName, tableName, valueName, defaultValue);
    }
    public void Setint(string tableName, string entryName, string valueName, int value) {
        RecordDataCenter.Inst.SetInt(refName, entryName, tableName, valueName, value);
    }

    public List<int> GetIntList(string tableName, string entryName, string valueName) {
        // The list, dictionary and record getters pass no default, so what they return for a
        // missing value is decided by RecordDataCenter.
        return RecordDataCenter.Inst.GetIntList(refName, entryName , tableName ,valueName);
    }
    public void SetIntList(string tableName, string entryName, string valueName, List<int> value) {
        RecordDataCenter.Inst.SetIntList(refName, entryName, tableName, valueName, value);
    }

    public string GetString(string tableName, string entryName, string valueName) {
        return RecordDataCenter.Inst.GetString(refName, entryName, tableName, valueName, "");
    }
    public void SetString(string tableName, string entryName, string valueName, string value) {
        RecordDataCenter.Inst.SetString(refName, entryName, tableName, valueName, value);
    }

    public long GetLong(string tableName, string entryName, string valueName) {
        return RecordDataCenter.Inst.GetLong(refName, entryName, tableName, valueName, 0);
    }
    public void SetLong(string tableName, string entryName, string valueName, long value) {
        RecordDataCenter.Inst.SetLong(refName, entryName, tableName, valueName, value);
    }

    public List<string> GetStringList(string tableName, string entryName, string valueName) {
        return RecordDataCenter.Inst.GetStringList(refName, entryName, tableName, valueName);
    }
    public void SetStringList(string tableName, string entryName, string valueName, List<string> value) {
        RecordDataCenter.Inst.SetStringList(refName, entryName, tableName, valueName, value);
    }

    public Dictionary<string, string> GetDictionaryString(string tableName, string entryName, string valueName) {
        return RecordDataCenter.Inst.GetDictionaryString(refName, entryName, tableName, valueName);
    }
    public void SetDictionaryString(string tableName, string entryName, string valueName, Dictionary<string, string> value) {
        RecordDataCenter.Inst.SetDictionaryString(refName, entryName, tableName, valueName, value);
    }

    public WorldCoords? GetWorldCoords(string tableName, string entryName, string valueName) {
        return RecordDataCenter.Inst.GetWorldCoords(refName, entryName, tableName, valueName);
    }
    public void SetWorldCoords(string tableName, string entryName, string valueName, WorldCoords? value) {
        RecordDataCenter.Inst.SetWorldCoords(refName, entryName, tableName, valueName, value);
    }

    public TransactionRecordData GetTransactionRecordData(string tableName, string entryName, string valueName) {
        // These accessors hold the entries TransactionRecordManager writes to its log.
        return RecordDataCenter.Inst.GetTransactionRecordData(refName, entryName, tableName, valueName);
    }
    public void SetTransactionRecordData(string tableName, string entryName, string valueName, TransactionRecordData value) {
        RecordDataCenter.Inst.SetTransactionRecordData(refName, entryName, tableName, valueName, value);
    }
}
