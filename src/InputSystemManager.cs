/*
 * Routes player input from one InputActionAsset to the rest of the game. A singleton turns named
 * action maps on and off, and handler methods receive an InputValue for each action. Most handlers
 * drop input while the debug console is open, or check the current game mode or a held
 * Shift/Ctrl/Alt. They then either call a game system directly or raise a public UnityAction field
 * that other components subscribe to. Each managed map's state is the AND of one global switch and
 * its own switch, and UpdateInputState recomputes it whenever either changes. Start must look up
 * the maps before any switch setter runs, because those setters re-apply every managed map.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.UI;
using UnityEngine.Events;

public class InputSystemManager : MonoBehaviour
{
    /// <summary>
    /// These names must match the action map names in airshipInputAction. FindActionMap returns
    /// null for a name it doesn't find, and the later Enable or Disable calls on that map would
    /// then fail.
    /// </summary>
    const string SHIP_ACTIONMAP = "ShipControl";
    const string OFFICERS_ACTIONMAP = "OfficersControl";
    const string WEAPONS_ACTIONMAP = "WeaponsControl";
    const string GENARAL_ACTIONMAP = "GeneralControl";
    const string MENU_NAVIGATION_ACTIONMAP = "UI";
    const string CAMERA_ACTIONMAP = "CameraControl";
    const string DEBUG_CONSOLE_ACTIONMAP = "DebugConsole";
    const string QUICK_CHEAT_ACTIONMAP = "QuickCheat";
    const string SHIPYARD_ACTIONMAP = "ShipyardControl";
    /// <summary>
    /// Set in Awake; if more than one instance wakes, the last one assigned wins.
    /// </summary>
    public static InputSystemManager Inst;

    /// <summary>
    /// Source of every action map looked up in Start, so it must be assigned before Start runs.
    /// </summary>
    public InputActionAsset airshipInputAction;
    /// <summary>
    /// Used only by MappingCurrentInputMapToNavigateUI, which rebinds its move action.
    /// </summary>
    public InputSystemUIInputModule inputSystemUIInputModule;

    //ship control
    public UnityAction<InputValue> onFire;
    /// <summary>
    /// Subscribers receive the raw InputValue, but OnForward, OnStrafing and OnTurnDirection
    /// withhold nonzero values while a modifier key is held.
    /// </summary>
    public UnityAction<InputValue> onForward;
    public UnityAction<InputValue> onStrafing;
    public UnityAction<InputValue> onTurnDirection;

    //menu control
    public UnityAction<InputValue> onNavigate;

    //officer skill control
    public UnityAction<int> onOfficerSkillSelection;
    /// <summary>
    /// Forwarded on every message, press and release alike, unless the debug console is open.
    /// </summary>
    public UnityAction<InputValue> onActivateSkill;

    //weapon control
    public UnityAction<InputValue, OrientationTypes> onQuickFire;
    /// <summary>
    /// Receives a zero-based index from 0 to 4, sent by OnSetPresetOne through OnSetPresetFive.
    /// </summary>
    public UnityAction<int> onSetPreset;
    /// <summary>
    /// The Hashtable holds the keys isPressed, isReleased and cacheMousePos (a Vector2), built in
    /// OnStopCruising.
    /// </summary>
    public UnityAction<Hashtable> onStopCruising;
    public UnityAction<InputValue> onCruiseTowards;

    //general control
    public UnityAction onClose;
    /// <summary>
    /// onClose and onQuickInteraction fire only on press.
    /// </summary>
    public UnityAction onQuickInteraction;

    //shipyard control
    public UnityAction<InputValue> onRemoveShipPart;
    public UnityAction<InputValue> onPanning;
    public UnityAction<InputValue> onZoomAirframe;
    public UnityAction<InputValue> onRotatePart;
 
     /// <summary>
     /// Camera events are forwarded unfiltered apart from the debug console check.
     /// </summary>
     public UnityAction<InputValue> onOrbitCamera;
     public UnityAction<InputValue> onDolly;
     public UnityAction<InputValue> onSwitchTarget;
     public UnityAction<InputValue> onPedestral;
    
    public UnityAction<InputValue> onMapPanning;
    
    /// <summary>
    /// These fire on press and are not blocked by the debug console.
    /// </summary>
    public UnityAction onAdvanceImmersive;
    public UnityAction onAdvanceDramatic;
    
    // modal
    public UnityAction onNavigateInputFieldForward;
    
    /// <summary>
    /// Per-map switches. A map is enabled only when its switch and globalInputEnable are both true.
    /// Start turns the general and camera switches off.
    /// </summary>
    private bool internalShipControlEnable = true;
    private bool internalOfficersControlEnable = true;
    private bool internalGeneralControlEnable = true;
    private bool internalWeaponsControlEnable = true;
    private bool internalDebugConsoleControlEnable = true;
    private bool internalCameraControlEnable = true;
    private bool internalShipyardControlEnable = true;
    /// <summary>
    /// True means classic control, set from the Control-Type preference through SetInputType.
    /// </summary>
    private bool isClassicControl = false;

    private InputActionMap shipControlMap;
    private InputActionMap officersControlMap;
    private InputActionMap weaponsControlMap;
    private InputActionMap generalControlMap;
    private InputActionMap uiControlMap;
    private InputActionMap cameraControlMap;
    private InputActionMap debugConsoleControlMap;
    private InputActionMap quickCheatMap;
    private InputActionMap shipyardControlMap;

    /// <summary>
    /// Master switch ANDed into every managed map's state in UpdateInputState; Start sets it to
    /// true.
    /// </summary>
    private bool globalInputEnable = false;

    public bool IsClassicControl { get => isClassicControl; }

    /// <summary>
    /// Exposes the UI map, which UpdateInputState never touches; only SetActiveUiControl switches
    /// it.
    /// </summary>
    public InputActionMap UiControlMap { get => uiControlMap; }

    private void Awake()
    {
        Inst = this;
        // A value of 0 removes the Input System's cap on event bytes processed in one update.
        InputSystem.settings.maxEventBytesPerUpdate = 0;
        // Applies the cursor rule for the current screen mode once at startup.
        UpdateCursorState(Screen.fullScreenMode);
    }

    private void Start()
    {
        // A missing preference falls back to option 0, which SetInputType turns into classic
        // control.
        if (PlayerPrefs.HasKey("Control-Type"))
        {
            SetInputType(PlayerPrefs.GetInt("Control-Type"));
        }
        else
        {

            SetInputType(0);

        }

        // Maps must be resolved here, before SetGlobalInputControl below, because UpdateInputState
        // enables or disables each of them.
        shipControlMap = airshipInputAction.FindActionMap(SHIP_ACTIONMAP);
        officersControlMap = airshipInputAction.FindActionMap(OFFICERS_ACTIONMAP);
        generalControlMap = airshipInputAction.FindActionMap(GENARAL_ACTIONMAP);
        weaponsControlMap = airshipInputAction.FindActionMap(WEAPONS_ACTIONMAP);
        uiControlMap = airshipInputAction.FindActionMap(MENU_NAVIGATION_ACTIONMAP);
        debugConsoleControlMap = airshipInputAction.FindActionMap(DEBUG_CONSOLE_ACTIONMAP);
        cameraControlMap = airshipInputAction.FindActionMap(CAMERA_ACTIONMAP);
        quickCheatMap = airshipInputAction.FindActionMap(QUICK_CHEAT_ACTIONMAP);
        shipyardControlMap = airshipInputAction.FindActionMap(SHIPYARD_ACTIONMAP);
        // The cheat map sits outside UpdateInputState. It stays off until ActiveQuickCheat(true)
        // is called, whatever the global switch says.
        quickCheatMap.Disable();

        // After these three calls, the ship, officers, weapons, debug console and shipyard maps
        // are enabled and the general and camera maps are disabled. The UI map is left as the
        // asset has it.
        SetGlobalInputControl(true);
        SetInternalGeneralControl(false);
        SetInternalCameraControl(false);
    }

    public void UpdateCursorState(FullScreenMode screenMode)
    {
        // In the editor the cursor lock is left untouched. Exclusive full screen confines the
        // cursor to the window, and every other mode frees it.
        if (!Application.isEditor)
        {
            switch (screenMode)
            {
                case FullScreenMode.ExclusiveFullScreen: {Cursor.lockState = CursorLockMode.Confined;}  break;
                case FullScreenMode.FullScreenWindow: case FullScreenMode.MaximizedWindow: case FullScreenMode.Windowed: {Cursor.lockState = CursorLockMode.None;} break;
                default: {Cursor.lockState = CursorLockMode.None;} break;
            }
        }
    }

    /// <summary>
    /// Setting this false disables all seven managed maps but keeps their own switches. Setting it
    /// true again restores each map to its own switch.
    /// </summary>
    public void SetGlobalInputControl(bool toEnable) 
    {
        globalInputEnable = toEnable;
        UpdateInputState();
    }

    public void SetInputType(int option)
    {
        // Only 0 means classic. For example, 1 or any other value selects the non-classic scheme.
        isClassicControl = option == 0;
    }

    /// <summary>
    /// Each of these setters changes one switch and then re-applies every managed map, so Start
    /// must have run first. Passing the current value still re-issues Enable or Disable on all of
    /// them.
    /// </summary>
    public void SetInternalGeneralControl(bool enable)
    {
        internalGeneralControlEnable = enable;
        UpdateInputState();
    }

    public void SetInternalDebugConsoleControl(bool enable)
    {
        internalDebugConsoleControlEnable = enable;
        UpdateInputState();
    }

    public void SetInternalCameraControl(bool enable)
    {
        internalCameraControlEnable = enable;
        UpdateInputState();
    }

    public void SetInternalShipyardControl(bool enable)
    {
        internalShipyardControlEnable = enable;
        UpdateInputState();
    }

    /// <summary>
    /// Independent of globalInputEnable; this is the only place the cheat map is enabled.
    /// </summary>
    public void ActiveQuickCheat(bool enable)
    {
        if (enable) quickCheatMap.Enable(); else quickCheatMap.Disable();
    }

    public void SetActiveUiControl(bool enable)
    {
        if (enable) uiControlMap.Enable();
        else uiControlMap.Disable();
    }

    /// <summary>
    /// Sets six switches. The debug console switch and the global switch keep their values, so the
    /// console map stays as it was.
    /// </summary>
    public void SetAllMapping(bool isEnable)
    {
        internalShipControlEnable = isEnable;
        internalOfficersControlEnable = isEnable;
        internalGeneralControlEnable = isEnable;
        internalWeaponsControlEnable = isEnable;
        internalCameraControlEnable = isEnable;
        internalShipyardControlEnable = isEnable;
        UpdateInputState();
    }

    /// <summary>
    /// Each of the seven maps is enabled exactly when globalInputEnable and its own switch are both
    /// true. For example, with global true and camera false, the camera map is off while the others
    /// follow their switches.
    /// </summary>
    private void UpdateInputState()
    {
        if (globalInputEnable && internalShipControlEnable)
            shipControlMap.Enable();
        else shipControlMap.Disable();

        if (globalInputEnable && internalOfficersControlEnable)
            officersControlMap.Enable();
        else officersControlMap.Disable();

        if (globalInputEnable && internalGeneralControlEnable)
            generalControlMap.Enable();
        else generalControlMap.Disable();

        if (globalInputEnable && internalWeaponsControlEnable)
            weaponsControlMap.Enable();
        else weaponsControlMap.Disable();

        if (globalInputEnable && internalDebugConsoleControlEnable)
            debugConsoleControlMap.Enable();
        else debugConsoleControlMap.Disable();

        if (globalInputEnable && internalCameraControlEnable)
            cameraControlMap.Enable();
        else cameraControlMap.Disable();

        if (globalInputEnable && internalShipyardControlEnable)
            shipyardControlMap.Enable();
        else shipyardControlMap.Disable();
    }

    /// <summary>
    /// Points the UI input module's move binding at this map's "Navigate" action, so UI focus moves
    /// with that map's bindings.
    /// </summary>
    private void MappingCurrentInputMapToNavigateUI(InputActionMap inputMap)
    {
        InputAction inputAction = inputMap.FindAction("Navigate");
        inputSystemUIInputModule.move = InputActionReference.Create(inputAction);
    }

    /// <summary>
    /// True while any left or right Shift, Ctrl or Alt key is held. Movement, preset and
    /// cruise-stop handlers use it so modifier combinations don't also trigger them.
    /// </summary>
    private bool IsModifierPressing()
    {
        if (Keyboard.current[Key.LeftShift].isPressed || Keyboard.current[Key.RightShift].isPressed
        || Keyboard.current[Key.LeftCtrl].isPressed || Keyboard.current[Key.RightCtrl].isPressed
        || Keyboard.current[Key.LeftAlt].isPressed || Keyboard.current[Key.RightAlt].isPressed)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Toggles the minimap only in TRAVEL or PORT mode, and only on press.
    /// </summary>
    void OnOpenMap(InputValue value)
    {
        if(DebugConsoleManager.Inst.IsActive) return;
        if (value.isPressed)
        {
            if (SceneController.Inst.GetCurrentGameMode() == AbstractGameModeController.GameMode.TRAVEL || SceneController.Inst.GetCurrentGameMode() == AbstractGameModeController.GameMode.PORT)
            {
                PersistencePanel.Inst.ToggleMinimap();
            }
        }
    }

    /// <summary>
    /// Blocked in BATTLE mode; TUTORIAL_COMBAT is not checked here or in the other panel openers
    /// below.
    /// </summary>
    void OnOpenCargo(InputValue value)
    {
        if (DebugConsoleManager.Inst.IsActive) return;
        if (SceneController.Inst.GetCurrentGameMode() == AbstractGameModeController.GameMode.BATTLE) return;
        if (value.isPressed)
        {
            PersistencePanel.Inst.OpenShipCargo(-1, -1);
            PersistencePanel.Inst.GetHowToPlayPanel().AddNotifyIfFirstTime("111");
        }
    }

    void OnOpenOfficers(InputValue value)
    {
        if (DebugConsoleManager.Inst.IsActive) return;
        if (SceneController.Inst.GetCurrentGameMode() == AbstractGameModeController.GameMode.BATTLE) return;
        if (value.isPressed)
        {
            PersistencePanel.Inst.OpenOfficerCareer(string.Empty);
        }
    }
    void OnOpenTreasury(InputValue value)
    {
        if (DebugConsoleManager.Inst.IsActive) return;
        if (SceneController.Inst.GetCurrentGameMode() == AbstractGameModeController.GameMode.BATTLE) return;
        if (value.isPressed)
        {
            PersistencePanel.Inst.OpenTeasuary();
            PersistencePanel.Inst.GetHowToPlayPanel().AddNotifyIfFirstTime("111");
        }
    }

    void OnOpenShipRoster(InputValue value)
    {
        if (DebugConsoleManager.Inst.IsActive) return;
        if (SceneController.Inst.GetCurrentGameMode() == AbstractGameModeController.GameMode.BATTLE) return;
        if (value.isPressed)
        {
            PersistencePanel.Inst.OpenShipRoster();
        }
    }

    void OnOpenShipDetail(InputValue value)
    {
        if (DebugConsoleManager.Inst.IsActive) return;
        if (value.isPressed)
        {
            PersistencePanel.Inst.OpenPlayerShipInformation();
        }
    }

    /// <summary>
    /// Pause and time speed work outside combat here. OnBattlePause covers BATTLE and
    /// TUTORIAL_COMBAT, so in any mode only one of the two pause handlers passes its mode check,
    /// and both toggle the same LocalTimeManager pause.
    /// </summary>
    void OnToggleTimePause(InputValue value)
    {
        if (SceneController.Inst.GetCurrentGameMode() == AbstractGameModeController.GameMode.BATTLE || SceneController.Inst.GetCurrentGameMode() == AbstractGameModeController.GameMode.TUTORIAL_COMBAT) return;
        if (DebugConsoleManager.Inst.IsActive) return;
        if (value.isPressed)
        {
            LocalTimeManager.ToggleTimePause();
        }
    }

    void OnSwitchTime(InputValue value)
    {
        if (SceneController.Inst.GetCurrentGameMode() == AbstractGameModeController.GameMode.BATTLE || SceneController.Inst.GetCurrentGameMode() == AbstractGameModeController.GameMode.TUTORIAL_COMBAT) return;
        if (DebugConsoleManager.Inst.IsActive) return;
        if (value.isPressed)
        {
            LocalTimeManager.SwitchTimeSpeed();
        }
    }

    void OnBattlePause(InputValue value)
    {
        if (SceneController.Inst.GetCurrentGameMode() != AbstractGameModeController.GameMode.BATTLE && SceneController.Inst.GetCurrentGameMode() != AbstractGameModeController.GameMode.TUTORIAL_COMBAT) return;
        if (DebugConsoleManager.Inst.IsActive) return;
        if (value.isPressed)
        {
            LocalTimeManager.ToggleTimePause();
        }
    }

    void OnSpeedUpBattle(InputValue value)
    {
        if (DebugConsoleManager.Inst.IsActive) return;
        if (SceneController.Inst.GetCurrentGameMode() != AbstractGameModeController.GameMode.BATTLE && SceneController.Inst.GetCurrentGameMode() != AbstractGameModeController.GameMode.TUTORIAL_COMBAT) return;
        // Passes the press state both ways, so speed-up is on while the key is held and off at
        // release.
        LocalTimeManager.SpeedUpTime(value.isPressed);
    }

    void OnToggleUiVisibility(InputValue value)
    {
        if (DebugConsoleManager.Inst.IsActive) return;
        if (value.isPressed)
        {
            GlobalUiVisibilityManager.inst.ToggleGlobalUiVisibility();
            
        }
    }

    void OnOpenJournel(InputValue value)
    {
        if (DebugConsoleManager.Inst.IsActive) return;
        if (SceneController.Inst.GetCurrentGameMode() == AbstractGameModeController.GameMode.BATTLE) return;
        if (value.isPressed)
        {
            PersistencePanel.Inst.OpenQuestLog();
        }
    }

    void OnNavigate(InputValue value)
    {
        if (DebugConsoleManager.Inst.IsActive) return;
        // PVP mode ignores navigation entirely.
        if (SceneController.Inst.GetCurrentGameMode() == AbstractGameModeController.GameMode.PVP) return;
        // Only nonzero moves are dropped under a modifier. The zero value at release still goes
        // out, so listeners always see the input return to rest.
        if ((value.Get<Vector2>() != Vector2.zero) && IsModifierPressing())
        {
            return;
        }

        onNavigate?.Invoke(value);
    }

    void OnClose(InputValue value)
    {
        //Close Console if it opended
        if (DebugConsoleManager.Inst.IsActive)
        {
            DebugConsoleManager.Inst.ToggleActive();
            return;
        }

        if (value.isPressed)
        {
            onClose?.Invoke();
        }
    }

    void OnQuickInteraction(InputValue value)
    {
        if (DebugConsoleManager.Inst.IsActive) return;
        if (value.isPressed)
        {
            onQuickInteraction?.Invoke();
        }
    }
    
    /// <summary>
    /// No console check here or in the Advance and input-field handlers below, so they still fire
    /// while the console is open.
    /// </summary>
    void OnMapPanning(InputValue value)
    {
        onMapPanning?.Invoke(value);
    }
    
    void OnAdvanceImmersive(InputValue value)
    {
        if (value.isPressed)
        {
            onAdvanceImmersive?.Invoke();
        }
    }
    
    void OnAdvanceDramatic(InputValue value)
    {
        if (value.isPressed)
        {
            onAdvanceDramatic?.Invoke();
        }
    }
    
    void OnNavigateInputFieldForward(InputValue value)
    {
        if (value.isPressed)
        {
            onNavigateInputFieldForward?.Invoke();
        }
    }

    void OnFire(InputValue value)
    {
        if (DebugConsoleManager.Inst.IsActive) return;
        
        onFire?.Invoke(value);
    }

    void OnForward(InputValue value)
    {
        if (DebugConsoleManager.Inst.IsActive) return;
        // Same rule as OnNavigate: a zero value is always forwarded. For example, releasing
        // forward while Shift is held still sends 0.
        if ((value.Get<float>() != 0) && IsModifierPressing())
        {
            return;
        }

        onForward?.Invoke(value);
    }

    void OnStrafing(InputValue value)
    {
        if (DebugConsoleManager.Inst.IsActive) return;
        if ((value.Get<float>() != 0) && IsModifierPressing())
        {
            return;
        }

        onStrafing?.Invoke(value);
    }

    void OnTurnDirection(InputValue value)
    {
        if (DebugConsoleManager.Inst.IsActive) return;
        if ((value.Get<float>() != 0) && IsModifierPressing())
        {
            return;
        }

        onTurnDirection?.Invoke(value);
    }

    void OnStopCruising(InputValue value)
    {
        if (DebugConsoleManager.Inst.IsActive) return;
        // A held modifier blocks both press and release, so a press can reach listeners without
        // its matching release.
        if(IsModifierPressing()) return;
        
        Hashtable ht = new Hashtable
        {
            { "isPressed", false },
            { "isReleased", false },
            { "cacheMousePos", Vector2.zero }
        };

        // A press records the mouse position at that moment; a release leaves cacheMousePos at
        // Vector2.zero. For example, a press at (640,360) sends {true,false,(640,360)} and the
        // release sends {false,true,(0,0)}.
        if (value.isPressed)
        {
            ht["isPressed"] = true;
            ht["isReleased"] = false;
            ht["cacheMousePos"] = Mouse.current.position.ReadValue();
        }
        else
        {
            ht["isPressed"] = false;
            ht["isReleased"] = true;
        }

        onStopCruising?.Invoke(ht);
    }

    void OnCruiseTowards(InputValue value)
    {
        if (DebugConsoleManager.Inst.IsActive) return;
        // Zero vectors are dropped, so listeners never receive the release value.
        if ((value.Get<Vector2>() != Vector2.zero))
        {
            onCruiseTowards?.Invoke(value);
        }
    }

    /// <summary>
    /// Quick-fire values go out unfiltered, presses and releases alike, tagged with the firing
    /// side.
    /// </summary>
    void OnQuickFireBow(InputValue value)
    {
        if (DebugConsoleManager.Inst.IsActive) return;
        onQuickFire?.Invoke(value, OrientationTypes.Bow);
        
    }

    void OnQuickFireStern(InputValue value)
    {
        if (DebugConsoleManager.Inst.IsActive) return;
        onQuickFire?.Invoke(value, OrientationTypes.Stern);
    }

    void OnQuickFirePort(InputValue value)
    {
        if (DebugConsoleManager.Inst.IsActive) return;
        onQuickFire?.Invoke(value, OrientationTypes.Port);
    }

    void OnQuickFireStarboard(InputValue value)
    {
        if (DebugConsoleManager.Inst.IsActive) return;
        onQuickFire?.Invoke(value, OrientationTypes.Starboard);
    }

    void OnSetPresetOne(InputValue value)
    {
        // Presets One to Five map to indices 0 to 4. A held modifier suppresses them, and only
        // presses count.
        if(DebugConsoleManager.Inst.IsActive || IsModifierPressing()) return;
        if (value.isPressed)
        {
            onSetPreset?.Invoke(0);
        }
    }

    void OnSetPresetTwo(InputValue value)
    {
        if(DebugConsoleManager.Inst.IsActive || IsModifierPressing()) return;
        if (value.isPressed)
        {
            onSetPreset?.Invoke(1);
        }
    }

    void OnSetPresetThree(InputValue value)
    {
        if(DebugConsoleManager.Inst.IsActive || IsModifierPressing()) return;
        if (value.isPressed)
        {
            onSetPreset?.Invoke(2);
        }
    }

    void OnSetPresetFour(InputValue value)
    {
        if(DebugConsoleManager.Inst.IsActive || IsModifierPressing()) return;
        if (value.isPressed)
        {
            onSetPreset?.Invoke(3);
        }
    }

    void OnSetPresetFive(InputValue value)
    {
        if(DebugConsoleManager.Inst.IsActive || IsModifierPressing()) return;
        if (value.isPressed)
        {
            onSetPreset?.Invoke(4);
        }
    }

    void OnActivateSkill(InputValue value)
    {
        if (DebugConsoleManager.Inst.IsActive) return;
        onActivateSkill?.Invoke(value);
    }

    void OnCloseSkillTray(InputValue value)
    {
        if ( DebugConsoleManager.Inst.IsActive ) {
            return;
        }
    }

    /// <summary>
    /// Selections 1 to 7 map to indices 0 to 6 and fire on every message, with no press check.
    /// </summary>
    void OnOfficerSkillSelection1(InputValue value) 
    {
        if (DebugConsoleManager.Inst.IsActive) return;
        onOfficerSkillSelection?.Invoke(0);
    }

    void OnOfficerSkillSelection2(InputValue value)
    {
        if (DebugConsoleManager.Inst.IsActive) return;
        onOfficerSkillSelection?.Invoke(1);
    }

    void OnOfficerSkillSelection3(InputValue value)
    {
        if (DebugConsoleManager.Inst.IsActive) return;
        onOfficerSkillSelection?.Invoke(2);
    }

    void OnOfficerSkillSelection4(InputValue value)
    {
        if (DebugConsoleManager.Inst.IsActive) return;
        onOfficerSkillSelection?.Invoke(3);
    }

    void OnOfficerSkillSelection5(InputValue value)
    {
        if (DebugConsoleManager.Inst.IsActive) return;
        onOfficerSkillSelection?.Invoke(4);
    }

    void OnOfficerSkillSelection6(InputValue value)
    {
        if (DebugConsoleManager.Inst.IsActive) return;
        onOfficerSkillSelection?.Invoke(5);
    }

    void OnOfficerSkillSelection7(InputValue value)
    {
        if (DebugConsoleManager.Inst.IsActive) return;
        onOfficerSkillSelection?.Invoke(6);
    }

    /// <summary>
    /// No console or mode guard, so this toggle works whether or not the console is open.
    /// </summary>
    void OnToggleDebugConsole(InputValue value)
    {
        if (value.isPressed)
        {
            DebugConsoleManager.Inst.ToggleActive();
        }
    }

    void OnSubmit(InputValue value)
    {
        // The console handlers test isActiveAndEnabled on the console component, not IsActive as
        // the other handlers do.
        if (value.isPressed && DebugConsoleManager.Inst.isActiveAndEnabled)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.OnSubmit();
        }
    }

    void OnNavigateHistory(InputValue value)
    {
        // A zero value is skipped. The float is truncated to an int, so 1.0 gives 1, -1.0 gives
        // -1, and 0.5 becomes 0.
        if(value.Get<float>() == 0) return;

        if(DebugConsoleManager.Inst.isActiveAndEnabled)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.SetInputCommandHistory((int)value.Get<float>());
        }
    }

    void OnAutoComplete(InputValue value)
    {
        if(value.isPressed && DebugConsoleManager.Inst.isActiveAndEnabled)
        {
            DebugConsoleManager.Inst.DebugConsoleUI.AutoCompleteInputText();
        }
    }

    void OnOrbitCamera(InputValue value)
    {
        if (DebugConsoleManager.Inst.IsActive) return;
        onOrbitCamera?.Invoke(value);
    }

    void OnDolly(InputValue value)
    {
        if (DebugConsoleManager.Inst.IsActive) return;
        onDolly?.Invoke(value);
    }

    void OnSwitchTarget(InputValue value)
    {
        if (DebugConsoleManager.Inst.IsActive) return;
        onSwitchTarget?.Invoke(value);
    }

    void OnPedestral(InputValue value)
    {
        if (DebugConsoleManager.Inst.IsActive) return;
        onPedestral?.Invoke(value);
    }


    /// <summary>
    /// Cheat handlers from here on: those using GameManager.inst do nothing when it is null, while
    /// those using PlayerManager.Inst.Airship call it directly. Several take no parameter and act
    /// on every message.
    /// </summary>
    void OnRemovePlayerCrew(InputValue value)
    {
        if (GameManager.inst != null)
        {
            GameManager.inst.RemovePlayerCrew();
        }
    }

    void OnRemoveEnemyCrew(InputValue value)
    {
        if (GameManager.inst != null)
        {
            GameManager.inst.RemoveEnemyCrew();
        }
    }

    void OnDestroyPlayerShip(InputValue value)
    {
        if (GameManager.inst != null)
        {
            GameManager.inst.DestroyPlayerShip();
        }
    }

    void OnDestroyEnemyShip(InputValue value)
    {
        if (GameManager.inst != null)
        {
            GameManager.inst.DestroyEnemyShip();
        }
    }

    void OnPlayerSurrender(InputValue value)
    {
        if (GameManager.inst != null)
        {
            GameManager.inst.PlayerSurrender();
        }
    }

    void OnPlayerRetreat(InputValue value)
    {
        if (GameManager.inst != null)
        {
            GameManager.inst.PlayerRetreat();
        }
    }

    void OnRepairPlayerShip(InputValue value)
    {
        PlayerManager.Inst.Airship.RepairAirship();
    }

    void OnRepairEnemyShip(InputValue value)
    {
        if (GameManager.inst != null)
        {
            GameManager.inst.RepairEnemyShip();
        }
    }

    void OnRefillAmmo(InputValue value)
    {
        PlayerManager.Inst.Airship.RefillAmmo();
    }

    void OnEnemyUnableTargeting(InputValue value)
    {
        if (GameManager.inst != null)
        {
            GameManager.inst.EnemyUnableTargeting();
        }
    }

    void OnEnemyCanTargeting(InputValue value)
    {
        if (GameManager.inst != null)
        {
            GameManager.inst.EnemyCanTargeting();
        }
    }

    void OnIncreaseShipSpeed()
    {
        PlayerManager.Inst.Airship.IncreaseShipSpeed();
    }
    void OnDecreseShipSpeed()
    {
        PlayerManager.Inst.Airship.DecreseShipSpeed();
    }

    void OnAddFivePlayerCrew()
    {
        PlayerManager.Inst.Airship.AddFivePlayerCrew();
    }

    void OnRemoveFivePlayerCrew()
    {
        PlayerManager.Inst.Airship.RemoveFivePlayerCrew();
    }

    void OnRefillPlayerSupply()
    {
        PlayerManager.Inst.Airship.RefillPlayerFuel();
    }

    void OnConsumePlayerSupply()
    {
        PlayerManager.Inst.Airship.ConsumePlayerSupply();
    }

    void OnAddPlayerSupplyCrate()
    {
        PlayerManager.Inst.Airship.AddPlayerSupplyCrate();
    }

    void OnRemovePlayerShipMorale()
    {
        PlayerManager.Inst.Airship.RemovePlayerShipMorale();
    }

    void OnPrintPlayerShipCoordinate()
    {
        PlayerManager.Inst.Airship.PrintPlayerShipCoordinate();
    }

    void OnRemoveShipPart(InputValue value)
    {
        onRemoveShipPart?.Invoke(value);
    }

    void OnPanning(InputValue value)
    {
        onPanning?.Invoke(value);
    }

    void OnZooming(InputValue value)
    {
        // Zero vectors are dropped here and in OnRotatePart, so listeners see only nonzero zoom or
        // rotation input.
        if (value.Get<Vector2>() != Vector2.zero)
        {
            onZoomAirframe?.Invoke(value);
        }
        else
        {
            return;
        }
    }

    void OnRotatePart(InputValue value)
    {
        if (value.Get<Vector2>() != Vector2.zero)
        {
            onRotatePart?.Invoke(value);
        }
        else
        {
            return;
        }
    }

    /// <summary>
    /// True on a frame where any key other than Escape went down, or the left, right or middle
    /// mouse button went down. If Escape goes down in the same frame as another key, the keyboard
    /// part is false.
    /// </summary>
    public static bool WasSkipKeyPressedThisFrame()
    {
        var kbSkip = Keyboard.current.anyKey.wasPressedThisFrame && !Keyboard.current[Key.Escape].wasPressedThisFrame;
        var msSkip = Mouse.current.leftButton.wasPressedThisFrame || Mouse.current.rightButton.wasPressedThisFrame || Mouse.current.middleButton.wasPressedThisFrame;

        return kbSkip || msSkip;
    }

    /// <summary>
    /// Held-state version of the same rule, read from current state instead of this frame's
    /// presses. Holding Escape together with any other key makes the keyboard part false.
    /// </summary>
    public static bool IsSkipKeyPressed()
    {
        var kbSkip = Keyboard.current.anyKey.isPressed && !Keyboard.current[Key.Escape].isPressed;
        var msSkip = Mouse.current.leftButton.isPressed || Mouse.current.rightButton.isPressed || Mouse.current.middleButton.isPressed;

        return kbSkip || msSkip;
    }
}
