/*
 * Drives a missile or torpedo launcher. It resolves its firing-chain type from the projectile
 * data, adds missile skill bonuses to range and reload, and estimates damage per second as
 * potency. Each call to Shot spawns every projectile of one shot together, with spread or
 * targeting, and builds each projectile's bonus damage, blast radius, speed and turning from
 * skills. Shot then advances the shot cooldown and lowers the remaining shot count.
 */
using Databox;
using UnityEngine;

public class HomingMissileWeaponPart : WeaponPart
{
	/// <summary>
	/// None means the type is not resolved yet. The FiringChainType getter fills this on first
	/// read.
	/// </summary>
	protected PluggableAI.FiringChainTypes firingChainType;

	public override PluggableAI.FiringChainTypes FiringChainType
	{
		get
		{
			// The type is resolved lazily from the projectile ID and then cached. Once it is
			// Torpedo or Missile the lookup is not repeated.
			if (firingChainType == PluggableAI.FiringChainTypes.None) {
				firingChainType = ProjectilesDataManager.Inst.IsMissileATorpedo(projectileID) ? PluggableAI.FiringChainTypes.Torpedo : PluggableAI.FiringChainTypes.Missile;
			}
			return firingChainType;
		}
	}

	public override void CalculateSkillModification()
    {
        base.CalculateSkillModification();

        // The flat bonus goes first, then the percent of the new total, truncated to int. Example:
        // 800 with +50 and +10% gives 850, then 935.
        finalRange += (int)skillSystem.WeaponMissileRangeAmount;
        finalRange += (int)(finalRange * skillSystem.WeaponMissileRangePercent / 100);

        finalCooldownBetweenVolley += skillSystem.WeaponMissileReloadSpeedAmount;
        // The percent part of reload time keeps its fraction of a second.
        // Example: 3.5 s at +10% adds 0.35.
        finalCooldownBetweenVolley += finalCooldownBetweenVolley * skillSystem.WeaponMissileReloadSpeedPercent / 100;
    }

	protected override void CalculatePotency(string projectileID)
	{
		// This value is the time spent firing one volley, shots times the gap between them.
		// Example: 3 shots at 0.2 s gives 0.6 s. With a 4 s volley cooldown the cycle is 4.6 s,
		// and 2 projectiles per shot give 6 / 4.6 ≈ 1.30 projectiles per second.
		float shotPerSec = baseShotPerVolley * baseCooldownBetweenShot;
		float volleyCycle = finalCooldownBetweenVolley + shotPerSec;
		float baseProjectilePerSec = (baseProjectilePerShot * baseShotPerVolley) / volleyCycle;
        // Flat missile and ship bonuses are added first, then each percent in turn, so the ship
        // percent compounds on the missile percent. Example: 100 + 10 is 110, +20% gives 132, and
        // +10% ship gives 145.
        int projectileDamage = ProjectilesDataManager.Inst.GetDamageByID(projectileID) + (int)skillSystem.WeaponMissileDamageAmount;
        projectileDamage += (int)skillSystem.ShipWeaponDamageAmount;
        projectileDamage += (int)(projectileDamage * skillSystem.WeaponMissileDamagePercent / 100);
        projectileDamage += (int)(projectileDamage * skillSystem.ShipWeaponDamagePercent / 100);
        
        // With a blast radius, area damage is projectile damage times half the square root of half
        // the blast circle's area. Example: radius 2 gives area ≈ 12.57, half ≈ 6.28, root ≈ 2.51,
        // halved ≈ 1.25, so 100 damage adds ≈ 125.
        if (ProjectilesDataManager.Inst.GetBlastRadiusByID(projectileID) > 0)
        {
	        float fullGrid = Mathf.PI * ProjectilesDataManager.Inst.GetBlastRadiusByID(projectileID) * ProjectilesDataManager.Inst.GetBlastRadiusByID(projectileID);
	        float blastRadiusDamage = projectileDamage * (Mathf.Sqrt(fullGrid / 2) / 2);

	        // This is the midpoint of 1 and the falloff factor. Example: falloff 0.5 gives 0.75,
	        // so 125 area damage counts as ≈ 94 and potency is (100 + 94) times projectiles per
	        // second.
	        float averadeOfTwo = Mathf.Lerp(1.0f, ProjectilesDataManager.Inst.GetFalloffFactorByID(projectileID), 0.5f);
	        finalPotency = (projectileDamage + (blastRadiusDamage * averadeOfTwo)) * baseProjectilePerSec;
        }
        else
        {
	        finalPotency = projectileDamage * baseProjectilePerSec;
        }
	}

    protected override void Shot()
    {
        // Projectiles are spaced evenly across the collider's width and centred on it. Projectile
        // i is shifted along local x by interval * i - spawnOffset. Example: width 4 with 2
        // projectiles gives interval 2 and offset 3, so the shifts are -1 and +1.
        float interval = PartCollider.bounds.size.x / baseProjectilePerShot;
        float halfInterval = interval * 0.5f;
        float spawnOffset = PartCollider.bounds.extents.x + halfInterval;
        float halfFiringArc = baseFiringArc * 0.5f;

        // One Gaussian angle is drawn per shot and shared by every projectile in that shot.
        currentRandomAngle = RandomAngleGaussian();

        for (int i = 1; i <= baseProjectilePerShot; i++)
        {
            Vector3 t_shootDirection = transform.rotation.eulerAngles;
            if (bulletSpread)
            {
                // With spread, the arc is cut into count + 1 steps so that no projectile sits on
                // an edge. Example: a 60° arc with 2 projectiles gives steps 1/3 and 2/3, which
                // become -10° and +10°.
                float effectivePpS = baseProjectilePerShot + 1;
                float stepPercent = i / effectivePpS;
                float angle = Mathf.Lerp(-halfFiringArc, halfFiringArc, stepPercent);
                t_shootDirection.y += angle;
            }
			else
			{
				// A missing target is replaced by a random available part. The replacement stays
				// in weaponTarget for later shots. If a target exists, the base direction aims at
				// it.
				if (weaponTarget == null)
				{
					weaponTarget = GetRandomAvailablePart();
				}

				if (weaponTarget != null)
				{
					t_shootDirection = Quaternion.LookRotation(weaponTarget.transform.position - transform.position).eulerAngles;
				}

				// The first projectile uses the shared angle as drawn. Later ones add a uniform
				// value between -2 and 3 and are clamped to the half arc.
				if (i > 1)
				{
					float invisibleSeedValue = UnityEngine.Random.Range(-2f, 3f);
					float seedAngle = currentRandomAngle + invisibleSeedValue;
					seedAngle = Mathf.Clamp(seedAngle, -halfFiringArc, halfFiringArc);
					t_shootDirection.y += seedAngle;
				}
				else
				{
					t_shootDirection.y += currentRandomAngle;
				}
			}

			Quaternion t_rotation = Quaternion.Euler(t_shootDirection);
			GenericProjectile t_missile = BulletPoolManager.Inst.CreateBullet(ProjectileType, ProjectileID, weaponTarget, transform.position, t_rotation, finalRange, bulletLayer);

			t_missile.OwnerAirship = currentAirship;
			t_missile.Tags = Tags;
			t_missile.transform.localPosition += new Vector3(interval * i - spawnOffset, 0f, 0f);

			// Bonus damage is rebuilt for each projectile: the ship's flat bonus first, then the
			// ship's percent of damage plus that bonus.
			t_missile.BonusDamage = (int)skillSystem.ShipWeaponDamageAmount;
			t_missile.BonusDamage += (int)((t_missile.Damage + t_missile.BonusDamage) * skillSystem.ShipWeaponDamagePercent / 100);

			if (IsContainTag(PartAndProjectileTag.Mana))
			{
				// Mana parts add a share of base damage scaled by the airship's current mana
				// weapon damage, then the flat mana bonus.
				t_missile.BonusDamage += currentAirship.PerformanceSystem.CurrentManaWeaponDamage / 100 * t_missile.Damage;

				t_missile.BonusDamage += (int)skillSystem.WeaponManaDamageAmount;

				// Here the percent multiplies only the accumulated bonus, not damage plus bonus as
				// the ship, missile and torpedo percents do.
				t_missile.BonusDamage += (int)(skillSystem.WeaponManaDamagePercent / 100 * t_missile.BonusDamage);

				// Shield bonus is assigned fresh for each mana projectile: the mana percent of
				// base damage, then the flat amount.
				t_missile.BonusDamageOnShield = (int)(skillSystem.WeaponManaDamageOnShieldPercent / 100 * t_missile.Damage);

				t_missile.BonusDamageOnShield += (int)skillSystem.WeaponManaDamageOnShieldAmount;
			}

			// Torpedoes and missiles take separate skill values. Both add flat, then percent of
			// damage plus the accumulated bonus. Example: 100 damage with ship +10 and +10% gives
			// bonus 21; missile +5 and +20% of 126 adds 25, for 51.
			if (ProjectilesDataManager.Inst.IsMissileATorpedo(projectileID))
			{
                t_missile.BonusDamage += (int)skillSystem.WeaponTorpedoDamageAmount;
                t_missile.BonusDamage += (int)((t_missile.Damage + t_missile.BonusDamage) * skillSystem.WeaponTorpedoDamagePercent / 100);

                t_missile.BonusBlastRadius = (int)skillSystem.WeaponTorpedoBlastRadiusAmount;
                t_missile.BonusBlastRadius += (int)((t_missile.BlastRadius + t_missile.BonusBlastRadius) * skillSystem.WeaponTorpedoBlastRadiusPercent / 100);

                // Torpedo speed percent scales the projectile's Propulsion value itself, not a
                // bonus field.
                t_missile.Propulsion += (int)(skillSystem.WeaponTorpedoSpeedPercent / 100 * t_missile.Propulsion);
                FloatingTextManager.inst.AttachTorpedoIndicator(t_missile.transform);
            }
            else
            {
                t_missile.BonusDamage += (int)skillSystem.WeaponMissileDamageAmount;
                t_missile.BonusDamage += (int)((t_missile.Damage + t_missile.BonusDamage) * skillSystem.WeaponMissileDamagePercent / 100);

                t_missile.BonusBlastRadius = (int)skillSystem.WeaponMissileBlastRadiusAmount;
                t_missile.BonusBlastRadius += (int)((t_missile.BlastRadius + t_missile.BonusBlastRadius) * skillSystem.WeaponMissileBlastRadiusPercent / 100);

                // Turning bonuses apply only when the created projectile is a HomingProjectile.
                // Other projectile classes skip them.
                HomingProjectile homingMissile = t_missile as HomingProjectile;
                if (homingMissile != null)
                {
                    homingMissile.BonusManoeuvringThrust = (int)skillSystem.WeaponMissileManeuveringAmount;
                    homingMissile.BonusManoeuvringThrust += (int)((homingMissile.ManoeuvringThrust + homingMissile.BonusManoeuvringThrust) * skillSystem.WeaponMissileManeuveringPercent / 100);

                    homingMissile.BonusTurnRate = (int)skillSystem.WeaponMissileTurnRateAmount;
                    homingMissile.BonusTurnRate += (int)((homingMissile.TurnRate + homingMissile.BonusTurnRate) * skillSystem.WeaponMissileTurnRatePercent / 100);
                }
            }
            

            // The sound is posted once per projectile and skipped when the event name is null or
            // empty.
            if (!string.IsNullOrEmpty(firingSound))
            {
                AkSoundEngine.PostEvent(firingSound, gameObject);
            }
        }

        // After all projectiles spawn, the shot gap is added to the running cooldown and one shot
        // of the volley is used up.
        currentCooldownBetweenShot += baseCooldownBetweenShot;
		currentShot--;
	}
}
