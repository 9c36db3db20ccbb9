/// <summary>
/// Offer a merchant shows in a shipyard, tied to one port and facility.
/// </summary>
public struct MerchantOfferInShipyardData
{
    /// <summary>
    /// MerchantID
    /// </summary>
    public string MerchantID;

    /// <summary>
    /// PortID
    /// </summary>
    public int PortID;

    /// <summary>
    /// PortName
    /// </summary>
    public string PortName;

    /// <summary>
    /// FacilityID
    /// </summary>
    public int FacilityID;

    /// <summary>
    /// ShopIconName
    /// </summary>
    public string ShopIconName;

    /// <summary>
    /// ItemID
    /// </summary>
    public string RefID;

    /// <summary>
    /// Item type of this item
    /// </summary>
    public GameData.Item.ItemTypes ItemType;

    /// <summary>
    /// Available amount
    /// </summary>
    public int AvailableAmount;

    /// <summary>
    /// Boolean to check if this item will restock.
    /// </summary>
    public bool isRestockable;

    /// <summary>
    /// Condition and quality of this specific offer, in the same enums as the transactions.
    /// </summary>
    public ItemCondition offerCondition;

    public ItemQuality offerQuality;

    /// <summary>
    /// The price and trait offsets are floats kept apart from any final price.
    /// </summary>
    public float offerPriceOffset;

    public float traitOffset;
}
