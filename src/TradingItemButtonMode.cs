/*
 * Trade item button modes, PlayerOffer 0 through ViewOnly 4.
 */
using UnityEngine;

public enum TradingItemButtonMode
{
    PlayerOffer, MerchantOffer, PlayerTransaction, MerchantTransaction, ViewOnly
}
