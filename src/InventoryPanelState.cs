/// <summary>
/// Inventory panel modes; Normal is 0, the value of an unset field.
/// </summary>
public enum InventoryPanelState
{
    Normal,
    Dump,
    WarehouseStorage,
    WarehouseStorage_Dump,
    ViewOnly
}
