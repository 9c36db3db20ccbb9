/*
 * Stores a fighter bay's stats as a serializable record. It holds the fighter ID and count, range,
 * training time and per-second supply, ammo and power cost, explosion stats, and deploy and return
 * sound names. The constructor fills every field from GameDataCenter after the base constructor.
 */
using System;
using Databox;

[Serializable]
public class RiderBayPartData : BasePartData
{
    private int explosionDamage;
    private int blastRadius;
    private float fallOffFactor;
    /// <summary>
    /// The fighter ID and both sound names are kept as strings and read with GetString.
    /// </summary>
    private string fighterID;
    private int fighterAmount;
    private int range;
    /// <summary>
    /// Training time and falloff factor are the only floats. The three per-second training costs
    /// are integers.
    /// </summary>
    private float trainingTime;
    private int trainingSupplyPerSecond;
    private int trainingAmmoPerSecond;
    private int trainingPowerPerSecond;
    private string deploySound;
    private string returnSound;

    public int ExplosionDamage { get { return explosionDamage; } set { explosionDamage = value; } }
    public int BlastRadius { get { return blastRadius; } set { blastRadius = value; } }
    public float FallOffFactor { get { return fallOffFactor; } set { fallOffFactor = value; } }
    public string FighterID { get { return fighterID; } set { fighterID = value; } }
    public int FighterAmount { get { return fighterAmount; } set { fighterAmount = value; } }
    public int Range { get { return range; } set { range = value; } }
    public float TrainingTime { get { return trainingTime; } set { trainingTime = value; } }
    public int TrainingSupplyPerSecond { get { return trainingSupplyPerSecond; } set { trainingSupplyPerSecond = value; } }
    public int TrainingAmmoPerSecond { get { return trainingAmmoPerSecond; } set { trainingAmmoPerSecond = value; } }
    public int TrainingPowerPerSecond { get { return trainingPowerPerSecond; } set { trainingPowerPerSecond = value; } }
    public string DeploySound { get { return deploySound; } set { deploySound = value; } }
    public string ReturnSound { get { return returnSound; } set { returnSound = value; } }

    /// <summary>
    /// The training values are read before the explosion values. Each call here assigns only its
    /// own field, so the order does not change the loaded values.
    /// </summary>
    public RiderBayPartData(string refName, string entry, string tableName) : base(refName, entry, tableName)
    {
        fighterID = GameDataCenter.Inst.GetString(refName, entry, tableName, "FighterID");
        fighterAmount = GameDataCenter.Inst.GetInt(refName, entry, tableName, "FighterAmount");
        range = GameDataCenter.Inst.GetInt(refName, entry, tableName, "Range");
        trainingTime = GameDataCenter.Inst.GetFloat(refName, entry, tableName, "TrainingTime");
        trainingSupplyPerSecond = GameDataCenter.Inst.GetInt(refName, entry, tableName, "TrainingSupplyPerSecond");
        trainingAmmoPerSecond = GameDataCenter.Inst.GetInt(refName, entry, tableName, "TrainingAmmoPerSecond");
        trainingPowerPerSecond = GameDataCenter.Inst.GetInt(refName, entry, tableName, "TrainingPowerPerSecond");
        // The explosion trio uses the same ExplosionDamage, BlastRadius and FallOffFactor keys as
        // the other part records.
        explosionDamage = GameDataCenter.Inst.GetInt(refName, entry, tableName, "ExplosionDamage");
        blastRadius = GameDataCenter.Inst.GetInt(refName, entry, tableName, "BlastRadius");
        fallOffFactor = GameDataCenter.Inst.GetFloat(refName, entry, tableName, "FallOffFactor");
        deploySound = GameDataCenter.Inst.GetString(refName, entry, tableName, "DeploySound");
        returnSound = GameDataCenter.Inst.GetString(refName, entry, tableName, "ReturnSound");
    }
}
