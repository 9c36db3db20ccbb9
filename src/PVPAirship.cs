/*
 * Each player in a PVP match has one of these networked components, which builds, mirrors and
 * tears down that player's airship. The peer with input authority fills the networked ship data
 * from its local loadout in InitData and spawns the airship with Runner.Spawn. It then streams the
 * ship's part list to the other peers as compressed ulong chunks. Remote peers collect the chunks
 * by index, ask again for any missing ones after a five-second timeout, and build a guest ship
 * once all have arrived. Every network tick, the state-authority copy publishes shield, power,
 * crew, repair, fighter and ship-down status into networked properties, and other peers copy those
 * values onto their local ship. Damage and interception arrive as RPCs; the state authority then
 * rebroadcasts part integrity so proxies end up with its values.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Fusion;
using GameData;
using GameData.ShipParts;
using Narrative;
using Projectiles;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PVPAirship : NetworkBehaviour
{
    /// <summary>
    /// Set in this order: InitData sets Initialized, Spawned() sets Spawned on the input-authority
    /// peer, and the spawn callback sets CreateAirship once the local ship is built. TriggerDespawn
    /// reads the local player's state to decide whether to recheck guest ships.
    /// </summary>
    public enum PVPAirshipInitStates
    {
        Initialized,
        Spawned,
        CreateAirship,
        Finished
    }
    
    public string currentSaveSlot = "0";
    [SerializeField] private Transform shipIndicatorPrefab;
    [SerializeField] private PVPPlayerInputController playerInput;
    /// <summary>
    /// Assigned in the spawn callback and replicated; InitNetworkAirship reads it to find the
    /// Airship component, and TriggerDespawn requests authority over it.
    /// </summary>
    [SerializeField][Networked] private NetworkObject NetworkAirship { get; set; }
    [SerializeField][Networked] private NetworkBool IsInitialized { get; set; }
    [SerializeField][Networked] private NetworkBool IsSpawned { get; set; }
    [SerializeField][Networked] public PVPAirshipInitStates pvpInitState { get; set; }
    [SerializeField][Networked] public PVPShipData playerShipData { get; set; }
    [SerializeField][Networked] private PVPShipDetailData playerShipDetailData { get; set; }
    /// <summary>
    /// Cleared in InitData and converted to officer save data when the airship is initialised.
    /// </summary>
    [SerializeField][Networked][Capacity(15)] private NetworkLinkedList<PVPOfficerSaveData> officersSave { get; }
    [SerializeField][Networked][Capacity(30)] public string PlayerName { get; set; }
    /// <summary>
    /// Team 0 gets the white layer, tag and faction; any other value gets black. The damage RPC
    /// also compares teams to decide whether a hit counts as the last enemy shot.
    /// </summary>
    [SerializeField][Networked] public sbyte TeamIndex { get; set; }
    [SerializeField][Networked] private sbyte SlotIndex { get; set; }
    /// <summary>
    /// Any change runs OnSelectPlayAgain on each peer, so the controller rechecks whether every
    /// player chose to play again.
    /// </summary>
    [Networked(OnChanged = nameof(OnSelectPlayAgain))] public NetworkBool IsPlayagain { get; set; } = false;
    [SerializeField][Networked] public NetworkBool IsLoaded { get; set; }
    /// <summary>
    /// The status values from here to CurrentCrew are written only by the state authority in
    /// FixedUpdateNetwork and applied to the local ship by every other peer.
    /// </summary>
    [SerializeField][Networked] private NetworkBool IsShipDown { get; set; }
    [SerializeField][Networked] private NetworkBool IsShieldOn { get; set; }
    [SerializeField][Networked] private NetworkBool IsFighterOn { get; set; }
    [SerializeField][Networked] private NetworkBool IsRepairOn { get; set; }
    [SerializeField][Networked] private int ShieldIntegrity { get; set; }
    [SerializeField][Networked] private int CurrentPower { get; set; }
    [SerializeField][Networked] private int CurrentCrew { get; set; }

    public ShipIndicatorController ShipIndicator { get; private set; }
    public int PlayerID { get; private set; }

    private Airship airship;
    public Airship Airship { get => airship; set => airship = value; }
    /// <summary>
    /// On the input-authority peer this comes from the loadout and is compressed for sending. On
    /// remote peers it grows one part per received chunk, in arrival order, and is passed to
    /// airship.Init once complete.
    /// </summary>
    private List<GameData.ShipParts.PartSaveData> rpcShipPartsData;
    /// <summary>
    /// Allocated with the total chunk count taken from the first chunk; a true entry marks a
    /// received index, and false entries are re-requested when the timeout expires.
    /// </summary>
    private bool[] shipPartdataRecorded;//store fail list for requesting data recorded indexes
    /// <summary>
    /// Set only by SetupGuestShip; until it is true, a remote peer's FixedUpdateNetwork does
    /// nothing but the timeout check.
    /// </summary>
    private bool isInitRPCPart;
    public bool IsInitRPCPart => isInitRPCPart;

    public PVPPlayerInputController PlayerInput => playerInput;
    #region Airship Functions
    //Init Type
    private void InitPVPAirship()
    {
        airship.Init(
            playerShipData.FrameId,
            rpcShipPartsData,
            PVPOfficerSaveData.ToOfficersSaveData(officersSave)
            );

        airship.SetGodMode(DebugConsoleManager.Inst.IsPlayerGodMode);
        if (TeamIndex == 0)
        {
            airship.SetColliderLayer(LayerMask.NameToLayer("WhiteAirShip"));
            airship.NavData.SetShipFaction(Faction.WhiteFaction);
        }
        else
        {
            airship.SetColliderLayer(LayerMask.NameToLayer("BlackAirShip"));
            airship.NavData.SetShipFaction(Faction.BlackFaction);
        }
        if (airship.AirshipEffect != null)
        {
            airship.AirshipEffect.Init(airship.PartSystem.Parts);
        }
        airship.StateController.InitBattleOfficerActiveState();
        airship.StateController.SetManualTurnEnable(true);
        airship.StateController.SetManualDirectionEnable(true);
        airship.StateController.SetAirshipState(AirshipManager.Inst.idleState);
        airship.ShipAnimation.SetActiveInActiveValueOverDuration(1f, 0f);
    }
    /// <summary>
    /// Resolves the Airship from the replicated NetworkAirship, which must already be set. The
    /// spawn callback sets it just before calling this, while guest peers rely on the replicated
    /// value.
    /// </summary>
    private void InitNetworkAirship()
    {
        airship = NetworkAirship.GetComponent<Airship>();
        networkRigidbody = airship.GetComponent<NetworkRigidbody>();
        var shipData = playerShipData.ToShipData();
        if (airship.airshipMaterial != null)
        {
            // The variant asset is loaded from a Resources path built from the frame's prefab id
            // and is applied only when the ship has an airshipMaterial.
            AirshipMaterialVariationData airshipMaterialVariationData = Resources.Load<AirshipMaterialVariationData>("AirshipMaterialVariant/" + AirframesManager.Inst.GetPrefabsidByID(shipData.FrameId));
            airship.airshipMaterial.InitMaterialVariantInstance(airshipMaterialVariationData, AirframesManager.Inst.GetMaterialByID(shipData.FrameId));
            airship.airshipMaterial.SetTint1Color(shipData.ShipColor1);
            airship.airshipMaterial.SetTint2Color(shipData.ShipColor2);
        }
        // For example, PlayerID 3 and ship name "Kite" give "Player3_Kite".
        airship.name = "Player" + PlayerID.ToString() + "_" + playerShipData.ShipName;
        // Parenting under this player object keeps the ship with the player's hierarchy.
        airship.transform.parent = transform;
        airship.IsNetwork = true;
        airship.MovementSystem.SetNetworkRigidBody(networkRigidbody);
        if (TeamIndex == 0)
        {
            airship.transform.tag = "WhiteFaction";
        }
        else
        {
            airship.transform.tag = "BlackFaction";
        }
        airship.ShipName = playerShipData.ShipName;
    }
    private void InitShipIndicatorAndManaDust()
    {
        // The indicator is instantiated once and reused on later calls.
        if (!ShipIndicator)
        {
            var instShipIndicator = Instantiate(shipIndicatorPrefab, transform);
            ShipIndicator = instShipIndicator.GetComponent<ShipIndicatorController>();
        }
        var ships = new List<Airship> { airship };
        ShipIndicator.BindShip(ships);
        ShipIndicator.ShowIndicator(true);
        FiringArcManager.inst.ShowFiringArc(true);
        VisualEffectManager.Inst.CreateManadustAndAttachToAirship(airship.transform);
    }

    //Shared
    private void SpawnPlayerShip()
    {
        var shipData = playerShipData;
        var shipDat = shipData.ToShipData();
        Airship prefab = AirshipManager.Inst.GetAirshipByPrefabsId(AirframesManager.Inst.GetPrefabsidByID(shipDat.FrameId));
        // Both bytes are truncated casts; for example, tick 300 gives Byte1 = 44.
        var preSpawnKey = new NetworkObjectPredictionKey()
        {
            Byte0 = (byte)Object.InputAuthority.RawEncoded,
            Byte1 = (byte)Runner.Simulation.Tick
        };
        Runner.Spawn(
            prefab.gameObject,
            pvpController.GetSpawnPosition(TeamIndex, SlotIndex),
            pvpController.GetSpawnRotation(TeamIndex, SlotIndex),
            Object.InputAuthority,
            (runner, obj) =>
            {
                // NetworkAirship must be set before InitNetworkAirship, which reads it.
                NetworkAirship = obj;
                airship = obj.GetComponent<Airship>();
                networkRigidbody = airship.GetComponent<NetworkRigidbody>();
                airship.MovementSystem.SetNetworkRigidBody(networkRigidbody);
                PlayerManager.Inst.Airship.GetPlayerShipPointer().SetShip(airship);
                InitNetworkAirship();
                InitPVPAirship();
                playerInput.SetupAirshipPointer(PlayerManager.Inst.Airship.GetPlayerShipPointer());
                playerInput.SetupPVPAirship(this);
                playerInput.SetShipControlEnable(true);
                airship.StateController.SetFlagship(airship);
                airship.controlMode = AirshipControlMode.Player;
                PersistencePanel.Inst.InitPlayerAirshipData(PlayerManager.Inst.Loadout.CurrentLoadoutData);
                AAFreeCamera.UpdateCurrentPlayerShipFocusTarget();
                NarrativeManager.Inst.SetupPlayerShip(airship.OfficerSkillSystem.Officers);
                // Marks the local ship as built; TriggerDespawn checks this state on the local
                // player.
                pvpInitState = PVPAirshipInitStates.CreateAirship;
                airship.NavData.SetIsInBattle(true);
            },
            preSpawnKey
            );
        // This line and the engine sound call read airship, which is assigned inside the spawn
        // callback above.
        InitShipIndicatorAndManaDust();

        airship.ShipAnimation.SetEngineSoundState(true);
    }

    /// <summary>
    /// Builds a remote player's ship on this peer under AI control mode once every part chunk has
    /// arrived. Setting isInitRPCPart last lets FixedUpdateNetwork start updating it.
    /// </summary>
    private void SetupGuestShip()
    {
        InitNetworkAirship();
        InitPVPAirship();
        airship.StateController.SetFlagship(airship);
        airship.controlMode = AirshipControlMode.EnemyAI;
        airship.NavData.SetIsInBattle(true);
        AAFreeCamera.AddFocusTarget(airship.transform);
        isInitRPCPart = true;
    }
    #endregion
    public void SpawnAirshipObject()
    {
        SpawnPlayerShip();
        FloatingTextManager.inst.AddAirship(airship, HasInputAuthority);
    }

    PVPController pvpController;
    /// <summary>
    /// Coroutine that sends one compressed chunk per RPC, tagged with its index and the total
    /// count, waiting 0.1 real seconds between sends. Twelve chunks therefore take about 1.2
    /// seconds, and the loading screen shows the last five progress messages.
    /// </summary>
    public IEnumerator SendShipPartsRPCData()
    {
        var shipCompressData = PVPPartSaveData.ToCompressShipData(rpcShipPartsData);
        for (int i = 0; i < shipCompressData.Count; i++)
        {
            Debug.Log($"Sending data {i + 1} of {shipCompressData.Count}");
            MessageSystem.GetInstance().AddMessage(MessageSystem.MessageType.PVPLoading, string.Format(LocalizationManager.Inst.GetLocalizedValue("pvp_loading_screen_progress"), i + 1, shipCompressData.Count));
            SceneController.Inst.SetLoadingScreenText(MessageSystem.GetInstance().GetLastMessagesLog(5, MessageSystem.MessageType.PVPLoading, true));
            RPC_SendShipData((short)i, shipCompressData[i], (ushort)shipCompressData.Count);
            yield return new WaitForSecondsRealtime(0.1f);
        }
    }
    public override void Spawned()
    {
        // PlayerID is taken from the input authority, so it matches across peers; the object name
        // comes from the networked PlayerName.
        PlayerID = Object.InputAuthority;
        name = PlayerName;
        pvpController = SceneController.Inst.GetGameController<PVPController>();
        pvpController.AddPlayer(this);
        if (HasInputAuthority)
        {
            pvpInitState = PVPAirshipInitStates.Spawned;
        }
    }
    private string cache_PlayerName;
    public override void Despawned(NetworkRunner runner, bool hasState)
    {
        if (pvpController != null)
        {
            pvpController.RemovePlayer(this);
        }
    }
    /// <summary>
    /// If this peer lacks state authority, it polls every 100 ms until it becomes the shared-mode
    /// master client. It then requests authority over this object and afterwards over the airship
    /// object, polling each. It stops early if Runner becomes null. After that it rechecks
    /// play-again in the result state and guest-ship readiness if the local ship is built.
    /// </summary>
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
                await Task.Delay(100);
            }
            if (Runner == null)
            {
                return;
            }
            Object.RequestStateAuthority();
            while(Object != null && !Object.HasStateAuthority)
            {
                await Task.Delay(100);
            }
            if (Runner == null)
            {
                return;
            }
            if (NetworkAirship !=  null)
            {
                NetworkAirship.RequestStateAuthority();
                while(NetworkAirship != null && !NetworkAirship.HasStateAuthority)
                {
                    await Task.Delay(100);
                }
            }
        }
        if (pvpController != null)
        {
            if (PVPBattleManager.inst.GetCurrentGameState() == GAME_STATE.GameResult)
            {
                pvpController.CheckPlayerAllPlayAgain();
            }
            if (pvpController.LocalPlayer.pvpInitState == PVPAirshipInitStates.CreateAirship)
            {
                pvpController.CheckGuestShipAreInit();
            }
        }
    }

    /// <summary>
    /// Fills the networked ship data and the part list from the current loadout. The name is the
    /// Steam persona when Steam is initialised, and otherwise the input authority as text.
    /// </summary>
    public void InitData(int team, int slot)
    {
        PlayerName = SteamManager.Initialized ? Steamworks.SteamFriends.GetPersonaName() : $"{Object.InputAuthority}";
        TeamIndex = (sbyte)team;
        SlotIndex = (sbyte)slot;
        playerShipData = new PVPShipData(PlayerManager.Inst.Loadout.CurrentLoadoutData);
        playerShipDetailData = new PVPShipDetailData(PlayerManager.Inst.Loadout.CurrentLoadoutDetailData);
        rpcShipPartsData = PlayerManager.Inst.Loadout.GetPartSaveDataList(PlayerManager.Inst.Loadout.CurrentSelectedIndex);
        officersSave.Clear();
        pvpInitState = PVPAirshipInitStates.Initialized;
    }

    /// <summary>
    /// A negative value means no chunk wait is active. ResetRecievingTimeOut sets it to 5 seconds
    /// after each partial chunk, and it counts down on remote peers until the guest ship is built.
    /// </summary>
    private float _recievingTimeOut = -1f;
    public override void FixedUpdateNetwork()
    {
        // Only the input-authority peer ticks the bullet pool here.
        if (this.HasInputAuthority)
        {
            ((NetworkBulletPoolManager)BulletPoolManager.Inst).OnFixedUpdate();
        }
        // A remote player whose ship is not yet built only runs the chunk timeout and returns, so
        // the airship is never updated before it exists.
        if (!HasInputAuthority && !isInitRPCPart)
        {
            if (_recievingTimeOut >= 0)
            {
                CheckRecievingTimeOut();
            }
            return;
        }
        if (airship == null)
        {
            return;
        }
        airship.UpdateAirship(Runner.DeltaTime);
        airship.StateController.FixedUpdateState();
        airship.MovementSystem.UpdateMovement();
        // Boolean flags are assigned only when they differ from the ship, while shield, power and
        // crew are written every tick.
        if (Object.HasStateAuthority)
        {
            airship.UpdateShipDown();
            if (IsShipDown != airship.IsShipDown())
            {
                IsShipDown = airship.IsShipDown();
            }
            if (IsShieldOn != airship.ResourceSystem.IsUsingShield)
            {
                IsShieldOn = airship.ResourceSystem.IsUsingShield;
            }
            if (IsFighterOn != airship.PartSystem.IsRiderBayDeploy())
            {
                IsFighterOn = airship.PartSystem.IsRiderBayDeploy();
            }
            if (IsRepairOn != airship.ResourceSystem.IsMaterialRepair)
            {
                IsRepairOn = airship.ResourceSystem.IsMaterialRepair;
            }
            ShieldIntegrity = airship.ResourceSystem.CurrentShieldIntegrity;
            CurrentPower = airship.ResourceSystem.GetCurrentPower();
            CurrentCrew = airship.ResourceSystem.GetCurrentCrew();
        }
        //Remote player update their airship status
        else
        {
            if(IsShipDown != airship.IsShipDown())
            {
                airship.SetShipDown(IsShipDown);
            }
            if(IsShieldOn != airship.ResourceSystem.IsUsingShield)
            {
                airship.ResourceSystem.SetUsingShield(IsShieldOn);
            }
            if(IsFighterOn != airship.PartSystem.IsRiderBayDeploy())
            {
                airship.PartSystem.SetDeployAllRiderBay(IsFighterOn);
            }
            if (airship.ResourceSystem.CurrentShieldIntegrity != ShieldIntegrity)
            {
                airship.ResourceSystem.SetShield(ShieldIntegrity, false);
            }
            if (airship.ResourceSystem.GetCurrentPower() != CurrentPower)
            {
                airship.ResourceSystem.SetPower(CurrentPower, false);
            }
            if (airship.ResourceSystem.GetCurrentCrew() != CurrentCrew)
            {
                airship.ResourceSystem.SetCrew(CurrentCrew, false);
            }
            if(airship.ResourceSystem.IsMaterialRepair != IsRepairOn)
            {
                airship.ResourceSystem.SetBlockRepairOnTravel(IsRepairOn);
            }
        }
    }

    public override void Render()
    {
        if (this.HasInputAuthority)
        {
            ((NetworkBulletPoolManager)BulletPoolManager.Inst).OnRender();
        }
    }

    [Rpc(RpcSources.All, RpcTargets.All)]
    public void RPC_ApplyDamageToPart(Vector2Int index, int damage, PlayerRef firingPlayer)
    {
        if (!IsValidPartIndex(index))
        {
            return;
        }
        // Every peer applies the damage locally; the state authority then sends the resulting
        // integrity to proxies, which overwrites their local outcome.
        GenericPart hitPart = airship.PartSystem.GetPartFromIndex(index);
        if (hitPart != null)
        {
            var fireAirship = pvpController.GetPVPAirship(firingPlayer);
            if (fireAirship == null)
            {
                return;
            }
            PVPBattleManager.inst.AddDamageRecord(fireAirship.airship, airship, damage);
            // Hits from a teammate are still recorded but leave lastShotAirship unchanged.
            if(fireAirship.TeamIndex != TeamIndex)
            {
                lastShotAirship = fireAirship.airship;
            }
            airship.ApplyDamageToPart(index, hitPart, damage, fireAirship.airship);
            if (Object.HasStateAuthority)
            {
                RPC_UpdatePartIntegrity(index, airship.PartSystem.Parts[index.x, index.y].CurrentIntegrity);
            }
        }
    }
    [Rpc(RpcSources.StateAuthority, RpcTargets.Proxies)]
    public void RPC_UpdatePartIntegrity(Vector2Int index, int integrity)
    {
        if (!IsValidPartIndex(index) || airship.PartSystem.Parts[index.x, index.y] == null)
        {
            return;
        }
        airship.PartSystem.Parts[index.x, index.y].CurrentIntegrity = integrity;
    }

    /// <summary>
    /// Bounds check on the two-dimensional part grid; on a 4 by 6 grid, (3,5) passes and (4,0) or
    /// (-1,2) fail. It also fails while the ship or its parts do not exist.
    /// </summary>
    private bool IsValidPartIndex(Vector2Int index)
    {
        if (airship == null || airship.PartSystem == null || airship.PartSystem.Parts == null)
        {
            return false;
        }
        var parts = airship.PartSystem.Parts;
        return index.x >= 0 && index.y >= 0 && index.x < parts.GetLength(0) && index.y < parts.GetLength(1);
    }
    /// <summary>
    /// Runs on every peer, which records the damage, plays the shield block effect at the point,
    /// and reduces shield locally.
    /// </summary>
    [Rpc(RpcSources.All, RpcTargets.All)]
    public void RPC_ApplyDamageToShield(Vector3 point, int damage, PlayerRef firingPlayer)
    {
        var fireAirship = pvpController.GetPVPAirship(firingPlayer);
        if (fireAirship == null || airship == null)
        {
            return;
        }
        PVPBattleManager.inst.AddDamageRecord(fireAirship.airship, airship, damage);
        airship.AirshipEffect.ShieldBlock(point, damage);
        airship.ResourceSystem.ApplyDamageShield(damage);
    }
    /// <summary>
    /// Runs on the state authority, which looks the projectile up by index in its local pool and
    /// explodes it only if it has not exploded yet.
    /// </summary>
    [Rpc(RpcSources.All, RpcTargets.StateAuthority)]
    public void RPC_InterceptProjectile(int projectileIndex)
    {
        GenericProjectile projectile = ((NetworkBulletPoolManager)BulletPoolManager.Inst).LocalProjectiles[projectileIndex];
        if (projectile != null)
        {
            if(projectile.IsExploded == false)
            {
                projectile.Explode(AirshipVFX.ImpactType.Metal);
            }
        }
    }

    /// <summary>
    /// Same pattern as projectiles: the fighter is eliminated and deactivated only once.
    /// </summary>
    [Rpc(RpcSources.All, RpcTargets.StateAuthority)]
    public void RPC_InterceptFighter(int fighterIndex)
    {
        ParasiteFighter parasiteFighter = ((NetworkBulletPoolManager)BulletPoolManager.Inst).LocalParasiteFighters[fighterIndex];
        if (parasiteFighter != null)
        {
            if (parasiteFighter.IsEliminated == false)
            {
                parasiteFighter.Eliminated();
                parasiteFighter.gameObject.SetActive(false);
            }
        }
    }

    //Sending Shipparts data Handshake System
    [Rpc(RpcSources.InputAuthority, RpcTargets.Proxies, Channel = RpcChannel.Reliable, InvokeLocal = false, InvokeResim = true, TickAligned = true)]
    private void RPC_SendShipData(short index, ulong data, ushort size)
    {
        if (Object.HasInputAuthority)
        {
            return;
        }
        if (rpcShipPartsData == null)
        {
            rpcShipPartsData = new List<GameData.ShipParts.PartSaveData>();
            shipPartdataRecorded = new bool[size];
        }
        if (shipPartdataRecorded == null || index < 0 || index >= shipPartdataRecorded.Length || shipPartdataRecorded[index])
        {
            return;
        }
        rpcShipPartsData.Add(PVPPartSaveData.ToPartData(data));
        shipPartdataRecorded[index] = true;

        Debug.Log($"Recieving data {PlayerName} index : {index} of {size}");
        // With size 12, the guest ship is built after the twelfth distinct index; any earlier
        // chunk restarts the five-second wait instead.
        if (size == rpcShipPartsData.Count)
        {
            _recievingTimeOut = -1;
            SetupGuestShip();
            if(pvpController == null)
            {
                pvpController = SceneController.Inst.GetGameController<PVPController>();
            }
            pvpController.CheckGuestShipAreInit();
            FloatingTextManager.inst.AddAirship(airship, HasInputAuthority);
        }
        else
        {
            ResetRecievingTimeOut();
        }
    }
    /// <summary>
    /// A proxy asks the input-authority peer for one missing chunk. The sender recompresses its
    /// parts and replies only to the requesting player.
    /// </summary>
    [Rpc(RpcSources.Proxies, RpcTargets.InputAuthority, Channel = RpcChannel.Reliable, InvokeLocal = false, InvokeResim = true, TickAligned = true)]
    private void RPC_RequestShipData(short index, PlayerRef player)
    {
        var shipCompressData = PVPPartSaveData.ToCompressShipData(rpcShipPartsData);
        if (index < 0 || index >= shipCompressData.Count)
        {
            return;
        }
        Debug.Log($"Sending Requested data index {index + 1} of {shipCompressData.Count}");
        MessageSystem.GetInstance().AddMessage(MessageSystem.MessageType.PVPLoading, string.Format(LocalizationManager.Inst.GetLocalizedValue("pvp_loading_screen_resend"), index + 1, shipCompressData.Count));
        SceneController.Inst.SetLoadingScreenText(MessageSystem.GetInstance().GetLastMessagesLog(5, MessageSystem.MessageType.PVPLoading, true));
        Rpc_TargetedSendShipData(player, index, shipCompressData[index], (short)shipCompressData.Count);
    }

    [Rpc(RpcSources.InputAuthority, RpcTargets.Proxies, Channel = RpcChannel.Reliable, InvokeLocal = false, InvokeResim = true, TickAligned = true)]
    public void Rpc_TargetedSendShipData([RpcTarget] PlayerRef player, short index, ulong data, short size)
    {
        if (rpcShipPartsData == null || shipPartdataRecorded == null || index < 0 || index >= shipPartdataRecorded.Length || shipPartdataRecorded[index])
        {
            return;
        }
        shipPartdataRecorded[index] = true;
        rpcShipPartsData.Add(PVPPartSaveData.ToPartData(data));
        Debug.Log($"Recieving Requested data {PlayerName} : index {index} of {size}");
        if (size == rpcShipPartsData.Count)
        {
            _recievingTimeOut = -1;
            SetupGuestShip();
            if (pvpController == null)
            {
                pvpController = SceneController.Inst.GetGameController<PVPController>();
            }
            pvpController.CheckGuestShipAreInit();
            FloatingTextManager.inst.AddAirship(airship, HasInputAuthority);
        }
        else
        {
            ResetRecievingTimeOut();
        }
    }

    /// <summary>
    /// Skips players already despawned. When the countdown reaches zero, it restarts the
    /// five-second wait and requests every index still false. The timer only starts after a partial
    /// chunk, so the flags already exist here.
    /// </summary>
    private void CheckRecievingTimeOut()
    {
        if (pvpController.DespawnedPlayers.Contains(this))
        {
            return;
        }
        if (_recievingTimeOut > 0)
        {
            _recievingTimeOut -= Runner.DeltaTime;
        }
        if (_recievingTimeOut <= 0)
        {
            ResetRecievingTimeOut();
            // For example, flags [true, false, true, false] give the indexes [1, 3].
            int[] failedRequestedIndex = shipPartdataRecorded.Select((b, i) => b ? -1 : i).Where(i => i != -1).ToArray();
            for (int i = 0; i < failedRequestedIndex.Length; i++)
            {
                RPC_RequestShipData((byte)failedRequestedIndex[i], Runner.LocalPlayer);
            }
        }
    }

    private void ResetRecievingTimeOut()
    {
        _recievingTimeOut = 5;
    }
    
    /// <summary>
    /// The owner asks the state authority to set the flag; the change callback then triggers the
    /// play-again check on each peer.
    /// </summary>
    [Rpc(RpcSources.InputAuthority, RpcTargets.StateAuthority)]
    public void RPC_ChangePlayAgain(NetworkBool state)
    {
        Debug.Log($"Setting {Object.Name} ready state to {state}");
        IsPlayagain = state;
    }
    /// <summary>
    /// Ignores the changed data and asks the scene's controller to recheck all players.
    /// </summary>
    static void OnSelectPlayAgain(Changed<PVPAirship> changed)
    {
        SceneController.Inst.GetGameController<PVPController>().CheckPlayerAllPlayAgain();
    }
    /// <summary>
    /// Set by part damage from an enemy-team shooter; shield hits do not update it.
    /// </summary>
    private Airship lastShotAirship;
    public Airship GetLastShotAirship()
    {
        return lastShotAirship;
    }
    
    /// <summary>
    /// Assigned in both setup paths and handed to the movement system.
    /// </summary>
    private NetworkRigidbody networkRigidbody;
}
