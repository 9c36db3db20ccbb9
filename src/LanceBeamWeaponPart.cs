/*
 * Fires a lance beam weapon. It first adds lance range and reload skill bonuses to the weapon's
 * skill pass. Each Shot spawns baseProjectilePerShot pooled bullets spaced across the collider's
 * width. Each bullet is aimed at the target when there is one and given a random yaw offset, and
 * its bonus damage comes from skills and, for mana parts, from airship mana. A finished volley
 * drops the target.
 */
using UnityEngine;

public class LanceBeamWeaponPart : WeaponPart
{
    public override void CalculateSkillModification()
    {
        base.CalculateSkillModification();

        // Lance baseRange and reloadSpeed modify
        finalRange += (int)skillSystem.WeaponLanceRangeAmount;
        // The flat bonus is added before the percent. Example: range 100 plus 20 gives 120, and 10
        // percent makes it 132.
        finalRange += (int)(finalRange * skillSystem.WeaponLanceRangePercent / 100.0f);
        finalCooldownBetweenVolley += (int)skillSystem.WeaponLanceReloadSpeedAmount;
        finalCooldownBetweenVolley += finalCooldownBetweenVolley * skillSystem.WeaponLanceReloadSpeedPercent / 100.0f;
    }

    protected override void Shot()
    {
        // spacing between spawn point
        float spacing = PartCollider.bounds.size.x / baseProjectilePerShot;
        float halfSpacing = spacing * 0.5f;

        // shift to the left first
        float shiftDistance = PartCollider.bounds.extents.x + halfSpacing;

        currentRandomAngle = RandomAngleGaussian();

        for (int i = 1; i <= baseProjectilePerShot; i++)
        {
            Vector3 dir = transform.rotation.eulerAngles;
            if (weaponTarget != null)
            {
                dir = Quaternion.LookRotation(weaponTarget.transform.position - transform.position).eulerAngles;
            }

            // Only bullets after the first get extra jitter, and only they are clamped to half the
            // firing arc. Example: arc 30, base angle 14 and jitter 2.5 give 16.5, which is
            // clamped to 15.
            if (i > 1)
            {
                float eachExtraRandomAngle = Random.Range(-2.0f, 3.0f);
                float angle = currentRandomAngle + eachExtraRandomAngle;
                float maxAngle = baseFiringArc * 0.5f;
                angle = Mathf.Clamp(angle, -maxAngle, maxAngle);
                dir.y += angle;
            }
            else
            {
                dir.y += currentRandomAngle;
            }

            Quaternion dirQuaternion = Quaternion.Euler(dir);

            // active the bullet
            GenericProjectile bullet = BulletPoolManager.Inst.CreateBullet(ProjectileType, ProjectileID, transform.position, dirQuaternion, finalRange, bulletLayer);
            bullet.OwnerAirship = currentAirship;
            bullet.Tags = Tags;

            // Apply the cooldown for the next bullet
            currentCooldownBetweenShot += baseCooldownBetweenShot;
            // as the bullet move in one direction, we'll just adjust the spawn point globally (x has to be flip)
            bullet.transform.localPosition += new Vector3(spacing * i - shiftDistance, 0.0f, 0.0f);

            bullet.BonusDamage = (int)skillSystem.WeaponLanceDamageAmount;
            bullet.BonusDamage += (int)skillSystem.ShipWeaponDamageAmount;
            // Each percent multiplies the base damage plus the bonus so far, so the percents
            // compound. Example: Damage 100 with amounts 10 and 5 gives 15. Ten percent of 115
            // adds 11 to make 26, and ten percent of 126 adds 12 to make 38.
            bullet.BonusDamage += (int)((bullet.Damage + bullet.BonusDamage) * (skillSystem.WeaponLanceDamagePercent / 100.0f));
            bullet.BonusDamage += (int)((bullet.Damage + bullet.BonusDamage) * (skillSystem.ShipWeaponDamagePercent / 100.0f));

            if (IsContainTag(PartAndProjectileTag.Mana))
            {
                bullet.BonusDamage += (currentAirship.PerformanceSystem.CurrentManaWeaponDamage / 100) * bullet.Damage;
                bullet.BonusDamage += (int)skillSystem.WeaponManaDamageAmount;
                // The mana percent multiplies only the accumulated bonus. The shield bonus is
                // computed from base Damage alone.
                bullet.BonusDamage += (int)((skillSystem.WeaponManaDamagePercent / 100.0f) * bullet.BonusDamage);
                bullet.BonusDamageOnShield = (int)((skillSystem.WeaponManaDamageOnShieldPercent / 100.0f) * bullet.Damage);
                bullet.BonusDamageOnShield += (int)skillSystem.WeaponManaDamageOnShieldAmount;
            }

            // play the firing sound
            if (!string.IsNullOrEmpty(firingSound))
            {
                AkSoundEngine.PostEvent(firingSound, gameObject);
            }
        }
        // The volley count drops once per Shot call, not once per bullet.
        currentShot--;
        if (currentShot == 0)
        {
            weaponTarget = null;
        }
    }
}
