/*
 * Runs one combat airship as a Unity component. Awake builds its subsystems (events, resources,
 * parts, performance, movement, officer skills), its animation, effects and sinking, and AI nav
 * data; an Init overload then lays out the grid, spawns parts from save data and assigns officers.
 * Outside editor, rigging and network modes, Update drives animation, AI state, parts, resources
 * and skill cooldowns, FixedUpdate runs AI physics and movement, and LateUpdate clears
 * acceleration. Projectile, blast and ramming hits enter through the collider and explosion
 * methods, are routed by game mode in CalculateDamageToPart, and end in ApplyDamageToPart, which
 * raises events, removes crew and may chain part explosions. UpdateShipDown latches the down state
 * that later calls and CheckToPlaySinkFX read.
 */
using System.Collections.Generic;
using Fusion;
using GameData.Officers;
using GameData.ShipParts;
using PluggableAI;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// This class is the object instance
/// has all the attributes of the part as a building block of airship
/// </summary>
public class Airship : BaseAirship
{
    public enum AirshipType { FLAGSHIP, FIRST_ESCORT, SECOND_ESCORT, LENGTH }

    public float shipExplosionOffset;//adjust recalculated scale of explosion effect at normal ship

    [HideInInspector] public AirshipMaterialVariation airshipMaterial;

    /// <summary>
    /// Base crew removed by ApplyDamageToPart when a damaged part ends up destroyed; the part's
    /// PartDestructionCrewLostBonus is added, so a bonus of 1 removes 3 crew.
    /// </summary>
    private readonly int PART_DESTROYED_CREW_REMOVE = 2;
    public AirshipControlMode controlMode;
    [SerializeField] private StateController stateController; //AI state control of ship
    private ResourceSystem resourceSystem;
    private PartSystem partSystem;
    private PerformanceSystem performanceSystem;
    private MovementSystem movementSystem;
    private AirshipAnimation shipAnimation;
    private OfficerSkillSystem officerSkillSystem;
    private AirshipEventSystem shipEventSystem;
    private AirshipVFX airshipEffect;
    private ShipSinking airshipSink;
    private OverridePerformance overridePerformance;
    private AirshipCruisingProcesserBase cruisingProcesser;

    /// <summary>
    /// Latched by UpdateShipDown or SetShipDown; IsShipDown also reports true while the object is
    /// destroyed, inactive or sinking, so read the state through IsShipDown rather than this field.
    /// </summary>
    private bool shipDown = false;

    private bool godMode = false; //always alive and act normally

    /// <summary>
    /// Pending counts that UpdateAirship shows as one floating text each, with the count in
    /// brackets, before setting them back to zero.
    /// </summary>
    private int partBrokeCount = 0;
    private int partDurabilityLostCount = 0;
    private bool isNetwork = false;
    /// <summary>
    /// Stays -1 until SetShipDetailID assigns an id.
    /// </summary>
    private int shipDetailID = -1;

    private Collider[] explodeColliders;

    /// <summary>
    /// Set once the surrender text has been shown so CheckToPlaySinkFX does not repeat it; cleared
    /// by ResetAirShip and ResetShipDown.
    /// </summary>
    private bool isSurrenderWasShow = false;
    /// <summary>
    /// When true, a destroyed power plant skips its part explosion in ApplyDamageToPart; other
    /// explosive parts still blow.
    /// </summary>
    private bool isEngineerExplodePowerPlantProof = false;

    [HideInInspector] public TestAirshipRigging testAirshipRigging;

    public OverridePerformance OverridePerformance
    {
        get
        {
            return overridePerformance;
        }
    }

    public bool IsNetwork
    {
        get { return isNetwork; }
        set { isNetwork = value; }
    }

    public PartSystem PartSystem
    {
        get
        {
            return partSystem;
        }
    }
    public ResourceSystem ResourceSystem
    {
        get
        {
            return resourceSystem;
        }
    }
    public PerformanceSystem PerformanceSystem
    {
        get
        {
            return performanceSystem;
        }
    }
    public MovementSystem MovementSystem
    {
        get
        {
            return movementSystem;
        }
    }
    public OfficerSkillSystem OfficerSkillSystem
    {
        get
        {
            return officerSkillSystem;
        }
    }
    public AirshipEventSystem ShipEventSystem
    {
        get
        {
            return shipEventSystem;
        }
    }
    public AirshipAnimation ShipAnimation { get { return shipAnimation; } }
    public AirshipVFX AirshipEffect { get { return airshipEffect; } }
    public ShipSinking AirshipSink
    {
        get { return airshipSink; }
    }
    public StateController StateController { get { return stateController; } }
    public AirshipAINavData NavData { get { return navData; } }
    public AirshipCruisingProcesserBase CruisingProcesser { get { return cruisingProcesser; } }

    public Transform CacheTransform { get { return cacheTransform; } }

    /// <summary>
    /// Systems are built before component lookups. InitAirshipAnimation is called without a null
    /// check, so the object needs an AirshipAnimation component, while the VFX and sinking
    /// components are initialised only when present.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        shipEventSystem = new AirshipEventSystem(this);

        resourceSystem = new ResourceSystem(this);
        partSystem = new PartSystem(this);
        performanceSystem = new PerformanceSystem(this);
        movementSystem = new MovementSystem(this);
        officerSkillSystem = new OfficerSkillSystem(this);

        airshipEffect = GetComponent<AirshipVFX>();

        shipAnimation = GetComponent<AirshipAnimation>();
        airshipMaterial = GetComponent<AirshipMaterialVariation>();
        shipAnimation.InitAirshipAnimation(this);

        airshipSink = GetComponent<ShipSinking>();

        // AI nav data is added only for a ship that is not a child of an EnvironmentalAirship and
        // is not in the standalone ship editor scene; otherwise navData stays unset, and
        // UpdateShipDown and OnDestroy both read it.
        if (cacheTransform.parent == null || (cacheTransform.parent != null && cacheTransform.parent.gameObject.GetComponent<EnvironmentalAirship>() == null))
        {
            if (SceneManager.GetActiveScene().name != "UserShipEditorStandAlone")
            {
                navData = gameObject.AddComponent<AirshipAINavData>();
                navData.Initialize(this);
            }
        }

        testAirshipRigging = GetComponent<TestAirshipRigging>();

        if (airshipSink != null)
        {
            airshipSink.Init(this);
        }

        if (airshipEffect != null)
        {
            airshipEffect.Init(this);
        }

        // Replaces any value serialized in the inspector with a controller bound to this ship.
        stateController = new StateController(this);

        if (overridePerformance != null)
        {
            overridePerformance.SetupAirship(this);
        }
        // Buffer reused by ApplyDamageBorderExplosion for the overlap query on each blast.
        explodeColliders = new Collider[200];
    }

    /// <summary>
    /// Lays out the grid and performance data only; unlike the Init overloads, no parts or officers
    /// are created.
    /// </summary>
    public void InitOnlyGrid(int frameId)
    {
        InitOnlyShipGrid(frameId);
        performanceSystem.InitPerformanceSystem();
    }

    /// <summary>
    /// Builds from the default part layout read through FrameId after InitShipGrid has run, with an
    /// empty officer list.
    /// </summary>
    public void Init(int frameId)
    {
        InitShipGrid(frameId);
        var partsSave = ShipPartLayoutDataManager.Inst.GetShipPartLayout(FrameId);
        performanceSystem.InitPerformanceSystem();
        CreateShip(partsSave, new List<OfficerSaveData>());
    }

    /// <summary>
    /// The layout id is used to look up both the part layout and the NPC officer list.
    /// </summary>
    public void Init(int frameId, int partLayoutId)
    {
        InitShipGrid(frameId);
        var partsSave = ShipPartLayoutDataManager.Inst.GetShipPartLayout(partLayoutId);
        var officerSave = OfficerSaveNPCDataManager.Inst.GetOfficerSaveDataList(partLayoutId);
        performanceSystem.InitPerformanceSystem();
        CreateShip(partsSave, officerSave);
    }

    /// <summary>
    /// Builds from caller-supplied save lists; the overload below also passes a ShipGridData to
    /// InitShipGrid.
    /// </summary>
    public void Init(int frameId, List<PartSaveData> saveData, List<OfficerSaveData> officersSave)
    {
        InitShipGrid(frameId);
        performanceSystem.InitPerformanceSystem();
        CreateShip(saveData, officersSave);
    }

    public void Init(int frameId, ShipGridData shipGrid, List<PartSaveData> saveData, List<OfficerSaveData> officersSave)
    {
        InitShipGrid(frameId, shipGrid);
        performanceSystem.InitPerformanceSystem();
        CreateShip(saveData, officersSave);
    }

    public void SetupCruisingProcesser(AirshipCruisingProcesserBase cruisingProcesserIn)
    {
        cruisingProcesser = cruisingProcesserIn;
    }

    public void SetShipDetailID(int id)
    {
        shipDetailID = id;
    }

    public int GetShipDetailID()
    {
        return shipDetailID;
    }

    /// <summary>
    /// Editor and rigging modes, and networked ships, skip all per-frame simulation here;
    /// UpdateAirship can still be driven by calling it directly with a chosen delta.
    /// </summary>
    void Update()
    {
        if (controlMode == AirshipControlMode.ShipEditor || controlMode == AirshipControlMode.TestRigging)
        {
            return;
        }


        if (isNetwork)
        {
            return;
        }

        UpdateAirship(Time.deltaTime);
    }

    /// <summary>
    /// Physics-rate AI and movement run only for a live local ship outside the editor modes, so a
    /// downed ship stops steering and moving under its own control.
    /// </summary>
    void FixedUpdate()
    {
        if (controlMode == AirshipControlMode.ShipEditor || controlMode == AirshipControlMode.TestRigging)
        {
            return;
        }

        if (isNetwork)
        {
            return;
        }

        if (IsShipDown())
        {
            return;
        }

        stateController.FixedUpdateState();
        movementSystem.UpdateMovement();
    }

    /// <summary>
    /// Runs in every mode, after this frame's Update and any FixedUpdate steps, so acceleration
    /// gathered during the frame is cleared before the next one.
    /// </summary>
    void LateUpdate()
    {
        movementSystem.ResetAcceleration();
    }

    private void CreateShip(List<PartSaveData> partsSave, List<OfficerSaveData> officersSave)
    {
        // Parts are spawned while the ship's rotation is replaced, and the saved rotation is put
        // back once they exist.
        var oldRotation = cacheTransform.rotation;
        cacheTransform.rotation = new Quaternion(0, 0, 0, 0);
        partSystem.CreateShipPart(partsSave);
        cacheTransform.rotation = oldRotation;

        // Officers are assigned after parts exist and then handed to the command parts;
        // ResetAirShip finally recomputes performance and resources from the finished layout.
        officerSkillSystem.AssignShipOfficer(officersSave);

        partSystem.AssignOfficersToCommand(officerSkillSystem.Officers);
        ResetAirShip();
    }

    public void UpdateAirship(float deltaTime)
    {
        shipAnimation.UpdateShipSpeedData();
        shipAnimation.UpdateShipMovingSound();
        // Damage counters are flushed before the down check, so pending texts still show on a ship
        // that has just gone down.
        if (partDurabilityLostCount > 0)
        {
            FloatingTextManager.inst.QueueStatusEffect(
                this,
                StatusEffectFloatingText.TextType.ScrollDown,
                LocalizationManager.Inst.GetLocalizedValue("travel_floating_durabilitydown") + " (" + partDurabilityLostCount.ToString() + ")",
                IconSpriteManager.Inst.GetFloatingTextGenericIcon("Consumption"));
            partDurabilityLostCount = 0;
        }

        if (partBrokeCount > 0)
        {
            FloatingTextManager.inst.QueueStatusEffect(
                this,
                StatusEffectFloatingText.TextType.ScrollDown,
                LocalizationManager.Inst.GetLocalizedValue("travel_floating_qualitydown") + " (" + partBrokeCount.ToString() + ")",
                IconSpriteManager.Inst.GetFloatingTextGenericIcon("Consumption"));
            partBrokeCount = 0;
        }

        if (IsShipDown())
        {
            return;
        }

        // AI state updates before the part list check, so it still runs on a ship whose parts were
        // never created.
        stateController.UpdateState(deltaTime);

        if (partSystem.PartList == null)
        {
            return;
        }

        // Parts, then resources, then officer cooldowns advance by the same delta.
        partSystem.UpdateAllPart(deltaTime);
        resourceSystem.UpdateResource(deltaTime);

        officerSkillSystem.UpdateSkillCooldown(deltaTime);
    }

    //Reset ship everthing as first spawn
    public void ResetAirShip()
    {
        // Parts are reset before performance is rebuilt and resources are force-reset after it;
        // then physics, damage effects and sinking are cleared and both down flags drop.
        partSystem.ResetAllParts();
        performanceSystem.InitPerformanceSystem();
        performanceSystem.SetupPerformance();
        performanceSystem.SetupCurrentPerformance();
        resourceSystem.ForceResetResource();

        if (airshipEffect)
        {
            airshipEffect.ResetDamageVFX();
        }
        ResetRigidbody();
        airshipSink.Reset();

        shipDown = false;
        isSurrenderWasShow = false;
    }

    /// <summary>
    /// Destroys every part and its collider, empties the part system, and rebuilds performance and
    /// resources for the empty hull; unlike ResetAirShip it leaves the down flags, sinking and
    /// damage effects alone.
    /// </summary>
    public void RemoveAllParts()
    {
        foreach (var part in partSystem.PartList)
        {
            part.DestroyPart();
        }

        foreach (var collider in partSystem.ColliderList)
        {
            Destroy(collider);
        }

        partSystem.ClearAllParts();
        performanceSystem.SetupPerformance();
        performanceSystem.SetupCurrentPerformance();
        resourceSystem.ForceResetResource();
        ResetRigidbody();
    }

    /// <summary>
    /// True only when the nearest collider hit within 10000 units sits on this ship's own game
    /// object; anything closer along the ray, including a collider on another object, makes it
    /// false.
    /// </summary>
    public bool IsRayCastHitToShip(Ray ray)
    {
        RaycastHit hit;

        if (Physics.Raycast(ray, out hit, 10000f))
        {
            if (hit.collider.gameObject == gameObject)
            {
                return true;
            }
        }

        return false;
    }

    public bool CheckShieldCollider(Collider col, Vector3 point, GenericProjectile projectile)
    {
        if (partSystem.shieldCollider != null && col == partSystem.shieldCollider)
        {
            // Flat resistance from officer skills, raised by the percent bonus and truncated: an
            // amount of 10 with 50 percent gives 10 + 5 = 15.
            int shieldDmgResist = 0;
            shieldDmgResist = (int)officerSkillSystem.PartShieldDamageResistanceAmount;
            shieldDmgResist = shieldDmgResist + (int)(shieldDmgResist * officerSkillSystem.PartShieldDamageResistancePercent / 100f);
            // Damage that earlier hits already absorbed from a piercing projectile is subtracted
            // first; with 50 base, 10 bonus and 0 absorbed, dmg is 60.
            int dmg = projectile.Damage + projectile.BonusDamage - projectile.PiercingDamage;
            // A piercing shot stops at the shield if integrity plus resistance exceeds its damage;
            // otherwise it passes on and records that amount as absorbed. With 20 integrity and 15
            // resistance, 60 damage passes and PiercingDamage grows by 35.
            if (projectile.Piercing == true)
            {
                if (resourceSystem.CurrentShieldIntegrity + (shieldDmgResist) > (dmg))
                {
                    projectile.Explode(AirshipEffect.GetImpactType());
                }
                else
                {
                    projectile.PiercingDamage += resourceSystem.CurrentShieldIntegrity + (shieldDmgResist);
                }
            }

            // Resistance is taken off only after the pierce test, so the shield is charged 60 - 15
            // = 45 in the example above.
            dmg = dmg - shieldDmgResist;

            // BATTLE applies shield damage only in the GamePlay or Conversation states but shows
            // the block effect regardless; PVP sends the hit by RPC only when this is not the
            // local player's ship; TUTORIAL_COMBAT applies it directly; other modes change
            // nothing, yet the hit still counts as blocked.
            AbstractGameModeController.GameMode gameMode = SceneController.Inst.GetCurrentGameMode();
            switch (gameMode)
            {
                case AbstractGameModeController.GameMode.BATTLE:
                    if(GameManager.inst != null)
                    {
                        GAME_STATE currentState = GameManager.inst.GetCurrentGameState();
                        if (currentState == GAME_STATE.GamePlay || currentState == GAME_STATE.Conversation)
                        {
                            resourceSystem.ApplyDamageShield(dmg);
                        }
                    }

                    airshipEffect.ShieldBlock(point, dmg);

                    break;
                case AbstractGameModeController.GameMode.PVP:
                    PVPController pvpController = SceneController.Inst.GetGameController<PVPController>();
                    if (pvpController.LocalPlayer.Airship != this)
                    {
                        pvpController.GetPVPAirship(this).RPC_ApplyDamageToShield(point, dmg, pvpController.LocalPlayer.Object.InputAuthority);
                    }
                    break;
                case AbstractGameModeController.GameMode.TUTORIAL_COMBAT:
                    resourceSystem.ApplyDamageShield(dmg);
                    airshipEffect.ShieldBlock(point, dmg);
                    break;
            }

            return true;
        }

        return false;
    }

    public bool CheckPartCollider(Collider col, Vector3 point, GenericProjectile projectile)
    {
        // While the shield is Low or Full with integrity left, a part hit is redirected to the
        // shield instead.
        if (partSystem.shieldCollider != null)
        {
            if (resourceSystem.GetShieldState() == ResourceSystem.ShieldStates.Low || resourceSystem.GetShieldState() == ResourceSystem.ShieldStates.Full)
            {
                if (resourceSystem.CurrentShieldIntegrity > 0)
                {
                    return CheckShieldCollider(partSystem.shieldCollider, point, projectile);
                }
            }
        }

        // ColliderList and PartList are read in parallel, so index i of a matching collider must
        // name the same part in PartList.
        int i = 0;

        foreach (var collider in partSystem.ColliderList)
        {
            if (collider == col)
            {
                GenericPart part = partSystem.PartList[i];

                // An empty slot disables the collider so later hits pass through, and still
                // reports the hit as handled.
                if (part == null)
                {
                    col.enabled = false;
                    return true;
                }

                Vector2Int partIndex = new Vector2Int
                {
                    x = part.PosX,
                    y = part.PosY
                };

                bool explosionDampener = false;
                bool denyPenetration = false;

                // Only protection parts can dampen blasts or deny penetration.
                if (part is ProtectionPart protPart)
                {
                    explosionDampener = protPart.ExplosionDampening;
                    denyPenetration = protPart.DenyPenetration;
                }

                // Blast projectiles switch to area damage around the impact point using base plus
                // bonus radius and damage, ignoring PiercingDamage; a dampening part takes the
                // direct-hit path instead.
                if (!explosionDampener && projectile.BlastRadius > 0)
                {
                    projectile.DisableColliderBox();

                    ApplyDamageBorderExplosion(point, projectile.BlastRadius + projectile.BonusBlastRadius, projectile.Damage + projectile.BonusDamage, projectile.FalloffFactor, projectile.OwnerAirship);
                }
                else
                {
                    // Direct damage: negation is subtracted, then resistance lowered by armor
                    // piercing and clamped to 0..100 scales the rest. With 60 total, negation 5,
                    // resistance 30 and piercing 10, damage is 55 * 80 / 100 = 44.
                    int totaldamage = projectile.Damage + projectile.BonusDamage - projectile.PiercingDamage;
                    int damage = (int) ((totaldamage - part.FinalDamageNegation) * (100 - Mathf.Clamp(part.FinalDamageResistance - projectile.ArmorPiercing, 0, 100)) / 100f);
                    // A piercing shot stops on a part that denies penetration or outlives the hit;
                    // otherwise the part's integrity plus whatever negation and resistance removed
                    // is added to PiercingDamage. A 30-integrity part in the example adds 30 + 16
                    // = 46, leaving 14 for the next part.
                    if (projectile.Piercing == true)
                    {
                        if (denyPenetration || (part.CurrentIntegrity > damage))
                        {
                            projectile.Explode(AirshipEffect.GetImpactType());
                        }
                        else
                        {
                            projectile.PiercingDamage += part.CurrentIntegrity;

                            if (totaldamage > damage)
                            {
                                projectile.PiercingDamage += totaldamage - damage;
                            }
                        }
                    }
                    CalculateDamageToPart(partIndex, part, damage, projectile.OwnerAirship);
                }

                // Crew damage applies on both the blast and direct paths, but not in god mode.
                if (projectile.CrewDamage > 0 && !godMode)
                {
                    resourceSystem.RemoveCrew(projectile.CrewDamage);
                }
                return true;
            }
            i++;
        }

        return false;
    }

    public bool IsCollideWithShieldCollider(Collider col) {
        if (partSystem.shieldCollider != null && col == partSystem.shieldCollider) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Relies on the same index pairing of ColliderList and PartList; returns null when the
    /// collider is not one of this ship's part colliders.
    /// </summary>
    public GenericPart GetPartByCollider(Collider col)
    {
        int index = partSystem.ColliderList.FindIndex(c => c == col);

        if(index != -1)
        {
            return partSystem.PartList[index];
        }

        return null;
    }

    /// <summary>
    /// Spreads the damage over the grid count with integer division and calls each part's
    /// ApplyDamage directly, so the godMode check and game-mode routing in CalculateDamageToPart do
    /// not apply. For example, 100 damage on a 12-cell grid gives 8 per part.
    /// </summary>
    public void ApplyRammingDamage(int rammingDamage, bool isSelfRammimg, ContactPoint contactPoint)
    {
        int damagePerPart = rammingDamage / GetGridCount();

        foreach (var item in partSystem.PartList) {
            item.ApplyDamage(damagePerPart);
        }
        CameraManager.Inst.ShakeCamera(AbstractCamera.CameraShakeType.BaseShake | AbstractCamera.CameraShakeType.RammingShake, 1f);
        AkSoundEngine.PostEvent("Play_Impact_Ship_Ramming", CameraManager.Inst.MainCamera.gameObject);

        airshipEffect.ShipReceivedRammingCondition(isSelfRammimg, contactPoint);

        airshipEffect.PlayShipReceivedDamage(contactPoint, AirshipVFX.DamageType.Ramming);

        // The self-ramming event is raised only for the ship that did the ramming.
        if (isSelfRammimg)
        {
            shipEventSystem.onSelfRamming?.Invoke();
        }
    }

    public void SetShipDown(bool down)
    {
        shipDown = down;
    }

    /// <summary>
    /// A destroyed, inactive or sinking ship counts as down even when shipDown is false.
    /// </summary>
    public bool IsShipDown()
    {
        if (IsShipDestroyed())
        {
            return true;
        }
        return shipDown;
    }

    public bool IsShipDestroyed()
    {
        // Unity's overloaded equality makes this true once the component has been destroyed, even
        // though the reference itself is not null.
        if(this == null)
        {
            return true;
        }

        if (!gameObject.activeInHierarchy)
        {
            return true;
        }

        if (airshipSink != null && airshipSink.IsPlaying())
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Clears the down and surrender flags and makes parts targetable again, reversing what
    /// UpdateShipDown did, without touching parts, resources or sinking.
    /// </summary>
    public void ResetShipDown()
    {
        shipDown = false;
        isSurrenderWasShow = false;
        partSystem.SetAllPartsEnableTargeting(true);
    }

    public void UpdateShipDown()
    {
        // Once latched, nothing here clears the flag; ResetShipDown, ResetAirShip or SetShipDown
        // must do it.
        if(shipDown)
        {
            return;
        }

        // Each check below sets the flag on its own, so several down events may fire in the same
        // call.
        if (stateController.IsRetreated || stateController.IsSurrender)
        {
            shipDown = true;
        }

        // Zero crew forces surrender as well as down.
        if (resourceSystem.GetCurrentCrew() == 0)
        {
            stateController.IsSurrender = true;
            shipDown = true;
        }

        // Power runs out only when both generation and stored power are at or below zero.
        if((performanceSystem.CurrentPowerGeneration <= 0) && (resourceSystem.GetCurrentPower() <= 0))
        {
            shipEventSystem.onPoweroutage?.Invoke();
            shipDown = true;
        }

        // The flag starts true, so a ship with no engine parts at all counts as having every drive
        // defective and goes down; the same holds for command parts below.
        bool allDefectiveDrive = true;
        foreach (var item in partSystem.GetEngineParts()) {
            if(!item.IsDestroyedOrReboot())
            {
                allDefectiveDrive = false;
                break;
            }
        }

        if (allDefectiveDrive)
        {
            shipEventSystem.onDrivesDestroyed?.Invoke();
            shipDown = true;
        }

        bool allDefectiveCommand = true;

        foreach (var item in partSystem.GetCommandParts()) {
            if (!item.IsDestroyedOrReboot())
            {
                allDefectiveCommand = false;
                break;
            }
        }

        if(allDefectiveCommand)
        {
            shipEventSystem.onCommandsDestroyed?.Invoke();
            shipDown = true;
        }

        // A downed ship's parts stop being targetable. The achievement fires when a non-player
        // ship goes down while its flagship is the player's ship, and only if the database has not
        // already recorded it.
        if (shipDown)
        {
            partSystem.SetAllPartsEnableTargeting(false);

            if(AchievementDatabase.Inst.IsAchievementAlreadyTriggeredInDatabase("ACH_WHOOPS") == false)
            {
                if(navData.IsPlayer == false)
                {
                    if(stateController.GetFlagShip() != null)
                    {
                        if(stateController.GetFlagShip().navData.IsPlayer == true)
                        {
                            PlayerManager.Inst.achievements.TriggerCustomAchievementOnAPIKey("ACH_WHOOPS");
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sinking starts only once because IsPlaying blocks a second start, and surrender text shows
    /// once through isSurrenderWasShow; a ship down through retreat or surrender shows surrender
    /// text instead of sinking, and either way the mode's name or team indicator is removed.
    /// </summary>
    public void CheckToPlaySinkFX()
    {
        if(airshipSink.IsPlaying() || isSurrenderWasShow)
        {
            return;
        }
        if (shipDown)
        {
            if (!stateController.IsRetreated && !stateController.IsSurrender)
            {
                FloatingTextManager.inst.DisplayAirshipCapsized(this);

                airshipSink.StartSinking();
                airshipSink.StartPlayDecay();
                airshipSink.StartPlayExplosion();
            }
            else
            {
                FloatingTextManager.inst.DisplayAirshipSurrender(this);
                isSurrenderWasShow = true;
            }

            AbstractGameModeController.GameMode gameMode = SceneController.Inst.GetCurrentGameMode();
            if(gameMode == AbstractGameModeController.GameMode.PVP)
            {
                FloatingTextManager.inst.RemovePvpNameIndicator(this);
            }else if(gameMode == AbstractGameModeController.GameMode.BATTLE) {
                FloatingTextManager.inst.RemoveTeamIndicator(this);
            }
        }
    }

    private void PartExplosion(BaseExplosionPart explodePart, int particleIndex, Vector3 particlePos, Airship firing)
    {
        // A part with zero radius or zero damage makes no blast and no effect.
        if (explodePart.BlastRadius == 0 || explodePart.ExplosionDamage == 0)
        {
            return;
        }

        // In PVP a part blast on any ship other than the local player's is skipped entirely here.
        if(SceneController.Inst.GetCurrentGameMode() == AbstractGameModeController.GameMode.PVP)
        {
            PVPController controller = SceneController.Inst.GetGameController<PVPController>();
            if(controller.LocalPlayer.Airship != this)
            {
                return;
            }
        }

        // The blast is centred on the part itself, while the effect is spawned at the given
        // particle position, scaled by radius and shipExplosionOffset.
        ApplyDamageBorderExplosion(explodePart.transform.position, explodePart.BlastRadius, explodePart.ExplosionDamage, explodePart.FallOffFactor, firing);

        MultiParticleVFX explosion = VisualEffectManager.Inst.CreateVFX(particleIndex, particlePos, explodePart.BlastRadius, shipExplosionOffset);
        if (explosion != null) {
            explosion.Play();
        }
    }

    /// <summary>
    /// Unlike ApplyDamageBorderExplosion, this queries every layer with an allocating overlap,
    /// ignores the shield and line of sight, and does not clamp resistance. Each overlapped
    /// collider is matched against ColliderList by index to find its part, and damage falls off
    /// linearly from full at the centre to damage * fallOff at the edge.
    /// </summary>
    public void ProcessExplosion(Vector3 explosionPos, int radius, int damage, float fallOff, Airship firing)
    {
        Collider[] results = Physics.OverlapSphere(explosionPos, radius);

        foreach (Collider collider in results)
        {
            int i = 0;

            foreach (var boxCollider in partSystem.ColliderList)
            {
                if (IsShipDown())
                {
                    return;
                }

                if (boxCollider == collider)
                {
                    GenericPart part = partSystem.PartList[i];

                    if (part == null)
                    {
                        collider.enabled = false;
                        continue;
                    }

                    Vector3 hitPoint = collider.ClosestPointOnBounds(explosionPos);

                    Vector2Int partIndex = new Vector2Int
                    {
                        x = part.PosX,
                        y = part.PosY
                    };

                    // Example: damage 100, fallOff 0.5, radius 10 and the nearest point 4 away
                    // give distance 0.4 and a Lerp of 80; with negation 10 and resistance 20, dmg
                    // is (80 - 10) * 80 / 100 = 56.
                    float distance = Mathf.Clamp01(Vector3.Distance(hitPoint, explosionPos) / radius);

                    int dmg = (int)((Mathf.Lerp(damage, damage * fallOff, distance) - part.FinalDamageNegation) * (100 - part.FinalDamageResistance) / 100f);

                    CalculateDamageToPart(partIndex, part, dmg, firing);
                    break;
                }

                i++;
            }
        }
    }

    public void ApplyDamageBorderExplosion(Vector3 explosionPos, int radius, int damage, float fallOff, Airship firing)
    {
        int size = Physics.OverlapSphereNonAlloc(explosionPos, radius, this.explodeColliders,ProjectilesManager.EXPLOSION_HIT_LAYER_MASK);
        // Hits are copied out so a nested blast can refill the shared buffer safely.
        Collider[] explodeColliders = new Collider[size];
        System.Array.Copy(this.explodeColliders, explodeColliders, size);
        bool isOK;
        
        for (int col = 0; col < size; col++)
        {
            // Stops the whole blast once the ship is down, so colliders later in the list take
            // nothing.
            if (IsShipDown()) {
                return;
            }

            // A blast that overlaps the shield and has any collider between it and the ship's
            // centre damages only the shield, with falloff by distance, and then ends.
            if (explodeColliders[col] == partSystem.shieldCollider) {
                RaycastHit hitInfo;
                if (Physics.Linecast(explosionPos, cacheTransform.position, out hitInfo, ProjectilesManager.EXPLOSION_HIT_LAYER_MASK))
                {
                    float distance = Mathf.Clamp01(Vector3.Distance(explodeColliders[col].ClosestPoint(explosionPos), explosionPos) / radius);
                    float dmg = Mathf.Lerp(damage, damage * fallOff, distance);

                    resourceSystem.ApplyDamageShield(System.Convert.ToInt32(dmg));
                    airshipEffect.ShieldBlock(hitInfo.point, dmg);
                    return;
                }
            }
            // While the shield is up with integrity left, part colliders are skipped, so only the
            // shield branch above can take damage.
            if (partSystem.shieldCollider != null)
            {
                if (resourceSystem.GetShieldState() == ResourceSystem.ShieldStates.Low || resourceSystem.GetShieldState() == ResourceSystem.ShieldStates.Full)
                {
                    if (resourceSystem.CurrentShieldIntegrity > 0)
                    {
                        continue;
                    }
                }
            }

            // Colliders that are not this ship's parts are ignored.
            GenericPart part = GetPartByCollider(explodeColliders[col]);
            isOK = true;
            if (part != null)
            {
                // The blast direction is taken in the part's local space and tested along local x
                // and z by casting a line to a point SizeX or SizeY past the part's centre on the
                // blast side. isOK stays true only when that line first meets some other collider,
                // which shields the part.
                Vector3 dir = part.CacheTransform.InverseTransformDirection(explosionPos - part.CacheTransform.position);
                if (dir.normalized.x != 0) {
                    Vector3 adjustedPos = part.CacheTransform.position + ((dir.normalized.x > 0) ? part.CacheTransform.right : -part.CacheTransform.right) * part.SizeX;
                    RaycastHit hitInfo;
                    if(Physics.Linecast(explosionPos, adjustedPos, out hitInfo, ProjectilesManager.EXPLOSION_HIT_LAYER_MASK))
                    {
                        if (hitInfo.collider == explodeColliders[col])
                        {
                            isOK = false;
                        }
                    }
                    else {
                        isOK = false;
                    }
                }
                if (isOK && dir.normalized.z != 0)
                {
                    Vector3 adjustedPos = part.CacheTransform.position + ((dir.normalized.z > 0) ? part.CacheTransform.forward : -part.CacheTransform.forward) * part.SizeY;
                    RaycastHit hitInfo;
                    if (Physics.Linecast(explosionPos, adjustedPos, out hitInfo, ProjectilesManager.EXPLOSION_HIT_LAYER_MASK))
                    {
                        if (hitInfo.collider == explodeColliders[col])
                        {
                            isOK = false;
                        }
                    }
                    else {
                        isOK = false;
                    }
                }

                // Damage applies when a line reaches this part first or hits nothing, using the
                // same falloff and reduction as ProcessExplosion: 100 damage at 0.4 of the radius
                // with fallOff 0.5 gives 80 before negation and resistance.
                if (!isOK)
                {
                    Vector3 hitPoint = explodeColliders[col].ClosestPoint(explosionPos);

                    Vector2Int partIndex = new Vector2Int
                    {
                        x = part.PosX,
                        y = part.PosY
                    };

                    float distance = Mathf.Clamp01(Vector3.Distance(hitPoint, explosionPos) / radius);

                    
                    int dmg = (int)((Mathf.Lerp(damage, damage * fallOff, distance) - part.FinalDamageNegation) * (100 - part.FinalDamageResistance) / 100f);

                    CalculateDamageToPart(partIndex, part, dmg, firing);
                }
            }
        }
    }

    public void CalculateDamageToPart(Vector2Int index, GenericPart p, int damage, Airship firing)
    {
        if (godMode)
        {
            return;
        }

        // Protection parts cap any single hit at their SelfHardening value: 40 damage against a
        // hardening of 25 becomes 25.
        if (p is ProtectionPart armor && damage > armor.SelfHardening)
        {
            damage = armor.SelfHardening;
        }

        // Zero or negative damage does nothing; positive damage is capped at remaining integrity,
        // so a recorded hit never exceeds what the part had left.
        if(damage > 0)
        {
            if (damage > p.CurrentIntegrity)
            {
                damage = p.CurrentIntegrity;
            }

            AbstractGameModeController.GameMode gameMode = SceneController.Inst.GetCurrentGameMode();
            // BATTLE applies and records damage only in GamePlay or Conversation, only plays
            // effects in TryLoadOut or with no GameManager, and ignores the hit in other states;
            // PVP forwards it by RPC for ships other than the local player's; TUTORIAL_COMBAT
            // applies it without recording.
            switch (gameMode)
            {
                case AbstractGameModeController.GameMode.BATTLE:
                    if(GameManager.inst != null)
                    {
                        GAME_STATE currentState = GameManager.inst.GetCurrentGameState();
                        if (currentState == GAME_STATE.GamePlay || currentState == GAME_STATE.Conversation)
                        {
                            ApplyDamageToPart(index, p, damage, firing);
                            GameManager.inst.AddDamageRecord(firing, this, damage);
                        }
                        else if (currentState == GAME_STATE.TryLoadOut)
                        {
                            PlayDamageEffect(index, p, damage);
                        }
                    }else {
                        PlayDamageEffect(index, p, damage);
                    }
                    break;
                case AbstractGameModeController.GameMode.PVP:
                    PVPController pvpController = SceneController.Inst.GetGameController<PVPController>();
                    if (pvpController.LocalPlayer.Airship != this)
                    {
                        pvpController.GetPVPAirship(this).RPC_ApplyDamageToPart(index, damage, pvpController.LocalPlayer.Object.InputAuthority);
                    }
                    break;
                case AbstractGameModeController.GameMode.TUTORIAL_COMBAT:
                    ApplyDamageToPart(index, p, damage, firing);
                    break;
            }
        }
    }

    public void ApplyDamageToPart(Vector2Int index, GenericPart p, int damage, Airship firing)
    {
        p.ApplyDamage(damage);

        // Every section the part belongs to loses the same damage; the last argument is false only
        // for engine parts.
        foreach(OrientationTypes type in p.GetPartSection())
        {
            performanceSystem.DecreaseSectionHitPoint(type, damage, p.PartType != PartTypes.Engine);
        }

        shipEventSystem.onTakingDamage?.Invoke(p);

        switch(p.PartType)
        {
            case PartTypes.Command:
                shipEventSystem.onCommandDamaged?.Invoke();
                break;
            case PartTypes.Engine:
                shipEventSystem.onDriveDamaged?.Invoke();
                break;
            case PartTypes.PowerPlant:
                shipEventSystem.onPowerPlantDamaged?.Invoke();
                break;
            case PartTypes.Storage:
                // Storage damage raises its event only for ships other than the player's.
                if(this != PlayerManager.Inst.Airship.GetPlayerShip())
                {
                    shipEventSystem.onStorageDamaged?.Invoke();
                }
                break;
        }

        // Destruction checks run after ApplyDamage, so they see the state this hit produced.
        if (p.State == PartStates.Destroyed)
        {
            shipEventSystem.onPartDestroyed?.Invoke(p);

            int crewRemovedNum = PART_DESTROYED_CREW_REMOVE;
            crewRemovedNum += p.PartDestructionCrewLostBonus;
            resourceSystem.RemoveCrew(crewRemovedNum);
            if (p.IsPowered)
            {
                performanceSystem.UpdateShipPerformanceInactivePart(p);
            }

            BasePartData targetPartData = PartManager.Inst.GetPartData(p.PartType, p.ID);
            // Explosive parts chain a blast from their own position through PartExplosion, using
            // the VFX index from the part's data; power plants skip it while
            // SetPowerPlantProof(true) holds.
            if(p is BaseExplosionPart expPart) {
                if (p is PowerPlantPart)
                {
                    if(!isEngineerExplodePowerPlantProof)
                    {
                        PartExplosion(expPart, targetPartData.ExplodeVFX, p.transform.position, firing);
                    }
                }
                else
                {
                    PartExplosion(expPart, targetPartData.ExplodeVFX, p.transform.position, firing);
                }
            }
        }

        // Effects play after the gameplay consequences, including any chained blast.
        PlayDamageEffect(index, p, damage);
    }

    private void PlayDamageEffect(Vector2Int index, GenericPart p, int damage)
    {
        FloatingTextManager.inst.DisplayDamage(this, damage);

        if (this == PlayerManager.Inst.Airship.GetPlayerShip())
        {
            // Shake grows with damage along a power curve fed through SmoothStep: 100 damage gives
            // 0.01 * 100^0.55 ≈ 0.126, smoothed to about 0.044; full strength needs roughly 4300
            // damage.
            float percent = DAMAGE_RANK_A * Mathf.Pow(damage, DAMAGE_RANK_B);
            float shakeStrength = Mathf.SmoothStep(0, 1, percent) * DAMAGE_RANK_OFFSET;
            
            CameraManager.Inst.ShakeCamera(AbstractCamera.CameraShakeType.BaseShake, shakeStrength);
        }

        // Part damage visuals update only once integrity is at or below 30 percent.
        if (airshipEffect != null && p.IntegrityPercentage <= 30)
        {
            airshipEffect.UpdateDamagePart(index, p);
        }

        if (p.State == PartStates.Destroyed)
        {
            // Destroying a part on the player's ship adds a second, full-strength shake.
            if (this == PlayerManager.Inst.Airship.GetPlayerShip())
            {
                CameraManager.Inst.ShakeCamera(AbstractCamera.CameraShakeType.BaseShake, 1f);
            }
        }
    }

    // Returns the min range for all weapons
    public float GetMinFireRange()
    {
        // With no weapons this returns positive infinity, while GetMaxFireRange below returns 0 in
        // the same case.
        float minRange = float.PositiveInfinity;

        foreach (var weapon in partSystem.GetWeaponParts())
        {
            if (weapon.FinalRange < minRange)
            {
                minRange = weapon.FinalRange;
            }
        }

        return minRange;
    }

    // Returns the max range for all weapons
    public float GetMaxFireRange()
    {
        float maxRange = 0f;

        foreach (var weapon in partSystem.GetWeaponParts())
        {
            if (weapon.FinalRange > maxRange)
            {
                maxRange = weapon.FinalRange;
            }
        }

        return maxRange;
    }

    /// <summary>
    /// Adds the component only on the first call, then rebinds it and refreshes its attributes on
    /// every call.
    /// </summary>
    public void AddOverridePerformanceScript()
    {
        if (overridePerformance == null)
        {
            overridePerformance = gameObject.AddComponent<OverridePerformance>();
        }

        overridePerformance.SetupAirship(this);
        overridePerformance.UpdateAttribute();
    }

    public void SetGodMode(bool enable)
    {
        this.godMode = enable;
    }

    /// <summary>
    /// Floating debug markers are cleared only when cruising debug is on and nav data exists; all
    /// sounds posted on this object are stopped after the base cleanup.
    /// </summary>
    protected override void OnDestroy()
    {
        if (DebugConsoleManager.Inst.CruisingDebug && navData != null) {
            navData.DestroyAllFloatingDebugs();
        }
        base.OnDestroy();
        AkSoundEngine.StopAll(this.gameObject);
    }

    /// <summary>
    /// Forwards every physics collision on this ship to listeners on the event system.
    /// </summary>
    private void OnCollisionEnter(Collision collision)
    {
        shipEventSystem.onShipCollision?.Invoke(this, collision);
    }

    /// <summary>
    /// Starts sinking, decay and explosion at once, without the down, surrender or already-playing
    /// checks that CheckToPlaySinkFX makes.
    /// </summary>
    public void ForceShipSinking()
    {
        airshipSink.StartSinking();
        airshipSink.StartPlayDecay();
        airshipSink.StartPlayExplosion();
    }

    public void SetPowerPlantProof(bool enable)
    {
        isEngineerExplodePowerPlantProof = enable;
    }

    /// <summary>
    /// Stops sounds on each part's game object; the ship's own object is handled in OnDestroy.
    /// </summary>
    public void StopAllPartSfx()
    {
        foreach(var part in partSystem.PartList)
        {
            AkSoundEngine.StopAll(part.gameObject);
        }
    }

    public readonly int MORALE_PER_CREW = 10;

    //Damage Shake
    private float DAMAGE_RANK_A = 0.01F;
    /// <summary>
    /// Shake curve constants for PlayDamageEffect: A scales the result, B is the exponent applied
    /// to damage, and OFFSET multiplies the smoothed value.
    /// </summary>
    private float DAMAGE_RANK_B = 0.55F;
    private float DAMAGE_RANK_OFFSET = 1F;
}
