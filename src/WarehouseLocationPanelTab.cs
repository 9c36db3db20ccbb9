/// <summary>
/// Warehouse panel tabs: Location is 0 and the default, Ship is 1.
/// </summary>
public enum WarehouseLocationPanelTab 
{
    Location, Ship
}
