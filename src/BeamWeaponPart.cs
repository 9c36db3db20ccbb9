/*
 * Fires a weapon as one continuous beam that lasts across many shots instead of a new projectile
 * per shot. Shot finds or keeps a target, creates a beam only when none is live, adds skill
 * bonuses to it, aims it and applies raycast damage each shot. UpdateWeapon moves the live beam to
 * the weapon and steers it each frame; when the beam expires or is deactivated it stops the firing
 * sound, clears the target and records the beam's firing time and end time. The next beam resumes
 * that firing time within the grace period and fades it toward zero during the ramp-down.
 */
using UnityEngine;

public class BeamWeaponPart : WeaponPart
{
	private float gracingDuration = 0.5f;     // Grace period after stop firing, the current duration will be preserved
	private float rampDownDuration = 1f;      // Ramp down the duration gradually after grace period

	private BeamProjectile currentProjectile;
	private bool isPlayingSound = false;
	/// <summary>
	/// Written together with stopFiredTimeStamp whenever a beam ends, in UpdateWeapon or Shot, and
	/// read only when Shot creates the next beam.
	/// </summary>
	private float cacheCurrentFiringTime = 0;
	private float stopFiredTimeStamp = 0;
    /// <summary>
    /// Set by SignalPressingFiredButton and consumed in LateUpdate, so the signal goes to whichever
    /// beam is current when LateUpdate runs, including one created after the signal in the same
    /// frame.
    /// </summary>
    private bool markForLateSignalPressingFiredButton = false;

    public override void CalculateSkillModification()
    {
        base.CalculateSkillModification();

        // Range
        finalRange += (int)skillSystem.WeaponBeamRangeAmount;
        // The percent is taken from the range that already includes the flat bonus: range 100 with
        // +20 and 10% gives 120, then 132.
        finalRange += (int)(finalRange * (skillSystem.WeaponBeamRangePercent / 100f));

        // Reload speed
        finalCooldownBetweenVolley += skillSystem.WeaponBeamReloadSpeedAmount;
        // This percent is taken from the base cooldown, not the running total, so it does not
        // compound with the flat bonus: base 2 with -10% adds -0.2.
        finalCooldownBetweenVolley += baseCooldownBetweenVolley * (skillSystem.WeaponBeamReloadSpeedPercent / 100f);
    }

    public override void UpdateWeapon(float deltaTime, float reloadDeltaTime)
	{
		base.UpdateWeapon(deltaTime, reloadDeltaTime);

		if (currentProjectile != null)
		{
			// Keeps the beam's origin on the weapon every frame while it exists.
			currentProjectile.CacheTransform.position = cacheTransform.position;
			if (currentProjectile.isExpired || currentProjectile.gameObject.activeInHierarchy == false)
			{
				// Play SFX 
				if (isPlayingSound == true)
				{
					if (string.IsNullOrEmpty(stopSound) == false)
						AkSoundEngine.PostEvent(stopSound, gameObject);
					isPlayingSound = false;
				}

				if (weaponTarget != null)
					weaponTarget = null;

				// Records how long the beam had been firing and when it ended, for the grace and
				// ramp-down check in Shot.
				cacheCurrentFiringTime = currentProjectile.currentFiringTime;
				stopFiredTimeStamp = Time.time;

				// Clearing the reference makes the next Shot create a new beam.
				currentProjectile = null;
                return;
			}
			else
			{
				if (weaponTarget != null)
				{
					currentProjectile.CacheTransform.rotation = Quaternion.LookRotation(weaponTarget.CacheTransform.position - transform.position);

					// A target that leaves the firing arc is dropped, so the next Shot picks a new
					// one through GetRandomAvailablePart.
					if (IsPositionInFiringArc(cacheTransform.position, weaponTarget.CacheTransform.position, cacheTransform.forward) == false)
						weaponTarget = null;
				}
			}
		}
	}

	public override TargetAbleObject GetRandomAvailablePart()
	{
		// Keeps the current target while it is still in the available list, so the beam stays on
		// one target instead of jumping each shot.
		if (weaponTarget != null && targetAvailableList.Contains(weaponTarget) == true)
		{
			return weaponTarget;
		}
		
		return base.GetRandomAvailablePart();
	}

	protected override void CalculatePotency(string projectileID)
    {
        float totalShotTime = baseShotPerVolley * baseCooldownBetweenShot;
        float firingCycle = finalCooldownBetweenVolley + totalShotTime;
        // Projectiles per full cycle divided by cycle length: 1 per shot, 10 shots 0.1 apart and a
        // 2 second volley cooldown give a cycle of 1 + 2 = 3 and a ratio of 10 / 3, about 3.33.
        float firingRatio = (baseProjectilePerShot * baseShotPerVolley) / firingCycle;

        // Basic Potency = Damage + Flat Bonus + Percent Bonus
        finalPotency = ProjectilesDataManager.Inst.GetDamageByID(projectileID) + (int)skillSystem.ShipWeaponDamageAmount;

        finalPotency += (int)skillSystem.WeaponBeamDamageAmount;
        // Each percent applies to the total so far, and the cast truncates the increase: 100 with
        // 10% then 20% gives 110, then 132.
        finalPotency += (int)(finalPotency * (skillSystem.ShipWeaponDamagePercent / 100f));
        finalPotency += (int)(finalPotency * (skillSystem.WeaponBeamDamagePercent / 100f));

        if (ProjectilesDataManager.Inst.GetBlastRadiusByID(projectileID) > 0)
        {
            // Radius to Area : A = π * r^2
            float surfaceArea = (Mathf.PI * ProjectilesDataManager.Inst.GetBlastRadiusByID(projectileID) * ProjectilesDataManager.Inst.GetBlastRadiusByID(projectileID));

            // AoE effect (S / 2)
            float radiusBonus = finalPotency * (Mathf.Sqrt(surfaceArea / 2) / 2);

            // The midpoint between full damage and the falloff factor: a falloff of 0.5 gives
            // 0.75.
            float targetRatio = Mathf.Lerp(1, ProjectilesDataManager.Inst.GetFalloffFactorByID(projectileID), 0.5f);

            // Beam Falloff (half your damage)
            finalPotency = (finalPotency + (radiusBonus * targetRatio)) * firingRatio;
        }
        else
            finalPotency = finalPotency * firingRatio;
    }

    public void SignalPressingFiredButton()
    {
        markForLateSignalPressingFiredButton = true;
    }

    private void LateUpdate()
    {
        if (markForLateSignalPressingFiredButton)
        {
            if (currentProjectile != null)
                currentProjectile.SignalPressingFiredButton();
            markForLateSignalPressingFiredButton = false;
        }
    }

    protected override void Shot()
	{
		if (weaponTarget == null)
		{
			// A target is only looked up when none is held; an existing one is kept until
			// UpdateWeapon or UpdateCurrentWeaponTarget clears it.
			weaponTarget = GetRandomAvailablePart();

			if (weaponTarget == null)
			{
				// With nothing to hit the remaining shots of the volley are dropped.
				currentShot = 0;
				return;
			}
		}

        if (currentProjectile == null || currentProjectile.isExpired == true)
        {
            if (currentProjectile != null)
            {
                // Expiry seen here, before UpdateWeapon saw it, is recorded the same way so the
                // grace logic still applies.
                cacheCurrentFiringTime = currentProjectile.currentFiringTime;
                stopFiredTimeStamp = Time.time;
                currentProjectile = null;
            }

            // The "as" cast gives null if the pooled object is not a BeamProjectile, which the
            // check below handles like a failed creation.
            currentProjectile = BulletPoolManager.Inst.CreateBullet(ProjectileType, ProjectileID, transform.position, transform.rotation, finalRange, bulletLayer) as BeamProjectile;
            if (currentProjectile != null)
            {
                currentProjectile.refWeaponPart = this;

                // Seconds since the last beam ended: ended at 10.0 and restarted at 10.2 gives
                // 0.2, under the grace period, so the old firing time is kept; at 11.0 it is 1.0,
                // so the Lerp factor is (1.0 - 0.5) / 1 = 0.5 and half the old time is used; from
                // 1.5 on nothing is assigned and the beam keeps its own starting time.
                float currentTimeStamp = Time.time - stopFiredTimeStamp;
                if (currentTimeStamp < gracingDuration)
                {
                    currentProjectile.currentFiringTime = cacheCurrentFiringTime;
                }
                else if (currentTimeStamp < gracingDuration + rampDownDuration)
                {
                    // 1/n second remaining, interpolate
                    currentProjectile.currentFiringTime = Mathf.Lerp(cacheCurrentFiringTime, 0f, (currentTimeStamp - gracingDuration) / rampDownDuration);
                }
            }
            else
                return;

            currentProjectile.OwnerAirship = currentAirship;
            currentProjectile.Tags = Tags;
            currentProjectile.BonusDamage = (int)skillSystem.ShipWeaponDamageAmount;
            currentProjectile.BonusDamage += (int)skillSystem.WeaponBeamDamageAmount;
            // Both percents are applied to base damage plus bonus so far, so the second compounds
            // on the first.
            currentProjectile.BonusDamage += (int)((currentProjectile.Damage + currentProjectile.BonusDamage) * (skillSystem.ShipWeaponDamagePercent / 100f));
            currentProjectile.BonusDamage += (int)((currentProjectile.Damage + currentProjectile.BonusDamage) * (skillSystem.WeaponBeamDamagePercent / 100f));

            if (IsContainTag(PartAndProjectileTag.Mana))
            {
                currentProjectile.BonusDamage += (int)((currentAirship.PerformanceSystem.CurrentManaWeaponDamage / 100f) * currentProjectile.Damage);
                currentProjectile.BonusDamage += (int)skillSystem.WeaponManaDamageAmount;
                // This percent applies only to the bonus built up so far, not to the base damage.
                currentProjectile.BonusDamage += (int)((skillSystem.WeaponManaDamagePercent / 100f) * currentProjectile.BonusDamage);

                // The shield bonus is kept apart from BonusDamage and is set only for parts with
                // the Mana tag.
                currentProjectile.BonusDamageOnShield = (int)((skillSystem.WeaponManaDamageOnShieldPercent / 100f) * currentProjectile.Damage);
                currentProjectile.BonusDamageOnShield += (int)skillSystem.WeaponManaDamageOnShieldAmount;
            }

            currentProjectile.BonusPropulsion = (int)skillSystem.ProjectileSpeedAmount;
            currentProjectile.BonusPropulsion += (int)((currentProjectile.Propulsion + currentProjectile.BonusPropulsion) * (skillSystem.ProjectileSpeedPercent / 100f));
        }

        // Piercing damage is reset on every shot, including on a reused beam.
        currentProjectile.PiercingDamage = 0;

        // The firing sound is posted once per beam run; it is stopped in UpdateWeapon when the
        // beam ends or in OnDestroy.
        if (isPlayingSound == false)
        {
            if (string.IsNullOrEmpty(firingSound) == false)
                AkSoundEngine.PostEvent(firingSound, gameObject);

            isPlayingSound = true;
        }

        Vector3 lookDirection = weaponTarget.transform.position - transform.position;
        Quaternion projectileRotation = Quaternion.LookRotation(lookDirection);
        currentProjectile.transform.rotation = projectileRotation;

        // Damage is applied by raycast along the aim direction on every shot, while the same beam
        // object stays alive between shots.
        currentProjectile.ApplyDamageOnRaycast(lookDirection);

        UpdateCurrentWeaponTarget();
        // Adding the cooldown instead of setting it carries any leftover time into the next shot.
        currentCooldownBetweenShot += baseCooldownBetweenShot;
		currentShot--;
	}

	public override float GetReloadTimeRatio()
	{
		// Returns 0 whatever the cooldown state.
		return 0;
	}

	void UpdateCurrentWeaponTarget()
	{
		if (weaponTarget != null && weaponTarget.IsTargetAvailable() == false)
			weaponTarget = null;
	}

	void OnDestroy()
	{
		// Stops a sound still playing when the part is destroyed, so the firing event is not left
		// running on this object.
		if (isPlayingSound == true)
		{
			if (string.IsNullOrEmpty(stopSound) == false)
				AkSoundEngine.PostEvent(stopSound, gameObject);
			isPlayingSound = false;
		}
	}
}
