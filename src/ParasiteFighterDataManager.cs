/*
 * Gives typed read access to fighter rows in the FightersData table of the fighter data set held
 * by GameDataCenter. Awake publishes the static Inst and loads the set. Every getter passes the
 * fighter id through unchanged as the row key and picks a column name from the fields below. It
 * calls GetInt, GetFloat, GetBool, GetString or GetProjectileTypes to match that column's type.
 * The entry keys can also be cached as an array for repeated indexed access.
 */
using Fusion;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using UnityEngine;


public class ParasiteFighterDataManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so callers need this component to have woken first. GameDataCenter.Inst
    /// must already exist when Awake runs, because Awake calls into it directly.
    /// </summary>
    public static ParasiteFighterDataManager Inst;
    readonly string refName = "fighter";
    string tableName = "FightersData";

    /// <summary>
    /// Column names in FightersData. Each must match the header in the data set exactly, because
    /// the getters pass them through unchanged.
    /// </summary>
    string fighterIDValueName = "FighterID";
    string prefabIDValueName = "PrefabID";
    string projectileTypesValueName = "ProjectileTypes";
    string projectileIDValueName = "ProjectileID";
    string nameValueName = "Name";
    string hitpointValueName = "Hitpoint";
    string integrityRegenerationPerSecondValueName = "IntegrityRegenerationPerSecond";
    string returnRangeValueName = "ReturnRange";
    string massValueName = "Mass";
    string aerodynamicValueName = "Aerodynamic";
    string propulsionValueName = "Propulsion";
    string torqueValueName = "Torque";
    string manoeuvringThrustValueName = "ManoeuvringThrust";
    string isIgnoreCollideValueName = "IsIgnoreCollide";
    string aiTypeValueName = "AIType";
    string weaponDirectionValueName = "WeaponDirection";
    string weaponRangeValueName = "WeaponRange";
    string firingArcValueName = "FiringArc";
    string isNullifyableValueName = "IsNullifyable";
    string cooldownBetweenVolleyValueName = "CooldownBetweenVolley";
    string shotPerVolleyValueName = "ShotPerVolley";
    string projectilePerShotValueName = "ProjectilePerShot";
    string cooldownBetweenShotValueName = "CooldownBetweenShot";
    string ammoPerVolleyValueName = "AmmoPerVolley";
    string ammoStorageValueName = "AmmoStorage";
    string spawnSoundValueName = "SpawnSound";
    string despawnSoundValueName = "DespawnSound";
    string actionSoundValueName = "ActionSound";
    string bulletSpreadValueName = "BulletSpread";
    string damageResistanceValueName = "DamageResistance";
    string shieldCapacityValueName = "ShieldCapacity";
    string rechargeRateValueName = "RechargeRate";


    /// <summary>
    /// Lazily built copy of the entry keys; null means it has not been built yet.
    /// </summary>
    private string[] parasiteFighterIDArray = null;

    void Awake()
    {
        Inst = this;
        GameDataCenter.Inst.Load(refName);
    }

    public System.Collections.Generic.ICollection<string> GetParasiteFighterIDList()
    {
        return GameDataCenter.Inst.GetEntryList(refName, tableName);
    }
    /// <summary>
    /// Builds the array from the entry list on the first call and returns that same array
    /// afterwards. Rows added to the table later do not appear in it. A caller that writes into the
    /// returned array changes it for every other caller.
    /// </summary>
    public string[] GetParasiteFighterIDArray()
    {
        if (parasiteFighterIDArray == null)
        {
            parasiteFighterIDArray = GetParasiteFighterIDList().ToArray();
        }
        return parasiteFighterIDArray;
    }

    /// <summary>
    /// Returns the same entry list as GetParasiteFighterIDList, read fresh on every call with no
    /// caching.
    /// </summary>
    public System.Collections.Generic.ICollection<string> GetfighterIdList()
    {
        return GameDataCenter.Inst.GetEntryList(refName, tableName);
    }

    /// <summary>
    /// Reads the FighterID column of the row instead of echoing fighterId back, so the result comes
    /// from the row's own data.
    /// </summary>
    public string GetFighterIDByID(string fighterId)
    {
        return GameDataCenter.Inst.GetString(refName, fighterId, tableName, fighterIDValueName);
    }
    public int GetPrefabIDByID(string fighterId)
    {
        return GameDataCenter.Inst.GetInt(refName, fighterId, tableName, prefabIDValueName);
    }
    /// <summary>
    /// Reads the cell through GameDataCenter's ProjectileTypes reader rather than as a plain
    /// string.
    /// </summary>
    public ProjectileTypes GetProjectileTypesByID(string fighterId)
    {
        return GameDataCenter.Inst.GetProjectileTypes(refName, fighterId, tableName, projectileTypesValueName);
    }
    public string GetProjectileIDByID(string fighterId)
    {
        return GameDataCenter.Inst.GetString(refName, fighterId, tableName, projectileIDValueName);
    }
    public string GetNameByID(string fighterId)
    {
        return GameDataCenter.Inst.GetString(refName, fighterId, tableName, nameValueName);
    }
    public int GetHitpointByID(string fighterId)
    {
        return GameDataCenter.Inst.GetInt(refName, fighterId, tableName, hitpointValueName);
    }
    public int GetIntegrityRegenerationPerSecondByID(string fighterId)
    {
        return GameDataCenter.Inst.GetInt(refName, fighterId, tableName, integrityRegenerationPerSecondValueName);
    }
    public int GetReturnRangeByID(string fighterId)
    {
        return GameDataCenter.Inst.GetInt(refName, fighterId, tableName, returnRangeValueName);
    }
    public int GetMassByID(string fighterId)
    {
        return GameDataCenter.Inst.GetInt(refName, fighterId, tableName, massValueName);
    }
    public int GetAerodynamicByID(string fighterId)
    {
        return GameDataCenter.Inst.GetInt(refName, fighterId, tableName, aerodynamicValueName);
    }
    public int GetPropulsionByID(string fighterId)
    {
        return GameDataCenter.Inst.GetInt(refName, fighterId, tableName, propulsionValueName);
    }
    public int GetTorqueByID(string fighterId)
    {
        return GameDataCenter.Inst.GetInt(refName, fighterId, tableName, torqueValueName);
    }
    public int GetManoeuvringThrustByID(string fighterId)
    {
        return GameDataCenter.Inst.GetInt(refName, fighterId, tableName, manoeuvringThrustValueName);
    }
    /// <summary>
    /// Read through GetBool; GameDataCenter decides which stored text counts as true.
    /// </summary>
    public bool GetIsIgnoreCollideByID(string fighterId)
    {
        return GameDataCenter.Inst.GetBool(refName, fighterId, tableName, isIgnoreCollideValueName);
    }
    public string GetAITypeByID(string fighterId)
    {
        return GameDataCenter.Inst.GetString(refName, fighterId, tableName, aiTypeValueName);
    }
    public int GetWeaponDirectionByID(string fighterId)
    {
        return GameDataCenter.Inst.GetInt(refName, fighterId, tableName, weaponDirectionValueName);
    }
    public int GetWeaponRangeByID(string fighterId)
    {
        return GameDataCenter.Inst.GetInt(refName, fighterId, tableName, weaponRangeValueName);
    }
    public int GetFiringArcByID(string fighterId)
    {
        return GameDataCenter.Inst.GetInt(refName, fighterId, tableName, firingArcValueName);
    }
    public bool GetIsNullifyableByID(string fighterId)
    {
        return GameDataCenter.Inst.GetBool(refName, fighterId, tableName, isNullifyableValueName);
    }
    /// <summary>
    /// The two cooldown columns are the only ones this class reads as float; every other numeric
    /// column goes through GetInt.
    /// </summary>
    public float GetCooldownBetweenVolleyByID(string fighterId)
    {
        return GameDataCenter.Inst.GetFloat(refName, fighterId, tableName, cooldownBetweenVolleyValueName);
    }
    /// <summary>
    /// ShotPerVolley, ProjectilePerShot and CooldownBetweenShot are returned raw. A row with 3
    /// shots of 2 projectiles gives 3 and 2 here, and any product such as 6 projectiles per volley
    /// is left to the caller.
    /// </summary>
    public int GetShotPerVolleyByID(string fighterId)
    {
        return GameDataCenter.Inst.GetInt(refName, fighterId, tableName, shotPerVolleyValueName);
    }
    public int GetProjectilePerShotByID(string fighterId)
    {
        return GameDataCenter.Inst.GetInt(refName, fighterId, tableName, projectilePerShotValueName);
    }
    public float GetCooldownBetweenShotByID(string fighterId)
    {
        return GameDataCenter.Inst.GetFloat(refName, fighterId, tableName, cooldownBetweenShotValueName);
    }
    /// <summary>
    /// AmmoPerVolley and AmmoStorage are read independently, and this class does no arithmetic
    /// between them.
    /// </summary>
    public int GetAmmoPerVolleyByID(string fighterId)
    {
        return GameDataCenter.Inst.GetInt(refName, fighterId, tableName, ammoPerVolleyValueName);
    }
    public int GetAmmoStorageByID(string fighterId)
    {
        return GameDataCenter.Inst.GetInt(refName, fighterId, tableName, ammoStorageValueName);
    }
    /// <summary>
    /// The sound columns return stored names as strings; no audio asset is loaded here.
    /// </summary>
    public string GetSpawnSoundByID(string fighterId)
    {
        return GameDataCenter.Inst.GetString(refName, fighterId, tableName, spawnSoundValueName);
    }
    public string GetDespawnSoundByID(string fighterId)
    {
        return GameDataCenter.Inst.GetString(refName, fighterId, tableName, despawnSoundValueName);
    }
    public string GetActionSoundByID(string fighterId)
    {
        return GameDataCenter.Inst.GetString(refName, fighterId, tableName, actionSoundValueName);
    }
    /// <summary>
    /// BulletSpread is read as a bool flag, not as an amount.
    /// </summary>
    public bool GetBulletSpreadByID(string fighterId)
    {
        return GameDataCenter.Inst.GetBool(refName, fighterId, tableName, bulletSpreadValueName);
    }
    public int GetDamageResistanceByID(string fighterId)
    {
        return GameDataCenter.Inst.GetInt(refName, fighterId, tableName, damageResistanceValueName);
    }
    public int GetShieldCapacityByID(string fighterId)
    {
        return GameDataCenter.Inst.GetInt(refName, fighterId, tableName, shieldCapacityValueName);
    }
    public int GetRechargeRateByID(string fighterId)
    {
        return GameDataCenter.Inst.GetInt(refName, fighterId, tableName, rechargeRateValueName);
    }

}
