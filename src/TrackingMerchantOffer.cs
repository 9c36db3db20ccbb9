/*
 * Serializable merchant offer record: lists of offered items, amounts, price offsets, conditions
 * and qualities, plus a selling price and its offset.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

[System.Serializable]
public struct TrackingMerchantOffer
{
    public List<string> StoreOffer;
    public List<int> AmountOffer;
    public List<float> PriceOfferOffset;
    public List<ItemCondition> OfferConditions;
    public List<ItemQuality> OfferQualities;
    public int MerchantSellingItemPrice;
    public float MerchantSellingItemOffset;
}
