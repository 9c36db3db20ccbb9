/// <summary>
/// Holds 38 string constants used as named value keys for airframe data, plus four fleet threat
/// indicator keys. The class has no state or methods. Being const, each literal is copied into
/// calling code at compile time, so a changed value only reaches code in another assembly after
/// that assembly is rebuilt.
/// </summary>
public static class AirframeGlobals
{
    public const string PrefabsIDValueName = "PrefabsID";
    public const string AirframeIDValueName = "AirframeID";
    public const string PVPWhiteListValueName = "PVPWhitelist";
    public const string FrameNameValueName = "FrameName";
    public const string MaterialValueName = "MaterialID";
    public const string DragValueName = "Drag";
    public const string MaterialStorageValueName = "MaterialStorage";
    public const string MaterialConsumptionValueName = "MaterialConsumption";
    public const string CargoValueName = "Cargo";
    public const string CrewValueName = "Crew";
    public const string MassValueName = "Mass";
    public const string AirframeClassValueName = "AirframeClass";
    public const string AirframeSizeValueName = "AirframeSize";
    public const string BoardingPowerValueName = "BoardingPower";
    public const string BoardingResistValueName = "BoardingResist";
    public const string DescriptionValueName = "Description";
    public const string PropulsionTypeValueName = "PropulsionType";
    public const string ThrustEfficiencyValueName = "ThrustEfficiency";
    public const string ManeuveringEfficiencyValueName = "ManeuveringEfficiency";
    public const string TurnEfficiencyValueName = "TurnEfficiency";
    public const string PowerGenerationEfficiencyValueName = "PowerGenerationEfficiency";
    public const string ShieldGenerationEfficiencyValueName = "ShieldGenerationEfficiency";
    public const string DriveReadyingTime = "DriveReadyingTime";
    public const string DrivePrimingTime = "DrivePrimingTime";
    public const string AccelerationFactor = "AccelerationFactor";
    public const string MaxCruisingDriveFactor = "MaxCruisingDriveFactor";
    public const string ProtectedCrewValueName = "ProtectedCrew";
    public const string PowerStorageValueName = "PowerStorage";
    public const string AmmoStorageValueName = "AmmoStorage";
    public const string RepairTeamValueName = "RepairTeam";
    /// <summary>
    /// The stored key text here is "Fuel", not the field name's wording, so code matching stored
    /// keys must use this constant rather than retype the name.
    /// </summary>
    public const string FuelStorageValueName = "Fuel";
    public const string FuelConsumptionValueName = "FuelConsumption";
    public const string MedianPriceValueName = "MedianPrice";
    /// <summary>
    /// This key contains a space, so code that splits or trims keys on whitespace would not match
    /// it.
    /// </summary>
    public const string FleetPowerValueName = "Fleet Power";
    /// <summary>
    /// The four fleet_indicator_ keys are lower-case with underscores, unlike the PascalCase keys
    /// above, and run from high threat down to non-threat.
    /// </summary>
    public const string FleetHighThreatLoKey = "fleet_indicator_highthreat";
    public const string FleetPotentialThreatLoKey = "fleet_indicator_potentialthreat";
    public const string FleetLightThreatLoKey = "fleet_indicator_lightthreat";
    public const string FleetNonThreatLoKey = "fleet_indicator_nonthreat";
}
