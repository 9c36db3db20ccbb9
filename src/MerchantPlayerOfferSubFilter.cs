/// <summary>
/// Sub-filters grouped by MerchantPlayerOfferFilter prefix, five per group: Cargo 0-4, Warehouse
/// 5-9, Hangar 10-14, Treasury 15-19.
/// </summary>
public enum MerchantPlayerOfferSubFilter
{
    Cargo_All, 
    Cargo_ShipPart, 
    Cargo_Consumable,
    Cargo_Resource, 
    Cargo_Officer,

    Warehouse_All, 
    Warehouse_ShipPart, 
    Warehouse_Consumable, 
    Warehouse_Resource, 
    Warehouse_Officer,
    
    Hangar_All, 
    Hangar_XL, 
    Hangar_L, 
    Hangar_M,
    Hangar_S,

    Treasury_All, 
    Treasury_Permit,
    Treasury_QuestItem, 
    Treasury_Literature, 
    Treasury_Bounty, 
}
