/*
 * Pools projectiles and parasite fighters so that spent objects are reactivated instead of
 * instantiated again. Projectile pools are keyed first by ProjectileTypes, which selects one of
 * five dictionaries, and then by a string id that maps to a list of instances; fighters have their
 * own id-keyed dictionary. Create methods take an inactive instance or instantiate a new one
 * through ProjectilesManager under this transform, then place and initialise it. Update
 * deactivates active projectiles once they report ready. Being inactive is the only marker of a
 * free instance, and the dictionaries exist only after Start, so no Create call may come earlier.
 */
using System.Collections.Generic;
using UnityEngine;

public class BulletPoolManager : MonoBehaviour
{
    public static BulletPoolManager Inst;
    public List<GenericProjectile> BulletObjects;

    protected Dictionary<string, List<GenericProjectile>> bulletsPools;
    protected Dictionary<string, List<GenericProjectile>> missilesPools;
    protected Dictionary<string, List<GenericProjectile>> lancesPools;
    protected Dictionary<string, List<GenericProjectile>> beamsPools;
    protected Dictionary<string, List<GenericProjectile>> minePools;
    private Dictionary<string, List<ParasiteFighter>> parasiteFighterPools;

    private void Awake()
    {
        // The first instance becomes Inst; any later one destroys its own GameObject and leaves
        // the existing pools in place.
        if (Inst == null)
        {
            Inst = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        // The pools are built in Start, so they are null until Start has run.
        bulletsPools = new Dictionary<string, List<GenericProjectile>>();
        missilesPools = new Dictionary<string, List<GenericProjectile>>();
        lancesPools = new Dictionary<string, List<GenericProjectile>>();
        beamsPools = new Dictionary<string, List<GenericProjectile>>();
        minePools = new Dictionary<string, List<GenericProjectile>>();
        parasiteFighterPools = new Dictionary<string, List<ParasiteFighter>>();
    }

    private void Update()
    {
        // Only projectile pools are polled each frame; fighters are not deactivated by this loop.
        ProjectilesUpdate(bulletsPools);
        ProjectilesUpdate(missilesPools);
        ProjectilesUpdate(lancesPools);
        ProjectilesUpdate(beamsPools);
        ProjectilesUpdate(minePools);
    }

    /// <summary>
    /// Maps a projectile type to its dictionary; any value outside the five handled cases returns
    /// null.
    /// </summary>
    public Dictionary<string, List<GenericProjectile>> GetPoolProjectileType(ProjectileTypes type)
    {
        switch (type)
        {
            case ProjectileTypes.Bullet:
                return bulletsPools;
            case ProjectileTypes.Missile:
                return missilesPools;
            case ProjectileTypes.Beam:
                return beamsPools;
            case ProjectileTypes.Lance:
                return lancesPools;
            case ProjectileTypes.Mine:
                return minePools;
        }
        return null;
    }

    public Dictionary<string, List<ParasiteFighter>> GetParasiteFighterPools()
    {
        return parasiteFighterPools;
    }

    public virtual GenericProjectile CreateBullet(ProjectileTypes type, string id, Vector3 position, Quaternion angle, int range, int layer)
    {
        // The pooled instance comes back already active and reset. Placement, FinalRange and layer
        // are set before Init runs.
        GenericProjectile bullet = GetBulletPool(type, id);
        bullet.transform.SetPositionAndRotation(position, angle);
        bullet.FinalRange = range;
        bullet.gameObject.layer = layer;
        bullet.Init();

        return bullet;
    }
    public virtual GenericProjectile CreateBullet(ProjectileTypes type, string id, TargetAbleObject target, Vector3 position, Quaternion angle, int range, int layer)
    {
        GenericProjectile bullet = GetBulletPool(type, id);
        bullet.transform.SetPositionAndRotation(position, angle);
        bullet.FinalRange = range;
        bullet.gameObject.layer = layer;
        bullet.Init();

        // The target is set only for homing projectiles and only after Init; other projectile
        // types ignore the target argument.
        if (bullet is HomingProjectile homingProjectile)
        {
            homingProjectile.SetTarget(target);
        }

        return bullet;
    }
    public virtual ParasiteFighter CreateParasiteFighter(string id, Vector3 position, Quaternion angle, int layer)
    {
        ParasiteFighter parasiteFighter = GetParasiteFighterPool(id);
        parasiteFighter.transform.SetPositionAndRotation(position, angle);
        // The layer is passed to Init rather than assigned to gameObject.layer, unlike
        // projectiles.
        parasiteFighter.Init(layer);

        return parasiteFighter;
    }

    protected virtual ParasiteFighter GetParasiteFighterPool(string id)
    {
        // The first request for an id creates an empty list, so the search below finds nothing and
        // falls through to instantiation.
        if (!parasiteFighterPools.ContainsKey(id))
        {
            parasiteFighterPools.Add(id, new List<ParasiteFighter>());
        }


        foreach (var fighter in parasiteFighterPools[id])
        {
            // Inactive means free: the first one found is reactivated and reset before reuse.
            if (!fighter.gameObject.activeInHierarchy)
            {
                fighter.gameObject.SetActive(true);
                fighter.ResetFighter();
                return fighter;
            }
        }

        // No fighter is free, so a new one is instantiated under this transform, reset, and
        // appended to the id's list.
        ParasiteFighter newFighter = ProjectilesManager.Inst.InstantiateParasiteFighter(id, transform);
        newFighter.ResetFighter();
        parasiteFighterPools[id].Add(newFighter);
        return newFighter;
        
    }

    protected virtual GenericProjectile GetBulletPool(ProjectileTypes type, string id)
    {
        Dictionary<string, List<GenericProjectile>> projectilesDict = GetPoolProjectileType(type);

        if (!projectilesDict.ContainsKey(id))
        {
            projectilesDict.Add(id, new List<GenericProjectile>());
        }

        foreach (var projectile in projectilesDict[id])
        {
            //objectが使われていないか確認
            if (!projectile.gameObject.activeInHierarchy)
            {
                projectile.gameObject.SetActive(true);
                projectile.ResetProjectile();
                return projectile;
            }
        }

        //objectが足りない場合新オブジェクトを生成
        GenericProjectile newProjectile = ProjectilesManager.Inst.InstantiateGenericProjectile(type, id, transform);
        // The suffix is the list count before adding, so the first instance for an id gets "_0"
        // and the third gets "_2".
        newProjectile.name += "_" + projectilesDict[id].Count.ToString();
        newProjectile.ResetProjectile();
        projectilesDict[id].Add(newProjectile);

        //新オブジェクトを返す
        return newProjectile;
    }

    protected virtual void ProjectilesUpdate(Dictionary<string, List<GenericProjectile>> projectilesDict)
    {
        foreach (var pair in projectilesDict)
        {
            foreach (var projectile in pair.Value)
            {
                if (projectile.gameObject.activeInHierarchy)
                {
                    // An expired projectile starts expiring but stays active until it reports
                    // ReadyToDeactivate, which can happen in the same frame or a later one.
                    if (projectile.IsProjectileExpired())
                    {
                        projectile.StartExpire();
                    }


                    if (projectile.ReadyToDeactivate)
                    {
                        projectile.gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Every active projectile is deactivated, and every active fighter refunds its ammo, is
    /// flagged as returned and is deactivated.
    /// </summary>
    public virtual void ForceDeactivateAllProjectiles()
    {
        ForceDeactivateProjectiles(bulletsPools);
        ForceDeactivateProjectiles(missilesPools);
        ForceDeactivateProjectiles(lancesPools);
        ForceDeactivateProjectiles(beamsPools);
        ForceDeactivateProjectiles(minePools);

        foreach (var parasite in parasiteFighterPools)
        {
            foreach (var fighter in parasite.Value)
            {
                if (fighter.gameObject.activeInHierarchy)
                {
                    // Example: a fighter still carrying 3 ammo calls RefillAmmo(3) on its airship.
                    // With no airship or zero ammo, nothing is refunded.
                    if (fighter.CurrentAirship != null && fighter.CurrentAmmo > 0)
                    {
                        fighter.CurrentAirship.ResourceSystem.RefillAmmo(fighter.CurrentAmmo);
                    }

                    fighter.IsReturned = true;
                    fighter.gameObject.SetActive(false);
                }
            }
        }
    }

    protected virtual void ForceDeactivateProjectiles(Dictionary<string, List<GenericProjectile>> projectilesDict)
    {
        foreach (var pair in projectilesDict)
        {
            foreach (var projectile in pair.Value)
            {
                if (projectile.gameObject.activeInHierarchy)
                {
                    projectile.gameObject.SetActive(false);
                }
            }
        }
    }
}
