/// <summary>
/// Warehouse location tabs: Description 0, Facilities 1, Production 2.
/// </summary>
public enum WarehouseLocationTab 
{ 
    Description,
    Facilities,
    Production
}
