/*
 * Reads merchant settings from the "merchant" database through GameDataCenter, looking up one
 * entry per merchant ID in the MerchantData table and one column per getter. Awake publishes the
 * component as the static Inst and loads the database, so every getter needs Awake to have run,
 * and GameDataCenter.Inst must already exist when Awake runs. The private string fields hold the
 * column name each getter passes along, so renaming a column in the data means changing only its
 * field here.
 */
using System.Collections.Generic;
using UnityEngine;

public class MerchantManager : MonoBehaviour
{
    #region Singleton
    public static MerchantManager Inst;

    /// <summary>
    /// Unity runs the field initializers below before it calls Awake, so refName already holds
    /// "merchant" here even though it is declared later. If a second MerchantManager wakes, its
    /// Awake overwrites Inst with itself.
    /// </summary>
    private void Awake()
    {
        Inst = this;
        GameDataCenter.Inst.Load(refName);
    }
    #endregion

    /// <summary>
    /// This is readonly, unlike the column-name fields, because Awake loads the database it names
    /// and every getter reads from it; changing it later would point the getters at a different
    /// database than the one Awake loaded.
    /// </summary>
    private readonly string refName = "merchant";
    private string tableName = "MerchantData";
    private string merchantIDValueName = "MerchantID";
    private string fullNameValueName = "Full name";
    private string visualIDValueName = "VisualID";
    private string speakerIDValueName = "SpeakerID";
    private string openingStoreSpeechKeyValueName = "OpeningStoreSpeechKey";
    private string playerInsufficientFundSpeechKeyValueName = "PlayerInsufficientFundSpeechKey";
    private string merchantInsufficientFundSpeechKeyValueName = "MerchantInsufficientFundSpeechKey";
    private string cargoFullSpeechKeyValueName = "CargoFullSpeechKey";
    private string outOfStockSpeechKeyValueName = "OutOfStockSpeechKey";
    private string needlessItemSpeechKeyValueName = "NeedlessItemSpeechKey";
    private string storeIDValueName = "StoreID";
    private string storePriorityValueName = "StorePriority";
    private string storeConditionValueName = "StoreCondition";
    private string tagsValueName = "Tags";


    public string GetMerchantIDByID(string merchantid)
    {
        return GameDataCenter.Inst.GetString(refName, merchantid, tableName, merchantIDValueName, "");
    }
    public string GetFullNameByID(string merchantid)
    {
        return GameDataCenter.Inst.GetString(refName, merchantid, tableName, fullNameValueName, "");
    }
    public int GetVisualIDByID(string merchantid)
    {
        return GameDataCenter.Inst.GetInt(refName, merchantid, tableName, visualIDValueName, 0);
    }
    public string GetSpeakerIDByID(string merchantid)
    {
        return GameDataCenter.Inst.GetString(refName, merchantid, tableName, speakerIDValueName, "");
    }
    public string GetOpeningStoreSpeechKeyByID(string merchantid)
    {
        return GameDataCenter.Inst.GetString(refName, merchantid, tableName, openingStoreSpeechKeyValueName, "");
    }
    public string GetPlayerInsufficientFundSpeechKeyByID(string merchantid)
    {
        return GameDataCenter.Inst.GetString(refName, merchantid, tableName, playerInsufficientFundSpeechKeyValueName, "");
    }
    public string GetMerchantInsufficientFundSpeechKeyByID(string merchantid)
    {
        return GameDataCenter.Inst.GetString(refName, merchantid, tableName, merchantInsufficientFundSpeechKeyValueName, "");
    }
    public string GetCargoFullSpeechKeyByID(string merchantid)
    {
        return GameDataCenter.Inst.GetString(refName, merchantid, tableName, cargoFullSpeechKeyValueName, "");
    }
    public string GetOutOfStockSpeechKeyByID(string merchantid)
    {
        return GameDataCenter.Inst.GetString(refName, merchantid, tableName, outOfStockSpeechKeyValueName, "");
    }
    public string GetNeedlessItemSpeechKeyByID(string merchantid)
    {
        return GameDataCenter.Inst.GetString(refName, merchantid, tableName, needlessItemSpeechKeyValueName, "");
    }
    /// <summary>
    /// Store IDs, priorities and conditions are three separate columns read by separate calls, so a
    /// caller combining them by index depends on the data keeping the three lists in step.
    /// </summary>
    public List<string> GetStoreIDByID(string merchantid)
    {
        return GameDataCenter.Inst.GetStringList(refName, merchantid, tableName, storeIDValueName);
    }
    public List<int> GetStorePriorityByID(string merchantid)
    {
        return GameDataCenter.Inst.GetIntList(refName, merchantid, tableName, storePriorityValueName);
    }
    public List<string> GetStoreConditionByID(string merchantid)
    {
        return GameDataCenter.Inst.GetStringList(refName, merchantid, tableName, storeConditionValueName);
    }
    public List<MerchantTag> GetTagsByID(string merchantid)
    {
        return GameDataCenter.Inst.GetMerchantTagTypeList(refName, merchantid, tableName, tagsValueName);
    }
}
