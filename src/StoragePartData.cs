/*
 * Stores a storage part's stats as a serializable record. It covers supply, ammo, power and
 * material storage, supply and ammo generation, cargo space, crew capacity and regeneration,
 * maximum morale, protected crew, boarding defense, explosion stats, integrity regeneration and
 * repair team. The constructor loads each field from GameDataCenter by column name after the base
 * constructor runs.
 */
using System;
using Databox;

[Serializable]
public class StoragePartData : BasePartData
{
    private int supplyStorage;
    private int supplyGeneration;
    private int ammoStorage;
    private int powerStorage;
    private int ammoGeneration;
    private int explosionDamage;
    private int blastRadius;
    private float fallOffFactor;
    private int cargoSpace;
    private int crewCapacity;
    /// <summary>
    /// Crew regeneration and falloff factor are the only float fields. All other stats are
    /// integers.
    /// </summary>
    private float crewRegenerate;
    private int materialStorage;
    private int maximumMorale;
    private int protectedCrew;
    private int boardingDefense;
    private int integrityRegenerationPerSecond;
    private int repairTeam;

    /// <summary>
    /// Every property is read-write, so loaded values can be replaced after construction.
    /// </summary>
    public int SupplyStorage { get { return supplyStorage; } set { supplyStorage = value; } }
    public int SupplyGeneration { get { return supplyGeneration; } set { supplyGeneration = value; } }
    public int AmmoStorage { get { return ammoStorage; } set { ammoStorage = value; } }
    public int PowerStorage { get { return powerStorage; } set { powerStorage = value; } }
    public int AmmoGeneration { get { return ammoGeneration; } set { ammoGeneration = value; } }
    public int ExplosionDamage { get { return explosionDamage; } set { explosionDamage = value; } }
    public int BlastRadius { get { return blastRadius; } set { blastRadius = value; } }
    public float FallOffFactor { get { return fallOffFactor; } set { fallOffFactor = value; } }
    public int CargoSpace { get { return cargoSpace; } set { cargoSpace = value; } }
    public int CrewCapacity { get { return crewCapacity; } set { crewCapacity = value; } }
    public float CrewRegenerate { get { return crewRegenerate; } set { crewRegenerate = value; } }
    public int MaterialStorage { get { return materialStorage; } set { materialStorage = value; } }
    public int MaximumMorale { get { return maximumMorale; } set { maximumMorale = value; } }
    public int ProtectedCrew { get { return protectedCrew; } set { protectedCrew = value; } }
    public int BoardingDefense { get { return boardingDefense; } set { boardingDefense = value; } }
    public int IntegrityRegenerationPerSecond { get { return integrityRegenerationPerSecond; } set { integrityRegenerationPerSecond = value; } }
    public int RepairTeam { get { return repairTeam; } set { repairTeam = value; } }


    /// <summary>
    /// Fields are read in an order that differs from their declaration, with material storage
    /// second. Each call assigns only its own field, so the order does not affect the result.
    /// </summary>
    public StoragePartData(string refName, string entry, string tableName) : base(refName, entry, tableName)
    {
        supplyStorage = GameDataCenter.Inst.GetInt(refName, entry, tableName, "SupplyStorage");
        materialStorage = GameDataCenter.Inst.GetInt(refName, entry, tableName, "MaterialStorage");
        supplyGeneration = GameDataCenter.Inst.GetInt(refName, entry, tableName, "SupplyGeneration");
        ammoStorage = GameDataCenter.Inst.GetInt(refName, entry, tableName, "AmmoStorage");
        // PowerStorage, ExplosionDamage, BlastRadius, FallOffFactor,
        // IntegrityRegenerationPerSecond and RepairTeam use the same column keys as
        // PowerPlantPartData, so both read the same headers.
        powerStorage = GameDataCenter.Inst.GetInt(refName, entry, tableName, "PowerStorage");
        ammoGeneration = GameDataCenter.Inst.GetInt(refName, entry, tableName, "AmmoGeneration");
        explosionDamage = GameDataCenter.Inst.GetInt(refName, entry, tableName, "ExplosionDamage");
        blastRadius = GameDataCenter.Inst.GetInt(refName, entry, tableName, "BlastRadius");
        fallOffFactor = GameDataCenter.Inst.GetFloat(refName, entry, tableName, "FallOffFactor");
        // CargoSpace uses the same key as ProtectionPartData.
        cargoSpace = GameDataCenter.Inst.GetInt(refName, entry, tableName, "CargoSpace");
        crewCapacity = GameDataCenter.Inst.GetInt(refName, entry, tableName, "CrewCapacity");
        crewRegenerate = GameDataCenter.Inst.GetFloat(refName, entry, tableName, "CrewRegenerate");
        maximumMorale = GameDataCenter.Inst.GetInt(refName, entry, tableName, "MaximumMorale");
        protectedCrew = GameDataCenter.Inst.GetInt(refName, entry, tableName, "ProtectedCrew");
        boardingDefense = GameDataCenter.Inst.GetInt(refName, entry, tableName, "BoardingDefense");
        integrityRegenerationPerSecond = GameDataCenter.Inst.GetInt(refName, entry, tableName, "IntegrityRegenerationPerSecond");
        repairTeam = GameDataCenter.Inst.GetInt(refName, entry, tableName, "RepairTeam");
    }
}
