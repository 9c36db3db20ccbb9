/*
 * Gives per-store settings from the "store" database's StoreData table through a static instance.
 * Awake loads the database. Each getter passes a store ID and a fixed column name to the
 * GameDataCenter reader of the matching type, ranging from single strings and ints to typed lists
 * of offer, purchase and restock settings. Each list is fetched separately, and nothing here
 * relates one list to another by index or checks that their lengths agree.
 */
using System.Collections.Generic;
using UnityEngine;

public class StoreManager : MonoBehaviour
{
    //Static Inst
    public static StoreManager Inst;

    //Database
    private readonly string refName = "store";

    //Table Name
    private string tableName = "StoreData";

    //Value Name
    private string storeIDValueName = "StoreID";

    private string storeNameValueName = "StoreName";

    private string storeDescriptionValueName = "StoreDescription";

    private string focusTabValueName = "FocusTab";

    private string offerTableValueName = "OfferTable";

    private string amountOfferValueName = "AmountOffer";

    private string offerRestockValueName = "OfferRestock";

    private string offerConditionValueName = "OfferCondition";

    private string offerQualityValueName = "OfferQuality";

    private string offerPriceOffsetValueName = "OfferPriceOffset";

    private string purchaseIDTableValueName = "PurchaseIDTable";

    private string purchaseIDOffsetValueName = "PurchaseIDOffset";

    private string purchaseAirframeIDTableValueName = "PurchaseAirframeIDTable";

    private string purchaseAirframeIDOffsetValueName = "PurchaseAirframeIDOffset";

    private string purchaseTypeAndSubTypeTableValueName = "PurchaseTypeAndSubTypeTable";

    private string purchaseTypeOffsetValueName = "PurchaseTypeOffset";

    private string currencyValueName = "Currency";

    private string inventoryRestockIntervalValueName = "InventoryRestockInterval";

    private string budgetRestockIntervalValueName = "BudgetRestockInterval";

    private string storeBudgetValueName = "StoreBudget";

    private void Awake()
    {
        Inst = this;
        // The load happens in Awake, so a getter called from another script's Awake may run before
        // it, depending on script execution order.
        GameDataCenter.Inst.Load(refName);
    }

    public string GetStoreIDByID(string storeID)
    {
        return GameDataCenter.Inst.GetString(refName, storeID, tableName, storeIDValueName, "");
    }

    public string GetStoreNameByID(string storeID)
    {
        // Store name and description are returned as stored, without going through
        // LocalizationManager.
        return GameDataCenter.Inst.GetString(refName, storeID, tableName, storeNameValueName, "");
    }

    public string GetStoreDescriptionByID(string storeID)
    {
        return GameDataCenter.Inst.GetString(refName, storeID, tableName, storeDescriptionValueName, "");
    }

    public MerchantPlayerOfferFilter GetFocusTabByID(string storeID)
    {
        // FocusTab is read through a reader that returns a MerchantPlayerOfferFilter value.
        return GameDataCenter.Inst.GetMerchantPlayerOfferFilter(refName, storeID, tableName, focusTabValueName);
    }

    public List<string> GetOfferTableByID(string storeID)
    {
        return GameDataCenter.Inst.GetStringList(refName, storeID, tableName, offerTableValueName);
    }

    public List<int> GetAmountOfferListByID(string storeID)
    {
        // Amounts are read with GetIntList. Restock flags, conditions, qualities and price offsets
        // each have their own typed list reader.
        return GameDataCenter.Inst.GetIntList(refName, storeID, tableName, amountOfferValueName);
    }

    public List<bool> GetOfferRestockListByID(string storeID)
    {
        return GameDataCenter.Inst.GetBoolList(refName, storeID, tableName, offerRestockValueName);
    }

    public List<ItemCondition> GetOfferConditionListByID(string storeID)
    {
        return GameDataCenter.Inst.GetItemConditionList(refName, storeID, tableName, offerConditionValueName);
    }

    public List<ItemQuality> GetOfferQualityListByID(string storeID)
    {
        return GameDataCenter.Inst.GetItemQualityList(refName, storeID, tableName, offerQualityValueName);
    }

    public List<float> GetOfferPriceOffsetListByID(string storeID)
    {
        return GameDataCenter.Inst.GetFloatList(refName, storeID, tableName, offerPriceOffsetValueName);
    }

     public List<string> GetPurchaseIDTableByID(string storeID)
    {
        return GameDataCenter.Inst.GetStringList(refName, storeID, tableName, purchaseIDTableValueName);
    }

    public List<float> GetPurchaseIDOffsetByID(string storeID)
    {
        return GameDataCenter.Inst.GetFloatList(refName, storeID, tableName, purchaseIDOffsetValueName);
    }

    /// <summary>
    /// Airframe IDs are read as ints, while the other purchase tables are read as strings.
    /// </summary>
    public List<int> GetPurchaseAirframeIDTableByID(string storeID)
    {
        return GameDataCenter.Inst.GetIntList(refName, storeID, tableName, purchaseAirframeIDTableValueName);
    }

    public List<float> GetPurchaseAirframeIDOffsetByID(string storeID)
    {
        return GameDataCenter.Inst.GetFloatList(refName, storeID, tableName, purchaseAirframeIDOffsetValueName);
    }

    public List<string> GetPurchaseTypeAndSubTypeTableByID(string storeID)
    {
        return GameDataCenter.Inst.GetStringList(refName, storeID, tableName, purchaseTypeAndSubTypeTableValueName);
    }

    public List<float> GetPurchaseTypeOffsetByID(string storeID)
    {
        // Offsets for purchase IDs, airframes and types are all read as float lists.
        return GameDataCenter.Inst.GetFloatList(refName, storeID, tableName, purchaseTypeOffsetValueName);
    }

    public string GetCurrencyByID(string storeID)
    {
        // Currency is a plain string, read with an empty string as the final argument.
        return GameDataCenter.Inst.GetString(refName, storeID, tableName, currencyValueName, "");
    }

    public List<RestockInterval> GetInventoryRestockIntervalByID(string storeID)
    {
        // Inventory and budget restock intervals use the same RestockInterval list reader and
        // differ only in the column read.
        return GameDataCenter.Inst.GetRestockIntervalList(refName, storeID, tableName, inventoryRestockIntervalValueName);
    }

    public List<RestockInterval> GetBudgetRestockIntervalByID(string storeID)
    {
        return GameDataCenter.Inst.GetRestockIntervalList(refName, storeID, tableName, budgetRestockIntervalValueName);
    }

    public int GetStoreBudgetByID(string storeID)
    {
        // The budget is read as an int with 0 as the final argument of GetInt.
        return GameDataCenter.Inst.GetInt(refName, storeID, tableName, storeBudgetValueName, 0);
    }
}
