/*
 * Wraps one named account database for the game. InitData stores the reference name and runs
 * OnInitData, and every later call goes to AccountDataCenter.Inst with that name as its first
 * argument. InitData must therefore run before any other member, since refName is null until then.
 * Load points the database at a save directory, clears and reloads it, and calls CreateDefault
 * when the result is null or empty. Saves go through AutoSave, which writes only after a change
 * has been flagged, or ManualSave, which always writes; both take the directory from
 * PlayerManager.Inst.
 */
using System.Collections.Generic;
using PlayerData;

public class BaseAccountManager
{
    /// <summary>
    /// Key passed to the data center on every call; it is set by InitData and joined to the save
    /// directory to form the file target.
    /// </summary>
    string refName;
    /// <summary>
    /// Dirty flag read by AutoSave. SetDataChanged and Load set it, and AutoSave clears it whether
    /// or not it wrote.
    /// </summary>
    protected bool isDataChanged = false;

    /// <summary>
    /// Directory most recently passed to SetDataPath by either Load or a save; this is not the full
    /// file target.
    /// </summary>
    public string lastestLoadPath = null;

    public void InitData(string objName)
    {
        refName = objName;
        OnInitData();
    }

    public void SetDataChanged()
    {
        isDataChanged = true;
    }

    /// <summary>
    /// データが更新されていた場合のみセーブ
    /// </summary>
    public void AutoSave(bool forceSave = false)
    {
        // Writes to the current save directory only if a change was flagged or forceSave is set;
        // the flag is cleared afterwards in both cases.
        if (isDataChanged || forceSave)
            Save(PlayerManager.Inst.SaveInfo.saveDirectory);
        isDataChanged = false;
    }
    /// <summary>
    /// Writes unconditionally and leaves isDataChanged as it was, so a later AutoSave still writes
    /// if a change had been flagged.
    /// </summary>
    public void ManualSave()
    {
        Save(PlayerManager.Inst.SaveInfo.saveDirectory);
    }

    /// <summary>
    /// データファイルを読み込む
    /// </summary>
    /// <param name="path">セーブディレクトリのパス</param>
    public virtual void Load(string path)
    {
        // Redirects the database's file target to path + refName before anything is read.
        SetDataPath(path);

        // Clear runs before Reload. Reload returns without loading when no file exists, and the
        // emptiness check below then decides whether defaults are needed.
        AccountDataCenter.Inst.Clear(refName);
        AccountDataCenter.Inst.Reload(refName);

        // A null DB and a DB with zero tables both count as empty here, and either one triggers
        // CreateDefault.
        if (AccountDataCenter.Inst.IsDatabaseNullOrEmpty(refName))
        {
            CreateDefault();
        }

        // Marks the data dirty after every load, so the next AutoSave writes it back even if
        // nothing else changed.
        isDataChanged = true;
    }

    public void Clear()
    {
        AccountDataCenter.Inst.Clear(refName);
    }

    /// <summary>
    /// データベースが空だった場合、デフォルトデータを作製
    /// </summary>
    public virtual void CreateDefault() { }

    /// <summary>
    /// Called by Save after the path is set and before writing, which lets overrides push pending
    /// in-memory state into the database just before it is stored.
    /// </summary>
    protected virtual void OnBeforeSave() { }

    /// <summary>
    /// The default setup applies the data center's serializer, format and encryption settings for
    /// refName; overrides that skip the base call do not get those settings from here.
    /// </summary>
    protected virtual void OnInitData()
    {
        AccountDataCenter.Inst.SetupDatabase(refName);
    }

    private void Save(string path)
    {
        // The file is re-targeted on every save, so a save always goes to PlayerManager's current
        // save directory even if the last Load used a different one.
        SetDataPath(path);
        OnBeforeSave();
        AccountDataCenter.Inst.Save(refName);
    }

    private void SetDataPath(string directoryPath)
    {
        // No separator is inserted. Directory "Saves/" and refName "Account" give the target
        // "Saves/Account", so the directory string must carry its own trailing separator.
        AccountDataCenter.Inst.RedirectDatabaseTarget(refName, directoryPath + refName);
        lastestLoadPath = directoryPath;
    }


    public bool IsDatabaseContainTable(string tableName)
    {
        return AccountDataCenter.Inst.IsDatabaseContainTable(refName, tableName);
    }

    /// <summary>
    /// These wrappers take the table before the entry, but the data center expects the entry before
    /// the table, so the order is swapped when forwarding. RemoveEntry and RemoveValue keep the
    /// table first, matching their data-center signatures.
    /// </summary>
    public bool IsDatabaseContainEntry(string tableName, string entryName)
    {
        return AccountDataCenter.Inst.IsDatabaseContainEntry(refName, entryName, tableName);
    }

    public bool IsDatabaseContainValue(string tableName, string entryName, string valueName)
    {
        return AccountDataCenter.Inst.IsDatabaseContainValue(refName, entryName, tableName, valueName);
    }

    public void AddDatabaseTable(string tableName)
    {
        AccountDataCenter.Inst.AddDatabaseTable(refName, tableName);
    }

    public void RemoveTable(string tableName)
    {
        AccountDataCenter.Inst.RemoveTable(refName, tableName);
    }

    public void RemoveEntry(string tableName, string entryName)
    {
        AccountDataCenter.Inst.RemoveEntry(refName, tableName, entryName);
    }

    public void RemoveValue(string tableName, string entryName, string valueName)
    {
        AccountDataCenter.Inst.RemoveValue(refName, tableName, entryName, valueName);
    }

    /// <summary>
    /// Returns the data center's table names. This depends on the database being loaded, because a
    /// null DB is dereferenced there.
    /// </summary>
    public string[] GetTableList()
    {
        return AccountDataCenter.Inst.GetTableList(refName);
    }

    public ICollection<string> GetEntryList(string tableName)
    {
        return AccountDataCenter.Inst.GetEntryList(refName, tableName);
    }

    public string[] GetKeyListFromEntry(string tableName, string entryName)
    {
        return AccountDataCenter.Inst.GetKeyListFromEntry(refName, entryName, tableName);
    }

    public int GetEntryDataCount(string tableName, string entryName)
    {
        return AccountDataCenter.Inst.GetEntryDataCount(refName, entryName, tableName);
    }


    public int GetInt(string tableName, string entryName, string valueName, int defaultValue = 0)
    {
        return AccountDataCenter.Inst.GetInt(refName, entryName, tableName, valueName, defaultValue);
    }

    public void Setint(string tableName, string entryName, string valueName, int value)
    {
        AccountDataCenter.Inst.SetInt(refName, entryName, tableName, valueName, value);
    }

    public bool GetBool(string tableName, string entryName, string valueName)
    {
        return AccountDataCenter.Inst.GetBool(refName, entryName, tableName, valueName);
    }

    public void SetBool(string tableName, string entryName, string valueName, bool value)
    {
        AccountDataCenter.Inst.SetBool(refName, entryName, tableName, valueName, value);
    }

    public List<int> GetIntList(string tableName, string entryName, string valueName)
    {
        return AccountDataCenter.Inst.GetIntList(refName, entryName, tableName, valueName);
    }

    public void SetIntList(string tableName, string entryName, string valueName, List<int> value)
    {
        AccountDataCenter.Inst.SetIntList(refName, entryName, tableName, valueName, value);
    }

    /// <summary>
    /// Always supplies an empty string as the default, unlike GetInt, which lets the caller choose.
    /// </summary>
    public string GetString(string tableName, string entryName, string valueName)
    {
        return AccountDataCenter.Inst.GetString(refName, entryName, tableName, valueName, "");
    }

    public void SetString(string tableName, string entryName, string valueName, string value)
    {
        AccountDataCenter.Inst.SetString(refName, entryName, tableName, valueName, value);
    }

    /// <summary>
    /// Always supplies 0L as the default.
    /// </summary>
    public long GetLong(string tableName, string entryName, string valueName)
    {
        return AccountDataCenter.Inst.GetLong(refName, entryName, tableName, valueName, 0L);
    }

    public void SetLong(string tableName, string entryName, string valueName, long value)
    {
        AccountDataCenter.Inst.SetLong(refName, entryName, tableName, valueName, value);
    }

    public List<string> GetStringList(string tableName, string entryName, string valueName)
    {
        return AccountDataCenter.Inst.GetStringList(refName, entryName, tableName, valueName);
    }

    public void SetStringList(string tableName, string entryName, string valueName, List<string> value)
    {
        AccountDataCenter.Inst.SetStringList(refName, entryName, tableName, valueName, value);
    }

    public Dictionary<string, string> GetDictionaryString(string tableName, string entryName, string valueName)
    {
        return AccountDataCenter.Inst.GetDictionaryString(refName, entryName, tableName, valueName);
    }

    public void SetDictionaryString(string tableName, string entryName, string valueName, Dictionary<string, string> value)
    {
        AccountDataCenter.Inst.SetDictionaryString(refName, entryName, tableName, valueName, value);
    }

    public ProgressAchievementData GetProgressAchievementData(string tableName, string entryName, string valueName)
    {
        return AccountDataCenter.Inst.GetProgressAchievementData(refName, entryName, tableName, valueName);
    }

    public void SetProgressAchievementData(string tableName, string entryName, string valueName, ProgressAchievementData value)
    {
        AccountDataCenter.Inst.SetProgressAchievementData(refName, entryName, tableName, valueName, value);
    }

    public ShipData GetShipData(string tableName, string entryName, string valueName)
    {
        return AccountDataCenter.Inst.GetShipData(refName, entryName, tableName, valueName);
    }

    public void SetShipData(string tableName, string entryName, string valueName, ShipData value)
    {
        AccountDataCenter.Inst.SetShipData(refName, entryName, tableName, valueName, value);
    }

    public ShipDetailData GetShipDetailData(string tableName, string entryName, string valueName)
    {
        return AccountDataCenter.Inst.GetShipDetailData(refName, entryName, tableName, valueName);
    }

    public void SetShipDetailData(string tableName, string entryName, string valueName, ShipDetailData value)
    {
        AccountDataCenter.Inst.SetShipDetailData(refName, entryName, tableName, valueName, value);
    }

    public GameData.ShipParts.PartSaveData GetPartSaveData(string tableName, string entryName, string valueName)
    {
        return AccountDataCenter.Inst.GetPartSaveData(refName, entryName, tableName, valueName);
    }

    public void SetPartSaveData(string tableName, string entryName, string valueName, GameData.ShipParts.PartSaveData value)
    {
        AccountDataCenter.Inst.SetPartSaveData(refName, entryName, tableName, valueName, value);
    }
}
