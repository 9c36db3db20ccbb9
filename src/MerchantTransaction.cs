using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// One merchant-side line of a trade.
/// </summary>
public struct MerchantTransaction
{
    /// <summary>
    /// The reference ID of the item provided by the merchant.
    /// </summary>
    public string RefID;

    public GameData.Item.ItemTypes ItemType;

    public ItemCondition ItemCondition;

    public ItemQuality ItemQuality;

    /// <summary>
    /// Holds one id per unit; whether it may be null or empty is left to the code that fills it.
    /// </summary>
    public List<int> UUIDS;
    
    /// <summary>
    /// The price of the item, after negotiation
    /// </summary>
    public int Price;

    /// <summary>
    /// Item location
    /// </summary>
    public MerchantPlayerOfferFilter location;
}
