/*
 * Looks up supply station settings in the "supply_station" database of GameDataCenter, which Awake
 * loads once. Each getter reads one value from the "SupplyStation" table, uses the station ID as
 * the entry name, and returns the value unchanged. String getters fall back to "" and the visual
 * ID to 0. The cost getters pass no default.
 */
using UnityEngine;
using Databox;

/// <summary>
/// 補給站數據管理
/// </summary>
public class SupplyStationDataManager : MonoBehaviour {
    /// <summary>
    /// Name of the GameDataCenter database that every getter reads.
    /// </summary>
    private readonly string refName = "supply_station";
    /// <summary>
    /// Table and value names must match those in the database exactly. They are private and nothing
    /// in this class changes them.
    /// </summary>
    private string tableName = "SupplyStation";
    private string supplyIDName = "SupplyID";
    private string stationDesIDName = "StationDescriptions";
    private string fullNameValueName = "Full name";
    private string visualIDValueName = "VisualID";
    private string speakerIDValueName = "SpeakerID";
    private string openingStoreSpeechIDValueName = "OpeningStoreSpeechKey";
    private string insufficientFundValueName = "PlayerInsufficientFundSpeechKey";
    private string materialCostValueName = "material_Cost";
    private string fuelCostValueName = "fuel_Cost";
    private string ammoCostValueName = "ammo_Cost";
    private string crewCostValueName = "crewCost";
    private string moraleCostValueName = "morale_Cost";
    private string nightRestCostValueName = "NightRest_Cost";

    public static SupplyStationDataManager Inst;

    private void Awake() {
        // Inst is null until Awake runs, so callers must wait for it before calling any getter.
        Inst = this;
        GameDataCenter.Inst.Load(refName);
    }
    /// <summary>
    /// 根據stationID獲得對應的補給站ID
    /// </summary>
    public string GetSupplyStationIDByID(string stationID) {
        // Reads the "SupplyID" value of the station entry and returns "" if it is missing.
        return GameDataCenter.Inst.GetString(refName, stationID, tableName, supplyIDName, "");
    }
    /// <summary>
    /// 根據stationID獲得對應的補給站全名
    /// </summary>
    public string GetFullNameByID(string stationID) {
        return GameDataCenter.Inst.GetString(refName, stationID, tableName, fullNameValueName, "");
    }
    /// <summary>
    /// 根據stationID獲得對應的補給站描述
    /// </summary>
    public string GetDesByID(string stationID) {
        // Reads the "StationDescriptions" value.
        return GameDataCenter.Inst.GetString(refName, stationID, tableName, stationDesIDName, "");
    }
    /// <summary>
    /// 根據stationID獲得對應的visualID
    /// </summary>
    public int GetVisualIDByID(string stationID) {
        // Returns 0 when the value is missing.
        return GameDataCenter.Inst.GetInt(refName, stationID, tableName, visualIDValueName, 0);
    }
    /// <summary>
    /// 根據stationID獲得對應的覺醒腦ID
    /// </summary>
    public string GetSpeakerIDByID(string stationID) {
        return GameDataCenter.Inst.GetString(refName, stationID, tableName, speakerIDValueName, "");
    }
    /// <summary>
    /// 根據stationID獲得相對應的開店台詞Key
    /// </summary>
    public string GetOpeningStoreSpeechKeyByID(string stationID) {
        return GameDataCenter.Inst.GetString(refName, stationID, tableName, openingStoreSpeechIDValueName, "");
    }
    /// <summary>
    /// 根據stationID獲得相對應的玩家金錢不足台詞Key
    /// </summary>
    public string GetPlayerInsufficientFundSpeechKeyByID(string stationID) {
        return GameDataCenter.Inst.GetString(refName, stationID, tableName, insufficientFundValueName, "");
    }
    /// <summary>
    /// 根據stationID獲得材料補給的消耗花費
    /// </summary>
    public float GetMaterialCostByID(string stationID) {
        // No default is passed, so GameDataCenter.GetFloat decides what a missing cost returns.
        return GameDataCenter.Inst.GetFloat(refName, stationID, tableName, materialCostValueName);
    }
    /// <summary>
    /// 根據stationID獲得燃料補給的消耗花費
    /// </summary>
    public float GetFuelCostByID(string stationID) {
        return GameDataCenter.Inst.GetFloat(refName, stationID, tableName, fuelCostValueName);
    }
    /// <summary>
    /// 根據stationID獲得彈藥補給的消耗花費
    /// </summary>
    public float GetAmmoCostByID(string stationID) {
        return GameDataCenter.Inst.GetFloat(refName, stationID, tableName, ammoCostValueName);
    }
    /// <summary>
    /// 根據stationID獲得人員補給的消耗花費
    /// </summary>
    public float GetCrewCostByID(string stationID) {
        return GameDataCenter.Inst.GetFloat(refName, stationID, tableName, crewCostValueName);
    }
    /// <summary>
    /// 根據stationID獲得補償士氣的消耗花費
    /// </summary>
    public float GetMoraleCostByID(string stationID) {
        return GameDataCenter.Inst.GetFloat(refName, stationID, tableName, moraleCostValueName);
    }
    /// <summary>
    /// 根據stationID獲得過夜休息的消耗花費
    /// </summary>
    public float GetSpendingNightCostByID(string stationID) {
        // Reads the "NightRest_Cost" value.
        return GameDataCenter.Inst.GetFloat(refName, stationID, tableName, nightRestCostValueName);
    }
}
