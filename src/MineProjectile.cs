/*
 * Runs a homing mine as a per-frame state machine. Init goes through None into Deploy. Update
 * counts down the deploy time, scans a sphere for the nearest target, and while tracking checks
 * the arming radius; FixedUpdate meanwhile pushes the mine toward the target. Once armed it counts
 * down the detonation time and explodes with a border explosion. Expiry and lifetime handling run
 * before the state switch, and OnRender fills in a target from replicated homing data when the
 * local copy has none.
 */
using Fusion;
using UnityEngine;

public class MineProjectile : GenericProjectile
{
  /// <summary>
  /// ChangeStateTo in the shown code only moves forward through this order, and Exploded is also
  /// set directly by Explode.
  /// </summary>
  public enum MineStates
  {
    None,
    Deploy, //just launch
    Ready, //ready to scan target,
    Tracking, //lock target
    Armed, //counting til Detonate
    Exploded
  }

  #region MineStats

  private float turnRate;
  private float manoeuvringThrust;
  private int sensorRange;
  private int sensorArc;
  private int trackingPropulsion;
  private int trackingTurnRate;
  private int trackingManoeuvring;
  private float deployTime;
  private int trackingType;

  public float TurnRate
  {
    get => turnRate;
    set => turnRate = value;
  }

  public float ManoeuvringThrust
  {
    get => manoeuvringThrust;
    set => manoeuvringThrust = value;
  }

  /// <summary>
  /// Used as the radius of the overlap sphere in ScanTarget.
  /// </summary>
  public int SensorRange
  {
    get => sensorRange;
    set => sensorRange = value;
  }

  public int SensorArc
  {
    get => sensorArc;
    set => sensorArc = value;
  }

  /// <summary>
  /// Applied as a constant force along the normalised direction to the target on each physics step,
  /// whatever the distance.
  /// </summary>
  public int TrackingPropulsion
  {
    get => trackingPropulsion;
    set => trackingPropulsion = value;
  }

  public int TrackingTurnRate
  {
    get => trackingTurnRate;
    set => trackingTurnRate = value;
  }

  public int TrackingManoeuvring
  {
    get => trackingManoeuvring;
    set => trackingManoeuvring = value;
  }

  /// <summary>
  /// Copied into deployedTimer only when Deploy is entered, so changing it later does not affect a
  /// countdown already running.
  /// </summary>
  public float DeployTime
  {
    get => deployTime;
    set => deployTime = value;
  }

  public int TrackingType
  {
    get => trackingType;
    set => trackingType = value;
  }

  #endregion

  #region Values

  private MineStates currentState;

  private float deployedTimer;

  #endregion

  #region MineLayerVfx

  [Header("Mine Layer VFX")]
  [SerializeField]
  private Animator mineAnimCtrl;
  /// <summary>
  /// The hashes are computed once in Awake so the animator calls avoid string lookups.
  /// </summary>
  private int isReadyHash;
  private int flashSpeedHash;

  #endregion

  protected override void Awake()
  {
    base.Awake();

    isReadyHash = Animator.StringToHash("IsReady");
    flashSpeedHash = Animator.StringToHash("FlashSpeed");
  }

  public override void Init()
  {
    base.Init();
    ChangeStateTo(MineStates.None);
    // Deploy reloads deployedTimer from DeployTime and sets the rigidbody drag to 0.8, so a pooled
    // mine restarts its countdown.
    ChangeStateTo(MineStates.Deploy);
  }

  public override void Explode(AirshipVFX.ImpactType impactType)
  {
    base.Explode(impactType);

    // Setting Exploded stops the state switch in Update and enables the PvP lifetime cap.
    currentState = MineStates.Exploded;
  }

  protected override void Update()
  {
    if (isQuickDespawnForPvp && currentState == MineStates.Exploded)
    {
      // Caps the remaining lifetime at 5 s once exploded, for example 40 s left becomes 5 s.
      spawnTime = Mathf.Min(spawnTime, 5f);
    }

    // Life Time
    spawnTime -= Time.deltaTime;
    // readyToDeactivate stays false until deactivateTimer passes deactivateDelay and the effect
    // particles have stopped playing.
    if (isExpired)
    {
      deactivateTimer += Time.deltaTime;
      readyToDeactivate = true;
      if (deactivateTimer <= deactivateDelay)
      {
        readyToDeactivate = false;
        return;
      }

      if (IsEffectParticlePlaying())
      {
        readyToDeactivate = false;
        return;
      }
    }

    if (isExpired || isExploded)
    {
      return;
    }

    // When the lifetime runs out, the mine explodes in place with a Metal impact and a blast at
    // its own position.
    if (explosiveOnDestroyed && spawnTime < 0)
    {
      // Destroyed Mine when lifetime ended
      Explode(AirshipVFX.ImpactType.Metal);
      ProcessBorderExplosion(cacheTransform.position);
      return;
    }

    switch (currentState)
    {
      case MineStates.Deploy:
        CountDownDeployedTime();
        break;

      case MineStates.Ready:
        ScanTarget();
        break;

      case MineStates.Tracking:

        // The push toward the target is applied per physics step in FixedUpdate.
        CheckArmedRadius();
        break;

      case MineStates.Armed:
        CountDownDetonateTime();
        break;

      case MineStates.Exploded:
        break;
    }
  }

  /// <summary>
  /// Force is added here so the push scales with the physics step rather than the frame rate.
  /// </summary>
  public void FixedUpdate()
  {
    if (isExpired || isExploded)
    {
      return;
    }

    if (currentState == MineStates.Tracking)
    {
      MoveDirectToTarget();
    }
  }

  private void CountDownDeployedTime()
  {
    deployedTimer -= Time.deltaTime;
    if (deployedTimer <= 0)
    {
      ChangeStateTo(MineStates.Ready);
    }
  }

  /// <summary>
  /// detonateTimer was loaded from detonationTime on entering Armed.
  /// </summary>
  private void CountDownDetonateTime()
  {
    detonateTimer -= Time.deltaTime;
    if (detonateTimer <= 0)
    {
      ChangeStateTo(MineStates.Exploded);
    }
  }

  private void MoveDirectToTarget()
  {
    if (target != null && !isExpired)
    {
      Vector3 direction = target.transform.position - cacheTransform.position;
      rigid.AddForce(direction.normalized * TrackingPropulsion, ForceMode.Force);
    }
  }

  private void CheckArmedRadius()
  {
    if (target != null && !isExpired)
    {
      Vector3 direction = cacheTransform.position - target.transform.position;
      // The squared lengths are compared, so no square root is taken; with armedRadius 5 the mine
      // arms once the squared distance drops below 25.
      if (direction.sqrMagnitude < armedRadius * armedRadius)
      {
        ChangeStateTo(MineStates.Armed);
      }
    }
  }

  /// <summary>
  /// Picks the closest candidate by squared distance among parts of ships that are not down,
  /// projectiles and parasite fighters, starting from float.MaxValue so the first candidate is
  /// always taken; OverlapSphereNonAlloc returns no more colliders than scanedColliders can hold.
  /// </summary>
  private void ScanTarget()
  {
    int hitLayerMask = 0;

    if (gameObject.layer == 12 || gameObject.layer == 10) // enemy BulletLayer
    {
      hitLayerMask = ProjectilesManager.ENEMY_HIT_LAYER_MASK;
    }
    else if (gameObject.layer == 13 || gameObject.layer == 11) // player BulletLayer
    {
      hitLayerMask = ProjectilesManager.PLAYER_HIT_LAYER_MASK;
    }

    int colliderCount = Physics.OverlapSphereNonAlloc(
      cacheTransform.position,
      SensorRange,
      scanedColliders,
      hitLayerMask,
      QueryTriggerInteraction.Collide);

    float currentMagunit = float.MaxValue;

    for (int i = 0; i < colliderCount; i++)
    {
      if (scanedColliders[i].transform.parent != null)
      {
        if (scanedColliders[i].transform.parent.TryGetComponent(out targetAirship))
        {
          targetAirship = scanedColliders[i].GetComponentInParent<Airship>();
          if (targetAirship != null && !targetAirship.IsShipDown())
          {
            GenericPart partTemp = targetAirship.GetPartByCollider(scanedColliders[i]);
            if (partTemp != null)
            {
              Vector3 direction = cacheTransform.position - partTemp.CacheTransform.position;

              if ((target == null) || direction.sqrMagnitude < currentMagunit)
              {
                target = partTemp;
                currentMagunit = direction.sqrMagnitude;
              }
            }
          }
        }
        else if (scanedColliders[i].transform.parent.TryGetComponent(out GenericProjectile projectile))
        {
          Vector3 direction = cacheTransform.position - projectile.CacheTransform.position;

          if (target == null || direction.sqrMagnitude < currentMagunit)
          {
            target = projectile;
            currentMagunit = direction.sqrMagnitude;
          }
        }

        // Checked separately from the branches above, so a parent holding both components can be
        // compared twice.
        if (scanedColliders[i].transform.parent.TryGetComponent(out ParasiteFighter parasiteFighter))
        {
          Vector3 direction = cacheTransform.position - parasiteFighter.CacheTransform.position;

          if (target == null || direction.sqrMagnitude < currentMagunit)
          {
            target = parasiteFighter;
            currentMagunit = direction.sqrMagnitude;
          }
        }
      }
    }

    // With no target the mine stays Ready and scans again next frame.
    if (target != null)
    {
      ChangeStateTo(MineStates.Tracking);
    }
  }

  /// <summary>
  /// currentState is set before the entry actions run; FlashSpeed goes 0, 1, 2 through Ready,
  /// Tracking and Armed.
  /// </summary>
  private void ChangeStateTo(MineStates newState)
  {
    currentState = newState;

    switch (currentState)
    {
      case MineStates.None:
        if (mineAnimCtrl)
        {
          mineAnimCtrl.SetBool(isReadyHash, false);
          mineAnimCtrl.SetFloat(flashSpeedHash, 0);
        }

        break;

      case MineStates.Deploy:
        deployedTimer = DeployTime;
        rigid.drag = 0.8f;
        if (mineAnimCtrl)
        {
          mineAnimCtrl.SetBool(isReadyHash, false);
          mineAnimCtrl.SetFloat(flashSpeedHash, 0);
        }

        break;

      case MineStates.Ready:
        if (mineAnimCtrl)
        {
          mineAnimCtrl.SetBool(isReadyHash, true);
          mineAnimCtrl.SetFloat(flashSpeedHash, 0);
        }

        break;

      case MineStates.Tracking:
        if (mineAnimCtrl)
        {
          mineAnimCtrl.SetBool(isReadyHash, true);
          mineAnimCtrl.SetFloat(flashSpeedHash, 1);
        }

        break;

      case MineStates.Armed:
        detonateTimer = detonationTime;

        if (mineAnimCtrl)
        {
          mineAnimCtrl.SetBool(isReadyHash, true);
          mineAnimCtrl.SetFloat(flashSpeedHash, 2);
        }

        break;
      case MineStates.Exploded:

        // targetAirship is set by ScanTarget, so a mine that locked onto a projectile or fighter,
        // or was given a target through OnRender, falls back to Metal.
        AirshipVFX.ImpactType impactType = targetAirship != null ? targetAirship.AirshipEffect.GetImpactType() : AirshipVFX.ImpactType.Metal;
        Explode(impactType);
        ProcessBorderExplosion(cacheTransform.position);
        break;
    }
  }
  
  public override void OnRender(NetworkRunner runner, PlayerRef owner, Projectiles.ProjectileData_Network data)
  {
    // Copies that never scanned get their target from the replicated homing data before base
    // rendering.
    if (target == null)
    {
      target = FindTarget(runner, data);
    }

    base.OnRender(runner, owner, data);
  }

  private TargetAbleObject FindTarget(NetworkRunner runner, Projectiles.ProjectileData_Network data)
  {
    if (data.Homing.TargetShip != default) // 선체가 타겟
    {
      // A ship whose object cannot be found, or that has no PVPAirship, yields no target.
      NetworkObject targetObj = runner.FindObject(data.Homing.TargetShip);
      if (targetObj == null || !targetObj.TryGetComponent(out PVPAirship targetAirship))
      {
        return null;
      }
      
      // The pool is looked up by the target ship's input authority, and TargetProjectile indexes
      // into it.
      GenericProjectile[] targetBulletPool =
        ((Projectiles.NetworkBulletPoolManager)BulletPoolManager.Inst).PlayerVisibleProjectileDict[targetAirship.Object.InputAuthority];
      
      if (data.Homing.TargetProjectile != -1) // 총알이 타겟
      {
        return targetBulletPool[data.Homing.TargetProjectile];
      }
      else // 선체의 특정 파츠가 타겟
      {
        // -Vector3.one marks an unset part position; otherwise x and y are truncated to ints and
        // used as grid indices into Parts.
        if (data.TargetPosition != -Vector3.one)
        {
          return targetAirship.Airship.PartSystem.Parts[(int)data.TargetPosition.x, (int)data.TargetPosition.y];
        }
      }
    }

    return null;
  }
}
