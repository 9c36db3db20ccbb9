/*
 * Runs a test drive. After a short delay the player's ship is switched into battle state with a
 * temporary fleet resource, dummy enemy ships are spawned at configured points, and the battle UI
 * is shown. Start launches the StartShipsDrive coroutine, whose waits space out steps that follow
 * each other. isIngame is set in Awake when the player already has an airship. It decides whether
 * dummies spawn relative to the player, and whether leaving uses a loading-screen transition or a
 * plain scene unload. BackToShipyard undoes the battle setup on the player's ship.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DriveSimulatorManager : MonoBehaviour
{
    /// <summary>
    /// The first instance to wake is kept; later ones leave it unchanged.
    /// </summary>
    public static DriveSimulatorManager inst;

    [Header("GUI")]
    [SerializeField] private BoardingActionUI boardingActionUI;
    [SerializeField] private BattleUiController battleUi;

    /// <summary>
    /// Indexed in step with dummyShipIds, so it needs at least as many entries.
    /// </summary>
    [SerializeField] private Transform[] spawnPoints;
    /// <summary>
    /// One dummy is built per id, with its ship data looked up through AirshipManager.
    /// </summary>
    [SerializeField] private int[] dummyShipIds;
    [SerializeField] private int engagementArea;
    /// <summary>
    /// When set, dummies get a battle state, two active skills and the player as target; otherwise
    /// they are only placed.
    /// </summary>
    [SerializeField] private bool isDummyFireWeapon;

    [Header("For TestDrive")]
    [SerializeField] private Transform volCloudTransform;

    private bool isIngame;

    List<Airship> enemyAirships;
    
    void Awake()
    {
        if (inst == null)
        { inst = this; }

        if (PlayerManager.Inst != null && PlayerManager.Inst.Airship != null)
        { isIngame = true; }
    }

    void Start()
    { StartCoroutine(StartShipsDrive()); }

    /// <summary>
    /// Staged setup in which each wait lets the previous group settle before the next. The settings
    /// button stays disabled and local time stays stopped for the whole drive; TransitionToShipyard
    /// turns both back on.
    /// </summary>
    private IEnumerator StartShipsDrive()
    {
        yield return new WaitForSeconds(2f);
        PersistencePanel.Inst.SetInteractableSettingButton(false);

        LocalTimeManager.SetTimeEnable(false);

        Airship playerAirship = PlayerManager.Inst.Airship.GetPlayerShip();
            playerAirship.PartSystem.SetDeployAllRiderBay(true);
            playerAirship.StateController.SetAirshipState(AirshipManager.Inst.battleState);
            playerAirship.StateController.InitBattleOfficerActiveState();
            playerAirship.ShipAnimation.SetEngineSoundState(true);
            playerAirship.NavData.SetIsInBattle(true);
            playerAirship.ShipRigidbody.collisionDetectionMode = CollisionDetectionMode.Continuous;
            PlayerManager.Inst.Airship.InitShipIndicatorAndManaDust();
            
        yield return new WaitForSeconds(0.5f);

        // A temporary FleetResource holding only the player's ship. Its callback tops hull and
        // crew up to max and assigns it to the ship, so damage taken here stays off the real fleet
        // resource that BackToShipyard restores.
        FleetResource tempFleetResource = new FleetResource();
        tempFleetResource.InitializeFleet(new List<Airship>(){playerAirship},
            delegate()
            {
                // Increase hull and crew
                tempFleetResource.ForceApplyFleetCurrentValuesToMax(playerAirship);
                
                playerAirship.ResourceSystem.SetFleetResource(tempFleetResource);
                PersistencePanel.Inst.InitTravelFleetUI(); 
            });
        
        // PVP is detected by the presence of a PVP menu controller, and only then is input pointed
        // at the player's ship pointer.
        bool isPVP = (SceneController.Inst.GetGameController<PVPMenuController>() != null);
        if(isPVP)
        { PlayerManager.Inst.Input.SetupAirshipPointer(PlayerManager.Inst.Airship.GetPlayerShipPointer()); }
        
        // Add fleet to fleet menu
        yield return new WaitForSeconds(0.5f);
        PersistencePanel.Inst.InitPlayerAirshipData(PlayerManager.Inst.Loadout.CurrentLoadoutData);
        AAFreeCamera.UpdateCurrentPlayerShipFocusTarget();
        // The cloud transform is moved twice with a one-second wait between the moves, refreshing
        // the camera focus target each time.
        volCloudTransform.position = new Vector3(0, -1179, 0);
        yield return new WaitForSeconds(1f);
        AAFreeCamera.UpdateCurrentPlayerShipFocusTarget();
        volCloudTransform.position = new Vector3(0, -1629, 0);

        // 3000 is where Unity's transparent render queue starts.
        volCloudTransform.GetComponent<MeshRenderer>().material.renderQueue = 3000;
        PlayerManager.Inst.Airship.ShipIndicator.ShowIndicator(true);

        // Set battle, enable weapon fire, after arrival finished
        PlayerManager.Inst.Airship.GetPlayerShipPointer().GetShip().ShipAnimation.SetActiveInActiveValueOverDuration(1f, 0f);
        PlayerManager.Inst.Input.SetDefaultAction();
        PlayerManager.Inst.Input.SetShipControlEnable(true);
        FiringArcManager.inst.ShowFiringArc(true);
        
        FloatingTextManager.inst.CreateTargetingIndicators(playerAirship);
        
        InitShipDummy();
        InitBattleUI(isPVP);

        // Time of day is pinned only when a game is already running.
        if (isIngame) { InitTimeOfDay(); }
    }

    /// <summary>
    /// The ally slot is set to null. GameManager, when present, is moved to its try-loadout state.
    /// </summary>
    void InitBattleUI(bool isPVP)
    {
        battleUi.SetupPlayerShip(PlayerManager.Inst.Airship.GetPlayerShipPointer().GetShip(), isPVP);
        battleUi.SetupAllyShip(null, isPVP);
        battleUi.PlayTransitionIn();

        if (GameManager.inst != null)
        {
            GameManager.inst.SetStateToTryLoadOut();
        }
    }

    /// <summary>
    /// Registers the player with the floating text manager, then builds each dummy with
    /// black-faction tag, layer and nav data, continuous collision and a spawn-point placement. At
    /// the end the player's state controller gets every dummy as an enemy, whether or not the
    /// dummies fire.
    /// </summary>
    void InitShipDummy()
    {
        Airship playerShip = PlayerManager.Inst.Airship.GetPlayerShip();
        FloatingTextManager.inst.AddAirship(playerShip, true);

        enemyAirships = new List<Airship>();
        // instantiate ship dummy
        for (int i = 0; i < dummyShipIds.Length; i++)
        {
            ShipData shipData = AirshipManager.Inst.GetShipDataByShipId(dummyShipIds[i]);
            
            Airship dummyShip = AirshipManager.Inst.InstantiateAirship(shipData, Color.white, "");
            dummyShip.name = "DummyShip_" + i;
            dummyShip.ShipName = shipData.GetShipName();
            dummyShip.transform.tag = "BlackFaction";
            dummyShip.gameObject.AddComponent<MoveAbleObject>();
            dummyShip.Init(shipData.FrameId, dummyShipIds[i]);
            dummyShip.SetColliderLayer(LayerMask.NameToLayer("BlackAirShip"));

            dummyShip.NavData.SetShipFaction(Faction.BlackFaction);
            dummyShip.NavData.SetIsPlayer(false);
            dummyShip.NavData.SetIsInBattle(true);
            dummyShip.ShipRigidbody.collisionDetectionMode = CollisionDetectionMode.Continuous;
            enemyAirships.Add(dummyShip);

            // In game, the spawn point's position is an offset from the player's ship; otherwise
            // it is an absolute world position. The rotation comes from the spawn point either
            // way.
            if (isIngame)
            { dummyShip.transform.SetPositionAndRotation(playerShip.Position() + spawnPoints[i].position, spawnPoints[i].rotation); }
            else
            { dummyShip.transform.SetPositionAndRotation(spawnPoints[i].position, spawnPoints[i].rotation); }   
            
            FloatingTextManager.inst.AddAirship(dummyShip, false);
            AAFreeCamera.AddFocusTarget(dummyShip.transform);

            if (isDummyFireWeapon)
            {
                dummyShip.StateController.SetAirshipState(AirshipManager.Inst.battleState);
                // Each dummy gets its own state object created at runtime.
                PluggableAI.State enemyState = ScriptableObject.CreateInstance<PluggableAI.State>();
                enemyState.name = "EnemySkillsStates";
                dummyShip.StateController.SetCurrentState(enemyState);
                
                dummyShip.StateController.InitBattleOfficerActiveState();
                dummyShip.StateController.UnsetFlag(PluggableAI.BattleOfficerActiveStates.VIP);
                // Deploy drones
                dummyShip.PartSystem.SetDeployAllRiderBay(true);

                // Activate dummy skills
                dummyShip.OfficerSkillSystem.ActivateSkill(OfficerSkillManager.Inst.GetActiveSkill(1));
                dummyShip.OfficerSkillSystem.ActivateSkill(OfficerSkillManager.Inst.GetActiveSkill(274));
                
                // Each dummy targets only the player's ship.
                dummyShip.StateController.SetupEnemyShip(new List<Airship>() {playerShip});
            }
        }
        
        PlayerManager.Inst.Airship.GetPlayerShip().StateController.SetupEnemyShip(enemyAirships);

    }

    /// <summary>
    /// Fixes time of day at 12 and turns the override on; TransitionToShipyard turns the override
    /// off.
    /// </summary>
    void InitTimeOfDay()
    {
        TimeOfDay.Inst.SetTimeOfDay(12);
        TimeOfDay.Inst.SetOverrideTimeOfDay(true);
    }

    /// <summary>
    /// Restores the player's real fleet resource and stops battle sounds. In game, the return runs
    /// as a coroutine on SceneController, so it keeps going after this scene's objects are
    /// unloaded. Outside a game, the DriveSimulator scene is unloaded directly and the ship editor
    /// canvas is shown again if one exists.
    /// </summary>
    public void BackToShipyard()
    {
        Airship playerAirship = PlayerManager.Inst.Airship.GetPlayerShip();
        playerAirship.ShipAnimation.SetEngineSoundState(false);
        playerAirship.NavData.SetIsInBattle(false);
        playerAirship.ResourceSystem.SetFleetResource(PlayerManager.Inst.Airship.FleetResource);
        playerAirship.StopAllPartSfx();
        if (isIngame)
        {
            PersistencePanel.Inst.CloseAllShipInformationPopups();
            InputSystemManager.Inst.SetInternalShipyardControl(true);
            SceneController.Inst.StartCoroutine(TransitionToShipyard());
        }
        else
        {
            SceneManager.UnloadSceneAsync("DriveSimulator");
            ShipEditor.BaseShipEditorManager shipEditorManager =
                FindObjectOfType<ShipEditor.BaseShipEditorManager>();
            if(shipEditorManager != null)
                shipEditorManager.SetCanvasRender(true);
        }
    }

    public void OpenShipInformation()
    { PersistencePanel.Inst.OpenPlayerShipInformation(); }

    /// <summary>
    /// Undoes StartShipsDrive behind a loading screen: idle state, no enemies, discrete collision,
    /// and controls, indicators, arcs, UI and projectiles cleared. After a second, time of day and
    /// local time are restored and whichever of the port or PVP controller exists takes the ship
    /// back. Then the current scene is unloaded and the loading screen is removed one frame later.
    /// </summary>
    private IEnumerator TransitionToShipyard()
    {
        SceneController.Inst.ShowLoadingScreen();

        Airship playerAirship = PlayerManager.Inst.Airship.GetPlayerShip();
        playerAirship.controlMode = AirshipControlMode.ShipEditor;
        playerAirship.StateController.SetAirshipState(AirshipManager.Inst.idleState);
        playerAirship.StateController.SetupEnemyShip(new List<Airship>());
        
        playerAirship.ShipRigidbody.collisionDetectionMode = CollisionDetectionMode.Discrete;
        PlayerManager.Inst.Input.SetShipControlEnable(false);
        PersistencePanel.Inst.SetInteractableSettingButton(true);
        PlayerManager.Inst.Airship.ShipIndicator.ShowIndicator(false);
        FiringArcManager.inst.ShowFiringArc(false);
        battleUi.PlayTransitionOutAndUnregisterEvent();
        BulletPoolManager.Inst.ForceDeactivateAllProjectiles();
        FloatingTextManager.inst.ClearTargetingIndicators();
        FloatingTextManager.inst.RemoveAllEnemiesAirship();
        
        yield return new WaitForSeconds(1f);
        TimeOfDay.Inst.SetOverrideTimeOfDay(false);

        ServerTime.Inst.ForceUpdateLightingWithCurrentTime();
        LocalTimeManager.SetTimeEnable(true);

        PortController portController = SceneController.Inst.GetGameController<PortController>();
        if(portController != null)
        {
            portController.BackToShipyard();
            // The ship is placed at the current port's dock point and its rigidbody is reset.
            PlayerManager.Inst.Airship.GetPlayerShip().transform.SetPositionAndRotation(portController.CurrentPortLocation.DockPoint.position,
                                                                                    portController.CurrentPortLocation.DockPoint.rotation);
            PlayerManager.Inst.Airship.GetPlayerShip().ResetRigidbody(true);
        }

        PVPMenuController pvpmController = SceneController.Inst.GetGameController<PVPMenuController>();
        if (pvpmController != null)
        { pvpmController.BackToShipyard(); }

        SceneController.Inst.UnLoadCurrentScene();
        ShipEditor.BaseShipEditorManager shipEditorManager =
            FindObjectOfType<ShipEditor.BaseShipEditorManager>();
        if(shipEditorManager != null)
            shipEditorManager.SetCanvasRender(true);
        
        yield return null;
        SceneController.Inst.RemoveLoadingScreen();

    }
}
