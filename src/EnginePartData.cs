/*
 * Extends the base part data with engine stats, read from the same table row once the base
 * constructor has filled the shared fields. It holds thrust and turning values, explosion values
 * (damage, blast radius, falloff) and drive timing and scaling factors. Integer columns default to
 * 0; float columns are read with no default argument passed.
 */
using UnityEngine;

[System.Serializable]
public class EnginePartData : BasePartData
{
    //From google refinery
    int propulsion;
    int torque;
    int maneuverPropulsion;
    /// <summary>
    /// Explosion damage, blast radius and falloff are kept together as one group of values.
    /// </summary>
    int explosionDamage;
    int blastRadius;
    float fallOffFactor;
    float driveReadyingTime;
    float drivePrimingTime;
    float accelerationFactor;
    float maxCruisingDriveFactor;

    public int Propulsion { get { return propulsion; } set { propulsion = value; } }
    public int Torque { get { return torque; } set { torque = value; } }
    public int ManeuverPropulsion { get { return maneuverPropulsion; } set { maneuverPropulsion = value; } }
    public int ExplosionDamage { get { return explosionDamage; } set { explosionDamage = value; } }
    public int BlastRadius { get { return blastRadius; } set { blastRadius = value; } }
    public float FallOffFactor { get { return fallOffFactor; } set { fallOffFactor = value; } }
    public float DriveReadyingTime { get { return driveReadyingTime; } set { driveReadyingTime = value; } }
    public float DrivePrimingTime { get { return drivePrimingTime; } set { drivePrimingTime = value; } }
    public float AccelerationFactor { get { return accelerationFactor; } set { accelerationFactor = value; } }
    public float MaxCruisingDriveFactor { get { return maxCruisingDriveFactor; } set { maxCruisingDriveFactor = value; } }

    public EnginePartData(string refName, string entry, string tableName) : base(refName, entry, tableName)
    {
        // Each column shares its name with the field it fills.
        propulsion = GameDataCenter.Inst.GetInt(refName, entry, tableName, "Propulsion", 0);
        torque = GameDataCenter.Inst.GetInt(refName, entry, tableName, "Torque", 0);
        maneuverPropulsion = GameDataCenter.Inst.GetInt(refName, entry, tableName, "ManeuverPropulsion", 0);
        explosionDamage = GameDataCenter.Inst.GetInt(refName, entry, tableName, "ExplosionDamage", 0);
        blastRadius = GameDataCenter.Inst.GetInt(refName, entry, tableName, "BlastRadius", 0);
        // Float columns go through GetFloat, which takes no default value here.
        fallOffFactor = GameDataCenter.Inst.GetFloat(refName, entry, tableName, "FallOffFactor");
        driveReadyingTime = GameDataCenter.Inst.GetFloat(refName, entry, tableName, "DriveReadyingTime");
        drivePrimingTime =  GameDataCenter.Inst.GetFloat(refName, entry, tableName, "DrivePrimingTime");
        accelerationFactor = GameDataCenter.Inst.GetFloat(refName, entry, tableName, "AccelerationFactor");
        maxCruisingDriveFactor = GameDataCenter.Inst.GetFloat(refName, entry, tableName, "MaxCruisingDriveFactor");
    }
}
