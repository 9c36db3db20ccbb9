/*
 * Reads and edits fleet rows in the "fleet" data ref through GameDataCenter.Inst, each keyed by
 * the fleet id as a string. Column names are kept in readonly fields so the getters share one
 * spelling. Two getters go beyond plain reads: GetFleetName passes the stored name through
 * LocalizationManager, and GetSumFleetPower joins fleet, ship and airframe data, so AirshipManager
 * and AirframesManager must already be awake when it runs.
 */
using System.Collections.Generic;
using Databox;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Read and edit access to fleet records, by fleet id.
/// </summary>
public class FleetDataManager : MonoBehaviour
{
    /// <summary>
    /// Fixed data ref for every call here; the setters take the table as a parameter but never the
    /// ref.
    /// </summary>
    private readonly string refName = "fleet";
    public static FleetDataManager Inst;

    private readonly string tableName = "FleetData";
    private readonly string shipsValueName = "Ships";
    private readonly string shipsCapturableValueName = "ShipsCapturablePercent";
    private readonly string ShipsIsCapsizedName = "ShipsIsCapsized";
    private readonly string victoryTextValueName = "VictoryText";
    private readonly string defeatTextValueName = "DefeatText";
    private readonly string aiTypeValueName = "AIType";
    private readonly string fleetName = "Name";
    private readonly string threatLevelName = "ThreatLevel";
    private readonly string IsObsolete = "IsObsolete";
    private readonly string statusIconinfo = "StatusIconinfo";
    private readonly string fleetColorValueName = "ShipFleetColor";
    private readonly string fleetColor2ValueName = "ShipFleetColor2";
    private readonly string emblemIdValueName = "EmblemId";
    private readonly string emblemColorValueName = "EmblemColor";

    /// <summary>
    /// Sets Inst and loads the fleet ref; code reaching FleetDataManager.Inst needs this to have
    /// run.
    /// </summary>
    private void Awake()
    {
        Inst = this;
        GameDataCenter.Inst.Load(refName);
    }

    public ICollection<string> GetFleetIDList()
    {
        return GameDataCenter.Inst.GetEntryList(refName, tableName);
    }

    /// <summary>
    /// Returns ship ids in their stored order; GetSumFleetPower iterates this list.
    /// </summary>
    public List<int> GetShipsByID(int fleetID)
    {
        return GameDataCenter.Inst.GetIntList(refName, fleetID.ToString(), tableName, shipsValueName);
    }
    
    public List<int> GetShipsCapturablePercentByID(int fleetID)
    {
        return GameDataCenter.Inst.GetIntList(refName, fleetID.ToString(), tableName, shipsCapturableValueName);
    }

    public List<bool> GetShipsIsCapsizedByID(int fleetID)
    {
        return GameDataCenter.Inst.GetBoolList(refName, fleetID.ToString(), tableName, ShipsIsCapsizedName);
    }

    public int GetVictoryTextByID(int fleetID)
    {
        return GameDataCenter.Inst.GetInt(refName, fleetID.ToString(), tableName, victoryTextValueName, 0);
    }

    public int GetDefeatTextByID(int fleetID)
    {
        return GameDataCenter.Inst.GetInt(refName, fleetID.ToString(), tableName, defeatTextValueName, 0);
    }

    public List<string> GetAITypeByID(int fleetID)
    {
        return GameDataCenter.Inst.GetStringList(refName, fleetID.ToString(), tableName, aiTypeValueName);
    }

    public string GetFleetName(int fleetID)
    {
        // The stored Name is read with "" as its default and then used as the key for
        // LocalizationManager.GetLocalizedValue, so callers get the localized value rather than
        // the raw column.
        return LocalizationManager.Inst.GetLocalizedValue(GameDataCenter.Inst.GetString(refName, fleetID.ToString(),
            tableName, fleetName, ""));
    }

    public int GetThreatLevel(int fleetID)
    {
        return GameDataCenter.Inst.GetInt(refName, fleetID.ToString(), tableName, threatLevelName, 0);
    }
    public bool GetIsObsolete(int fleetID)
    {
        return GameDataCenter.Inst.GetBool(refName, fleetID.ToString(), tableName, IsObsolete);
    }

    public List<string> GetStatusIconinfo(int fleetID)
    {
        return GameDataCenter.Inst.GetStringList(refName, fleetID.ToString(), tableName, statusIconinfo);
    }

    /// <summary>
    /// Both fleet colour getters return a nullable Color and leave the fallback to the caller; only
    /// GetEmblemColorByID supplies one itself.
    /// </summary>
    public Color? GetFleetColorByID(int fleetID)
    {
        return GameDataCenter.Inst.GetColor(refName, fleetID.ToString(), tableName, fleetColorValueName);
    }

    public Color? GetFleetColor2ByID(int fleetID)
    {
        return GameDataCenter.Inst.GetColor(refName, fleetID.ToString(), tableName, fleetColor2ValueName);
    }

    public int GetEmblemByID(int fleetID)
    {
        return GameDataCenter.Inst.GetInt(refName, fleetID.ToString(), tableName, emblemIdValueName, 0);
    }
    
    /// <summary>
    /// Falls back to Color.white when GetColor returns null, so the result is never null.
    /// </summary>
    public Color GetEmblemColorByID(int fleetID)
    {
        Color? color = GameDataCenter.Inst.GetColor(refName, fleetID.ToString(), tableName, emblemColorValueName);
        if (color != null)
            return (Color)color;
        else
            return Color.white;
    }

    public void Load() => GameDataCenter.Inst.Reload(refName);

    public void Save() => GameDataCenter.Inst.Save(refName);

    /// <summary>
    /// The tableName parameter hides the field, so callers name the table explicitly in every
    /// setter.
    /// </summary>
    public void SetString(string entry, string tableName, string valueName, string value)
    {
        GameDataCenter.Inst.SetString(refName, entry, tableName, valueName, value);
    }

    public void SetInt(string entry, string tableName, string valueName, int value)
    {
        GameDataCenter.Inst.SetInt(refName, entry, tableName, valueName, value);
    }

    public void SetIntList(string entry, string tableName,
        string valueName, List<int> value)
    {
        GameDataCenter.Inst.SetIntList(refName, entry, tableName, valueName, value);
    }

    public void SetStringList(string entry, string tableName,
        string valueName, List<string> value)
    {
        GameDataCenter.Inst.SetStringList(refName, entry, tableName, valueName, value);
    }

    public void SetBool(string entry, string tableName, string valueName, bool value)
    {
        GameDataCenter.Inst.SetBool(refName, entry, tableName, valueName, value);
    }

    /// <summary>
    /// Sums airframe fleet power over the fleet's ships. Each ship id is mapped to its ShipData,
    /// its FrameId is looked up in AirframesManager, and the Fleet Power values are added. For
    /// example, ships [3, 7] whose frames have powers 10 and 25 give 35. An empty ship list gives
    /// 0, and an id listed twice is counted twice.
    /// </summary>
    public int GetSumFleetPower(int FleetID)
    {
        int sum = 0;
        var ships =GetShipsByID(FleetID);
        foreach (var s in ships)
        {
            ShipData Shipdata = AirshipManager.Inst.GetShipDataByShipId(s);
            sum += AirframesManager.Inst.GetFleetPowerByID(Shipdata.FrameId);
        }   
        return sum;
    }
}
