/*
 * Keeps one MerchantSaveData per merchant ID in the "MerchantSave" table and creates a default
 * record the first time an ID is requested. Each update reads the record through the one-argument
 * GetMerchantSaveData, changes one field, and writes the whole record back under the same entry.
 */
using UnityEngine;
using Databox;

/// <summary>
/// 玩家與商人交易行為紀錄
/// </summary>
public class MerchantWorldManager : BaseWorldManager {
    private readonly string MERCHANT_DB_TABLE_NAME = "MerchantSave";
    private readonly string MERCHANT_DB_VALUE_NAME = "MerchantSaveData";
    public static MerchantWorldManager Inst;
    private void Awake() {
        Inst = this;
        InitData("MerchantWorld");
    }
    public override void Load(string path) {
        base.Load(path);
    }

    /// <summary>
    /// This one-argument overload is the public lookup; the three-argument calls go to the
    /// BaseWorldManager accessor. Looking up an unknown ID writes a new default record, so even
    /// reads can add entries.
    /// </summary>
    public MerchantSaveData GetMerchantSaveData(string merchantID) {
        if (!IsDatabaseContainEntry(MERCHANT_DB_TABLE_NAME, merchantID)) {
            MerchantSaveData defaultMerchantSaveData = new MerchantSaveData();
            SetMerchantSaveData(MERCHANT_DB_TABLE_NAME, merchantID, MERCHANT_DB_VALUE_NAME, defaultMerchantSaveData);
        }
        return GetMerchantSaveData(MERCHANT_DB_TABLE_NAME, merchantID, MERCHANT_DB_VALUE_NAME);
    }
    /// <summary>
    /// None of the update methods call SetDataChanged, so AutoSave picks these changes up only if
    /// the data was marked changed elsewhere.
    /// </summary>
    public void UpdateMerchantLastRestockInventoryTimeStamp(string merchantID, long newTimeStamp) {
        MerchantSaveData tmpMerchantSaveData = GetMerchantSaveData(merchantID);
        tmpMerchantSaveData.LastRestockInventoryTimeStamp = newTimeStamp;
        // The record is written back explicitly, so the change reaches the store whether or not
        // the read returned the stored object.
        SetMerchantSaveData(MERCHANT_DB_TABLE_NAME, merchantID, MERCHANT_DB_VALUE_NAME, tmpMerchantSaveData);
    }
    public void UpdateMerchantLastRestockBudgetTimeStamp(string merchantID, long newTimeStamp) {
        MerchantSaveData tmpMerchantSaveData = GetMerchantSaveData(merchantID);
        tmpMerchantSaveData.LastRestockBudgetTimeStamp = newTimeStamp;
        SetMerchantSaveData(MERCHANT_DB_TABLE_NAME, merchantID, MERCHANT_DB_VALUE_NAME, tmpMerchantSaveData);
    }
    public void UpdateMerchantSpentBudget(string merchantID, int spentBudget) {
        MerchantSaveData tmpMerchantSaveData = GetMerchantSaveData(merchantID);
        // Adds instead of replacing: spending 300 and then 200 leaves SpentBudget at 500 until
        // RestockMerchantBudget sets it back to 0.
        tmpMerchantSaveData.SpentBudget += spentBudget;
        SetMerchantSaveData(MERCHANT_DB_TABLE_NAME, merchantID, MERCHANT_DB_VALUE_NAME, tmpMerchantSaveData);
    }
    public void AddMerchantRestockableIDList(string merchantID, string tradingItemID) {
        MerchantSaveData tmpMerchantSaveData = GetMerchantSaveData(merchantID);
        // Nothing checks for duplicates, so adding the same ID twice stores it twice.
        tmpMerchantSaveData.RestockableIDList.Add(tradingItemID);
        SetMerchantSaveData(MERCHANT_DB_TABLE_NAME, merchantID, MERCHANT_DB_VALUE_NAME, tmpMerchantSaveData);
    }
    public void AddMerchantUnrestockableIDList(string merchantID, string tradingItemID) {
        MerchantSaveData tmpMerchantSaveData = GetMerchantSaveData(merchantID);
        tmpMerchantSaveData.UnrestockableIDList.Add(tradingItemID);
        SetMerchantSaveData(MERCHANT_DB_TABLE_NAME, merchantID, MERCHANT_DB_VALUE_NAME, tmpMerchantSaveData);
    }
    public void RestockMerchantInventory(string merchantID) {
        MerchantSaveData tmpMerchantSaveData = GetMerchantSaveData(merchantID);
        // Empties only RestockableIDList; UnrestockableIDList keeps its items.
        tmpMerchantSaveData.RestockableIDList.Clear();
        SetMerchantSaveData(MERCHANT_DB_TABLE_NAME, merchantID, MERCHANT_DB_VALUE_NAME, tmpMerchantSaveData);
    }
    public void RestockMerchantBudget(string merchantID) {
        MerchantSaveData tmpMerchantSaveData = GetMerchantSaveData(merchantID);
        tmpMerchantSaveData.SpentBudget = 0;
        SetMerchantSaveData(MERCHANT_DB_TABLE_NAME, merchantID, MERCHANT_DB_VALUE_NAME, tmpMerchantSaveData);
    }
    public override void CreateDefault() {
        Clear();
    }
}
