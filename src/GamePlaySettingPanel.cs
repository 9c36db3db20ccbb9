/*
 * Keeps gameplay preferences (damage numbers, camera shake, control type, zoom and orbit
 * sensitivity, battle control guide, click-to-navigate in travel and battle, right-click-to-stop)
 * as option indices and floats that are mirrored between UI option groups, the starting
 * configuration data and PlayerPrefs. Awake gives each option group its labels and change
 * callback, loads the values, and subscribes FetchSettingValue to the apply-setting event until
 * OnDestroy. FetchSettingValue takes starting configuration values first, lets PlayerPrefs
 * override them unless isEditor is set, writes them into the widgets and then calls ApplySetting.
 * ApplySetting reads the widgets back into the fields and, outside the editor flag, saves them and
 * pushes them to camera, input, HUD and ship-control objects. ResetSetting, ResetToDefault and
 * SaveToJson move values between the fields, the widgets and the starting configuration data.
 */
using System;
using Fusion;
using UnityEngine;

public class GamePlaySettingPanel : AbstractSettingPanel
{
    [SerializeField] private OptionGroupList damageNumber;

    /// <summary>
    /// Label keys for a two-choice list; the selected position is the stored value, so 0 means "on"
    /// and 1 means "off" for every on/off list here.
    /// </summary>
    private string[] damageNumberOption = new[]
    {
        "option_setting_on",
        "option_setting_off"
    };

    [SerializeField] private OptionGroupList battleControlGuide;
        
    [SerializeField] private OptionGroupList cameraShake;

    private string[] cameraShakeOption = new[]
    {
        "option_setting_on",
        "option_setting_off"
    };

    [SerializeField] private OptionGroupList controlTypeOption;

    [SerializeField] private OptionGroupBar zoomSensitivity;

    [SerializeField] private OptionGroupBar orbitSensitivity;

    [SerializeField] private OptionGroupList travelClickNavigate;
    private string[] travelClickNavigateOption = new[]
    {
        "option_setting_on",
        "option_setting_off"
    };

    [SerializeField] private OptionGroupList battleClickNavigate;
    private string[] battleClickNavigateOption = new[]
    {
        "option_setting_on",
        "option_setting_off"
    };

    [SerializeField] private OptionGroupList rightClickToStop;
    private string[] rightClickToStopOption = new[]
    {
        "option_setting_on",
        "option_setting_off"
    };
    
    /// <summary>
    /// Last loaded or applied values; ResetSetting copies them back into the widgets, so they are
    /// what a discarded edit returns to.
    /// </summary>
    private int currentCameraShakeOption;

    private int currentDamageNumberOption;

    private int currentControlType;

    private int currentBattleControlGuide;

    private int currentTravelClickNavigate;
    private int currentBattleClickNavigate;
    private int currentRightClickToStop;
    
    private string[] battleControlGuideOption = new[]
    {
        "option_setting_on",
        "option_setting_off"
    };

    private string[] shipControlType = new[]
    {
        "option_setting_classic",
        "option_setting_advanced"
    };

    /// <summary>
    /// When true, PlayerPrefs is neither read nor written and no runtime system is updated; values
    /// come only from the starting configuration data.
    /// </summary>
    public bool isEditor;
    

    /// <summary>
    /// Sensitivities are floats shown on bars limited to 1..10 in SetupOptionGroupValue.
    /// </summary>
    private float currentZoomSensitivity;

    private float currentOrbitSensitivity;

    private void Awake()
    {
        // Runs first so each option group has its labels and callback before FetchSettingValue
        // selects a value in it.
        SetupOptionGroupValue();

        // With no starting configuration and no stored key (or isEditor set), these stay 0, which
        // selects classic control and the guide shown.
        currentControlType = 0;
        currentBattleControlGuide = 0;
        FetchSettingValue();
        // Each apply event re-reads and re-applies the settings; the handler is removed in
        // OnDestroy so the static event stops calling this panel once it is destroyed.
        GameMenuEvents.OnclickApplySetting += FetchSettingValue;
    }

    private void OnDestroy()
    {
        GameMenuEvents.OnclickApplySetting -= FetchSettingValue;
    }

    protected override void OnOpenPopUp()
    {
        // Reloading before opening shows the stored values and drops any edit that was never
        // applied.
        FetchSettingValue();
        base.OnOpenPopUp();
    }

    /// <summary>
    /// Every list callback ends in EnableApplyButton; the two sensitivity bars only get their 1..10
    /// range here and no callback.
    /// </summary>
    private void SetupOptionGroupValue()
    {
        cameraShake.SetupList(cameraShakeOption);
        cameraShake.SetupCallback(SetCameraShake);

        damageNumber.SetupList(damageNumberOption);
        damageNumber.SetupCallback(EnableApplyBtnSetting);

        battleControlGuide.SetupList(battleControlGuideOption);
        battleControlGuide.SetupCallback(EnableApplyBtnSetting);

        travelClickNavigate.SetupList(travelClickNavigateOption);
        travelClickNavigate.SetupCallback(EnableApplyBtnSetting);

        battleClickNavigate.SetupList(battleClickNavigateOption);
        battleClickNavigate.SetupCallback(EnableApplyBtnSetting);

        rightClickToStop.SetupList(rightClickToStopOption);
        rightClickToStop.SetupCallback(EnableApplyBtnSetting);

        controlTypeOption.SetupList(shipControlType);
        controlTypeOption.SetupCallback(SetControlType);

        zoomSensitivity.SetMinMaxValue(1,10);
        orbitSensitivity.SetMinMaxValue(1,10);
    }

    /// <summary>
    /// The chosen index is ignored; a change only enables the apply button, and the value is read
    /// from the widget when applying.
    /// </summary>
    private void SetControlType(int option)
    {
        EnableApplyButton();
    }

    private void SetBlurType(int option)
    {
        EnableApplyButton();
    }

    public void SetCameraShake(int option)
    {
        EnableApplyButton();
    }

    public void SetZoomSensitivity()
    {
        EnableApplyButton();
    }

    public void SetOrbitSensitivity()
    {
        EnableApplyButton();
    }

    /// <summary>
    /// Precedence is starting configuration, then PlayerPrefs. For control type and the two
    /// sensitivities a missing key keeps the configuration value and writes nothing; for the six
    /// other keys a missing key replaces it with a fixed default and stores it, so later reads find
    /// the key.
    /// </summary>
    private void FetchSettingValue()
    {
        // Without a StartingConfigurationPanel instance the fields keep whatever they held before
        // this call.
        if (StartingConfigurationPanel.Inst != null)
        {
            currentControlType = StartingConfigurationPanel.Inst.startingConfigurationData.ControlType;
            currentZoomSensitivity = StartingConfigurationPanel.Inst.startingConfigurationData.ZoomSensitivity;
            currentOrbitSensitivity = StartingConfigurationPanel.Inst.startingConfigurationData.OrbitSensitivity;
            currentCameraShakeOption = StartingConfigurationPanel.Inst.startingConfigurationData.CameraShake;
            currentDamageNumberOption = StartingConfigurationPanel.Inst.startingConfigurationData.DamageNumber;
            currentBattleControlGuide = StartingConfigurationPanel.Inst.startingConfigurationData.BattleControlGuide;
            currentTravelClickNavigate = StartingConfigurationPanel.Inst.startingConfigurationData.TravelClickNavigate;
            currentBattleClickNavigate = StartingConfigurationPanel.Inst.startingConfigurationData.BattleClickNavigate;
            currentRightClickToStop = StartingConfigurationPanel.Inst.startingConfigurationData.RightClickToStop;
        }

        // Skipping PlayerPrefs here means an isEditor panel shows only the configuration values.
        if (!isEditor)
        {
            if (PlayerPrefs.HasKey("Control-Type"))
            {
                currentControlType = PlayerPrefs.GetInt("Control-Type");
            }

            if (PlayerPrefs.HasKey("Zoom-Sensitivity"))
            {
                currentZoomSensitivity = PlayerPrefs.GetFloat("Zoom-Sensitivity");
            }

            if (PlayerPrefs.HasKey("Orbit-Sensitivity"))
            {
                currentOrbitSensitivity = PlayerPrefs.GetFloat("Orbit-Sensitivity");
            }

            if (PlayerPrefs.HasKey("Graphic-DamageNumber"))
            {
                currentDamageNumberOption = PlayerPrefs.GetInt("Graphic-DamageNumber");
            }
            else
            {
                // Default 0 is the "on" entry, so damage numbers are shown; camera shake and the
                // battle guide use the same default below.
                currentDamageNumberOption = 0;
                PlayerPrefs.SetInt("Graphic-DamageNumber", currentDamageNumberOption);
            }

            if (PlayerPrefs.HasKey("Camera-Shake"))
            {
                currentCameraShakeOption = PlayerPrefs.GetInt("Camera-Shake");
            }
            else
            {
                currentCameraShakeOption = 0;
                PlayerPrefs.SetInt("Camera-Shake", currentCameraShakeOption);
            }
            
            if (PlayerPrefs.HasKey("Battle-Control-Guide"))
            {
                currentBattleControlGuide = PlayerPrefs.GetInt("Battle-Control-Guide");
            }
            else
            {
                currentBattleControlGuide = 0;
                PlayerPrefs.SetInt("Battle-Control-Guide", currentBattleControlGuide);
            }
            
            if (PlayerPrefs.HasKey("Travel-Click-Navigate"))
            {
                currentTravelClickNavigate = PlayerPrefs.GetInt("Travel-Click-Navigate");
            }
            else
            {
                // Default 1 is the "off" entry; for example a fresh install gives
                // IsTravelClickNavigate = false in ApplySetting. Battle click navigate and
                // right-click-to-stop also default to off.
                currentTravelClickNavigate = 1;
                PlayerPrefs.SetInt("Travel-Click-Navigate", currentTravelClickNavigate);
            }
            
            if (PlayerPrefs.HasKey("Battle-Click-Navigate"))
            {
                currentBattleClickNavigate = PlayerPrefs.GetInt("Battle-Click-Navigate");
            }
            else
            {
                currentBattleClickNavigate = 1;
                PlayerPrefs.SetInt("Battle-Click-Navigate", currentBattleClickNavigate);
            }
            
            if (PlayerPrefs.HasKey("Right-Click-To-Stop"))
            {
                currentRightClickToStop = PlayerPrefs.GetInt("Right-Click-To-Stop");
            }
            else
            {
                currentRightClickToStop = 1;
                PlayerPrefs.SetInt("Right-Click-To-Stop", currentRightClickToStop);
            }
        }

        // Values go into the widgets before ApplySetting because ApplySetting reads the widgets'
        // CurrentValue, not the fields; in the opposite order, stale widget values would overwrite
        // what was just loaded.
        damageNumber.InitDefaultValue(currentDamageNumberOption);
        cameraShake.InitDefaultValue(currentCameraShakeOption);
        controlTypeOption.InitDefaultValue(currentControlType);
        zoomSensitivity.InitDefaultValue_ShowTrueValue(currentZoomSensitivity);
        orbitSensitivity.InitDefaultValue_ShowTrueValue(currentOrbitSensitivity);
        battleControlGuide.InitDefaultValue(currentBattleControlGuide);
        travelClickNavigate.InitDefaultValue(currentTravelClickNavigate);
        battleClickNavigate.InitDefaultValue(currentBattleClickNavigate);
        rightClickToStop.InitDefaultValue(currentRightClickToStop);
        // Every fetch (Awake, opening the panel, the apply event) therefore also saves and applies
        // the values when isEditor is false.
        ApplySetting();
    }

    public void OpenLogFolder()
    {
        // Hands the player log path to Application.OpenURL, which lets the operating system open
        // it.
        Application.OpenURL(Application.consoleLogPath);
    }

    public void OpenSaveFolder()
    {
        Application.OpenURL(Application.persistentDataPath);
    }

    /// <summary>
    /// Reads widgets into fields first, so both the saved values and the pushed values are the
    /// on-screen choices. Each scene object is null-checked, so applying where it does not exist
    /// just skips that target.
    /// </summary>
    public override void ApplySetting()
    {
        currentDamageNumberOption = damageNumber.CurrentValue;
        currentCameraShakeOption = cameraShake.CurrentValue;
        currentControlType = controlTypeOption.CurrentValue;
        currentZoomSensitivity = zoomSensitivity.CurrentValue;
        currentOrbitSensitivity = orbitSensitivity.CurrentValue;
        currentBattleControlGuide = battleControlGuide.CurrentValue;
        currentTravelClickNavigate = travelClickNavigate.CurrentValue;
        currentBattleClickNavigate = battleClickNavigate.CurrentValue;
        currentRightClickToStop = rightClickToStop.CurrentValue;

        if (!isEditor)
        {
            SaveToPlayerPref();
            AAFreeCamera.SetDollySensitivity(currentZoomSensitivity);
            AAFreeCamera.SetOrbitSensitivity(currentOrbitSensitivity);
            AbstractCamera.IgnoreShakeCamera = currentCameraShakeOption; // 0 is checkbox on, 1 is checkbox off by default
            if (FloatingTextManager.inst != null)
            {
                // Index 0 ("on") enables the display; for example, a stored 1 calls
                // SetDisplayDamageEnable(false).
                FloatingTextManager.inst.SetDisplayDamageEnable(currentDamageNumberOption == 0);
            }

            if (InputSystemManager.Inst != null)
            {
                // The raw index is passed: 0 for the classic entry, 1 for the advanced one, by
                // label order.
                InputSystemManager.Inst.SetInputType(currentControlType);
            }

            if (PersistencePanel.Inst != null)
            {
                // The guide is enabled only for index 0, following the same on/off convention.
                PersistencePanel.Inst.ContextSensitivePanel.BattleControlGuideEnabled =
                    currentBattleControlGuide == 0;
            }

            // Each click flag is true only for index 0; for example, travel 1 and battle 0 give
            // IsTravelClickNavigate false and IsBattleClickNavigate true.
            if (ShipControllerCanvas.inst != null)
            {
                ShipControllerCanvas.inst.IsTravelClickNavigate = currentTravelClickNavigate == 0;
            }

            if (ShipControllerCanvas.inst != null)
            {
                ShipControllerCanvas.inst.IsBattleClickNavigate = currentBattleClickNavigate == 0;
            }

            if (ShipControllerCanvas.inst != null)
            {
                ShipControllerCanvas.inst.IsRightClickToStop = currentRightClickToStop == 0;
            }
        }
    }
    
    /// <summary>
    /// Only restores the widgets from the fields; nothing is applied or saved, which undoes edits
    /// not yet applied.
    /// </summary>
    public override void ResetSetting()
    {
        cameraShake.InitDefaultValue(currentCameraShakeOption);
        damageNumber.InitDefaultValue(currentDamageNumberOption);
        controlTypeOption.InitDefaultValue(currentControlType);
        zoomSensitivity.InitDefaultValue_ShowTrueValue(currentZoomSensitivity);
        orbitSensitivity.InitDefaultValue_ShowTrueValue(currentOrbitSensitivity);
        battleControlGuide.InitDefaultValue(currentBattleControlGuide);
        travelClickNavigate.InitDefaultValue(currentTravelClickNavigate);
        battleClickNavigate.InitDefaultValue(currentBattleClickNavigate);
        rightClickToStop.InitDefaultValue(currentRightClickToStop);
    }

    /// <summary>
    /// Requires StartingConfigurationPanel.Inst, since its data is read without a check. The fields
    /// are loaded first, then copied into the widgets, then read back by ApplySetting.
    /// </summary>
    public override void ResetToDefault()
    {
        currentDamageNumberOption =
            StartingConfigurationPanel.Inst.startingConfigurationData.DamageNumber;
        currentCameraShakeOption =
            StartingConfigurationPanel.Inst.startingConfigurationData.CameraShake;
        currentControlType = StartingConfigurationPanel.Inst.startingConfigurationData.ControlType;
        currentZoomSensitivity =
            StartingConfigurationPanel.Inst.startingConfigurationData.ZoomSensitivity;
        currentOrbitSensitivity =
            StartingConfigurationPanel.Inst.startingConfigurationData.OrbitSensitivity;
        currentBattleControlGuide =
            StartingConfigurationPanel.Inst.startingConfigurationData.BattleControlGuide;
        currentTravelClickNavigate =
            StartingConfigurationPanel.Inst.startingConfigurationData.TravelClickNavigate;
        currentBattleClickNavigate =
            StartingConfigurationPanel.Inst.startingConfigurationData.BattleClickNavigate;
        currentRightClickToStop =
            StartingConfigurationPanel.Inst.startingConfigurationData.RightClickToStop;

        // ResetSetting must come before ApplySetting, because ApplySetting takes its values from
        // the widgets and would otherwise restore the old choices.
        ResetSetting();
        ApplySetting();

        if (!isEditor)
        {
            SaveToPlayerPref();
        }
    }

    /// <summary>
    /// Uses the same keys that FetchSettingValue reads: ints for the option indices and floats for
    /// the sensitivities.
    /// </summary>
    protected override void SaveToPlayerPref()
    {
        PlayerPrefs.SetInt("Graphic-DamageNumber", currentDamageNumberOption);
        PlayerPrefs.SetInt("Camera-Shake", currentCameraShakeOption);
        PlayerPrefs.SetInt("Control-Type", currentControlType);
        PlayerPrefs.SetFloat("Zoom-Sensitivity", currentZoomSensitivity);
        PlayerPrefs.SetFloat("Orbit-Sensitivity", currentOrbitSensitivity);
        PlayerPrefs.SetInt("Battle-Control-Guide", currentBattleControlGuide);
        PlayerPrefs.SetInt("Travel-Click-Navigate", currentTravelClickNavigate);
        PlayerPrefs.SetInt("Battle-Click-Navigate", currentBattleClickNavigate);
        PlayerPrefs.SetInt("Right-Click-To-Stop", currentRightClickToStop);
        base.SaveToPlayerPref();
    }

    /// <summary>
    /// ApplySetting runs first so the fields hold the widget choices; the values are then copied
    /// into the starting configuration data, and nothing here writes a file. Requires
    /// StartingConfigurationPanel.Inst.
    /// </summary>
    public void SaveToJson()
    {
        ApplySetting();
        StartingConfigurationPanel.Inst.startingConfigurationData.DamageNumber =
            currentDamageNumberOption;
        StartingConfigurationPanel.Inst.startingConfigurationData.CameraShake =
            currentCameraShakeOption;
        StartingConfigurationPanel.Inst.startingConfigurationData.ControlType = currentControlType;
        StartingConfigurationPanel.Inst.startingConfigurationData.ZoomSensitivity =
            currentZoomSensitivity;
        StartingConfigurationPanel.Inst.startingConfigurationData.OrbitSensitivity =
            currentOrbitSensitivity;
        StartingConfigurationPanel.Inst.startingConfigurationData.BattleControlGuide =
            currentBattleControlGuide;
        StartingConfigurationPanel.Inst.startingConfigurationData.TravelClickNavigate =
            currentTravelClickNavigate;
        StartingConfigurationPanel.Inst.startingConfigurationData.BattleClickNavigate =
            currentBattleClickNavigate;
        StartingConfigurationPanel.Inst.startingConfigurationData.RightClickToStop =
            currentRightClickToStop;
    }
    
    /// <summary>
    /// Takes an int only to match the callback signature used by SetupCallback; the index is not
    /// used.
    /// </summary>
    public void EnableApplyBtnSetting(int option)
    {
        EnableApplyButton();
    }
}
