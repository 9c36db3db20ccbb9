/*
 * Generic Fusion spawn point manager contract for collecting points and handing one out per
 * player.
 */
using Fusion;
using UnityEngine;

public interface ISpawnPointManagerPrototype<T> where T : Component, ISpawnPointPrototype
{
    void CollectSpawnPoints(NetworkRunner runner);
    /// <summary>
    /// The true default applies only to calls through this interface type.
    /// </summary>
    Transform GetNextSpawnPoint(NetworkRunner runner, PlayerRef player, bool skipIfBlocked = true);
}
