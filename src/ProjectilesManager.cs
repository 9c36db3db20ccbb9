/*
 * Builds projectiles and parasite fighters from prefab lists and fills their stats from data
 * managers keyed by a string id. Awake registers the instance in Inst, creates the inertia cache
 * and computes the public static layer masks, so those masks hold 0 until this Awake has run. A
 * projectile's type picks a prefab list, and the data manager's prefab ID indexes into it. The
 * instantiated copy is tagged Bullet and then configured, with extra fields for homing, mine and
 * beam subclasses. Fighter inertia is measured once per fighter id from a temporary instance and
 * then cached.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProjectilesManager : MonoBehaviour
{
    /// <summary>
    /// Static, so any component can read them without going through Inst. Each holds a LayerMask
    /// bitmask with one bit per named layer, built in Awake.
    /// </summary>
    public static int AIRSHIP_LAYER_MASK;
    public static int BOX_HIT_LAYER_MASK;
    public static int EXPLOSION_HIT_LAYER_MASK;
    public static int PLAYER_HIT_LAYER_MASK;
    public static int ENEMY_HIT_LAYER_MASK;
    public static int PLAYER_PROJECTILE_LAYER_MASK;
    public static int ENEMY_PROJECTILE_LAYER_MASK;

    protected int playerLayerMask = -1;
    protected int enemyLayerMask = -1;

    /// <summary>
    /// Assigned in Awake; the most recent instance to wake replaces any earlier one.
    /// </summary>
    public static ProjectilesManager Inst;

    /// <summary>
    /// Each list is indexed by the prefab ID that ProjectilesDataManager returns for a projectile
    /// id, so the inspector order of each list must line up with that data.
    /// </summary>
    [SerializeField]
    private List<GenericProjectile> PrefabBulletProjectiles;
    [SerializeField]
    private List<GenericProjectile> PrefabMissileProjectiles;
    [SerializeField]
    private List<GenericProjectile> PrefabLanceProjectiles;
    [SerializeField]
    private List<GenericProjectile> PrefabBeamProjectiles;
    [SerializeField]
    private List<GenericProjectile> PrefabMineProjectiles;
    /// <summary>
    /// Indexed the same way, by the prefab ID from ParasiteFighterDataManager.
    /// </summary>
    [SerializeField]
    private List<ParasiteFighter> PrefabParasiteFighters;

    [SerializeField]
    private ProjectileShieldVFX shieldPrefab;
    public ProjectileShieldVFX ShieldPrefab { get => shieldPrefab; set => shieldPrefab = value; }

    [Header("LightSource")]
    public Color gunPowderLightCol = new Color(1, 0.5f, 0, 0.5f);
    public Color manaLightCol = new Color(0.36f, 0.7f, 1, 0.9f);
    public Color heatLightCol = new Color(0.75f, 0.2f, 0, 0.5f);
    public Color physicalLightCol = new Color(1, 1, 1, 0.2f);
    public Color compulsiveLightCol = new Color(1, 0, 1, 0.2f);
    public float smallSize = 25;
    public float mediumSize = 50;
    public float largeSize = 80;

    /// <summary>
    /// Tag given to every projectile and fighter this manager creates.
    /// </summary>
    private static string TAG_BULLET = "Bullet";
    [SerializeField]
    private Dictionary<string, float> cacheParasiteInertiaTensor;

    private void Awake()
    {
        Inst = this;
        cacheParasiteInertiaTensor = new Dictionary<string, float>();

        // Blasts and fighters' box casts find the ships' master colliders on the layer the weapons
        // cast for.
        AIRSHIP_LAYER_MASK = LayerMask.GetMask("Shuttle");
        BOX_HIT_LAYER_MASK = LayerMask.GetMask("Shuttle");
        // Covers the airship and projectile layers of both sides plus HarvestObject, so a blast
        // query with this mask can hit either side.
        EXPLOSION_HIT_LAYER_MASK = LayerMask.GetMask("WhiteAirShip", "BlackAirShip", "BlackProjectile", "WhiteProjectile", "HarvestObject");
        // The enemy and player hit masks each take one side's airship and projectile layers, plus
        // HarvestObject.
        ENEMY_HIT_LAYER_MASK = LayerMask.GetMask("BlackAirShip", "BlackProjectile", "HarvestObject");
        PLAYER_HIT_LAYER_MASK = LayerMask.GetMask("WhiteAirShip", "WhiteProjectile", "HarvestObject");

        // Projectile-only masks, one layer each, with no airships or harvest objects.
        ENEMY_PROJECTILE_LAYER_MASK = LayerMask.GetMask("BlackProjectile");
        PLAYER_PROJECTILE_LAYER_MASK = LayerMask.GetMask("WhiteProjectile");
    }

    /// <summary>
    /// Zero-pads the number to at least three digits. For example, Bullet with 7 gives Bullet007,
    /// with 42 gives Bullet042, and with 1234 stays Bullet1234.
    /// </summary>
    public string GetProjectileIDString(ProjectileTypes type, int id)
    {
        return type.ToString() + id.ToString("D3");
    }

    private GenericProjectile GetProjectilesPrefab(ProjectileTypes type, string id)
    {
        // GetPrefabIDByID maps the data id to a list index. A Missile whose prefab ID is 2 uses
        // the third entry of PrefabMissileProjectiles, and an index past the end of a List throws
        // ArgumentOutOfRangeException.
        switch (type)
        {
            case ProjectileTypes.Bullet:
                return PrefabBulletProjectiles[ProjectilesDataManager.Inst.GetPrefabIDByID(id)];
            case ProjectileTypes.Beam:
                return PrefabBeamProjectiles[ProjectilesDataManager.Inst.GetPrefabIDByID(id)];
            case ProjectileTypes.Lance:
                return PrefabLanceProjectiles[ProjectilesDataManager.Inst.GetPrefabIDByID(id)];
            case ProjectileTypes.Missile:
                return PrefabMissileProjectiles[ProjectilesDataManager.Inst.GetPrefabIDByID(id)];
            case ProjectileTypes.Mine:
                return PrefabMineProjectiles[ProjectilesDataManager.Inst.GetPrefabIDByID(id)];
        }
        // Any ProjectileTypes value without a case above falls through to null.
        return null;
    }

    public GenericProjectile InstantiateGenericProjectile(ProjectileTypes type, string id, Transform parent)
    {
        // Instantiate copies the prefab under parent. Every stat below then overwrites what the
        // prefab held, so these values come from the data manager, not from the prefab.
        GenericProjectile bullet = Instantiate(GetProjectilesPrefab(type, id), parent);
        
        bullet.gameObject.tag = TAG_BULLET;

        bullet.ProjectileID = id;
        bullet.Hitpoint = ProjectilesDataManager.Inst.GetHitpointByID(id);
        bullet.Mass = ProjectilesDataManager.Inst.GetMassByID(id);
        bullet.Aerodynamic = ProjectilesDataManager.Inst.GetAerodynamicByID(id);
        bullet.Propulsion = ProjectilesDataManager.Inst.GetPropulsionByID(id);
        bullet.Damage = ProjectilesDataManager.Inst.GetDamageByID(id);
        bullet.CrewDamage = ProjectilesDataManager.Inst.GetCrewDamageByID(id);
        bullet.BlastRadius = ProjectilesDataManager.Inst.GetBlastRadiusByID(id);
        bullet.FalloffFactor = ProjectilesDataManager.Inst.GetFalloffFactorByID(id);
        bullet.DestroyTime = ProjectilesDataManager.Inst.GetDestroyTimeByID(id);
        bullet.IsIgnoreCollide = ProjectilesDataManager.Inst.GetIsIgnoreCollideByID(id);
        // ToArray gives the projectile its own new array instead of the collection the data
        // manager returned.
        bullet.SpawnSound = ProjectilesDataManager.Inst.GetSpawnSoundByID(id).ToArray();
        bullet.ExplodeSound = ProjectilesDataManager.Inst.GetExplodeSoundByID(id).ToArray();
        bullet.ImpactSoundType = ProjectilesDataManager.Inst.GetImpactSoundTypesByID(id);
        bullet.DamageResistance = ProjectilesDataManager.Inst.GetDamageResistanceByID(id);
        bullet.ShieldCapacity = ProjectilesDataManager.Inst.GetShieldCapacityByID(id);
        bullet.ShieldRechargeRate = ProjectilesDataManager.Inst.GetRechargeRateByID(id);
        bullet.Piercing = ProjectilesDataManager.Inst.GetPiercingByID(id);
        bullet.ExplosiveOnDestroyed = ProjectilesDataManager.Inst.GetExplosiveOnDestroyedByID(id);
        bullet.SetTargetAble(ProjectilesDataManager.Inst.GetTargetableByID(id));
        bullet.ArmedRadius = ProjectilesDataManager.Inst.GetArmedRadiusByID(id);
        bullet.DetonationTime = ProjectilesDataManager.Inst.GetDetonationTimeByID(id);
        bullet.ArmorPiercing = ProjectilesDataManager.Inst.GetArmorPiercingByID(id);

        // The subclass checks are separate ifs, not else-ifs, so a type matching more than one
        // pattern receives every matching block.
        if (bullet is HomingProjectile homing)
        {
            homing.TurnRate = ProjectilesDataManager.Inst.GetTurnRateByID(id);
            homing.ManoeuvringThrust = ProjectilesDataManager.Inst.GetManoeuvringThrustByID(id);
            homing.SensorRange = ProjectilesDataManager.Inst.GetSensorRangeByID(id);
            homing.SensorArc = ProjectilesDataManager.Inst.GetSensorArcByID(id);
        }

        // Mines read the same four steering values as homing projectiles, plus tracking variants,
        // a deploy time and a tracking type.
        if (bullet is MineProjectile mine)
        {
            mine.TurnRate = ProjectilesDataManager.Inst.GetTurnRateByID(id);
            mine.ManoeuvringThrust = ProjectilesDataManager.Inst.GetManoeuvringThrustByID(id);
            mine.SensorRange = ProjectilesDataManager.Inst.GetSensorRangeByID(id);
            mine.SensorArc = ProjectilesDataManager.Inst.GetSensorArcByID(id);

            mine.TrackingPropulsion = ProjectilesDataManager.Inst.GetTrackingPropulsionByID(id);
            mine.TrackingTurnRate = ProjectilesDataManager.Inst.GetTrackingTurnRateByID(id);
            mine.TrackingManoeuvring = ProjectilesDataManager.Inst.GetTrackingManoeuvringByID(id);
            mine.DeployTime = ProjectilesDataManager.Inst.GetDeployTimeByID(id);
            mine.TrackingType = ProjectilesDataManager.Inst.GetTrackingTypeByID(id);
        }

        // Beams also receive a starting damage and a time-to-full-damage value from the data.
        if (bullet is BeamProjectile beam)
        {
            beam.StartingDamage = ProjectilesDataManager.Inst.GetStartingDamageByID(id);
            beam.TimeToFullDamage = ProjectilesDataManager.Inst.GetTimeToFullDamageByID(id);
        }

        return bullet;
    }

    public ParasiteFighter InstantiateParasiteFighter(string id, Transform parent)
    {
        // Same pattern as projectiles: the data's prefab ID indexes PrefabParasiteFighters, and
        // the copy is tagged Bullet.
        var fighter = Instantiate(PrefabParasiteFighters[ParasiteFighterDataManager.Inst.GetPrefabIDByID(id)], parent);
        fighter.gameObject.tag = TAG_BULLET;

        fighter.Torque = ParasiteFighterDataManager.Inst.GetTorqueByID(id);
        fighter.ManoeuvringThrust = ParasiteFighterDataManager.Inst.GetManoeuvringThrustByID(id);
        fighter.IntegrityRegenerationPerSecond = ParasiteFighterDataManager.Inst.GetIntegrityRegenerationPerSecondByID(id);
        // FighterID and PrefabID come from the data manager, not from the id argument itself.
        fighter.FighterID = ParasiteFighterDataManager.Inst.GetFighterIDByID(id);
        fighter.PrefabID = ParasiteFighterDataManager.Inst.GetPrefabIDByID(id);
        fighter.Hitpoint = ParasiteFighterDataManager.Inst.GetHitpointByID(id);
        fighter.DamageResistance = ParasiteFighterDataManager.Inst.GetDamageResistanceByID(id);
        fighter.ShieldCapacity = ParasiteFighterDataManager.Inst.GetShieldCapacityByID(id);
        fighter.RechargeRate = ParasiteFighterDataManager.Inst.GetRechargeRateByID(id);
        fighter.ReturnRange = ParasiteFighterDataManager.Inst.GetReturnRangeByID(id);
        fighter.Mass = ParasiteFighterDataManager.Inst.GetMassByID(id);
        fighter.Aerodynamic = ParasiteFighterDataManager.Inst.GetAerodynamicByID(id);
        fighter.Propulsion = ParasiteFighterDataManager.Inst.GetPropulsionByID(id);
        fighter.IsIgnoreCollide = ParasiteFighterDataManager.Inst.GetIsIgnoreCollideByID(id);
        fighter.AIType = ParasiteFighterDataManager.Inst.GetAITypeByID(id);
        fighter.ProjectileType = ParasiteFighterDataManager.Inst.GetProjectileTypesByID(id);
        fighter.ProjectileID = ParasiteFighterDataManager.Inst.GetProjectileIDByID(id);
        fighter.WeaponDirection = ParasiteFighterDataManager.Inst.GetWeaponDirectionByID(id);
        fighter.WeaponRange = ParasiteFighterDataManager.Inst.GetWeaponRangeByID(id);
        fighter.FiringArc = ParasiteFighterDataManager.Inst.GetFiringArcByID(id);
        fighter.IsNullifyable = ParasiteFighterDataManager.Inst.GetIsNullifyableByID(id);
        fighter.CooldownBetweenVolley = ParasiteFighterDataManager.Inst.GetCooldownBetweenVolleyByID(id);
        fighter.ShotPerVolley = ParasiteFighterDataManager.Inst.GetShotPerVolleyByID(id);
        fighter.ProjectilePerShot = ParasiteFighterDataManager.Inst.GetProjectilePerShotByID(id);
        fighter.CooldownBetweenShot = ParasiteFighterDataManager.Inst.GetCooldownBetweenShotByID(id);
        fighter.AmmoPerVolley = ParasiteFighterDataManager.Inst.GetAmmoPerVolleyByID(id);
        fighter.AmmoStorage = ParasiteFighterDataManager.Inst.GetAmmoStorageByID(id);
        fighter.SpawnSound = ParasiteFighterDataManager.Inst.GetSpawnSoundByID(id);
        fighter.DespawnSound = ParasiteFighterDataManager.Inst.GetDespawnSoundByID(id);
        fighter.ActionSound = ParasiteFighterDataManager.Inst.GetActionSoundByID(id);
        fighter.BulletSpread = ParasiteFighterDataManager.Inst.GetBulletSpreadByID(id);


        return fighter;
    }

    /// <summary>
    /// Memoizes one float per fighter id. The first call spawns a throwaway copy, and later calls
    /// read the dictionary.
    /// </summary>
    public float GetFighterInertiaTensorById(string fighterID)
    {
        if (cacheParasiteInertiaTensor.ContainsKey(fighterID))
        {
            return cacheParasiteInertiaTensor[fighterID];
        }
        // Parented under this manager; the copy exists only long enough to read its Rigidbody.
        var fighter = Instantiate(PrefabParasiteFighters[ParasiteFighterDataManager.Inst.GetPrefabIDByID(fighterID)], transform);
        // Mass is set before the tensor is read, because Unity scales an automatically computed
        // inertia tensor with the body's mass. The cached value therefore matches the configured
        // mass rather than the prefab's.
        fighter.Rigid.mass = ParasiteFighterDataManager.Inst.GetMassByID(fighterID);

        // Only the y component of the diagonal tensor is kept.
        var inertia = fighter.Rigid.inertiaTensor.y;
        
        // Destroy is deferred to the end of the frame, but the inertia value has already been
        // copied into a float.
        Destroy(fighter.gameObject);
        // Cannot hit a duplicate key, because ids already present returned early above.
        cacheParasiteInertiaTensor.Add(fighterID, inertia);

        return inertia;
    }



}
