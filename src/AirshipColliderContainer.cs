/*
 * Routes projectile collisions on a ship collider to the ship given through SetAirship. Mines and
 * already-exploded projectiles are ignored, a downed ship simply explodes any other projectile,
 * and otherwise each contact is tested against the shield and then the ship parts, the first hit
 * exploding the projectile and ending the scan.
 */
using UnityEngine;

public class AirshipColliderContainer : MonoBehaviour
{
    Airship currentAirship;
    public void SetAirship(BaseAirship airship)
    {
        // Explicit reference cast: passing a BaseAirship that is not an Airship throws
        // InvalidCastException.
        currentAirship = (Airship)airship;
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (currentAirship == null) return;
        GenericProjectile bullet;

        if (!collision.gameObject.TryGetComponent(out bullet))
            return;

        if (bullet is MineProjectile)
            return;

        if (bullet.IsExploded)
            return;

        if (currentAirship.IsShipDown())
        {
            bullet.Explode(currentAirship.AirshipEffect.GetImpactType());
            return;
        }

        int index = 0;
        // do-while reads contact 0 before the contactCount check.
        do
        {
            var contact = collision.GetContact(index);
            // Shield test uses the contact point; the part test below uses the projectile's own
            // position instead.
            if (currentAirship.CheckShieldCollider(contact.thisCollider, contact.point, bullet)) // shield coll
            {
                bullet.Explode(currentAirship.AirshipEffect.GetImpactType());
                break;
            }

            if (currentAirship.CheckPartCollider(contact.thisCollider, bullet.transform.position, bullet)) // part coll
            {
                bullet.Explode(currentAirship.AirshipEffect.GetImpactType());
                // Damage effects play only for part hits, not for shield hits.
                if (currentAirship.AirshipEffect != null)
                    currentAirship.AirshipEffect.PlayShipReceivedDamage(contact, AirshipVFX.DamageType.Base);
                break;
            }

            index++;
        }
        while (index < collision.contactCount);
    }
}
