/// <summary>
/// Four trade directions, Buy = 0 through SellBack = 3.
/// </summary>
public enum BulkTransactionType
{
    Buy,
    BuyBack,
    Sell,
    SellBack
}
