/// <summary>
/// Four message display states; RESET is upper-case, so ToString prints "RESET".
/// </summary>
public enum ExpandMessageState
{
    Minimize,
    Expand,
    Hidden,
    RESET
}
