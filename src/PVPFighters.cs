/*
 * Holds one player's networked fighter state, a count plus a 200-slot array, and registers it with
 * the bullet pool manager under its input authority on spawn, removing that entry on despawn.
 * Without state authority, TriggerDespawn polls every 100 ms until this client is shared-mode
 * master, then requests authority and polls until granted.
 */
using Fusion;
using Projectiles;

public class PVPFighters : NetworkBehaviour
{
    public int PlayerID { get; private set; }
    public const int PVP_FIGHTER_CAPACITY_PER_POOL = 200;
    [Networked, Capacity(1)] public int FighterCount { get; set; }
    [Networked, Capacity(PVP_FIGHTER_CAPACITY_PER_POOL)] public NetworkArray<FighterData_Network> Fighters { get; }

    public override void Spawned()
    {
        PlayerID = (int)Object.InputAuthority;
        ((NetworkBulletPoolManager)BulletPoolManager.Inst).AddPlayerPVPFighters(Object.InputAuthority, this);
    }

    public override void Despawned(NetworkRunner runner, bool hasState)
    {
        ((NetworkBulletPoolManager)BulletPoolManager.Inst).RemovePlayerPVPFighters(Object.InputAuthority);
    }

    public async void TriggerDespawn()
    {
        if (Object == null)
        {
            return;
        }
        if (!Object.HasStateAuthority)
        {
            while (Runner != null && !Runner.IsSharedModeMasterClient)
            {
                await System.Threading.Tasks.Task.Delay(100);
            }
            if (Runner == null)
            {
                return;
            }
            // Reached only once this client is the shared-mode master, because a null runner
            // returns early above.
            Object.RequestStateAuthority();
            while (Object != null && !Object.HasStateAuthority)
            {
                await System.Threading.Tasks.Task.Delay(100);
            }
        }
    }
}
