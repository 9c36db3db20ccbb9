/*
 * Simulates one small combat craft from spawn to elimination: it moves under physics forces, picks
 * targets inside a firing arc, fires volleys of pooled projectiles, regenerates integrity and
 * takes damage from hits and blasts. Init must run on each spawn before the frame loops, because
 * it resets all runtime state, sizes the box cast, builds colliders and the optional shield, and
 * gives the Rigidbody its starting impulse. Each frame, Update runs regeneration, the weapon
 * timers and the state controller, and FixedUpdate turns the values set by the Control methods
 * into forces. Targeting fills a shared list and a priority slot that the state controller reads
 * back. When IsNetwork is set, local simulation stops and OnRender copies the replicated state
 * onto the craft instead.
 */
using System;
using System.Collections.Generic;
using AK.Wwise;
using Fusion;
using Projectiles;
using PluggableAI;
using UnityEngine;
using Random = UnityEngine.Random;

public class ParasiteFighter : TargetAbleObject
{
    /// <summary>
    /// Torque, manoeuvringThrust, propulsion and mass are divided by scaleFactor before they reach
    /// the Rigidbody, so their stored values are 1000 times the physics values.
    /// </summary>
    protected float torque;
    public float Torque { get => torque; set => torque = value; }
    protected float manoeuvringThrust;
    public float ManoeuvringThrust { get => manoeuvringThrust; set => manoeuvringThrust = value; }
    protected int integrityRegenerationPerSecond;
    public int IntegrityRegenerationPerSecond { get => integrityRegenerationPerSecond; set => integrityRegenerationPerSecond = value; }
    protected string fighterID;
    public string FighterID { get => fighterID; set => fighterID = value; }
    protected int prefabID;
    public int PrefabID { get => prefabID; set => prefabID = value; }
    protected int hitpoint;
    public int Hitpoint { get => hitpoint; set => hitpoint = value; }
    protected int damageResistance;
    public int DamageResistance { get => damageResistance; set => damageResistance = value; }
    protected int shieldCapacity;
    public int ShieldCapacity { get => shieldCapacity; set => shieldCapacity = value; }
    protected int rechargeRate;
    public int RechargeRate { get => rechargeRate; set => rechargeRate = value; }
    protected int returnRange;
    public int ReturnRange { get => returnRange; set => returnRange = value; }
    protected int mass;
    public int Mass { get => mass; set => mass = value; }
    protected float aerodynamic;
    public float Aerodynamic { get => aerodynamic; set => aerodynamic = value; }
    protected int propulsion;
    public int Propulsion { get => propulsion; set => propulsion = value; }
    protected bool isIgnoreCollide;
    public bool IsIgnoreCollide { get => isIgnoreCollide; set => isIgnoreCollide = value; }
    protected string aiType;
    public string AIType { get => aiType; set => aiType = value; }
    protected int captainID;
    public int CaptainID { get => captainID; set => captainID = value; }
    protected int gunnerID;
    public int GunnerID { get => gunnerID; set => gunnerID = value; }
    protected int navigatorID;
    public int NavigatorID { get => navigatorID; set => navigatorID = value; }
    protected int engineerID;
    public int EngineerID { get => engineerID; set => engineerID = value; }
    protected int quartermasterID;
    public int QuartermasterID { get => quartermasterID; set => quartermasterID = value; }
    protected ProjectileTypes projectileType;
    public ProjectileTypes ProjectileType { get => projectileType; set => projectileType = value; }
    protected string projectileID;
    public string ProjectileID { get => projectileID; set => projectileID = value; }
    protected int weaponDirection;
    public int WeaponDirection { get => weaponDirection; set => weaponDirection = value; }
    protected int weaponRange;
    public int WeaponRange { get => weaponRange; set => weaponRange = value; }
    protected int firingArc;
    public int FiringArc { get => firingArc; set => firingArc = value; }
    protected bool isNullifyable;
    public bool IsNullifyable { get => isNullifyable; set => isNullifyable = value; }
    protected float cooldownBetweenVolley;
    public float CooldownBetweenVolley { get => cooldownBetweenVolley; set => cooldownBetweenVolley = value; }
    protected int shotPerVolley;
    public int ShotPerVolley { get => shotPerVolley; set => shotPerVolley = value; }
    protected int projectilePerShot;
    public int ProjectilePerShot { get => projectilePerShot; set => projectilePerShot = value; }
    protected float cooldownBetweenShot;
    public float CooldownBetweenShot { get => cooldownBetweenShot; set => cooldownBetweenShot = value; }
    protected int ammoPerVolley;
    public int AmmoPerVolley { get => ammoPerVolley; set => ammoPerVolley = value; }
    protected int ammoStorage;
    public int AmmoStorage { get => ammoStorage; set => ammoStorage = value; }
    protected string spawnSound;
    public string SpawnSound { get => spawnSound; set => spawnSound = value; }
    protected string despawnSound;
    public string DespawnSound { get => despawnSound; set => despawnSound = value; }
    protected string actionSound;
    public string ActionSound { get => actionSound; set => actionSound = value; }
    
    /// <summary>
    /// Fire point for projectiles; when it is null, Shot fires from this object's own transform.
    /// </summary>
    [SerializeField] [Header("Optional (Can be null)")] private Transform firingVfxOrigin;
    [SerializeField] private Animator animator;
    [SerializeField] private bool hasFiringAnimationTrigger = false;
    /// <summary>
    /// Cached hash of the "isFired" animator trigger, set in Awake so Shot does not hash the string
    /// on every shot.
    /// </summary>
    private int isFiredHash;
    
    protected Airship currentAirship;
    protected int currentIntegrity;
    protected int currentAmmo;
    /// <summary>
    /// Shots still to fire in the current volley. While this is non-zero, SetTriggerFire refuses to
    /// start a new volley.
    /// </summary>
    protected int currentShot;
    /// <summary>
    /// Seconds until the next shot of the volley. Shot adds to it rather than assigning, so a
    /// frame's overshoot carries over.
    /// </summary>
    protected float currentCooldownBetweenShot;
    /// <summary>
    /// Cooldown set when a volley starts. It only counts down after the last shot, so it marks the
    /// gap between volleys.
    /// </summary>
    protected float currentCooldownVolley;
    protected FiringStates firingState;
    protected PayloadStates payloadState;
    protected List<TargetAbleObject> targetAvailableList;
    protected TargetAbleObject weaponTarget;
    /// <summary>
    /// Best angle or squared distance found in the current targeting pass. ResetPriority starts it
    /// at float.MaxValue.
    /// </summary>
    protected float priorityCompare;
    protected TargetAbleObject firstPriorTarget;
    /// <summary>
    /// Gaussian aim offset in degrees, drawn once per volley in SetTriggerFire and shared by every
    /// shot of that volley.
    /// </summary>
    protected float currentRandomAngle;
    protected int gunnerAccuracy;
    protected int bulletLayer;
    protected bool isEliminated = false;
    public bool IsEliminated { get => isEliminated; set => isEliminated = value; }
    protected bool isReturned = false;
    public bool IsReturned { get => isReturned; set => isReturned = value; }
    protected bool bulletSpread = false;
    public bool BulletSpread { get => bulletSpread; set => bulletSpread = value; }
    protected GameObject childColliderContainer;
    protected CapsuleCollider collideCapsule;
    public ParasiteStateController StateController { get => stateController; set => stateController = value; }
    public Rigidbody Rigid { get => rigid; set => rigid = value; }
    protected Rigidbody rigid;
    protected ParasiteStateController stateController;
    protected float maxTurnSpeed;
    public float MaxTurnSpeed { get => maxTurnSpeed; set => maxTurnSpeed = value; }
    protected float currentAcceleration;
    protected float currentTurning;
    protected float currentPortStarboardSpeed;
    protected RaycastHit[] raycastHits;
    /// <summary>
    /// Half-size of the targeting box cast, computed in Init from weaponRange and firingArc.
    /// </summary>
    protected Vector3 halfExtents;
    /// <summary>
    /// Fixed 20-slot buffer for explosion overlaps. Colliders past the 20th are not seen.
    /// </summary>
    protected Collider[] explodeColliders;
    protected ParasiteFighterShield projectileShield;
    public Airship CurrentAirship { get => currentAirship; set => currentAirship = value; }
    public int CurrentAmmo { get => currentAmmo; set => currentAmmo = value; }
    public int CurrentShot { get => currentShot; set => currentShot = value; }
    public FiringStates FiringState { get => firingState; set => firingState = value; }
    public PayloadStates PayloadState { get => payloadState; set => payloadState = value; }
    public List<PartAndProjectileTag> Tags { get => tags; set => tags = value; }

    protected List<PartAndProjectileTag> tags;
    /// <summary>
    /// True between a played spawn sound and its despawn sound, so each of them is posted only once
    /// per life.
    /// </summary>
    private bool isSpawnSoundPlay;
    public float CurrentCooldownVolley { get => currentCooldownVolley; set => currentCooldownVolley = value; }
    //Network parameters
    public bool IsNetwork { get => isNetwork; set => isNetwork = value; }
    public int BulletLayer { get => bulletLayer; set => bulletLayer = value; }
    private bool isNetwork;
    private float newAngle;
    private float mean;
    /// <summary>
    /// Cached Gaussian parameters. They are computed lazily while sigma is 0 and then reused.
    /// </summary>
    private float sigma;

    /// <summary>
    /// Keeps OnRender from sending the intercept RPC more than once.
    /// </summary>
    protected bool isSendIntercepted = false;

    private readonly float scaleFactor = 1000;

    /// <summary>
    /// Fractional integrity carried between frames, so slow regeneration is not lost to integer
    /// truncation.
    /// </summary>
    private float integrityRegenerationRemainder;

    protected override void Awake()
    {
        base.Awake();
        targetAvailableList = new List<TargetAbleObject>();
        collideCapsule = transform.GetComponent<CapsuleCollider>();
        rigid = transform.GetComponent<Rigidbody>();
        stateController = new ParasiteStateController(this);
        // Buffers for the non-allocating physics queries are allocated once here and reused on
        // every call.
        explodeColliders = new Collider[20];
        raycastHits = new RaycastHit[10];
        isFiredHash = Animator.StringToHash("isFired");
    }

    public void Init(int layer)
    {
        // Every spawn starts with full ammo and integrity, an empty volley and no target.
        currentAmmo = ammoStorage;
        currentIntegrity = hitpoint;
        currentShot = 0;
        currentCooldownVolley = 0;
        firingState = FiringStates.Idle;
        weaponTarget = null;
        isEliminated = false;
        isReturned = false;
        // isNetwork is cleared here, so a networked copy has to set IsNetwork after Init, not
        // before.
        isNetwork = false;
        isSendIntercepted = false;
        // Spawn layers 12 and 10 give bullet layer 12, and 13 and 11 give 13. Any other layer
        // keeps the previous bulletLayer.
        if (layer is 12 or 10)
            bulletLayer = 12;
        if (layer is 13 or 11)
            bulletLayer = 13;
        // The flag stops a repeated Init from playing the spawn sound again until a despawn has
        // cleared it.
        if (spawnSound != String.Empty && !isSpawnSoundPlay)
        {
            isSpawnSoundPlay = true;
            AkSoundEngine.PostEvent(spawnSound, this.gameObject);

        }
            

        // With weaponRange 100 and firingArc 60, sin(30°) is 0.5, so the chord value is 50. As the
        // x half-extent, this gives the box a full width equal to the arc's chord at full range.
        float chordLength = weaponRange * (Mathf.Sin(firingArc * Mathf.Deg2Rad / 2f));
        halfExtents = new Vector3(chordLength, 0.5f, 0.5f);

        //Enable Collide Area 
        if (collideCapsule != null)
            collideCapsule.enabled = true;
        // A craft that ignores collisions gets no child trigger box.
        if(!isIgnoreCollide)
            CreateChildCollider();

        if (rigid != null)
        {
            rigid.velocity = Vector3.zero;
            rigid.angularVelocity = Vector3.zero;
            // Velocity is zeroed before the launch impulse, so a reused pooled craft does not keep
            // its old motion. Propulsion 5000 gives an impulse of 5.
            this.rigid.AddForce(transform.forward * (Propulsion / scaleFactor), ForceMode.Impulse);
            rigid.mass = mass / scaleFactor;
        }

        // weaponDirection holds an OrientationTypes value as an int.
        stateController.FixedEngageSide = ((OrientationTypes)weaponDirection);
        stateController.SetParasiteDefaultState(AirshipManager.Inst.parasiteDefaultState);
        // The estimate takes steady turn rate as torque over angular drag, minus one fixed step of
        // torque, over the y inertia, then converts it to degrees. Torque 2000, drag 0.5, step
        // 0.02 and inertia 1 give (4 − 0.04) / 1 rad/s, about 226.9°/s.
        maxTurnSpeed = ((torque / scaleFactor / rigid.angularDrag) - Time.fixedDeltaTime * (torque / scaleFactor)) / rigid.inertiaTensor.y * Mathf.Rad2Deg;
        if (shieldCapacity > 0)
        {
            // The shield is built after bulletLayer is set, because its collider uses that layer.
            CreateShieldColliderCapsule();
        }
    }

    //Preparation for Disengage
    public void SetupAirship(Airship airship, List<Airship> enemies)
    {
        this.currentAirship = airship;
        // Gives the state controller the enemy list it uses for later decisions.
        stateController.SetupEnemyShip(enemies);
    }
    
    protected void Update()
    {
        // An eliminated craft neither regenerates nor thinks. A networked copy still regenerates
        // locally but leaves weapons and AI to the owner.
        if (isEliminated)
            return;

        float deltaTime = Time.deltaTime;
        UpdateIntegrity(deltaTime);
        if (!isNetwork)
        {
            UpdateWeapon(deltaTime);
            stateController.UpdateState();
        }
    }

    protected void FixedUpdate()
    {
        if (!isNetwork)
        {
            stateController.FixedUpdateState();
            // Physics forces are applied only on the simulating side. Remote copies get their
            // velocity from OnRender.
            UpdateMovement();
        }
    }

    protected void UpdateMovement()
    {
        //Going StraightForward or StraightBackward
        if (currentAcceleration != 0)
        {
            // Forward thrust uses propulsion and reverse uses the weaker manoeuvringThrust. The
            // negative percent keeps the force pointing backward. Propulsion 3000 at 0.5 pushes
            // forward with 1.5.
            if (currentAcceleration > 0)
                rigid.AddForce(rigid.transform.forward * (((this.propulsion / scaleFactor) * currentAcceleration)), ForceMode.Force);
            else
                rigid.AddForce(rigid.transform.forward * (((this.manoeuvringThrust / scaleFactor) * currentAcceleration)), ForceMode.Force);
        }

        //Going PortSide or StarboardSide
        if (currentPortStarboardSpeed != 0)
        {
            rigid.AddForce(rigid.transform.right * (((this.manoeuvringThrust / scaleFactor) * currentPortStarboardSpeed)), ForceMode.Force);

        }

        //Going Left Right
        if (currentTurning != 0)
        {
            // Turning is torque about the craft's up axis, scaled by the −1..1 style percent set
            // through ControlTurning.
            rigid.AddTorque(rigid.transform.up * ((this.torque / scaleFactor) * currentTurning), ForceMode.Force);
        }
    }
    
    protected void UpdateIntegrity(float deltaTime)
    {
        if (integrityRegenerationPerSecond > 0)
        {
            // At 3 per second with 0.1 s frames, frames one to three add 0 while the remainder
            // grows to 0.9. Frame four reaches 1.2, adds 1 and keeps 0.2.
            float amount = integrityRegenerationPerSecond * deltaTime + integrityRegenerationRemainder;
            int wholeAmount = (int)amount;
            integrityRegenerationRemainder = amount - wholeAmount;
            currentIntegrity += wholeAmount;
            // Integrity is capped at hitpoint.
            if (currentIntegrity > hitpoint)
                currentIntegrity = hitpoint;
        }
    }

    protected void UpdateWeapon(float deltaTime)
    {
        // Once out of ammo, payload is checked again every frame. It only turns Sufficient if ammo
        // has been raised by something outside this loop.
        if (payloadState == PayloadStates.Insufficient) 
        {
            var enoughPayload = currentAmmo > ammoPerVolley;
            payloadState = enoughPayload? PayloadStates.Sufficient : PayloadStates.Insufficient;
        }
        
        // Three phases: shots are firing while currentShot > 0, then the volley cooldown drains
        // (Reloading), then the state drops to Idle.
        if (currentShot > 0)
        {
            if (currentCooldownBetweenShot <= 0)
            {
                
                Shot();
            }
            else
            {
                currentCooldownBetweenShot -= deltaTime;
            }

            // If the shot just fired was the last one, the state switches to Reloading in the same
            // frame.
            if (currentShot > 0)
                firingState = FiringStates.Firing;
            else
                firingState = FiringStates.Reloading;
        }
        else if (currentCooldownVolley > 0)
        {
            currentCooldownVolley -= deltaTime;
            firingState = FiringStates.Reloading;
        }else if (firingState == FiringStates.Reloading)
        {
            firingState = FiringStates.Idle;
        }
        
        // && binds tighter than ||. The target is dropped when it exists and is no longer
        // available, or whenever payload is Insufficient.
        if (weaponTarget != null && !weaponTarget.IsTargetAvailable() || payloadState == PayloadStates.Insufficient)
        {
            weaponTarget = null;
        }
    }

    protected void Shot()
    {
        if (animator && hasFiringAnimationTrigger)
        {
            animator.SetTrigger(isFiredHash);
        }
        
        Transform position = transform;
        if (firingVfxOrigin != null)
        {
            position = firingVfxOrigin;
        }
        
        float halfFiringArc = firingArc * 0.5f;

        // i starts at 1 so the spread fractions below never reach 0 or 1.
        for (int i = 1; i <= projectilePerShot; i++)
        {
            Vector3 directionVector = position.rotation.eulerAngles;
            if (bulletSpread)
            {
                // With 3 projectiles and arc 60, fractions 0.25, 0.5 and 0.75 give −15°, 0° and
                // +15°. The shots are evenly spaced and never fall on the arc edges.
                float segments = projectilePerShot + 1f;
                var projectileOrder = (i / segments); // calculate the midpoint of each part.
                var angle = Mathf.Lerp(-halfFiringArc, halfFiringArc, projectileOrder );
                directionVector.y += angle;
            }
            else
            {
                // force bullet to target the mainTarget
                if (weaponTarget != null)
                    directionVector = Quaternion.LookRotation(weaponTarget.transform.position - position.position).eulerAngles;
            
                // Extra projectiles jitter between −2° and +3° around the volley offset, clamped
                // to ±half arc. The first one uses the offset exactly.
                if (i > 1) // if firing more than 1 
                {
                    float intensity = Random.Range(-2f, 3f);
                    float newAngle = currentRandomAngle + intensity;
                    newAngle = Mathf.Clamp(newAngle, -halfFiringArc, halfFiringArc);
                    directionVector.y += newAngle;
                }
                else
                {
                    directionVector.y += currentRandomAngle;
                }
            }
            
            var rotationQuaternion = Quaternion.Euler(directionVector);

            // The projectile inherits weaponTarget, weaponRange and bulletLayer, so the target and
            // layer set earlier decide what it can hit.
            var projectile = BulletPoolManager.Inst.CreateBullet(ProjectileType, ProjectileID, weaponTarget, position.position, rotationQuaternion, weaponRange, bulletLayer);
            projectile.OwnerAirship = currentAirship;
            projectile.Tags = Tags;
            if (!string.IsNullOrEmpty(actionSound))
            {
                AkSoundEngine.PostEvent(actionSound, this.gameObject);
            }
            // Only homing projectiles whose id the data manager marks as a torpedo get the
            // floating indicator.
            if (projectile is HomingProjectile homingProjectile && ProjectilesDataManager.Inst.IsMissileATorpedo(projectileID))
            {
                FloatingTextManager.inst.AttachTorpedoIndicator(projectile.transform);
            }
        }
        
        // A shot that fires at −0.01 s with a 0.2 s cooldown waits 0.19 s for the next one.
        currentCooldownBetweenShot += cooldownBetweenShot;
        currentShot--;
    }

    public void ResetFighter()
    {
        // Only integrity is restored. Ammo, weapon state and the elimination flag stay as they
        // are.
        currentIntegrity = hitpoint;
    }

    public virtual void Eliminated()
    {
        isEliminated = true;
        // A networked copy stays active so OnRender can still apply replicated state.
        if(!isNetwork)
            gameObject.SetActive(false);

        // Clearing the flag here means the OnDisable that follows SetActive(false) does not post
        // the despawn sound a second time.
        if (despawnSound != String.Empty && isSpawnSoundPlay)
        {
            isSpawnSoundPlay = false;
            AkSoundEngine.PostEvent(despawnSound, this.gameObject);
        }

        if (projectileShield != null)
        {
            projectileShield.DisableShield();
        }
    }

    public void OnDisable()
    {
        if (despawnSound != String.Empty && isSpawnSoundPlay)
        {
            isSpawnSoundPlay = false;
            AkSoundEngine.PostEvent(despawnSound, this.gameObject);
        }
    }

    protected void OnTriggerEnter(Collider other)
    {
        GenericProjectile dealer;
        if (other.transform.parent != null && other.transform.parent.TryGetComponent(out dealer))
        {
            // Resistance is clamped to 0..100 and the result is truncated. Damage 40 + bonus 10 at
            // resistance 30 gives 50 × 70 / 100 = 35. Resistance 150 gives 0.
            int takenDamage = (int)((((dealer.Damage + dealer.BonusDamage) * (100 - (Mathf.Clamp(damageResistance, 0, 100)))) / 100f));
            currentIntegrity -= takenDamage;
            FloatingTextManager.inst.DisplayDamageOnParasiteFighter(transform, takenDamage, collideCapsule.radius);
            // The projectile explodes whether or not this hit eliminates the craft.
            if (currentIntegrity <= 0)
                Eliminated();
            //Explode the Projectile.
            dealer.Explode(AirshipVFX.ImpactType.Metal);
        }
    }

    public void CheckProjectileCoillider(Collider col, GenericProjectile projectile)
    {
        // A craft that is not currently targetable ignores the hit completely.
        if (!isTargetAble)
            return;
        
        int takenDamage = (int)((((projectile.Damage + projectile.BonusDamage) * (100 - (Mathf.Clamp(damageResistance, 0, 100)))) / 100f));
        // Zero damage changes nothing and shows no number, but integrity is still checked, so a
        // craft already at 0 or below is eliminated here.
        if (takenDamage > 0)
        {
            currentIntegrity -= takenDamage;
            FloatingTextManager.inst.DisplayDamageOnParasiteFighter(transform, takenDamage, collideCapsule.radius);
        }

        if (currentIntegrity <= 0)
            Eliminated();
    }

    public bool CheckShieldCollider(Collider col, Vector3 point, GenericProjectile projectile)
    {
        // Returns false when there is no shield, so the caller goes on with its normal hit
        // handling.
        if (projectileShield != null)
            return projectileShield.CheckShieldCollider(col, point, projectile);

        return false;
    }

    //Capsule Collide.
    private void CreateShieldColliderCapsule()
    {
        // The component is added once, and its collider is rebuilt on each Init with the current
        // bulletLayer.
        if (projectileShield == null)
        {
            projectileShield = gameObject.AddComponent<ParasiteFighterShield>();
        }

        projectileShield.CreateShieldColliderSphere(this, collideCapsule, bulletLayer);
    }

    public void ApplyDamageBorderExplosion(Vector3 explosionPos,int radius, int damage, float fallOff)
    {
        // Only the first 20 overlaps fit in explodeColliders.
        int hitCount = Physics.OverlapSphereNonAlloc(explosionPos, radius, explodeColliders, ProjectilesManager.EXPLOSION_HIT_LAYER_MASK);
        for (var i = 0; i < hitCount; i++)
        {
            // Once eliminated, the remaining overlaps are skipped.
            if (isEliminated)
                continue;

            // When shieldCapacity > 0, Init has already created projectileShield. The shield takes
            // the whole blast and the craft takes none.
            var processShield = this.shieldCapacity > 0 && explodeColliders[i] == projectileShield.ShieldCollider;
            if (processShield && Physics.Linecast(explosionPos, this.transform.position, out RaycastHit shieldHit, ProjectilesManager.EXPLOSION_HIT_LAYER_MASK))
            {
                // Falloff runs from full damage at the blast centre to damage × fallOff at radius.
                // Damage 100, fallOff 0.2 and 5 of radius 10 give Lerp(100, 20, 0.5) = 60.
                float percentage = Mathf.Clamp01(Vector3.Distance(explodeColliders[i].ClosestPoint(explosionPos), explosionPos) / radius);
                float applyDamage = Mathf.Lerp(damage, damage * fallOff, percentage);
                projectileShield.ApplyDamageShield(Convert.ToInt32(applyDamage));
                projectileShield.ShieldBlock(shieldHit.point, applyDamage);
                return;
            }
            
            bool isProcess = true;
            // The blast position is taken into local space. The linecast test below runs only when
            // that direction has a sideways (x) part.
            var relativePoint = CacheTransform.InverseTransformDirection(explosionPos - CacheTransform.position);
            if (relativePoint.normalized.x != 0)
            {
                // In that case damage applies only when the line from the blast to the craft's
                // centre hits some collider other than explodeColliders[i]. Hitting that collider
                // itself, or nothing at all, skips it.
                if (Physics.Linecast(explosionPos ,CacheTransform.position, out RaycastHit hit, ProjectilesManager.EXPLOSION_HIT_LAYER_MASK))
                {
                    if (hit.collider == explodeColliders[i])
                    {
                        isProcess = false;
                    }
                }
                else
                {
                    isProcess = false;
                }
            }

            if (isProcess)
            {
                float percentage = Mathf.Clamp01(Vector3.Distance(explodeColliders[i].ClosestPoint(explosionPos), explosionPos) / radius);
                float applyDamage = Mathf.Lerp(damage, damage * fallOff, percentage);
                if (applyDamage > 0)
                {
                    // Convert.ToInt32 rounds to the nearest integer, with ties going to the even
                    // number, so 60.5 becomes 60.
                    int takenDamage = Convert.ToInt32(applyDamage);
                    currentIntegrity -= takenDamage;
                    FloatingTextManager.inst.DisplayDamageOnParasiteFighter(transform, takenDamage, collideCapsule.radius);
                }

                if (currentIntegrity <= 0)
                    Eliminated();
                // One blast damages the craft once, however many colliders it overlaps.
                return;
            }
        }
    }

    public void SetTriggerFire(TargetAbleObject target = null)
    {
        // A new volley cannot start while shots remain or during the between-volley cooldown.
        if (currentShot != 0 || firingState == FiringStates.Reloading)
            return;

        weaponTarget = target;
        var enoughPayload = currentAmmo >= ammoPerVolley;
        payloadState = enoughPayload? PayloadStates.Sufficient : PayloadStates.Insufficient;
        if (enoughPayload)
        {
            // Ammo for the whole volley is taken up front. Shot then counts currentShot down.
            currentShot = shotPerVolley;
            currentCooldownVolley = cooldownBetweenVolley;
            if (projectileType != ProjectileTypes.Beam)
                currentCooldownBetweenShot = Random.Range(0.1f, 0.3f);
            currentAmmo -= ammoPerVolley;
            currentRandomAngle = RandomAngleGaussian();
        }
    }

    public void SetWeaponTarget(TargetAbleObject target)
    {
        weaponTarget = target;
    }

    public void StopTriggerFiring()
    {
        weaponTarget = null;
        // With no shots left, UpdateWeapon moves on to the volley cooldown set at trigger time,
        // and so to Reloading.
        currentShot = 0;
    }

    protected void ProcessTargetAvailablProjectilesPoole(Dictionary<string, List<GenericProjectile>> pool, Vector3 pos,
        Vector3 forward, TargetPriority priority = TargetPriority.None)
    {
        foreach (var kvp in pool)
        {
            // Each pool list is judged by its first entry, so every list must hold at least one
            // projectile.
            if (kvp.Value[0].IsTargetAble)
            {
                foreach(var p in kvp.Value)
                {
                    // The projectile's GameObject layer is checked against this craft's side, so
                    // friendly projectiles are skipped.
                    if (IsBulletLayerTarget(p.gameObject.layer) && p.IsTargetAvailable())
                    {
                        ProcessTargetAvailable(p, pos, forward, priority);
                    }
                }
            }
        }
    }

    public void ProcessAllTargetAvailable(List<Airship> enemyAirships, TargetPriority priority = TargetPriority.None)
    {
        // Each pass starts from an empty list and a reset priority, so targets from earlier calls
        // never carry over.
        targetAvailableList.Clear();
        ResetPriority();

        Vector3 forward = cacheTransform.forward;
        Vector3 pos = cacheTransform.position;

        foreach (var e in enemyAirships)
        {
            if (e == null || e.IsShipDown())
                continue;
            // A cheap box cast against the ship's master collider decides whether any of its parts
            // are tested one by one.
            if (!IsShipCollideInFiringArc(e))
                continue;
            
            foreach (var p in e.PartSystem.PartList)
            {
                if (p.IsTargetAvailable())
                    ProcessTargetAvailable(p, pos, forward, priority);
            }
        }

        var poolPF = BulletPoolManager.Inst.GetParasiteFighterPools();
        ProcessTargetAvailableFighter(poolPF, pos, forward, priority);
        // Enemy missiles, mines and bullets are only added as targets when the weapon can nullify
        // projectiles.
        if (isNullifyable == true)
        {
            var missilePool = BulletPoolManager.Inst.GetPoolProjectileType(ProjectileTypes.Missile);
            var minePool = BulletPoolManager.Inst.GetPoolProjectileType(ProjectileTypes.Mine);
            var bulletProjectile = BulletPoolManager.Inst.GetPoolProjectileType(ProjectileTypes.Bullet);
            ProcessTargetAvailablProjectilesPoole(missilePool, pos, forward, priority);
            ProcessTargetAvailablProjectilesPoole(minePool, pos, forward, priority);
            ProcessTargetAvailablProjectilesPoole(bulletProjectile, pos, forward,
                priority);
        }
    }
    
    protected void ProcessTargetAvailable(TargetAbleObject target, Vector3 pos, Vector3 forward, TargetPriority priority = TargetPriority.None)
    {
        switch (priority)
        {
            // With no priority, firstPriorTarget stays null, so GetFirstPriorityTarget falls back
            // to a random pick.
            case TargetPriority.None:
                if (IsPositionInFiringArc(pos, target.CacheTransform.position, forward))
                {
                    targetAvailableList.Add(target);
                }
                break;
            case TargetPriority.Center:
            {
                var angle = GetTargetAngle(pos, target.CacheTransform.position, forward);
                if (angle != -1)
                {
                    // The comparison is strict, so on ties the first candidate keeps priority.
                    // Center picks the smallest angle from forward.
                    if (angle < priorityCompare)
                    {
                        firstPriorTarget = target;
                        priorityCompare = angle;
                    }
                    targetAvailableList.Add(target);
                }
                break;
            }
            // Closest compares squared distances, which gives the same order without a square
            // root.
            case TargetPriority.Closest:
            {
                var distance = GetTargetSqrMagnitude(pos, target.CacheTransform.position, forward);
                if (distance != -1)
                {
                    if (distance < priorityCompare)
                    {
                        firstPriorTarget = target;
                        priorityCompare = distance;
                    }
                    targetAvailableList.Add(target);
                }
                break;
            }
        }
        
    }

    protected void ProcessTargetAvailableFighter(Dictionary<string, List<ParasiteFighter>> pool, Vector3 pos, Vector3 forward, TargetPriority priority = TargetPriority.None)
    {
        foreach (var kvp in pool)
        {
            // As with projectile pools, the first fighter stands for its whole list, and the list
            // must not be empty.
            if (kvp.Value[0].IsTargetAble)
            {
                foreach(var p in kvp.Value)
                {
                    // Fighters are filtered by their bulletLayer field. This excludes the craft
                    // itself and its own side.
                    if (IsBulletLayerTarget(p.bulletLayer) && p.IsTargetAvailable())
                    {
                        ProcessTargetAvailable(p, pos, forward, priority);
                    }
                }
            }
        }
    }

    protected bool IsShipCollideInFiringArc(Airship enemy)
    {
        // The box is cast with the fighter's rotation, so it turns with the fighter. Only the
        // first 10 hits are read, because raycastHits holds 10.
        int hitCount = Physics.BoxCastNonAlloc(cacheTransform.position, halfExtents, cacheTransform.forward, raycastHits, cacheTransform.rotation, weaponRange, ProjectilesManager.BOX_HIT_LAYER_MASK);
        for (var i = 0; i < hitCount; i++)
        {
            // A ship counts as in the arc only when the cast hits its master collider, not its
            // other colliders.
            if (raycastHits[i].collider == enemy.MasterCollider)
            {
                return true;
            }
        }
        return false;
    }

    protected bool IsPositionInFiringArc(Vector3 pos, Vector3 targetPos, Vector3 forward)
    {
        return GetTargetAngle(pos, targetPos, forward) == -1 ? false : true;
    }

    protected float GetTargetSqrMagnitude(Vector3 pos, Vector3 targetPos, Vector3 forward)
    {
        var vec = targetPos - pos;
        // Comparing squared values avoids a square root. Range 100 is compared against 10000.
        if (vec.sqrMagnitude > weaponRange * weaponRange)
            return -1;

        float angle = Vector3.Angle(vec, forward);
        // −1 is never a real angle or squared distance, so it can stand for "out of range or
        // outside the arc".
        if (angle > firingArc * 0.5f)
            return -1;

        return vec.sqrMagnitude;
    }

    protected float GetTargetAngle(Vector3 pos, Vector3 targetPos, Vector3 forward)
    {
        var vec = targetPos - pos;
        if (vec.sqrMagnitude > weaponRange * weaponRange)
            return -1;
        
        float angle = Vector3.Angle(vec, forward);
        if (angle > firingArc * 0.5f)
            return -1;

        return angle;
    }

    protected void ResetPriority()
    {
        // float.MaxValue makes the first valid candidate of a pass win the priority slot.
        priorityCompare = float.MaxValue;
        firstPriorTarget = null;
    }
    
    public override bool IsTargetAvailable()
    {
        // A fighter that is not eliminated but sits inactive in the pool is not available.
        return !isEliminated && gameObject.activeInHierarchy ? true : false;
    }

    public virtual TargetAbleObject GetRandomAvailablePart()
    {
        if (targetAvailableList.Count != 0)
        {
            // Random.Range with int bounds excludes the upper bound, so any index in the list can
            // be picked.
            int randomNumber = Random.Range(0, targetAvailableList.Count);
            return targetAvailableList[randomNumber];
        }
        
        return null;
    }

    public virtual TargetAbleObject GetFirstPriorityTarget()
    {
        // The priority target is only set by the Center and Closest passes.
        if (firstPriorTarget != null)
            return firstPriorTarget;
        
        return GetRandomAvailablePart();
    }

    public void ResetAcceleration()
    {
        // Zeroes all three control inputs, so UpdateMovement applies no force or torque until new
        // values are set.
        currentAcceleration = currentPortStarboardSpeed = currentTurning = 0f;
    }

    public void ControlAcceleration(float percent)
    {
        // Positive values drive forward with propulsion and negative values reverse with
        // manoeuvringThrust, both as multipliers.
        currentAcceleration = percent;
    }

    public float GetCurrentAcceleration()
    {
        return currentAcceleration;
    }
    
    public void ControlTurning(float percent)
    {
        currentTurning = percent;
    }

    public float GetCurrentTurning()
    {
        return currentTurning;
    }
    
    public void ControlPortStarboard(float percent)
    {
        // Positive values push toward the craft's right axis and negative values toward its left.
        currentPortStarboardSpeed = percent;
    }

    public float GetCurrentPortStarboard()
    {
        return currentPortStarboardSpeed;
    }

    private bool IsBulletLayerTarget(int targetLayer)
    {
        // With bulletLayer 12, targets on 10 or 12 are rejected and 11 is accepted. A bulletLayer
        // outside 10–13 accepts every layer.
        switch(bulletLayer)
        {
            case 12:
            case 10:
                if (targetLayer == 12 || targetLayer == 10)
                    return false;
                break;
            case 13:
            case 11:
                if (targetLayer == 13 || targetLayer == 11)
                    return false;
                break;
        }

        return true;
    }
    
    protected void CachingRandomAngleGaussian()
    {
        float customGunnerAccuracy = gunnerAccuracy / 100f;
        // Mathf.Lerp clamps its t, so accuracy outside 0..100 acts as 0 or 100. With arc 60,
        // accuracy 0 gives newAngle (60 − 19.5) / 2 = 20.25 and sigma 20.25 / 3 = 6.75.
        float lerpAccuracy = Mathf.Lerp(65f, 100f, customGunnerAccuracy);
        float lowestPercentageMaxAccuracy = lerpAccuracy / 2f;
        newAngle = (firingArc - firingArc * lowestPercentageMaxAccuracy * 0.01f) * 0.5f;
        // Accuracy 100 gives newAngle (60 − 30) / 2 = 15 and sigma 15 / 5 = 3, so better gunners
        // get both a narrower limit and a tighter spread.
        float lerpDeviation = Mathf.Lerp(3, 5, customGunnerAccuracy);
        mean = 0;
        sigma = (newAngle - mean) / lerpDeviation;
    }

    protected float RandomAngleGaussian()
    {
        // The parameters are computed only while sigma is 0. Later changes to firingArc or
        // gunnerAccuracy are not picked up once a non-zero sigma has been cached.
        if(sigma == 0)
            CachingRandomAngleGaussian();

        // The limit sits 3 to 5 sigma from the mean, so the clamp only cuts rare extreme samples.
        return Mathf.Clamp((RandomFromStandardNormalDistribution() * sigma + mean), -newAngle, newAngle);
    }
    
    // Using Marsaglia polar generation of standard normal distribution random value
    // https://en.wikipedia.org/wiki/Marsaglia_polar_method
    protected float RandomFromStandardNormalDistribution()
    {
        float u, v, s;
        do
        {
            u = 2 * Random.value - 1;
            v = 2 * Random.value - 1;
            // Points outside the unit disc are rejected, and so is s = 0, where Log(s) has no
            // finite value.
            s = u * u + v * v;
        }while (s == 0 || s >= 1);

        float x;
        // u and v each give an independent standard normal value. One is chosen at random and the
        // other is thrown away.
        if (UnityEngine.Random.Range(0, 2) == 0)
        {
            x = u;
        }
        else
        {
            x = v;
        }
        return x * Mathf.Sqrt(-2 * Mathf.Log(s) / s);
    }
    
    private void CreateChildCollider()
    {
        if (childColliderContainer == null)
        {
            //Prepare Parent
            childColliderContainer = new GameObject();
            // Built only once per craft. Later Inits just reactivate the container.
            childColliderContainer.name = "ColliderContainer" + this.name;
            childColliderContainer.transform.parent = transform;
            childColliderContainer.transform.localPosition = Vector3.zero;
            childColliderContainer.transform.localRotation = Quaternion.identity;
            childColliderContainer.transform.localScale = Vector3.one;
            childColliderContainer.tag = "Bullet";
            var collider = childColliderContainer.AddComponent<BoxCollider>();
            // The box matches the capsule's bounds: 2r on each side and the capsule height along
            // its axis. Radius 0.5, height 3 and direction 2 give a size of (1, 1, 3).
            var boxSize = Vector3.one * (collideCapsule.radius * 2f);
            boxSize[collideCapsule.direction] = Mathf.Max(collideCapsule.height, collideCapsule.radius * 2f);
            collider.size = boxSize;
            collider.center = collideCapsule.center;
            collider.isTrigger = true;
        }
        else
        {
            childColliderContainer.SetActive(true);
        }

        // Bullet layer 12 puts the trigger box on layer 10, and 13 puts it on 11, matching the
        // spawn-layer pairs used in Init.
        if (bulletLayer is 12 or 10)
        {
            childColliderContainer.layer = 10;
        }
        if (bulletLayer is 13 or 11)
        {
            childColliderContainer.layer = 11;
        }
    }

    public virtual FighterData_Network GetSpawnData(NetworkRunner runner, Vector3 spawnPosition, Vector3 spawnDirection)
    {
        // Only position and direction are filled in. All other fields keep their default values.
        return new FighterData_Network
        {
            Position = spawnPosition,
            Direction = spawnDirection
        };
    }
    
    public virtual void OnFixedUpdate(ref FighterData_Network data)
    {
        // The flags are written only when they differ, while the transform and velocity are copied
        // on every tick.
        if (data.IsEliminated != isEliminated)
            data.IsEliminated = isEliminated;
        if (data.IsActive != isActiveAndEnabled)
            data.IsActive = isActiveAndEnabled;
        data.Position = transform.position;
        data.Direction = transform.rotation.eulerAngles;
        data.Velocity = rigid.velocity;
    }
    
    public virtual void OnRender(NetworkRunner runner, PlayerRef owner, FighterData_Network data)
    {
        if (data.IsEliminated != isEliminated)
        {
            // Replicated elimination goes through Eliminated. With isNetwork set, this leaves the
            // object active.
            if (data.IsEliminated)
            {
                Eliminated();
            }
            else if (!isSendIntercepted)
            {
                var pvpController = SceneController.Inst.GetGameController<PVPController>();

                var index =
                    Array.IndexOf(
                        ((NetworkBulletPoolManager)BulletPoolManager.Inst).PlayerVisibleParasiteFighterDict[
                            owner], this);
                if (index != -1)
                {
                    pvpController.GetPVPAirship(owner).RPC_InterceptFighter(index);
                    isSendIntercepted = true;
                }
            }
        }

        if (data.IsActive != isActiveAndEnabled)
        {
            // Only deactivation is mirrored. A true IsActive does not reactivate the object here.
            if (!data.IsActive)
                this.transform.gameObject.SetActive(false);
        }
        
        // The transform is snapped straight to the replicated pose each render, with no smoothing.
        transform.SetPositionAndRotation(data.Position, Quaternion.Euler(data.Direction));
        rigid.velocity = data.Velocity;
    }

    public override Vector3 GetVelocity()
    {
        // Without a Rigidbody the craft reports zero velocity.
        if (rigid != null)
        {
            return rigid.velocity;
        }
        else
        {
            return Vector3.zero;
        }
    }
}
