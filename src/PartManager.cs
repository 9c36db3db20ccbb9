/*
 * Turns a part type and id into configured ship part objects. GetPartData builds each part's data
 * once per id and keeps it in a dictionary for that type, using the reference name from
 * ShipPartDataManager and the type's enum name. Instantiatation gets that data and clones a prefab
 * from the serialized list for the type. CreateGenericPart then sets the fields every part shares,
 * and the caller copies the type-specific ones. Awake must run before any lookup, because it sets
 * the static Inst and creates the name array and all caches. GetPartData(string) works out the
 * type from GameItemManager's sub-type string before doing the same lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PartManager : MonoBehaviour
{
    /// <summary>
    /// Set only in Awake, so it stays null until this component has awoken. If several instances
    /// exist, the one that awoke last is the one kept.
    /// </summary>
    public static PartManager Inst;

    /// <summary>
    /// For the weapon list, the ProjectileType number of the weapon data is used as the index.
    /// Every other type uses only element 0 of its list, so a list with no entries throws when a
    /// part of that type is created.
    /// </summary>
    [SerializeField]
    private List<GenericPart> PrefabWeaponParts;

    [SerializeField]
    private List<GenericPart> PrefabEngineParts;

    [SerializeField]
    private List<GenericPart> PrefabPowerPlantParts;

    [SerializeField]
    private List<GenericPart> PrefabStorageParts;

    [SerializeField]
    private List<GenericPart> PrefabProtectionParts;

    [SerializeField]
    private List<GenericPart> PrefabUtilityParts;

    [SerializeField]
    private List<GenericPart> PrefabCommandParts;
    
    [SerializeField]
    private List<GenericPart> PrefabRiderBayParts;

    /// <summary>
    /// These caches are keyed by part id and nothing is ever removed from them. Every request for
    /// the same type and id returns the same data object, so all parts built from one id share it.
    /// </summary>
    private Dictionary<string, BasePartData> cacheWeaponPartData;
    private Dictionary<string, BasePartData> cacheEnginePartData;
    private Dictionary<string, BasePartData> cachePowerPlantPartData;
    private Dictionary<string, BasePartData> cacheStoragePartData;
    private Dictionary<string, BasePartData> cacheProtectionPartData;
    private Dictionary<string, BasePartData> cacheUtilityPartData;
    private Dictionary<string, BasePartData> cacheCommandPartData;
    private Dictionary<string, BasePartData> cacheRiderBayPartData;

    /// <summary>
    /// Enum.GetNames returns names in the order of their underlying values, and the code indexes
    /// this array with (int)type. That gives the right name only while the PartTypes values run 0,
    /// 1, 2 and so on without gaps; for example, a value of 3 must be the fourth name.
    /// </summary>
    string[] cachePartTypes;  // cache the result of the call to GetNames as it generates garbadge

    /// <summary>
    /// The dictionaries are created here rather than where they are declared, so GetPartData throws
    /// a NullReferenceException if it is called before this has run.
    /// </summary>
    void Awake()
    {
        Inst = this;
        cachePartTypes = Enum.GetNames(typeof(PartTypes));
        cacheWeaponPartData = new Dictionary<string, BasePartData>();
        cacheEnginePartData = new Dictionary<string, BasePartData>();
        cachePowerPlantPartData = new Dictionary<string, BasePartData>();
        cacheStoragePartData = new Dictionary<string, BasePartData>();
        cacheProtectionPartData = new Dictionary<string, BasePartData>();
        cacheUtilityPartData = new Dictionary<string, BasePartData>();
        cacheCommandPartData = new Dictionary<string, BasePartData>();
        cacheRiderBayPartData = new Dictionary<string, BasePartData>();
    }

    /// <summary>
    /// On a cache miss, the case builds the matching data subclass from three values: the type's
    /// reference name, the id and the type's enum name. It stores that object and returns it, and
    /// later calls with that id return the stored object. A type with no case returns null and
    /// caches nothing. A null id throws from ContainsKey.
    /// </summary>
    public BasePartData GetPartData(PartTypes type, string id)
    {
        switch (type)
        {
            case PartTypes.Command:
                if (!cacheCommandPartData.ContainsKey(id))
                {
                    // The object's constructor receives the id and the name strings only, so any
                    // per-part values it holds come from work done inside the data classes.
                    cacheCommandPartData[id] = new CommandPartData(ShipPartDataManager.Inst.GetRefName(type), id, cachePartTypes[(int)type]);
                }
                return cacheCommandPartData[id];

            case PartTypes.Engine:
                if (!cacheEnginePartData.ContainsKey(id))
                {
                    cacheEnginePartData[id] = new EnginePartData(ShipPartDataManager.Inst.GetRefName(type), id, cachePartTypes[(int)type]);
                }
                return cacheEnginePartData[id];
            case PartTypes.Storage:
                if (!cacheStoragePartData.ContainsKey(id))
                {
                    cacheStoragePartData[id] = new StoragePartData(ShipPartDataManager.Inst.GetRefName(type), id, cachePartTypes[(int)type]);
                }
                return cacheStoragePartData[id];
            case PartTypes.PowerPlant:
                if (!cachePowerPlantPartData.ContainsKey(id))
                {
                    cachePowerPlantPartData[id] = new PowerPlantPartData(ShipPartDataManager.Inst.GetRefName(type), id, cachePartTypes[(int)type]);
                }
                return cachePowerPlantPartData[id];
            case PartTypes.Protection:
                if (!cacheProtectionPartData.ContainsKey(id))
                {
                    cacheProtectionPartData[id] = new ProtectionPartData(ShipPartDataManager.Inst.GetRefName(type), id, cachePartTypes[(int)type]);
                }
                return cacheProtectionPartData[id];
            case PartTypes.Weapon:
                if (!cacheWeaponPartData.ContainsKey(id))
                {
                    cacheWeaponPartData[id] = new WeaponPartData(ShipPartDataManager.Inst.GetRefName(type), id, cachePartTypes[(int)type]);
                }
                return cacheWeaponPartData[id];
            case PartTypes.Utility:
                if (!cacheUtilityPartData.ContainsKey(id))
                {
                    cacheUtilityPartData[id] = new UtilityPartData(ShipPartDataManager.Inst.GetRefName(type), id, cachePartTypes[(int)type]);
                }
                return cacheUtilityPartData[id];
            case PartTypes.RiderBay:
                if (!cacheRiderBayPartData.ContainsKey(id))
                {
                    cacheRiderBayPartData[id] = new RiderBayPartData(ShipPartDataManager.Inst.GetRefName(type), id, cachePartTypes[(int)type]);
                }
                return cacheRiderBayPartData[id];
            default:
                return null;
        }
    }

    /// <summary>
    /// TryParse's result is not checked, so when the sub-type string does not name a PartTypes
    /// member, test keeps the default value zero. The lookup then goes ahead as whichever type has
    /// the underlying value zero.
    /// </summary>
    public BasePartData GetPartData(string id)
    {
        // This TryParse overload matches names case-sensitively, so the sub-type string must have
        // exactly the enum member's casing.
        System.Enum.TryParse(GameItemManager.Inst.GetSubTypeByID(id), out PartTypes test);
        return GetPartData(test, id);
    }

    public List<string> GetAllPartId(PartTypes type)
    {
        // ToList copies the ids into a new list, so callers can add to or remove from the result
        // without touching ShipPartDataManager's sequence.
        return ShipPartDataManager.Inst.GetAllPartId(type).ToList();
    }

    /// <summary>
    /// The data is fetched before the switch because the weapon case needs its ProjectileType to
    /// pick a prefab. Each case casts both the created object and the data to that type's own
    /// classes, so a prefab without the matching component throws InvalidCastException. A type with
    /// no case returns null without creating anything.
    /// </summary>
    public GenericPart Instantiatation(PartTypes type, string id, Transform parent)
    {
        BasePartData basePartData = GetPartData(type, id);
        switch (type)
        {
            case PartTypes.Command:
                {
                    // After the shared fields are set, every command stat is copied one by one
                    // from the cached data, so later edits to the part do not write back into the
                    // shared data object.
                    CommandPart commandPart = (CommandPart)CreateGenericPart(basePartData, PrefabCommandParts[0], parent);
                    // ToArray gives this part its own array of allowed officer types, so changing
                    // that array does not alter the cached data's collection.
                    commandPart.OfficerTypeAllow = ((CommandPartData)basePartData).OfficerType.ToArray();
                    commandPart.BaseCrewCapacity = ((CommandPartData)basePartData).CrewCapacity;
                    commandPart.AmmoStorage = ((CommandPartData)basePartData).AmmoStorage;
                    commandPart.RepairTeam = ((CommandPartData)basePartData).RepairTeam;
                    commandPart.Observation = ((CommandPartData)basePartData).Observation;
                    commandPart.BaseCrewRegenerate = ((CommandPartData)basePartData).CrewRegenerate;
                    commandPart.BasePowerStorage = ((CommandPartData)basePartData).PowerStorage;
                    commandPart.BaseAmmoGeneration = ((CommandPartData)basePartData).AmmoGeneration;
                    commandPart.ProtectedCrew = ((CommandPartData)basePartData).ProtectedCrew;
                    commandPart.CrewRecovery = ((CommandPartData)basePartData).CrewRecovery;
                    commandPart.ActiveRepair = ((CommandPartData)basePartData).ActiveRepair;
                    commandPart.PassiveRepair = ((CommandPartData)basePartData).PassiveRepair;
                    commandPart.ShipBattleMoralePerSec = ((CommandPartData)basePartData).ShipBattleMoralePerSec;
                    commandPart.ShipTravelMoralePerSec = ((CommandPartData)basePartData).ShipTravelMoralePerSec;
                    commandPart.TurnRatePercent = ((CommandPartData)basePartData).TurnRatePercent;
                    commandPart.ShipCruisingSpeed = ((CommandPartData)basePartData).ShipCruisingSpeed;
                    commandPart.ManeuveringThrustPercent = ((CommandPartData)basePartData).ManeuveringThrustPercent;
                    commandPart.ShipAccuracy = ((CommandPartData)basePartData).ShipAccuracy;
                    commandPart.PartWeaponsReloadTime = ((CommandPartData)basePartData).PartWeaponsReloadTime;
                    commandPart.RangeBonus = ((CommandPartData)basePartData).RangeBonus;
                    commandPart.MaterialGeneration = ((CommandPartData)basePartData).MaterialGeneration;
                    commandPart.MaterialStorage = ((CommandPartData)basePartData).MaterialStorage;
                    commandPart.FuelGeneration = ((CommandPartData)basePartData).FuelGeneration;
                    commandPart.FuelStorage = ((CommandPartData)basePartData).FuelStorage;
                    commandPart.BoardingDamage = ((CommandPartData)basePartData).BoardingDamage;
                    commandPart.BoardingDefense = ((CommandPartData)basePartData).BoardingDefense;
                    commandPart.BoardingRange = ((CommandPartData)basePartData).BoardingRange;
                    commandPart.ManaWeaponDamage = ((CommandPartData)basePartData).ManaWeaponDamage;
                    commandPart.WeaponExplosiveRadius = ((CommandPartData)basePartData).WeaponExplosiveRadius;
                    return commandPart;
                }

            case PartTypes.Engine:
                {
                    // Engine parts get their propulsion, torque and drive timing values, plus the
                    // explosion values used for this part.
                    EnginePart enginePart = (EnginePart)CreateGenericPart(basePartData, PrefabEngineParts[0], parent);
                    enginePart.BaseManeuverPropulsion = ((EnginePartData)basePartData).ManeuverPropulsion;
                    enginePart.BasePropulsion = ((EnginePartData)basePartData).Propulsion;
                    enginePart.BaseTorque = ((EnginePartData)basePartData).Torque;
                    enginePart.ExplosionDamage = ((EnginePartData)basePartData).ExplosionDamage;
                    enginePart.BlastRadius = ((EnginePartData)basePartData).BlastRadius;
                    enginePart.FallOffFactor = ((EnginePartData)basePartData).FallOffFactor;
                    enginePart.DriveReadyingTime = ((EnginePartData)basePartData).DriveReadyingTime;
                    enginePart.DrivePrimingTime = ((EnginePartData)basePartData).DrivePrimingTime;
                    enginePart.AccelerationFactor = ((EnginePartData)basePartData).AccelerationFactor;
                    enginePart.MaxCruisingDriveFactor = ((EnginePartData)basePartData).MaxCruisingDriveFactor;
                    return enginePart;
                }

            case PartTypes.Storage:
                {
                    // Storage parts take the storage and generation amounts, crew and morale
                    // limits, and repair and explosion values from the data.
                    StoragePart storagePart = (StoragePart)CreateGenericPart(basePartData, PrefabStorageParts[0], parent);
                    storagePart.BaseAmmoStorage = ((StoragePartData)basePartData).AmmoStorage;
                    storagePart.BasePowerStorage = ((StoragePartData)basePartData).PowerStorage;
                    storagePart.BaseSupplyStorage = ((StoragePartData)basePartData).SupplyStorage;
                    storagePart.BaseSupplyGeneration = ((StoragePartData)basePartData).SupplyGeneration;
                    storagePart.BaseAmmoGeneration = ((StoragePartData)basePartData).AmmoGeneration;
                    storagePart.ExplosionDamage = ((StoragePartData)basePartData).ExplosionDamage;
                    storagePart.BlastRadius = ((StoragePartData)basePartData).BlastRadius;
                    storagePart.FallOffFactor = ((StoragePartData)basePartData).FallOffFactor;
                    storagePart.BaseCargoSpace = ((StoragePartData)basePartData).CargoSpace;
                    storagePart.BaseCrewCapacity = ((StoragePartData)basePartData).CrewCapacity;
                    // The part's crew recovery rate is filled from the data's CrewRegenerate
                    // value; the two fields have different names.
                    storagePart.BaseCrewRecoveryRate = ((StoragePartData)basePartData).CrewRegenerate;
                    storagePart.BaseMaterialStorage = ((StoragePartData)basePartData).MaterialStorage;
                    storagePart.MaximumMorale = ((StoragePartData)basePartData).MaximumMorale;
                    storagePart.ProtectedCrew = ((StoragePartData)basePartData).ProtectedCrew;
                    storagePart.BoardingDefense = ((StoragePartData)basePartData).BoardingDefense;
                    storagePart.IntegrityRegenerationPerSecond = ((StoragePartData)basePartData).IntegrityRegenerationPerSecond;
                    storagePart.RepairTeam = ((StoragePartData)basePartData).RepairTeam;
                    return storagePart;
                }

            case PartTypes.PowerPlant:
                {
                    // Power plants copy only power storage, explosion values, repair team and
                    // integrity regeneration. Power generation and consumption were already set in
                    // CreateGenericPart.
                    PowerPlantPart partPlantPart = (PowerPlantPart)CreateGenericPart(basePartData, PrefabPowerPlantParts[0], parent);
                    partPlantPart.BasePowerStorage = ((PowerPlantPartData)basePartData).PowerStorage;
                    partPlantPart.ExplosionDamage = ((PowerPlantPartData)basePartData).ExplosionDamage;
                    partPlantPart.BlastRadius = ((PowerPlantPartData)basePartData).BlastRadius;
                    partPlantPart.FallOffFactor = ((PowerPlantPartData)basePartData).FallOffFactor;
                    partPlantPart.RepairTeam = ((PowerPlantPartData)basePartData).RepairTeam;
                    // The part's IntegrityRegeneration field gets the data's per-second value, so
                    // it is read as an amount per second.
                    partPlantPart.IntegrityRegeneration = ((PowerPlantPartData)basePartData).IntegrityRegenerationPerSecond;
                    return partPlantPart;
                }
            case PartTypes.Protection:
                {
                    // Protection parts copy the shield settings, the damage-handling flags and
                    // cargo space.
                    ProtectionPart horizontalPanelCommon = (ProtectionPart)CreateGenericPart(basePartData, PrefabProtectionParts[0], parent);
                    horizontalPanelCommon.IsShieldActivate = ((ProtectionPartData)basePartData).IsShieldActivate;
                    horizontalPanelCommon.BaseShieldCapacity = ((ProtectionPartData)basePartData).ShieldCapacity;
                    horizontalPanelCommon.BaseRechargeRate = ((ProtectionPartData)basePartData).RechargeRate;
                    horizontalPanelCommon.ShieldPowerModifier = ((ProtectionPartData)basePartData).ShieldPowerModifier;
                    horizontalPanelCommon.IntegrityRegeneration = ((ProtectionPartData)basePartData).IntegrityRegenerationPerSecond;
                    horizontalPanelCommon.ExplosionDampening = ((ProtectionPartData)basePartData).ExplosionDampening;
                    horizontalPanelCommon.DenyPenetration = ((ProtectionPartData)basePartData).DenyPenetration;
                    horizontalPanelCommon.SelfHardening = ((ProtectionPartData)basePartData).SelfHardening;
                    horizontalPanelCommon.BaseCargoSpace = ((ProtectionPartData)basePartData).CargoSpace;
                    return horizontalPanelCommon;
                }
            case PartTypes.Weapon:
                {
                    // The weapon prefab is chosen by the number of the projectile type. For
                    // example, a ProjectileType whose value is 2 clones PrefabWeaponParts[2], so
                    // the list needs an entry at every projectile type value in use.
                    WeaponPart weaponPart = (WeaponPart)CreateGenericPart(basePartData, PrefabWeaponParts[(int)((WeaponPartData)basePartData).ProjectileType], parent);
                    weaponPart.BaseRange = ((WeaponPartData)basePartData).Range;
                    weaponPart.BaseFiringArc = ((WeaponPartData)basePartData).Firingarc;
                    weaponPart.DeviationArc = ((WeaponPartData)basePartData).DeviationArc;
                    weaponPart.BulletSpread = ((WeaponPartData)basePartData).BulletSpread;
                    weaponPart.Orientable = ((WeaponPartData)basePartData).Orientable;
                    weaponPart.BaseCooldownBetweenVolley = ((WeaponPartData)basePartData).Cooldownbetweenvolley;
                    weaponPart.BaseProjectilePerShot = ((WeaponPartData)basePartData).Projectilepershot;
                    weaponPart.BaseShotPerVolley = ((WeaponPartData)basePartData).Shotpervolley;
                    weaponPart.BaseCooldownBetweenShot = ((WeaponPartData)basePartData).Cooldownbetweenshot;
                    weaponPart.BaseAmmoPerVolley = ((WeaponPartData)basePartData).Ammopervolley;
                    weaponPart.BasePowerPerVolley = ((WeaponPartData)basePartData).Powerpervolley;
                    // The projectile type and id are also stored on the part itself, so the weapon
                    // keeps them after it has been created.
                    weaponPart.ProjectileType = ((WeaponPartData)basePartData).ProjectileType;
                    weaponPart.ProjectileID = ((WeaponPartData)basePartData).ProjectileId;
                    weaponPart.FiringSound = ((WeaponPartData)basePartData).FiringSound;
                    weaponPart.StopSound = ((WeaponPartData)basePartData).StopSound;
                    weaponPart.IsNullifyable = ((WeaponPartData)basePartData).IsNullifyable;
                    return weaponPart;
                }
            case PartTypes.Utility:
                {
                    // Utility parts get only the shared fields, so the result is returned as
                    // GenericPart with no cast.
                    return CreateGenericPart(basePartData, PrefabUtilityParts[0], parent);
                }
            case PartTypes.RiderBay:
                {
                    // Rider bays copy which fighter they hold and how many, their range, the
                    // training time and per-second costs, and their sounds.
                    RiderBayPart riderBayPnel = (RiderBayPart)CreateGenericPart(basePartData, PrefabRiderBayParts[0], parent);
                    riderBayPnel.FighterID = ((RiderBayPartData)basePartData).FighterID;
                    riderBayPnel.FighterAmount = ((RiderBayPartData)basePartData).FighterAmount;
                    riderBayPnel.Range = ((RiderBayPartData)basePartData).Range;
                    riderBayPnel.TrainingTime = ((RiderBayPartData)basePartData).TrainingTime;
                    riderBayPnel.TrainingSupplyPerSecond = ((RiderBayPartData)basePartData).TrainingSupplyPerSecond;
                    riderBayPnel.TrainingAmmoPerSecond = ((RiderBayPartData)basePartData).TrainingAmmoPerSecond;
                    riderBayPnel.TrainingPowerPerSecond = ((RiderBayPartData)basePartData).TrainingPowerPerSecond;
                    riderBayPnel.DeploySound = ((RiderBayPartData)basePartData).DeploySound;
                    riderBayPnel.ReturnSound = ((RiderBayPartData)basePartData).ReturnSound;
                    return riderBayPnel;
                }
            default:
                return null;
        }
    }


    /// <summary>
    /// Unity's Instantiate clones the prefab as a child of parent. Then only the fields declared on
    /// GenericPart are set, so each caller must add its type's own fields afterwards.
    /// </summary>
    private GenericPart CreateGenericPart(BasePartData partData, GenericPart prefab, Transform parent)
    {
        GenericPart part = Instantiate(prefab, parent);
        part.SizeX = partData.SizeX;
        part.SizeY = partData.SizeY;
        // Name and mass are looked up by id in GameItemManager each time a part is created, not
        // read from the cached part data.
        part.Name = GameItemManager.Inst.GetShortnameByID(partData.Id);
        part.PartType = partData.PartType;
        part.Mass = GameItemManager.Inst.GetWeightByID(partData.Id);
        part.BaseIntegrity = partData.Integrity;
        part.BasePowerGeneration = partData.PowerGeneration;
        part.BasePowerConsumption = partData.PowerConsumption;
        // Make sure the default values are holding the actual value before we start to add just in case?
        part.BaseDamageNegation = 0;
        part.Tags = partData.Tags;
        // This assignment runs after the zero above, so the part ends up with the data's
        // DamageNegation value.
        part.BaseDamageNegation = partData.DamageNegation;
        part.BaseDamageResistance = partData.DamageResistance;
        return part;
    }
}
