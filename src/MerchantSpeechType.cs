/// <summary>
/// Merchant speech situations, OpeningStore 0 through NeedlessItem 5.
/// </summary>
public enum MerchantSpeechType
{
    OpeningStore,
    PlayerInsufficientFund,
    MerchantInsufficientFund,
    CargoFull,
    OutOfStock,
    NeedlessItem
}
