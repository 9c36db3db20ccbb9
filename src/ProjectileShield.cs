/*
 * Gives a projectile a rechargeable shield. CreateShieldColliderSphere attaches a child sphere
 * collider and a ProjectileShieldVFX; Update then recharges capacity every frame and moves the
 * shield between None, Full, Low, Depleted and Off. CheckShieldCollider spends capacity on a hit
 * and either makes the projectile explode or adds to its PiercingDamage, and ApplyDamageShield
 * hides the collider once capacity runs out. CreateShieldColliderSphere must run before Update,
 * because UpdateShield reads the projectile and the container it sets.
 */
using static ResourceSystem;
using UnityEngine;

public class ProjectileShield : MonoBehaviour
{
    protected GenericProjectile currentProjectile;

    protected GameObject shieldColliderContainer;
    protected SphereCollider shieldCollider;

    protected ProjectileShieldVFX shieldVFX;

    /// <summary>
    /// Current shield points; a hit can leave this below zero until the next UpdateShield clamps
    /// it.
    /// </summary>
    private int currentShieldCapacity = 0;

    /// <summary>
    /// Fractional recharge carried between frames until it adds up to whole shield points.
    /// </summary>
    private float refillShieldIntegrity;

    private ShieldStates currentShieldState;

    private float currentShieldReactivationTime = 0f;
    private readonly int SHIELD_REACTIVATION_TIME = 3;

    public int CurrentShieldCapacity
    {
        get
        {
            return currentShieldCapacity;
        }

        set
        {
            currentShieldCapacity = value;
        }
    }

    public SphereCollider ShieldCollider
    {
        get
        {
            return shieldCollider;
        }

        set
        {
            shieldCollider = value;
        }
    }

    void Update()
    {
        UpdateShield();
    }

    private void UpdateShield()
    {
        float dTime = Time.deltaTime;

        // A projectile with zero shield capacity has no shield: the collider is hidden, points are
        // zeroed and the state goes to None.
        if(currentProjectile.ShieldCapacity == 0)
        {
            if(shieldColliderContainer.activeInHierarchy)
            {
                shieldColliderContainer.SetActive(false);
                currentShieldReactivationTime = 0f;
            }

            currentShieldCapacity = 0;

            SetShieldState(ShieldStates.None);

            return;
        }

        int maxShieldCapacity = currentProjectile.ShieldCapacity;

        if (maxShieldCapacity > 0)
        {
            if (currentShieldState != ShieldStates.Off || currentShieldState != 0)
            {
                if (currentShieldCapacity < maxShieldCapacity)
                {
                    // Example: a rate of 2 per second at 0.016 s frames adds 0.032 per frame, so
                    // about 32 frames pass before one whole point is added and the remainder is
                    // kept; the total must exceed 1.0, not just reach it.
                    refillShieldIntegrity += currentProjectile.ShieldRechargeRate * dTime;

                    if (refillShieldIntegrity > 1.0f)
                    {
                        int guardAmountToAdd = (int)refillShieldIntegrity;

                        currentShieldCapacity += guardAmountToAdd;

                        refillShieldIntegrity -= guardAmountToAdd;
                    }
                }

                // Overshoot is clamped to the maximum; at zero or below the shield is marked
                // Depleted once and the reactivation timer restarts.
                if (currentShieldCapacity >= maxShieldCapacity)
                {
                    currentShieldCapacity = maxShieldCapacity;
                }
                else if (currentShieldCapacity <= 0)
                {
                    if (currentShieldState != ShieldStates.Depleted)
                    {
                        SetShieldState(ShieldStates.Depleted);

                        currentShieldReactivationTime = 0f;
                    }
                    
                    currentShieldCapacity = 0;
                }
            }

            // Low leaves only for Full, once capacity is completely refilled; a drop to zero
            // reaches Depleted through the check above.
            if (currentShieldState == ShieldStates.Low)
            {
                if (currentShieldCapacity == maxShieldCapacity)
                {
                    SetShieldState(ShieldStates.Full);
                }
            }
            else
            {
                // Example with a maximum of 8: 2 points give a ratio of 0.25, which moves Full to
                // Low, but Depleted needs 3 points (0.375) to move to Low.
                float shieldHealthRatio = (float)currentShieldCapacity / (float)maxShieldCapacity;

                switch (currentShieldState)
                {
                    case ShieldStates.Depleted:
                        if (shieldHealthRatio > 0.25f)
                        {
                            SetShieldState(ShieldStates.Low);
                        }
                        break;
                    case ShieldStates.Full:
                        if (shieldHealthRatio <= 0.25f)
                        {
                            SetShieldState(ShieldStates.Low);
                        }
                        break;
                    case ShieldStates.None:
                    case ShieldStates.Off:
                        if (shieldHealthRatio == 1)
                        {
                            SetShieldState(ShieldStates.Full);
                        }
                        else if (shieldHealthRatio < 0.25f)
                        {
                            SetShieldState(ShieldStates.Depleted);
                        }
                        else
                        {
                            SetShieldState(ShieldStates.Low);
                        }
                        break;
                    default:
                        break;
                }
            }

            // A hidden collider comes back only while the state is Low or Full, after 3 seconds
            // have been counted in those states.
            if (!shieldColliderContainer.activeInHierarchy && (currentShieldState == ShieldStates.Full || currentShieldState == ShieldStates.Low))
            {
                currentShieldReactivationTime += dTime;

                if (currentShieldReactivationTime >= SHIELD_REACTIVATION_TIME)
                {
                    shieldColliderContainer.SetActive(true);
                    currentShieldReactivationTime = 0f;
                }
            }
        }
        else if (currentShieldState != ShieldStates.Off)
        {
            // A negative capacity on the projectile switches the shield Off and hides the
            // collider, only on the first frame it is seen.
            currentShieldReactivationTime = 0f;

            SetShieldState(ShieldStates.Off);

            shieldColliderContainer.SetActive(false);
        }
    }

    public void CreateShieldColliderSphere(GenericProjectile projectile, Collider collider)
    {
        currentProjectile = projectile;

        // The container, its kinematic Rigidbody and the VFX are created only on the first call;
        // later calls reuse them.
        if (shieldColliderContainer == null)
        {
            shieldColliderContainer = new GameObject
            {
                name = "ShieldColliderContainer" + name
            };

            shieldColliderContainer.transform.parent = transform;
            shieldColliderContainer.transform.localPosition = Vector3.zero;
            shieldColliderContainer.transform.localRotation = Quaternion.identity;
            shieldColliderContainer.transform.localScale = Vector3.one;
            shieldColliderContainer.tag = "Bullet";
            shieldColliderContainer.AddComponent<Rigidbody>().isKinematic = true;

            // The VFX is parented to the projectile's transform and sized from the given box or
            // capsule collider.
            shieldVFX = Instantiate(ProjectilesManager.Inst.ShieldPrefab, currentProjectile.transform);
            shieldVFX.SetupShieldPosAndScaleFromBoxOrCapsuleCollider(collider);
        }

        if (shieldCollider == null)
        {
            shieldCollider = shieldColliderContainer.AddComponent<SphereCollider>();
            // The sphere takes its center and radius from the VFX's local position and x scale.
            shieldCollider.center = shieldVFX.transform.localPosition;
            shieldCollider.radius = shieldVFX.transform.localScale.x;
        }
        else
        {
            shieldColliderContainer.SetActive(true);
        }

        // Each call refills the shield to the projectile's full capacity.
        currentShieldCapacity = projectile.ShieldCapacity;

        // The container goes on layer 10 for objects on 10 or 12, and on 11 for 11 or 13; any
        // other layer leaves the container's layer as it was.
        if (gameObject.layer == 10 || gameObject.layer == 12)
        {
            shieldColliderContainer.layer = 10;
        }
        else if (gameObject.layer == 11 || gameObject.layer == 13)
        {
            shieldColliderContainer.layer = 11;
        }
    }

    public void DisableShield()
    {
        shieldColliderContainer.SetActive(false);
    }

    void OnTriggerEnter(Collider other)
    {
        // Only colliders whose parent carries a targetable GenericProjectile are checked against
        // the shield.
        if (!other.transform.parent.TryGetComponent(out GenericProjectile bullet))
        {
            return;
        }

        if (bullet.IsTargetAble)
        {
            Vector3 applicableShieldPos = other.ClosestPoint(gameObject.transform.position);
            CheckShieldCollider(other, applicableShieldPos, bullet);
        }
    }

    public void ApplyDamageShield(int damage)
    {
        // Zero or negative damage takes nothing off but still runs the break check.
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

    public bool CheckShieldCollider(Collider col, Vector3 point, GenericProjectile projectile)
    {
        // Only a hit on this shield's own sphere while its container is active counts; otherwise
        // nothing changes and false is returned.
        if (shieldColliderContainer.activeInHierarchy && col == shieldCollider)
        {
            // Example: Damage 10, BonusDamage 2, BonusDamageOnShield 3 and PiercingDamage 0 give
            // 15.
            int dmg = projectile.Damage + projectile.BonusDamage + projectile.BonusDamageOnShield - projectile.PiercingDamage;

            if (projectile.Piercing)
            {
                // A piercing projectile explodes only if the shield holds more than the damage;
                // otherwise its PiercingDamage grows by the shield's points, e.g. 12 for a
                // 12-point shield hit for 15, which then breaks at -3.
                if (currentShieldCapacity > dmg)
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

            ApplyDamageShield(dmg);
            shieldVFX.PlayShieldBlock(point, dmg);
            
            // True only if the shield survived the hit.
            return shieldColliderContainer.activeInHierarchy;
        }
        else
        {
            return false;
        }
    }

    private void SetShieldState(ShieldStates state)
    {
         // The VFX is told only of real changes, with both the old and the new state.
         if (currentShieldState != state)
         {
            shieldVFX.ChangeShieldState(currentShieldState, state);
            currentShieldState = state;
         }
    }
    public void ShieldBlock(Vector3 ImpactPoint, float damageDealt)
    {
        shieldVFX.PlayShieldBlock(ImpactPoint, damageDealt);
    }
}
