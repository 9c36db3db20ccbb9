/*
 * Drives a continuous beam weapon. ApplyDamageOnRaycast casts a ray, applies the hit to airship
 * parts, shields, projectiles or fighters, and records the end point. Update then draws the line,
 * particles and end effects toward that point and ramps damage from StartingDamage to the full
 * value over TimeToFullDamage. Expiry has two phases: StartExpire only sets a flag, and LateUpdate
 * decides at frame end whether the weapon part's firing state or the button signal still holds the
 * beam open. OnFixedUpdate writes the fire pose and hit point into the network data, and OnRender
 * restores them on other copies.
 */
using UnityEngine;
using Fusion;
using GameAnalyticsSDK;

public class BeamProjectile : GenericProjectile
{
    /// <summary>
    /// End point of the last raycast, or a point at full range on a miss; written by
    /// ApplyDamageOnRaycast or OnRender and read by Update and OnFixedUpdate.
    /// </summary>
    private Vector3 hitPoint;
    /// <summary>
    /// Beam end from the previous Update pass; the stop-particle transform aims at it before it is
    /// overwritten with the new end.
    /// </summary>
    private Vector3 currentColliderHitPoint;
    public LineRenderer beamLineRenderer;
    public GameObject beamObject;
    public GameObject HitEffect;

    public Transform origin;
    public ParticleSystem[] LaserParticles;
    public ParticleSystem[] LaserFireParticles;
    public ParticleSystem[] LaserStopParticlesLine, LaserStopParticlesOther;

    public Transform[] LaserParticleTransform;
    public Transform LaserFireParticleTransform;
    public Transform LaserStopParticleTransform;
    public float[] LaserParticleOffset;

    public Transform explosionTransform;
    public EffectFire LaserStopDuplicate;

    [Header("Compulsive Beam")]
	public GameObject[] halfStrCompulsiveObject;
    public GameObject[] fullStrCompulsiveObject;
    public float MaxLength = 16;
    public float AddLength = 0.1f;
    public float Width = 10;
	
	
    /// <summary>
    /// Collider hit by the latest raycast; it is kept through misses, so only a switch between two
    /// different colliders fires the other-stop particles.
    /// </summary>
    Collider currentCollider;
    /// <summary>
    /// Impact type recorded when the start sound was posted; the end sounds are converted with the
    /// same value.
    /// </summary>
    AirshipVFX.ImpactType currentImpactType;

    float dist;
    /// <summary>
    /// Set true on every ray, hit or miss, and cleared only on expiry or from network data; Update
    /// draws the beam only while it is true.
    /// </summary>
    bool hasCollisionPoint = false;

    int startingDamage;
    float timeToFullDamage;

    /// <summary>
    /// Ramped damage that the Damage getter returns, while the Damage setter stores the full value
    /// in damage.
    /// </summary>
    int currentDamage;

    [HideInInspector]
    public float currentFiringTime;

    public BeamWeaponPart refWeaponPart;

    /// <summary>
    /// Reading gives the ramped value and writing sets the full target value, so a read right after
    /// a write can return a different number.
    /// </summary>
    public override int Damage
    {
        get { return currentDamage; }
        set
		{
            damage = value;
        }
    }
    public int StartingDamage
    {
        get { return startingDamage; }
        set
		{
            startingDamage = value;
        }
    }
    /// <summary>
    /// Clamped to at least 0.001 so the firing-time ratio in Init and Update never divides by zero.
    /// </summary>
    public float TimeToFullDamage
    {
        get { return timeToFullDamage; }
        set
		{
            timeToFullDamage = Mathf.Max(0.001f, value);
        }
    }
	

    /// <summary>
    /// Pooled beams start hidden, with looping particles stopped, until a hit point exists.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        beamObject.SetActive(false);
        for (int i = 0; i < LaserParticles.Length; ++i)
        {
            if (LaserParticles[i] != null)
            {
                LaserParticles[i].Stop();
            }
        }
        for (int i = 0; i < ExplosionParticles.Length; ++i)
        {
            if (ExplosionParticles[i] != null)
            {
                ExplosionParticles[i].Stop();
            }
        }
    }

    /// <summary>
    /// Resets the ramp: with currentFiringTime 0 the lerp gives exactly startingDamage, and
    /// spawnTime is set to destroyTime just as each hit does.
    /// </summary>
    public override void Init()
    {
        currentFiringTime = 0;
        currentDamage = (int)Mathf.Lerp(startingDamage, damage, Mathf.Min(currentFiringTime / timeToFullDamage, 1));
        piercingDamage = 0;
        spawnTime = destroyTime;
        readyToDeactivate = false;
        isExpired = false;
        isExploded = false;
        particlePlayed = false;

        markForStartExpire = false;
    }

    protected override void Update()
    {
        base.Update();
        if (hasCollisionPoint)
        {
            // The beam runs along transform.forward for the distance to the hit point, so the
            // drawn end sits on the forward axis even when hitPoint lies off it.
            dist = Vector3.Distance(origin.position, hitPoint);
            Vector3 desPos = origin.position + transform.forward * dist;
			
            beamLineRenderer.SetPosition(0, origin.position);
            beamLineRenderer.SetPosition(1, desPos);
			
            beamObject.SetActive(true);
            for (int i = 0; i < LaserParticles.Length; ++i)
            {
                if (LaserParticles[i] != null)
                {
					LaserParticleTransform[i].LookAt(desPos);
					ParticleSystem.ShapeModule sm = LaserParticles[i].shape;
                    sm.scale = new Vector3(1, 1, dist);

					ParticleSystem.EmissionModule em = LaserParticles[i].emission;
                    // Emission scales with length; for example, a 12 unit beam emits 60 particles
                    // per second.
                    em.rateOverTime = Mathf.RoundToInt(dist * 5);
                    LaserParticles[i].Play();
				}
			}
            // currentColliderHitPoint still holds the end from the previous frame here, because it
            // is replaced only at the end of this block.
            LaserStopParticleTransform.LookAt(currentColliderHitPoint);
            for (int i = 0; i < LaserStopParticlesLine.Length; ++i)
            {
                if (LaserStopParticlesLine[i] != null)
                {
                    ParticleSystem.ShapeModule sm = LaserStopParticlesLine[i].shape;
                    sm.scale = new Vector3(1, 1, dist);
                }
            }
            explosionTransform.position = desPos;
            explosionTransform.LookAt(origin.position);
            for (int i = 0; i < ExplosionParticles.Length; ++i)
            {
                if (ExplosionParticles[i] != null)
                {
                    // Play is called only when a system is stopped, so a running burst is not
                    // restarted every frame.
                    if (!ExplosionParticles[i].isPlaying)
                        ExplosionParticles[i].Play();
                }
            }
            LaserFireParticleTransform.LookAt(desPos);
            for (int i = 0; i < LaserFireParticles.Length; ++i)
            {
                if (LaserFireParticles[i] != null)
                {
                    if (!LaserFireParticles[i].isPlaying)
                        LaserFireParticles[i].Play();
                }
            }

            // Worked ramp: startingDamage 10, damage 50 and timeToFullDamage 2 s. After 1 s the
            // ratio is 0.5 and the lerp gives 30, and 30 / 50 = 0.6 selects the half-strength
            // band. Clamping the time keeps the ratio at most 1.
            currentFiringTime = Mathf.Min(currentFiringTime + Time.deltaTime, timeToFullDamage);
            currentDamage = (int)Mathf.Lerp(startingDamage, damage, Mathf.Min(currentFiringTime / timeToFullDamage, 1));

            // With damage and currentDamage both 0, the float division gives NaN, which fails both
            // thresholds and falls into the all-off branch.
            float damagePrecentage = (float)currentDamage / damage;

            // There are three bands: at 98% or more both object sets are on, from 50% only the
            // half-strength set is on, and below 50% neither is. The activeSelf checks skip
            // redundant SetActive calls.
            if (damagePrecentage >= 0.98f)
            {
                foreach (GameObject go in fullStrCompulsiveObject)
                {
					if (go.activeSelf)
                        continue;
					go.SetActive(true);
                }
                foreach (GameObject go in halfStrCompulsiveObject)
                {
                    if (go.activeSelf)
                        continue;
                    go.SetActive(true);
                }
            }
            else if (damagePrecentage >= 0.5f)
            {
                foreach (GameObject go in fullStrCompulsiveObject)
                {
					if (!go.activeSelf)
						continue;
					go.SetActive(false);
                }
                foreach (GameObject go in halfStrCompulsiveObject)
                {
                    if (go.activeSelf)
                        continue;
                    go.SetActive(true);
                }
            }
            else
            {
                foreach (GameObject go in fullStrCompulsiveObject)
                {
                    if(!go.activeSelf) continue;
                    go.SetActive(false);
				}
                foreach (GameObject go in halfStrCompulsiveObject)
                {
                    if(!go.activeSelf) continue;
                    go.SetActive(false);

                }
            }
			
			currentColliderHitPoint = desPos;
        }
    }

    /// <summary>
    /// The stop effect keeps the projectile counted as playing while its object is still active in
    /// the hierarchy.
    /// </summary>
    protected override bool IsEffectParticlePlaying()
    {
        if (base.IsEffectParticlePlaying())
            return true;
		
        return LaserStopDuplicate != null && LaserStopDuplicate.gameObject.activeInHierarchy;
    }

	
    /// <summary>
    /// Set by StartExpire and consumed in LateUpdate, so the decision waits until every Update of
    /// the frame has run.
    /// </summary>
    private bool markForStartExpire;
    /// <summary>
    /// Must be signalled again every frame, because LateUpdate clears it after each check.
    /// </summary>
    private bool isPressingFiredButton;

    /// <summary>
    /// Only defers the request. A request that LateStartExpire refuses is dropped, because the flag
    /// is cleared either way, so another call is needed.
    /// </summary>
    public override void StartExpire()
    {
        markForStartExpire = true;
    }
	
	private void LateUpdate() 
    {
        if (markForStartExpire) 
        {
            LateStartExpire();
            markForStartExpire = false;
        }

        isPressingFiredButton = false;
    }
    private void LateStartExpire() 
    {
        // The beam stays alive while the weapon part reports Firing, or while the button was
        // signalled this frame and the volley cooldown has run out.
        if (refWeaponPart != null && refWeaponPart.FiringState == FiringStates.Firing)
            return;
        if (isPressingFiredButton && refWeaponPart != null && refWeaponPart.CurrentCooldownVolley <= 0f)
            return;

        // Guards against posting the end sounds and the stop effect twice.
        if (isExpired) return;

        isExpired = true;
        isExploded = true;

        hasCollisionPoint = false;
        deactivateTimer = 0 ;

        StopBeamEffect();
        // End sounds are posted only when a start sound was posted, and they use the impact type
        // saved with it.
        if (isSoundPlaying)
        {
            foreach (string sound in explodeSound)
            {
                string conversion = ConvertImpactTypeString(currentImpactType, sound);
                if (!string.IsNullOrEmpty(conversion))
                {
                    AkSoundEngine.PostEvent(conversion, gameObject);
                }
            }
            isSoundPlaying = false;
        }

        if (LaserStopDuplicate != null)
        {
			LaserStopDuplicate.FireParticle();
        }
    }
    /// <summary>
    /// Hides the beam and stops the line, end and muzzle particles; the stop particles and
    /// compulsive objects are left as they are.
    /// </summary>
    public void StopBeamEffect()
    {
        beamObject.SetActive(false);
        for (int i = 0; i < LaserParticles.Length; ++i)
        {
            if (LaserParticles[i] != null)
            {
                LaserParticles[i].Stop();
            }
        }
        for (int i = 0; i < ExplosionParticles.Length; ++i)
        {
            if (ExplosionParticles[i] != null)
            {
                ExplosionParticles[i].Stop();
            }
        }
        for (int i = 0; i < LaserFireParticles.Length; ++i)
        {
            if (LaserFireParticles[i] != null)
            {
                LaserFireParticles[i].Stop();
            }
        }
    }

    public void SignalPressingFiredButton()
    {
        isPressingFiredButton = true;
    }
	
	public void ApplyDamageOnRaycast(Vector3 direction)
	{
		RaycastHit hitInfo;
        
		// Layers 12 and 10 use the enemy mask and layers 13 and 11 use the player mask. Any other
		// layer leaves the mask at 0, so the ray hits nothing and the miss branch runs.
		int layerMask = 0;

        if (gameObject.layer == 12 || gameObject.layer == 10)
        {
            layerMask = ProjectilesManager.ENEMY_HIT_LAYER_MASK;
        }
        else if (gameObject.layer == 13 || gameObject.layer == 11)
        {
            layerMask = ProjectilesManager.PLAYER_HIT_LAYER_MASK;
        }

        // Trigger colliders count as hits. On a miss, the end point is taken along
        // transform.forward rather than along direction.
        if (Physics.Raycast(cacheTransform.position, direction, out hitInfo, FinalRange,
			layerMask, QueryTriggerInteraction.Collide))
		{
            // Each hit resets spawnTime to destroyTime, the same value Init sets.
            spawnTime = destroyTime;
            Transform actualColPos = hitInfo.collider.transform;
			// 원래 충돌 파츠가 아닐 가능성에 대한 체크. 함선이나 블럭에만 해당되는 내용
			if (actualColPos.parent != null && (actualColPos.parent.CompareTag("WhiteFaction") 
                || actualColPos.parent.CompareTag("BlackFaction")))
			{
				// A faction-tagged parent with no Airship above it gets no damage and no sound.
				bool isBlocked = false;
				Airship airship = hitInfo.collider.GetComponentInParent<Airship>();
				
				if (airship != null)
				{
                    // With a blast radius, a hit on a dampening protection part takes direct part
                    // damage instead of the blast; otherwise the blast is applied and direct part
                    // damage is skipped.
                    if (blastRadius > 0)
                    {
                        if(!airship.IsCollideWithShieldCollider(hitInfo.collider))
                        {
                            if (airship.GetPartByCollider(hitInfo.collider) is ProtectionPart part)
                            {
                                isBlocked = part.ExplosionDampening;
                            }
                        }

                        if (!isBlocked)
                        {
							// The flag is reused here: true now means the blast already handled
							// the hit, so direct part damage is skipped.
							isBlocked = true;
                            ProcessBorderExplosion(hitInfo.point);
                        }
                        else
                        {
                            isBlocked = false;
                        }
                    }

					if (!isBlocked)
					{
						// The bubble shield is checked first, and part damage applies only when
						// the shield does not block.
						bool isBubbleBlocked = airship.CheckShieldCollider(hitInfo.collider, hitInfo.point, this);
						if (!isBubbleBlocked)
						{
							airship.CheckPartCollider(hitInfo.collider, hitInfo.point, this);
						}
					}
					
					// 사운드
					if (!isSoundPlaying)
					{
						// The start sound is posted once per firing; isSoundPlaying stays true
						// until expiry or disable posts the end sounds.
						foreach (string sound in spawnSound)
						{
							currentImpactType = airship.AirshipEffect.GetImpactType();
							string conversion = ConvertImpactTypeString(currentImpactType, sound);
							if (!string.IsNullOrEmpty(conversion))
							{
								AkSoundEngine.PostEvent(conversion, gameObject);
							}
						}
						isSoundPlaying = true;
					}
				}
			}
			else
			{
				if (blastRadius > 0)
                {
                    ProcessBorderExplosion(hitInfo.point);
                }
				else if (hitInfo.collider.transform.parent != null)
				{
					// Other hits are resolved by the component on the collider's parent, checked
					// in this order: a projectile, a fighter, then a fighter's shield.
					if (hitInfo.collider.transform.parent.TryGetComponent(out GenericProjectile projectile))
					{
						bool isBubbleBlocked = projectile.CheckShieldCollider(hitInfo.collider, hitInfo.point, this);
						if (!isBubbleBlocked)
						{
							projectile.CheckProjectileCoillider(hitInfo.collider, this);
						}
					}
					else if (hitInfo.collider.transform.parent.TryGetComponent(out ParasiteFighter parasite))
					{
						parasite.CheckProjectileCoillider(hitInfo.collider, this);
					}
					else if (hitInfo.collider.transform.parent.TryGetComponent(out ParasiteFighterShield shield))
					{
						// The fighter is looked up from the shield upward; a shield with no fighter blocks the beam.
						ParasiteFighter parasiteFighter = shield.GetComponentInParent<ParasiteFighter>();
						bool isBubbleBlocked = parasiteFighter == null || parasiteFighter.CheckShieldCollider(hitInfo.collider, hitInfo.point, this);
						if (!isBubbleBlocked)
						{
							parasiteFighter.CheckProjectileCoillider(hitInfo.collider, this);
						}
					}
				}

				// 사운드
				if (!isSoundPlaying)
				{
					foreach (string sound in spawnSound)
					{
						// Hits outside faction-tagged objects always use the Metal impact type for
						// both start and end sounds.
						currentImpactType = AirshipVFX.ImpactType.Metal;
						string conversion = ConvertImpactTypeString(currentImpactType, sound);
						if (!string.IsNullOrEmpty(conversion))
						{
							AkSoundEngine.PostEvent(conversion, gameObject);
						}
					}
					isSoundPlaying = true;
				}
			}
			
			// The first hit after spawn only records the collider; later switches to a new
			// collider also play the other-stop particles.
			if (currentCollider != hitInfo.collider)
			{
				if (currentCollider != null)
				{
					for (int i = 0; i < LaserStopParticlesOther.Length; ++i)
					{
						if (LaserStopParticlesOther[i] != null)
						{
							LaserStopParticlesOther[i].Play();
						}
					}
				}
				currentCollider = hitInfo.collider;
			}
			
			hitPoint = hitInfo.point;
			hasCollisionPoint = true;
		}
		else
		{
			// A miss still sets hasCollisionPoint, so the beam is drawn out to FinalRange.
			hitPoint = transform.position + transform.forward * FinalRange;
			hasCollisionPoint = true;
		}
	}

	public bool IsRendering()
    {
        return beamObject.activeInHierarchy;
    }
	
    /// <summary>
    /// Effects are stopped before the base reset runs.
    /// </summary>
    public override void ResetProjectile()
    {
        StopBeamEffect();
        base.ResetProjectile();
    }

    /// <summary>
    /// The firing direction travels as Euler angles and is rebuilt with Quaternion.Euler in
    /// OnRender.
    /// </summary>
    public override void OnFixedUpdate(ref Projectiles.ProjectileData_Network data)
    {
        data.TargetPosition = hitPoint;
        data.Beam.IsHit = hasCollisionPoint;
        data.FirePosition = transform.position;
        data.FireDirection = transform.rotation.eulerAngles;
        
        base.OnFixedUpdate(ref data);
    }

    public override void OnRender(NetworkRunner runner, PlayerRef owner, Projectiles.ProjectileData_Network data)
    {
        // This copy takes its pose and hit state from the network data and applies no damage here.
        hitPoint = data.TargetPosition;
        hasCollisionPoint = data.Beam.IsHit;
        transform.SetPositionAndRotation(data.FirePosition, Quaternion.Euler(data.FireDirection));
        
        if (!data.IsExploded)
        {
            spawnTime = destroyTime;
        }

        // Stops effects when the network reports an explosion that this copy has not yet expired.
        if (data.IsExploded && data.IsExploded != isExpired)
        {
            StopBeamEffect();
        }
		
		int layerMask = 0;

        if (gameObject.layer == 12 || gameObject.layer == 10)
        {
            layerMask = ProjectilesManager.ENEMY_HIT_LAYER_MASK;
        }
        else if (gameObject.layer == 13 || gameObject.layer == 11)
        {
            layerMask = ProjectilesManager.PLAYER_HIT_LAYER_MASK;
        }

		// This second raycast only drives the shield-block visual, and it passes the full damage
		// value rather than the ramped one.
		if (Physics.Raycast(data.FirePosition, Quaternion.Euler(data.FireDirection) * Vector3.forward, out var hitInfo, FinalRange,
            layerMask, QueryTriggerInteraction.Collide) )
        {
            Airship airship = hitInfo.collider.GetComponentInParent<Airship>();
            if (airship != null)
                airship.AirshipEffect.ShieldBlock(hitInfo.point, this.damage);
        }
    }

    /// <summary>
    /// Posts the end sounds if the beam is disabled while its start sound is still marked as
    /// playing.
    /// </summary>
    protected override void OnDisable()
    {
        if (isSoundPlaying)
        {
            foreach (string sound in explodeSound)
            {
                string conversion = ConvertImpactTypeString(currentImpactType, sound);
                if (!string.IsNullOrEmpty(conversion))
                {
                    AkSoundEngine.PostEvent(conversion, gameObject);
                }
            }
            isSoundPlaying = false;
        }
    }
}
