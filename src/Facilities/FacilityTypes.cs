/*
 * Fourteen facility kinds numbered Dock 0 to ProjectGreenerPasture 13, so an unset value reads as
 * Dock.
 */
namespace Facilities
{
    public enum FacilityTypes
    {
        Dock,
        Shipyard,
        Warehouse,
        Agrosciences,
        Forestry,
        Geosciences,
        Manufactories,
        Governance,
        CommunityPlaza,
        AteliersRow,
        Aqueduct,
        AecerlianConsulate,
        FleetAdmiralty,
        ProjectGreenerPasture
    }
}
