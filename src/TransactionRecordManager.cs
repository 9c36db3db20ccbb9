/*
 * Writes transaction entries into the "TransactionLog" table of the RecordDataCenter database
 * "TransactionRecord", keyed by entry time.
 */
using UnityEngine;
using GameData.Item;
using Databox;
/// <summary>
/// 交易記錄數據管理
/// </summary>
public class TransactionRecordManager : BaseRecordManager {
    private readonly string TRANSACTION_DB_TABLE_NAME = "TransactionLog";
    private readonly string TRANSACTION_DB_VALUE_NAME = "TransactionRecord";
    public static TransactionRecordManager Inst;
    private void Awake() {
        Inst = this;
        InitData("TransactionRecord");
    }
    public void AddTransactionRecord(string entrytime) {
        // Only Entrytime comes from the caller; every other field keeps the value written here,
        // including Cost 1000 and Amount 1.
        TransactionRecordData transactionRecordData = new TransactionRecordData() {
            Entrytime = entrytime,
            ItemFullName = "",
            ItemRarity = ItemRarities.Common,
            ItemCondition = ItemCondition.Regula,
            ItemQuality = ItemQuality.I,
            ItemType = ItemTypes.Component,
            TransactionType = "Add/Remove",//from pl, to pl
            Benefactor = "MerchantName",//from merchant, to merchant
            Currency = "currency1",//external
            Cost = 1000,
            Amount = 1
        };
        // entrytime is the entry key, so two records with the same time share one entry. This
        // method does not mark the data changed.
        SetTransactionRecordData(TRANSACTION_DB_TABLE_NAME, entrytime, TRANSACTION_DB_VALUE_NAME, transactionRecordData);
    }
    public override void CreateDefault() {
        Clear();
    }
}
