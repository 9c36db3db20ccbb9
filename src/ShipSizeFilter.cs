/// <summary>
/// Ship size filter: All is 0, then S, M, L, and XL at 4.
/// </summary>
public enum ShipSizeFilter
{
    All, S, M, L, XL
}
