/*
 * Turns local ship-control input into airship commands and shares it through Photon Fusion. On the
 * peer with input authority, Spawned builds the control canvas, registers for runner callbacks and
 * subscribes to InputSystemManager events, which write axis and firing values into fields. Every
 * frame Update sends those axes to the canvas. It then passes the canvas's target direction and
 * acceleration to the ship's StateController and refreshes the markers for the current game mode.
 * Each network tick OnInput packs the values into NetworkInputData, and FixedUpdateNetwork reads
 * them back and applies the firing state. Update does nothing until SetupAirshipPointer supplies a
 * pointer.
 */
using UnityEngine;
using Debug = UnityEngine.Debug;
using UnityEngine.InputSystem;
using UnityEngine.Events;
using System.Collections.Generic;
using Random = UnityEngine.Random;
using Fusion;
using System;
using Fusion.Sockets;

public class PVPPlayerInputController : NetworkBehaviour, INetworkRunnerCallbacks {
    /// <summary>
    /// The numeric values matter, because SetDefaultAction casts members to int and passes them to
    /// OfficerSkillManager.GetActiveSkill, so renumbering a member changes which skill is fetched.
    /// </summary>
    public enum ActionState {
        EZCheese = 0,
        Engage = 1,
        Disengage = 11,
        Assault = 21,
        HunkerDown = 31,
        Mitigate = 41,
        FocusFire = 51,
        FullRetreat = 61,
        SternRake = 71,
        Outmaneuver = 81,
        TacticalRetreat = 91,
        Overwatch = 101,
        Evasive = 111,
        FireAtWill = 121,
        TargetGuns = 131,
        HoldFire = 141,
        TargetDrive = 151,
        HeedlessBarrage = 161,
        GunsOverload = 171,
        ShieldTuning = 181,
        PartsSynthesis = 191,
        DriveOverclock = 201,
        ManaChanneling = 211,
        MixedPropellant = 221,
        EnchantHull = 231,
        PatchUp = 241,
        FuelOverload = 251,
        Unpacking = 261,
        YieldTheHelm = 271,
        NoCaptain = 272,
        NoNavigator = 273,
        NoGunner = 274,
        OnMyMark = 315,
        KeepWatch = 316,
    }

    /// <summary>
    /// Stays null until SetupAirshipPointer runs, and Update and GetPlayerAirship return early
    /// while it is null.
    /// </summary>
    private AirshipPointer currentPointer;

    [SerializeField] private ShipControllerCanvas shipControlCanvasPrefab;
    /// <summary>
    /// Created only on the peer with input authority; SetShipControlEnable and CancelManualControl
    /// null-check it, while the other members use it directly.
    /// </summary>
    private ShipControllerCanvas shipControlCanvas;

    /// <summary>
    /// Countdown in unscaled seconds; it starts at 0, so the first Update with a ship refreshes the
    /// speed material, and later refreshes come once per second.
    /// </summary>
    private float updateSpeedIndicatorInterval;

    /// <summary>
    /// Fusion-networked values; the input callbacks write them locally, and FixedUpdateNetwork
    /// overwrites the axes from the tick's network input.
    /// </summary>
    [Networked] private Vector3 targetDirection { get; set; }
    [Networked] private float forwardAxis { get; set; }
    [Networked] private float strafingAxis { get; set; }
    [Networked] private float turningAxis { get; set; }
    /// <summary>
    /// Not networked; it reaches other peers only through NetworkInputData.isFiringPressed.
    /// </summary>
    private bool isFiring;

    /// <summary>
    /// Last game mode seen; the display indicator is switched only when the scene's mode differs
    /// from this cache.
    /// </summary>
    AbstractGameModeController.GameMode cacheGameMode;

    /// <summary>
    /// Both are recomputed every frame in UpdateDirectionalMarker, and in BATTLE
    /// UpdateShipDirectionControl also recomputes autoRotation earlier in the same frame.
    /// </summary>
    bool autoDirection = false;
    bool autoRotation = false;
    /// <summary>
    /// Gates only the forward, strafing and turning handlers; it starts false, so axis input is
    /// ignored until SetShipControlEnable(true). Fire handlers check this.enabled instead.
    /// </summary>
    bool inputEnable;

    /// <summary>
    /// OnInput sends input only while this ship's network Object is non-null.
    /// </summary>
    private PVPAirship pvpAirship;

    // --Fusion NetworkBehaviour---
    public override void Spawned() {
        // Only the controlling player's peer gets the UI, the input subscriptions and the OnInput
        // callback.
        if( Object.HasInputAuthority ) {
            shipControlCanvas = Instantiate( shipControlCanvasPrefab, transform );
            shipControlCanvas.PlayerSelectionRingRect.gameObject.SetActive( false );
            // Inside this branch the argument is always true.
            shipControlCanvas.gameObject.SetActive( Object.HasInputAuthority );

            // Registering is what makes Fusion call OnInput on this peer.
            Runner.AddCallbacks( this );

            InputSystemManager.Inst.onFire += OnFire;
            InputSystemManager.Inst.onForward += OnForward;
            InputSystemManager.Inst.onStrafing += OnStrafing;
            InputSystemManager.Inst.onTurnDirection += OnTurnDirection;
            InputSystemManager.Inst.onQuickFire += OnQuickFire;
        }
    }

    /// <summary>
    /// Mirrors Spawned under the same condition, so the handlers are removed from the
    /// InputSystemManager singleton when this object despawns.
    /// </summary>
    public override void Despawned( NetworkRunner runner, bool hasState ) {
        if( Object.HasInputAuthority ) {
            InputSystemManager.Inst.onFire -= OnFire;
            InputSystemManager.Inst.onForward -= OnForward;
            InputSystemManager.Inst.onStrafing -= OnStrafing;
            InputSystemManager.Inst.onTurnDirection -= OnTurnDirection;
            InputSystemManager.Inst.onQuickFire -= OnQuickFire;

            runner.RemoveCallbacks( this );
        }
    }

    private void Update() {
        if( currentPointer == null ) {
            return;
        }

        Airship ship = currentPointer.GetShip();
        if( ship == null ) {
            return;
        }

        // Zeroes the axes and cancels the canvas control, but the rest of Update still runs with
        // those zero values.
        if( ship.IsShipDown() ) {
            strafingAxis = 0f;
            forwardAxis = 0f;
            turningAxis = 0f;
            shipControlCanvas.CancelControl();
        }

        // Any keyboard move or turn input takes control back from the mouse.
        if( shipControlCanvas.IsControlByMouse ) {
            //If press move/turning, force turn back to control by indicator
            if( forwardAxis != 0 || turningAxis != 0 ) {
                shipControlCanvas.IsControlByMouse = false;
            }
        }

        // Classic control sets the canvas turn and the ship's axis straight from turningAxis. The
        // other scheme integrates both axes over time: holding forwardAxis at 1 for one second at
        // 60 fps adds 60 × 1/60 = 1 to the forward speed. Unscaled time keeps this working when
        // the time scale is changed.
        if( InputSystemManager.Inst.IsClassicControl ) {
            if( !shipControlCanvas.IsControlByMouse ) {
                shipControlCanvas.SetTurnDirection( turningAxis );
                shipControlCanvas.UpdateForwardSpeed( forwardAxis * Time.unscaledDeltaTime );
                ship.StateController.SetCurrentAxis( turningAxis );
            }
        }
        else {
            shipControlCanvas.UpdateForwardSpeed( forwardAxis * Time.unscaledDeltaTime );
            shipControlCanvas.UpdateTurnDirection( turningAxis * Time.unscaledDeltaTime );
        }

        shipControlCanvas.UpdatePlayerPosition( ship.Position() );
        shipControlCanvas.UpdatePlayerArrowFacingDirection( ship.Rotation() );

        // The direction control runs first, so the markers read the state it has just written.
        UpdateShipDirectionControl( ship );
        UpdateDirectionalMarker( ship );

        updateSpeedIndicatorInterval -= Time.unscaledDeltaTime;
        if( updateSpeedIndicatorInterval <= 0 ) {
            updateSpeedIndicatorInterval = 1f;

            float speedRatio = ship.MovementSystem.GetCurrentForwardSpeedRatio();
            shipControlCanvas.SetSpeedMaterialParameters( -1f, speedRatio );
        }
    }


    /// <summary>
    /// Chooses what the canvas shows for each game mode: an autopilot destination, the player's own
    /// direction, or a rotation marker.
    /// </summary>
    private void UpdateDirectionalMarker( Airship ship ) {
        if( cacheGameMode != SceneController.Inst.GetCurrentGameMode() ) {
            cacheGameMode = SceneController.Inst.GetCurrentGameMode();
            shipControlCanvas.SwitchModeDisplayGUIIndicator( cacheGameMode );
        }

        switch( cacheGameMode ) {
            case AbstractGameModeController.GameMode.TRAVEL:
                // In TRAVEL a zero manual direction means autopilot. The destination marker is
                // shown only when a WorldCoords destination exists; otherwise the directional
                // display is hidden.
                if( ship.StateController.GetManualDirection() == Vector3.zero ) {
                    if( ship.StateController.GetDestinationPos() is WorldCoords dest ) {
                        Vector3 scenePos = WorldOriginManager.GetScenePosFromWorldCoords( dest );
                        shipControlCanvas.SetAutoPilotDestination( scenePos );
                        shipControlCanvas.SetDirectionalEnable( true );
                        shipControlCanvas.SetControlModeAndUpdateSpeedMaterial( true );
                    }
                    else {
                        shipControlCanvas.SetControlModeAndUpdateSpeedMaterial( false );
                        shipControlCanvas.SetDirectionalEnable( false );
                    }
                    return;
                }
                else {
                    shipControlCanvas.SetStrafingValue( strafingAxis );
                    shipControlCanvas.UpdateDirectionToCurrentDirection();
                    shipControlCanvas.SetDirectionalEnable( true );
                    shipControlCanvas.SetControlModeAndUpdateSpeedMaterial( false );
                }
                break;
            case AbstractGameModeController.GameMode.BATTLE:
            case AbstractGameModeController.GameMode.PVP:
            case AbstractGameModeController.GameMode.TUTORIAL_COMBAT:
            case AbstractGameModeController.GameMode.MAINMENU:
            case AbstractGameModeController.GameMode.PVPMenu:
            case AbstractGameModeController.GameMode.TRAVELEDITOR:
                var manualMode = ship.StateController.GetManualControlMode();

                //Controlling by battle AI, but give player control of directions
                autoDirection = !manualMode.HasFlag( PluggableAI.ManualControlModes.Direction ) ||
                                !ship.StateController.HasFlag( PluggableAI.BattleOfficerActiveStates.Navigator );
                autoRotation = !manualMode.HasFlag( PluggableAI.ManualControlModes.Turning );

                bool playerManualControl = ship.StateController.GetManualDirection() != Vector3.zero;

                if( autoDirection ) {
                    // If no destination exists here, the canvas is left as it was for this frame.
                    if( ship.StateController.GetDestinationPos() is WorldCoords dest ) {
                        Vector3 scenePos = WorldOriginManager.GetScenePosFromWorldCoords( dest );
                        shipControlCanvas.SetAutoPilotDestination( scenePos );
                        shipControlCanvas.SetControlModeAndUpdateSpeedMaterial( autoDirection );
                        shipControlCanvas.SetDirectionalEnable( true );
                    }
                }
                else {
                    shipControlCanvas.SetStrafingValue( strafingAxis );
                    shipControlCanvas.SetDirectionalEnable( playerManualControl );
                    shipControlCanvas.SetControlModeAndUpdateSpeedMaterial( false );
                    shipControlCanvas.UpdateDirectionToCurrentDirection();
                }

                if( autoRotation ) {

                    //Update rotation marker
                    Vector3 targetDir = ship.StateController.GetTargetRotation() * Vector3.forward;
                    // With Vector3.up as the forward axis and the heading as the up axis, the
                    // marker lies flat, with its top pointing along the AI's target heading.
                    Quaternion resultRotQuat = Quaternion.LookRotation( Vector3.up, targetDir );
                    shipControlCanvas.SetAutoPlaneRotation( resultRotQuat );

                    if( !autoDirection ) {
                        shipControlCanvas.UpdateDirectionToCurrentDirection();
                    }
                }
                else {
                    if( !playerManualControl ) {
                        // When the player is not steering, the marker follows the ship's actual
                        // facing instead.
                        Quaternion planeRotation = Quaternion.LookRotation( Vector3.up, ship.transform.forward );

                        shipControlCanvas.SetAutoPlaneRotation( planeRotation );
                    }
                    else {
                        shipControlCanvas.UpdateRotationToCurrentDirection();
                    }
                }

                break;
            // Any other mode leaves the markers unchanged.
            default:
                break;
        }
    }

    private void UpdateShipDirectionControl( Airship ship ) {
        // Written every frame from the canvas, so the canvas is the source of the networked
        // direction.
        targetDirection = shipControlCanvas.GetTargetDirection();
        ship.StateController.SetCurrentManualDirection( targetDirection );

        // A zero direction in the non-classic scheme stops the sails, and only strafing still
        // applies.
        if( targetDirection == Vector3.zero && !InputSystemManager.Inst.IsClassicControl ) {
            // This is for battle AI, to stop sails and control port starboard
            ship.StateController.SetCurrentAcceleration( 0 );
            ship.StateController.SetCurrentPortStarboard( strafingAxis );

            return;
        }

        // Converts the world-space target into ship-local space and scales it by the canvas
        // acceleration ratio. For a unit target exactly to the ship's right with a ratio of 0.5,
        // the result is (0.5, 0, 0): port-starboard gets 0.5 and acceleration gets 0.
        Vector3 localizedDestination = ship.transform.InverseTransformDirection( targetDirection );
        localizedDestination *= shipControlCanvas.GetAccelRatio();


        // Only BATTLE uses the local vector; PVP and every other mode take the else branch below.
        if( SceneController.Inst.GetCurrentGameMode() == AbstractGameModeController.GameMode.BATTLE ) {
            //This is for Battle Mode, when player can control direction without control rotation
            var manulControlModes = ship.StateController.GetManualControlMode();

            autoRotation = !manulControlModes.HasFlag( PluggableAI.ManualControlModes.Turning );

            if( autoRotation ) {
                ship.StateController.SetCurrentPortStarboard( localizedDestination.x );
                ship.StateController.SetCurrentAcceleration( localizedDestination.z );
            }
            else {
                ship.StateController.SetCurrentAcceleration( shipControlCanvas.GetAccelRatio() );
                ship.StateController.SetCurrentPortStarboard( strafingAxis );
            }
        }
        else {
            ship.StateController.SetCurrentAcceleration( shipControlCanvas.GetAccelRatio() );
            ship.StateController.SetCurrentPortStarboard( strafingAxis );
        }
    }

    /// <summary>
    /// Disabling also zeroes the axes and cancels any canvas control before hiding the canvas.
    /// </summary>
    public void SetShipControlEnable( bool isEnable ) {
        inputEnable = isEnable;

        if( !isEnable ) {
            CancelManualControl();
        }

        if( shipControlCanvas != null ) {
            shipControlCanvas.gameObject.SetActive( isEnable );
        }
    }

    public void CancelManualControl() {
        // The chained assignment sets all three networked axes to 0.
        strafingAxis = forwardAxis = turningAxis = 0;

        if( shipControlCanvas != null ) {
            shipControlCanvas.CancelControl();
        }
    }

    /// <summary>
    /// Manual control means the canvas currently holds a non-zero target direction.
    /// </summary>
    public bool IsManualControl() {
        return shipControlCanvas.GetTargetDirection() != Vector3.zero;
    }

    /// <summary>
    /// Enabling the component lets Update run; shipControlCanvas must already exist from Spawned.
    /// </summary>
    public void SetupAirshipPointer( AirshipPointer airship ) {
        this.enabled = true;
        currentPointer = airship;

        shipControlCanvas.Init( currentPointer );
    }

    public void SetupPVPAirship( PVPAirship pvp ) {
        this.pvpAirship = pvp;
    }

    public Airship GetPlayerAirship() {
        if( currentPointer == null ) {
            return null;
        }

        return currentPointer.GetShip();
    }

    /// <summary>
    /// Replaces the ship's state with a new State named PlayerOfficerStates. It then activates
    /// active skills 1, YieldTheHelm and OnMyMark, each with the second argument false. Requires a
    /// pointer that resolves to a ship.
    /// </summary>
    public void SetDefaultAction() {
        var playerState = new PluggableAI.State();

        playerState.name = "PlayerOfficerStates";
        currentPointer.GetShip().StateController.SetCurrentState( playerState );

        OfficerSkillSystem skillSys = currentPointer.GetShip().OfficerSkillSystem;
        skillSys.ActivateSkill( OfficerSkillManager.Inst.GetActiveSkill( 1 ), false );
        skillSys.ActivateSkill( OfficerSkillManager.Inst.GetActiveSkill( (int)ActionState.YieldTheHelm ), false );
        skillSys.ActivateSkill( OfficerSkillManager.Inst.GetActiveSkill( (int)ActionState.OnMyMark ), false );
    }

    public bool IsMouseControl() {
        return shipControlCanvas.IsControlByMouse;
    }

    /// <summary>
    /// Gated by this.enabled rather than inputEnable, so firing still works while ship control is
    /// disabled.
    /// </summary>
    private void OnFire( InputValue value ) {
        if( !this.enabled ) {
            return;
        }

        isFiring = value.isPressed;
    }

    private void OnForward( InputValue value ) {
        if( !inputEnable ) {
            return;
        }
        // Reading the float writes the networked property directly; the next FixedUpdateNetwork
        // with input replaces it.
        forwardAxis = value.Get<float>();
    }

    private void OnStrafing( InputValue value ) {
        if( !inputEnable ) {
            return;
        }
        strafingAxis = value.Get<float>();
    }

    private void OnTurnDirection( InputValue value ) {
        if( !inputEnable ) {
            return;
        }
        turningAxis = value.Get<float>();
    }

    /// <summary>
    /// Quick fire bypasses the network input and goes straight to the local ship's StateController.
    /// </summary>
    private void OnQuickFire( InputValue value, OrientationTypes types ) {
        if( !this.enabled ) {
            return;
        }
        Airship ship = GetPlayerAirship();
        if( ship == null ) {
            return;
        }

        ship.StateController.SetQuickFiring( types, value.isPressed );
    }

    /// <summary>
    /// GetInput returns true only when this tick has input for this object, so without input the
    /// axes keep their previous values.
    /// </summary>
    public override void FixedUpdateNetwork() {
        // Get Input From Network
        if( GetInput( out NetworkInputData data ) ) {
            // Process Data
            forwardAxis = data.forwardAxis;
            strafingAxis = data.strafingAxis;
            turningAxis = data.turningAxis;
            
            isFiring = data.isFiringPressed;
            Airship airship = GetPlayerAirship();
            if(airship == null) {
                return;
            }
            // Firing is applied only when the pointer resolves to a ship; the axes have already
            // been copied either way.
            airship.StateController.SetFiringPressed(isFiring);
        }
    }

    /// <summary>
    /// Called by Fusion each tick on this peer. Input is set only after SetupAirshipPointer and
    /// while the PVP ship's network Object exists; otherwise nothing is set for this tick.
    /// </summary>
    public void OnInput( NetworkRunner runner, NetworkInput input ) {
        if( this.currentPointer != null ) {
            if( pvpAirship.Object != null ) {
                var framworkInput = new NetworkInputData();

                framworkInput.manualDirection = targetDirection;
                // The acceleration is read from the canvas at send time rather than from a
                // networked field.
                framworkInput.acceleration = shipControlCanvas.GetAccelRatio();
                framworkInput.forwardAxis = forwardAxis;
                framworkInput.strafingAxis = strafingAxis;
                framworkInput.turningAxis = turningAxis;
                framworkInput.isFiringPressed = isFiring;

                input.Set( framworkInput );
            }

        }
    }

    #region Not Implmeneted: Fusion: INetworkRunnerCallbacks
    /// <summary>
    /// Empty bodies that exist only to satisfy INetworkRunnerCallbacks, so these events do nothing
    /// here.
    /// </summary>
    public void OnInputMissing( NetworkRunner runner, PlayerRef player, NetworkInput input ) { }
    public void OnShutdown( NetworkRunner runner, ShutdownReason shutdownReason ) { }
    public void OnPlayerJoined( NetworkRunner runner, PlayerRef player ) { }
    public void OnPlayerLeft( NetworkRunner runner, PlayerRef player ) { }
    public void OnConnectedToServer( NetworkRunner runner ) { }
    public void OnDisconnectedFromServer( NetworkRunner runner ) { }
    public void OnConnectRequest( NetworkRunner runner, NetworkRunnerCallbackArgs.ConnectRequest request, byte[] token ) { }
    public void OnConnectFailed( NetworkRunner runner, NetAddress remoteAddress, NetConnectFailedReason reason ) { }
    public void OnUserSimulationMessage( NetworkRunner runner, SimulationMessagePtr message ) { }
    public void OnSessionListUpdated( NetworkRunner runner, List<SessionInfo> sessionList ) { }
    public void OnCustomAuthenticationResponse( NetworkRunner runner, Dictionary<string, object> data ) { }
    public void OnHostMigration( NetworkRunner runner, HostMigrationToken hostMigrationToken ) { }
    public void OnReliableDataReceived( NetworkRunner runner, PlayerRef player, ArraySegment<byte> data ) { }
    public void OnSceneLoadDone( NetworkRunner runner ) { }
    public void OnSceneLoadStart( NetworkRunner runner ) { }
    #endregion
}
