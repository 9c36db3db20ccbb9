/*
 * Serializable merchant purchase record: purchased items, type tables and offsets, plus one buying
 * price with its offset.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

[System.Serializable]
public struct TrackingMerchantPurchaseInterest
{
    public List<string> StorePurchase;
    public List<string> PurchaseTypeAndSubTypeTable;
    public List<float> PurchaseTypeOffset;
    public List<float> OffsetPrice;
    public int MerchantBuyingPrice;
    public float MerchantBuyingPriceOffset;

}
