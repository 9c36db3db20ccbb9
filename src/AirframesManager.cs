/*
 * Gives the rest of the game read access to airframe stats and PvP airframe lists, and edit access
 * to airframe rows, by passing each call to GameDataCenter.Inst. Four data refs are involved. The
 * main airframe ref holds per-airframe columns keyed by the airframe id as a string. The PvP
 * default, blacklist and DLC refs each hold a list of airframe ids per key. Only the main ref is
 * loaded in Awake, reloaded by Load and saved by Save, and other scripts reach the component
 * through the static Inst, so Awake must have run first.
 */
using System.Collections;
using System.Collections.Generic;
using Databox;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AirframesManager : MonoBehaviour
{
    /// <summary>
    /// Data ref for the main airframe table; every getter and setter without its own ref name
    /// passes this one, and Awake, Load and Save act only on it.
    /// </summary>
    private readonly string refName = "airframe";
    private readonly string PvPDefaultRefName = "pvpDefault";
    private readonly string BlacklistRefName = "pvpBlacklist";
    private readonly string dlcRefName = "pvpDLCAirframes";

    /// <summary>
    /// Set in Awake; if more than one instance wakes, callers reach the last one.
    /// </summary>
    public static AirframesManager Inst;

    /// <summary>
    /// Table inside refName whose entry keys are airframe ids in the string form each ByID getter
    /// builds with ToString.
    /// </summary>
    private readonly string tableName = "AirframesData";
    private readonly string PVPDefaultTableName = "PVPDefault";
    private readonly string BlacklistTableName = "PVPBlacklist";
    private readonly string dlcAirframesTableName = "PVPDLCAirframes";

    /// <summary>
    /// Sets Inst and then loads only the main ref; the PvP default, blacklist and DLC refs are not
    /// loaded here.
    /// </summary>
    private void Awake()
    {
        Inst = this;
        GameDataCenter.Inst.Load(refName);
    }

    /// <summary>
    /// Returns the entry keys of the main table as strings; callers that need numbers parse them,
    /// as GetWhiteListAirFrameIDs does.
    /// </summary>
    public ICollection<string> GetAirframeidList()
    {
        return GameDataCenter.Inst.GetEntryList(refName, tableName);
    }

    /// <summary>
    /// Collects, in entry-list order, the ids of airframes whose PVPWhitelist list has a 1 at index
    /// mode. mode is a zero-based position: with mode 2, the list [1, 0, 1] passes, [1, 1, 0] fails
    /// on its value, and [1, 0] fails because its Count of 2 is not greater than 2. Any value other
    /// than 1 counts as not allowed.
    /// </summary>
    public string[] GetWhiteListAirFrameIDs(int mode)
    {
        var AllframeIDs = GameDataCenter.Inst.GetEntryList(refName, tableName);
        List<string> WhiteListAirFrameIDs = new List<string>();
        foreach (var item in AllframeIDs)
        {
            // int.Parse throws a FormatException for an entry key that is not an integer, which
            // ends the whole call.
            var listAirFrameIDs = GetPvpWhiteList(int.Parse(item));
            // Checking Count first keeps short lists from throwing an index exception; such
            // airframes are simply left out.
            if (listAirFrameIDs.Count > mode && listAirFrameIDs[mode] == 1)
            {
                WhiteListAirFrameIDs.Add(item);
            }
        }

        return WhiteListAirFrameIDs.ToArray();
    }

    /// <summary>
    /// PrefabsID is a string column, passed with "" as its default, and it also forms the sprite
    /// path in GetFrameBadgeSprite.
    /// </summary>
    public string GetPrefabsidByID(int airframeid)
    {
        return GameDataCenter.Inst.GetString(refName, airframeid.ToString(), tableName, "PrefabsID", "");
    }

    /// <summary>
    /// Holds one flag per PvP mode position, read by index in GetWhiteListAirFrameIDs.
    /// </summary>
    public List<int> GetPvpWhiteList(int airframeid)
    {
        return GameDataCenter.Inst.GetIntList(refName, airframeid.ToString(), tableName, "PVPWhitelist");
    }

    /// <summary>
    /// Uses the DLC app id string directly as the entry key in the DLC ref, returning that entry's
    /// AirframeID list.
    /// </summary>
    public List<int> GetPvpDLCAirframeList(string dlcAppID)
    {
        return GameDataCenter.Inst.GetIntList(dlcRefName, dlcAppID, dlcAirframesTableName, "AirframeID");
    }

    /// <summary>
    /// The entry key here is the enum member's name from ToString, whereas GetPVPBlacklistAirFrames
    /// keys its table by the enum's numeric value, so the two tables have to be keyed in those two
    /// forms.
    /// </summary>
    public List<int> GetPVPDefaultAirFrames(PVP_GAME_MODE mode)
    {
        return GameDataCenter.Inst.GetIntList(PvPDefaultRefName, mode.ToString(), PVPDefaultTableName, "AirframeID");
    }

    /// <summary>
    /// Returns the entry keys of the blacklist table, which GetPVPBlacklistAirFrames addresses by
    /// numeric mode values.
    /// </summary>
    public ICollection<string> GetBlackList()
    {
        return GameDataCenter.Inst.GetEntryList(BlacklistRefName, BlacklistTableName);
    }

    /// <summary>
    /// Lists the tables of the blacklist ref, not of the main airframe ref.
    /// </summary>
    public string[] GetTableName()
    {
        return GameDataCenter.Inst.GetTableList(BlacklistRefName);
    }

    /// <summary>
    /// Casting to int before ToString turns, for example, a mode whose value is 1 into the key "1"
    /// rather than its member name.
    /// </summary>
    public List<int> GetPVPBlacklistAirFrames(PVP_GAME_MODE mode)
    {
        return GameDataCenter.Inst.GetIntList(BlacklistRefName, ((int)mode).ToString(), BlacklistTableName, "AirframeID");
    }
    
    public string GetFramenameByID(int airframeid)
    {
        return GameDataCenter.Inst.GetString(refName, airframeid.ToString(), tableName, "FrameName", "");
    }

    /// <summary>
    /// Int getters in this class pass 0 as the default for their column.
    /// </summary>
    public int GetMaterialByID(int airframeid)
    {
        return GameDataCenter.Inst.GetInt(refName, airframeid.ToString(), tableName, "MaterialID", 0);
    }

    public float GetDragByID(int airframeid)
    {
        // Unlike the int getters, GetFloat is called with no default argument.
        return GameDataCenter.Inst.GetFloat(refName, airframeid.ToString(), tableName, "Drag");
    }

    public int GetFuelStorageByID(int airframeid)
    {
        return GameDataCenter.Inst.GetInt(refName, airframeid.ToString(), tableName, "Fuel", 0);
    }

    public int GetMaterialStorageByID(int airframeid)
    {
        return GameDataCenter.Inst.GetInt(refName, airframeid.ToString(), tableName, "MaterialStorage", 0);
    }

    public int GetFuelConsumptionByID(int airframeid)
    {
        return GameDataCenter.Inst.GetInt(refName, airframeid.ToString(), tableName, "FuelConsumption", 0);
    }

    public int GetMaterialConsumptionByID(int airframeid)
    {
        return GameDataCenter.Inst.GetInt(refName, airframeid.ToString(), tableName, "MaterialConsumption", 0);
    }

    public int GetCargoByID(int airframeid)
    {
        return GameDataCenter.Inst.GetInt(refName, airframeid.ToString(), tableName, "Cargo", 0);
    }

    public int GetCrewByID(int airframeid)
    {
        return GameDataCenter.Inst.GetInt(refName, airframeid.ToString(), tableName, "Crew", 0);
    }

    public int GetMassByID(int airframeid)
    {
        return GameDataCenter.Inst.GetInt(refName, airframeid.ToString(), tableName, "Mass", 0);
    }

    public AirframeClass GetAirframeclassByID(int airframeid)
    {
        return GameDataCenter.Inst.GetAirframeClass(refName, airframeid.ToString(), tableName, "AirframeClass");
    }

    public AirframeSize GetAirframeSizeByID(int airframeid)
    {
        return GameDataCenter.Inst.GetAirframeSize(refName, airframeid.ToString(), 
            tableName, "AirframeSize");
    }

    public string GetDescriptionByID(int airframeid)
    {
        return GameDataCenter.Inst.GetString(refName, airframeid.ToString(),
            tableName, "Description", "");
    }

    public int GetBoardingPowerByID(int airframeid)
    {
        return GameDataCenter.Inst.GetInt(refName, airframeid.ToString(), 
            tableName, "BoardingPower", 0);
    }

    public int GetBoardingResistByID(int airframeid)
    {
        return GameDataCenter.Inst.GetInt(refName, airframeid.ToString(),
            tableName, "BoardingResist", 0);
    }

    /// <summary>
    /// Builds a Resources path from the airframe's PrefabsID, so the sprite must sit under
    /// ShipSlotSprite with the name T_ShipSlot_ followed by that id; an empty PrefabsID leaves the
    /// path ending at the prefix.
    /// </summary>
    public Sprite GetFrameBadgeSprite(int frameId)
    {
        Sprite sprite = Resources.Load<Sprite>("ShipSlotSprite/T_ShipSlot_" + GetPrefabsidByID(frameId));


        // Resources.Load returns null when nothing matches the path; the frame id is then logged
        // and a fixed fallback sprite is loaded in its place.
        if (sprite == null)
        {
            Debug.LogError("can't find airframe slot sprite : " + frameId);
            sprite = Resources.Load<Sprite>("ShipSlotSprite/T_ShipSlot_Red_AK_Corvette_000_Pirate");
        }

        return sprite;
    }
    #region 引擎

    /// <summary>
    /// 获取推进剂类型ByID
    /// </summary>
    /// <param name="airframeid"></param>
    /// <returns></returns>
    public string GetPropulsionTypeByID(int airframeid)
    {
        return GameDataCenter.Inst.GetString(refName, airframeid.ToString(), tableName, "PropulsionType", "");
    }

    /// <summary>
    /// 获取主推力效率ByID
    /// </summary>
    /// <param name="airframeid"></param>
    /// <returns></returns>
    public int GetThrustEfficiencyByID(int airframeid)
    {
        return GameDataCenter.Inst.GetInt(refName, airframeid.ToString(), tableName, "ThrustEfficiency", 0);
    }

    /// <summary>
    /// 获取机动效率ByID
    /// </summary>
    /// <param name="airframeid"></param>
    /// <returns></returns>
    public int GetManeuveringEfficiencyByID(int airframeid)
    {
        return GameDataCenter.Inst.GetInt(refName, airframeid.ToString(), tableName, "ManeuveringEfficiency", 0);
    }

    /// <summary>
    /// 获取转向效率ByID
    /// </summary>
    /// <param name="airframeid"></param>
    /// <returns></returns>
    public int GetTurnEfficiencyByID(int airframeid)
    {
        return GameDataCenter.Inst.GetInt(refName, airframeid.ToString(), tableName, "TurnEfficiency", 0);
    }

    /// <summary>
    /// 获取发电效率最大发电机数量ByID
    /// </summary>
    /// <param name="airframeid"></param>
    /// <returns></returns>
    public int GetPowerGenerationEfficiencyByID(int airframeid)
    {
        return GameDataCenter.Inst.GetInt(refName, airframeid.ToString(), tableName, "PowerGenerationEfficiency", 0);
    }

    /// <summary>
    /// 获取屏障生成效率ByID
    /// </summary>
    /// <param name="airframeid"></param>
    /// <returns></returns>
    public int GetShieldGenerationEfficiencyByID(int airframeid)
    {
        return GameDataCenter.Inst.GetInt(refName, airframeid.ToString(), tableName, "ShieldGenerationEfficiency", 0);
    }

    /// <summary>
    /// 获取耗时（进入戒备状态用时）ByID
    /// </summary>
    /// <param name="airframeid"></param>
    /// <returns></returns>
    public float GetDriveReadyingTime(int airframeid)
    {
        return GameDataCenter.Inst.GetFloat(refName, airframeid.ToString(), tableName, "DriveReadyingTime");
    }

    /// <summary>
    /// 获取活动时间常量（实时活动时间的几倍）ByID
    /// </summary>
    /// <param name="airframeid"></param>
    /// <returns></returns>
    public float GetDrivePrimingTime(int airframeid)
    {
        return GameDataCenter.Inst.GetFloat(refName, airframeid.ToString(), tableName, "DrivePrimingTime");
    }

    /// <summary>
    /// 获取加速时间常量（节点系数×时间常量=加速时间）ByID
    /// </summary>
    /// <param name="airframeid"></param>
    /// <returns></returns>
    public float GetAccelerationFactor(int airframeid)
    {
        return GameDataCenter.Inst.GetFloat(refName, airframeid.ToString(), tableName, "AccelerationFactor");
    }

    /// <summary>
    /// 获取航行速度最大值（节点值，不应小于2）ByID
    /// </summary>
    /// <param name="airframeid"></param>
    /// <returns></returns>
    public float GetMaxCruisingDriveFactor(int airframeid)
    {
        // The value is returned as stored; nothing in this method clamps it to the lower bound
        // given in the summary.
        return GameDataCenter.Inst.GetFloat(refName, airframeid.ToString(), tableName, "MaxCruisingDriveFactor");
    }

    /// <summary>
    /// 获取受保护船员数ByID
    /// </summary>
    /// <param name="airframeid"></param>
    /// <returns></returns>
    public int GetProtectedCrew(int airframeid)
    {
        return GameDataCenter.Inst.GetInt(refName, airframeid.ToString(), tableName, "ProtectedCrew", 0);
    }

    /// <summary>
    /// 获取最大功率储量ByID
    /// </summary>
    /// <param name="airframeid"></param>
    /// <returns></returns>
    public int GetPowerStorage(int airframeid)
    {
        return GameDataCenter.Inst.GetInt(refName, airframeid.ToString(), tableName, "PowerStorage", 0);
    }

    /// <summary>
    /// 获取枪炮弹药储量ByID
    /// </summary>
    /// <param name="airframeid"></param>
    /// <returns></returns>
    public int GetAmmoStorage(int airframeid)
    {
        return GameDataCenter.Inst.GetInt(refName, airframeid.ToString(), tableName, "AmmoStorage", 0);
    }

    /// <summary>
    /// 获取维修队数量ByID
    /// </summary>
    /// <param name="airframeid"></param>
    /// <returns></returns>
    public int GetRepairTeamByID(int airframeid)
    {
        return GameDataCenter.Inst.GetInt(refName, airframeid.ToString(), tableName, "RepairTeam", 0);
    }

    /// <summary>
    /// 获取中位价格ByID
    /// </summary>
    /// <param name="airframeid"></param>
    /// <returns></returns>
    public int GetMedianPriceByID(int airframeid)
    {
        return GameDataCenter.Inst.GetInt(refName, airframeid.ToString(), tableName, "MedianPrice", 0);
    }
    #endregion

    /// <summary>
    /// Load calls Reload rather than the Load used in Awake, and only for the main ref; the PvP
    /// refs are left as they are.
    /// </summary>
    public void Load() => GameDataCenter.Inst.Reload(refName);

    /// <summary>
    /// Save passes only the main airframe ref to GameDataCenter, so nothing in the PvP refs is
    /// saved from here.
    /// </summary>
    public void Save() => GameDataCenter.Inst.Save(refName);

    /// <summary>
    /// The tableName parameter hides the field of the same name, so the caller chooses the table
    /// while the ref stays fixed to refName; the same holds for every setter and GetBool below.
    /// </summary>
    public void SetString(string entry, string tableName, string valueName, string value)
    {
        GameDataCenter.Inst.SetString(refName, entry, tableName, valueName, value);
    }

    public void SetInt(string entry, string tableName, string valueName, int value)
    {
        GameDataCenter.Inst.SetInt(refName, entry, tableName, valueName, value);
    }

    public void SetFloat(string entry, string tableName, string valueName, float value)
    {
        GameDataCenter.Inst.SetFloat(refName, entry, tableName, valueName, value);
    }

    public void SetAirframeSize(string entry, string tableName,
        string valueName, AirframeSize value)
    {
        GameDataCenter.Inst.SetAirframeSize(refName, entry, tableName, valueName,value);
    }

    public void SetAirframeClass(string entry, string tableName,
        string valueName, AirframeClass value)
    {
        GameDataCenter.Inst.SetAirframeClass(refName, entry, tableName, valueName,value);
    }

    /// <summary>
    /// The only getter here that takes raw entry, table and column names, like the setters.
    /// </summary>
    public bool GetBool(string entry, string tableName, string valueName)
    {
        return GameDataCenter.Inst.GetBool(refName,entry, tableName, valueName);
    }

    public void SetBool(string entry, string tableName, string valueName, bool value)
    {
        GameDataCenter.Inst.SetBool(refName, entry, tableName, valueName, value);
    }

    /// <summary>
    /// The column name contains a space, "Fleet Power"; FleetDataManager.GetSumFleetPower adds this
    /// value over a fleet's ships.
    /// </summary>
    public int GetFleetPowerByID(int airframeid)
    {
        return GameDataCenter.Inst.GetInt(refName, airframeid.ToString(), tableName, "Fleet Power", 0);
    }


}
