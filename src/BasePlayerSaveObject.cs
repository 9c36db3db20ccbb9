/*
 * Wraps one named database held by PlayerDataCenter, keyed by refName, and gives subclasses typed
 * read, write and remove calls on it. InitData must run first, since every later call passes
 * refName. A save redirects the database target to a directory plus refName, runs the OnBeforeSave
 * hook so a subclass can push its cached fields in, then asks PlayerDataCenter to save. Load
 * redirects, clears and reloads, falling back to CreateDefault when nothing came back. The
 * isDataChanged flag decides whether AutoSave writes at all.
 */
using Databox;
using System.Collections.Generic;
using UnityEngine;

public abstract class BasePlayerSaveObject
{
	/// <summary>
	/// Key for every PlayerDataCenter call and also the file name appended to the save directory;
	/// it stays null until InitData runs.
	/// </summary>
	string refName;
	/// <summary>
	/// Dirty flag: set by SetDataChanged and by Load, and cleared after SaveToTemp and AutoSave.
	/// </summary>
	bool isDataChanged = false;
	/// <summary>
	/// Holds the directory last given to SetDataPath, by loads and saves alike, so after any save
	/// it holds that save's directory.
	/// </summary>
	public string  lastestLoadPath;


	/// <summary>
	/// Call this before any other member. A subclass overriding OnInitData replaces the
	/// SetupDatabase call unless it calls base.
	/// </summary>
	public void InitData(string objName)
	{
		refName = objName;
		OnInitData();
	}

	/// <summary>
	/// Load calls this when the reloaded database is null or empty, so it must fill the database
	/// with a usable starting state.
	/// </summary>
	public abstract void CreateDefault();

	public virtual void SetDataChanged()
	{
		isDataChanged = true;
	}

	/// <summary>
	/// Writes under "&lt;saveDirectory&gt;.tmpSave/". The dirty flag is cleared as soon as the Save
	/// call returns, independent of the callback.
	/// </summary>
	public void SaveToTemp(DataCenterBase.DataCenterEvents onSavedCallback)
	{
		Save(PlayerManager.Inst.SaveInfo.saveDirectory + ".tmpSave/", onSavedCallback);
		isDataChanged = false;
	}

	/// <summary>
	/// When the data is unchanged and forceSave is false, nothing is written and onSavedCallback is
	/// never handed to PlayerDataCenter.
	/// </summary>
	public void AutoSave(DataCenterBase.DataCenterEvents onSavedCallback,bool forceSave = false)
	{
		if (isDataChanged || forceSave)
		{
			// The path is saveDirectory plus slot plus a trailing separator; SetDataPath then
			// appends refName, giving for example "<saveDirectory>Auto1/Commander".
			Save(PlayerManager.Inst.SaveInfo.saveDirectory + PlayerManager.Inst.AutoSaveSlot + "/", onSavedCallback);
		}
		// Cleared whether or not a save happened, so a skipped call leaves the flag false as well.
		isDataChanged = false;
	}

	/// <summary>
	/// Saves without a callback and leaves the dirty flag alone. For example, slot "Slot2" targets
	/// "&lt;saveDirectory&gt;Slot2/" plus refName.
	/// </summary>
	public void ManualSave(string slot)
	{
		Save(PlayerManager.Inst.SaveInfo.saveDirectory + slot + "/");
	}

	/// <summary>
	/// The steps must stay in this order. The redirect makes Reload read from path plus refName,
	/// and Clear drops the current contents first. The emptiness check then sees only what the file
	/// supplied.
	/// </summary>
	public virtual void Load(string path)
	{
		SetDataPath(path);
		PlayerDataCenter.Inst.Clear(refName);
		PlayerDataCenter.Inst.Reload(refName);
		if (PlayerDataCenter.Inst.IsDatabaseNullOrEmpty(refName))
		{
			CreateDefault();
		}
		// Marking the data changed after any load makes the next AutoSave write it even if nothing
		// was edited, including freshly created defaults.
		isDataChanged = true;
	}

	/// <summary>
	/// Does not redirect the target, update lastestLoadPath, touch the dirty flag or fall back to
	/// defaults. It reads path plus refNameReal into this object's refName database, so the file
	/// name may differ from refName.
	/// </summary>
	public virtual void LoadRuntime(string path,string refNameReal)
	{
		PlayerDataCenter.Inst.Clear(refName);
		PlayerDataCenter.Inst.CustomLoad(refName, path+refNameReal);
	}

	/// <summary>
	/// PlayerCommander.CreateDefault calls this before writing its default values.
	/// </summary>
	public void Clear()
	{
		PlayerDataCenter.Inst.Clear(refName);
	}

	/// <summary>
	/// Both Save overloads call this after the redirect and before the write, so values set here
	/// land in the file being written.
	/// </summary>
	protected virtual void OnBeforeSave() { }

	protected virtual void OnInitData()
	{
		PlayerDataCenter.Inst.SetupDatabase(refName);
	}

	/// <summary>
	/// Used only by ManualSave; SaveToTemp and AutoSave use the callback overload below.
	/// </summary>
	void Save(string path)
	{
		SetDataPath(path);
		OnBeforeSave();
		PlayerDataCenter.Inst.Save(refName);
	}

	void Save(string path, DataCenterBase.DataCenterEvents onSavedCallback)
	{
		SetDataPath(path);
		OnBeforeSave();
		PlayerDataCenter.Inst.Save(refName, onSavedCallback);
	}


	/// <summary>
	/// directoryPath must end with a separator because refName is appended directly. "Slot2/" with
	/// refName "Commander" gives "Slot2/Commander", while "Slot2" would give "Slot2Commander".
	/// </summary>
	void SetDataPath(string directoryPath)
	{
		PlayerDataCenter.Inst.RedirectDatabaseTarget(refName, directoryPath + refName);
		lastestLoadPath = directoryPath;
	}

	public bool IsDatabaseContainTable(string tableName)
	{
		return PlayerDataCenter.Inst.IsDatabaseContainTable(refName, tableName);
	}

	/// <summary>
	/// This wrapper takes the table before the entry but passes entryName before tableName to
	/// PlayerDataCenter. The Get and Set forwards below swap them the same way.
	/// </summary>
	public bool IsDatabaseContainEntry(string tableName, string entryName)
	{
		return PlayerDataCenter.Inst.IsDatabaseContainEntry(refName, entryName, tableName);
	}

	public bool IsDatabaseContainValue(string tableName, string entryName, string valueName)
	{
		return PlayerDataCenter.Inst.IsDatabaseContainValue(refName, entryName, tableName, valueName);
	}

	public void RemoveTable(string tableName)
	{
		 PlayerDataCenter.Inst.RemoveTable(refName, tableName);
	}

	/// <summary>
	/// Unlike the lookups, the Remove calls pass tableName before entryName to PlayerDataCenter.
	/// </summary>
	public void RemoveEntry(string tableName,string entryName)
	{
		PlayerDataCenter.Inst.RemoveEntry(refName, tableName,entryName);
	}

	public void RemoveValue(string tableName, string entryName,string valueName)
	{
		 PlayerDataCenter.Inst.RemoveValue(refName, tableName, entryName,valueName);
	}

	public string[] GetTableList()
	{
		return PlayerDataCenter.Inst.GetTableList(refName);
	}

	public ICollection<string> GetEntryList(string tableName)
	{
		return PlayerDataCenter.Inst.GetEntryList(refName, tableName);
	}

	public string[] GetKeyListFromEntry(string tableName,string entryName)
	{
		return PlayerDataCenter.Inst.GetKeyListFromEntry(refName, entryName, tableName);
	}

	public int GetEntryDataCount(string tableName,string entryName)
	{
		return PlayerDataCenter.Inst.GetEntryDataCount(refName, entryName, tableName);
	}

	/// <summary>
	/// defaultValue is passed through; PlayerCommander relies on the 0 default when a value is
	/// absent.
	/// </summary>
	public int GetInt(string tableName,string entryName,string valueName,int defaultValue = 0)
	{
		return  PlayerDataCenter.Inst.GetInt(refName, entryName, tableName, valueName, defaultValue);
	}

	public void Setint(string tableName, string entryName, string valueName,int value)
	{
		PlayerDataCenter.Inst.SetInt(refName, entryName, tableName, valueName, value);
	}

	public List<int> GetIntList(string tableName, string entryName, string valueName)
	{
		return PlayerDataCenter.Inst.GetIntList(refName, entryName,tableName, valueName);
	}

	public void SetIntList(string tableName, string entryName, string valueName,List<int> value)
	{
		PlayerDataCenter.Inst.SetIntList(refName, entryName, tableName, valueName,value);
	}

	/// <summary>
	/// Passes "" as the default, so a missing string comes back as an empty string.
	/// </summary>
	public string GetString(string tableName, string entryName, string valueName)
	{
		return PlayerDataCenter.Inst.GetString(refName, entryName, tableName, valueName,"");
	}

	public void SetString(string tableName, string entryName, string valueName, string value)
	{
		PlayerDataCenter.Inst.SetString(refName, entryName, tableName, valueName, value);
	}
	/// <summary>
	/// Passes 0 as the default for a missing value.
	/// </summary>
	public long GetLong(string tableName, string entryName, string valueName)
	{
		return PlayerDataCenter.Inst.GetLong(refName, entryName, tableName, valueName,0);
	}

	public void SetLong(string tableName, string entryName, string valueName,long value)
	{
		PlayerDataCenter.Inst.SetLong(refName, entryName, tableName, valueName,value);
	}


	public List<string> GetStringList(string tableName, string entryName, string valueName)
	{
		return PlayerDataCenter.Inst.GetStringList(refName, entryName,tableName,valueName);
	}

	public void SetStringList(string tableName, string entryName, string valueName, List<string> value)
	{
		PlayerDataCenter.Inst.SetStringList(refName, entryName, tableName, valueName, value);
	}

	public Dictionary<string,string> GetDictionaryString(string tableName, string entryName, string valueName)
	{
		return PlayerDataCenter.Inst.GetDictionaryString(refName, entryName, tableName, valueName);
	}

	public void SetDictionaryString(string tableName, string entryName, string valueName, Dictionary<string,string> value)
	{
		PlayerDataCenter.Inst.SetDictionaryString(refName, entryName, tableName, valueName, value);
	}

	/// <summary>
	/// Returns a nullable WorldCoords, and the setter below also accepts null.
	/// </summary>
	public WorldCoords? GetWorldCoords(string tableName, string entryName, string valueName)
	{
		return PlayerDataCenter.Inst.GetWorldCoords(refName, entryName, tableName, valueName);
	}

	public void SetWorldCoords(string tableName, string entryName, string valueName, WorldCoords? value)
	{
		PlayerDataCenter.Inst.SetWorldCoords(refName, entryName, tableName, valueName, value);
	}

	public List<float> GetFloatList(string tableName, string entryName, string valueName)
	{
		return PlayerDataCenter.Inst.GetFloatList(refName, entryName, tableName, valueName);
	}

	public void SetFloatList(string tableName, string entryName, string valueName, List<float> value)
	{
		PlayerDataCenter.Inst.SetFloatList(refName, entryName, tableName, valueName, value);
	}

	public QuestSystem.QuestSaveData GetQuestSaveData(string tableName, string entryName, string valueName)
	{
		return PlayerDataCenter.Inst.GetQuestSaveData(refName, entryName, tableName, valueName);
	}

	public void SetQuestSaveData(string tableName, string entryName, string valueName, QuestSystem.QuestSaveData value)
	{
		PlayerDataCenter.Inst.SetQuestSaveData(refName, entryName, tableName, valueName, value);
	}

	public WarehouseSaveData GetWarehouseSaveData(string tableName, string entryName, string valueName)
	{
		return PlayerDataCenter.Inst.GetWarehouseSaveData(refName, entryName, tableName, valueName);
	}

	public void SetWarehouseSaveData(string tableName, string entryName, string valueName, WarehouseSaveData value)
	{
		PlayerDataCenter.Inst.SetWarehouseSaveData(refName, entryName, tableName, valueName, value);
	}

	public HangarSaveData GetHangarSaveData(string tableName, string entryName, string valueName)
	{
		return PlayerDataCenter.Inst.GetHangarSaveData(refName, entryName, tableName, valueName);
	}

	public void SetHangarSaveData(string tableName, string entryName, string valueName, HangarSaveData value)
	{
		PlayerDataCenter.Inst.SetHangarSaveData(refName, entryName, tableName, valueName, value);
	}

	public ObjectOwnershipData GetObjectOwnershipData(string tableName, string entryName, string valueName)
	{
		return PlayerDataCenter.Inst.GetObjectOwnershipData(refName, entryName, tableName, valueName);
	}

	public void SetObjectOwnershipData(string tableName, string entryName, string valueName, ObjectOwnershipData value)
	{
		PlayerDataCenter.Inst.SetObjectOwnershipData(refName, entryName, tableName, valueName, value);
	}

	public ShipData GetShipData(string tableName, string entryName, string valueName)
	{
		return PlayerDataCenter.Inst.GetShipData(refName, entryName, tableName, valueName);
	}

	public void SetShipData(string tableName, string entryName, string valueName, ShipData value)
	{
		PlayerDataCenter.Inst.SetShipData(refName, entryName, tableName, valueName, value);
	}

	public ShipDetailData GetShipDetailData(string tableName, string entryName, string valueName)
	{
		return PlayerDataCenter.Inst.GetShipDetailData(refName, entryName, tableName, valueName);
	}

	public void SetShipDetailData(string tableName, string entryName, string valueName, ShipDetailData value)
	{
		PlayerDataCenter.Inst.SetShipDetailData(refName, entryName, tableName, valueName, value);
	}


	public GameData.ShipParts.PartSaveData GetPartSaveData(string tableName, string entryName, string valueName)
	{
		return PlayerDataCenter.Inst.GetPartSaveData(refName, entryName, tableName, valueName);
	}

	public void SetPartSaveData(string tableName, string entryName, string valueName, GameData.ShipParts.PartSaveData value)
	{
		PlayerDataCenter.Inst.SetPartSaveData(refName, entryName, tableName, valueName, value);
	}

	public UpgradableFacilitySaveData GetUpgradableFacilitySaveData(string tableName, string entryName, string valueName)
	{
		return PlayerDataCenter.Inst.GetUpgradableFacilitySaveData(refName, entryName, tableName, valueName);
	}

	public void SetUpgradableFacilitySaveData(string tableName, string entryName, string valueName, UpgradableFacilitySaveData value)
	{
		PlayerDataCenter.Inst.SetUpgradableFacilitySaveData(refName, entryName, tableName, valueName, value);
	}

	public void AddDatabaseTable(string tableName)
	{
		PlayerDataCenter.Inst.AddDatabaseTable(refName, tableName);
	}

	public void SetStorylineSaveData(string tableName, string entryName, string valueName, StoryLineData value)
	{
		PlayerDataCenter.Inst.SetStorylineSaveData(refName, entryName, tableName, valueName, value);
	}

	public StoryLineData GetStorylineSaveData(string tableName, string entryName, string valueName)
	{
		return PlayerDataCenter.Inst.GetStorylineSaveData(refName, entryName, tableName, valueName);
	}

}
