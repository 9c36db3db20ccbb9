/*
 * Maps reference names to Databox objects and exposes typed reads, writes, loads and saves on
 * them; every call resolves its object by name first. A plain name is looked up in databoxDict. A
 * name with a colon is split into a manager key and an object name, resolved through
 * databoxManagerDict, and the split is cached per name. Loads use the object's current settings;
 * if no database results, they retry with the SwitchToPlayTestDatabaseEncryption settings and then
 * restore the platform settings through SetupDatabase. Typed accessors pass straight through to
 * DataboxDataManager.
 */
using Databox;
using GameData;
using Item = GameData.Item;
using GameData.Officers;
using GameData.ShipParts;
using Narrative;
using QuestSystem;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

public class DataCenterDatabox : DataCenterBase
{
    /// <summary>
    /// Lookup for reference names without a colon; a name missing here makes every accessor throw.
    /// </summary>
    [SerializeField] NameDataboxObjectDictionary databoxDict;
    /// <summary>
    /// Lookup for the part before the colon in "manager:object" names; each manager returns its
    /// Databox objects by the part after the colon.
    /// </summary>
    [SerializeField] NameDataboxManagerDictionary databoxManagerDict;

    /// <summary>
    /// Scratch buffer shared by every name parse; it is cleared before each use.
    /// </summary>
    StringBuilder sb = new StringBuilder(50);

    /// <summary>
    /// Cache of split colon names. The key is the full reference name; the value holds the manager
    /// key at index 0 and the object name at index 1.
    /// </summary>
    Dictionary<string, string[]> cacheDict = new Dictionary<string, string[]>();

    /// <summary>
    /// Every accessor goes through here, so an unknown name, whether plain or in colon form, throws
    /// an Exception on any call instead of returning null.
    /// </summary>
    Databox.DataboxObject GetDataboxObjectByName(string refName)
    {
        if (refName.Contains(":"))
        {
            // Only the first use of a colon name is parsed. Later calls read the cached pair but
            // still look up the manager and the object each time.
            if (!cacheDict.ContainsKey(refName))
            {
                string[] nameString = new string[2]{"",""};
                // Only the first colon counts. For "Main:Save1" the index is 4, and "A:B:C" splits
                // into "A" and "B:C".
                int index = refName.IndexOf(':');

                // Both slots start empty, so this branch runs on every parse. Removing everything
                // from the colon to the end leaves the manager key, "Main" for "Main:Save1".
                if (nameString[0] == string.Empty || !refName.Contains(nameString[0]))
                {
                    sb.Clear();
                    sb.Append(refName);
                    sb.Remove(index, refName.Length - index);
                    nameString[0] = sb.ToString();
                }

                // A missing manager throws before the cache is written, so the same bad name is
                // parsed again and throws on every call.
                if (!databoxManagerDict.ContainsKey(nameString[0]))
                {
                    throw new Exception("databoxManagerDict not contain : " + nameString[0]);
                }

                // Removing the first index + 1 characters drops the key and the colon; removing 5
                // characters from "Main:Save1" leaves "Save1".
                if (nameString[1] == string.Empty || !refName.Contains(nameString[1]))
                {
                    sb.Clear();
                    sb.Append(refName);
                    sb.Remove(0, index + 1);
                    nameString[1] = sb.ToString();
                }

                // Only names whose manager key exists are cached. The object name is not checked
                // here; it is passed to the manager on each call.
                cacheDict.Add(refName, nameString);
            }

            return databoxManagerDict[cacheDict[refName][0]].GetDataboxObject(cacheDict[refName][1]);
        }
        
        if(!databoxDict.ContainsKey(refName))
        {
            throw new Exception("databoxDict not contain : " + refName);
        }

        return databoxDict[refName];
    }

    public override bool IsDatabaseNullOrEmpty(string refName)
    {
        // True for a null DB as well as for one with zero tables.
        return GetDataboxObjectByName(refName).DB == null || GetDataboxObjectByName(refName).DB.Count == 0;
    }

    /// <summary>
    /// Non-throwing counterpart of the lookup: it returns false for unknown names instead of
    /// throwing, and it neither reads nor fills the cache.
    /// </summary>
    public override bool IsDatabaseAvailable(string refName)
    {
        if(refName.Contains(":"))
        {
            // Split uses every colon, so "A:B:C" yields "A" and "B" here, and the part after the
            // second colon is ignored.
            string[] nameString = refName.Split(":");

            if(!databoxManagerDict.ContainsKey(nameString[0])) { return false; }

            // A colon name counts as available only if the manager exists and returns a non-null
            // object.
            return databoxManagerDict[nameString[0]].GetDataboxObject(nameString[1]) != null;
        }

        return databoxDict.ContainsKey(refName);
    }

    /// <summary>
    /// The file is read only if the object is not already marked loaded. A missing file leaves the
    /// object exactly as it was.
    /// </summary>
    public override void Load(string refName)
    {
        if (!File.Exists(GetDataboxObjectByName(refName).savePath))
        {
            // No file available for loading.
            return;
        }

        if(!GetDataboxObjectByName(refName).databaseLoaded)
        {
            GetDataboxObjectByName(refName).LoadDatabase();
        }

        // A null DB after loading, whether from this read or an earlier one, triggers one retry
        // with the SwitchToPlayTestDatabaseEncryption key. SetupDatabase then restores the
        // platform settings, so the next save uses those settings, not the retry key.
        if (GetDataboxObjectByName(refName).DB == null)
        {
            SwitchToPlayTestDatabaseEncryption(refName);

            GetDataboxObjectByName(refName).LoadDatabase();

            SetupDatabase(refName);
        }
    }

    /// <summary>
    /// Like Load but without the file-existence and loaded checks; customParameter is passed to
    /// LoadDatabase on both attempts.
    /// </summary>
    public override void CustomLoad(string refName, string customParameter)
    {
        GetDataboxObjectByName(refName).LoadDatabase(customParameter);

        if (GetDataboxObjectByName(refName).DB == null)
        {
            SwitchToPlayTestDatabaseEncryption(refName);

            GetDataboxObjectByName(refName).LoadDatabase(customParameter);

            SetupDatabase(refName);
        }
    }

    /// <summary>
    /// Unlike Load, this reads from disk even if the database was loaded before, which
    /// BaseAccountManager.Load relies on after clearing.
    /// </summary>
    public override void Reload(string refName)
    {
        // Without a file, the call returns silently and leaves the in-memory database untouched.
        if (!File.Exists(GetDataboxObjectByName(refName).savePath))
        {
            // No file available for loading.
            return;
        }

        GetDataboxObjectByName(refName).LoadDatabase();

        // Same fallback as Load: retry once with the alternate key, then restore the platform
        // settings.
        if (GetDataboxObjectByName(refName).DB == null)
        {
            SwitchToPlayTestDatabaseEncryption(refName);

            GetDataboxObjectByName(refName).LoadDatabase();

            SetupDatabase(refName);
        }
    }

    /// <summary>
    /// Writes with whatever serializer, format, encryption and file target the object currently
    /// holds.
    /// </summary>
    public override void Save(string refName)
    {
        GetDataboxObjectByName(refName).SaveDatabase();
    }

    public override void Save(string refName, DataCenterEvents onSavedCallback)
    {
        DataboxObject databoxObject = GetDataboxObjectByName(refName);

        // The DataCenterEvents callback is adapted to Databox's delegate type by wrapping its
        // Invoke method.
        DataboxObject.DataboxEvents onSave = new DataboxObject.DataboxEvents(onSavedCallback.Invoke);

        // The assignment replaces any handler set earlier, and nothing here removes it after this
        // save.
        databoxObject.OnDatabaseSaved = onSave;

        databoxObject.SaveDatabase();
    }

    public override void Clear(string refName)
    {
        GetDataboxObjectByName(refName).ClearDatabase();
    }

    #region Databox Extension

    /// <summary>
    /// Guards against a null DB, so this returns false before any load instead of throwing.
    /// </summary>
    public override bool IsDatabaseContainTable(string refName, string tableName)
    {
        return GetDataboxObjectByName(refName).DB != null && GetDataboxObjectByName(refName).DB.ContainsKey(tableName);
    }

    public override bool IsDatabaseContainEntry(string refName, string entry, string tableName)
    {
        return GetDataboxObjectByName(refName).EntryExists(tableName, entry);
    }

    /// <summary>
    /// Entry and value existence checks are answered by Databox's EntryExists and ValueExists, with
    /// no null check on DB here, unlike the table check above.
    /// </summary>
    public override bool IsDatabaseContainValue(string refName, string entry, string tableName, string valueName)
    {
        return GetDataboxObjectByName(refName).ValueExists(tableName, entry, valueName);
    }

    public override void AddDatabaseTable(string refName, string tableName)
    {
        GetDataboxObjectByName(refName).AddDatabaseTable(tableName);
    }

    public override void RemoveTable(string refName, string tableName)
    {
        GetDataboxObjectByName(refName).RemoveDatabaseTable(tableName);
    }

    /// <summary>
    /// Removal calls take the table before the entry, the reverse of the getter and setter
    /// parameter order in this class.
    /// </summary>
    public override void RemoveEntry(string refName, string tableName, string entry)
    {
        GetDataboxObjectByName(refName).RemoveEntry(tableName, entry);
    }

    public override void RemoveValue(string refName, string tableName, string entry, string valueName)
    {
        GetDataboxObjectByName(refName).RemoveValue(tableName, entry, valueName);
    }

    public override string[] GetTableList(string refName)
    {
        // Dereferences DB directly, so the database must be loaded or set up first; a null DB
        // throws here.
        return GetDataboxObjectByName(refName).DB.Keys.ToArray();
    }

    /// <summary>
    /// Entry listing, key listing and entry counts are delegated to DataboxDataManager with the
    /// resolved object.
    /// </summary>
    public override ICollection<string> GetEntryList(string refName, string tableName)
    {
        return DataboxDataManager.GetEntryList(GetDataboxObjectByName(refName), tableName);
    }

    public override string[] GetKeyListFromEntry(string refName, string entry, string tableName)
    {
        return DataboxDataManager.GetKeyListFromEntry(GetDataboxObjectByName(refName), entry, tableName);
    }

    public override int GetEntryDataCount(string refName, string entry, string tableName)
    {
        return DataboxDataManager.GetEntryDataCount(GetDataboxObjectByName(refName), entry, tableName);
    }

    #endregion

    /// <summary>
    /// Every accessor below takes the entry before tableName, resolves the object first, and passes
    /// the remaining arguments to DataboxDataManager unchanged.
    /// </summary>
    public override int GetInt(string refName, string entry, string tableName, string valueName, int defaultValue = 0)
    {
        return DataboxDataManager.GetInt(GetDataboxObjectByName(refName), entry, tableName, valueName, defaultValue);
    }

    public override void SetInt(string refName, string entry, string tableName, string valueName, int value)
    {
        DataboxDataManager.SetInt(GetDataboxObjectByName(refName), entry, tableName, valueName, value);
    }

    /// <summary>
    /// Long reads also accept a caller default, with 0L used when none is given.
    /// </summary>
    public override long GetLong(string refName, string entry, string tableName, string valueName, long defaultValue = 0L)
    {
        return DataboxDataManager.GetLong(GetDataboxObjectByName(refName), entry, tableName, valueName, defaultValue);
    }

    public override void SetLong(string refName, string entry, string tableName, string valueName, long value)
    {
        DataboxDataManager.SetLong(GetDataboxObjectByName(refName), entry, tableName, valueName, value);
    }

    public override List<int> GetIntList(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetIntList(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    public override void SetIntList(string refName, string entry, string tableName, string valueName, List<int> value)
    {
        DataboxDataManager.SetIntList(GetDataboxObjectByName(refName), entry, tableName, valueName, value);
    }

    /// <summary>
    /// Float reads take no default, unlike GetInt and GetLong.
    /// </summary>
    public override float GetFloat(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetFloat(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    public override void SetFloat(string refName, string entry, string tableName, string valueName, float value)
    {
        DataboxDataManager.SetFloat(GetDataboxObjectByName(refName), entry, tableName, valueName, value);
    }

    public override bool GetBool(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetBool(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    public override void SetBool(string refName, string entry, string tableName, string valueName, bool value)
    {
        DataboxDataManager.SetBool(GetDataboxObjectByName(refName), entry, tableName, valueName, value);
    }

    /// <summary>
    /// The signature's default is an empty string; BaseAccountManager.GetString always passes one
    /// explicitly.
    /// </summary>
    public override string GetString(string refName, string entry, string tableName, string valueName, string defaultValue = "")
    {
        return DataboxDataManager.GetString(GetDataboxObjectByName(refName), entry, tableName, valueName, defaultValue);
    }

    public override void SetString(string refName, string entry, string tableName, string valueName, string value)
    {
        DataboxDataManager.SetString(GetDataboxObjectByName(refName), entry, tableName, valueName, value);
    }

    public override List<string> GetStringList(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetStringList(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    public override void SetStringList(string refName, string entry, string tableName, string valueName, List<string> value)
    {
        DataboxDataManager.SetStringList(GetDataboxObjectByName(refName), entry, tableName, valueName, value);
    }

    /// <summary>
    /// Returns Color?, so callers must handle a null result.
    /// </summary>
    public override Color? GetColor(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetColor(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    /// <summary>
    /// List getters return whatever list DataboxDataManager builds; whether that list is shared
    /// with the stored data is decided there.
    /// </summary>
    public override List<float> GetFloatList(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetFloatList(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    public override void SetFloatList(string refName, string entry, string tableName, string valueName, List<float> value)
    {
        DataboxDataManager.SetFloatList(GetDataboxObjectByName(refName), entry, tableName, valueName, value);
    }

    /// <summary>
    /// Bool lists have only a getter here.
    /// </summary>
    public override List<bool> GetBoolList(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetBoolList(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    /// <summary>
    /// Values with only a getter here, such as ProjectileTypes, the skill types and OfficerTypes,
    /// are read-only through this class.
    /// </summary>
    public override ProjectileTypes GetProjectileTypes(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetProjectileTypes(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    public override GenericProjectile.ImpactSoundTypes GetImpactSoundTypes(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetImpactSoundTypes(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    public override SkillTags GetSkillTags(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetSkillTags(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    public override SkillType GetSkillType(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetSkillType(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    public override List<PerformanceTypes> GetPerformanceTypesList(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetPerformanceTypesList(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    public override List<ModTypes> GetModTypesList(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetModTypesList(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    public override List<CostType> GetCostTypeList(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetCostTypeList(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    public override OfficerTypes GetOfficerTypes(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetOfficerTypes(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    /// <summary>
    /// Encounter, move and airframe types have both a getter and a setter, so these values can be
    /// written back through this class.
    /// </summary>
    public override EncounterConditions GetEncounterConditions(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetEncounterConditions(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    public override void SetEncounterConditions(string refName, string entry, string tableName, string valueName, EncounterConditions value)
    {
        DataboxDataManager.SetEncounterConditions(GetDataboxObjectByName(refName), entry, tableName, valueName, value);
    }

    public override EncounterObjectives GetEncounterObjectives(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetEncounterObjectives(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    public override void SetEncounterObjectives(string refName, string entry, string tableName, string valueName, EncounterObjectives value)
    {
        DataboxDataManager.SetEncounterObjectives(GetDataboxObjectByName(refName), entry, tableName, valueName, value);
    }

    public override EncounterOptions GetEncounterOptions(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetEncounterOptions(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    public override void SetEncounterOptions(string refName, string entry, string tableName, string valueName, EncounterOptions value)
    {
        DataboxDataManager.SetEncounterOptions(GetDataboxObjectByName(refName), entry, tableName, valueName, value);
    }

    public override List<MoveConditions> GetMoveConditionsList(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetMoveConditionsList(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    public override void SetMoveConditionsList(string refName, string entry, string tableName, string valueName, List<MoveConditions> value)
    {
        DataboxDataManager.SetMoveConditionsList(GetDataboxObjectByName(refName), entry, tableName, valueName, value);
    }

    /// <summary>
    /// Restock intervals, merchant filters, item conditions and qualities, and the location and
    /// part types that follow are read-only through this class.
    /// </summary>
    public override RestockInterval GetRestockInterval(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetRestockInterval(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    public override List<RestockInterval> GetRestockIntervalList(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetRestockIntervalList(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    public override AirframeSize GetAirframeSize(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetAirframeSize(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    public override void SetAirframeSize(string refName, string entry, string tableName, string valueName, AirframeSize value)
    {
        DataboxDataManager.SetAirframeSize(GetDataboxObjectByName(refName), entry, tableName, valueName, value);
    }

    public override AirframeClass GetAirframeClass(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetAirframeClass(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    public override void SetAirframeClass(string refName, string entry, string tableName, string valueName, AirframeClass value)
    {
        DataboxDataManager.SetAirframeClass(GetDataboxObjectByName(refName), entry, tableName, valueName, value);
    }

    public override MerchantPlayerOfferFilter GetMerchantPlayerOfferFilter(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetMerchantPlayerOfferFilter(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    public override List<ItemCondition> GetItemConditionList(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetItemConditionList(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    public override List<ItemQuality> GetItemQualityList(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetItemQualityList(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    public override List<Facilities.FacilityConnectionTypes> GetFacilityConnectionTypesList(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetFacilityConnectionTypesList(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    /// <summary>
    /// Item enums come through the Item alias for GameData.Item declared at the top of the file.
    /// </summary>
    public override Item.ItemTypes GetItemTypes(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetItemTypes(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    public override Item.ItemRarities GetItemRarities(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetItemRarities(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    public override Item.ItemVisibility GetItemVisibility(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetItemVisibility(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    /// <summary>
    /// Location types are nested in AbstractLocationPoint and are exposed both singly and as a
    /// list.
    /// </summary>
    public override List<AbstractLocationPoint.LocationType> GetLocationTypeList(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetLocationTypeList(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    public override AbstractLocationPoint.LocationType GetLocationType(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetLocationType(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    public override List<WorldCoords> GetWorldCoordsList(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetWorldCoordsList(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    public override PartTypes GetPartTypes(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetPartTypes(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    public override List<OfficerTypes> GetOfficerTypesList(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetOfficerTypesList(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    public override DialogueTypes GetDialogueTypes(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetDialogueTypes(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    public override DialogueScriptTypes GetDialogueScriptTypes(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetDialogueScriptTypes(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    /// <summary>
    /// String-to-string dictionaries can be both read and written here.
    /// </summary>
    public override Dictionary<string, string> GetDictionaryString(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetDictionaryString(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    public override void SetDictionaryString(string refName, string entry, string tableName, string valueName, Dictionary<string, string> value)
    {
        DataboxDataManager.SetDictionaryString(GetDataboxObjectByName(refName), entry, tableName, valueName, value);
    }

    /// <summary>
    /// World coordinates are nullable in both directions, and SetWorldCoords passes a null value
    /// through to DataboxDataManager.
    /// </summary>
    public override WorldCoords? GetWorldCoords(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetWorldCoords(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    public override void SetWorldCoords(string refName, string entry, string tableName, string valueName, WorldCoords? value)
    {
        DataboxDataManager.SetWorldCoords(GetDataboxObjectByName(refName), entry, tableName, valueName, value);
    }

    public override FactoryType GetFactoryType(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetFactoryType(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    /// <summary>
    /// Factory, production and quest-proceed types are read-only here.
    /// </summary>
    public override ProductionType GetProductionType(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetProductionType(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    public override QuestProceedType GetQuestProceedType(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetQuestProceedType(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    /// <summary>
    /// The tag lists for parts, projectiles and merchants are also read-only here.
    /// </summary>
    public override List<PartAndProjectileTag> GetPartAndProjectileTagTypeList(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetPartAndProjectileTagTypeList(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    public override List<MerchantTag> GetMerchantTagTypeList(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetMerchantTagTypeList(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    /// <summary>
    /// From here on, each save-data type has a getter and a setter, so a whole game object can be
    /// stored as a single value; each call forwards to the matching DataboxDataManager method.
    /// </summary>
    public override QuestSaveData GetQuestSaveData(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetQuestSaveData(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    public override void SetQuestSaveData(string refName, string entry, string tableName, string valueName, QuestSaveData value)
    {
        DataboxDataManager.SetQuestSaveData(GetDataboxObjectByName(refName), entry, tableName, valueName, value);
    }

    public override MerchantSaveData GetMerchantSaveData(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetMerchantSaveData(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    public override void SetMerchantSaveData(string refName, string entry, string tableName, string valueName, MerchantSaveData value)
    {
        DataboxDataManager.SetMerchantSaveData(GetDataboxObjectByName(refName), entry, tableName, valueName, value);
    }

    public override WarehouseSaveData GetWarehouseSaveData(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetWarehouseSaveData(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    public override void SetWarehouseSaveData(string refName, string entry, string tableName, string valueName, WarehouseSaveData value)
    {
        DataboxDataManager.SetWarehouseSaveData(GetDataboxObjectByName(refName), entry, tableName, valueName, value);
    }

    public override HangarSaveData GetHangarSaveData(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetHangarSaveData(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    public override void SetHangarSaveData(string refName, string entry, string tableName, string valueName, HangarSaveData value)
    {
        DataboxDataManager.SetHangarSaveData(GetDataboxObjectByName(refName), entry, tableName, valueName, value);
    }

    public override PlayerData.Inventory.ItemSaveData GetItemSaveData(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetItemSaveData(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    public override void SetItemSaveData(string refName, string entry, string tableName, string valueName, PlayerData.Inventory.ItemSaveData value)
    {
        DataboxDataManager.SetItemSaveData(GetDataboxObjectByName(refName), entry, tableName, valueName, value);
    }

    public override ObjectOwnershipData GetObjectOwnershipData(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetObjectOwnershipData(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    public override void SetObjectOwnershipData(string refName, string entry, string tableName, string valueName, ObjectOwnershipData value)
    {
        DataboxDataManager.SetObjectOwnershipData(GetDataboxObjectByName(refName), entry, tableName, valueName, value);
    }

    public override TransactionRecordData GetTransactionRecordData(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetTransactionRecordData(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    public override void SetTransactionRecordData(string refName, string entry, string tableName, string valueName, TransactionRecordData value)
    {
        DataboxDataManager.SetTransactionRecordData(GetDataboxObjectByName(refName), entry, tableName, valueName, value);
    }

    public override GameData.Officers.OfficerSaveData GetOfficerSaveData(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetOfficerSaveData(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    public override void SetOfficerSaveData(string refName, string entry, string tableName, string valueName, GameData.Officers.OfficerSaveData value)
    {
        DataboxDataManager.SetOfficerSaveData(GetDataboxObjectByName(refName), entry, tableName, valueName, value);
    }

    /// <summary>
    /// Achievement, ship and part data are the pairs that BaseAccountManager forwards through
    /// AccountDataCenter.
    /// </summary>
    public override ProgressAchievementData GetProgressAchievementData(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetProgressAchievementData(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    public override void SetProgressAchievementData(string refName, string entry, string tableName, string valueName, ProgressAchievementData value)
    {
        DataboxDataManager.SetProgressAchievementData(GetDataboxObjectByName(refName), entry, tableName, valueName, value);
    }

    public override ShipData GetShipData(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetShipData(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    public override void SetShipData(string refName, string entry, string tableName, string valueName, ShipData value)
    {
        DataboxDataManager.SetShipData(GetDataboxObjectByName(refName), entry, tableName, valueName, value);
    }

    public override ShipDetailData GetShipDetailData(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetShipDetailData(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    public override void SetShipDetailData(string refName, string entry, string tableName, string valueName, ShipDetailData value)
    {
        DataboxDataManager.SetShipDetailData(GetDataboxObjectByName(refName), entry, tableName, valueName, value);
    }

    /// <summary>
    /// PartSaveData resolves through the GameData.ShipParts using directive; it is the same type
    /// that BaseAccountManager names in full.
    /// </summary>
    public override PartSaveData GetPartSaveData(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetPartSaveData(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    public override void SetPartSaveData(string refName, string entry, string tableName, string valueName, PartSaveData value)
    {
        DataboxDataManager.SetPartSaveData(GetDataboxObjectByName(refName), entry, tableName, valueName, value);
    }

    /// <summary>
    /// Facility upgrades, industry orders and storyline data also round-trip through this class.
    /// </summary>
    public override UpgradableFacilitySaveData GetUpgradableFacilitySaveData(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetUpgradableFacilitySaveData(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    public override void SetUpgradableFacilitySaveData(string refName, string entry, string tableName, string valueName, UpgradableFacilitySaveData value)
    {
        DataboxDataManager.SetUpgradableFacilitySaveData(GetDataboxObjectByName(refName), entry, tableName, valueName, value);
    }

    public override IndustryProductOrder GetIndustryProductOrder(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetIndustryProductOrder(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    public override void SetIndustryProductOrder(string refName, string entry, string tableName, string valueName, IndustryProductOrder value)
    {
        DataboxDataManager.SetIndustryProductOrder(GetDataboxObjectByName(refName), entry, tableName, valueName, value);
    }

    public override void SetStorylineSaveData(string refName, string entry, string tableName, string valueName, StoryLineData value)
    {
        DataboxDataManager.SetStorylineSaveData(GetDataboxObjectByName(refName), entry, tableName, valueName, value);
    }

    public override StoryLineData GetStorylineSaveData(string refName, string entry, string tableName, string valueName)
    {
        return DataboxDataManager.GetStorylineSaveData(GetDataboxObjectByName(refName), entry, tableName, valueName);
    }

    /// <summary>
    /// Sets the serializer, format and encryption that later loads and saves of this object use. It
    /// is called from BaseAccountManager's default OnInitData and after each load fallback.
    /// </summary>
    public override void SetupDatabase(string refName)
    {
        // The Odin serializer is set on every platform; only the format, encryption, path index
        // and debug mode differ below.
        GetDataboxObjectByName(refName).serializer = DataboxObject.Serializer.Odin;

        // Only the Windows and macOS editors take the readable branch; every other platform,
        // including builds and any other editor, gets binary with encryption.
        if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
        {
            // Json format, no encryption
            GetDataboxObjectByName(refName).selectedApplicationPath = 1;

            GetDataboxObjectByName(refName).dataFormat = DataboxObject.OdinDataFormat.Json;

            GetDataboxObjectByName(refName).encryption = false;

            GetDataboxObjectByName(refName).debugMode = true;
        }
        else
        {
            // Byte format, with encryption
            GetDataboxObjectByName(refName).selectedApplicationPath = 0;

            GetDataboxObjectByName(refName).dataFormat = DataboxObject.OdinDataFormat.Binary;

            GetDataboxObjectByName(refName).encryption = true;

            // Same key as SwitchToDatabaseEncryption, so the two produce identical settings except
            // for the serializer, which only SetupDatabase sets.
            GetDataboxObjectByName(refName).encryptionKey = 53446730;

            GetDataboxObjectByName(refName).debugMode = false;
        }
    }

    /// <summary>
    /// Forces the non-editor settings whatever the platform, so even the editor then writes binary,
    /// encrypted files; the serializer is left as it is.
    /// </summary>
    public void SwitchToDatabaseEncryption(string refName)
    {
        // Byte format, with encryption
        GetDataboxObjectByName(refName).selectedApplicationPath = 0;

        GetDataboxObjectByName(refName).dataFormat = DataboxObject.OdinDataFormat.Binary;

        GetDataboxObjectByName(refName).encryption = true;

        GetDataboxObjectByName(refName).encryptionKey = 53446730;

        GetDataboxObjectByName(refName).debugMode = false;
    }

    /// <summary>
    /// Same settings as SwitchToDatabaseEncryption except for the key; the load methods apply it
    /// only as a retry when the first read produced a null DB.
    /// </summary>
    public void SwitchToPlayTestDatabaseEncryption(string refName)
    {
        // Byte format, with encryption
        GetDataboxObjectByName(refName).selectedApplicationPath = 0;

        GetDataboxObjectByName(refName).dataFormat = DataboxObject.OdinDataFormat.Binary;

        GetDataboxObjectByName(refName).encryption = true;

        GetDataboxObjectByName(refName).encryptionKey = 18242017;

        GetDataboxObjectByName(refName).debugMode = false;
    }

    /// <summary>
    /// Only the object's fileName changes. BaseAccountManager passes the save directory and refName
    /// joined together, which points a manager's file into that directory.
    /// </summary>
    public override void RedirectDatabaseTarget(string refName, string target)
    {
        GetDataboxObjectByName(refName).fileName = target;
    }
}
