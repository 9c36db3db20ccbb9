/// <summary>
/// Currency ids; the name is the key the player inventory stores the amount under.
/// </summary>
public enum CurrencyEnum
{
    currency1
}
