/*
 * Facility connection kinds, Dialog 0 through SupplyStation 5; Dialog is the default.
 */
namespace Facilities
{
    public enum FacilityConnectionTypes
    {
        Dialog,
        Quest,
        Merchant,
        Facility,
        Factory,
        SupplyStation
    }
}
