/*
 * Declares the abstract component that game code goes through to read and write data kept in named
 * Databox databases, plus two serializable name-keyed dictionaries. A database is named by refName
 * before any other call uses it: SetupDatabase registers the name, RedirectDatabaseTarget can
 * point it at another file, and then Load, CustomLoad, Reload, Save and Clear act on the whole
 * database. The structure calls add, list, count and remove tables, entries and values. The typed
 * getters and setters each address one value by database, entry, table and value name, and cover
 * numbers, strings, lists, game enums and save-data records.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization.Tables;
using UnityEngine.SceneManagement;
using System.Collections;
using Databox;
using QuestSystem;
using PlayerData;
using UnityEngine.InputSystem.Controls;
using Fusion;
using GameData;
using GameData.Item;
using GameData.Officers;
using GameData.ShipParts;
using Tutorials;
using static Databox.DataboxObjectManager;
using static Databox.DataboxObject;

/// <summary>
/// Abstract store of named databases; every call picks the database by refName and then reads or
/// writes a value by table, entry and value name.
/// </summary>
public abstract class DataCenterBase : MonoBehaviour
{
    /// <summary>
    /// Takes no arguments and returns nothing, so a save callback gets no result or error from the
    /// save.
    /// </summary>
    public delegate void DataCenterEvents();

    /// <summary>
    /// Answers for the whole database named by refName, before any table, entry or value is named.
    /// </summary>
    public abstract bool IsDatabaseAvailable(string refName);
    /// <summary>
    /// Load resets the account data to defaults when this reports the database as null or empty.
    /// </summary>
    public abstract bool IsDatabaseNullOrEmpty(string refName);

    /// <summary>
    /// Load, CustomLoad and Reload each take only the database name; CustomLoad adds one string
    /// whose meaning is left to each subclass.
    /// </summary>
    public abstract void Load(string refName);
    public abstract void CustomLoad(string refName, string customParameter);
    public abstract void Reload(string refName);
    /// <summary>
    /// The callback overload lets the caller run code once the save has been made.
    /// </summary>
    public abstract void Save(string refName);
    /// <summary>
    /// Both overloads are abstract, so every subclass has to implement both.
    /// </summary>
    public abstract void Save(string refName, DataCenterEvents onSavedCallback);

    /// <summary>
    /// Takes only refName, so it cannot be limited to part of a database; RemoveTable, RemoveEntry
    /// and RemoveValue make narrower removals.
    /// </summary>
    public abstract void Clear(string refName);



    //---データベース管理---
    public abstract bool IsDatabaseContainTable(string refName, string tableName);
    /// <summary>
    /// Except for the remove methods, entry comes before tableName in these signatures, so callers
    /// must not rely on the usual table, entry order.
    /// </summary>
    public abstract bool IsDatabaseContainEntry(string refName, string entry, string tableName);
    /// <summary>
    /// Same entry, table order as IsDatabaseContainEntry, with the value name last. GetFloat and
    /// GetBool take no default, so a caller that must tell a missing value from a stored one can
    /// check here first.
    /// </summary>
    public abstract bool IsDatabaseContainValue(string refName, string entry, string tableName, string valueName);
    /// <summary>
    /// Only tables have an add call in this class; no method here adds an entry or a value on its
    /// own.
    /// </summary>
    public abstract void AddDatabaseTable(string refName, string tableName);
    public abstract void RemoveTable(string refName, string tableName);
    /// <summary>
    /// The remove methods take table before entry, the reverse of the other methods.
    /// </summary>
    public abstract void RemoveEntry(string refName, string tableName, string entry);
    /// <summary>
    /// Keeps RemoveEntry's table, entry order and adds the value name last, so RemoveValue(db,
    /// "Ships", "Ship01", "Hp") addresses the same value as GetInt(db, "Ship01", "Ships", "Hp", 0).
    /// </summary>
    public abstract void RemoveValue(string refName, string tableName, string entry, string valueName);
    /// <summary>
    /// Tables come back as an array, entries as an ICollection and value names as an array again,
    /// so callers can index the first and last but only enumerate or count the entries.
    /// </summary>
    public abstract string[] GetTableList(string refName);
    public abstract ICollection<string> GetEntryList(string refName, string tableName);
    /// <summary>
    /// Entry before table, as in the getters.
    /// </summary>
    public abstract string[] GetKeyListFromEntry(string refName, string entry, string tableName);
    /// <summary>
    /// Takes the same entry-first order as GetKeyListFromEntry.
    /// </summary>
    public abstract int GetEntryDataCount(string refName, string entry, string tableName);

    //----データ取得・設定----
    public abstract int GetInt(string refName, string entry, string tableName, string valueName, int defaultValue);
    /// <summary>
    /// The Int, Long and String getters take a defaultValue; the Float, Bool, list, enum and record
    /// getters take none, so their callers get no per-call fallback.
    /// </summary>
    public abstract void SetInt(string refName, string entry, string tableName, string valueName, int value);
    public abstract long GetLong(string refName, string entry, string tableName, string valueName, long defaultValue);
    public abstract void SetLong(string refName, string entry, string tableName, string valueName, long value);
    public abstract List<int> GetIntList(string refName, string entry, string tableName, string valueName);
    public abstract void SetIntList(string refName, string entry, string tableName, string valueName, List<int> value);
    /// <summary>
    /// No default parameter here, unlike GetInt and GetLong.
    /// </summary>
    public abstract float GetFloat(string refName, string entry, string tableName, string valueName);
    public abstract void SetFloat(string refName, string entry, string tableName, string valueName, float value);
    /// <summary>
    /// Like GetFloat, no default parameter.
    /// </summary>
    public abstract bool GetBool(string refName, string entry, string tableName, string valueName);
    public abstract void SetBool(string refName, string entry, string tableName, string valueName, bool value);
    public abstract string GetString(string refName, string entry, string tableName, string valueName, string defaultValue);
    public abstract void SetString(string refName, string entry, string tableName, string valueName, string value);
    /// <summary>
    /// Lists are read and written whole: no method here appends to or removes from a stored list.
    /// </summary>
    public abstract List<string> GetStringList(string refName, string entry, string tableName, string valueName);
    public abstract void SetStringList(string refName, string entry, string tableName, string valueName, List<string> value);
    /// <summary>
    /// Color and WorldCoords are nullable here, so a read can return no value instead of a default.
    /// </summary>
    public abstract Color? GetColor(string refName, string entry, string tableName, string valueName);
    /// <summary>
    /// Float lists can be read and written; the bool list below can only be read.
    /// </summary>
    public abstract List<float> GetFloatList(string refName, string entry, string tableName, string valueName);
    public abstract void SetFloatList(string refName, string entry, string tableName, string valueName, List<float> value);
    public abstract List<bool> GetBoolList(string refName, string entry, string tableName, string valueName);
    /// <summary>
    /// From here down to GetDialogueScriptTypes most enum and tag getters have no setter in this
    /// class; only the encounter, move condition and airframe values can be written back.
    /// </summary>
    public abstract ProjectileTypes GetProjectileTypes(string refName, string entry, string tableName, string valueName);
    public abstract GenericProjectile.ImpactSoundTypes GetImpactSoundTypes(string refName, string entry, string tableName, string valueName);
    public abstract SkillTags GetSkillTags(string refName, string entry, string tableName, string valueName);
    public abstract SkillType GetSkillType(string refName, string entry, string tableName, string valueName);
    /// <summary>
    /// PerformanceTypes and ModTypes are the enums OfficerSkillSystem uses as the two indexes of
    /// its bonus tables.
    /// </summary>
    public abstract List<PerformanceTypes> GetPerformanceTypesList(string refName, string entry, string tableName, string valueName);
    public abstract List<ModTypes> GetModTypesList(string refName, string entry, string tableName, string valueName);
    public abstract List<CostType> GetCostTypeList(string refName, string entry, string tableName, string valueName);
    public abstract OfficerTypes GetOfficerTypes(string refName, string entry, string tableName, string valueName);
    public abstract EncounterConditions GetEncounterConditions(string refName, string entry, string tableName, string valueName);
    /// <summary>
    /// Encounter conditions, objectives and options each have a getter and a setter with the same
    /// address.
    /// </summary>
    public abstract void SetEncounterConditions(string refName, string entry, string tableName, string valueName, EncounterConditions value);
    public abstract EncounterObjectives GetEncounterObjectives(string refName, string entry, string tableName, string valueName);
    public abstract void SetEncounterObjectives(string refName, string entry, string tableName, string valueName, EncounterObjectives value);
    public abstract EncounterOptions GetEncounterOptions(string refName, string entry, string tableName, string valueName);
    public abstract void SetEncounterOptions(string refName, string entry, string tableName, string valueName, EncounterOptions value);
    /// <summary>
    /// Move conditions are stored as a list and written back whole.
    /// </summary>
    public abstract List<MoveConditions> GetMoveConditionsList(string refName, string entry, string tableName, string valueName);
    public abstract void SetMoveConditionsList(string refName, string entry, string tableName, string valueName, List<MoveConditions> value);
    /// <summary>
    /// A restock interval can be read as one value or as a list, and neither form has a setter.
    /// </summary>
    public abstract RestockInterval GetRestockInterval(string refName, string entry, string tableName, string valueName);
    public abstract List<RestockInterval> GetRestockIntervalList(string refName, string entry, string tableName, string valueName);
    /// <summary>
    /// Airframe size and class are the only single-value enums outside the encounter group that can
    /// be written.
    /// </summary>
    public abstract AirframeSize GetAirframeSize(string refName, string entry, string tableName, string valueName);
    public abstract void SetAirframeSize(string refName, string entry, string tableName, string valueName, AirframeSize value);
    public abstract AirframeClass GetAirframeClass(string refName, string entry, string tableName, string valueName);
    public abstract void SetAirframeClass(string refName, string entry, string tableName, string valueName, AirframeClass value);
    public abstract MerchantPlayerOfferFilter GetMerchantPlayerOfferFilter(string refName, string entry, string tableName, string valueName);
    public abstract List<ItemCondition> GetItemConditionList(string refName, string entry, string tableName, string valueName);
    public abstract List<ItemQuality> GetItemQualityList(string refName, string entry, string tableName, string valueName);
    /// <summary>
    /// FacilityConnectionTypes is nested in Facilities and is read only as a list.
    /// </summary>
    public abstract List<Facilities.FacilityConnectionTypes> GetFacilityConnectionTypesList(string refName, string entry, string tableName, string valueName);
    public abstract GameData.Item.ItemTypes GetItemTypes(string refName, string entry, string tableName, string valueName);
    public abstract GameData.Item.ItemRarities GetItemRarities(string refName, string entry, string tableName, string valueName);
    public abstract GameData.Item.ItemVisibility GetItemVisibility(string refName, string entry, string tableName, string valueName);
    /// <summary>
    /// LocationType is nested in AbstractLocationPoint; one getter returns a list, the next a
    /// single value.
    /// </summary>
    public abstract List<AbstractLocationPoint.LocationType> GetLocationTypeList(string refName, string entry, string tableName, string valueName);
    public abstract AbstractLocationPoint.LocationType GetLocationType(string refName, string entry, string tableName, string valueName);
    /// <summary>
    /// The list form is not nullable, unlike the single WorldCoords getter further down.
    /// </summary>
    public abstract List<WorldCoords> GetWorldCoordsList(string refName, string entry, string tableName, string valueName);
    public abstract PartTypes GetPartTypes(string refName, string entry, string tableName, string valueName);
    public abstract List<OfficerTypes> GetOfficerTypesList(string refName, string entry, string tableName, string valueName);
    public abstract Narrative.DialogueTypes GetDialogueTypes(string refName, string entry, string tableName, string valueName);
    public abstract Narrative.DialogueScriptTypes GetDialogueScriptTypes(string refName, string entry, string tableName, string valueName);
    /// <summary>
    /// A string-to-string dictionary, read and written whole like the lists.
    /// </summary>
    public abstract Dictionary<string, string> GetDictionaryString(string refName, string entry, string tableName, string valueName);
    public abstract void SetDictionaryString(string refName, string entry, string tableName, string valueName, Dictionary<string, string> value);
    public abstract WorldCoords? GetWorldCoords(string refName, string entry, string tableName, string valueName);
    /// <summary>
    /// The setter also takes WorldCoords?, so null can be stored as well as read back; Color has a
    /// getter only.
    /// </summary>
    public abstract void SetWorldCoords(string refName, string entry, string tableName, string valueName, WorldCoords? value);
    /// <summary>
    /// Factory, production and quest proceed types can only be read.
    /// </summary>
    public abstract FactoryType GetFactoryType(string refName, string entry, string tableName, string valueName);
    public abstract ProductionType GetProductionType(string refName, string entry, string tableName, string valueName);
    public abstract QuestProceedType GetQuestProceedType(string refName, string entry, string tableName, string valueName);
    public abstract List<PartAndProjectileTag> GetPartAndProjectileTagTypeList(string refName, string entry, string tableName, string valueName);
    public abstract List<MerchantTag> GetMerchantTagTypeList(string refName, string entry, string tableName, string valueName);
    /// <summary>
    /// From here on each save-data record has a getter and a setter with the same four address
    /// parameters, so a record that is read can be written back to the same place.
    /// </summary>
    public abstract QuestSaveData GetQuestSaveData(string refName, string entry, string tableName, string valueName);
    public abstract void SetQuestSaveData(string refName, string entry, string tableName, string valueName, QuestSaveData value);
    public abstract MerchantSaveData GetMerchantSaveData(string refName, string entry, string tableName, string valueName);
    public abstract void SetMerchantSaveData(string refName, string entry, string tableName, string valueName, MerchantSaveData value);
    public abstract WarehouseSaveData GetWarehouseSaveData(string refName, string entry, string tableName, string valueName);
    public abstract void SetWarehouseSaveData(string refName, string entry, string tableName, string valueName, WarehouseSaveData value);
    public abstract HangarSaveData GetHangarSaveData(string refName, string entry, string tableName, string valueName);
    public abstract void SetHangarSaveData(string refName, string entry, string tableName, string valueName, HangarSaveData value);
    /// <summary>
    /// The item record is PlayerData.Inventory's ItemSaveData, named in full in both signatures.
    /// </summary>
    public abstract PlayerData.Inventory.ItemSaveData GetItemSaveData(string refName, string entry, string tableName, string valueName);
    public abstract void SetItemSaveData(string refName, string entry, string tableName, string valueName, PlayerData.Inventory.ItemSaveData value);
    public abstract ObjectOwnershipData GetObjectOwnershipData(string refName, string entry, string tableName, string valueName);
    public abstract void SetObjectOwnershipData(string refName, string entry, string tableName, string valueName, ObjectOwnershipData value);
    public abstract TransactionRecordData GetTransactionRecordData(string refName, string entry, string tableName, string valueName);
    public abstract void SetTransactionRecordData(string refName, string entry, string tableName, string valueName, TransactionRecordData value);
    public abstract OfficerSaveData GetOfficerSaveData(string refName, string entry, string tableName, string valueName);
    public abstract void SetOfficerSaveData(string refName, string entry, string tableName, string valueName, OfficerSaveData value);
    public abstract ProgressAchievementData GetProgressAchievementData(string refName, string entry, string tableName, string valueName);
    public abstract void SetProgressAchievementData(string refName, string entry, string tableName, string valueName, ProgressAchievementData value);
    /// <summary>
    /// ShipData and ShipDetailData are separate records, each read and written at its own value
    /// name.
    /// </summary>
    public abstract ShipData GetShipData(string refName, string entry, string tableName, string valueName);
    public abstract void SetShipData(string refName, string entry, string tableName, string valueName, ShipData value);
    public abstract ShipDetailData GetShipDetailData(string refName, string entry, string tableName, string valueName);
    public abstract void SetShipDetailData(string refName, string entry, string tableName, string valueName, ShipDetailData value);
    public abstract PartSaveData GetPartSaveData(string refName, string entry, string tableName, string valueName);
    public abstract void SetPartSaveData(string refName, string entry, string tableName, string valueName, PartSaveData value);
    public abstract UpgradableFacilitySaveData GetUpgradableFacilitySaveData(string refName, string entry, string tableName, string valueName);
    public abstract void SetUpgradableFacilitySaveData(string refName, string entry, string tableName, string valueName, UpgradableFacilitySaveData value);
    public abstract IndustryProductOrder GetIndustryProductOrder(string refName, string entry, string tableName, string valueName);
    public abstract void SetIndustryProductOrder(string refName, string entry, string tableName, string valueName, IndustryProductOrder value);

    /// <summary>
    /// Registers the database for refName; it must run before the other calls use that name.
    /// </summary>
    public abstract void SetupDatabase(string refName);
    /// <summary>
    /// Sets the file that later Load, Reload and Save calls use for this database.
    /// </summary>
    public abstract void RedirectDatabaseTarget(string refName, string target);

    /// <summary>
    /// Declared after the setup calls, setter first, but addressed like every other record.
    /// </summary>
    public abstract void SetStorylineSaveData(string refName, string entry, string tableName, string valueName, StoryLineData value);
    public abstract StoryLineData GetStorylineSaveData(string refName, string entry, string tableName, string valueName);
}

/// <summary>
/// Serializable dictionary types so Unity can store database objects and managers by name in the
/// inspector.
/// </summary>
[System.Serializable] public class NameDataboxObjectDictionary : SerializableDictionary<string, Databox.DataboxObject> { }
/// <summary>
/// Databox managers by name, beside the database objects of the dictionary above.
/// </summary>
[System.Serializable] public class NameDataboxManagerDictionary : SerializableDictionary<string, Databox.DataboxObjectManager> { }
