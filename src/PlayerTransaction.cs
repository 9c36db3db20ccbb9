using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// One player-side sale line; unlike MerchantTransaction it carries RefIDStack and a shipID.
/// </summary>
public struct PlayerTransaction
{
    /// <summary>
    /// The reference ID of the item the player has to sell to the merchant.
    /// </summary>
    public string RefID;

    public GameData.Item.ItemTypes ItemType;

    public ItemCondition ItemCondition;

    public ItemQuality ItemQuality;

    /// <summary>
    /// The price of the item, after negotiation
    /// </summary>
    public int Price;

    /// <summary>
    /// Boolean to check if this item wil restock, subsequently will this item still be sellable for the broker or will this item disappear after the transaction.
    /// </summary>
    public bool isRestockable;

    /// <summary>
    /// Ids of the stacked units being sold; whether it may be null or empty is left to the code
    /// that fills it.
    /// </summary>
    public List<string> RefIDStack;

    /// <summary>
    /// Item location
    /// </summary>
    public MerchantPlayerOfferFilter location;

    /// <summary>
    /// Id of the ship linked to the item, which matters when the location is Hangar.
    /// </summary>
    public int shipID;
}
