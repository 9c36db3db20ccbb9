using PluggableAI;
using UnityEngine;

public class MineWeaponPart : WeaponPart
{
    public override FiringChainTypes FiringChainType { get { return PluggableAI.FiringChainTypes.Mine; } }

    public override void CalculateSkillModification()
    {
        base.CalculateSkillModification();
        // Mine baseRange cannot be altered
    }

    // Override Calculate potency for Mine, the current formula is just guessing
    protected override void CalculatePotency(string projectileID)
    {
        // the average time period for each volley before going on cooldown.
        float average = baseShotPerVolley * baseCooldownBetweenShot;

        // the average time period for this weapon take for each volley of bullets
        float total = finalCooldownBetweenVolley + average;

        // DPS
        float dps = (baseProjectilePerShot * baseShotPerVolley) / total;

        // Base potency
        finalPotency = ProjectilesDataManager.Inst.GetDamageByID(projectileID) + (int)skillSystem.ShipWeaponDamageAmount;

        // Extra from skill?
        finalPotency += (int)skillSystem.WeaponMineDamageAmount;
        finalPotency += (int)(finalPotency * skillSystem.ShipWeaponDamagePercent / 100.0f);
        finalPotency += (int)(finalPotency * skillSystem.WeaponMineDamagePercent / 100.0f);

        // Mine is an explosion (area damage) weapon, so the variance of the area of effect will be taken into account
        if (ProjectilesDataManager.Inst.GetBlastRadiusByID(projectileID) > 0)
        {
            // The blast bonus grows linearly with radius: radius 2 adds about 1.25 times potency,
            // weighted by the midpoint between 1 and the falloff factor. A radius of 0 or below
            // falls back to plain damage times rate.
            float area = Mathf.PI * ProjectilesDataManager.Inst.GetBlastRadiusByID(projectileID) * ProjectilesDataManager.Inst.GetBlastRadiusByID(projectileID);
            float shadowDamage = finalPotency * (Mathf.Sqrt(area / 2) / 2.0f);
            float falloffFactor = Mathf.Lerp(1, ProjectilesDataManager.Inst.GetFalloffFactorByID(projectileID), 0.5f);
            finalPotency = (finalPotency + (shadowDamage * falloffFactor)) * dps;
        }
        else
        {
            finalPotency *= dps;
        }
    }

    protected override void Shot()
    {
        // spacing between spawn point
        float spacing = PartCollider.bounds.size.x / baseProjectilePerShot;
        float halfSpacing = spacing * 0.5f;

        // shift to the left first
        float shiftDistance = PartCollider.bounds.extents.x + halfSpacing;
        float maxAngle = baseFiringArc * 0.5f;
        currentRandomAngle = RandomAngleGaussian();

        for (int i = 1; i <= baseProjectilePerShot; i++)
        {
            Vector3 dir = transform.rotation.eulerAngles;
            // Spread ignores the target and the random angle and fans projectiles evenly inside
            // the arc, never on its edges: 3 projectiles in a 60 degree arc go to -15, 0 and +15.
            if (bulletSpread)
            {
                int totalProjectiles = baseProjectilePerShot + 1;
                // Calculate each projectile's angle, even distance
                float t = (float)i / totalProjectiles;
                float spreadAngle = Mathf.Lerp(-maxAngle, maxAngle, t);
                dir.y += spreadAngle;
            }
            else
            {
                // when not, arm the cannon to the target before shot
                if (weaponTarget != null)
                {
                    dir = Quaternion.LookRotation(weaponTarget.transform.position - transform.position).eulerAngles;
                }
                // Same jitter as the lance: only follow-up projectiles are clamped to half the
                // arc.
                if (i > 1)
                {
                    float eachExtraRandomAngle = Random.Range(-2.0f, 3.0f);
                    float angle = currentRandomAngle + eachExtraRandomAngle;
                    angle = Mathf.Clamp(angle, -maxAngle, maxAngle);
                    dir.y += angle;
                }
                else
                {
                    dir.y += currentRandomAngle;
                }
            }

            Quaternion dirQuaternion = Quaternion.Euler(dir);

            // active the bullet
            GenericProjectile bullet = BulletPoolManager.Inst.CreateBullet(ProjectileType, ProjectileID, weaponTarget, transform.position, dirQuaternion, finalRange, bulletLayer);
            bullet.OwnerAirship = currentAirship;
            bullet.Tags = Tags;

            // Must ransform after instatiated object, or the bullet move in opposite direction
            bullet.transform.localPosition += new Vector3(spacing * i - shiftDistance, 0.0f, 0.0f);

            bullet.BonusDamage = (int)skillSystem.ShipWeaponDamageAmount;
            bullet.BonusDamage += (int)skillSystem.WeaponMineDamageAmount;
            bullet.BonusDamage += (int)((bullet.Damage + bullet.BonusDamage) * (skillSystem.ShipWeaponDamagePercent / 100.0f));
            bullet.BonusDamage += (int)((bullet.Damage + bullet.BonusDamage) * (skillSystem.WeaponMineDamagePercent / 100.0f));
            if (IsContainTag(PartAndProjectileTag.Mana))
            {
                bullet.BonusDamage += (currentAirship.PerformanceSystem.CurrentManaWeaponDamage / 100) * bullet.Damage;
                bullet.BonusDamage += (int)skillSystem.WeaponManaDamageAmount;
                bullet.BonusDamage += (int)((skillSystem.WeaponManaDamagePercent / 100.0f) * bullet.BonusDamage);
                bullet.BonusDamageOnShield = (int)((skillSystem.WeaponManaDamageOnShieldPercent / 100.0f) * bullet.Damage);
                bullet.BonusDamageOnShield += (int)skillSystem.WeaponManaDamageOnShieldAmount;
            }
            // Flat radius bonus first, then the percent of base plus flat.
            bullet.BonusBlastRadius = (int)skillSystem.WeaponMineBlastRadiusAmount;
            bullet.BonusBlastRadius += (int)((bullet.BlastRadius + bullet.BonusBlastRadius) * (skillSystem.WeaponMineBlastRadiusPercent / 100.0f));

            // play the firing sound
            if (!string.IsNullOrEmpty(firingSound))
            {
                AkSoundEngine.PostEvent(firingSound, gameObject);
            }
        }

        // Apply the cooldown for the next bullet
        currentCooldownBetweenShot += baseCooldownBetweenShot;
        currentShot--;
    }
}
