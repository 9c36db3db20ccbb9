/// <summary>
/// Item locations for player offers; Cargo is 0 and the default.
/// </summary>
public enum MerchantPlayerOfferFilter
{
    Cargo, Warehouse, Hangar, Treasury
}
