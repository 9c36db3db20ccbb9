/*
 * Reads per-projectile stats from the "projectile" database's "ProjectilesData" table for the rest
 * of the game, through a static instance. Awake registers that instance and loads the database, so
 * every getter depends on that having run and on GameDataCenter.Inst already existing. Each getter
 * takes an entry ID from the table's entry list. It passes that ID, with a fixed column name, to
 * the GameDataCenter reader of the matching type. IsMissileATorpedo is built on the turn-rate
 * getter, and the ID list is kept as an array after it is first requested.
 */
using System.Linq;
using UnityEngine;

public class ProjectilesDataManager : MonoBehaviour
{
    //Static Inst
    public static ProjectilesDataManager Inst;

    // A ship's pool is full once every networked slot holds a live projectile.
    public const int MAX_PROJECTILE_PER_SHIP = PVPProjectiles.PVP_PROJECTILE_CAPACITY_PER_POOL;

    //---Database---
    //Ref Name
    private readonly string refName = "projectile";

    //Table Name
    private string tableName = "ProjectilesData";

    //Value Name
    private string prefabIDValueName = "PrefabID";

    /// <summary>
    /// Like every ...ValueName field in this class, this string is the column key sent to
    /// GameDataCenter along with an entry ID. Changing the string without renaming the table column
    /// means that column is no longer the one read.
    /// </summary>
    private string projectileTypesValueName = "ProjectileTypes";

    private string nameValueName = "Name";

    private string hitpointValueName = "Hitpoint";

    private string massValueName = "Mass";

    private string aerodynamicValueName = "Aerodynamic";

    private string propulsionValueName = "Propulsion";

    /// <summary>
    /// The column read is "Damage" whatever the field's spelling, and GetDamageByID is the only
    /// reader of this field.
    /// </summary>
    private string pamageValueName = "Damage";

    private string blastRadiusValueName = "BlastRadius";

    private string falloffFactorValueName = "FalloffFactor";

    private string destroyTimeValueName = "DestroyTime";

    private string isIgnoreCollideValueName = "IsIgnoreCollide";

    private string turnRateValueName = "TurnRate";

    private string manoeuvringThrustValueName = "ManoeuvringThrust";

    private string sensorRangeValueName = "SensorRange";

    private string sensorArcValueName = "SensorArc";

    private string spawnSoundValueName = "SpawnSound";

    private string explodeSoundValueName = "ExplodeSound";

    private string impactSoundTypesValueName = "ImpactSoundTypes";

    private string damageResistanceValueName = "DamageResistance";

    private string shieldCapacityValueName = "ShieldCapacity";

    private string rechargeRateValueName = "RechargeRate";

    private string piercingValueName = "Piercing";

    private string explosiveOnDestroyedValueName = "ExplosiveOnDestroyed";

    private string crewDamageValueName = "CrewDamage";

    private string trackingPropulsionValueName = "TrackingPropulsion";

    private string trackingTurnRateValueName = "TrackingTurnRate";

    private string trackingManoeuvringValueName = "TrackingManoeuvring";

    private string deployTimeValueName = "DeployTime";

    private string detonationTimeValueName = "DetonationTime";

    private string armorPiercingValueName = "ArmorPiercing";

    private string armedRadiusValueName = "ArmedRadius";

    private string trackingTypeValueName = "TrackingType";

    private string targetableValueName = "Targetable";

    private string startingDamageValueName = "StartingDamage";

    private string timeToFullDamageValueName = "TimeToFullDamage";

    /// <summary>
    /// Cached copy of the entry IDs. It stays null until GetProjectileIDArray first runs, and this
    /// class never resets it.
    /// </summary>
    private string[] projectileIDArray;

    private void Awake()
    {
        // A plain static assignment: if a second instance awakes, it replaces the first as Inst.
        Inst = this;
        // Must run before any getter is used, because none of the getters load the database
        // themselves.
        GameDataCenter.Inst.Load(refName);
    }

    public System.Collections.Generic.ICollection<string> GetProjectileIDList()
    {
        // Queries GameDataCenter on every call, whereas GetProjectileIDArray queries once and then
        // reuses the result.
        return GameDataCenter.Inst.GetEntryList(refName, tableName);
    }

    public string[] GetProjectileIDArray()
    {
        // The first call copies the ID collection with LINQ ToArray, and every later call returns
        // that same array instance. Callers should not write into it, and IDs added to the table
        // after the first call do not appear.
        if (projectileIDArray == null)
        {
            projectileIDArray =
                GetProjectileIDList().ToArray();
        }

        return projectileIDArray;
    }

    public int GetPrefabIDByID(string projectileid)
    {
        // Each int getter in this class passes 0 as the final argument of GetInt. The float and
        // bool getters pass no such argument.
        return GameDataCenter.Inst.GetInt(refName, projectileid, tableName, prefabIDValueName, 0);
    }

    public ProjectileTypes GetProjectileTypesByID(string projectileid)
    {
        return GameDataCenter.Inst.GetProjectileTypes(refName, projectileid, tableName, projectileTypesValueName);
    }

    public string GetNameByID(string projectileid)
    {
        // Returns the stored Name text as is, without passing it through LocalizationManager, and
        // passes an empty string as the final argument.
        return GameDataCenter.Inst.GetString(refName, projectileid, tableName, nameValueName, "");
    }

    public int GetHitpointByID(string projectileid)
    {
        return GameDataCenter.Inst.GetInt(refName, projectileid, tableName, hitpointValueName, 0);
    }

    public int GetMassByID(string projectileid)
    {
        return GameDataCenter.Inst.GetInt(refName, projectileid, tableName, massValueName, 0);
    }

    public int GetAerodynamicByID(string projectileid)
    {
        return GameDataCenter.Inst.GetInt(refName, projectileid, tableName, aerodynamicValueName, 0);
    }

    public int GetPropulsionByID(string projectileid)
    {
        return GameDataCenter.Inst.GetInt(refName, projectileid, tableName, propulsionValueName, 0);
    }

    public int GetDamageByID(string projectileid)
    {
        return GameDataCenter.Inst.GetInt(refName, projectileid, tableName, pamageValueName, 0);
    }

    public int GetBlastRadiusByID(string projectileid)
    {
        return GameDataCenter.Inst.GetInt(refName, projectileid, tableName, blastRadiusValueName, 0);
    }

    public float GetFalloffFactorByID(string projectileid)
    {
        // The float columns are falloff, destroy, deploy, detonation and time-to-full-damage, and
        // all of them are read with GetFloat and no extra argument.
        return GameDataCenter.Inst.GetFloat(refName, projectileid, tableName, falloffFactorValueName);
    }

    public float GetDestroyTimeByID(string projectileid)
    {
        return GameDataCenter.Inst.GetFloat(refName, projectileid, tableName, destroyTimeValueName);
    }

    public bool GetIsIgnoreCollideByID(string projectileid)
    {
        // The bool columns are ignore-collide, piercing, explosive-on-destroyed and targetable,
        // and all of them are read with GetBool and no extra argument.
        return GameDataCenter.Inst.GetBool(refName, projectileid, tableName, isIgnoreCollideValueName);
    }

    public int GetTurnRateByID(string projectileid)
    {
        return GameDataCenter.Inst.GetInt(refName, projectileid, tableName, turnRateValueName, 0);
    }

    public int GetManoeuvringThrustByID(string projectileid)
    {
        return GameDataCenter.Inst.GetInt(refName, projectileid, tableName, manoeuvringThrustValueName, 0);
    }

    public int GetSensorRangeByID(string projectileid)
    {
        return GameDataCenter.Inst.GetInt(refName, projectileid, tableName, sensorRangeValueName, 0);
    }

    public int GetSensorArcByID(string projectileid)
    {
        return GameDataCenter.Inst.GetInt(refName, projectileid, tableName, sensorArcValueName, 0);
    }

    public System.Collections.Generic.List<string> GetSpawnSoundByID(string projectileid)
    {
        // Sound columns are read as a list of strings with GetStringList, so one projectile can
        // name several spawn sounds.
        return GameDataCenter.Inst.GetStringList(refName, projectileid.ToString(), tableName, spawnSoundValueName);
    }

    public System.Collections.Generic.List<string> GetExplodeSoundByID(string projectileid)
    {
        return GameDataCenter.Inst.GetStringList(refName, projectileid.ToString(), tableName, explodeSoundValueName);
    }

    public GenericProjectile.ImpactSoundTypes GetImpactSoundTypesByID(string projectileid)
    {
        // Uses a GameDataCenter reader that returns the GenericProjectile.ImpactSoundTypes enum
        // instead of a raw int.
        return GameDataCenter.Inst.GetImpactSoundTypes(refName, projectileid, tableName, impactSoundTypesValueName);
    }

    public int GetDamageResistanceByID(string projectileid)
    {
        return GameDataCenter.Inst.GetInt(refName, projectileid, tableName, damageResistanceValueName, 0);
    }

    public int GetShieldCapacityByID(string projectileid)
    {
        return GameDataCenter.Inst.GetInt(refName, projectileid, tableName, shieldCapacityValueName, 0);
    }

    public int GetRechargeRateByID(string projectileid)
    {
        return GameDataCenter.Inst.GetInt(refName, projectileid, tableName, rechargeRateValueName, 0);
    }

    public bool GetPiercingByID(string projectileid)
    {
        return GameDataCenter.Inst.GetBool(refName, projectileid, tableName, piercingValueName);
    }

    public bool GetExplosiveOnDestroyedByID(string projectileid)
    {
        return GameDataCenter.Inst.GetBool(refName, projectileid, tableName, explosiveOnDestroyedValueName);
    }

    public int GetCrewDamageByID(string projectileid)
    {
        return GameDataCenter.Inst.GetInt(refName, projectileid, tableName, crewDamageValueName, 0);
    }

    public int GetTrackingPropulsionByID(string projectileid)
    {
        return GameDataCenter.Inst.GetInt(refName, projectileid, tableName, trackingPropulsionValueName, 0);
    }

    public int GetTrackingTurnRateByID(string projectileid)
    {
        return GameDataCenter.Inst.GetInt(refName, projectileid, tableName, trackingTurnRateValueName, 0);
    }

    public int GetTrackingManoeuvringByID(string projectileid)
    {
        return GameDataCenter.Inst.GetInt(refName, projectileid, tableName, trackingManoeuvringValueName, 0);
    }

    public float GetDeployTimeByID(string projectileid)
    {
        return GameDataCenter.Inst.GetFloat(refName, projectileid, tableName, deployTimeValueName);
    }

    public float GetDetonationTimeByID(string projectileid)
    {
        return GameDataCenter.Inst.GetFloat(refName, projectileid, tableName, detonationTimeValueName);
    }

    public int GetArmorPiercingByID(string projectileid)
    {
        return GameDataCenter.Inst.GetInt(refName, projectileid, tableName, armorPiercingValueName, 0);
    }

    public int GetArmedRadiusByID(string projectileid)
    {
        return GameDataCenter.Inst.GetInt(refName, projectileid, tableName, armedRadiusValueName, 0);
    }

    public int GetTrackingTypeByID(string projectileid)
    {
        // TrackingType comes back as a plain int rather than an enum, so callers must interpret
        // the number themselves.
        return GameDataCenter.Inst.GetInt(refName, projectileid, tableName, trackingTypeValueName, 0);
    }

    public bool GetTargetableByID(string projectileid)
    {
        return GameDataCenter.Inst.GetBool(refName, projectileid, tableName, targetableValueName);
    }

    public int GetStartingDamageByID(string projectileid)
    {
        // StartingDamage, TimeToFullDamage and Damage are each read separately, and this class
        // never combines them.
        return GameDataCenter.Inst.GetInt(refName, projectileid, tableName, startingDamageValueName, 0);
    }

    public float GetTimeToFullDamageByID(string projectileid)
    {
        return GameDataCenter.Inst.GetFloat(refName, projectileid, tableName, timeToFullDamageValueName);
    }

    public bool IsMissileATorpedo(string projectileid)
    {
        // An entry counts as a torpedo exactly when its TurnRate reads as 0. TurnRate 0 gives
        // true, while 45, or any other nonzero value including a negative one, gives false.
        return GetTurnRateByID(projectileid) == 0;
    }
}
