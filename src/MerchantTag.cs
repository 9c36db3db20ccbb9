/// <summary>
/// Merchant tags; None is 0, the value of any unset tag.
/// </summary>
public enum MerchantTag
{
    None,
    Supply,
    AKShip,
    Material,
    Part,
    Tool,
    Smuggler,
    Blackmarket
}
