/*
 * Lists part-break outcomes combining part and cargo states, and location types with explicit
 * numbers.
 */
namespace PlayerData.Inventory
{
    public enum EventOnPartBreak
    {
        PartSafe,
        PartDurabilityLost,
        PartBroke,

        PartAndCargoDurabilityLost, 
        PartBrokeAndCargoDurabilityLost,

        PartDurabilityLostAndCargoBroke, 
        PartAndCargoBroke,
    }

    /// <summary>
    /// These values are not in declaration order: Ship (20000) is below Warehouse (100000).
    /// </summary>
    public enum LOCATION_TYPES
    {
        Treasury = 0,
        Warehouse = 100000,
        Ship = 20000,
        WorldMap = 30000,
        Facility = 4000000,
    }
}
