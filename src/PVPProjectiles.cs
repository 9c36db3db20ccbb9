/*
 * Gives each player a networked array of up to 230 projectile records plus a count. On spawn it
 * registers with the bullet pool manager under the player's input authority, which must be a
 * NetworkBulletPoolManager. On despawn it removes that entry.
 */
using UnityEngine;
using Fusion;
using Projectiles;
using System.Threading.Tasks;

public class PVPProjectiles : NetworkBehaviour
{
    public const int PVP_PROJECTILE_CAPACITY_PER_POOL = 230;
    [Networked, Capacity(PVP_PROJECTILE_CAPACITY_PER_POOL)] public NetworkArray<ProjectileData_Network> Projectiles { get; }
    [Networked] public int ProjectileCount { get; set; }
    public int PlayerID { get; private set; }
    
    public override void Spawned()
    {
        PlayerID = Object.InputAuthority;
        gameObject.name = gameObject.name + Object.InputAuthority;
        
        ((NetworkBulletPoolManager)BulletPoolManager.Inst).AddPlayerPVPProjectiles(Object.InputAuthority, Object.GetComponent<PVPProjectiles>());
    }
    public override void Despawned(NetworkRunner runner, bool hasState)
    {
        ((NetworkBulletPoolManager)BulletPoolManager.Inst).RemovePlayerPVPProjectiles(Object.InputAuthority);
    }

    /// <summary>
    /// If this peer lacks state authority, polls every 100 ms until it becomes shared-mode master
    /// client, then requests authority and waits for it. It stops early if the runner or object
    /// goes away.
    /// </summary>
    public async void TriggerDespawn()
    {
        if (Object == null)
            return;
        if(Object.HasStateAuthority == false)
        {
            while (Runner != null && Runner.IsSharedModeMasterClient == false)
            {
                await System.Threading.Tasks.Task.Delay(100);
            }
        
            if (Runner == null)
                return;
            Object.RequestStateAuthority();
            while (Object != null && Object.HasStateAuthority == false)
            {
                await System.Threading.Tasks.Task.Delay(100);
            }
        }
        
    } 
}
