/*
 * Extends the base part data with the stats of a command part, read from the same table row after
 * the base constructor has filled the shared fields. It adds crew capacity, the list of allowed
 * officer types, repair, ammo, power, morale, movement, accuracy, material, fuel, boarding and
 * weapon-bonus values. Integer columns default to 0 when read; the two float and list columns use
 * their own lookups with no default argument passed.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CommandPartData : BasePartData
{
    //From google refinery
    int crewCapacity;
    /// <summary>
    /// Read through a dedicated list lookup from the "OfficerTypes" column, so one row can allow
    /// several officer types.
    /// </summary>
    List<OfficerTypes> officerType;
    int repairTeam;
    int ammoStorage;
    int observation;
    /// <summary>
    /// Read as a float, unlike the integer stats around it.
    /// </summary>
    float crewRegenerate;
    int powerStorage;
    int ammoGeneration;

    /// <summary>
    /// Each stat in this group reads the column whose name matches its property.
    /// </summary>
    int protectedCrew;
    int crewRecovery;
    int activeRepair;
    int passiveRepair;
    int shipBattleMoralePerSec;
    int shipTravelMoralePerSec;
    int turnRatePercent;
    int shipCruisingSpeed;
    int maneuveringThrustPercent;
    int shipAccuracy;
    int partWeaponsReloadTime;
    int rangeBonus;
    int materialGeneration;
    int materialStorage;
    int fuelGeneration;
    int fuelStorage;
    int boardingDamage;
    int boardingDefense;
    int boardingRange;
    int manaWeaponDamage;
    int weaponExplosiveRadius;

    /// <summary>
    /// All stats have public setters, so code that holds the object can overwrite the values read
    /// from the table.
    /// </summary>
    public int CrewCapacity { get { return crewCapacity; } set { crewCapacity = value; } }
    public List<OfficerTypes> OfficerType { get { return officerType; } set { officerType = value; } }
    public int RepairTeam { get { return repairTeam; } set { repairTeam = value; } }
    public int AmmoStorage { get { return ammoStorage; } set { ammoStorage = value; } }
    public int Observation { get { return observation; } set { observation = value; } }
    public float CrewRegenerate { get { return crewRegenerate; } set { crewRegenerate = value; } }
    public int PowerStorage { get { return powerStorage; } set { powerStorage = value; } }
    public int AmmoGeneration { get { return ammoGeneration; } set { ammoGeneration = value; } }

    public int ProtectedCrew { get { return protectedCrew; } set { protectedCrew = value; } }
    public int CrewRecovery { get { return crewRecovery; } set { crewRecovery = value; } }
    public int ActiveRepair { get { return activeRepair; } set { activeRepair = value; } }
    public int PassiveRepair { get { return passiveRepair; } set { passiveRepair = value; } }
    public int ShipBattleMoralePerSec { get { return shipBattleMoralePerSec; } set { shipBattleMoralePerSec = value; } }
    public int ShipTravelMoralePerSec { get { return shipTravelMoralePerSec; } set { shipTravelMoralePerSec = value; } }
    public int TurnRatePercent { get { return turnRatePercent; } set { turnRatePercent = value; } }
    public int ShipCruisingSpeed { get { return shipCruisingSpeed; } set { shipCruisingSpeed = value; } }
    public int ManeuveringThrustPercent { get { return maneuveringThrustPercent; } set { maneuveringThrustPercent = value; } }
    public int ShipAccuracy { get { return shipAccuracy; } set { shipAccuracy = value; } }
    public int PartWeaponsReloadTime { get { return partWeaponsReloadTime; } set { partWeaponsReloadTime = value; } }
    public int RangeBonus { get { return rangeBonus; } set { rangeBonus = value; } }
    public int MaterialGeneration { get { return materialGeneration; } set { materialGeneration = value; } }
    public int MaterialStorage { get { return materialStorage; } set { materialStorage = value; } }
    public int FuelGeneration { get { return fuelGeneration; } set { fuelGeneration = value; } }
    public int FuelStorage { get { return fuelStorage; } set { fuelStorage = value; } }
    public int BoardingDamage { get { return boardingDamage; } set { boardingDamage = value; } }
    public int BoardingDefense { get { return boardingDefense; } set { boardingDefense = value; } }
    public int BoardingRange { get { return boardingRange; } set { boardingRange = value; } }
    public int ManaWeaponDamage { get { return manaWeaponDamage; } set { manaWeaponDamage = value; } }
    public int WeaponExplosiveRadius { get { return weaponExplosiveRadius; } set { weaponExplosiveRadius = value; } }

    /// <summary>
    /// The base constructor runs first with the same arguments, so id, sizes, power values and tags
    /// are set before these columns are read.
    /// </summary>
    public CommandPartData(string refName, string entry, string tableName) : base(refName, entry, tableName)
    {
        // Integer reads pass 0 as the default value.
        crewCapacity = GameDataCenter.Inst.GetInt(refName, entry, tableName, "CrewCapacity", 0);
        // The column name is plural while the field is singular; any change on either side must
        // keep them matched.
        officerType = GameDataCenter.Inst.GetOfficerTypesList(refName, entry, tableName, "OfficerTypes");
        repairTeam = GameDataCenter.Inst.GetInt(refName, entry, tableName, "RepairTeam", 0);
        ammoStorage = GameDataCenter.Inst.GetInt(refName, entry, tableName, "AmmoStorage", 0);
        observation = GameDataCenter.Inst.GetInt(refName, entry, tableName, "Observation", 0);
        // No default is passed for this float column, unlike the integer reads.
        crewRegenerate = GameDataCenter.Inst.GetFloat(refName, entry, tableName, "CrewRegenerate");
        powerStorage = GameDataCenter.Inst.GetInt(refName, entry, tableName, "PowerStorage", 0);
        ammoGeneration = GameDataCenter.Inst.GetInt(refName, entry, tableName, "AmmoGeneration", 0);
        // Reads the same "AmmoStorage" column as the earlier line, into the same field.
        ammoStorage = GameDataCenter.Inst.GetInt(refName, entry, tableName, "AmmoStorage", 0);

        // From here each column name repeats the field name with its first letter capitalized.
        protectedCrew = GameDataCenter.Inst.GetInt(refName, entry, tableName, "ProtectedCrew", 0);
        crewRecovery = GameDataCenter.Inst.GetInt(refName, entry, tableName, "CrewRecovery", 0);
        activeRepair = GameDataCenter.Inst.GetInt(refName, entry, tableName, "ActiveRepair", 0);
        passiveRepair = GameDataCenter.Inst.GetInt(refName, entry, tableName, "PassiveRepair", 0);
        shipBattleMoralePerSec = GameDataCenter.Inst.GetInt(refName, entry, tableName, "ShipBattleMoralePerSec", 0);
        shipTravelMoralePerSec = GameDataCenter.Inst.GetInt(refName, entry, tableName, "ShipTravelMoralePerSec", 0);
        turnRatePercent = GameDataCenter.Inst.GetInt(refName, entry, tableName, "TurnRatePercent", 0);
        shipCruisingSpeed = GameDataCenter.Inst.GetInt(refName, entry, tableName, "ShipCruisingSpeed", 0);
        maneuveringThrustPercent = GameDataCenter.Inst.GetInt(refName, entry, tableName, "ManeuveringThrustPercent", 0);
        shipAccuracy = GameDataCenter.Inst.GetInt(refName, entry, tableName, "ShipAccuracy", 0);
        partWeaponsReloadTime = GameDataCenter.Inst.GetInt(refName, entry, tableName, "PartWeaponsReloadTime", 0);
        rangeBonus = GameDataCenter.Inst.GetInt(refName, entry, tableName, "RangeBonus", 0);
        materialGeneration = GameDataCenter.Inst.GetInt(refName, entry, tableName, "MaterialGeneration", 0);
        materialStorage = GameDataCenter.Inst.GetInt(refName, entry, tableName, "MaterialStorage", 0);
        fuelGeneration = GameDataCenter.Inst.GetInt(refName, entry, tableName, "FuelGeneration", 0);
        fuelStorage = GameDataCenter.Inst.GetInt(refName, entry, tableName, "FuelStorage", 0);
        boardingDamage = GameDataCenter.Inst.GetInt(refName, entry, tableName, "BoardingDamage", 0);
        boardingDefense = GameDataCenter.Inst.GetInt(refName, entry, tableName, "BoardingDefense", 0);
        boardingRange = GameDataCenter.Inst.GetInt(refName, entry, tableName, "BoardingRange", 0);
        manaWeaponDamage = GameDataCenter.Inst.GetInt(refName, entry, tableName, "ManaWeaponDamage", 0);
        // The last column read; new command stats need a field, a property and a read line here to
        // be filled.
        weaponExplosiveRadius = GameDataCenter.Inst.GetInt(refName, entry, tableName, "WeaponExplosiveRadius", 0);
    }
}
