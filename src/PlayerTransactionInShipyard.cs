using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// PlayerTransaction with a merchant id and a grid position added for the shipyard.
/// </summary>
public struct PlayerTransactionInShipyard
{
    public string MerchantID;
    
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

    public List<string> RefIDStack;

    /// <summary>
    /// Item location
    /// </summary>
    public MerchantPlayerOfferFilter location;

    public int shipID;
    
    /// <summary>
    /// PosX and PosY place the item in the shipyard layout.
    /// </summary>
    public int PosX;

    public int PosY;
}
