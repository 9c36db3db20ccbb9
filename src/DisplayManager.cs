/*
 * Drives the display settings panel: window mode, resolution, frame-rate cap and gamma, each shown
 * through an option control. Start fills the controls and subscribes FetchSettingValues to the
 * menu's apply event. It then loads saved PlayerPrefs values into the controls and applies them.
 * The controls are the working copy: ApplySetting copies their CurrentValue into the current*
 * fields, pushes those to Screen, QualitySettings, Application and the camera gamma, then saves
 * them. ResetSetting and ResetToDefault go the other way, writing the fields back into the
 * controls before applying. The resolution list is rebuilt when the window mode changes, so a
 * resolution index is only meaningful against the latest list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DisplayManager : AbstractSettingPanel
{
    [SerializeField] private OptionGroupList windowModeOption;
    [SerializeField] private OptionGroupList resolutionOption;
    [SerializeField] private OptionGroupList vSyncOption;
    
    /// <summary>
    /// Two bars hold the same gamma value; SetGammaValue and SetGamma2Value copy each change onto
    /// the other bar. Start gives both a range of 0 to 100.
    /// </summary>
    [SerializeField] private OptionGroupBar gammaOption;
    [SerializeField] private OptionGroupBar gammaOption2;

    [SerializeField] private UiTransitionComponent gammaPanelUiTransition;
    [SerializeField] private Image gammaImage;
    
    
    /// <summary>
    /// Display keys for vSyncOption. The selected index is the value ApplyVSyncOption switches on,
    /// so this order must match its cases: 0 off, 1 vsync, 2 to 5 the 30, 60, 120 and 144 caps.
    /// </summary>
    string[] vSyncOptionStr = new string[6] { 
        "option_setting_off",
        "option_setting_framelimit_vsync",
        "option_setting_framelimit_30",
        "option_setting_framelimit_60",
        "option_setting_framelimit_120",
        "option_setting_framelimit_144"
    };

    /// <summary>
    /// Rebuilt by RefreshResolutionSupportList. resolutionOption indices point into this list, so
    /// it must be rebuilt before an index read from the control is used.
    /// </summary>
    private List<Resolution> supportedResolution;
    /// <summary>
    /// Static, so other classes can read the last applied values without a reference to the panel.
    /// ApplySetting, ResetToDefault and RefreshResolutionSupportList write them.
    /// </summary>
    public static Resolution currentResolution;
    public static FullScreenMode currentFullScreenMode;
    /// <summary>
    /// Width over height of the system display, rounded to two places: 1920x1080 gives 1.78.
    /// GetResolutions keeps only modes with the same rounded ratio.
    /// </summary>
    private double currentRatio;
    public static int currentResolutionIndex;
    private int currentVSyncOption;
    private float currentGammaOption;
    
    /// <summary>
    /// Index 1 is the vsync entry of vSyncOptionStr. Gamma 50 is the middle of the 0..100 bar,
    /// which maps to a camera gamma of 0.
    /// </summary>
    private int defaultVSyncOption = 1; /* Vsync */
    private float defaultGammaOption = 50; /* center */

    [HideInInspector] public bool isGammaPanelOpened;

    private void Start()
    {
        // Setup option in group list
        string[] fullScreenModeDisplayOption = Enum.GetNames(typeof(FullScreenMode));
        // Turns each FullScreenMode name into a display key, so list index i matches the i-th
        // declared enum name. Casting CurrentValue back to FullScreenMode relies on the enum's
        // values following that declaration order.
        for (int i = 0; i < fullScreenModeDisplayOption.Length; i++)
        { fullScreenModeDisplayOption[i] = "option_setting_" + fullScreenModeDisplayOption[i]; }

        // Re-reads saved values whenever the menu's apply event fires. It is unsubscribed in
        // OnDestroy so the static event stops calling a destroyed panel.
        GameMenuEvents.OnclickApplySetting += FetchSettingValues;
        
        // SAS 124 remember the ratio, to stick with it
        currentRatio = Math.Round((double)Display.main.systemWidth / Display.main.systemHeight, 2);
        currentFullScreenMode = Screen.fullScreenMode;
        windowModeOption.SetupList(fullScreenModeDisplayOption);
        windowModeOption.SetupCallback(SetFullScreenMode);

        // Must run before FetchSettingValues, which matches saved sizes against
        // supportedResolution, and before ApplySetting, which indexes it.
        RefreshResolutionSupportList();

        resolutionOption.SetupCallback(SetResolution);
        vSyncOption.SetupList(vSyncOptionStr);
        vSyncOption.SetupCallback(SetVSync);

        gammaOption.SetMinMaxValue(0, 100);
        gammaOption2.SetMinMaxValue(0, 100);
        
        // Loading and then applying makes the saved settings take effect at startup, not only when
        // the panel opens.
        FetchSettingValues();
        ApplySetting();

    }
    private void OnDestroy()
    {
        GameMenuEvents.OnclickApplySetting -= FetchSettingValues;
    }

    /// <summary>
    /// The same pair runs on each opening, so edits left in the controls without applying are
    /// replaced by the saved values.
    /// </summary>
    protected override void OnOpenPopUp()
    {
        FetchSettingValues();
        ApplySetting();
    }

    /// <summary>
    /// Loads saved values into the controls. The resolution branch runs only when all three keys
    /// exist, and it calls Screen.SetResolution itself for the matching size. If the saved size is
    /// no longer in supportedResolution, neither control changes here, and resolutionOption keeps
    /// the index RefreshResolutionSupportList chose.
    /// </summary>
    void FetchSettingValues()
    {
        // Remembered resolution?
        if (PlayerPrefs.HasKey("Resolution-width") && PlayerPrefs.HasKey("Resolution-height") && PlayerPrefs.HasKey("FullScreenMode")) {
            // Check if still supported..
            int width = PlayerPrefs.GetInt("Resolution-width");
            int height = PlayerPrefs.GetInt("Resolution-height");

            int i = 0;
            // Linear search. GetResolutions removes repeated sizes, so at most one entry matches,
            // and i is its index in resolutionOption.
            foreach (Resolution resolution in supportedResolution)
            {
                if (resolution.height == height && resolution.width == width)
                {
                    currentResolution = resolution;
                    currentFullScreenMode = (FullScreenMode)windowModeOption.CurrentValue;
                    windowModeOption.InitDefaultValue(PlayerPrefs.GetInt("FullScreenMode"));
                    Screen.SetResolution(width, height, (FullScreenMode)windowModeOption.CurrentValue);
                    InputSystemManager.Inst.UpdateCursorState((FullScreenMode)windowModeOption.CurrentValue);
                    resolutionOption.InitDefaultValue(i);
                }
                i++;

            }

        } else {
            
            // With no saved settings, the control shows the mode the screen had when Start ran.
            windowModeOption.InitDefaultValue((int)currentFullScreenMode);
        }

        
        /* Get VSync option */
        if (PlayerPrefs.HasKey("VSync"))
        {
            currentVSyncOption = PlayerPrefs.GetInt("VSync");
        }
        else
        {
            currentVSyncOption = defaultVSyncOption;
        }
        vSyncOption.InitDefaultValue(currentVSyncOption);

        /* Get gamma option */
        if (PlayerPrefs.HasKey("Gamma")){
            currentGammaOption = PlayerPrefs.GetFloat("Gamma");
        } else {
            currentGammaOption = defaultGammaOption;
        }
        
        // Both bars get the same value so they stay in step.
        gammaOption.InitDefaultValue(currentGammaOption);
        gammaOption2.InitDefaultValue(currentGammaOption);
    }

    public void SetResolution(int option)
    {
        EnableApplyButton();
    }

    /// <summary>
    /// Rebuilding the list also moves resolutionOption back to the entry matching the current
    /// screen size, or to the last entry.
    /// </summary>
    public void SetFullScreenMode(int option)
    {
        EnableApplyButton();
        // Incase we're switching between display mode that doesnt have the same supported resolution.
        RefreshResolutionSupportList();
    }

    private void SetVSync(int option)
    {
        EnableApplyButton();
    }

    /// <summary>
    /// Maps the 0..100 value to the red channel of the preview image (50 gives 0.5). It also maps
    /// it to a camera gamma of -1..1: 0 gives -1, 50 gives 0, 100 gives 1.
    /// </summary>
    void ApplyCurrentGammaValue()
    {
        gammaImage.color = new Color(currentGammaOption / 100, 1f, 1f, 1f);
        CameraPostProcessAutoFocus.SetGamma(currentGammaOption / 50 - 1);
    }

    /// <summary>
    /// Fills resolutionOption with "W x H" labels and selects the entry equal to the current Screen
    /// size; with no match the last entry stays selected. Example: with a list of 1280x720 and
    /// 1920x1080 and the screen at 1280x720, index 0 is chosen.
    /// </summary>
    void RefreshResolutionSupportList()
    {
        supportedResolution = GetResolutions();
        // Falls back to every mode when none shares the display's rounded ratio.
        if (supportedResolution.Count == 0)
            supportedResolution = GetResolutions(false);
        
        string[] resolutionSupportList = new string[supportedResolution.Count];  
        // This local shadows the static field, which is why the static is assigned through the
        // class name after the loop.
        int currentResolutionIndex = supportedResolution.Count - 1; /* defaults to highest */

        for (int i = 0; i < supportedResolution.Count; i++)
        {
            resolutionSupportList[i] = supportedResolution[i].width + " x " + supportedResolution[i].height;
            
            // check current resolution, if it matches, store the index
            if (Screen.width == supportedResolution[i].width) {
                if (Screen.height == supportedResolution[i].height) {
                    currentResolutionIndex = i;
                }
            }
        }

        DisplayManager.currentResolutionIndex = currentResolutionIndex;
        currentResolution = supportedResolution[currentResolutionIndex];
        resolutionOption.SetupList(resolutionSupportList);
        resolutionOption.InitDefaultValue(currentResolutionIndex);
        resolutionOption.SetText(currentResolution.width + " x " + currentResolution.height);
    }

    /// <summary>
    /// Turns Screen.resolutions into one Resolution per width/height pair. With fixedRatio, modes
    /// whose rounded ratio differs from currentRatio are dropped: on a 1.78 display 1280x720 (1.78)
    /// stays and 1280x1024 (1.25) goes. When a size appears at several refresh rates, the rate of
    /// its last entry in Screen.resolutions is kept.
    /// </summary>
    List<Resolution> GetResolutions(bool fixedRatio = true)
    {
        Resolution[] resolutionList = Screen.resolutions;
        // Tuple compares by value, so repeated entries of one size collapse into a single set item
        // and a single dictionary key.
        HashSet<Tuple<int, int>> resolutionFilter = new HashSet<Tuple<int, int>>();
        Dictionary<Tuple<int, int>, int  /*refresh rate*/> localList= new Dictionary<Tuple<int, int>, int>() ;
        
        // Filter unneccesary resolutions for combobox
        for (int i = 0; i < resolutionList.GetLength(0); i++)
        {
            if (fixedRatio)
            {
                // only add the resolutions with same ratio
                if (Math.Round((double)resolutionList[i].width / resolutionList[i].height, 2) != currentRatio)
                { continue; }
            }

            Tuple<int, int> resolutionChecker = new Tuple<int, int>(resolutionList[i].width, resolutionList[i].height);
            resolutionFilter.Add(resolutionChecker);

            // update the latest refresh rate
            if (!localList.ContainsKey(resolutionChecker))
                localList.Add(resolutionChecker, resolutionList[i].refreshRate);
            else
                localList[resolutionChecker] = resolutionList[i].refreshRate;
        }

        List<Resolution> sourceResolution = new List<Resolution>(resolutionFilter.Count);
        foreach (var item in resolutionFilter)
        {
            // Only width, height and refresh rate are set on the new Resolution.
            Resolution resolution = new Resolution();
            resolution.width = item.Item1;
            resolution.height = item.Item2;
            if (localList.TryGetValue(item, out int refreshRate))
            { resolution.refreshRate = refreshRate; }

            sourceResolution.Add(resolution);
        }

        return sourceResolution;
    }

    /// <summary>
    /// Turns the vsync index into Unity settings. A target frame rate of -1 means no explicit cap.
    /// Indices 2 to 5 turn vsync off and cap the frame rate at 30, 60, 120 or 144. An index outside
    /// 0..5 leaves the frame rate as it was.
    /// </summary>
    void ApplyVSyncOption()
    {
        switch (currentVSyncOption)
        {
            case 0 /* off */:
                QualitySettings.vSyncCount = 0;
                Application.targetFrameRate = -1;
                break;
            case 1 /* syncOn */:
                QualitySettings.vSyncCount = 1;
                Application.targetFrameRate = -1;
                break;
            /* framelimiter */
            case 2: //30
                QualitySettings.vSyncCount = 0;
                Application.targetFrameRate = 30;
                break;
            case 3: // 60
                QualitySettings.vSyncCount = 0;
                Application.targetFrameRate = 60;
                break;
            case 4: // 120
                QualitySettings.vSyncCount = 0;
                Application.targetFrameRate = 120;
                break;
            case 5: // 144
                QualitySettings.vSyncCount = 0;
                Application.targetFrameRate = 144;
                break;
            default:
                break;
        }

		// Runs after the switch for every index, so vSyncCount ends as 1 only for index 1.
		QualitySettings.vSyncCount = (currentVSyncOption == 1) ? 1 : 0;
    }

    /// <summary>
    /// Reads every control, so a caller that wants a particular value applied must write it into
    /// the control first, as ResetSetting does. Afterwards it saves and disables the inherited
    /// apply button.
    /// </summary>
    public override void ApplySetting()
    {
        currentFullScreenMode = (FullScreenMode)windowModeOption.CurrentValue;
        currentResolutionIndex = resolutionOption.CurrentValue;
        // Throws if the control's index is outside supportedResolution, so the control must have
        // been set up from the current list.
        currentResolution  = supportedResolution[currentResolutionIndex];
        currentVSyncOption = vSyncOption.CurrentValue;
        currentGammaOption = gammaOption.CurrentValue;


        Screen.SetResolution(currentResolution.width, currentResolution.height, currentFullScreenMode);
        InputSystemManager.Inst.UpdateCursorState(currentFullScreenMode);
        
        ApplyVSyncOption();
        ApplyCurrentGammaValue();
        SaveToPlayerPref();

        if (applyButton)
            applyButton.interactable = false;
    }

    /// <summary>
    /// Writes the last applied fields back into the controls, then reapplies. It discards unapplied
    /// edits and, through ResetToDefault, applies the defaults.
    /// </summary>
    public override void ResetSetting()
    {
        resolutionOption.InitDefaultValue(currentResolutionIndex);
        windowModeOption.InitDefaultValue((int)currentFullScreenMode);
        vSyncOption.InitDefaultValue(currentVSyncOption);
        gammaOption.InitDefaultValue(currentGammaOption);
        gammaOption2.InitDefaultValue(currentGammaOption);
        
        ApplySetting();
        SaveToPlayerPref();
    }

    public override void ResetToDefault()
    {
        // FullScreenMode value 0 is ExclusiveFullScreen.
        currentFullScreenMode = 0; /* exclusive */

        int highestIndex = 0;
        int highestResolution = 0;
        // Picks the largest pixel area: 1920x1080 (2,073,600) beats 1280x720 (921,600). The strict
        // < keeps the first of equal areas.
        for (int i = 0; i < supportedResolution.Count; i++)
        {
            if (highestResolution < supportedResolution[i].width * supportedResolution[i].height)
            {
                highestIndex  = i;
                highestResolution = supportedResolution[i].width * supportedResolution[i].height;
            }
        }
        
        currentResolution = supportedResolution[highestIndex];
        currentResolutionIndex = highestIndex;

        currentVSyncOption = defaultVSyncOption;
        currentGammaOption = defaultGammaOption;

        // ResetSetting pushes these defaults into the controls and applies them.
        ResetSetting();
    }

    /// <summary>
    /// Stores the size rather than the index, because the index shifts whenever the list is
    /// rebuilt; FetchSettingValues looks the size up again.
    /// </summary>
    protected override void SaveToPlayerPref()
    {
        // Resolution
        PlayerPrefs.SetInt("Resolution-width", currentResolution.width);
        PlayerPrefs.SetInt("Resolution-height", currentResolution.height);
        PlayerPrefs.SetInt("FullScreenMode", windowModeOption.CurrentValue);
        
        // VSync
        PlayerPrefs.SetInt("VSync", currentVSyncOption);
        // Gamma
        PlayerPrefs.SetFloat("Gamma", currentGammaOption);
        
        base.SaveToPlayerPref();
    }

    /// <summary>
    /// Only plays the transition and sets the flag. The gamma values are applied when the panel
    /// closes.
    /// </summary>
    public void OpenGammaCalibrationPanel()
    {
        gammaPanelUiTransition.PlayTransitionIn();
        isGammaPanelOpened = true;
    }

    public void CloseGammaCalibrationPanel()
    {
        gammaPanelUiTransition.PlayTransitionOut();
        isGammaPanelOpened = false;
        // Closing commits whatever the gamma bars now hold, since ApplySetting reads gammaOption.
        ApplySetting();
    }

    /// <summary>
    /// Live preview from the first bar. It mirrors the value onto the second bar and sets the
    /// preview colour and camera gamma with the same mapping as ApplyCurrentGammaValue.
    /// currentGammaOption and PlayerPrefs stay unchanged until ApplySetting.
    /// </summary>
    public void SetGammaValue(float val)
    {
        gammaOption2.InitDefaultValue(val);
        gammaImage.color = new Color(val / 100, 1f, 1f, 1f);
        val = val / 50 - 1;
        CameraPostProcessAutoFocus.SetGamma(val);
        EnableApplyButton();
    }

    /// <summary>
    /// Same as SetGammaValue with the roles of the two bars swapped.
    /// </summary>
    public void SetGamma2Value(float val)
    {
        gammaOption.InitDefaultValue(val);
        gammaImage.color = new Color(val / 100, 1f, 1f, 1f);
        val = val / 50 - 1;
        CameraPostProcessAutoFocus.SetGamma(val);
        EnableApplyButton();
    }
}
