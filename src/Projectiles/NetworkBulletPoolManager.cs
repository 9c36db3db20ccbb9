/*
 * Extends the bullet pool so that projectiles and parasite fighters created locally are also
 * written into Fusion networked arrays held by PVPController. Entries written by other players are
 * turned into local visual copies. The CreateBullet and CreateParasiteFighter overrides call the
 * base pool, then place fire or spawn data into ring-buffer slots; localProjectiles and
 * localParasiteFighters mirror those slots by index. OnFixedUpdate steps local objects against
 * their network data. OnRender compares each remote player's running counter with the last value
 * seen to spawn, expire and render visuals. SetupNetwork must run before any create or update
 * call, and per-player state is added and removed through the AddPlayer and RemovePlayer methods.
 */
using Fusion;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Projectiles
{
    /// <summary>
    /// BulletPoolManager beefed up with networking stuff.
    /// </summary>
    public class NetworkBulletPoolManager : BulletPoolManager
    {
        /// <summary>
        /// Size of each player's pool count array and PVPProjectiles slot array.
        /// </summary>
        public const int PROJECTILE_POOL_PER_PLAYER = 2;
        private NetworkRunner currentRunner;
        private PlayerRef currentOwner;
        /// <summary>
        /// Local projectile for each network slot; pool i, slot j maps to i * poolLength + j, so
        /// every pool length times the pool count must fit within the 460 entries allocated in
        /// Awake.
        /// </summary>
        private GenericProjectile[] localProjectiles;
        /// <summary>
        /// Should be only updated in PVPController.
        /// PVP Projectiles Pool of each user.
        /// </summary>
        public Dictionary<PlayerRef, GenericProjectile[]> PlayerVisibleProjectileDict { get => playerVisibleProjectileDict; set => playerVisibleProjectileDict = value; }

        private Dictionary<PlayerRef, GenericProjectile[]> playerVisibleProjectileDict;
        /// <summary>
        /// Per remote player, the ProjectileCount last seen for each of its pools; RenderProjectile
        /// treats counts between this and the current counter as new shots.
        /// </summary>
        private Dictionary<PlayerRef, int[]> playerVisibleProjectileCount;
        private ParasiteFighter[] localParasiteFighters;
        /// <summary>
        /// Should be only updated in PVPController.
        /// PVP Fighter Pool of each user.
        /// </summary>
        public Dictionary<PlayerRef, ParasiteFighter[]> PlayerVisibleParasiteFighterDict { get => playerVisibleParasiteFighterDict; set => playerVisibleParasiteFighterDict = value; }

        private Dictionary<PlayerRef, ParasiteFighter[]> playerVisibleParasiteFighterDict;
        /// <summary>
        /// Per remote player, the FighterCount last seen, used like playerVisibleProjectileCount
        /// but for a single pool.
        /// </summary>
        private Dictionary<PlayerRef, int> playerVisibleParasiteFighterCount;
        /// <summary>
        /// Per remote player, its networked projectile pools, filled in arrival order by
        /// AddPlayerPVPProjectiles.
        /// </summary>
        private Dictionary<PlayerRef, PVPProjectiles[]> playerPVPProjectileDict;
        private Dictionary<PlayerRef, PVPFighters> playerPVPFightersDict;
        private PVPController pvpController;

        public GenericProjectile[] LocalProjectiles { get => localProjectiles; set => localProjectiles = value; }
        public ParasiteFighter[] LocalParasiteFighters { get => localParasiteFighters; set => localParasiteFighters = value; }

        private void Awake()
        {
            // Registers this instance as the shared pool, replacing any instance assigned earlier.
            BulletPoolManager.Inst = this;
            localProjectiles = new GenericProjectile[460];
            playerVisibleProjectileDict = new Dictionary<PlayerRef, GenericProjectile[]>();
            playerVisibleProjectileCount = new Dictionary<PlayerRef, int[]>();

            localParasiteFighters = new ParasiteFighter[200];
            playerVisibleParasiteFighterDict = new Dictionary<PlayerRef, ParasiteFighter[]>();
            playerVisibleParasiteFighterCount = new Dictionary<PlayerRef, int>();

            playerPVPProjectileDict = new Dictionary<PlayerRef, PVPProjectiles[]>();
            playerPVPFightersDict = new Dictionary<PlayerRef, PVPFighters>();
        }

        public void SetupNetwork(NetworkRunner runner, PlayerRef owner)
        {
            currentRunner = runner;
            currentOwner = owner;
            // The controller is fetched once here; every later method reads its PlayerProjectile,
            // PlayerFighters and PvpPlayers through this reference.
            pvpController = SceneController.Inst.GetGameController<PVPController>();
        }

        /// <summary>
        /// Can be called once per pool of the same player; dictionary entries are created only if
        /// missing. The pool goes into the first empty slot and gets that slot index appended to
        /// its name. With both slots taken, the call changes nothing.
        /// </summary>
        public void AddPlayerPVPProjectiles(PlayerRef playerRef, PVPProjectiles projectiles)
        {
            if (!playerVisibleProjectileDict.ContainsKey(playerRef))
            {
                playerVisibleProjectileDict.Add(playerRef, new GenericProjectile[460]);
            }

            if (!playerVisibleProjectileCount.ContainsKey(playerRef))
            {
                playerVisibleProjectileCount.Add(playerRef, new int[PROJECTILE_POOL_PER_PLAYER]);
            }

            if (!playerPVPProjectileDict.ContainsKey(playerRef))
            {
                playerPVPProjectileDict.Add(playerRef, new PVPProjectiles[PROJECTILE_POOL_PER_PLAYER]);
            }

            for (int i = 0; i < playerPVPProjectileDict[playerRef].Length; i++)
            {
                if (playerPVPProjectileDict[playerRef][i] == null)
                {
                    playerPVPProjectileDict[playerRef][i] = projectiles;
                    projectiles.name += i;
                    return;
                }
            }
        }

        public void AddPlayerPVPFighters(PlayerRef playerRef, PVPFighters fighters)
        {
            // Dictionary.Add throws ArgumentException if the player already has an entry, so this
            // must be called once per player, or after RemovePlayerPVPFighters.
            playerVisibleParasiteFighterDict.Add(playerRef, new ParasiteFighter[200]);

            playerVisibleParasiteFighterCount.Add(playerRef, 0);

            playerPVPFightersDict.Add(playerRef, fighters);
        }

        public void RemovePlayerPVPProjectiles(PlayerRef playerRef)
        {
            // Dictionary.Remove returns false without throwing for an unknown player, so removal
            // may be repeated.
            playerVisibleProjectileDict.Remove(playerRef);
            playerVisibleProjectileCount.Remove(playerRef);
            playerPVPProjectileDict.Remove(playerRef);
        }

        public void RemovePlayerPVPFighters(PlayerRef playerRef)
        {
            playerVisibleParasiteFighterDict.Remove(playerRef);
            playerVisibleParasiteFighterCount.Remove(playerRef);
            playerPVPFightersDict.Remove(playerRef);
        }

        public void DespawnPlayerPVPProjectilesAndFighters(PlayerRef playerRef)
        {
            // The indexers throw KeyNotFoundException for a player not registered through both Add
            // methods; despawns go through the local player's runner.
            for (int i = 0; i < playerPVPProjectileDict[playerRef].Length; i++)
            {
                if (playerPVPProjectileDict[playerRef][i] != null)
                    pvpController.LocalPlayer.Runner.Despawn(playerPVPProjectileDict[playerRef][i].Object);
            }
            pvpController.LocalPlayer.Runner.Despawn(playerPVPFightersDict[playerRef].Object);
        }

        #region Override Methods

        public override GenericProjectile CreateBullet(ProjectileTypes type, string id, Vector3 position, Quaternion angle, int range, int layer)
        {
            // The base pool creates the object; the network entry is added afterwards so it can
            // reference that object.
            var projectile = base.CreateBullet(type, id, position, angle, range, layer);

            AddProjectileNetwork(projectile, type, id, position, angle.eulerAngles, range);

            return projectile;
        }
        public override GenericProjectile CreateBullet(ProjectileTypes type, string id, TargetAbleObject target, Vector3 position, Quaternion angle, int range, int layer)
        {
            var projectile = base.CreateBullet(type, id, target, position, angle, range, layer);

            AddProjectileNetwork(projectile, type, id, position, angle.eulerAngles, range);

            return projectile;
        }
        public override ParasiteFighter CreateParasiteFighter(string id, Vector3 position, Quaternion angle, int layer)
        {
            var fighter = base.CreateParasiteFighter(id, position, angle, layer);

            AddFighterNetwork(fighter, id, position, angle.eulerAngles);

            return fighter;
        }
        #endregion

        #region Local Methods

        /// <summary>
        /// Called locally to try to add bullet to network or local pool to simulate.
        /// </summary>
        public void AddProjectileNetwork(GenericProjectile projectile, ProjectileTypes type, string id, Vector3 firePosition, Vector3 direction, int range)
        {
            // The projectile's position in the ID array is what gets sent as ProjectileDataIndex,
            // and remote clients map it back through the same array; an unknown id logs an error
            // and leaves the projectile purely local.
            int projectileIndex = Array.IndexOf(ProjectilesDataManager.Inst.GetProjectileIDArray(), id);

            if (projectileIndex < 0)
            {
                UnityEngine.Debug.LogError("Projectile " + id + " not found. Add it in ProjectileManager prefab array.");
                return;
            }

            var fireData = projectile.GetFireData(currentRunner, firePosition, direction, range);
            fireData.ProjectileType = (byte)type;
            fireData.ProjectileDataIndex = (byte)projectileIndex;
            // FireTick is compared by remote clients against OnRender's minimum tick to decide
            // whether to show the shot.
            fireData.FireTick = currentRunner.Tick;
            fireData.IsActive = true;

            TryAddProjectileToProjectilePool(projectile, fireData);
        }

        /// <summary>
        /// Pools are tried in order. In each pool the search starts at ProjectileCount % length and
        /// moves past slots that are still active and not exploded, raising ProjectileCount for
        /// each slot passed, for at most MAX_PROJECTILE_PER_SHIP steps. If a pool fills up, the
        /// next pool is tried; if the last one is full, the projectile is not added. For example,
        /// with eight slots and a count of 10, the search starts at slot 2; if slot 2 is busy and
        /// slot 3 is free, data goes to slot 3 and the count ends at 12.
        /// </summary>
        private void TryAddProjectileToProjectilePool(GenericProjectile projectile, ProjectileData_Network fireData)
        {
            var projectileCount = 0;
            var tempCount = 0;
            NetworkArray<ProjectileData_Network> projectiles;

            // PVP is supporting 2 pools per player.
            for (int i = 0; i < pvpController.PlayerProjectile.Length; i++)
            {
                projectileCount = 0;
                projectiles = pvpController.PlayerProjectile[i].Projectiles;
                tempCount = pvpController.PlayerProjectile[i].ProjectileCount;
                // The counter only grows, so the modulo turns it into a ring index.
                var projectileIndex = tempCount % projectiles.Length;

                while (projectileCount < ProjectilesDataManager.MAX_PROJECTILE_PER_SHIP)
                {
                    var tempData = projectiles[projectileIndex];
                    if (!tempData.IsActive || tempData.IsExploded) break;

                    pvpController.PlayerProjectile[i].ProjectileCount += 1;
                    projectileIndex = pvpController.PlayerProjectile[i].ProjectileCount % projectiles.Length;

                    projectileCount += 1;
                }

                if (projectileCount >= ProjectilesDataManager.MAX_PROJECTILE_PER_SHIP)
                {
                    if (i != pvpController.PlayerProjectile.Length - 1)
                    {
                        UnityEngine.Debug.Log("Spawn At next pool");
                        continue;
                    }

                    break;
                }

                // Converts the pool slot into the flat localProjectiles index; slot 3 of pool 1
                // with eight slots per pool gives 11.
                var projectilePoolIndex = projectileIndex + (projectiles.Length * i);

                // A local projectile still mapped to the reused slot is expired and unmapped so
                // that OnFixedUpdate no longer drives it.
                if (localProjectiles[projectilePoolIndex] != null)
                {
                    localProjectiles[projectilePoolIndex].StartExpire();
                    localProjectiles[projectilePoolIndex] = null;
                }
                if (i == 1)
                {
                    UnityEngine.Debug.Log("Projectile Pool : " + i + " projectileCount : " + tempCount + " projectileIndex : " + projectileIndex + " Added");
                }

                projectiles.Set(projectileIndex, fireData);
                localProjectiles[projectilePoolIndex] = projectile;
                // Raising the counter after the write is what tells remote RenderProjectile calls
                // that a new shot exists.
                pvpController.PlayerProjectile[i].ProjectileCount += 1;

                return;
            }
        }

        /// <summary>
        /// Fighters use one ring without an occupancy check: the slot is FighterCount % length and
        /// overwrites whatever is there. With 50 slots, a count of 53 writes slot 3. An unknown id
        /// logs an error and leaves the fighter local only.
        /// </summary>
        public void AddFighterNetwork(ParasiteFighter fighter, string id, Vector3 spawnPosition, Vector3 direction)
        {
            int fighterIndex = Array.IndexOf(ParasiteFighterDataManager.Inst.GetParasiteFighterIDArray(), id);

            if (fighterIndex < 0)
            {
                UnityEngine.Debug.LogError("ParasiteFighter " + id + " not found. Add it in ParasiteFighterDataManager prefab array.");
                return;
            }

            var spawnData = fighter.GetSpawnData(currentRunner, spawnPosition, direction);
            spawnData.FighterDataIndex = (byte)fighterIndex;
            spawnData.FireTick = currentRunner.Tick;
            spawnData.IsActive = true;

            var fighters = pvpController.PlayerFighters.Fighters;

            int fighterPoolIndex = pvpController.PlayerFighters.FighterCount % fighters.Length;

            // The local fighter previously tied to the slot is eliminated, so at most one local
            // fighter maps to each slot; localParasiteFighters must be at least as long as the
            // network array.
            if (localParasiteFighters[fighterPoolIndex] != null)
            {
                localParasiteFighters[fighterPoolIndex].Eliminated();
                localParasiteFighters[fighterPoolIndex] = null;
            }

            fighters.Set(fighterPoolIndex, spawnData);
            localParasiteFighters[fighterPoolIndex] = fighter;
            pvpController.PlayerFighters.FighterCount += 1;
        }
        #endregion

        #region Update Methods
        /// <summary>
        /// Called in PVPController.
        /// </summary>
        public void OnFixedUpdate()
        {
            // Only slots with a local object are simulated. A slot whose network data is exploded
            // or inactive has its local mapping dropped instead.
            for (int i = 0; i < pvpController.PlayerProjectile.Length; i++)
            {
                var projectiles = pvpController.PlayerProjectile[i].Projectiles;

                for (int j = 0; j < projectiles.Length; j++)
                {
                    int poolIndex = i * projectiles.Length + j;

                    if (localProjectiles[poolIndex] == null)
                    {
                        continue;
                    }

                    var data = projectiles[j];

                    if (data.IsExploded || !data.IsActive)
                    {
                        localProjectiles[poolIndex] = null;
                        continue;
                    }

                    // Reading a NetworkArray element returns a copy of the struct, so the updated
                    // copy must be written back with Set or the change is lost.
                    localProjectiles[poolIndex].OnFixedUpdate(ref data);

                    projectiles.Set(j, data);
                }
            }

            var fighters = pvpController.PlayerFighters.Fighters;

            for (int i = 0; i < fighters.Length; i++)
            {
                if (localParasiteFighters[i] == null)
                {
                    continue;
                }

                var data = fighters[i];

                // Fighters follow the same pattern, with elimination ending the mapping.
                if (data.IsEliminated || !data.IsActive)
                {
                    localParasiteFighters[i] = null;
                    continue;
                }

                localParasiteFighters[i].OnFixedUpdate(ref data);

                fighters.Set(i, data);
            }
        }

        /// <summary>
        /// Called in PVPController.
        /// </summary>
        public void OnRender()
        {
            // Shots fired more than half a second of ticks ago are not spawned as visuals; at tick
            // 1000 with a tick rate of 60 the minimum is 970.
            var minFireTick = currentRunner.Tick - (currentRunner.Simulation.Config.TickRate / 2);
            RenderProjectile(minFireTick);
            RenderParasiteFighter(minFireTick);
        }

        /// <summary>
        /// For each remote airship with registered pools, each pool is handled in three passes:
        /// expire visuals if the counter went backwards, spawn visuals for counts between the last
        /// seen value and the current one, then render or drop every visual in the pool. The
        /// current count is stored at the end. The local player's own airship is skipped, since its
        /// shots are real local projectiles.
        /// </summary>
        private void RenderProjectile(int minFireTick)
        {
            foreach (PVPAirship airship in pvpController.PvpPlayers)
            {
                if (airship.Object.InputAuthority == currentOwner)
                {
                    continue;
                }

                PlayerRef onlinePlayer = airship.Object.InputAuthority;
                // If Still running
                if (!playerVisibleProjectileCount.ContainsKey(onlinePlayer) || !playerVisibleProjectileDict.ContainsKey(onlinePlayer))
                {
                    continue;
                }

                // Pool slots that have not been filled yet are skipped.
                var networkProjectiles = playerPVPProjectileDict[onlinePlayer];
                var visibles = playerVisibleProjectileDict[onlinePlayer];

                for (int i = 0; i < networkProjectiles.Length; i++)
                {
                    if (networkProjectiles[i] == null)
                    {
                        continue;
                    }

                    var projectiles = networkProjectiles[i].Projectiles;
                    var prevStackN = projectiles.Length;
                    var prevStack = playerVisibleProjectileCount[onlinePlayer][i];
                    var prevVisiblePoolindex = 0;

                    // Remove source too much old projectiles from spawning more than pool counts.
                    for (int j = networkProjectiles[i].ProjectileCount; j < prevStack; j++)
                    {
                        // Visual slots use the same flat layout as localProjectiles: slot j % N of
                        // pool i maps to j % N + i * N.
                        var idx = j % prevStackN + i * prevStackN;

                        var tempVisible = visibles[idx];
                        if (tempVisible != null)
                        {
                            tempVisible.StartExpire();
                        }
                    }

                    // Render from temp count (c) to last count (n).
                    for (int j = prevStack; j < networkProjectiles[i].ProjectileCount; j++)
                    {
                        var sourceStackIdx = j % prevStackN;
                        prevVisiblePoolindex = sourceStackIdx + i * prevStackN;

                        var data = projectiles[sourceStackIdx];

                        // Try to visualize the current projectile.
                        if (data.FireTick >= minFireTick)
                        {
                            // Eliminated the old one if exists.
                            if (visibles[prevVisiblePoolindex] != null)
                            {
                                // The old visual in the slot is hidden before a new one replaces
                                // it.
                                visibles[prevVisiblePoolindex].ReadyToDeactivate = true;
                                visibles[prevVisiblePoolindex].gameObject.SetActive(false);
                            }

                            // Create And Visualize
                            var id = ProjectilesDataManager.Inst.GetProjectileIDArray()[data.ProjectileDataIndex];
                            // Calls the base pool directly so the visual is not pushed into the
                            // local player's own network arrays by this class's override.
                            var projectileVisual = base.CreateBullet(
                                (ProjectileTypes)data.ProjectileType,
                                id,
                                data.FirePosition,
                                Quaternion.Euler(data.FireDirection),
                                data.FireRange,
                                GetbulletLayer(airship.Airship.tag)
                                );

                            // Update current
                            visibles[prevVisiblePoolindex] = projectileVisual;
                        }
                    }

                    // This loop always go over the pool
                    for (int j = 0; j < prevStackN; j++)
                    {
                        // Update From current projectile (p).
                        var poolIndex = j + i * prevStackN;
                        GenericProjectile projectileVisual = visibles[poolIndex];

                        // Current visible is null?
                        if (projectileVisual == null)
                        {
                            continue;
                        }

                        if (projectileVisual.isActiveAndEnabled)
                        {
                            var data = projectiles[j];
                            var id = ProjectilesDataManager.Inst.GetProjectileIDArray()[data.ProjectileDataIndex];

                            // Check ID
                            if (id != projectileVisual.ProjectileID)
                            {
                                projectileVisual.gameObject.SetActive(false);
                                projectileVisual = base.CreateBullet(
                                    (ProjectileTypes)data.ProjectileType,
                                    id,
                                    data.FirePosition,
                                    Quaternion.Euler(data.FireDirection),
                                    data.FireRange,
                                    GetbulletLayer(airship.Airship.tag)
                                    );
                                visibles[poolIndex] = projectileVisual;

                                // Skip. because it will be taken care of when render next tick.
                                continue;
                            }

                            projectileVisual.OnRender(currentRunner, airship.Object.InputAuthority, data);
                        }

                        // Visuals that are disabled, exploded or expired are released, so the slot
                        // can receive a new visual.
                        if (!projectileVisual.isActiveAndEnabled || projectileVisual.IsExploded || projectileVisual.isExpired)
                        {
                            visibles[poolIndex] = null;
                        }
                    }

                    // Update Prev Count
                    playerVisibleProjectileCount[onlinePlayer][i] = networkProjectiles[i].ProjectileCount;
                }
            }
        }

        /// <summary>
        /// Mirrors RenderProjectile for each remote player's single fighter pool. It also skips
        /// slots whose FireTick is 0, eliminated entries and entries older than minFireTick.
        /// </summary>
        private void RenderParasiteFighter(int minFireTick)
        {
            foreach (PVPAirship airship in pvpController.PvpPlayers)
            {
                if (airship.Object.InputAuthority == currentOwner)
                {
                    continue;
                }

                PlayerRef onlinePlayer = airship.Object.InputAuthority;

                // If Still running
                if (!playerVisibleParasiteFighterCount.ContainsKey(onlinePlayer) || !playerVisibleParasiteFighterDict.ContainsKey(onlinePlayer))
                {
                    continue;
                }

                var networkFighters = playerPVPFightersDict[onlinePlayer];
                var fighters = playerPVPFightersDict[onlinePlayer].Fighters;

                var visibles = playerVisibleParasiteFighterDict[onlinePlayer];

                var prevStackN = fighters.Length;
                var prevStack = playerVisibleParasiteFighterCount[onlinePlayer];

                // Remove too much old particle fighters from spawning more than pool counts.
                for (int j = networkFighters.FighterCount; j < prevStack; j++)
                {
                    var visible = visibles[j % prevStackN];

                    if (visible != null)
                    {
                        UnityEngine.Debug.Log("We are not destroying projectile immediately");
                        visible.Eliminated();
                    }
                }

                // Render from temp count (c) to last count (n).
                for (int j = prevStack; j < networkFighters.FighterCount; j++)
                {
                    // Looping fighters pool to sync with client side pool.
                    var fighterIdx = j % prevStackN;
                    var data = networkFighters.Fighters[fighterIdx];

                    // A FireTick of 0 marks a slot that was never written by AddFighterNetwork,
                    // which always stores the runner's tick.
                    if (data.FireTick == 0)
                    {
                        continue;
                    }

                    // If Fighter is already destroyed.
                    if (data.IsEliminated)
                    {
                        UnityEngine.Debug.Log("Eliminated Not Spawned");
                        continue;
                    }

                    // Try to visualize the current projectile.
                    if (data.FireTick < minFireTick)
                    {
                        UnityEngine.Debug.Log("MinFireTick Not Spawned : " + data.FireTick + " < " + minFireTick);
                        continue;
                    }

                    // Eliminated the old one if exists.
                    if (visibles[fighterIdx] != null)
                    {
                        visibles[fighterIdx].Eliminated();
                    }

                    // Create And Visualize
                    var id = ParasiteFighterDataManager.Inst.GetParasiteFighterIDArray()[data.FighterDataIndex];
                    // Created through the base pool so the visual is not networked again. It is
                    // flagged IsNetwork and tied to the owning airship and that airship's enemy
                    // list.
                    var fighterVisual = base.CreateParasiteFighter(id, data.Position, Quaternion.Euler(data.Direction), GetbulletLayer(airship.Airship.tag));
                    fighterVisual.IsNetwork = true;
                    fighterVisual.SetupAirship(airship.Airship, airship.Airship.StateController.GetEnemyShips());

                    // Update current
                    visibles[fighterIdx] = fighterVisual;
                }

                // This loop always go over the pool
                for (int j = 0; j < prevStackN; j++)
                {
                    // Update From current projectile (p).
                    ParasiteFighter fighterVisual = visibles[j];

                    // Current visible is null?
                    if (fighterVisual == null)
                    {
                        continue;
                    }

                    if (fighterVisual.isActiveAndEnabled)
                    {
                        var data = fighters[j];
                        var id = ParasiteFighterDataManager.Inst.GetParasiteFighterIDArray()[data.FighterDataIndex];

                        // Check ID
                        if (id != fighterVisual.FighterID)
                        {
                            visibles[j] = null;
                            continue;
                        }

                        fighterVisual.OnRender(currentRunner, airship.Object.InputAuthority, data);
                    }
                    else
                    {
                        visibles[j] = null;
                    }
                }

                // Update Prev Count
                playerVisibleParasiteFighterCount[onlinePlayer] = networkFighters.FighterCount;

            }
        }

        #endregion

        #region Utils
        private int GetbulletLayer(string tag)
        {
            // The tag is parsed case-insensitively as a Faction, and Enum.Parse throws
            // ArgumentException if it names no Faction. WhiteFaction gives layer 12, BlackFaction
            // layer 13, and any other faction 0.
            switch ((Faction)Enum.Parse(typeof(Faction), tag, true))
            {
                case Faction.WhiteFaction:
                    return 12;
                case Faction.BlackFaction:
                    return 13;
            }

            return 0;
        }
        #endregion
    }
}
