/*
 * Steers a physics-driven missile toward a target and ramps its trail particles while it flies.
 * FixedUpdate turns the body toward the target and pushes it sideways only when the target is
 * inside the sensor cone and ahead, and it adds forward thrust on every step until the missile
 * explodes. Update grows trail emission and speed by a fixed step each frame. Targets cross the
 * network as a ship id plus either part grid coordinates or an index into that player's visible
 * projectile array. GetFireData encodes them, and OnRender decodes them with FindTarget when no
 * target is set.
 */
using System.Linq;
using UnityEngine;
using Fusion;

public class HomingProjectile : GenericProjectile
{

    /// <summary>
    /// Parallel arrays: trailMinSpeed and trailMaxSpeed need an entry for each index here, as
    /// trailInitialEmission and trailMaxEmission do for gradualParticle.
    /// </summary>
    public ParticleSystem[] modifiedSpeedTrailParticle;
    public float[] trailMinSpeed;
    public float[] trailMaxSpeed;
    public float trailSpeedIncrement;

    public ParticleSystem[] gradualParticle;
    public float[] trailInitialEmission;
    public float[] trailMaxEmission;

    //<Gameplay>
    float turnRate;
    float bonusTurnRate;
    float manoeuvringThrust;
    float bonusManoeuvringThrust;
    int sensorRange;
    int sensorArc;

    ParticleSystem.MainModule mainModule;
    ParticleSystem.EmissionModule emissionModule;
    float speedIncrement;
    float emissionIncrement;

    float minCurveSpeed;
    float maxCurveSpeed;
    float currentEmission;

    public float TurnRate
    {
        get { return turnRate; }
        set { turnRate = value; }
    }
    public float BonusTurnRate
    {
        get { return bonusTurnRate; }
        set { bonusTurnRate = value; }
    }
    public float ManoeuvringThrust
    {
        get { return manoeuvringThrust; }
        set { manoeuvringThrust = value; }
    }
    public float BonusManoeuvringThrust
    {
        get { return bonusManoeuvringThrust; }
        set { bonusManoeuvringThrust = value; }
    }
    public int SensorRange
    {
        get { return sensorRange; }
        set { sensorRange = value; }
    }
    public int SensorArc
    {
        get { return sensorArc; }
        set { sensorArc = value; }
    }

    protected override void Awake()
    {
        base.Awake();
    }
    public override void Init()
    {
        base.Init();

        // Resets the per-frame ramps so a reused projectile's trails start again from their
        // initial values.
        speedIncrement = 0;
        emissionIncrement = 0;
    }

    public void FixedUpdate()
    {
        // After the explosion nothing is applied, not even forward thrust.
        if (isExploded)
            return;

        // Steering needs a target, an unexpired missile and gravity turned off; the forward thrust
        // below runs either way.
        if (target != null && !isExpired && !rigid.useGravity)
        {
            Transform targetTransform = target.CacheTransform;

            if (TurnRate != 0)
            {
                // RotateTowards takes degrees per step: a turnRate of 90 plus a bonus of 30 at a
                // 0.02 s fixed step turns at most 2.4 degrees.
                cacheTransform.rotation = Quaternion.RotateTowards(cacheTransform.rotation,
                    Quaternion.LookRotation(targetTransform.position - cacheTransform.position),
                    (turnRate + bonusTurnRate) * Time.fixedDeltaTime);
            }
            Vector3 forwardVector = cacheTransform.TransformDirection(Vector3.forward);
            // The dot test requires the target to be in front, so no side force is applied while
            // it is behind.
            if (IsPositionInSensorRange(cacheTransform.position, targetTransform.position, cacheTransform.forward)
                && Vector3.Dot(forwardVector, targetTransform.position - cacheTransform.position) > 0)
            {
                float manoeuvring;

                // A zero turn rate selects the other helper formula, since no rotation was applied
                // this step.
                if (turnRate == 0)
                {
                    manoeuvring = PhysicsHelper.CalculateMissileManoeuvring(this);
                }
                else
                {
                    manoeuvring = PhysicsHelper.CalculateMissileManoeuvringForTurnRate(this);
                }

                // Side force acts along the local right axis, scaled by the helper's value and by
                // the total manoeuvring thrust.
                rigid.AddForce(cacheTransform.right * manoeuvring * (manoeuvringThrust + bonusManoeuvringThrust), ForceMode.Force);
            }
        }

       

        rigid.AddForce(cacheTransform.forward * (Propulsion + bonusPropulsion), ForceMode.Force); //Forward Thruster

    }
    protected override void Update()
    {
        base.Update();

        if(gameObject.activeSelf)
        {
            // Both ramps grow per frame rather than per second, so higher frame rates ramp faster.
            speedIncrement += trailSpeedIncrement;
            emissionIncrement += (0.15f);

            for (int i = 0; i < gradualParticle.Length; ++i)
            {
                if (gradualParticle[i] != null)
                {
                    emissionModule = gradualParticle[i].emission;
                    // Emission example with an initial rate of 5 and a maximum of 12: after 40
                    // frames the increment is 6, giving 11, and from frame 47 the rate holds at
                    // 12.
                    currentEmission = emissionIncrement + trailInitialEmission[i];
                    if (currentEmission > trailMaxEmission[i])
                    {
                        currentEmission = trailMaxEmission[i];
                    }
                    emissionModule.rateOverTime = currentEmission;
                }
            }

            for (int i = 0; i < modifiedSpeedTrailParticle.Length; ++i)
            {
                if (modifiedSpeedTrailParticle[i] != null)
                {
                    mainModule = modifiedSpeedTrailParticle[i].main;
                    // Start speed ranges from 85% to 115% of the ramp, with each end capped
                    // separately; a ramp of 10 with caps of 8 and 20 gives 8 to 11.5.
                    minCurveSpeed = (speedIncrement * 0.85f);
                    if (minCurveSpeed > trailMinSpeed[i])
                    {
                        minCurveSpeed = trailMinSpeed[i];
                    }
                    maxCurveSpeed = (speedIncrement * 1.15f);
                    if (maxCurveSpeed > trailMaxSpeed[i])
                    {
                        maxCurveSpeed = trailMaxSpeed[i];
                    }
                    mainModule.startSpeed = new ParticleSystem.MinMaxCurve(minCurveSpeed, maxCurveSpeed);
                }
            }

            

        }
        
    }
    public void SetTarget(TargetAbleObject partTarget)
    {
        target = partTarget;
    }
    public override void Explode(AirshipVFX.ImpactType impactType)
    {
        // Clearing the target stops the steering in FixedUpdate.
        target = null;
        base.Explode(impactType);
    }

    protected bool IsPositionInSensorRange(Vector3 pos, Vector3 targetPos, Vector3 forward)
    {
        // -1 is the out-of-range sentinel that GetTargetAngle returns.
        return GetTargetAngle(pos, targetPos, forward) != -1;
    }
    protected float GetTargetSqrMagnitude(Vector3 pos, Vector3 targetPos, Vector3 forward)
    {
        // 1. 감지 거리 이내인지 체크
        Vector3 shooterToTarget = targetPos - pos;
        // Returns the squared distance when the target passes both tests and -1 otherwise;
        // comparing squares avoids a square root.
        if (shooterToTarget.sqrMagnitude > SensorRange * SensorRange)
        {
            return -1;
        }
        // 2. 감지 각도 이내인지 체크
        if (Vector3.Angle(shooterToTarget, forward) <= SensorRange * 0.5f)
        {
            return shooterToTarget.sqrMagnitude;
        }

        return -1;
    }
    protected float GetTargetAngle(Vector3 pos, Vector3 targetPos, Vector3 forward)
    {
        // 1. 감지 거리 이내인지 체크
        Vector3 shooterToTarget = targetPos - pos;
        // Range here uses finalRange, while the arc test uses SensorArc halved.
        if (shooterToTarget.sqrMagnitude > finalRange * finalRange)
        {
            return -1;
        }
        // 2. 감지 각도 이내인지 체크
        float angle = Vector3.Angle(shooterToTarget, forward);
        // Returns the angle in degrees when it lies within half the arc; a SensorArc of 60 accepts
        // targets within 30 degrees of forward.
        if (angle <= SensorArc * 0.5f)
        {
            return angle;
        }

        return -1;
    }

    public override void OnRender(NetworkRunner runner, PlayerRef owner, Projectiles.ProjectileData_Network data)
    {
        // The lookup runs only when no target is set, so a target already held locally is not
        // replaced by the network data.
        if(target == null)
        {
            target = FindTarget(runner, data);
        }
        base.OnRender(runner, owner, data);
    }

    private TargetAbleObject FindTarget(NetworkRunner runner, Projectiles.ProjectileData_Network data)
    {
        // A default NetworkId marks that there is no target ship.
        if (data.Homing.TargetShip != default(NetworkId))
        {
            if(runner.FindObject(data.Homing.TargetShip) is NetworkObject
                && runner.FindObject(data.Homing.TargetShip).TryGetComponent(out PVPAirship ship))
            {
                // Visible projectiles are keyed by the ship's input authority, the same key
                // GetFireData uses when encoding.
                var projectiles = ((Projectiles.NetworkBulletPoolManager)BulletPoolManager.Inst).PlayerVisibleProjectileDict[ship.Object.InputAuthority];
                
                // A TargetProjectile of -1 means a part target whose grid coordinates ride in
                // TargetPosition x and y; -Vector3.one there means no part.
                if(data.Homing.TargetProjectile != -1)
                {
                    return projectiles[data.Homing.TargetProjectile];
                }
                else if (data.TargetPosition != -Vector3.one)
                {
                    return ship.Airship.PartSystem.Parts[(int)data.TargetPosition.x, (int)data.TargetPosition.y];
                }
            }
               
        }

        // Null when the ship is not found or neither field names a target.
        return null;
    }

    public override Projectiles.ProjectileData_Network GetFireData(NetworkRunner runner, Vector3 firePosition,
        Vector3 fireDirection, int fireRange)
    {
        Projectiles.ProjectileData_Network data = base.GetFireData(runner, firePosition, fireDirection, fireRange);

        if (target != null)
        {
            // Part targets are sent as the ship id, the grid PosX and PosY in TargetPosition, and
            // a projectile index of -1.
            if(target is GenericPart part)
            {
                data.Homing.TargetShip = GetShipByShipPart(part);
                data.TargetPosition = new Vector3(part.PosX, part.PosY);
                data.Homing.TargetProjectile = -1;
            }
            else if (target is GenericProjectile projectile)
            {
                // Searches the visible projectiles of every PVP player; the loop does not stop at
                // a match, so the last player holding the projectile wins.
                foreach(var ship in SceneController.Inst.GetGameController<PVPController>().PvpPlayers)
                {
                    var projectiles = ((Projectiles.NetworkBulletPoolManager)BulletPoolManager.Inst).PlayerVisibleProjectileDict[ship.Object.InputAuthority];
                    
                    if (projectiles.Contains(projectile))
                    {
                        int index = System.Array.IndexOf(projectiles, projectile);
                        data.Homing.TargetShip = ship.Object.Id;
                        data.Homing.TargetProjectile = index;
                        // -Vector3.one tells FindTarget not to read part coordinates.
                        data.TargetPosition = -Vector3.one;
                    }
                }
            }
        }

        return data;
    }

    /// <summary>
    /// Returns the first ship whose part list holds the part, or the default id, which FindTarget
    /// reads as no target.
    /// </summary>
    private NetworkId GetShipByShipPart(GenericPart part)
    {
        foreach(var ship in SceneController.Inst.GetGameController<PVPController>().PvpPlayers)
        {
            if(ship.Airship.PartSystem.PartList.Contains(part))
            {
                return ship.Object.Id;
            }
        }
        return default;
    }
}
