/// <summary>
/// Contract for projectiles: an Init step and an expiry check returning bool.
/// </summary>
public interface IProjectile
{
    bool IsProjectileExpired();

    void Init();
}
