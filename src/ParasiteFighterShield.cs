/*
 * Gives a parasite fighter a recharging sphere shield. CreateShieldColliderSphere has to run
 * before the first Update, since UpdateShield reads the fighter and the collider container it
 * sets. That method builds a child container holding a kinematic rigidbody and a sphere collider
 * sized from a spawned shield VFX. UpdateShield refills capacity, moves between None, Off,
 * Depleted, Low and Full, and switches the collider back on after a delay. CheckShieldCollider and
 * ApplyDamageShield take damage off the capacity and turn the shield off once it reaches zero.
 */
using UnityEngine;

public class ParasiteFighterShield : MonoBehaviour
{
  protected ParasiteFighter currentParasiteFighter;
  protected GameObject shieldColliderContainer;
  protected SphereCollider shieldCollider;

  public int CurrentShieldCapacity
  {
    get => currentShieldCapacity;
    set => currentShieldCapacity = value;
  }

  /// <summary>
  /// Capacity is kept in whole points, and refillShieldIntegrity holds the fractional recharge
  /// between frames.
  /// </summary>
  private int currentShieldCapacity;
  private float refillShieldIntegrity;

  public SphereCollider ShieldCollider
  {
    get => shieldCollider;
    set => shieldCollider = value;
  }

  protected ProjectileShieldVFX shieldVFX;

  /// <summary>
  /// Measured in seconds of accumulated deltaTime.
  /// </summary>
  private readonly int SHIELD_REACTIVATION_TIME = 3;
  private ResourceSystem.ShieldStates currentShieldState;
  private float currentShieldReactivationTime;

  private void Update()
  {
    UpdateShield();
  }


  // 실드 회복
  private void UpdateShield()
  {
    float deltaTime = Time.deltaTime;

    // A fighter with zero capacity has no shield at all, so it is hidden and the state goes to
    // None.
    if (currentParasiteFighter.ShieldCapacity == 0)
    {
      if (shieldColliderContainer.activeInHierarchy == true)
      {
        shieldColliderContainer.SetActive(false);
        currentShieldReactivationTime = 0;
      }

      currentShieldCapacity = 0;
      SetShieldState(ResourceSystem.ShieldStates.None);
      return;
    }

    int maxShield = currentParasiteFighter.ShieldCapacity;

    // Shield is functional
    if (maxShield > 0)
    {
      if (currentShieldState != ResourceSystem.ShieldStates.Off || currentShieldState != ResourceSystem.ShieldStates.Depleted)
      {
        // 실드 충전
        if (currentShieldCapacity < maxShield)
        {
          // Recharge adds up as a fraction and only the whole part moves into capacity; at 1.3
          // accumulated, 1 point is added and 0.3 is kept.
          refillShieldIntegrity += currentParasiteFighter.RechargeRate * deltaTime;
          if (refillShieldIntegrity > 1)
          {
            int wholePoints = (int)refillShieldIntegrity;
            currentShieldCapacity += wholePoints;
            refillShieldIntegrity -= wholePoints;
          }
        }

        if (currentShieldCapacity >= maxShield)
          currentShieldCapacity = maxShield;
        else if (currentShieldCapacity <= 0)
        {
          // Depleted is entered once, and the reactivation timer restarts at that moment.
          if (currentShieldState != ResourceSystem.ShieldStates.Depleted)
          {
            SetShieldState(ResourceSystem.ShieldStates.Depleted);
            currentShieldReactivationTime = 0;
          }

          currentShieldCapacity = 0;
        }
      }


      // Variables
      if (currentShieldState == ResourceSystem.ShieldStates.Low)
      {
        // Low rises to Full only at exactly full capacity and never drops from here.
        if (currentShieldCapacity == maxShield)
        {
          SetShieldState(ResourceSystem.ShieldStates.Full);
        }
      }
      else
      {
        // With a max of 8, capacity 3 gives 0.375, which lifts Depleted to Low; capacity 2 gives
        // 0.25, which drops Full to Low but keeps Depleted as it is.
        float shieldChargeRatio = (float)currentShieldCapacity / maxShield;

        switch (currentShieldState)
        {
          case ResourceSystem.ShieldStates.Depleted:
            if (shieldChargeRatio > 0.25f)
            {
              SetShieldState(ResourceSystem.ShieldStates.Low);
            }

            break;

          case ResourceSystem.ShieldStates.Full:
            if (shieldChargeRatio <= 0.25f)
            {
              SetShieldState(ResourceSystem.ShieldStates.Low);
            }

            break;

          // Set state from others state
          case ResourceSystem.ShieldStates.None:
          case ResourceSystem.ShieldStates.Off:
            // None and Off are sorted straight into Full, Depleted or Low by the current ratio.
            if (shieldChargeRatio == 1)
            {
              SetShieldState(ResourceSystem.ShieldStates.Full);
            }
            else if (shieldChargeRatio < 0.25f)
            {
              SetShieldState(ResourceSystem.ShieldStates.Depleted);
            }
            else
            {
              SetShieldState(ResourceSystem.ShieldStates.Low);
            }

            break;
        }
      }

      // A hidden shield comes back only after 3 s spent in Full or Low, so a broken one must first
      // recharge past a quarter.
      if (shieldColliderContainer.activeInHierarchy == false)
      {
        if (currentShieldState == ResourceSystem.ShieldStates.Full ||
            currentShieldState == ResourceSystem.ShieldStates.Low)
        {
          currentShieldReactivationTime += deltaTime;
          if (currentShieldReactivationTime >= SHIELD_REACTIVATION_TIME)
          {
            currentShieldReactivationTime = 0;
            shieldColliderContainer.SetActive(true);
          }
        }
      }
    }
    // Shield disabled
    else
    {
      // This branch is reached only when ShieldCapacity is negative, because zero returns earlier.
      if (currentShieldState != ResourceSystem.ShieldStates.Off)
      {
        currentShieldReactivationTime = 0;
        SetShieldState(ResourceSystem.ShieldStates.Off);

        shieldColliderContainer.SetActive(false);
      }
    }
  }

  public void CreateShieldColliderSphere(ParasiteFighter parasiteFighter, Collider collider, int layer)
  {
    currentParasiteFighter = parasiteFighter;

    // The container and VFX are built on the first call only; later calls reuse them and re-enable
    // the container.
    if (shieldColliderContainer == null)
    {
      shieldColliderContainer = new GameObject() { name = "ShieldColliderContainer" + name };
      shieldColliderContainer.transform.parent = transform;
      shieldColliderContainer.transform.localPosition = Vector3.zero;
      shieldColliderContainer.transform.localRotation = Quaternion.identity;
      shieldColliderContainer.transform.localScale = Vector3.one;
      shieldColliderContainer.tag = "Bullet";
      // A kinematic Rigidbody lets this collider take part in trigger contacts without physics
      // moving it.
      shieldColliderContainer.AddComponent<Rigidbody>().isKinematic = true;

      shieldVFX = Instantiate(ProjectilesManager.Inst.ShieldPrefab, currentParasiteFighter.transform);
      shieldVFX.SetupShieldPosAndScaleFromBoxOrCapsuleCollider(collider);
    }

    if (shieldCollider == null)
    {
      shieldCollider = shieldColliderContainer.AddComponent<SphereCollider>();
      // The sphere takes its centre and radius from the VFX's local position and its x scale.
      shieldCollider.center = shieldVFX.transform.localPosition;
      shieldCollider.radius = shieldVFX.transform.localScale.x;
    }
    else
    {
      shieldColliderContainer.SetActive(true);
    }

    // Each call refills the shield to the fighter's full capacity.
    currentShieldCapacity = parasiteFighter.ShieldCapacity;

    // Change the enemy's bullet layer for collision detection with the player.
    if (layer == 12 || layer == 10) // enemy BulletLayer
    {
      shieldColliderContainer.layer = 10;
    }
    else if (layer == 13 || layer == 11) // player BulletLayer
    {
      shieldColliderContainer.layer = 11;
    }
  }

  public void DisableShield()
  {
    shieldColliderContainer.SetActive(false);
  }

  private void OnTriggerEnter(Collider other)
  {
    if (other.transform.parent != null)
    {
      if (other.transform.parent.TryGetComponent(out GenericProjectile projectile))
      {
        // The impact point is the spot on the incoming collider closest to this object's position.
        CheckShieldCollider(other, other.ClosestPoint(gameObject.transform.position), projectile);
      }
    }
  }

  public void ApplyDamageShield(int damage)
  {
    // Zero or negative damage subtracts nothing, but an already empty shield still goes through
    // the break.
    if (damage > 0)
    {
      currentShieldCapacity -= damage;
    }

    if (currentShieldCapacity <= 0)
    {
      DisableShield();
      shieldVFX.ShieldBroken();
    }
  }

  /// <summary>
  /// Returns true only if the shield took the hit and is still active afterward, so a caller goes
  /// on to the fighter's body when it gets false. With damage 10 against capacity 4, a piercing
  /// projectile gains 4 PiercingDamage, the shield drops to -6 and breaks, and false is returned.
  /// </summary>
  public bool CheckShieldCollider(Collider col, Vector3 point, GenericProjectile projectile)
  {
    if (shieldColliderContainer.activeInHierarchy == true)
    {
      if (col == shieldCollider)
      {
        int damageDealt = projectile.Damage + projectile.BonusDamage - projectile.PiercingDamage;

        if (projectile.Piercing)
        {
          if (currentShieldCapacity > damageDealt)
          {
            projectile.Explode(AirshipVFX.ImpactType.Shield);
          }
          else
          {
            projectile.PiercingDamage += currentShieldCapacity;
          }
        }
        else
        {
          projectile.Explode(AirshipVFX.ImpactType.Shield);
        }

        ApplyDamageShield(damageDealt);
        shieldVFX.PlayShieldBlock(point, damageDealt);
        return shieldColliderContainer.activeInHierarchy;
      }
    }

    return false;
  }

  private void SetShieldState(ResourceSystem.ShieldStates state)
  {
    if (currentShieldState != state)
    {
      // The VFX gets both the old and the new state before the field changes, and repeating the
      // same state does nothing.
      shieldVFX.ChangeShieldState(currentShieldState, state);

      currentShieldState = state;
    }
  }

  /// <summary>
  /// Plays the block effect only and leaves the capacity unchanged.
  /// </summary>
  public void ShieldBlock(Vector3 ImpactPoint, float damageDealt)
  {
    shieldVFX.PlayShieldBlock(ImpactPoint, damageDealt);
  }
}
