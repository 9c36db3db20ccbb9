/*
 * Runs a ship weapon part through trigger, volley and reload. SetTriggerFire checks ammo and
 * power, takes them, and loads a volley. UpdateWeapon then calls Shot on a timer; each call spawns
 * pooled projectiles with skill-scaled damage and Gaussian aim deviation, and reload starts after
 * the last shot. Targets come from a box cast followed by a range-and-cone test, and nullifyable
 * weapons also scan enemy projectiles and fighters. Center or Closest priority keeps a best target
 * across the scan. CalculateSkillModification and then CalculateConditionModification derive
 * finalRange and reload; Start reads finalRange to size the box.
 */
using System.Collections.Generic;
using UnityEngine;

public class WeaponPart : BaseResourcePart
{
    /// <summary>
    /// Half size of the box swept by both box casts. It is built once in Start from finalRange and
    /// baseFiringArc, and a zero value also stops the box outline from being drawn in
    /// OnDrawGizmosSelected.
    /// </summary>
    private Vector3 halfExtents;
    //Weapons Stat
    protected OrientationTypes currentOrientation;

    protected ProjectileTypes projectileType;

    protected string projectileID;

    protected bool orientable;

    protected bool isNullifyable = false;
    
    protected float baseCooldownBetweenVolley;

    protected int baseProjectilePerShot;

    protected int baseShotPerVolley;

    protected float baseCooldownBetweenShot;

    protected float baseAmmoPerVolley;

    protected float basePowerPerVolley;
    /// <summary>
    /// Copy of the power cost as last set through BasePowerPerVolley. The mana branch of
    /// CalculateSkillModification resets basePowerPerVolley from it, so repeated recalculation does
    /// not compound the percent bonus.
    /// </summary>
    private float loadedPowerPerVolley;

    protected int baseRange;

    protected int baseFiringArc;

    protected int deviationArc;

    protected bool bulletSpread;

    /// <summary>
    /// Written only by CalculateSkillModification. It is the box cast length, the radius of the
    /// cone test and the travel distance passed to each projectile.
    /// </summary>
    protected int finalRange;

    protected float finalCooldownBetweenVolley;

    protected float finalPotency;

    //Strain per Volley
    protected float finalAmmoPerVolley;

    /// <summary>
    /// Loaded with the full reload time at trigger, but UpdateWeapon counts it down only once
    /// currentShot reaches 0, so the reload runs after the volley's last shot.
    /// </summary>
    private float currentCooldownVolley;
    protected float currentCooldownBetweenShot;
    /// <summary>
    /// Shots left in the current volley. Each Shot call takes one off, and a value above 0 also
    /// makes SetTriggerFire refuse a new trigger.
    /// </summary>
    protected float currentShot;

    /// <summary>
    /// Physics layer given to spawned projectiles. IsBulletLayerTarget also uses it to tell
    /// own-faction layers from targets.
    /// </summary>
    protected int bulletLayer;

    protected FiringStates firingState;
    protected PayloadStates payloadState;

    protected bool isFirstShotVolley;

    protected List<TargetAbleObject> targetAvailableList;

    /// <summary>
    /// Target aimed at by Shot. When it is null, Shot picks a random entry from
    /// targetAvailableList, and UpdateWeapon clears it when it stops being available.
    /// </summary>
    protected TargetAbleObject weaponTarget = null;

    #region TargetAlgorithm
    /// <summary>
    /// Best score so far: the angle for Center priority or the squared distance for Closest. Lower
    /// wins, so ResetPriority must set it to float.MaxValue before a scan.
    /// </summary>
    protected float priorityCompare;
    protected TargetAbleObject firstPriorTarget = null;
    #endregion

    protected float currentRandomAngle;

    //From 0 - 100
    protected int gunnerAccuracy = 0;

    //Predict the aiming target based on the target's speed and distance to the target
    protected bool isPredictAim = false;

    protected string firingSound;

    protected string stopSound;

    /// <summary>
    /// Shared hit buffer for both box casts. BoxCastNonAlloc fills at most its 100 slots and drops
    /// any further hits.
    /// </summary>
    protected RaycastHit[] raycastHits;

    /// <summary>
    /// Projectile speed from Start. Shot uses prediction only when this exceeds the target's speed,
    /// so 0 disables prediction.
    /// </summary>
    protected float bulletSpeed;

    /// <summary>
    /// Result of the last IsShipCollideInFiringArc call, read only to colour the box gizmo.
    /// </summary>
    private bool isHit;

    /// <summary>
    /// Cached by CachingRandomAngleGaussian: newAngle is the clamp bound in degrees, and sigma is
    /// the spread. A sigma of 0 tells RandomAngleGaussian to compute them.
    /// </summary>
    private float newAngle;
    private float mean;
    private float sigma;

    public OrientationTypes OrientationType
    {
        get => currentOrientation;
        // Bow, Port, Starboard and Stern turn the part to local +Z, -X, +X and -Z. Any other value
        // leaves the rotation unchanged but is still stored.
        set
        {
            switch (value)
            {
                case OrientationTypes.Bow:
                    transform.localRotation = Quaternion.LookRotation(new Vector3(0, 0, 1));
                    break;
                case OrientationTypes.Port:
                    transform.localRotation = Quaternion.LookRotation(new Vector3(-1, 0, 0));
                    break;
                case OrientationTypes.Starboard:
                    transform.localRotation = Quaternion.LookRotation(new Vector3(1, 0, 0));
                    break;
                case OrientationTypes.Stern:
                    transform.localRotation = Quaternion.LookRotation(new Vector3(0, 0, -1));
                    break;
            }
            currentOrientation = value;
        }
    }

    public bool Orientable
    {
        get => orientable;
        set => orientable = value;
    }

    public ProjectileTypes ProjectileType
    {
        get => projectileType;
        set => projectileType = value;
    }

    public string ProjectileID
    {
        get => projectileID;
        set => projectileID = value;
    }

    public float BaseCooldownBetweenVolley
    {
        get => baseCooldownBetweenVolley;
        set => baseCooldownBetweenVolley = value;
    }

    public int BaseProjectilePerShot
    {
        get => baseProjectilePerShot;
        set => baseProjectilePerShot = value;
    }

    public int BaseShotPerVolley
    {
        get => baseShotPerVolley;
        set => baseShotPerVolley = value;
    }

    public float BaseCooldownBetweenShot
    {
        get => baseCooldownBetweenShot;
        set => baseCooldownBetweenShot = value;
    }

    public float BasePowerPerVolley
    {
        get => basePowerPerVolley;
        // Sets both fields so the mana power scaling always restarts from this value.
        set { basePowerPerVolley = value; loadedPowerPerVolley = value; }
    }

    public float BaseAmmoPerVolley
    {
        get => baseAmmoPerVolley;
        set => baseAmmoPerVolley = value;
    }

    public int BaseRange
    {
        get => baseRange;
        set => baseRange = value;
    }

    public int BaseFiringArc
    {
        get => baseFiringArc;
        set => baseFiringArc = value;
    }

    public int DeviationArc
    {
        get => deviationArc;
        set => deviationArc = value;
    }

    public bool BulletSpread
    {
        get => bulletSpread;
        set => bulletSpread = value;
    }
    
    public int FinalRange => finalRange;

    public float FinalCooldownBetweenVolley => finalCooldownBetweenVolley;

    public string FiringSound
    {
        get => firingSound;
        set => firingSound = value;
    }

    public string StopSound
    {
        get => stopSound;
        set => stopSound = value;
    }

    public bool IsNullifyable
    {
        get => isNullifyable;
        set => isNullifyable = value;
    }
    
    /// <summary>
    /// Default chain type; subclasses override it.
    /// </summary>
    public virtual PluggableAI.FiringChainTypes FiringChainType => PluggableAI.FiringChainTypes.DirectFire;
    
    public FiringStates FiringState => firingState;

    public PayloadStates PayloadState => payloadState;

    public List<TargetAbleObject> TargetAvailableList
    {
        get => targetAvailableList;
        set => targetAvailableList = value;
    }
    
    public float CurrentCooldownVolley => currentCooldownVolley;

    protected override void Awake()
    {
        base.Awake();
        targetAvailableList = new List<TargetAbleObject>();
        // Allocated once so the per-scan box casts make no garbage.
        raycastHits = new RaycastHit[100];
    }

    protected override void Start()
    {
        base.Start();
        SetupBulletLayer();
        firingState = FiringStates.Idle;
        isFirstShotVolley = true;

        // Half the chord of the firing arc at full range. With arc 60 and range 100, sin(30°) is
        // 0.5, so halfWidth is 50. If finalRange is still 0 here, the box has no width.
        float rad = Mathf.Deg2Rad * baseFiringArc;
        float halfWidth = finalRange * Mathf.Sin(rad / 2);

        // The box is 2·halfWidth wide, 200 tall and 1 deep. The casts sweep it finalRange − 0.5
        // ahead, so its far face ends at finalRange.
        halfExtents = new Vector3(halfWidth, 100, 0.5f);
        weaponTarget = null;

        gunnerAccuracy = 0;
        
        int mass = ProjectilesDataManager.Inst.GetMassByID(projectileID);
        // A mass of 0 or less leaves bulletSpeed at 0, which never exceeds a target speed, so
        // predictive aiming stays off.
        if (mass > 0)
        {
            int propulsion = ProjectilesDataManager.Inst.GetPropulsionByID(projectileID);
            bulletSpeed = propulsion / mass;
        }
        else
        {
            bulletSpeed = 0;
        }
    }

    public override void Init(Airship airship)
    {
        currentAirship = airship;
        base.Init(airship);        
    }

    /// <summary>
    /// Clears the volley and reload counters and returns to Idle. The target and the between-shot
    /// timer keep their values.
    /// </summary>
    public override void ResetPart()
    {
        base.ResetPart();
        currentShot = 0;
        currentCooldownVolley = 0;
        firingState = FiringStates.Idle;
    }
    
    private void SetupBulletLayer()
    {
        // The parent's tag is parsed case-insensitively as a Faction. Enum.Parse throws if the tag
        // names no member, and factions other than the two listed get layer 0.
        string faction = gameObject.transform.parent.tag;
        Faction type = (Faction)System.Enum.Parse(typeof(Faction), faction, true);

        switch (type)
        {
            case Faction.WhiteFaction:
                bulletLayer = 12;
                break;
            case Faction.BlackFaction:
                bulletLayer = 13;
                break;
            default:
                bulletLayer = 0;
                break;
        }
    }

    /// <summary>
    /// Advances one frame. deltaTime drives shot spacing and reloadDeltaTime drives the reload, so
    /// the two can be scaled separately. Only one Shot can happen per call.
    /// </summary>
    public virtual void UpdateWeapon(float deltaTime, float reloadDeltaTime)
    {
        // There is no return here: the rest still runs with zeroed counters, so the state settles
        // to Idle and the payload check still updates.
        if (!isPowered || IsDestroyedOrReboot())
        {
            weaponTarget = null;
            currentShot = 0;
            currentCooldownVolley = 0;
            firingState = FiringStates.Idle;
        }

        // Once a trigger finds the payload insufficient, it is rechecked each frame until ammo and
        // power suffice, without consuming them.
        if (payloadState == PayloadStates.Insufficient)
        {
            bool isPayloadSufficient = IsCanConsumeAmmo(finalAmmoPerVolley) && IsCanConsumePower(basePowerPerVolley);
            payloadState = isPayloadSufficient ? PayloadStates.Sufficient : PayloadStates.Insufficient;
        }

        if (currentShot > 0)
        {
            // Fires when the timer has run out. Otherwise it counts down, so the first shot of a
            // volley waits the random delay set in SetTriggerFire.
            if (currentCooldownBetweenShot <= 0)
            {
                Shot();
            }
            else
            {
                currentCooldownBetweenShot -= deltaTime;
            }

            // Checked after Shot because Shot may have used the last shot, which switches the
            // state straight to Reloading.
            if (currentShot > 0)
            {
                firingState = FiringStates.Firing;
            }
            else
            {
                firingState = FiringStates.Reloading;
            }
        }
        else if (currentCooldownVolley > 0)
        {
            currentCooldownVolley -= reloadDeltaTime;

            // Reaching 0 or below ends the reload, and SetTriggerFire accepts a new trigger on the
            // next call.
            firingState = currentCooldownVolley <= 0 ? FiringStates.Idle : FiringStates.Reloading;
        }
        else
        {
            // Covers a reload that finished without passing through the branch above, for example
            // after the counters were zeroed.
            if (firingState == FiringStates.Reloading)
            {
                firingState = FiringStates.Idle;
            }
        }

        // && binds tighter than ||, so the target is dropped when it is set but no longer
        // available, or whenever the payload is insufficient.
        if (weaponTarget != null && !weaponTarget.IsTargetAvailable() || payloadState == PayloadStates.Insufficient)
        {
            weaponTarget = null;
        }
    }

    protected virtual void Shot()
    {
        // Spreads projectiles evenly across the collider width. With width 4 and 2 projectiles,
        // the step is 2 and minusOffset is 3, so the x offsets are -1 and +1. A single projectile
        // gets offset 0.
        float projSpawnOffsetX = PartCollider.bounds.size.x/ baseProjectilePerShot;
            
        //Minus half projectile size so it bind by the collide.
        float minusAmountEachSide = projSpawnOffsetX*0.5f;

        //Minus collider extends to make sure our shot always net to the collider.
        float minusOffset = PartCollider.bounds.extents.x + minusAmountEachSide;

        //Didive by 2 because we only want half of it for each left and right side.
        float halfAngle = baseFiringArc * 0.5f;

        // Drawn once per shot; every projectile of this shot builds on the same deviation.
        currentRandomAngle = RandomAngleGaussian();
        
        Vector3 targetAngle = Vector3.zero;
        if (weaponTarget == null)
        {
            // With no assigned target, the shot takes a random in-arc candidate, which is then
            // kept for later shots.
            weaponTarget = GetRandomAvailablePart();
        }

        if (weaponTarget != null)
        {
            if (isPredictAim)
            {
                // Prediction needs a bullet faster than the target; otherwise the intercept time
                // grows without settling, so the code aims straight at the target.
                if (bulletSpeed > weaponTarget.GetVelocity().magnitude)
                {
                    targetAngle = CalculateAimingMovementTarget(weaponTarget.transform.position, weaponTarget.GetVelocity()).eulerAngles;
                }
                else
                {
                    targetAngle = Quaternion.LookRotation(weaponTarget.transform.position - transform.position).eulerAngles;
                }
            }
            else
            {
                targetAngle = Quaternion.LookRotation(weaponTarget.transform.position - transform.position).eulerAngles;
            }
        }
        
        for (int i = 1; i <= baseProjectilePerShot; i++)
        {
            Vector3 projRot = transform.rotation.eulerAngles;

            // Spread fans the projectiles across the arc from the part's own rotation and ignores
            // the target. With arc 60 and 3 projectiles, the ratios 0.25, 0.5 and 0.75 give -15°,
            // 0° and +15°.
            if (bulletSpread)
            {
                float angleDivRatio = baseProjectilePerShot + 1;
                float ratio = i / angleDivRatio;

                float finalAngle = Mathf.Lerp(-halfAngle, halfAngle, ratio);

                projRot.y += finalAngle;
            }
            else
            {
                if (weaponTarget != null)
                {
                    // This replaces the part's rotation with the aim rotation, so deviation is
                    // added to the aim direction.
                    projRot = targetAngle;
                }

                if (i > 1)
                {
                    // Projectiles after the first add a jitter of -2° to 3° to the shot's angle,
                    // clamped to half the firing arc. The first uses the shot angle, which
                    // RandomAngleGaussian already bounds by newAngle.
                    float partOfDeviationAngle = Random.Range(-2.0f, 3.0f);
                    float target = currentRandomAngle + partOfDeviationAngle;
                    target = Mathf.Clamp(target, -halfAngle, halfAngle);
                    projRot.y += target;
                }
                else
                {
                    projRot.y += currentRandomAngle;
                }
            }

            Quaternion projectileRot = Quaternion.Euler(projRot);

            // The projectile travels finalRange on this weapon's faction layer and is then moved
            // sideways by its slot offset.
            GenericProjectile proj = BulletPoolManager.Inst.CreateBullet(ProjectileType, ProjectileID, transform.position, projectileRot, finalRange, bulletLayer);
            proj.OwnerAirship = this.currentAirship;

            // Flat bonuses are added before each percent, and each percent applies to Damage plus
            // the bonus so far. With Damage 100, a flat 10 and 20%, the bonus is 10 + 22 = 32 for
            // a non-regular projectile.
            proj.BonusDamage = (int)skillSystem.ShipWeaponDamageAmount;
            proj.transform.localPosition += new Vector3(projSpawnOffsetX * i - minusOffset, 0, 0);
            proj.BonusBlastRadius = proj.BlastRadius * currentAirship.PerformanceSystem.CurrentWeaponExplosiveRadius / 100;

            if (proj is RegularProjectile)
            {
                proj.BonusDamage += (int)skillSystem.WeaponBulletDamageAmount;
                proj.BonusDamage += (int)((proj.Damage + proj.BonusDamage) * (skillSystem.WeaponBulletDamagePercent / 100));
                proj.BonusBlastRadius += (int)skillSystem.WeaponBulletBlastRadiusAmount;
                proj.BonusBlastRadius += (int)((proj.BlastRadius + proj.BonusBlastRadius) * skillSystem.WeaponBulletBlastRadiusPercent/100);
            }

            proj.BonusDamage += (int)((proj.Damage + proj.BonusDamage) * (skillSystem.ShipWeaponDamagePercent / 100));
            // The shield bonus is a percent of base Damage only. The mana and nullifyable branches
            // below overwrite it rather than adding to it.
            proj.BonusDamageOnShield = (int)((skillSystem.WeaponDamageOnShieldPercent/100) * proj.Damage);

            if (IsContainTag(PartAndProjectileTag.Mana))
            {
                // The mana percent below multiplies only the accumulated BonusDamage, not Damage.
                proj.BonusDamage += (currentAirship.PerformanceSystem.CurrentManaWeaponDamage/100)*proj.Damage;
                
                proj.BonusDamage += (int)skillSystem.WeaponManaDamageAmount;
                proj.BonusDamage += (int)((skillSystem.WeaponManaDamagePercent/100)*proj.BonusDamage);

                proj.BonusDamageOnShield = (int)((skillSystem.WeaponManaDamageOnShieldPercent / 100) * proj.Damage);
                proj.BonusDamageOnShield += (int)skillSystem.WeaponManaDamageOnShieldAmount;
            }
            
            if(isNullifyable)
            {
                proj.BonusDamage += (int)skillSystem.WeaponInterceptorDamageAmount;
                proj.BonusDamage += (int)((skillSystem.WeaponInterceptorDamagePercent / 100) * proj.BonusDamage);
                
                proj.BonusDamageOnShield = (int)((skillSystem.WeaponInterceptorDamageOnShieldPercent / 100) * proj.Damage);
                proj.BonusDamageOnShield += (int)skillSystem.WeaponInterceptorDamageOnShieldAmount;
            }

            // Posted inside the loop, so the event sounds once per projectile.
            if (!string.IsNullOrEmpty(firingSound))
                AkSoundEngine.PostEvent(firingSound, gameObject);
        }

        // Added rather than assigned, so time overshot past 0 shortens the next gap.
        currentCooldownBetweenShot += baseCooldownBetweenShot;
        // When this reaches 0, UpdateWeapon moves to Reloading.
        currentShot--;
    }

    /// <summary>
    /// Recomputes every final stat from its base value, so repeated calls do not stack, except
    /// power and integrity, which build on whatever the base call leaves. Each step adds a flat
    /// amount first and then a percent of the new sum.
    /// </summary>
    public override void CalculateSkillModification()
    {
        base.CalculateSkillModification();

        //Modify Power Consumption
        finalPowerConsumption += (int)skillSystem.PartWeaponEnergyConsumptionAmount;
        finalPowerConsumption += (int)(finalPowerConsumption * skillSystem.PartWeaponEnergyConsumptionPercent / 100);

        //Modify Integrity
        finalIntegrity += (int)skillSystem.PartWeaponIntegrityAmount;
        finalIntegrity += (int)(finalIntegrity * skillSystem.PartWeaponIntegrityPercent/100);

        //Modify Range
        finalRange = baseRange + (int)skillSystem.ShipWeaponRangeAmount;
        finalRange += (int)(finalRange * skillSystem.ShipWeaponRangePercent/100);
        finalRange += finalRange * currentAirship.PerformanceSystem.CurrentCommandPartRangeBonus/100;
 
        //Modify Cooldown
        finalCooldownBetweenVolley = baseCooldownBetweenVolley + skillSystem.PartWeaponsReloadTimeAmount;
        finalCooldownBetweenVolley += finalCooldownBetweenVolley * (skillSystem.PartWeaponsReloadTimePercent/100);
        finalCooldownBetweenVolley += finalCooldownBetweenVolley * (currentAirship.PerformanceSystem.CurrentPartWeaponsReloadTime / 100);
        
        //Modify AmmoConsumption
        finalAmmoPerVolley = baseAmmoPerVolley + skillSystem.PartWeaponAmmoPerVolleyAmount;
        finalAmmoPerVolley += finalAmmoPerVolley * skillSystem.PartWeaponAmmoPerVolleyPercent/100;

        //Additional Skill
        if (ProjectilesDataManager.Inst.GetProjectileTypesByID(ProjectileID) == ProjectileTypes.Bullet)
        {
            finalRange += (int)skillSystem.WeaponBulletRangeAmount;
            finalRange += (int)(finalRange * skillSystem.WeaponBulletRangePercent / 100);

            finalCooldownBetweenVolley += skillSystem.WeaponBulletReloadSpeedAmount;
            finalCooldownBetweenVolley += finalCooldownBetweenVolley * skillSystem.WeaponBulletReloadSpeedPercent / 100;
        }
        // Potency reads finalCooldownBetweenVolley at this point, so the mana, interceptor and
        // condition reload changes that come later do not affect it.
        CalculatePotency(ProjectileID);

        if (IsContainTag(PartAndProjectileTag.Mana))
        {
            // The cast applies to the percent before dividing by 100, so a fractional percent is
            // dropped. basePowerPerVolley restarts from the value last set through its property.
            basePowerPerVolley = loadedPowerPerVolley;
            basePowerPerVolley += (int)skillSystem.PartManaWeaponPowerPerVolleyPercent / 100f * basePowerPerVolley;
            
            finalCooldownBetweenVolley += finalCooldownBetweenVolley * (skillSystem.WeaponManaReloadPercent/100);
            finalCooldownBetweenVolley += (int)skillSystem.WeaponManaReloadAmount;
            
            finalRange += (int)skillSystem.WeaponManaRangeAmount;
            finalRange += (int)((skillSystem.WeaponManaRangePercent/100)*finalRange);
            
            finalIntegrity += (int)skillSystem.WeaponManaIntegrityAmount;
            finalIntegrity += (int)((skillSystem.WeaponManaIntegrityPercent/100)*finalIntegrity);
            
            gunnerAccuracy += (int)skillSystem.WeaponManaAccuracyAmount;
            gunnerAccuracy += (int)((skillSystem.WeaponManaAccuracyPercent/100) * gunnerAccuracy);
        }

        // Nullifyable weapons get interceptor bonuses on top of any mana bonuses, in the same
        // amount-then-percent order.
        if(isNullifyable)
        {
            finalCooldownBetweenVolley += (int)skillSystem.PartInterceptorWeaponsReloadTimeAmount;
            finalCooldownBetweenVolley += (skillSystem.PartInterceptorWeaponsReloadTimePercent/100) * finalCooldownBetweenVolley;
            
            gunnerAccuracy += (int)skillSystem.WeaponInterceptorPartAccuracyAmount;
            gunnerAccuracy += (int)((skillSystem.WeaponInterceptorPartAccuracyPercent / 100) * gunnerAccuracy);
            
            finalIntegrity += (int)skillSystem.WeaponInterceptorIntegrityAmount;
            finalIntegrity += (int)((skillSystem.WeaponInterceptorIntegrityPercent / 100) * finalIntegrity);

            finalRange += (int)skillSystem.WeaponInterceptorRangeAmount;
            finalRange += (int)((skillSystem.WeaponInterceptorRangePercent / 100) * finalRange);
        }
    }

    /// <summary>
    /// Applied to the skill-adjusted reload. Pristine 2.0 becomes 1.8, Worn 2.2 and Broken 2.4; any
    /// other condition leaves it unchanged.
    /// </summary>
    public override void CalculateConditionModification()
    {
        base.CalculateConditionModification();

        // Condition scales reload after skills have been applied.
        switch (ItemWorldManager.Inst.GetItemCondition(UUID))
        {
            case ItemCondition.Pristine:
                finalCooldownBetweenVolley -= finalCooldownBetweenVolley * 0.1f;
                break;
            case ItemCondition.Worn:
                finalCooldownBetweenVolley += finalCooldownBetweenVolley * 0.1f; ;
                break;
            case ItemCondition.Broken:
                finalCooldownBetweenVolley += finalCooldownBetweenVolley * 0.2f;
                break;
        }
    }

    //Calculate damage potency
    protected virtual void CalculatePotency(string projectileID)
    {
        //Calcualte projectile damage per seconds
        //A volley time is calculate by (Number of shot * Cooldown Between Shot) + Cooldown Before Next Volley
        float volley = baseShotPerVolley * baseCooldownBetweenShot;
        // Example: 3 shots 0.2 apart give a volley of 0.6. With a 2.4 reload, one cycle takes 3.0,
        // and 2 projectiles per shot make 6 / 3 = 2 projectiles per second.
        float fullVolleyTime = finalCooldownBetweenVolley + volley;
        float preFinalPotency = (baseProjectilePerShot * baseShotPerVolley) / fullVolleyTime;

        ProjectileTypes projType = ProjectilesDataManager.Inst.GetProjectileTypesByID(ProjectileID);

        if (projType == ProjectileTypes.Lance)
        {
            finalPotency = ProjectilesDataManager.Inst.GetDamageByID(ProjectileID) + (int)skillSystem.WeaponLanceDamageAmount;
            finalPotency += (int)(finalPotency * skillSystem.WeaponLanceDamagePercent / 100);
        }
        else if (projType == ProjectileTypes.Bullet)
        {
            finalPotency = ProjectilesDataManager.Inst.GetDamageByID(ProjectileID) + (int)skillSystem.WeaponBulletDamageAmount;
            finalPotency += (int)(finalPotency * skillSystem.WeaponBulletDamagePercent / 100);
        }

        finalPotency += (int)skillSystem.ShipWeaponDamageAmount;
        finalPotency += (int)(finalPotency * skillSystem.ShipWeaponDamagePercent / 100);

        //Calculate damage based on explosive on damage per seconds
        if (ProjectilesDataManager.Inst.GetBlastRadiusByID(projectileID) > 0)
        {
            // Example: radius 4 gives an area of about 50.27, and sqrt(25.13)/2 ≈ 2.51. With a
            // falloff factor of 0.5, the lerp gives 0.75. Potency 100 becomes (100 + 251·0.75) · 2
            // ≈ 576 at 2 projectiles per second.
            float areaOfTheCircle = (Mathf.PI * ProjectilesDataManager.Inst.GetBlastRadiusByID(projectileID)) *
                                      ProjectilesDataManager.Inst.GetBlastRadiusByID(projectileID);

            float damageOnArea = finalPotency * (Mathf.Sqrt(areaOfTheCircle / 2) / 2);

            // Halfway between no falloff (1) and the projectile's factor.
            float falloffFactor = Mathf.Lerp(1, ProjectilesDataManager.Inst.GetFalloffFactorByID(projectileID), 0.5f);

            //Assume the half of the blast radius hit the bolt
            finalPotency = (finalPotency + (damageOnArea * falloffFactor)) * preFinalPotency;
        }
        else
        {
            finalPotency *= preFinalPotency;
        }
    }

    /// <summary>
    /// Adds enemy projectiles to the candidates, for nullifyable weapons only. The first item of
    /// each pooled list decides whether that whole list is targetable, and friendly layers are
    /// skipped.
    /// </summary>
    protected void ProcessTargetAvailableProjectilesPool(Dictionary<string, List<GenericProjectile>> pool, Vector3 pos, Vector3 forward, TargetPriority priority = TargetPriority.None)
    {
        if(!isNullifyable)
            return;

        foreach (KeyValuePair<string, List<GenericProjectile>> pair in pool)
        {
            //Check type of projectiles
            if (pair.Value[0].IsTargetAble)
            {
                foreach (GenericProjectile projectile in pair.Value)
                {
                    //Shouldn't be a friendly fire
                    if (IsBulletLayerTarget(projectile.gameObject.layer)) {

                        if (projectile.IsTargetAvailable())
                        {
                            ProcessTargetAvailable(projectile, pos, forward, priority);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same scan as the projectile pool, but friendliness is judged by the fighter's BulletLayer
    /// property rather than its GameObject layer.
    /// </summary>
    protected void ProcessTargetAvailableFighter(Dictionary<string, List<ParasiteFighter>> pool, Vector3 pos, Vector3 forward, TargetPriority priority = TargetPriority.None)
    {
        if (!isNullifyable)
            return;

        foreach (KeyValuePair<string, List<ParasiteFighter>> pair in pool)
        {
            //Check type of projectiles
            if (pair.Value[0].IsTargetAble)
            {
                foreach (ParasiteFighter fighter in pair.Value)
                {
                    //Shouldn't be a friendly fire
                    if (IsBulletLayerTarget(fighter.BulletLayer)) {
                        if (fighter.IsTargetAvailable())
                        {
                            ProcessTargetAvailable(fighter, pos, forward, priority);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the candidate list from scratch and resets the priority. Ships are prefiltered by
    /// the box cast, then each available part, fighter and projectile goes through the
    /// range-and-cone test in ProcessTargetAvailable.
    /// </summary>
    public void ProcessAllTargetAvailable(List<Airship> enemyAirships, TargetPriority priority = TargetPriority.None)
    {
        targetAvailableList.Clear();
        ResetPriority();

        Vector3 forward = cacheTransform.forward;
        Vector3 pos = cacheTransform.position;

        // Only colliders on the "Shuttle" layer are hit. Matching an enemy's MasterCollider admits
        // that ship's parts, which are then tested one by one.
        int cnt = Physics.BoxCastNonAlloc(pos, halfExtents, forward, raycastHits, cacheTransform.rotation, finalRange - 0.5f, 
            1<<LayerMask.NameToLayer("Shuttle"));

        for (int i = 0; i < cnt; i++)
        {
            foreach (Airship airship in enemyAirships)
            {
                // A ship whose master collider appears in the hits contributes every available
                // part that passes the cone test. Parts are not tested by the box itself.
                if (raycastHits[i].collider == airship.MasterCollider && airship!=null && !airship.IsShipDown())
                {
                    foreach (GenericPart genericPart in airship.PartSystem.PartList)
                    {
                        if (genericPart.IsTargetAvailable())
                        {
                            ProcessTargetAvailable(genericPart, pos, forward, priority);
                        }
                    }
                }
            }
        }

        //Check For ParasiteFighter

        Dictionary<string, List<ParasiteFighter>> fighterPool = BulletPoolManager.Inst.GetParasiteFighterPools();

        ProcessTargetAvailableFighter(fighterPool, pos, forward, priority);
        ProcessAllProjectileAvailable(priority, pos, forward);
    }

    /// <summary>
    /// Does not clear the list or reset priority, so its results add to those of the last full
    /// scan.
    /// </summary>
    public void ProcessAllProjectileAvailable(TargetPriority priority)
    {
        ProcessAllProjectileAvailable(priority, cacheTransform.position, cacheTransform.forward);
    }

    private void ProcessAllProjectileAvailable(TargetPriority priority, Vector3 pos, Vector3 forward)
    {
        //Check for Generic Projectiles
        if (isNullifyable)
        {
            Dictionary<string, List<GenericProjectile>> missiles = BulletPoolManager.Inst.GetPoolProjectileType(ProjectileTypes.Missile);
            Dictionary<string, List<GenericProjectile>> mine = BulletPoolManager.Inst.GetPoolProjectileType(ProjectileTypes.Mine);
            Dictionary<string, List<GenericProjectile>> bullets = BulletPoolManager.Inst.GetPoolProjectileType(ProjectileTypes.Bullet);

            ProcessTargetAvailableProjectilesPool(missiles, pos, forward, priority);
            ProcessTargetAvailableProjectilesPool(mine, pos, forward, priority);
            ProcessTargetAvailableProjectilesPool(bullets, pos, forward, priority);
        }
    }

    /// <summary>
    /// Center keeps the candidate with the smallest angle off forward, and Closest the one with the
    /// smallest squared distance. Each in-arc candidate is added to the list whatever the priority.
    /// For None, only the arc test applies.
    /// </summary>
    public void ProcessTargetAvailable(TargetAbleObject target, Vector3 pos, Vector3 forward, TargetPriority priority = TargetPriority.None)
    {
        switch (priority)
        {
            case TargetPriority.Center:        
                float angle = GetTargetAngle(pos, target.CacheTransform.position, forward);
                
                if (angle != -1)
                {
                    if (angle < priorityCompare)
                    {
                        firstPriorTarget = target;
                        priorityCompare = angle;
                    }
                    targetAvailableList.Add(target);
                }
                break;

            case TargetPriority.Closest:
                float dist = GetTargetSqrMagnitude(pos, target.CacheTransform.position, forward);
                if (dist != -1)
                {
                    if (dist < priorityCompare)
                    {
                        firstPriorTarget = target;
                        priorityCompare = dist;
                    }
                    targetAvailableList.Add(target);
                }
                break;
            
            case TargetPriority.None:
                bool result = IsPositionInFiringArc(pos, target.CacheTransform.position, forward);
                if (result)
                {
                    targetAvailableList.Add(target);
                }
                break;
        }
    }

    /// <summary>
    /// Uniform pick over the candidate list; returns null when nothing is in arc.
    /// </summary>
    public virtual TargetAbleObject GetRandomAvailablePart()
    {
        if(targetAvailableList.Count > 0)
        {
            int rand = Random.Range(0, targetAvailableList.Count);
            return targetAvailableList[rand];
        }
        else
        {
            return null;
        }
    }

    public void ResetPriority()
    {
        priorityCompare = float.MaxValue;
        firstPriorTarget = null;
    }

    /// <summary>
    /// Falls back to a random candidate when the last scan ran with priority None or found no
    /// scored target.
    /// </summary>
    public virtual TargetAbleObject GetFirstPriorityTarget()
    {
        if (firstPriorTarget != null)
        {
            return firstPriorTarget;
        }
        return GetRandomAvailablePart();
    }

    public float GetPotency()
    {
        return finalPotency;
    }

    /// <summary>
    /// Remaining reload as a fraction, starting at 1 when triggered. It stays there through the
    /// volley because the countdown starts only after the last shot.
    /// </summary>
    public virtual float GetReloadTimeRatio()
    {
        return currentCooldownVolley / finalCooldownBetweenVolley;
    }

    protected bool IsPositionInFiringArc(Vector3 pos, Vector3 targetPos, Vector3 forward)
    {
        return GetTargetAngle(pos, targetPos, forward) != -1;
    }

    /// <summary>
    /// Returns -1 when the target is out of range or outside the cone. The angle is measured in 3D,
    /// so height counts. With range 100 and arc 60, a target 120 away or 40° off forward gets -1.
    /// </summary>
    protected float GetTargetSqrMagnitude(Vector3 pos, Vector3 targetPos, Vector3 forward)
    {
        Vector3 dirToTarget = targetPos - pos;

        //Do a distance check first
        if (dirToTarget.sqrMagnitude > finalRange * finalRange)
        {
            return -1;
        }

        float angle = Vector3.Angle(dirToTarget, forward);

        if (angle <= baseFiringArc * 0.5f)
        {
            return dirToTarget.sqrMagnitude;
        }

        return -1;
    }

    /// <summary>
    /// Vector3.Angle is never negative, so -1 cannot collide with a real angle. The limit is
    /// inclusive: exactly half the arc still counts.
    /// </summary>
    protected float GetTargetAngle(Vector3 pos, Vector3 targetPos, Vector3 forward)
    {
        Vector3 dirToTarget = targetPos - pos;

        //Do a distance check first
        if (dirToTarget.sqrMagnitude > finalRange * finalRange)
        {
            return -1;
        }

        float angle = Vector3.Angle(dirToTarget, forward);

        if (angle <= baseFiringArc * 0.5f)
        {
            return angle;
        }

        return -1;
    }

    public string GetFiringState()
    {
        return firingState.ToString();
    }

    /// <summary>
    /// Starts a volley unless one is running or a reload is pending. On success it loads the shots
    /// and the reload and takes power and ammo up front. An insufficient payload sets the state
    /// that UpdateWeapon rechecks each frame.
    /// </summary>
    public void SetTriggerFire(TargetAbleObject target = null, bool predictAim = false)
    {
        // Beam weapons are signalled before the guard, so a press registers even while a volley is
        // running or reloading.
        BeamWeaponPart beam = this as BeamWeaponPart;
        if (beam != null)
        {
            beam.SignalPressingFiredButton();
        }
        
        if (currentShot != 0 || firingState == FiringStates.Reloading)
        {
            return;
        }

        weaponTarget = target;
        // Prediction is on if either the caller or the skill system asks for it.
        isPredictAim = predictAim || skillSystem.IsPredictionAimimg;

        bool isPayloadSufficient = IsCanConsumeAmmo(finalAmmoPerVolley) && IsCanConsumePower(basePowerPerVolley);
        payloadState = isPayloadSufficient ? PayloadStates.Sufficient : PayloadStates.Insufficient;

        if (isPayloadSufficient)
        {
            currentShot = baseShotPerVolley;
            currentCooldownVolley = finalCooldownBetweenVolley;
            // The first shot waits 0.1 to 0.3 times the reload, capped at a factor of 1. A 2 s
            // reload gives 0.1–0.3 s, and a 0.5 s reload gives 0.05–0.15 s.
            currentCooldownBetweenShot = Random.Range(0.1f, 0.3f) * Mathf.Clamp01(currentCooldownVolley);

            ConsumePower(basePowerPerVolley);
            ConsumeAmmo(finalAmmoPerVolley);
        }
    }

    /// <summary>
    /// Ends the volley early. The reload was already loaded at trigger, so the next update goes
    /// into Reloading.
    /// </summary>
    public void StopTriggerFiring()
    {
        weaponTarget = null;
        currentShot = 0;
    }

    public TargetAbleObject GetCurrentWeaponTarget()
    {
        return weaponTarget;
    }

    public void SetWeaponTarget(TargetAbleObject target)
    {
        weaponTarget = target;
    }

    /// <summary>
    /// The bullet accuracy bonus is applied to the incoming value before the comparison. The
    /// Gaussian is recached only when the result differs from the stored accuracy.
    /// </summary>
    public void SetGunnerAccuracy(int gunnerAccuracy)
    {
        if (ProjectilesDataManager.Inst.GetProjectileTypesByID(projectileID) == ProjectileTypes.Bullet)
        {
            gunnerAccuracy += (int)skillSystem.BulletAccuracyAmount;
            gunnerAccuracy += (int)(gunnerAccuracy * (skillSystem.BulletAccuracyPercent / 100));
        }

        if (this.gunnerAccuracy != gunnerAccuracy)
        {
            this.gunnerAccuracy = gunnerAccuracy;
            CachingRandomAngleGaussian();
        }
    }

    /// <summary>
    /// Sweeps the same box as the target scan and records the outcome in isHit for the gizmo.
    /// </summary>
    public bool IsShipCollideInFiringArc(Airship enemy)
    {
        int cnt = Physics.BoxCastNonAlloc(cacheTransform.position, halfExtents, cacheTransform.forward, raycastHits,
            cacheTransform.rotation, finalRange - 0.5f, 1 << LayerMask.NameToLayer("Shuttle"));

        for (int i = 0; i < cnt; i++)
        {
            if (raycastHits[i].collider == enemy.MasterCollider)
            {
                isHit = true;
                return true;
            }
        }

        isHit = false;
        return false;
    }

    /// <summary>
    /// Rejects only layers of the weapon's own faction, as listed in the cases. A weapon on layer 0
    /// treats every layer as a target.
    /// </summary>
    private bool IsBulletLayerTarget(int targetLayer)
    {
        switch (bulletLayer)
        {
            case 12: //WhiteFaction Layer
                if (targetLayer == 12 || targetLayer == 10) //WhiteFaction and WhiteFactionNoHit Layer
                {
                    return false;
                }
                break;
            case 13: //BlackFaction Layer
                if (targetLayer == 13 || targetLayer == 11) //BlackFaction and BlackFactionNoHit Layer
                {
                    return false;
                }
                break;
            default:
                break;
        }

        return true;
    }

    protected readonly float[] preCalculateQuantile = new float[]
    {
        0.8416212f, // 0.6
        1.2815516f, // 0.8
        1.6448536f, // 0.9
        1.959964f, // 0.95
        2.3263478f, // 0.98
        2.5758293f, // 0.99
        3.0902324f, // 0.998
        3.2905266f, // 0.999
        3.8905919f, // 0.9999
        4.4171734f, // 0.99999
        4.8916383f, // 0.999999
        5.326724f, // 0.9999999
        5.7307286f, // 0.99999999
        6.1094103f // 0.999999999
    };

    /// <summary>
    /// Example with deviationArc 20. At accuracy 0, confidenceLevel is 32.5, newAngle is (20 −
    /// 6.5)·0.5 = 6.75 and sigma is 6.75/3 = 2.25. At accuracy 100, these become 50, 5 and 1, which
    /// narrows the spread.
    /// </summary>
    protected void CachingRandomAngleGaussian()
    {
        float accurancyDecimal = gunnerAccuracy / 100.0f;
        float confidenceLevel = Mathf.Lerp(65, 100, accurancyDecimal) / 2;

        newAngle = ((deviationArc - (deviationArc * confidenceLevel) * 0.01f)) * 0.5f;
        
        float addRange = Mathf.Lerp(3, 5, accurancyDecimal);

        mean = 0;
        sigma = (newAngle - mean) / addRange;
    }

    /// <summary>
    /// Lazily computes the parameters when sigma is 0. With deviationArc 0, sigma stays 0, so it
    /// recomputes on every call and returns 0.
    /// </summary>
    protected float RandomAngleGaussian()
    {
        if (sigma == 0)
        {
            CachingRandomAngleGaussian();
        }

        float randomFloatNormal = RandomFromStandardNormalDistribution();

        return Mathf.Clamp(randomFloatNormal * sigma + mean, -newAngle, newAngle);
    }

    /// <summary>
    /// Marsaglia polar method. Points are drawn in the square until one falls strictly inside the
    /// unit circle and off the origin, which keeps Log(w) finite and the result standard normal.
    /// </summary>
    protected float RandomFromStandardNormalDistribution()
    {
        float x1, x2, w;

        do
        {
            x1 = 2.0f * Random.value - 1.0f;
            x2 = 2.0f * Random.value - 1.0f;
            w = x1 * x1 + x2 * x2;
        } 
        while (w >= 1.0f || w == 0);

        float randomVariable;

        // Either scaled coordinate is a standard normal value, so one is picked at random and the
        // other is discarded.
        int binaryChoice = Random.Range(0, 2);

        if (binaryChoice == 0)
        {
            randomVariable = x1;
        }
        else
        {
            randomVariable = x2;
        }

        return randomVariable * Mathf.Sqrt((-2.0f * Mathf.Log(w)) / w);
    }

    static int maxIterations = 20;
    static float convergenceThreshold = 0.001f;

    /// <summary>
    /// Aims at the predicted intercept point. The ray is visible in the editor's Scene view for 2
    /// seconds.
    /// </summary>
    protected Quaternion CalculateAimingMovementTarget(Vector3 targetPosition, Vector3 targetVelocity)
    {
        Vector3 predictedPostion = PredictTargetPosition(targetPosition, targetVelocity);
        Vector3 to = predictedPostion - transform.position;
        Quaternion quaternion = Quaternion.LookRotation(to);
        
        Debug.DrawRay(transform.position, to, Color.blue, 2.0f);
        return quaternion;
    }
    
    /// <summary>
    /// Fixed-point iteration: travel time to the current estimate moves the target forward, and
    /// that repeats until the estimate moves less than 0.001 or 20 passes are done. Example: target
    /// 100 away, speed 50 and target moving 10 sideways give 2 s (20 units), then about 2.04 s, and
    /// so on. Shot only calls this when bulletSpeed exceeds the target speed, so the division has a
    /// nonzero divisor.
    /// </summary>
    private Vector3 PredictTargetPosition(Vector3 targetPosition, Vector3 targetVelocity)
    {
        Vector3 estimatedPosition = targetPosition;
        
        float squaredDistance = (transform.position - estimatedPosition).sqrMagnitude;
        
        int index;
        
        for (index = 0; index < maxIterations; index++)
        {
            float time = Mathf.Sqrt(squaredDistance) / bulletSpeed;

            Vector3 newEstimatedPosition = targetPosition + targetVelocity * time;

            float squaredDifference = (estimatedPosition - newEstimatedPosition).sqrMagnitude;

            estimatedPosition = newEstimatedPosition;

            if (squaredDifference < convergenceThreshold * convergenceThreshold)
            {
                break;
            }
            
            squaredDistance = (transform.position - newEstimatedPosition).sqrMagnitude;
        }
        return estimatedPosition;
    }
    
    /// <summary>
    /// The colour shows the state: grey when destroyed or rebooting, then red for Firing, yellow
    /// for Reloading and green for Idle. The lines mark both arc edges and the forward ray at
    /// finalRange.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        if (IsDestroyedOrReboot())
        {
            Gizmos.color = Color.gray;
        }
        else
        {
            switch (firingState)
            {
                case FiringStates.Firing:
                    Gizmos.color = Color.red;
                    break;
                case FiringStates.Reloading:
                    Gizmos.color = Color.yellow;
                    break;
                case FiringStates.Idle:
                    Gizmos.color = Color.green;
                    break;
            }
        }

        //Firing Arc
        Quaternion leftRayRotation = Quaternion.AngleAxis(baseFiringArc * 0.5f, transform.up);
        Vector3 leftRayDirection = transform.position + leftRayRotation * transform.forward * finalRange;
        Gizmos.DrawLine(transform.position, leftRayDirection);

        leftRayRotation = Quaternion.AngleAxis(baseFiringArc * -0.5f, transform.up);
        leftRayDirection = transform.position + leftRayRotation * transform.forward * finalRange;

        Gizmos.DrawLine(transform.position, leftRayDirection);
        Gizmos.DrawLine(transform.position, transform.position + transform.forward * finalRange);

        //Pointing towards target
        if (weaponTarget != null)
        {
            Gizmos.color = Color.white;
            Gizmos.DrawLine(transform.position, weaponTarget.transform.position);
        }

        // Green when the last IsShipCollideInFiringArc call found the enemy, red otherwise.
        if (isHit)
        {
            Gizmos.color = Color.green;
        }
        else
        {
            Gizmos.color = Color.red;
        }

        // Outlines the swept box as a flat rectangle from the part to finalRange. Height is not
        // drawn.
        if (halfExtents != Vector3.zero)
        {
            Vector3 near1 = transform.position + transform.right * halfExtents.x;
            Vector3 near2 = transform.position + -transform.right * halfExtents.x;
            Vector3 far1 = transform.position + transform.forward * finalRange + transform.right * halfExtents.x;
            Vector3 far2 = transform.position + transform.forward * finalRange + -transform.right * halfExtents.x;

            Gizmos.DrawLine(near1, far1);
            Gizmos.DrawLine(near2, far2);

            Gizmos.DrawLine(near1, near2);
            Gizmos.DrawLine(far1, far2);
        }
    }
}
