/*
 * Stores a power plant part's stats as a serializable record: power storage, explosion damage,
 * blast radius, falloff factor, repair team and integrity regeneration. The base constructor runs
 * first, and then each stat is read from GameDataCenter by column name using the same refName,
 * entry and table. Every property stays writable after loading.
 */
using System;
using Databox;

[Serializable]
public class PowerPlantPartData : BasePartData
{
    private int powerStorage;
    private int explosionDamage;
    private int blastRadius;
    private float fallOffFactor;
    private int repairTeam;
    private int integrityRegenerationPerSecond;

    public int PowerStorage { get { return powerStorage; } set { powerStorage = value; } }
    public int ExplosionDamage { get { return explosionDamage; } set { explosionDamage = value; } }
    public int BlastRadius { get { return blastRadius; } set { blastRadius = value; } }
    public float FallOffFactor { get { return fallOffFactor; } set { fallOffFactor = value; } }
    public int RepairTeam { get { return repairTeam; } set { repairTeam = value; } }
    public int IntegrityRegenerationPerSecond { get { return integrityRegenerationPerSecond; } set { integrityRegenerationPerSecond = value; } }

    /// <summary>
    /// Each value is looked up under the quoted column name, so these key strings must match the
    /// table. ExplosionDamage, BlastRadius and FallOffFactor use the same keys here as in the other
    /// part records.
    /// </summary>
    public PowerPlantPartData(string refName, string entry, string tableName) : base(refName, entry, tableName)
    {
        powerStorage = GameDataCenter.Inst.GetInt(refName, entry, tableName, "PowerStorage");
        explosionDamage = GameDataCenter.Inst.GetInt(refName, entry, tableName, "ExplosionDamage");
        blastRadius = GameDataCenter.Inst.GetInt(refName, entry, tableName, "BlastRadius");
        fallOffFactor = GameDataCenter.Inst.GetFloat(refName, entry, tableName, "FallOffFactor");
        repairTeam = GameDataCenter.Inst.GetInt(refName, entry, tableName, "RepairTeam");
        integrityRegenerationPerSecond = GameDataCenter.Inst.GetInt(refName, entry, tableName, "IntegrityRegenerationPerSecond");
    }
}
