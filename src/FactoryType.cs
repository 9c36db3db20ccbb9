/// <summary>
/// Thirty-three factory kinds numbered from Mine = 0 to ShipyardL = 32; ShipyardM is 24, so
/// inserting a member shifts every later ordinal.
/// </summary>
public enum FactoryType
{
    Mine,
    Quarry,
    Plantation,
    Farm,
    Pasture,
    LumberCamp,
    HuntingCamp,
    WaterPlant,
    Library,
    Butcher,
    GrindMill,
    Foundry,
    Tanner,
    Distillery,
    Laboratory,
    SawMill,
    Masonry,
    Chemist,
    Metalwork,
    Baker,
    Weaver,
    PrintingHouse,
    Carpenter,
    Enchanters,
    ShipyardM,
    Workshop,
    Blacksmith,
    Manawork,
    Architects,
    HeavyFactory,
    Jeweler,
    Packager,
    ShipyardL
}
