/*
 * Static helpers that read and write typed values in a DataboxObject, each addressed by table
 * name, entry and value name. Getters fetch a typed wrapper through GetData or TryGetData and
 * unwrap it. When nothing comes back they substitute a fallback: a caller default, a fixed enum
 * member, an empty collection or null. Setters build a new wrapper, or pass a save-data object
 * through unchanged, and try SetData first, calling AddData only when SetData returns false, so
 * one call serves both a first write and an overwrite. The class holds no state, and every method
 * works only on the DataboxObject passed to it.
 */
using System.Collections.Generic;
using System.Linq;
using Databox;
using Narrative;
using PlayerData.Inventory;
using QuestSystem;
using UnityEngine;

/// <summary>
/// Static entry point for typed access to Databox tables. Methods take (entry, tableName) but pass
/// (tableName, entry) to the Databox calls, so keep that swap when adding new members.
/// </summary>
public class DataboxDataManager
{
    /// <summary>
    /// Returns the keys of every entry in the named table, or null when GetEntriesFromTable returns
    /// null. Callers must therefore check for null before iterating.
    /// </summary>
    public static ICollection<string> GetEntryList(DataboxObject obj, string tableName)
    {
        // The table is fetched once and reused for both the null test and the Keys read.
        var table = obj.GetEntriesFromTable(tableName);

        return null != table ? table.Keys : null;
    }

    /// <summary>
    /// Counts the values stored under one entry by indexing the table directly. It expects the
    /// table and entry to exist, because nothing here checks for them. GetKeyListFromEntry is the
    /// variant that tests EntryExists first.
    /// </summary>
    public static int GetEntryDataCount(DataboxObject obj, string entry, string tableName)
    {
        return obj.GetEntriesFromTable(tableName)[entry].data.Count;
    }

    /// <summary>
    /// Lists the value names held by an entry, or returns null when EntryExists reports the entry
    /// is absent.
    /// </summary>
    public static string[] GetKeyListFromEntry(DataboxObject obj, string entry, string tableName)
    {
        // The existence check runs first so GetValuesFromEntry is only reached for an entry known
        // to the object.
        if (!obj.EntryExists(tableName, entry)) return null;

        var valuesDictionary = obj.GetValuesFromEntry(tableName, entry);

        // ToArray builds a new array, so the caller can change it without touching the Databox
        // dictionary.
        return valuesDictionary.Keys.ToArray();
    }
    
    /// <summary>
    /// Reads an int value, falling back to the caller's defaultValue when GetData yields no
    /// IntType. For example, with defaultValue 5 a missing value returns 5, while a stored 3
    /// returns 3.
    /// </summary>
    public static int GetInt(DataboxObject obj, string entry, string tableName, string valueName,int defaultValue)
    {
        var intType = obj.GetData<IntType>(tableName, entry, valueName);
        if (intType == null) return defaultValue;

        return intType.Value;
    }
    
    /// <summary>
    /// Writes an int by wrapping it in a new IntType on each call. The same set-then-add sequence
    /// is used by every setter below.
    /// </summary>
    public static void SetInt(DataboxObject obj, string entry, string tableName, string valueName, int value)
    {
        var intType = new IntType();
        intType.Value = value;
        // SetData is tried first. Only when it returns false is the value added with AddData, so
        // repeated calls update rather than add twice.
        if (!obj.SetData(tableName, entry, valueName, intType))
        {
            obj.AddData(tableName, entry, valueName, intType);
        }
    }
    
    /// <summary>
    /// Same pattern as GetInt for 64-bit values, using a LongType wrapper and the caller's
    /// defaultValue.
    /// </summary>
    public static long GetLong(DataboxObject obj, string entry, string tableName, string valueName,long defaultValue) 
    {
        var intType = obj.GetData<LongType>(tableName, entry, valueName);
        if (intType == null) return defaultValue;

        return intType.Value;
    }
    
    /// <summary>
    /// Stores a long through a new LongType, using SetData with AddData as the fallback.
    /// </summary>
    public static void SetLong(DataboxObject obj, string entry, string tableName, string valueName, long value)
    {
        var longType = new LongType();
        longType.Value = value;
        if (!obj.SetData(tableName, entry, valueName, longType))
        {
            obj.AddData(tableName, entry, valueName, longType);
        }
    }
    
    /// <summary>
    /// Reads an int list. Both a missing wrapper and a wrapper whose Value is null give an empty
    /// list.
    /// </summary>
    public static List<int> GetIntList(DataboxObject obj, string entry, string tableName, string valueName)
    {
        IntListType list = obj.GetData<IntListType>(tableName, entry, valueName);
        // The empty list is created here on each call and is not stored, so adding to it does not
        // change the data. Write it back with SetIntList to keep changes.
        if (list == null || list.Value == null) return new List<int>();

        return list.Value;
    }

    /// <summary>
    /// Stores the caller's list in a new IntListType. A null list can be passed, and GetIntList
    /// will later read that back as empty.
    /// </summary>
    public static void SetIntList(DataboxObject obj, string entry, string tableName, string valueName, List<int> value)
    {
        var intListType = new IntListType();
        intListType.Value = value;

       

        if (!obj.SetData(tableName, entry, valueName, intListType))
        {
            obj.AddData(tableName, entry, valueName, intListType);
        }
    }
    
    /// <summary>
    /// Unlike GetInt, this takes no default argument: a missing value yields default, which is 0f
    /// for float.
    /// </summary>
    public static float GetFloat(DataboxObject obj, string entry, string tableName, string valueName)
    {
        var floatType = obj.GetData<FloatType>(tableName, entry, valueName);
        if (floatType == null) return default;

        return floatType.Value;
    }
    
    /// <summary>
    /// Wraps the float in a new FloatType and writes it with the set-then-add sequence.
    /// </summary>
    public static void SetFloat(DataboxObject obj, string entry, string tableName, string valueName, float value)
    {
        var floatType = new FloatType();
        floatType.Value = value;
        if (!obj.SetData(tableName, entry, valueName, floatType))
        {
            obj.AddData(tableName, entry, valueName, floatType);
        }
    }
    
    /// <summary>
    /// A missing BoolType reads as false, so a stored false and an absent value cannot be told
    /// apart here.
    /// </summary>
    public static bool GetBool(DataboxObject obj, string entry, string tableName, string valueName)
    {
        var boolType = obj.GetData<BoolType>(tableName, entry, valueName);
        if (boolType == null) return false;

        return boolType.Value;
    }
    
    /// <summary>
    /// Wraps the bool in a new BoolType and writes it with the set-then-add sequence.
    /// </summary>
    public static void SetBool(DataboxObject obj, string entry, string tableName, string valueName, bool value)
    {
        var boolType = new BoolType();
        boolType.Value = value;
        if (!obj.SetData(tableName, entry, valueName, boolType))
        {
            obj.AddData(tableName, entry, valueName, boolType);
        }
    }
    
    /// <summary>
    /// Reads a string. The caller's defaultValue is returned when the wrapper is missing or its
    /// Value is null.
    /// </summary>
    public static string GetString(DataboxObject obj, string entry, string tableName, string valueName, string defaultValue)
    {
        var stringType = obj.GetData<StringType>(tableName, entry, valueName);
        // Checking Value as well as the wrapper means a stored null string also yields
        // defaultValue rather than null.
        if (stringType == null || stringType.Value == null) return defaultValue;

        return stringType.Value;
    }

    /// <summary>
    /// Writes the string through a new StringType. Passing null stores a wrapper whose Value
    /// GetString treats as absent.
    /// </summary>
    public static void SetString(DataboxObject obj, string entry, string tableName, string valueName, string value)
    {
        var stringType = new StringType();
        stringType.Value = value;
        if (!obj.SetData(tableName, entry, valueName, stringType))
        {
            obj.AddData(tableName, entry, valueName, stringType);
        }
    }
    
    /// <summary>
    /// Returns the stored string list, or a new empty list when the wrapper or its Value is null.
    /// The empty list is not saved back.
    /// </summary>
    public static List<string> GetStringList(DataboxObject obj, string entry, string tableName, string valueName)
    {
        var list = obj.GetData<StringListType>(tableName, entry, valueName);
        if (list == null || list.Value == null) return new List<string>();

        return list.Value;
    }

    /// <summary>
    /// Stores the caller's string list in a new StringListType, updating an existing value or
    /// adding it.
    /// </summary>
    public static void SetStringList(DataboxObject obj, string entry, string tableName, string valueName, List<string> value) 
    {
        var stringListType = new StringListType();
        stringListType.Value = value;
        
        if (!obj.SetData(tableName, entry, valueName, stringListType))
        {
            obj.AddData(tableName, entry, valueName, stringListType);
        }
    }
    
    /// <summary>
    /// Returns a nullable Color. Null means no ColorType was found, so callers can tell "unset"
    /// from any actual colour.
    /// </summary>
    public static Color? GetColor(DataboxObject obj, string entry, string tableName, string valueName)
    {
        var colorType = obj.GetData<ColorType>(tableName, entry, valueName);
        if ( colorType == null ) return null;
        if ( colorType.Value == null ) return null;

        return colorType.Value;
    }


    /// <summary>
    /// Float-list reader. A missing wrapper or null Value yields a fresh empty list, as with the
    /// other list getters.
    /// </summary>
    public static List<float> GetFloatList(DataboxObject obj, string entry, string tableName, string valueName)
    {
        var list = obj.GetData<FloatListType>(tableName, entry, valueName);
        if (list == null || list.Value == null) return new List<float>();

        return list.Value;
    }
    
    /// <summary>
    /// Bool-list reader with the same empty-list fallback. There is no matching setter in this
    /// class.
    /// </summary>
    public static List<bool> GetBoolList(DataboxObject obj, string entry, string tableName, string valueName)
    {
        var list = obj.GetData<BoolListType>(tableName, entry, valueName);
        if (list == null || list.Value == null) return new List<bool>();

        return list.Value;
    }

    /// <summary>
    /// Stores the caller's float list in a new FloatListType through the set-then-add sequence.
    /// </summary>
    public static void SetFloatList(DataboxObject obj, string entry, string tableName, string valueName, List<float> value) 
    {
        var floatListType = new FloatListType();
        floatListType.Value = value;
        
        if (!obj.SetData(tableName, entry, valueName, floatListType))
        {
            obj.AddData(tableName, entry, valueName, floatListType);
        }
    }
    
    /// <summary>
    /// Reads a ProjectileTypes enum. When no ProjectileEnumType is found it returns Bullet, so a
    /// missing value looks like an explicit Bullet.
    /// </summary>
    public static ProjectileTypes GetProjectileTypes(DataboxObject obj, string entry, string tableName, string valueName)
    {
        var dataType = obj.GetData<ProjectileEnumType>(tableName, entry, valueName);
        if ( null == dataType ) return ProjectileTypes.Bullet;

        return dataType.ProjectileType;
    }

    /// <summary>
    /// Returns All when no ImpactSoundEnumType is stored, otherwise the wrapper's ImpactSoundTypes
    /// field.
    /// </summary>
    public static GenericProjectile.ImpactSoundTypes GetImpactSoundTypes(DataboxObject obj, string entry, string tableName, string valueName)
    {
        var dataType = obj.GetData<ImpactSoundEnumType>(tableName, entry, valueName);
        if ( null == dataType ) return GenericProjectile.ImpactSoundTypes.All;

        return dataType.ImpactSoundTypes;
    }

    /// <summary>
    /// Returns SkillTags.Default when the value is absent.
    /// </summary>
    public static SkillTags GetSkillTags(DataboxObject obj, string entry, string tableName, string valueName)
    {
        var dataType = obj.GetData<SkillTagsEnumType>(tableName, entry, valueName);
        if ( null == dataType ) return SkillTags.Default;

        return dataType.SkillTags;
    }

    /// <summary>
    /// Returns SkillType.Captain when the value is absent, so Captain doubles as the "not set"
    /// reading.
    /// </summary>
    public static SkillType GetSkillType(DataboxObject obj, string entry, string tableName, string valueName)
    {
        var dataType = obj.GetData<SkillTypeEnumType>(tableName, entry, valueName);
        if ( null == dataType ) return SkillType.Captain;

        return dataType.SkillType;
    }

    /// <summary>
    /// Reads a list of PerformanceTypes, giving a new empty list when the wrapper or its Value is
    /// null.
    /// </summary>
    public static List<PerformanceTypes> GetPerformanceTypesList(DataboxObject obj, string entry, string tableName, string valueName)
    {
        var list = obj.GetData<PerformanceListType>(tableName, entry, valueName);
        if ( null == list || null == list.Value ) return new List<PerformanceTypes>();

        return list.Value;
    }
    
    /// <summary>
    /// Reads a list of ModTypes, with the same empty-list fallback.
    /// </summary>
    public static List<ModTypes> GetModTypesList(DataboxObject obj, string entry, string tableName, string valueName)
    {
        var list = obj.GetData<ModListType>(tableName, entry, valueName);
        if ( null == list || null == list.Value ) return new List<ModTypes>();

        return list.Value;
    }
    
    /// <summary>
    /// Reads a list of CostType, giving a new empty list when nothing is stored.
    /// </summary>
    public static List<CostType> GetCostTypeList(DataboxObject obj, string entry, string tableName, string valueName)
    {
        var list = obj.GetData<CostListType>(tableName, entry, valueName);
        if ( null == list || null == list.Value ) return new List<CostType>();

        return list.Value;
    }
    
    /// <summary>
    /// Returns OfficerTypes.NPC when no OfficerEnumType is stored.
    /// </summary>
    public static OfficerTypes GetOfficerTypes(DataboxObject obj, string entry, string tableName, string valueName)
    {
        var dataType = obj.GetData<OfficerEnumType>(tableName, entry, valueName);
        if ( null == dataType ) return OfficerTypes.NPC;

        return dataType.OfficerTypes;
    }
    
    /// <summary>
    /// Reads the encounter-conditions enum, falling back to None. SetEncounterConditions is its
    /// writer.
    /// </summary>
    public static EncounterConditions GetEncounterConditions(DataboxObject obj, string entry, string tableName, string valueName)
    {
        var dataType = obj.GetData<EncounterConditionsEnumType>(tableName, entry, valueName);
        if ( null == dataType ) return EncounterConditions.None;

        return dataType.EncounterConditions;
    }
    
    /// <summary>
    /// Writes the enum by assigning the wrapper's EncounterConditions field rather than a Value
    /// property, then uses the set-then-add sequence.
    /// </summary>
    public static void SetEncounterConditions(DataboxObject obj, string entry, string tableName, string valueName, EncounterConditions value)
    {
        var enumType = new EncounterConditionsEnumType();
        enumType.EncounterConditions = value;
        if (!obj.SetData(tableName, entry, valueName, enumType))
        {
            obj.AddData(tableName, entry, valueName, enumType);
        }
    }
    
    /// <summary>
    /// Falls back to Victory, not to a None-like member, when no EncounterObjectivesEnumType is
    /// found.
    /// </summary>
    public static EncounterObjectives GetEncounterObjectives(DataboxObject obj, string entry, string tableName, string valueName)
    {
        var dataType = obj.GetData<EncounterObjectivesEnumType>(tableName, entry, valueName);
        if ( null == dataType ) return EncounterObjectives.Victory;

        return dataType.EncounterObjectives;
    }
    
    /// <summary>
    /// Stores the objectives enum through a new EncounterObjectivesEnumType, updating or adding as
    /// needed.
    /// </summary>
    public static void SetEncounterObjectives(DataboxObject obj, string entry, string tableName, string valueName, EncounterObjectives value)
    {
        var enumType = new EncounterObjectivesEnumType();
        enumType.EncounterObjectives = value;
        if (!obj.SetData(tableName, entry, valueName, enumType))
        {
            obj.AddData(tableName, entry, valueName, enumType);
        }
    }
    
    /// <summary>
    /// Reads the encounter options, falling back to None when absent.
    /// </summary>
    public static EncounterOptions GetEncounterOptions(DataboxObject obj, string entry, string tableName, string valueName)
    {
        var dataType = obj.GetData<EncounterOptionsEnumType>(tableName, entry, valueName);
        if ( null == dataType ) return EncounterOptions.None;

        return dataType.EncounterOptions;
    }
    
    /// <summary>
    /// Writes the options enum through a new EncounterOptionsEnumType with the set-then-add
    /// sequence.
    /// </summary>
    public static void SetEncounterOptions(DataboxObject obj, string entry, string tableName, string valueName, EncounterOptions value)
    {
        var enumType = new EncounterOptionsEnumType();
        enumType.EncounterOptions = value;
        if (!obj.SetData(tableName, entry, valueName, enumType))
        {
            obj.AddData(tableName, entry, valueName, enumType);
        }
    }
    
    
    /// <summary>
    /// Reads a MoveConditions list. Both a missing wrapper and a null Value produce a new empty
    /// list.
    /// </summary>
    public static List<MoveConditions> GetMoveConditionsList(DataboxObject obj, string entry, string tableName, string valueName)
    {
        var list = obj.GetData<MoveConditionsListType>(tableName, entry, valueName);
        if (list == null || list.Value == null) return new List<MoveConditions>();

        return list.Value;
    }
    
    /// <summary>
    /// Stores the caller's MoveConditions list in a new wrapper through the set-then-add sequence.
    /// </summary>
    public static void SetMoveConditionsList(DataboxObject obj, string entry, string tableName, string valueName, List<MoveConditions> value) 
    {
        var listType = new MoveConditionsListType();
        listType.Value = value;
        
        if (!obj.SetData(tableName, entry, valueName, listType))
        {
            obj.AddData(tableName, entry, valueName, listType);
        }
    }

    /// <summary>
    /// Returns Daily when no RestockIntervalEnumType is stored.
    /// </summary>
    public static RestockInterval GetRestockInterval(DataboxObject obj, string entry, string tableName, string valueName)
    {
        var dataType = obj.GetData<RestockIntervalEnumType>(tableName, entry, valueName);
        if ( null == dataType ) return RestockInterval.Daily;

        return dataType.RestockInterval;
    } 
    
    /// <summary>
    /// Reads several restock intervals as a list, using a separate list wrapper type from the
    /// single-value getter above. It gives an empty list when none are stored.
    /// </summary>
    public static List<RestockInterval> GetRestockIntervalList(DataboxObject obj, string entry, string tableName, string valueName)
    {
        var list = obj.GetData<RestockIntervalEnumListType>(tableName, entry, valueName);
        if ( null == list || null == list.Value ) return new List<RestockInterval>();

        return list.Value;
    }

    /// <summary>
    /// Returns AirframeSize.S when the value is absent, so S is indistinguishable from unset.
    /// </summary>
    public static AirframeSize GetAirframeSize(DataboxObject obj, string entry, string tableName, string valueName)
    {
        var dataType = obj.GetData<AirframeSizeType>(tableName, entry, valueName);
        if ( null == dataType ) return AirframeSize.S;

        return dataType.AirframeSize;
    }

    /// <summary>
    /// Writes the size through the wrapper's AirframeSize field using the set-then-add sequence.
    /// </summary>
    public static void SetAirframeSize(DataboxObject obj, string entry, string tableName, string valueName, AirframeSize value)
    {
        var enumType = new AirframeSizeType();
        enumType.AirframeSize = value;
        if (!obj.SetData(tableName, entry, valueName, enumType))
        {
            obj.AddData(tableName, entry, valueName, enumType);
        }
    }
    
    
    /// <summary>
    /// Returns Gunboat when no AirframeClassType is found.
    /// </summary>
    public static AirframeClass GetAirframeClass(DataboxObject obj, string entry, string tableName, string valueName)
    {
        var dataType = obj.GetData<AirframeClassType>(tableName, entry, valueName);
        if ( null == dataType ) return AirframeClass.Gunboat;

        return dataType.AirframeClass;
    }
    
    /// <summary>
    /// Writes the class through a new AirframeClassType, updating or adding as needed.
    /// </summary>
    public static void SetAirframeClass(DataboxObject obj, string entry, string tableName, string valueName, AirframeClass value)
    {
        var enumType = new AirframeClassType();
        enumType.AirframeClass = value;
        if (!obj.SetData(tableName, entry, valueName, enumType))
        {
            obj.AddData(tableName, entry, valueName, enumType);
        }
    }

    /// <summary>
    /// Returns MerchantPlayerOfferFilter.Cargo when the filter is absent.
    /// </summary>
    public static MerchantPlayerOfferFilter GetMerchantPlayerOfferFilter(DataboxObject obj, string entry, string tableName, string valueName)
    {
        var dataType = obj.GetData<MerchantPlayerOfferFilterEnumType>(tableName, entry, valueName);
        if ( null == dataType ) return MerchantPlayerOfferFilter.Cargo;

        return dataType.MerchantPlayerOfferFilter;
    }

    /// <summary>
    /// Reads item conditions as a list, giving a new empty list on a missing wrapper or null Value.
    /// </summary>
    public static List<ItemCondition> GetItemConditionList(DataboxObject obj, string entry, string tableName, string valueName)
    {
        var list = obj.GetData<ItemConditionEnumListType>(tableName, entry, valueName);
        if ( null == list || null == list.Value ) return new List<ItemCondition>();

        return list.Value;
    }   
    
    /// <summary>
    /// Reads item qualities as a list, with the same empty-list fallback.
    /// </summary>
    public static List<ItemQuality> GetItemQualityList(DataboxObject obj, string entry, string tableName, string valueName)
    {
        var list = obj.GetData<ItemQualityEnumListType>(tableName, entry, valueName);
        if ( null == list || null == list.Value ) return new List<ItemQuality>();

        return list.Value;
    }   
    
    /// <summary>
    /// Reads facility connection types, giving a new empty list when nothing is stored.
    /// </summary>
    public static List<Facilities.FacilityConnectionTypes> GetFacilityConnectionTypesList(DataboxObject obj, string entry, string tableName, string valueName)
    {
        var list = obj.GetData<FacilityConnectionListType>(tableName, entry, valueName);
        if ( null == list || null == list.Value ) return new List<Facilities.FacilityConnectionTypes>();

        return list.Value;
    }   
    

    /// <summary>
    /// Returns ItemTypes.KeyItem when no ItemEnumType is stored.
    /// </summary>
    public static GameData.Item.ItemTypes GetItemTypes(DataboxObject obj, string entry, string tableName, string valueName)
    {
        var dataType = obj.GetData<ItemEnumType>(tableName, entry, valueName);
        if ( null == dataType ) return GameData.Item.ItemTypes.KeyItem;

        return dataType.ItemType;
    }

    /// <summary>
    /// Returns ItemRarities.Common when no rarity is stored. The value is read from the wrapper's
    /// Rarity field.
    /// </summary>
    public static GameData.Item.ItemRarities GetItemRarities(DataboxObject obj, string entry, string tableName, string valueName)
    {
        var dataType = obj.GetData<ItemRarityType>(tableName, entry, valueName);
        if ( null == dataType ) return GameData.Item.ItemRarities.Common;

        return dataType.Rarity;
    }

    /// <summary>
    /// Returns ItemVisibility.Show when absent, so an item with no stored visibility is treated as
    /// shown.
    /// </summary>
    public static GameData.Item.ItemVisibility GetItemVisibility(DataboxObject obj, string entry, string tableName, string valueName)
    {
        var dataType = obj.GetData<ItemVisibilityType>(tableName, entry, valueName);
        if ( null == dataType ) return GameData.Item.ItemVisibility.Show;

        return dataType.Visibility;
    }

    /// <summary>
    /// Reads location types from the wrapper's LocationTypeList field rather than from a Value
    /// property.
    /// </summary>
    public static List<AbstractLocationPoint.LocationType> GetLocationTypeList( DataboxObject obj, string entry, string tableName, string valueName)
    {
        var dataType = obj.GetData<LocationPointEnumListType>(tableName, entry, valueName);
        // Both a missing wrapper and a null LocationTypeList produce a new empty list that is not
        // stored back.
        if ( null == dataType || null == dataType.LocationTypeList ) return new List<AbstractLocationPoint.LocationType>();

        return dataType.LocationTypeList;
    }
    
    /// <summary>
    /// Returns LocationType.UNKNOWN when no LocationPointEnumType is found.
    /// </summary>
    public static AbstractLocationPoint.LocationType GetLocationType( DataboxObject obj, string entry, string tableName, string valueName)
    {
        LocationPointEnumType dataType = obj.GetData<LocationPointEnumType>(tableName, entry, valueName);
        if (dataType == null) return AbstractLocationPoint.LocationType.UNKNOWN;

        return dataType.Location;
    }
    
    /// <summary>
    /// Reads a WorldCoords list, returning a new empty list when the wrapper or its Value is null.
    /// </summary>
    public static List<WorldCoords> GetWorldCoordsList(DataboxObject obj, string entry, string tableName, string valueName)
    {
        WorldCoordListType list = obj.GetData<WorldCoordListType>(tableName, entry, valueName);
        if (list == null || list.Value == null) return new List<WorldCoords>();

        return list.Value;
    }
    
    /// <summary>
    /// Returns PartTypes.Utility when no PartEnumType is stored.
    /// </summary>
    public static PartTypes GetPartTypes( DataboxObject obj, string entry, string tableName, string valueName)
    {
        PartEnumType dataType = obj.GetData<PartEnumType>(tableName, entry, valueName);
        if (dataType == null) return PartTypes.Utility;

        return dataType.PartType;
    }
    
    /// <summary>
    /// Reads a list of officer types, giving a new empty list when nothing is stored.
    /// </summary>
    public static List<OfficerTypes> GetOfficerTypesList( DataboxObject obj, string entry, string tableName, string valueName)
    {
        var dataType = obj.GetData<OfficerTypesListType>(tableName, entry, valueName);
        if ( null == dataType || null == dataType.Value ) return new List<OfficerTypes>();

        return dataType.Value;
    }
    
    /// <summary>
    /// Returns DialogueTypes.Immersive when no DialogDisplayEnumType is found.
    /// </summary>
    public static DialogueTypes GetDialogueTypes(DataboxObject obj, string entry, string tableName, string valueName)
    {
        var dataType = obj.GetData<DialogDisplayEnumType>(tableName, entry, valueName);
        if ( null == dataType ) return DialogueTypes.Immersive;

        return dataType.DialogueType;
    }
    
    /// <summary>
    /// Returns DialogueScriptTypes.None when no DialogScriptEnumType is found.
    /// </summary>
    public static DialogueScriptTypes GetDialogueScriptTypes(DataboxObject obj, string entry, string tableName, string valueName)
    {
        var dataType = obj.GetData<DialogScriptEnumType>(tableName, entry, valueName);
        if ( null == dataType ) return DialogueScriptTypes.None;

        return dataType.DialogueScriptType;
    }

    /// <summary>
    /// Reads a string-to-string dictionary. A missing wrapper or null Value yields a new empty
    /// dictionary that is not written back.
    /// </summary>
    public static Dictionary<string, string> GetDictionaryString(DataboxObject obj, string entry, string tableName, string valueName)
    {
        var dictionaryType = obj.GetData<DictionaryStringType>(tableName, entry, valueName);
        if ( null == dictionaryType || null == dictionaryType.Value) return new Dictionary<string, string>();

        return dictionaryType.Value;
    }
    
    /// <summary>
    /// Stores the caller's dictionary in a new DictionaryStringType through the set-then-add
    /// sequence.
    /// </summary>
    public static void SetDictionaryString(DataboxObject obj, string entry, string tableName, string valueName, Dictionary<string, string> value)
    {
        var dictionaryType = new DictionaryStringType();
        dictionaryType.Value = value;
        
        if (!obj.SetData(tableName, entry, valueName, dictionaryType))
        {
            obj.AddData(tableName, entry, valueName, dictionaryType);
        }
    }

    /// <summary>
    /// Returns nullable WorldCoords. Null means either no wrapper was found or its stored Value is
    /// null.
    /// </summary>
    public static WorldCoords? GetWorldCoords(DataboxObject obj, string entry, string tableName, string valueName)
    {
        var worldCoordType = obj.GetData<WorldCoordType>(tableName, entry, valueName);
        if ( null == worldCoordType || null == worldCoordType.Value) return null;

        return worldCoordType.Value;
    }
    
    /// <summary>
    /// Accepts a nullable value, so null can be written. GetWorldCoords then returns null for that
    /// entry.
    /// </summary>
    public static void SetWorldCoords(DataboxObject obj, string entry, string tableName, string valueName, WorldCoords? value)
    {
        var worldCoordType = new WorldCoordType();
        worldCoordType.Value = value;
        
        if (!obj.SetData(tableName, entry, valueName, worldCoordType))
        {
            obj.AddData(tableName, entry, valueName, worldCoordType);
        }
    }
    
    /// <summary>
    /// Returns FactoryType.Mine when no FactoryEnumType is stored.
    /// </summary>
    public static FactoryType GetFactoryType(DataboxObject obj, string entry, string tableName, string valueName)
    {
        var dataType = obj.GetData<FactoryEnumType>(tableName, entry, valueName);
        if ( null == dataType ) return FactoryType.Mine;

        return dataType.FactoryType;
    }
    
    /// <summary>
    /// Returns ProductionType.Resources when the value is absent.
    /// </summary>
    public static ProductionType GetProductionType(DataboxObject obj, string entry, string tableName, string valueName)
    {
        var dataType = obj.GetData<ProductionEnumType>(tableName, entry, valueName);
        if ( null == dataType ) return ProductionType.Resources;

        return dataType.ProductionType;
    }
    
    /// <summary>
    /// Returns QuestProceedType.Transit when no QuestProceedEnumType is stored.
    /// </summary>
    public static QuestProceedType GetQuestProceedType(DataboxObject obj, string entry, string tableName, string valueName)
    {
        var dataType = obj.GetData<QuestProceedEnumType>(tableName, entry, valueName);
        if ( null == dataType ) return QuestProceedType.Transit;

        return dataType.QuestProceedType;
    }
    
    /// <summary>
    /// Reads part and projectile tags, giving a new empty list when the wrapper or its Value is
    /// null.
    /// </summary>
    public static List<PartAndProjectileTag> GetPartAndProjectileTagTypeList(DataboxObject obj, string entry, string tableName, string valueName)
    {
        var list = obj.GetData<PartAndProjectileTagEnumListType>(tableName, entry, valueName);
        if ( null == list || null == list.Value ) return new List<PartAndProjectileTag>();

        return list.Value;
    }
    
    /// <summary>
    /// Reads merchant tags with the same empty-list fallback.
    /// </summary>
    public static List<MerchantTag> GetMerchantTagTypeList(DataboxObject obj, string entry, string tableName, string valueName)
    {
        var list = obj.GetData<MerchantTagEnumListType>(tableName, entry, valueName);
        if ( null == list || null == list.Value ) return new List<MerchantTag>();

        return list.Value;
    }
    
    
    /// <summary>
    /// Save-data getters go through TryGetData and return null when it fails, so callers must
    /// handle null instead of getting a default object.
    /// </summary>
    public static QuestSaveData GetQuestSaveData(DataboxObject obj, string entry, string tableName, string valueName)
    {
        // The out variable is returned only on success. Otherwise control falls through to the
        // null return.
        if (obj.TryGetData<QuestSaveData>(tableName, entry, valueName,out QuestSaveData data))
        {
             return data;
        }
        
        return null;
    }

    /// <summary>
    /// Save-data objects are passed to SetData and AddData directly with no wrapper, unlike the
    /// primitive setters.
    /// </summary>
    public static void SetQuestSaveData(DataboxObject obj, string entry, string tableName, string valueName, QuestSaveData value)
    {
        if (!obj.SetData(tableName, entry, valueName, value))
        {
            obj.AddData(tableName, entry, valueName, value);
        }
    }
    
    /// <summary>
    /// Returns the merchant save object, or null when TryGetData does not find it.
    /// </summary>
    public static MerchantSaveData GetMerchantSaveData(DataboxObject obj, string entry, string tableName, string valueName)
    {
        if (obj.TryGetData<MerchantSaveData>(tableName, entry, valueName,out MerchantSaveData data))
        {
            return data;
        }
        
        return null;
    }

    /// <summary>
    /// Writes the merchant save object directly, updating it or adding it when SetData returns
    /// false.
    /// </summary>
    public static void SetMerchantSaveData(DataboxObject obj, string entry, string tableName, string valueName, MerchantSaveData value)
    {
        if (!obj.SetData(tableName, entry, valueName, value))
        {
            obj.AddData(tableName, entry, valueName, value);
        }
    }
    
    /// <summary>
    /// Returns the warehouse save object, or null when TryGetData fails.
    /// </summary>
    public static WarehouseSaveData GetWarehouseSaveData(DataboxObject obj, string entry, string tableName, string valueName)
    {
        if (obj.TryGetData<WarehouseSaveData>(tableName, entry, valueName,out WarehouseSaveData data))
        {
            return data;
        }
        
        return null;
    }

    /// <summary>
    /// Writes the warehouse save object through the set-then-add sequence.
    /// </summary>
    public static void SetWarehouseSaveData(DataboxObject obj, string entry, string tableName, string valueName, WarehouseSaveData value)
    {
        if (!obj.SetData(tableName, entry, valueName, value))
        {
            obj.AddData(tableName, entry, valueName, value);
        }
    }
    
    /// <summary>
    /// Returns the hangar save object, or null when it is not found.
    /// </summary>
    public static HangarSaveData GetHangarSaveData(DataboxObject obj, string entry, string tableName, string valueName)
    {
        if (obj.TryGetData<HangarSaveData>(tableName, entry, valueName,out HangarSaveData data))
        {
            return data;
        }
        
        return null;
    }

    /// <summary>
    /// Writes the hangar save object directly using the set-then-add sequence.
    /// </summary>
    public static void SetHangarSaveData(DataboxObject obj, string entry, string tableName, string valueName, HangarSaveData value)
    {
        if (!obj.SetData(tableName, entry, valueName, value))
        {
            obj.AddData(tableName, entry, valueName, value);
        }
    }
    
    /// <summary>
    /// Returns item save data, or null when TryGetData fails.
    /// </summary>
    public static ItemSaveData GetItemSaveData(DataboxObject obj, string entry, string tableName, string valueName)
    {
        if (obj.TryGetData<ItemSaveData>(tableName, entry, valueName,out ItemSaveData data))
        {
            return data;
        }
        
        return null;
    }

    /// <summary>
    /// Writes item save data with SetData, falling back to AddData.
    /// </summary>
    public static void SetItemSaveData(DataboxObject obj, string entry, string tableName, string valueName, ItemSaveData value)
    {
        if (!obj.SetData(tableName, entry, valueName, value))
        {
            obj.AddData(tableName, entry, valueName, value);
        }
    }
    
    /// <summary>
    /// The generic type of TryGetData is inferred here from the out variable's declared type.
    /// </summary>
    public static ObjectOwnershipData GetObjectOwnershipData(DataboxObject obj, string entry, string tableName, string valueName)
    {
        if (obj.TryGetData(tableName, entry, valueName,out ObjectOwnershipData data))
        {
            return data;
        }
        
        return null;
    }

    /// <summary>
    /// Writes ownership data directly through the set-then-add sequence.
    /// </summary>
    public static void SetObjectOwnershipData(DataboxObject obj, string entry, string tableName, string valueName, ObjectOwnershipData value)
    {
        if (!obj.SetData(tableName, entry, valueName, value))
        {
            obj.AddData(tableName, entry, valueName, value);
        }
    }
    
    /// <summary>
    /// Returns the transaction record, or null when TryGetData fails.
    /// </summary>
    public static TransactionRecordData GetTransactionRecordData(DataboxObject obj, string entry, string tableName, string valueName)
    {
        if (obj.TryGetData(tableName, entry, valueName,out TransactionRecordData data))
        {
            return data;
        }
        
        return null;
    }

    /// <summary>
    /// Writes the transaction record with SetData, falling back to AddData.
    /// </summary>
    public static void SetTransactionRecordData(DataboxObject obj, string entry, string tableName, string valueName, TransactionRecordData value)
    {
        if (!obj.SetData(tableName, entry, valueName, value))
        {
            obj.AddData(tableName, entry, valueName, value);
        }
    }
    
    /// <summary>
    /// Returns officer save data, or null when it is not found.
    /// </summary>
    public static GameData.Officers.OfficerSaveData GetOfficerSaveData(DataboxObject obj, string entry, string tableName, string valueName)
    {
        if (obj.TryGetData(tableName, entry, valueName,out GameData.Officers.OfficerSaveData data))
        {
            return data;
        }
        
        return null;
    }

    /// <summary>
    /// Writes officer save data through the set-then-add sequence.
    /// </summary>
    public static void SetOfficerSaveData(DataboxObject obj, string entry, string tableName, string valueName, GameData.Officers.OfficerSaveData value)
    {
        if (!obj.SetData(tableName, entry, valueName, value))
        {
            obj.AddData(tableName, entry, valueName, value);
        }
    }
    
    /// <summary>
    /// Unlike the other pairs, the setter is declared before its getter. The write logic is the
    /// same set-then-add sequence.
    /// </summary>
    public static void SetProgressAchievementData(DataboxObject obj, string entry, string tableName, string valueName, ProgressAchievementData value)
    {
        if (!obj.SetData(tableName, entry, valueName, value))
        {
            obj.AddData(tableName, entry, valueName, value);
        }
    }

    /// <summary>
    /// Calls GetData directly with no TryGetData guard or null check, so the result is whatever
    /// GetData returns for a missing value.
    /// </summary>
    public static ProgressAchievementData GetProgressAchievementData(DataboxObject obj, string entry, string tableName, string valueName)
    {
        return obj.GetData<ProgressAchievementData>(tableName, entry, valueName);
    }
    
    /// <summary>
    /// Returns ship data, or null when TryGetData fails.
    /// </summary>
    public static ShipData GetShipData(DataboxObject obj, string entry, string tableName, string valueName)
    {
        if (obj.TryGetData(tableName, entry, valueName,out ShipData data))
        {
            return data;
        }
        
        return null;
    }

    /// <summary>
    /// Writes ship data directly, updating it or adding it when SetData returns false.
    /// </summary>
    public static void SetShipData(DataboxObject obj, string entry, string tableName, string valueName, ShipData value)
    {
        if (!obj.SetData(tableName, entry, valueName, value))
        {
            obj.AddData(tableName, entry, valueName, value);
        }
    }
    
    /// <summary>
    /// Returns ship detail data, or null when it is not found.
    /// </summary>
    public static ShipDetailData GetShipDetailData(DataboxObject obj, string entry, string tableName, string valueName)
    {
        if (obj.TryGetData(tableName, entry, valueName,out ShipDetailData data))
        {
            return data;
        }
        
        return null;
    }

    /// <summary>
    /// Writes ship detail data through the set-then-add sequence.
    /// </summary>
    public static void SetShipDetailData(DataboxObject obj, string entry, string tableName, string valueName, ShipDetailData value)
    {
        if (!obj.SetData(tableName, entry, valueName, value))
        {
            obj.AddData(tableName, entry, valueName, value);
        }
    }
    
    /// <summary>
    /// Returns part save data, or null when TryGetData fails.
    /// </summary>
    public static GameData.ShipParts.PartSaveData GetPartSaveData(DataboxObject obj, string entry, string tableName, string valueName)
    {
        if (obj.TryGetData(tableName, entry, valueName,out GameData.ShipParts.PartSaveData data))
        {
            return data;
        }
        
        return null;
    }

    /// <summary>
    /// Writes part save data with SetData, falling back to AddData.
    /// </summary>
    public static void SetPartSaveData(DataboxObject obj, string entry, string tableName, string valueName, GameData.ShipParts.PartSaveData value)
    {
        if (!obj.SetData(tableName, entry, valueName, value))
        {
            obj.AddData(tableName, entry, valueName, value);
        }
    }
    
    /// <summary>
    /// Returns upgradable-facility save data, or null when it is not found.
    /// </summary>
    public static UpgradableFacilitySaveData GetUpgradableFacilitySaveData(DataboxObject obj, string entry, string tableName, string valueName)
    {
        if (obj.TryGetData(tableName, entry, valueName,out UpgradableFacilitySaveData data))
        {
            return data;
        }
        
        return null;
    }

    /// <summary>
    /// Writes the facility save data through the set-then-add sequence.
    /// </summary>
    public static void SetUpgradableFacilitySaveData(DataboxObject obj, string entry, string tableName, string valueName, UpgradableFacilitySaveData value)
    {
        if (!obj.SetData(tableName, entry, valueName, value))
        {
            obj.AddData(tableName, entry, valueName, value);
        }
    }
    
    /// <summary>
    /// Returns the stored production order, or null when TryGetData fails.
    /// </summary>
    public static IndustryProductOrder GetIndustryProductOrder(DataboxObject obj, string entry, string tableName, string valueName)
    {
        if (obj.TryGetData(tableName, entry, valueName,out IndustryProductOrder data))
        {
            return data;
        }
        
        return null;
    }

    /// <summary>
    /// Writes the production order directly, updating it or adding it as needed.
    /// </summary>
    public static void SetIndustryProductOrder(DataboxObject obj, string entry, string tableName, string valueName, IndustryProductOrder value)
    {
        if (!obj.SetData(tableName, entry, valueName, value))
        {
            obj.AddData(tableName, entry, valueName, value);
        }
    }

    /// <summary>
    /// Forwards to DataboxObject.AddDatabaseTable. It is the only method here that creates a table
    /// rather than a value.
    /// </summary>
    public static void AddDatabaseTable(DataboxObject obj, string tableName)
    {
        obj.AddDatabaseTable(tableName);
    }
    
    /// <summary>
    /// Stores storyline data through SetData, with AddData as the fallback.
    /// </summary>
    public static void SetStorylineSaveData(DataboxObject obj, string entry, string tableName, string valueName, StoryLineData value)
    {
        if (!obj.SetData(tableName, entry, valueName, value))
        {
            obj.AddData(tableName, entry, valueName, value);
        }
    }
    
    /// <summary>
    /// Returns storyline data, or null when TryGetData does not find it.
    /// </summary>
    public static StoryLineData GetStorylineSaveData(DataboxObject obj, string entry, string tableName, string valueName)
    {
        if (obj.TryGetData<StoryLineData>(tableName, entry, valueName,out StoryLineData data))
        {
            return data;
        }
        
        return null;
    }
}
