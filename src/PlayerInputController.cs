/*
 * Turns the player's input-system events into stored axis values and, each frame, feeds them
 * through a ship control canvas into the controlled airship's state controller. The input
 * callbacks subscribed in Start only record the latest forward, strafing and turning axes, or set
 * firing flags directly. Update then pushes those axes into the canvas and reads the canvas's
 * target direction and acceleration ratio back to drive the ship. Which display and steering path
 * runs depends on the current game mode, cached and compared every frame, and on the ship's manual
 * control flags. SetupAirshipPointer has to run before Update or the handlers touch
 * currentPointer, while SetShipControlEnable gates the movement axes and the canvas's visibility.
 */
using PluggableAI;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class PlayerInputController : MonoBehaviour
{
    #region Fields

    /// <summary>
    /// The values are explicit and not contiguous; the numbers 1, 271 and 315 passed as skill ids
    /// in SetDefaultAction are the same numbers as Engage, YieldTheHelm and OnMyMark.
    /// </summary>
    public enum ActionState
    {
        EZCheese = 0,
        Engage = 1,
        Disengage = 11,

        FullAssault = 21,
        FullEvasion = 31,
        EvasiveAssault = 41,

        FocusFire = 51,
        FullRetreat = 61,
        SternRake = 71,

        Outmaneuver = 81,
        Retreat = 91,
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
        Boarding = 337,
        Regroup = 388,

        EscortEvasion = 1317
    }

    #endregion

    #region Attributes

    #region Private

    /// <summary>
    /// Assigned in SetupAirshipPointer; every per-frame and input path gets the ship through it,
    /// and most of them null-check the ship it returns before using it.
    /// </summary>
    private AirshipPointer currentPointer;

    [SerializeField]
    private ShipControllerCanvas shipControlCanvasPrefab;
    /// <summary>
    /// Runtime instance created in Awake as a child of this object; Update and the direction
    /// methods read its state back, such as IsControlByMouse, the target direction and the
    /// acceleration ratio.
    /// </summary>
    private ShipControllerCanvas shipControlCanvas;

    /// <summary>
    /// Countdown in unscaled seconds; it starts at zero, so the first Update refreshes the speed
    /// indicator, and then it resets to one second.
    /// </summary>
    private float updateSpeedIndicatorInterval;

    /// <summary>
    /// Latest axis values from the input callbacks, held until the next event arrives;
    /// CancelManualControl zeroes all three.
    /// </summary>
    private float forwardAxis;
    private float strafingAxis;
    private float turningAxis;

    /// <summary>
    /// Last seen game mode, compared every frame so that the canvas mode indicator is switched only
    /// when the mode actually changes.
    /// </summary>
    private AbstractGameModeController.GameMode cacheGameMode;

    /// <summary>
    /// Recomputed from the ship's manual control flags in battle-like modes; true means the
    /// destination drives the canvas marker rather than the player's input.
    /// </summary>
    private bool autoDirection;

    private bool autoRotation;

    /// <summary>
    /// Gates the forward, strafing and turning handlers and the canvas visibility; it starts false,
    /// so the canvas is created hidden.
    /// </summary>
    private bool inputEnable = false;

    private TravelController travelController;

    #endregion Private

    #region Protected



    #endregion Protected

    #endregion Attributes

    #region Properties

    #region Public

    /// <summary>
    /// Read in OnForward: when false, a positive forward axis is clamped to zero.
    /// </summary>
    private bool isAllowForward = true;
    public bool IsAllowBackward
    {
        get { return isAllowBackward; }
        set { isAllowBackward = value; }
    }

    /// <summary>
    /// Read in OnForward: when false, a negative forward axis is clamped to zero.
    /// </summary>
    private bool isAllowBackward = true;
    public bool IsAllowForward
    {
        get { return isAllowForward; }
        set { isAllowForward = value; }
    }

    #endregion Public

    #region Protected



    #endregion Protected

    #endregion Properties

    #region MonoBehaviours

    #region Main Methods

    private void Awake()
    {
        // The canvas is only created here, so SetShipControlEnable and CancelManualControl
        // null-check it in case they run before Awake.
        shipControlCanvas = Instantiate(shipControlCanvasPrefab, transform);
        shipControlCanvas.Init(PlayerManager.Inst.Airship.GetPlayerShipPointer());
        shipControlCanvas.gameObject.SetActive(inputEnable);
    }

    private void Start()
    {
        // These subscriptions are mirrored one for one in OnDestroy.
        InputSystemManager.Inst.onFire += OnFire;
        InputSystemManager.Inst.onForward += OnForward;
        InputSystemManager.Inst.onStrafing += OnStrafing;
        InputSystemManager.Inst.onTurnDirection += OnTurnDirection;
        InputSystemManager.Inst.onQuickFire += OnQuickFire;

        if (travelController == null)
        {
            travelController = SceneController.Inst.GetGameController<TravelController>();
        }
    }

    private void OnDestroy()
    {
        InputSystemManager.Inst.onFire -= OnFire;
        InputSystemManager.Inst.onForward -= OnForward;
        InputSystemManager.Inst.onStrafing -= OnStrafing;
        InputSystemManager.Inst.onTurnDirection -= OnTurnDirection;
        InputSystemManager.Inst.onQuickFire -= OnQuickFire;
    }

    /// <summary>
    /// Order matters: axes are pushed into the canvas first, then UpdateShipDirectionControl reads
    /// the canvas's resulting target direction into the ship, and only then is the marker display
    /// refreshed.
    /// </summary>
    private void Update()
    {
        Airship currentAirship = currentPointer.GetShip();
        if (currentAirship == null)
        {
            return;
        }

        if (shipControlCanvas.IsControlByMouse)
        {
            // Any nonzero forward or turning input takes control back from the mouse; strafing
            // alone does not.
            if (forwardAxis != 0 || turningAxis != 0)
            {
                shipControlCanvas.IsControlByMouse = false;
            }
        }

        // Classic control sets the turn direction and the ship's turning axis directly and skips
        // canvas updates while the mouse is in control. Otherwise both axes are integrated over
        // unscaled time, so they keep working when time is paused; for example, forward axis 1 at
        // 60 fps adds about 0.0167 per frame.
        if (InputSystemManager.Inst.IsClassicControl)
        {
            if (!shipControlCanvas.IsControlByMouse)
            {
                shipControlCanvas.SetTurnDirection(turningAxis);
                if (shipControlCanvas.IsAutoPilotMode && !WorldMap.IsPauseOrCancelVoyage)
                {
                    shipControlCanvas.UpdateForwardSpeed(forwardAxis * Time.unscaledDeltaTime);
                }
                else
                {
                    shipControlCanvas.UpdateForwardSpeed(forwardAxis * Time.unscaledDeltaTime);
                }

                currentAirship.StateController.SetCurrentAxis(turningAxis);
            }
        }
        else
        {
            shipControlCanvas.UpdateForwardSpeed(forwardAxis * Time.unscaledDeltaTime);
            shipControlCanvas.UpdateTurnDirection(turningAxis * Time.unscaledDeltaTime);
        }

        shipControlCanvas.UpdatePlayerPosition(currentAirship.Position());
        shipControlCanvas.UpdatePlayerArrowFacingDirection(currentAirship.Rotation());

        UpdateShipDirectionControl(currentAirship);
        UpdateDirectionalMarker(currentAirship);

        updateSpeedIndicatorInterval -= Time.unscaledDeltaTime;
        if (updateSpeedIndicatorInterval <= 0)
        {
            updateSpeedIndicatorInterval = 1f;
            float currentForwardRatio = currentAirship.MovementSystem.GetCurrentForwardSpeedRatio();
            // The speed material is refreshed only while the player airship's cruising process is
            // not allowed, and that check uses the player manager's airship rather than
            // currentAirship.
            if(!PlayerManager.Inst.Airship.CruisingProcesser.AllowCruisingProcess)
            {
                shipControlCanvas.SetSpeedMaterialParameters(-1, currentForwardRatio, true);
            }
        }
    }

    private void UpdateDirectionalMarker(Airship ship)
    {
        #region Mode
        // The mode is re-read every frame, but the indicator switch runs only once per change.
        if (cacheGameMode != SceneController.Inst.GetCurrentGameMode())
        {
            cacheGameMode = SceneController.Inst.GetCurrentGameMode();
            shipControlCanvas.SwitchModeDisplayGUIIndicator(cacheGameMode);
        }

        if(cacheGameMode == AbstractGameModeController.GameMode.TRAVEL) // use ' cacheGameMode == AbstractGameModeController.GameMode.TRAVEL ' cause if check mode == editor mode && travelController = null => error
        {
                /*The shipControlCanvas.SetControlModeAndUpdateSpeedMaterial(bool) function uses this value to
                switch the mini-map arrow's current mode between manually controlled mode (false) and AI controlled mode (true).*/
            
            if (ship.StateController.GetManualDirection() == Vector3.zero)
            {
                // GetDestinationPos returns a nullable position. With no destination, or while the
                // voyage is paused or cancelled, the marker is hidden and the arrow is put in
                // manual mode.
                if(ship.StateController.GetDestinationPos() != null)
                {
                    if (WorldMap.IsPauseOrCancelVoyage)
                    {
                        shipControlCanvas.SetControlModeAndUpdateSpeedMaterial(false);
                        shipControlCanvas.SetDirectionalEnable(false);
                    } else {
                        // The destination is stored in world coordinates and converted to a scene
                        // position before the canvas uses it.
                        var destinationPosition = WorldOriginManager.GetScenePosFromWorldCoords(ship.StateController.GetDestinationPos().Value);
                        shipControlCanvas.SetAutoPilotDestination(destinationPosition);
                        shipControlCanvas.SetDirectionalEnable(true);
                        shipControlCanvas.SetControlModeAndUpdateSpeedMaterial(true);
                    }
                }
                else
                {
                    shipControlCanvas.SetControlModeAndUpdateSpeedMaterial(false);
                    shipControlCanvas.SetDirectionalEnable(false);
                }
            }
            else
            {
                // A nonzero manual direction means the player is steering, so the marker follows
                // the current direction in manual mode.
                shipControlCanvas.SetStrafingValue(strafingAxis);
                shipControlCanvas.UpdateDirectionToCurrentDirection();
                shipControlCanvas.SetDirectionalEnable(true);
                shipControlCanvas.SetControlModeAndUpdateSpeedMaterial(false);
            }
        } else if (cacheGameMode == AbstractGameModeController.GameMode.BATTLE
            || cacheGameMode == AbstractGameModeController.GameMode.PVP
            || cacheGameMode == AbstractGameModeController.GameMode.TUTORIAL_COMBAT) {
            //Cached manual mode flags => used to determine which type of control schemes to be used.
            ManualControlModes manualMode = ship.StateController.GetManualControlMode();
            // Direction counts as automatic unless both the Direction flag is set and the
            // Navigator state is active; Direction set without Navigator still gives true.
            autoDirection = !manualMode.HasFlag(ManualControlModes.Direction) || !ship.StateController.HasFlag(BattleOfficerActiveStates.Navigator);
            autoRotation = !manualMode.HasFlag(ManualControlModes.Turning);
            bool hasManualMove = ship.StateController.GetManualDirection() != Vector3.zero;

            // With autoDirection but no destination, the canvas keeps whatever it showed last
            // frame.
            if (autoDirection)
            {
                if(ship.StateController.GetDestinationPos().HasValue)
                {
                    var destinationPosition = WorldOriginManager.GetScenePosFromWorldCoords(ship.StateController.GetDestinationPos().Value);
                    shipControlCanvas.SetAutoPilotDestination(destinationPosition);
                    shipControlCanvas.SetControlModeAndUpdateSpeedMaterial(autoDirection);
                    shipControlCanvas.SetDirectionalEnable(true);
                }
            }
            else
            {
                shipControlCanvas.SetStrafingValue(strafingAxis);
                shipControlCanvas.SetDirectionalEnable(hasManualMove);
                shipControlCanvas.SetControlModeAndUpdateSpeedMaterial(false);
                shipControlCanvas.UpdateDirectionToCurrentDirection();
            }

            // LookRotation(Vector3.up, desireDir) faces world up and uses the target heading as
            // the up hint, which turns a horizontal heading into a rotation for a plane that faces
            // up.
            if (autoRotation)
            {
                Vector3 desireDir = ship.StateController.GetTargetRotation() * Vector3.forward;
                Quaternion rotation = Quaternion.LookRotation(Vector3.up, desireDir);
                shipControlCanvas.SetAutoPlaneRotation(rotation);
                if (!autoDirection)
                {
                    shipControlCanvas.UpdateDirectionToCurrentDirection();
                }
            }
            else if(!hasManualMove)
            {
                // Manual turning with no manual movement shows the ship's actual facing.
                shipControlCanvas.SetAutoPlaneRotation(Quaternion.LookRotation(Vector3.up, ship.transform.forward)); 
            }
            else
            {
                shipControlCanvas.UpdateRotationToCurrentDirection();
            }
        }
        #endregion
    }

    /// <summary>
    /// The canvas target direction is written into the ship every frame, including zero, and a zero
    /// manual direction is what the marker logic treats as no steering.
    /// </summary>
    private void UpdateShipDirectionControl(Airship ship)
    {
        var targetDirection = shipControlCanvas.GetTargetDirection();
        ship.StateController.SetCurrentManualDirection(targetDirection);
        // A zero target outside classic control means no steering, so acceleration is zeroed and
        // only the strafing axis passes through.
        if (targetDirection == Vector3.zero && !InputSystemManager.Inst.IsClassicControl)
        {
            ship.StateController.SetCurrentAcceleration(0);
            ship.StateController.SetCurrentPortStarboard(strafingAxis);
            return;
        }

        // Converts the world-space target into ship-local axes scaled by the acceleration ratio.
        // For example, a target straight to the ship's right with ratio 0.5 gives x 0.5 and z 0.
        Vector3 airshipSpaceTargetDirection = ship.transform.InverseTransformDirection(targetDirection);
        airshipSpaceTargetDirection *= shipControlCanvas.GetAccelRatio();

        // Only BATTLE splits the local vector into port/starboard and acceleration, and only when
        // turning is automatic; other modes pass the ratio and the strafing axis through
        // unchanged.
        if (cacheGameMode == AbstractGameModeController.GameMode.BATTLE)
        {
            ManualControlModes manualMode = ship.StateController.GetManualControlMode();
            autoRotation = !manualMode.HasFlag(ManualControlModes.Turning);
            if (autoRotation)
            {
                ship.StateController.SetCurrentPortStarboard(airshipSpaceTargetDirection.x);
                ship.StateController.SetCurrentAcceleration(airshipSpaceTargetDirection.z);
            }
            else
            {
                ship.StateController.SetCurrentAcceleration(shipControlCanvas.GetAccelRatio());
                ship.StateController.SetCurrentPortStarboard(strafingAxis);
            }
        }
        else
        {
            ship.StateController.SetCurrentAcceleration(shipControlCanvas.GetAccelRatio());
            ship.StateController.SetCurrentPortStarboard(strafingAxis);
        }
    }

    #endregion Main Methods

    #endregion MonoBehaviours

    #region Main Methods

    /// <summary>
    /// Disabling also clears the axes and cancels canvas control, so stale input cannot keep moving
    /// the ship once control is enabled again.
    /// </summary>
    public void SetShipControlEnable(bool isEnable)
    {
        inputEnable = isEnable;
        if (!isEnable)
        {
            CancelManualControl();
        }

        if (shipControlCanvas != null)
        {
            shipControlCanvas.gameObject.SetActive(isEnable);
        }
    }

    public void CancelManualControl()
    {
        forwardAxis = strafingAxis = turningAxis = 0;
        if (shipControlCanvas != null)
        {
            shipControlCanvas.CancelControl();
        }
    }

    public bool IsManualControl()
    {
        // True whenever the canvas reports any nonzero target direction.
        return shipControlCanvas.GetTargetDirection() != Vector3.zero;
    }

    public void SetupAirshipPointer(AirshipPointer airship)
    {
        // This also re-enables the component, which Update, OnFire and OnQuickFire depend on.
        enabled = true;
        currentPointer = airship;
    }

    public Airship GetPlayerAirship()
    {
        return currentPointer.GetShip();
    }

    public void SetDefaultAction()
    {
        // Gives the ship a fresh, empty runtime State and activates three skills by id on its
        // officer skill system.
        PluggableAI.State playerStates = ScriptableObject.CreateInstance<PluggableAI.State>();
        playerStates.name = "PlayerOfficerStates";
        currentPointer.GetShip().StateController.SetCurrentState(playerStates);

        OfficerSkillSystem skillSystem = currentPointer.GetShip().OfficerSkillSystem;

        skillSystem.ActivateSkill(OfficerSkillManager.Inst.GetActiveSkill(1), false);
        skillSystem.ActivateSkill(OfficerSkillManager.Inst.GetActiveSkill(271), false);
        skillSystem.ActivateSkill(OfficerSkillManager.Inst.GetActiveSkill(315), false);
    }

    public bool IsMouseControl()
    {
        return shipControlCanvas.IsControlByMouse;
    }

    #endregion Main Methods

    #region Input

    void OnFire(InputValue value)
    {
        // The firing handlers check the component's enabled flag, not inputEnable, so firing still
        // works while ship control is disabled.
        if (!enabled)
        {
            return;
        }

        Airship currentAirship = currentPointer.GetShip();
        if (currentAirship == null)
        {
            return;
        }
        currentAirship.StateController.SetFiringPressed(value.isPressed);
    }

    void OnForward(InputValue value)
    {
        if (!inputEnable)
        {
            return;
        }

        Airship currentAirship = currentPointer.GetShip();
        var inputAxis = value.Get<float>();

        // In autopilot, pressing forward stores the ship's current forward speed ratio instead of
        // the raw input; a null ship drops the event.
        if (shipControlCanvas.IsAutoPilotMode && inputAxis > 0)
        {
            if (currentAirship == null)
            {
                return;
            }
            forwardAxis = currentAirship.MovementSystem.GetCurrentForwardSpeedRatio();
        }
        else
        {
            forwardAxis = inputAxis;
        }

        if ((!isAllowBackward && forwardAxis < 0) || (!isAllowForward && forwardAxis > 0))
        {
            forwardAxis = 0;
        }
    }

    void OnStrafing(InputValue value)
    {
        if (!inputEnable)
        {
            return;
        }

        var inputAxis = value.Get<float>();
        strafingAxis = inputAxis;
    }

    void OnTurnDirection(InputValue value)
    {
        if (!inputEnable)
        {
            return;
        }

        var inputAxis = value.Get<float>();
        turningAxis = inputAxis;
    }

    void OnQuickFire(InputValue value, OrientationTypes types)
    {
        if (!enabled)
        {
            return;
        }

        Airship currentAirship = currentPointer.GetShip();
        if (currentAirship == null)
        {
            return;
        }

        // The orientation type is passed through, so each quick-fire direction is pressed and
        // released independently.
        currentAirship.StateController.SetQuickFiring(types, value.isPressed);
    }

    #endregion Input
}
