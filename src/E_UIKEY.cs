/// <summary>
/// Index of an action in the UI action map, in the map's order.
/// </summary>
public enum E_UIKEY
{
    MOUSELEFT,
    MOUSERIGHT,
    MULTISELECTION,
}
