/// <summary>
/// Projectile kinds: Bullet 0, Missile, Lance, Beam, and Mine 4.
/// </summary>
public enum ProjectileTypes
{
    Bullet, Missile, Lance, Beam, Mine
}
