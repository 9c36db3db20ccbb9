/*
 * Drives one pooled projectile from launch to despawn: Init fires it with an impulse, Update
 * counts its lifetime and range, and it ends either through Explode (impact, fuse or timeout) or
 * StartExpire, after which Update waits for delays and particles before raising ReadyToDeactivate.
 * Projectiles damage each other through direct collisions, trigger overlaps and blast spheres,
 * tracked in currentHitpoint, damageResistance and an optional ProjectileShield. Blasts also hit
 * airships, and the opposing side is chosen from the GameObject's physics layer. GetFireData,
 * OnFixedUpdate and OnRender carry explosion and active state to and from the networked
 * ProjectileData_Network. ResetProjectile is expected before Init, since it restores hitpoints and
 * physics values that Init then builds on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Fusion;

public abstract class GenericProjectile : TargetAbleObject, IProjectile
{
	/// <summary>
	/// Played by Explode, and also waited on by IsEffectParticlePlaying before the object may
	/// deactivate.
	/// </summary>
	public ParticleSystem[] ExplosionParticles;
	public ParticleSystem[] FireParticle;
	public ParticleSystem[] ExpireParticle;
	public ParticleSystem[] TrailParticle;
	public TrailRenderer[] Trail;
	public GameObject[] AnimatedTrail;
	/// <summary>
	/// Indexed in step with AnimatedTrail, so entry i names the state that Init plays on
	/// AnimatedTrail[i].
	/// </summary>
	public string[] TrailAnimationName;
	/// <summary>
	/// Seconds that Update waits after StartExpire before deactivation may be reported.
	/// </summary>
	public float deactivateDelay;
	public GameObject[] StaticObject;

	/// <summary>
	/// Remaining lifetime in seconds. Init sets it from destroyTime and Explode sets it again, and
	/// IsProjectileExpired treats zero or below as expired.
	/// </summary>
	protected float spawnTime;
	protected UnityEngine.Rigidbody rigid;
	protected BoxCollider collideBox;
	protected string projectileID;
	protected int hitpoint;
	protected float mass;
	protected float aerodynamic;
	protected float propulsion;
	protected int damage;
	/// <summary>
	/// Damage already spent by this projectile when piercing earlier targets. It is subtracted from
	/// Damage + BonusDamage whenever this projectile hits another one.
	/// </summary>
	protected int piercingDamage;
	protected int bonusDamage;
	protected float bonusPropulsion;
	protected int bonusDamageOnShield;
	protected int crewdamage;
	protected int blastRadius;
	protected int bonusBlastRadius;
	protected float falloffFactor;
	protected float destroyTime = 2f;
	protected bool isIgnoreCollide;
	/// <summary>
	/// Set by StartExpire. It switches Update from flight logic to the deactivation countdown.
	/// </summary>
	public bool isExpired;
	protected bool isExploded;
	protected float deactivateTimer;
	protected String[] spawnSound;
	protected String[] explodeSound;
	protected ImpactSoundTypes impactSoundType;
	protected bool readyToDeactivate;
	/// <summary>
	/// True between the spawn sounds in Init and the first Explode or OnDisable, so that exploding
	/// or disabling posts its sounds at most once.
	/// </summary>
	public bool isSoundPlaying;
	/// <summary>
	/// Distance in world units after which Update makes the projectile fall under gravity and drag.
	/// </summary>
	protected int finalRange;
	/// <summary>
	/// Ensures OnRender sends the intercept RPC only once per launch. Init clears it.
	/// </summary>
	protected bool isSendIntercepted;

    #region PVP variable
    protected bool piercing;
	protected bool explosiveOnDestroyed;
	protected int armedRadius;
	protected Collider[] scanedColliders;
	protected Airship ownerAirship;
	protected Airship targetAirship;
	protected TargetAbleObject target;
	/// <summary>
	/// Uses -1 to mean that no proximity target is locked yet (set by ResetProjectile). Any other
	/// value is the seconds left before the fuse fires.
	/// </summary>
	protected float detonateTimer;
	protected float detonationTime;
	protected int armorPiercing;
	protected List<PartAndProjectileTag> tags;
	protected int damageResistance;
	protected int shieldCapacity;
	protected int shieldRechargeRate;
	protected float travelingDistance;
    #endregion


    /// <summary>
    /// Chooses how ConvertImpactTypeString maps a surface to an explode sound variant.
    /// </summary>
    public enum ImpactSoundTypes
	{
		All = 0,
		Any = 1,
		NoShield = 2
	}

	/// <summary>
	/// Hitpoints left in this flight. ResetProjectile restores it from Hitpoint, and collisions and
	/// blasts lower it.
	/// </summary>
	protected int currentHitpoint;

	protected GameObject childColliderContainer;
	protected ProjectileShield projectileShield;

	protected CapsuleCollider shieldCollider;
	protected Collider[] explodeColliders;

	Animator TrailAnimator;
	protected bool particlePlayed;
	/// <summary>
	/// Fixed culture used by the case-insensitive prefix test in OnDisable, so the result does not
	/// depend on the device's locale.
	/// </summary>
	static System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo("en-US");
	/// <summary>
	/// Visuals that Init scales to the blast diameter.
	/// </summary>
	[SerializeField] Transform[] blastRadiusDynamicSizeTransforms;
	
	/// <summary>
	/// When set in PVP, IsEffectParticlePlaying reports false, so expired projectiles deactivate
	/// without waiting for particles to finish.
	/// </summary>
	protected bool isQuickDespawnForPvp;
	#region getter setter

	public string ProjectileID
	{
		get { return projectileID; }
		set { projectileID = value; }
	}

	public int Hitpoint
	{
		get { return hitpoint; }
		set { hitpoint = value; }
	}

	public float Mass
	{
		get { return mass; }
		set { mass = value; }
	}

	public float Aerodynamic
	{
		get { return aerodynamic; }
		set { aerodynamic = value; }
	}

	public float Propulsion
	{
		get { return propulsion; }
		set { propulsion = value; }
	}

	public float BonusPropulsion
	{
		get { return bonusPropulsion; }
		set { bonusPropulsion = value; }
	}

	public virtual int Damage
	{
		get { return damage; }
		set { damage = value; }
	}

	public int BonusDamage
	{
		get { return bonusDamage; }
		set { bonusDamage = value; }
	}

	public int BonusDamageOnShield
	{
		get { return bonusDamageOnShield; }
		set { bonusDamageOnShield = value; }
	}

	public int CrewDamage
	{
		get { return crewdamage; }
		set { crewdamage = value; }
	}

	public int BlastRadius
	{
		get { return blastRadius; }
		set { blastRadius = value; }
	}

	public int BonusBlastRadius
	{
		get { return bonusBlastRadius; }
		set { bonusBlastRadius = value; }
	}

	public float FalloffFactor
	{
		get { return falloffFactor; }
		set { falloffFactor = value; }
	}

	public float DestroyTime
	{
		get { return destroyTime; }
		set { destroyTime = value; }
	}

	public bool IsIgnoreCollide
	{
		get { return isIgnoreCollide; }
		set { isIgnoreCollide = value; }
	}

	public bool ReadyToDeactivate
	{
		get { return readyToDeactivate; }
		set { readyToDeactivate = value; }
	}

	public String[] SpawnSound
	{
		get { return spawnSound; }
		set { spawnSound = value; }
	}

	public String[] ExplodeSound
	{
		get { return explodeSound; }
		set { explodeSound = value; }
	}

	public ImpactSoundTypes ImpactSoundType
	{
		get { return impactSoundType; }
		set { impactSoundType = value; }
	}

	public bool IsExploded
	{
		get { return isExploded; }
		set { isExploded = value; }
	}

	public int FinalRange
	{
		get { return finalRange; }
		set { finalRange = value; }
	}

    #region PVP getter setter
    public int DamageResistance
    {
		get { return damageResistance; }
		set { damageResistance = value; }
    }
    public int ShieldCapacity
    {
		get { return shieldCapacity; }
		set { shieldCapacity = value; }
    }
    public int ShieldRechargeRate
    {
		get { return shieldRechargeRate; }
		set { shieldRechargeRate = value; }
    }
    public bool Piercing
    {
		get { return piercing; }
		set { piercing = value; }
    }
    /// <summary>
    /// Other projectiles raise this value when this projectile pierces them, which lowers the
    /// damage it deals to later hits.
    /// </summary>
    public int PiercingDamage
    {
		get { return piercingDamage; }
		set { piercingDamage = value; }
    }
    public bool ExplosiveOnDestroyed
    {
		get { return explosiveOnDestroyed; }
		set { explosiveOnDestroyed = value; }
    }
    public int ArmedRadius
    {
		get { return armedRadius; }
		set { armedRadius = value; }
    }
    public Airship OwnerAirship
    {
		get { return ownerAirship; }
		set { ownerAirship = value; }
    }
    public float DetonationTime
    {
		get { return detonationTime; }
		set { detonationTime = value; }
    }
    public int ArmorPiercing
    {
		get { return armorPiercing; }
		set { armorPiercing = value; }
    }
    public List<PartAndProjectileTag> Tags
    {
		get { return tags; }
		set { tags = value; }
    }
	public TargetAbleObject CurrentTarget
    {
		get { return target; }
		set { target = value; }
    }
	public Rigidbody Rigid
    {
		get { return rigid; }
		set { rigid = value; }
    }
    #endregion

    #endregion
    /// <summary>
    /// Allocates the overlap buffers once so that the NonAlloc physics queries create no garbage
    /// each frame. Their sizes cap how many colliders one query can return: 200 for blast and fuse
    /// scans, 20 for incoming blasts.
    /// </summary>
    protected override void Awake()
	{
		base.Awake();
		scanedColliders = new Collider[200];
		explodeColliders = new Collider[20];
		collideBox = transform.GetComponent<BoxCollider>();
		rigid = this.transform.GetComponent<Rigidbody>();
	}

	/// <summary>
	/// Starts a flight for a pooled instance. It resets explosion state, starts sounds and
	/// particles, pushes the rigidbody and reopens colliders. Spawn sounds are posted only if none
	/// are already marked as playing.
	/// </summary>
	public virtual void Init()
	{
		isExploded = false;

		if (collideBox != null)
		{
			collideBox.enabled = true;
			// A piercing projectile's box is a trigger, so it passes through targets and reports
			// hits through OnTriggerEnter rather than OnCollisionEnter.
			collideBox.isTrigger = piercing;
		}

		if (!isSoundPlaying)
		{
			foreach (var soundID in spawnSound)
			{
				AkSoundEngine.PostEvent(soundID, this.gameObject);
			}
			
			isSoundPlaying = true;
		}

		for (int i = 0; i < FireParticle.Length; i++)
		{
			if (FireParticle[i] != null)
			{
				FireParticle[i].Play();
			}
		}
			

		// The child trigger box is what other projectiles' OnTriggerEnter and blast scans detect.
		// Projectiles that ignore collisions never get one.
		if (!isIgnoreCollide)
		{
			CreateChildCollider();
		}


		for (int i = 0; i < Trail.Length; i++)
		{
			if (Trail[i] != null)
			{
				Trail[i].Clear();
				Trail[i].enabled = true;
			}
		}

		for (int i = 0; i < TrailParticle.Length; i++)
		{
			if (TrailParticle[i] != null)
			{
				TrailParticle[i].Play();
			}
		}
		for (int i = 0; i < AnimatedTrail.Length; i++)
		{
			if (AnimatedTrail[i] != null)
			{
				TrailAnimator = AnimatedTrail[i].GetComponent<Animator>();
				if ((bool)TrailAnimator)
				{
					TrailAnimator.Play(TrailAnimationName[i]);
				}						
			}
		}

		if (rigid != null)
		{
			// A single impulse sets the launch speed, and drag is set to 0 so the speed holds
			// until Update passes FinalRange. This overrides the aerodynamic drag that
			// ResetProjectile applies.
			rigid.AddForce(this.transform.forward * (this.Propulsion + this.bonusPropulsion), ForceMode.Impulse);
			rigid.useGravity = false;
			travelingDistance = 0;
			rigid.drag = 0;
		}
		for (int i = 0; i < StaticObject.Length; i++)
		{
			if (StaticObject[i] != null)
			{
				StaticObject[i].SetActive(true);
			}
		}

		foreach (Transform blastObject in blastRadiusDynamicSizeTransforms)
		{
			// The scale is the blast diameter. For example, blastRadius 5 plus bonus 1 gives a
			// scale of 12 on each axis.
			blastObject.localScale = Vector3.one * (blastRadius + bonusBlastRadius) * 2;
		}

		if (shieldCapacity > 0)
		{
			CreateShieldColliderCapsule();
		}
		// Each flight starts with full damage. PiercingDamage only builds up during this flight.
		piercingDamage = 0;
		spawnTime = destroyTime;
		this.readyToDeactivate = false;
		this.isExpired = false;
		this.particlePlayed = false;
		this.isSendIntercepted = false;

		if(SceneController.Inst.GetCurrentGameMode() == AbstractGameModeController.GameMode.PVP)
        {
			isQuickDespawnForPvp = true;
        }
        else
        {
			isQuickDespawnForPvp = false;
		}
	}

	/// <summary>
	/// Runs when the object is disabled before Explode has consumed the sounds. It posts only the
	/// explode events whose IDs start with "S" (in any case), then clears the flag.
	/// </summary>
	protected virtual void OnDisable()
	{
		if (isSoundPlaying)
		{

			foreach (var soundID in explodeSound)
			{
				if (soundID.StartsWith("S", true, ci))  
				{
					AkSoundEngine.PostEvent(soundID, this.gameObject);
				}
			}

			isSoundPlaying = false;
		}
	}

	/// <summary>
	/// spawnTime keeps counting down even after expiry. Explode restarts it at DestroyTime, so
	/// after an explosion the projectile counts as expired again only after that long.
	/// </summary>
	protected virtual void Update()
	{
		this.spawnTime -= Time.deltaTime;

		if (isExpired)
		{
			deactivateTimer += Time.deltaTime;

			// Set true first and cleared by either waiting condition below. The flag stays true
			// only once the delay has passed and no effect particles are alive.
			this.readyToDeactivate = true;

			if(deactivateTimer <= deactivateDelay)
            {
				this.readyToDeactivate = false;
				return;
            }

			if (IsEffectParticlePlaying())
			{
				this.readyToDeactivate = false;
				return;
			}
		}
		else
		{
            #region PVP code
			if (rigid != null)
            {
				// Distance is integrated from speed each frame. For example, at 100 units/s and a
				// 0.02 s frame it adds 2, so a FinalRange of 500 is passed after about 250 frames.
				travelingDistance += rigid.velocity.magnitude * Time.deltaTime;
				if (travelingDistance > FinalRange)
				{
					// Past range, the projectile drops under gravity with drag, and its box is
					// disabled so it stops colliding.
					rigid.drag = 0.8f;
					rigid.useGravity = true;
					if(collideBox != null)
						collideBox.enabled = false;
				}
            }

            if (explosiveOnDestroyed && !isExploded)
			{
				// A timed-out explosive projectile detonates where it is and applies its blast.
				if (spawnTime < 0)
				{
					Explode(AirshipVFX.ImpactType.Metal);
					ProcessBorderExplosion(cacheTransform.position);
					return;
				}

				if (armedRadius > 0)
				{
					// While no target is locked, the fuse scans each frame. Once
					// ScanTargetProximityFuse locks one, later frames only count down.
					if (detonateTimer == -1)
					{
						ScanTargetProximityFuse();
					}
					else
					{
						CountDownDetonateTime();
					}
				}
			}
			#endregion
		}
	}

	/// <summary>
	/// Reports whether expiry, trail or explosion particles (including their children) are still
	/// alive, which keeps Update from reporting ReadyToDeactivate. In quick-despawn PVP mode it
	/// always returns false.
	/// </summary>
	protected virtual bool IsEffectParticlePlaying()
	{
		if (isQuickDespawnForPvp) return false;
		
		for (int i = 0; i < ExpireParticle.Length; i++)
		{
			if (ExpireParticle[i] != null && ExpireParticle[i].IsAlive(true))
			{
				return true;
			}
		}

		for (int i = 0; i < TrailParticle.Length; i++)
		{
			if (TrailParticle[i] != null && TrailParticle[i].IsAlive(true))
			{
				return true;
			}
		}

		for (int i = 0; i < ExplosionParticles.Length; i++)
		{
			if (ExplosionParticles[i] != null && ExplosionParticles[i].IsAlive(true))
			{
				return true;
			}
		}

		return false;
	}
	

	public bool IsProjectileExpired()
	{
		return spawnTime <= 0;
	}

	#region Projectil trigger

	/// <summary>
	/// Ends flight at the current point. It turns off colliders, stops motion and the shield, swaps
	/// trail effects for explosion particles and posts impact-specific explode sounds. Setting
	/// particlePlayed stops StartExpire from also playing expiry particles.
	/// </summary>
	public virtual void Explode(AirshipVFX.ImpactType impactType)
	{
		this.isExploded = true;
		if (collideBox != null)
		{
			collideBox.enabled = false;
		}

		if (childColliderContainer != null)
		{
			childColliderContainer.SetActive(false);
		}

		if (rigid != null)
		{
			rigid.velocity = Vector3.zero;
			rigid.angularVelocity = Vector3.zero;
		}

		if(this.projectileShield != null)
        {
			projectileShield.DisableShield();
        }

		for (int i = 0; i < TrailParticle.Length; i++)
		{
			if(TrailParticle[i] != null)
				TrailParticle[i].Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
		}

		for (int i = 0; i < ExplosionParticles.Length; i++)
		{
			if (ExplosionParticles[i] != null)
			{
				ExplosionParticles[i].Play();
			}
		}

		for (int i = 0; i < StaticObject.Length; i++)
		{
			if (StaticObject[i] != null)
			{
				StaticObject[i].SetActive(false);
			}
		}

		for (int i = 0; i < Trail.Length; i++)
		{
			if (Trail[i] != null)
			{
				Trail[i].enabled = false;
			}
		}

		// Restarts the lifetime so IsProjectileExpired stays false for DestroyTime seconds after
		// the blast.
		spawnTime = DestroyTime;

		if (isSoundPlaying)
		{
			foreach (var sound in explodeSound)
			{
				string soundEvent = this.ConvertImpactTypeString(impactType, sound);
				
				// An empty event means ConvertImpactTypeString chose no sound for this impact, for
				// example a shield hit under NoShield.
				if (!String.IsNullOrEmpty(soundEvent))
				{
					AkSoundEngine.PostEvent(soundEvent, this.gameObject);
				}
				
			}

			isSoundPlaying = false;
		}
		particlePlayed = true;
	}

	/// <summary>
	/// Non-trigger hits: a harvestable object detonates this projectile, and another projectile's
	/// collider applies that projectile's damage to this one.
	/// </summary>
	private void OnCollisionEnter(Collision collision)
	{

		if(collision.gameObject.GetComponent<AbstractHarvestableObject>() != null)
        {
			Explode(AirshipVFX.ImpactType.Metal);
		}

        #region PVP code
        if (collision.gameObject.TryGetComponent(out GenericProjectile temProjectile))
        {
			CheckProjectileCoillider(collision.collider, temProjectile);
        }
		#endregion

		
	}

    #region PVP code

    /// <summary>
    /// Trigger hits. A collider whose parent has an Airship is passed to that ship's shield check
    /// first, and to its part check only if the shield did not take the hit. Otherwise, a
    /// harvestable object detonates this projectile, and a collider parented to another projectile
    /// (such as its child trigger box) starts a damage exchange.
    /// </summary>
    private void OnTriggerEnter(Collider other)
	{
        Airship temAirship;
        if (other.transform.parent != null && other.transform.parent.TryGetComponent(out temAirship))
        {
			if(temAirship.AirshipEffect != null)
            {
				temAirship.AirshipEffect.PlayShipReceivedProjectileDamage(base.transform.position, this.rigid.velocity.normalized, AirshipVFX.DamageType.Base);
			}
			if (!temAirship.CheckShieldCollider(other, transform.position, this))
			{
				temAirship.CheckPartCollider(other, transform.position, this);
			}
		}
		else //Trigger colide layer
        {
            AbstractHarvestableObject abstractHarvestableObject;
            if (other.gameObject.TryGetComponent(out abstractHarvestableObject))
            {
				Explode(AirshipVFX.ImpactType.Metal);
				return;
			}
            if (other.transform.parent != null && other.transform.parent.TryGetComponent(out GenericProjectile enemyProjectile) && isTargetAble)
            {
				// Example: an enemy with Damage 50, BonusDamage 10 and PiercingDamage 0 deals 60.
				// If this projectile has 20 hitpoints and resistance 10 against a piercing enemy,
				// 30 is not greater than 60, so the enemy's PiercingDamage rises by 30. After
				// resistance the damage is 50, which takes hitpoints to -30, and this projectile
				// explodes.
				int enemyProjectileDmg = enemyProjectile.Damage + enemyProjectile.BonusDamage - enemyProjectile.PiercingDamage;
				
				if (enemyProjectile.Piercing)
				{
					if (this.currentHitpoint + this.damageResistance > enemyProjectileDmg)
					{ 
						Explode(AirshipVFX.ImpactType.Metal);
					}
					else
					{
						enemyProjectile.PiercingDamage += this.currentHitpoint + this.damageResistance;
					}
				}

				enemyProjectileDmg -= this.damageResistance;

				if (enemyProjectileDmg > 0)
				{
					this.currentHitpoint -= enemyProjectileDmg;
				}

				if (this.currentHitpoint <= 0)
				{
					Explode(AirshipVFX.ImpactType.Metal);
				}

				// Whatever the outcome for this projectile, the other projectile explodes after
				// any trigger exchange.
				enemyProjectile.Explode(AirshipVFX.ImpactType.Metal);
				
			}
		}
	}

	/// <summary>
	/// Applies another projectile's hit to this one using the same rules as the trigger path,
	/// except that the other projectile is not exploded here. Nothing happens unless this
	/// projectile is targetable.
	/// </summary>
	public void CheckProjectileCoillider(Collider col, GenericProjectile projectile)
	{
		if(this.isTargetAble)
        {
			int projectileDamage = projectile.Damage + projectile.BonusDamage - projectile.PiercingDamage;
			if (projectile.Piercing)
			{
				if(this.currentHitpoint + this.damageResistance > projectileDamage)
                {
					Explode(AirshipVFX.ImpactType.Metal);
				}
                else
                {
					projectile.PiercingDamage += this.currentHitpoint + this.damageResistance;
				}
			}

			projectileDamage -= this.damageResistance;

			if (projectileDamage > 0)
			{
				this.currentHitpoint -= projectileDamage;
			}

			if (this.currentHitpoint <= 0)
			{
				Explode(AirshipVFX.ImpactType.Metal);
			}
		}
    }

	/// <summary>
	/// Delegates to the shield component. It returns false when this projectile has no shield, so
	/// callers fall back to hull damage.
	/// </summary>
	public bool CheckShieldCollider(Collider col, Vector3 point, GenericProjectile projectile)
    {
		if (projectileShield != null)
		{
			return projectileShield.CheckShieldCollider(col, point, projectile);
		}

		return false;
    }

	/// <summary>
	/// Apply the blast radius effect to projectiles that are within the range of the explosion.
	/// </summary>
	public void ApplyDamageBorderExplosion(Vector3 explosionPos, int radius, int damage, float fallOff)
	{
		// An exploded projectile ignores further blasts. Only the first 20 overlapped colliders
		// are considered.
		if (isExploded) return;

		int size = Physics.OverlapSphereNonAlloc(explosionPos, radius, explodeColliders, ProjectilesManager.EXPLOSION_HIT_LAYER_MASK);
		bool isClosestExplosion;
		RaycastHit hit;
		float distance;
        #region shield enable
        // Projectiles with a shield check whether the blast reaches the shield collider before
        // their own hull.
        if (shieldCapacity > 0)
        {
			for (int i = 0; i < size; i++)
			{
				if (isExploded) break;
				if (explodeColliders[i] == projectileShield.ShieldCollider && Physics.Linecast(explosionPos, this.transform.position, out hit, ProjectilesManager.EXPLOSION_HIT_LAYER_MASK))
				{
					// Damage falls off linearly with the distance from the blast to the collider's
					// nearest point. For example, radius 10 at distance 4 gives 0.4, and damage
					// 100 with fallOff 0.5 gives Lerp(100, 50, 0.4) = 80. The value is rounded to
					// an int before being applied.
					distance = Mathf.Clamp01(Vector3.Distance(explodeColliders[i].ClosestPoint(explosionPos), explosionPos) / radius);
					float tempDmg = Mathf.Lerp(damage, damage * fallOff, distance);
					projectileShield.ApplyDamageShield(Convert.ToInt32(tempDmg));
					projectileShield.ShieldBlock(hit.point, tempDmg);
					return;
                }
				else
                {
					//Decide to count AOE on this projectile or not
					isClosestExplosion = true;
					Vector3 projectilePos = CacheTransform.InverseTransformDirection(explosionPos - CacheTransform.position);
					// The line-of-sight check runs only when the blast has a sideways component in
					// local space. With x exactly 0 the flag stays true and this collider adds no
					// damage.
					if (projectilePos.normalized.x != 0)
					{
						if (Physics.Linecast(explosionPos, CacheTransform.position, out hit, ProjectilesManager.EXPLOSION_HIT_LAYER_MASK))
						{
							// The blast counts when the first thing the line hits is this
							// overlapped collider, or when the line hits nothing.
							if (hit.collider == explodeColliders[i])
							{
								isClosestExplosion = false;
							}
						}
						else //not found means explosive it's closed
						{
							isClosestExplosion = false;
						}
					}

					if (isClosestExplosion == false)
					{
						distance = Mathf.Clamp01(Vector3.Distance(explodeColliders[i].ClosestPoint(explosionPos), explosionPos) / radius);
						float tempDmg = Mathf.Lerp(damage, damage * fallOff, distance);
						if (tempDmg > 0)
						{
							this.currentHitpoint -= Convert.ToInt32(tempDmg);
						}

						if (this.currentHitpoint <= 0)
						{
							Explode(AirshipVFX.ImpactType.Metal);
						}
						// One blast damages the projectile once, however many colliders it
						// overlaps.
						return;
					}
				}
			}
		}
        #endregion
        #region shield not enable
        //Direct Damage
        else
        {
			// Same selection and falloff as the shield branch, but damage goes straight to
			// currentHitpoint.
			for (int i = 0; i < size; i++)
			{
				if (isExploded) break;
				//Decide to count AOE on this projectile or not
				isClosestExplosion = true;
				Vector3 projectilePos = CacheTransform.InverseTransformDirection(explosionPos - CacheTransform.position);
				if (projectilePos.normalized.x != 0)
				{
					if (Physics.Linecast(explosionPos, CacheTransform.position, out hit, ProjectilesManager.EXPLOSION_HIT_LAYER_MASK))
					{
						if (hit.collider == explodeColliders[i])
						{
							isClosestExplosion = false;
						}
					}
					else //not found means explosive it's closed
					{
						isClosestExplosion = false;
					}
				}

				if (isClosestExplosion == false)
				{
					distance = Mathf.Clamp01(Vector3.Distance(explodeColliders[i].ClosestPoint(explosionPos), explosionPos) / radius);
					float tempDmg = Mathf.Lerp(damage, damage * fallOff, distance);
					if (tempDmg > 0)
					{
						this.currentHitpoint -= Convert.ToInt32(tempDmg);
					}

					if (this.currentHitpoint <= 0)
					{
						Explode(AirshipVFX.ImpactType.Metal);
					}
					// One blast damages the projectile once, however many colliders it overlaps.
					return;
				}
			}
        }
        #endregion
    }
	#endregion
	#endregion

	/// <summary>
	/// Turns off both the child trigger and the main box so the projectile can no longer be hit or
	/// collide. Other state is left unchanged.
	/// </summary>
	public void DisableColliderBox()
	{
		if (childColliderContainer != null)
		{
			childColliderContainer.SetActive(false);
		}
		if (collideBox != null)
		{
			collideBox.enabled = false;
		}
	}

	/// <summary>
	/// Restores per-flight values before reuse: full hitpoints, no piercing spent, no fuse target,
	/// and the configured mass and drag. Static objects are hidden here and shown again by Init.
	/// </summary>
	public virtual void ResetProjectile()
	{
		currentHitpoint = Hitpoint;
		piercingDamage = 0;
		target = null;
		detonateTimer = -1;
		if (this.rigid != null)
		{
			this.rigid.velocity = Vector3.zero;
			this.rigid.angularVelocity = Vector3.zero;
			this.rigid.mass = mass;
			this.rigid.drag = aerodynamic;
			
		}
		if(collideBox != null)
        {
			this.collideBox.enabled = true;
		}

		for (int i = 0; i < Trail.Length; i++)
		{
			if (Trail[i] != null)
			{
				Trail[i].Clear();
				Trail[i].enabled = true;
			}
		}


		for(int i = 0; i < StaticObject.Length; i++)
        {
			if(StaticObject[i] != null)
            {
				StaticObject[i].SetActive(false);
            }
        }
	}

	/// <summary>
	/// Ends flight without an explosion and starts the deactivation countdown that Update checks.
	/// Calls after the first have no effect. Expiry particles play only if Explode has not already
	/// played effects.
	/// </summary>
	public virtual void StartExpire()
	{

		if (this.isExpired) return;
		this.isExpired = true;
		deactivateTimer = 0;

		if (childColliderContainer != null)
		{
			childColliderContainer.SetActive(false);
		}
		if (collideBox != null)
		{
			collideBox.enabled = false;
		}

		if (rigid != null)
		{
			rigid.velocity = Vector3.zero;
			rigid.angularVelocity = Vector3.zero;
		}

		if (!particlePlayed)
		{
			for (int i = 0; i < ExpireParticle.Length; i++)
			{
				if (ExpireParticle[i] != null)
				{
					ExpireParticle[i].Play();
				}
			}

			particlePlayed = true;
		}


		for (int i = 0; i < StaticObject.Length; i++)
		{
			if (StaticObject[i] != null)
			{
				StaticObject[i].SetActive(false);
			}
		}

		for (int i = 0; i < TrailParticle.Length; i++)
		{
			if (TrailParticle[i] != null)
			{
				TrailParticle[i].Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
			}
		}

		for (int i = 0; i < Trail.Length; i++)
		{
			if (Trail[i] != null)
			{
				Trail[i].enabled = false;
			}
		}
	}

    /// <summary>
    /// A projectile is a valid target only while it is active, unexploded, within its lifetime and
    /// flagged targetable.
    /// </summary>
    public override bool IsTargetAvailable()
    {
		return gameObject.activeInHierarchy && !isExploded && !IsProjectileExpired() && isTargetAble;
    }

    #region PVP border explosion and proximity
    /// <summary>
    /// Applies this projectile's blast. First it hits each airship in range once, even when several
    /// of its colliders overlap. Then it hits every projectile or ParasiteFighter on the opposing
    /// projectile mask, found through the parent of each overlapped trigger.
    /// </summary>
    protected void ProcessBorderExplosion(Vector3 blastPosition)
	{
		int size = Physics.OverlapSphereNonAlloc(blastPosition, blastRadius + bonusBlastRadius, scanedColliders, ProjectilesManager.AIRSHIP_LAYER_MASK);
		List<Airship> airshipCache = new List<Airship>();

		for (int i = 0; i < size; i++)
		{
			if (scanedColliders[i].transform.TryGetComponent(out Airship temAirship))
			{
				if (!airshipCache.Contains(temAirship))
					airshipCache.Add(temAirship);
			}
		}

		foreach (var item in airshipCache)
		{
			// The side is read from this object's layer. Layers 12 and 10 only damage ships whose
			// collider layer is 9, and layers 13 and 11 only damage ships on layer 8. Any other
			// layer damages every ship.
			if (gameObject.layer == 12 || gameObject.layer == 10)
			{
				if (item.GetColliderLayer() != 9)
					continue;
			}
			else if (gameObject.layer == 13 || gameObject.layer == 11)
			{
				if (item.GetColliderLayer() != 8)
					continue;
			}
			item.ApplyDamageBorderExplosion(blastPosition, blastRadius + bonusBlastRadius, this.damage, this.falloffFactor, item);
		}

		// On any layer outside the four handled ones the mask stays 0, so the projectile pass
		// finds nothing.
		int projectileLayerMask = 0;
		if (gameObject.layer == 12 || gameObject.layer == 10)
		{
			projectileLayerMask = ProjectilesManager.ENEMY_PROJECTILE_LAYER_MASK;
		}
		else if(gameObject.layer == 13 || gameObject.layer == 11)
        {
			projectileLayerMask = ProjectilesManager.PLAYER_PROJECTILE_LAYER_MASK;
		}

		size = Physics.OverlapSphereNonAlloc(blastPosition, blastRadius + bonusBlastRadius, scanedColliders, projectileLayerMask, QueryTriggerInteraction.Collide);

		for (int i = 0; i < size; i++)
		{
			if(scanedColliders[i].transform.parent != null)
            {
				if (scanedColliders[i].transform.parent.TryGetComponent(out GenericProjectile projectile))
				{
					projectile.ApplyDamageBorderExplosion(blastPosition, blastRadius + bonusBlastRadius, this.damage, this.falloffFactor);
				}
				else if (scanedColliders[i].transform.parent.TryGetComponent(out ParasiteFighter parasite))
				{
					parasite.ApplyDamageBorderExplosion(blastPosition, blastRadius + bonusBlastRadius, this.damage, this.falloffFactor);
				}
			}
		}
	}

	/// <summary>
	/// Looks for a live airship part within armedRadius on the opposing hit mask and locks the
	/// first one found. On a lock it arms the timer and counts down once in the same frame.
	/// </summary>
	void ScanTargetProximityFuse()
	{
		int scanLayer = 0;

		if(gameObject.layer == 12 || gameObject.layer == 10)
        {
			scanLayer = ProjectilesManager.ENEMY_HIT_LAYER_MASK;
        }
        else if(gameObject.layer == 13 || gameObject.layer == 11)
        {
			scanLayer = ProjectilesManager.PLAYER_HIT_LAYER_MASK;
		}

		int size = Physics.OverlapSphereNonAlloc(cacheTransform.position, armedRadius, scanedColliders, scanLayer, QueryTriggerInteraction.Collide);
		for (int i = 0; i < size; i++)
		{
			if (target != null)
			{
				break;
			}

			// The targetAirship field keeps the last ship checked. CountDownDetonateTime reads it
			// to pick the impact type.
			if (scanedColliders[i].transform.parent != null && scanedColliders[i].transform.parent.TryGetComponent(out targetAirship))
			{
				if(targetAirship.IsShipDown())
                {
					continue;
				}

				var part = targetAirship.GetPartByCollider(scanedColliders[i]);
				if (part != null)
				{
					target = part;
				}
			}
		}

		if (target != null)
		{
			
			detonateTimer = detonationTime;
			CountDownDetonateTime();
		}
	}

	void CountDownDetonateTime()
	{
		detonateTimer -= Time.deltaTime;

		// Example: with DetonationTime 0.5 and 0.02 s frames, detonation comes about 25 frames
		// after the lock.
		if(detonateTimer <= 0)
        {
			Explode(targetAirship != null ? targetAirship.AirshipEffect.GetImpactType() : AirshipVFX.ImpactType.Metal);

                ProcessBorderExplosion(cacheTransform.position);
		}
	}
	#endregion

	#region Projectiles Power Calculating
	/// <summary>
	/// Fills only position, direction and range. Subclasses can override this to add their own
	/// fields.
	/// </summary>
	public virtual Projectiles.ProjectileData_Network GetFireData(NetworkRunner runner, Vector3 firePosition, Vector3 fireDirection, int fireRange)
	{
		Projectiles.ProjectileData_Network temp = new Projectiles.ProjectileData_Network();
		temp.FirePosition = firePosition;
		temp.FireDirection = fireDirection;
		temp.FireRange = fireRange;
		
		return temp;
	}

	/// <summary>
	/// Copies local explosion and active state into the networked record, writing a field only when
	/// its value differs.
	/// </summary>
	public virtual void OnFixedUpdate(ref Projectiles.ProjectileData_Network data)
	{
		if(data.IsExploded != isExploded) data.IsExploded = isExploded;

		if (data.IsActive != isActiveAndEnabled) data.IsActive = isActiveAndEnabled;
	}

	public virtual void OnRender(NetworkRunner runner, PlayerRef owner, Projectiles.ProjectileData_Network data)
	{
		// A mismatch either way starts a reaction. If the network says exploded, the explosion is
		// replayed locally. If this copy exploded but the network did not, an intercept RPC is
		// sent with this projectile's index in the owner's visible-projectile array, once per
		// flight.
		if(data.IsExploded != isExploded)
        {
			if (data.IsExploded) Explode(AirshipVFX.ImpactType.Metal);

			//on projectile miss crash intercept.
            else
            {
				if (!isSendIntercepted)
				{
					PVPController gameController = SceneController.Inst.GetGameController<PVPController>();
					int index = Array.IndexOf(((Projectiles.NetworkBulletPoolManager)BulletPoolManager.Inst).PlayerVisibleProjectileDict[owner], this);
					if (index != -1)
					{
						gameController.GetPVPAirship(owner).RPC_InterceptProjectile(index);
						isSendIntercepted = true;
					}
				}
			}
		}
	}
	#endregion

	/// <summary>
	/// Event names without "{" are used as they are. Otherwise the surface word fills the format
	/// placeholder. For example, "Impact_{0}" with Any and Wood gives "Impact_any". NoShield on a
	/// shield hit returns an empty string, so no sound is posted.
	/// </summary>
	protected string ConvertImpactTypeString(AirshipVFX.ImpactType impactType, string explodeEvent)
	{
		if(explodeEvent.Contains("{") == false)
        {
			return explodeEvent;
        }

		string tempPart = string.Empty;

		switch (this.ImpactSoundType)
		{
			case ImpactSoundTypes.All:
				switch (impactType)
				{
					case AirshipVFX.ImpactType.Metal:
						tempPart = "metal";
						break;
					case AirshipVFX.ImpactType.Wood:
						tempPart = "wood";
						break;
					case AirshipVFX.ImpactType.Shield:
						tempPart = "shield";
						break;
				}
				break;

			case ImpactSoundTypes.Any:
				switch (impactType)
				{
					case AirshipVFX.ImpactType.Metal:
					case AirshipVFX.ImpactType.Wood:
						tempPart = "any";
						break;
					case AirshipVFX.ImpactType.Shield:
						tempPart = "shield";
						break;
				}
				break;

			case ImpactSoundTypes.NoShield:
				switch (impactType)
				{
					case AirshipVFX.ImpactType.Metal:
						tempPart = "metal";
						break;
					case AirshipVFX.ImpactType.Wood:
						tempPart = "wood";
						break;
					case AirshipVFX.ImpactType.Shield:
						return string.Empty;
				}
				break;
		}
		
		return String.Format(explodeEvent,tempPart);
	}

	/// <summary>
	/// Builds the child trigger box once, copying the main box's size and center, and later flights
	/// only reactivate it. Its layer is mapped from the parent's (12 to 10, 13 to 11) so that the
	/// opposing side's scans and triggers can find it.
	/// </summary>
	private void CreateChildCollider()
	{
		if (this.childColliderContainer == null)
		{
			this.childColliderContainer = new GameObject { name = "ColliderContainer" + base.name };
			childColliderContainer.transform.parent = base.transform;
			childColliderContainer.transform.localPosition = Vector3.zero;
			childColliderContainer.transform.localRotation = Quaternion.identity;
			childColliderContainer.transform.localScale = Vector3.one;
			childColliderContainer.tag = "Bullet";

			BoxCollider boxCollider = childColliderContainer.AddComponent<BoxCollider>();
			boxCollider.size = collideBox.size;
			boxCollider.center = collideBox.center;
			boxCollider.isTrigger = true;
		}
		else
		{
			childColliderContainer.SetActive(true);
		}

        #region PVP physic layer
        if (gameObject.layer == 12)
        {
			childColliderContainer.layer = 10;
		}
		if (gameObject.layer == 13)
        {
			childColliderContainer.layer = 11;
		}
		#endregion
	}

	/// <summary>
	/// Adds the shield component on first use and, on every Init with shield capacity, rebuilds its
	/// collider around the main box.
	/// </summary>
	private void CreateShieldColliderCapsule()
    {

		if (this.projectileShield == null)
		{
			this.projectileShield = this.gameObject.AddComponent<ProjectileShield>();
		}

		projectileShield.CreateShieldColliderSphere(this, collideBox);

	}

    #region PVP getter functions
    public bool IsContainTag(PartAndProjectileTag tag)
    {
		return Tags.Contains(tag);
    }

    /// <summary>
    /// Reports zero when there is no rigidbody.
    /// </summary>
    public override Vector3 GetVelocity()
    {
		if(this.rigid != null)
        {
			return this.rigid.velocity;
        }
		else
        {
			return Vector3.zero;
        }
    }
    #endregion
}
