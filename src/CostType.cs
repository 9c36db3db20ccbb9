/// <summary>
/// Cost kinds per resource in flat, Percent or Crate variants; Energy has no Crate, Crew no
/// Percent.
/// </summary>
public enum CostType
{
    Morale,
    MoralePercent,
    MoraleCrate,

    Energy,
    EnergyPercent,

    Fuel,
    FuelPercent,
    FuelCrate,

    Crew,
    CrewCrate,

    Ammo,
    AmmoPercent,
    AmmoCrate,

    Material,
    MaterialPercent,
    MaterialCrate,
    
}
