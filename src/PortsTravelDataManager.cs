/*
 * Reads and edits per-port travel data in the PortsTravelData table of the ports_travel data set,
 * through GameDataCenter, keyed by the port id turned into a string. Most setters write the given
 * value straight into its column. The prefix, short name, full description and description setters
 * work differently. They store a generated localization key in the column and pass the actual text
 * to LocalizationManager under that key. Save hands the set to GameDataCenter.Save, and Load calls
 * Reload on it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using UnityEngine;


public class PortsTravelDataManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so other scripts need this component awake before they use it.
    /// </summary>
    public static PortsTravelDataManager Inst;
    readonly string refName = "ports_travel";
    string tableName = "PortsTravelData";
    //value名称
    string locationValueName = "Location";
    string prefixValueName = "Prefix";
    string shortNameValueName = "ShortName";
    string fullDescriptionValueName = "FullDescription";
    string descriptionValueName = "Description";
    string dockPositionValueName = "DockPosition";
    string dockRotationValueName = "DockRotation";
    string streamAssetsNameValueName = "StreamAssetsName";

    string spotConvarsationValueName = "SpotConvarsation";
    string approachConvarsationsValueName = "ApproachConvarsations";
    string arrivalConvarsationsValueName = "ArrivalConvarsations";
    string departureConvarsationsValueName = "DepartureConvarsations";

    string approachItemConditionsValueName = "ApproachItemConditions";
    string arrivalItemConditionsValueName = "ArrivalItemConditions";
    string departureItemConditionsValueName = "DepartureItemConditions";

    string streamLoadDistanceValueName = "StreamLoadDistance";
    string streamUnLoadDistanceValueName = "StreamUnLoadDistance";
    string interactionInnerDistanceValueName = "InteractionInnerDistance";
    string interactionOuterDistanceValueName = "InteractionOuterDistance";
    string portMusicValueName = "PortMusic";
    string keyItemValueName = "KeyItem";
    string portIconValueName = "PortIcon";
    /// <summary>
    /// Unlike the other fields, this one lacks the ValueName suffix, but it is used the same way:
    /// as the column name of the obsolete flag.
    /// </summary>
    string isObsolete = "isObsolete";


    /// <summary>
    /// GameDataCenter.Inst has to exist before this runs, because Awake calls it directly.
    /// </summary>
    private void Awake()
    {
        Inst = this;
        GameDataCenter.Inst.Load(refName); //确保加载
    }

    //光返回Key集合
    public System.Collections.Generic.ICollection<string> GetPortIDList()
    {
        return GameDataCenter.Inst.GetEntryList(refName, tableName);
    }

    /// <summary>
    /// The location comes back as the stored float list, with no length check in this class.
    /// </summary>
    public List<float> GetLocationByID(int portid)
    {
        return GameDataCenter.Inst.GetFloatList(refName, portid.ToString(), tableName, locationValueName);
    }
    public void SetLocationByID(int portid, List<float> value)
    {
        GameDataCenter.Inst.SetFloatList(refName, portid.ToString(), tableName, locationValueName, value);
    }


    /// <summary>
    /// Returns the raw column, which after SetPrefixByID holds the key rather than the localized
    /// text.
    /// </summary>
    public string GetPrefixByID(int portid)
    {
        return GameDataCenter.Inst.GetString(refName, portid.ToString(), tableName, prefixValueName);
    }
    /// <summary>
    /// The column keeps the key SettlementPrefixID_{portid}, for example SettlementPrefixID_7 for
    /// port 7. The value argument is the display text, stored with LocalizationManager under that
    /// key. The comparison skips the first write when the column already holds the key.
    /// </summary>
    public void SetPrefixByID(int portid, string value)
    {
        string _value = $"SettlementPrefixID_{portid}";

        if (_value != GameDataCenter.Inst.GetString(refName, portid.ToString(), tableName, prefixValueName))
        {
            GameDataCenter.Inst.SetString(refName, portid.ToString(), tableName, prefixValueName, _value);
        }
        LocalizationManager.Inst.SetLocalizedValue(_value, value);
        // This final write stores the key again, so the Prefix column
        // ends up holding the key.
        GameDataCenter.Inst.SetString(refName, portid.ToString(), tableName, prefixValueName, _value);
    }
    /// <summary>
    /// Returns the stored column, which after SetShortNameByID is the localization key, not display
    /// text. Callers who need the text must resolve it through LocalizationManager.
    /// </summary>
    public string GetShortNameByID(int portid)
    {
        return GameDataCenter.Inst.GetString(refName, portid.ToString(), tableName, shortNameValueName);
    }
    /// <summary>
    /// Same key scheme as SetPrefixByID, using SettlementShortNameID_{portid}. Port 7 gets
    /// SettlementShortNameID_7 in the column and Value goes to localization. The column is written
    /// only when it does not already hold the key.
    /// </summary>
    public void SetShortNameByID(int portid, string Value)
    {
        string _value = $"SettlementShortNameID_{portid}";
        if (_value != GameDataCenter.Inst.GetString(refName, portid.ToString(), tableName, shortNameValueName))
        {
            GameDataCenter.Inst.SetString(refName, portid.ToString(), tableName, shortNameValueName, _value);
        }
        LocalizationManager.Inst.SetLocalizedValue(_value, Value);
    }
    public string GetFullDescriptionByID(int portid)
    {
        return GameDataCenter.Inst.GetString(refName, portid.ToString(), tableName, fullDescriptionValueName);
    }

    /// <summary>
    /// Writes Value into the column first, then writes the key SettlementFullDesID_{portid}
    /// whenever the stored value differs from it. With port 7 and the text "A quiet harbour", the
    /// column moves from that text to SettlementFullDesID_7, while the text goes to localization
    /// under that key.
    /// </summary>
    public void SetFullDescriptionByID(int portid, string Value)
    {
        GameDataCenter.Inst.SetString(refName, portid.ToString(), tableName, fullDescriptionValueName, Value);
        string _value = $"SettlementFullDesID_{portid}";

        if (_value != GameDataCenter.Inst.GetString(refName, portid.ToString(), tableName, fullDescriptionValueName))
        {
            GameDataCenter.Inst.SetString(refName, portid.ToString(), tableName, fullDescriptionValueName, _value);
        }

        LocalizationManager.Inst.SetLocalizedValue(_value, Value);
    }
    public string GetDescriptionByID(int portid)
    {
        return GameDataCenter.Inst.GetString(refName, portid.ToString(), tableName, descriptionValueName);
    }

    /// <summary>
    /// Uses SettlementDesID_{portid}, which differs from the full description key, so a port's two
    /// description texts live under separate localization entries.
    /// </summary>
    public void SetDescriptionByID(int portid, string Value)
    {
        string _value = $"SettlementDesID_{portid}";
        if (_value != GameDataCenter.Inst.GetString(refName, portid.ToString(), tableName, descriptionValueName))
        {
            GameDataCenter.Inst.SetString(refName, portid.ToString(), tableName, descriptionValueName, _value);
        }
        LocalizationManager.Inst.SetLocalizedValue(_value, Value);
    }

    public List<float> GetDockPositionByID(int portid)
    {
        return GameDataCenter.Inst.GetFloatList(refName, portid.ToString(), tableName, dockPositionValueName);
    }
    /// <summary>
    /// The dock position list is passed to SetFloatList exactly as given.
    /// </summary>
    public void SetDockPositionByID(int portid, List<float> value)
    {
        GameDataCenter.Inst.SetFloatList(refName, portid.ToString(), tableName, dockPositionValueName, value);
    }
    /// <summary>
    /// Dock rotation is a single float, unlike the list-valued dock position.
    /// </summary>
    public float GetDockRotationByID(int portid)
    {
        return GameDataCenter.Inst.GetFloat(refName, portid.ToString(), tableName, dockRotationValueName);
    }
    public void SetDockRotationByID(int portid, float Value)
    {
        GameDataCenter.Inst.SetFloat(refName, portid.ToString(), tableName, dockRotationValueName, Value);
    }

    public string GetStreamAssetsNameByID(int portid)
    {
        return GameDataCenter.Inst.GetString(refName, portid.ToString(), tableName, streamAssetsNameValueName);
    }
    public void SetStreamAssetsNameByID(int portid, string Value)
    {
        GameDataCenter.Inst.SetString(refName, portid.ToString(), tableName, streamAssetsNameValueName, Value);
    }

    public string GetSpotConvarsationByID(int portid)
    {
        return GameDataCenter.Inst.GetString(refName, portid.ToString(), tableName, spotConvarsationValueName);
    }
    public void SetSpotConvarsationByID(int portid, string Value)
    {
        GameDataCenter.Inst.SetString(refName, portid.ToString(), tableName, spotConvarsationValueName, Value);
    }

    /// <summary>
    /// Each conversation column holds a list of strings, and its setter takes the full list.
    /// </summary>
    public List<string> GetApproachConvarsationsByID(int portid)
    {
        return GameDataCenter.Inst.GetStringList(refName, portid.ToString(), tableName, approachConvarsationsValueName);
    }
    public void SetApproachConvarsationsByID(int portid, List<string> value)
    {
        GameDataCenter.Inst.SetStringList(refName, portid.ToString(), tableName, approachConvarsationsValueName, value);
    }
    public List<string> GetArrivalConvarsationsByID(int portid)
    {
        return GameDataCenter.Inst.GetStringList(refName, portid.ToString(), tableName, arrivalConvarsationsValueName);
    }
    public void SetArrivalConvarsationsByID(int portid, List<string> value)
    {
        GameDataCenter.Inst.SetStringList(refName, portid.ToString(), tableName, arrivalConvarsationsValueName, value);
    }
    public List<string> GetDepartureConvarsationsByID(int portid)
    {
        return GameDataCenter.Inst.GetStringList(refName, portid.ToString(), tableName, departureConvarsationsValueName);
    }
    public void SetDepartureConvarsationsByID(int portid, List<string> value)
    {
        GameDataCenter.Inst.SetStringList(refName, portid.ToString(), tableName, departureConvarsationsValueName, value);
    }


    /// <summary>
    /// The item condition columns come in the same approach, arrival and departure trio as the
    /// conversation columns, and each is read and written as a string list.
    /// </summary>
    public List<string> GetApproachItemConditionsByID(int portid)
    {
        return GameDataCenter.Inst.GetStringList(refName, portid.ToString(), tableName, approachItemConditionsValueName);
    }
    public void SetApproachItemConditionsByID(int portid, List<string> value)
    {
        GameDataCenter.Inst.SetStringList(refName, portid.ToString(), tableName, approachItemConditionsValueName, value);
    }

    public List<string> GetArrivalItemConditionsByID(int portid)
    {
        return GameDataCenter.Inst.GetStringList(refName, portid.ToString(), tableName, arrivalItemConditionsValueName);
    }
    public void SetArrivalItemConditionsByID(int portid, List<string> value)
    {
        GameDataCenter.Inst.SetStringList(refName, portid.ToString(), tableName, arrivalItemConditionsValueName, value);
    }

    public List<string> GetDepartureItemConditionsByID(int portid)
    {
        return GameDataCenter.Inst.GetStringList(refName, portid.ToString(), tableName, departureItemConditionsValueName);
    }
    public void SetDepartureItemConditionsByID(int portid, List<string> value)
    {
        GameDataCenter.Inst.SetStringList(refName, portid.ToString(), tableName, departureItemConditionsValueName, value);
    }


    /// <summary>
    /// Stream load and unload distances are stored separately, and neither setter checks one
    /// against the other.
    /// </summary>
    public int GetStreamLoadDistanceByID(int portid)
    {
        return GameDataCenter.Inst.GetInt(refName, portid.ToString(), tableName, streamLoadDistanceValueName);
    }
    public void SetStreamLoadDistanceByID(int portid, int value)
    {
        GameDataCenter.Inst.SetInt(refName, portid.ToString(), tableName, streamLoadDistanceValueName, value);
    }

    public int GetStreamUnLoadDistanceByID(int portid)
    {
        return GameDataCenter.Inst.GetInt(refName, portid.ToString(), tableName, streamUnLoadDistanceValueName);
    }
    public void SetStreamUnLoadDistanceByID(int portid, int value)
    {
        GameDataCenter.Inst.SetInt(refName, portid.ToString(), tableName, streamUnLoadDistanceValueName, value);
    }

    /// <summary>
    /// The inner and outer interaction distances are likewise stored with no check of one against
    /// the other.
    /// </summary>
    public int GetInteractionInnerDistanceByID(int portid)
    {
        return GameDataCenter.Inst.GetInt(refName, portid.ToString(), tableName, interactionInnerDistanceValueName);
    }
    public void SetInteractionInnerDistanceByID(int portid, int value)
    {
        GameDataCenter.Inst.SetInt(refName, portid.ToString(), tableName, interactionInnerDistanceValueName, value);
    }

    public int GetInteractionOuterDistanceByID(int portid)
    {
        return GameDataCenter.Inst.GetInt(refName, portid.ToString(), tableName, interactionOuterDistanceValueName);
    }
    public void SetInteractionOuterDistanceByID(int portid, int value)
    {
        GameDataCenter.Inst.SetInt(refName, portid.ToString(), tableName, interactionOuterDistanceValueName, value);
    }

    /// <summary>
    /// Port music is read and written as an int, not a name.
    /// </summary>
    public int GetPortMusicByID(int portid)
    {
        return GameDataCenter.Inst.GetInt(refName, portid.ToString(), tableName, portMusicValueName);
    }
    public void SetPortMusicByID(int portid, int value)
    {
        GameDataCenter.Inst.SetInt(refName, portid.ToString(), tableName, portMusicValueName, value);
    }

    /// <summary>
    /// The getter takes the row key as a string and uses it unchanged, while the setter takes an
    /// int and converts it. So GetKeyItemByID("7") and SetKeyItemByID(7, list) address the same
    /// row.
    /// </summary>
    public List<string> GetKeyItemByID(string portid)
    {
        return GameDataCenter.Inst.GetStringList(refName, portid, tableName, keyItemValueName);
    }
    public void SetKeyItemByID(int portid, List<string> value)
    {
        GameDataCenter.Inst.SetStringList(refName, portid.ToString(), tableName, keyItemValueName, value);
    }

    /// <summary>
    /// PortIcon is a plain string column with no localization step.
    /// </summary>
    public string GetPortIconByID(int portid)
    {
        return GameDataCenter.Inst.GetString(refName, portid.ToString(), tableName, portIconValueName);
    }
    public void SetPortIconByID(int portid, string value)
    {
        GameDataCenter.Inst.SetString(refName, portid.ToString(), tableName, portIconValueName, value);
    }

    /// <summary>
    /// The column name comes from the isObsolete field, and the flag is read with GetBool.
    /// </summary>
    public bool GetObsoleteByID(int portid)
    {
        return GameDataCenter.Inst.GetBool(refName, portid.ToString(), tableName, isObsolete);
    }
    public void SetObsoleteByID(int portid, bool value)
    {
        GameDataCenter.Inst.SetBool(refName, portid.ToString(), tableName, isObsolete, value);
    }

    /// <summary>
    /// Calls Reload, not the Load used in Awake.
    /// </summary>
    public void Load()//加载该DB班集
    {
        GameDataCenter.Inst.Reload(refName);//保证加载后再查询
    }

    /// <summary>
    /// Passes the set name to GameDataCenter.Save. None of the setters above call this themselves.
    /// </summary>
    public void Save()
    {
        GameDataCenter.Inst.Save(refName);
    }
}
