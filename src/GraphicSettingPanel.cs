/*
 * Turns seven graphics option indices into engine and render settings: quality level, camera far
 * clip, volumetric clouds, skybox and atmosphere samples, shadows, SSAO and depth of field. Awake
 * fills the option groups, loads clamped indices from PlayerPrefs (or the default constants), and
 * marks an apply as pending; Update runs that apply once the depth-of-field object, CameraManager
 * and the main camera exist. ApplySetting reads the widgets into the fields, saves them, then
 * drives the renderer. The two static helpers read PlayerPrefs and the active scene name rather
 * than the panel's fields, so they work without a panel instance.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GraphicSettingPanel : AbstractSettingPanel
{
    [SerializeField] private OptionGroupList textureQualityOption;

    /// <summary>
    /// The selected position is passed straight to QualitySettings.SetQualityLevel, so it picks a
    /// project quality level by index: 0 for low up to 2 for high.
    /// </summary>
    private string[] textureQualityOptionStr = new[]
    {
        "option_setting_low",
        "option_setting_moderate",
        "option_setting_high"
    };

    [SerializeField] private OptionGroupList renderDistanceOption;

    /// <summary>
    /// Indices 0..3 give far clip planes of 12500, 25000, 50000 and 100000, doubling at each step.
    /// </summary>
    private string[] renderDistanceOptionStr = new[]
    {
        "option_setting_near",
        "option_setting_moderate",
        "option_setting_far",
        "option_setting_maximum"
    };

    [SerializeField] private OptionGroupList vCloudOption;

    /// <summary>
    /// Index 0 turns the cloud feature off; higher indices become step counts in ApplySetting.
    /// </summary>
    private string[] vCloudOptionStr = new[]
    {
        "option_setting_off",
        "option_setting_8samples",
        "option_setting_16samples",
        "option_setting_32samples",
        "option_setting_64samples"
    };

    [SerializeField] private OptionGroupList skyboxOption;

    /// <summary>
    /// Indices 0 and 1 both use one sample; they differ only in that the atmosphere feature needs
    /// an index above 0.
    /// </summary>
    private string[] skyboxOptionStr = new[]
    {
        "option_setting_1samplesatmosphereoff",
        "option_setting_1samples",
        "option_setting_4samples",
        "option_setting_8samples",
        "option_setting_16samples"
    };

    [SerializeField] private OptionGroupList shadowOption;

    /// <summary>
    /// Index 1 (partial) turns shadows on or off by scene in
    /// UpdateEnableShadowCastingRenderFeature.
    /// </summary>
    private string[] shadowOptionStr = new[]
    {
        "option_setting_off",
        "option_setting_partialshadow",
        "option_setting_on"
    };

    [SerializeField] private OptionGroupList ssaoOption;

    private string[] ssaoOptionStr = new[]
    {
        "option_setting_off",
        "option_setting_on"
    };

    [SerializeField] private OptionGroupList blurOption;

    private string[] blurOptionStr = new[]
    {
        "option_setting_off",
        "option_setting_on"
    };

    /// <summary>
    /// Used when a key is missing and by ResetToDefault; for example, shadows start partial, SSAO
    /// on, and blur and clouds off.
    /// </summary>
    private const int defaultTextureQualityOption = 2;
    private const int defaultRenderDistanceOption = 2;
    private const int defaultVCloudOption = 0;
    private const int defaultSkyboxOption = 2;
    private const int defaultShadowOption = 1;
    private const int defaultSsaoOption = 1;
    private const int defaultBlurOption = 0;

    private int currentTextureQualityOption;
    private int currentRenderDistanceOption;
    private int currentVCloudOption;
    private int currentSkyboxOption;
    private int currentShadowOption;
    private int currentSsaoOption;
    private int currentBlurOption;

    /// <summary>
    /// Defers the first apply, since ApplySetting uses Camera.main, CameraManager.Inst and the
    /// depth-of-field control, which may not exist yet during Awake.
    /// </summary>
    private bool isPendingApplySetting;

    private void Awake()
    {
        SetupOptionGroupValue();
        SetupDataFromPlayerPrefs();
        isPendingApplySetting = true;
    }

    private void Update()
    {
        // The flag is cleared before applying, so this runs once per Awake and not on every frame.
        if (isPendingApplySetting && CameraPostProcessAutoFocus.dof != null && CameraManager.Inst != null && Camera.main != null)
        {
            isPendingApplySetting = false;
            ApplySetting();
        }
    }

    /// <summary>
    /// Stored indices are clamped to the label range, so a stored 7 for render distance becomes 3
    /// and a negative value becomes 0; a missing key uses the default constant.
    /// </summary>
    private void SetupDataFromPlayerPrefs()
    {
        if (PlayerPrefs.HasKey("TextureQualityOption"))
            currentTextureQualityOption = Mathf.Clamp(PlayerPrefs.GetInt("TextureQualityOption"), 0, textureQualityOptionStr.Length - 1);
        else
            currentTextureQualityOption = defaultTextureQualityOption;

        if (PlayerPrefs.HasKey("RenderDistanceOption"))
            currentRenderDistanceOption = Mathf.Clamp(PlayerPrefs.GetInt("RenderDistanceOption"), 0, renderDistanceOptionStr.Length - 1);
        else
            currentRenderDistanceOption = defaultRenderDistanceOption;

        if (PlayerPrefs.HasKey("VCloudOption"))
            currentVCloudOption = Mathf.Clamp(PlayerPrefs.GetInt("VCloudOption"), 0, vCloudOptionStr.Length - 1);
        else
            currentVCloudOption = defaultVCloudOption;

        if (PlayerPrefs.HasKey("SkyboxOption"))
            currentSkyboxOption = Mathf.Clamp(PlayerPrefs.GetInt("SkyboxOption"), 0, skyboxOptionStr.Length - 1);
        else
            currentSkyboxOption = defaultSkyboxOption;

        if (PlayerPrefs.HasKey("ShadowOption"))
            currentShadowOption = Mathf.Clamp(PlayerPrefs.GetInt("ShadowOption"), 0, shadowOptionStr.Length - 1);
        else
            currentShadowOption = defaultShadowOption;

        if (PlayerPrefs.HasKey("SsaoOption"))
            currentSsaoOption = Mathf.Clamp(PlayerPrefs.GetInt("SsaoOption"), 0, ssaoOptionStr.Length - 1);
        else
            currentSsaoOption = defaultSsaoOption;

        if (PlayerPrefs.HasKey("Blur-Type"))
            currentBlurOption = Mathf.Clamp(PlayerPrefs.GetInt("Blur-Type"), 0, blurOptionStr.Length - 1);
        else
            currentBlurOption = defaultBlurOption;

        // Puts the loaded indices into the widgets, which ApplySetting later reads.
        textureQualityOption.InitDefaultValue(currentTextureQualityOption);
        renderDistanceOption.InitDefaultValue(currentRenderDistanceOption);
        vCloudOption.InitDefaultValue(currentVCloudOption);
        skyboxOption.InitDefaultValue(currentSkyboxOption);
        shadowOption.InitDefaultValue(currentShadowOption);
        ssaoOption.InitDefaultValue(currentSsaoOption);
        blurOption.InitDefaultValue(currentBlurOption);
    }

    protected override void OnOpenPopUp()
    {
        // Reloading on open drops any widget change that was never applied.
        SetupDataFromPlayerPrefs();
        base.OnOpenPopUp();
    }

    private void SetupOptionGroupValue()
    {
        textureQualityOption.SetupList(textureQualityOptionStr);
        textureQualityOption.SetupCallback(EnableApplyButton);

        renderDistanceOption.SetupList(renderDistanceOptionStr);
        renderDistanceOption.SetupCallback(EnableApplyButton);

        vCloudOption.SetupList(vCloudOptionStr);
        vCloudOption.SetupCallback(EnableApplyButton);

        skyboxOption.SetupList(skyboxOptionStr);
        skyboxOption.SetupCallback(EnableApplyButton);

        shadowOption.SetupList(shadowOptionStr);
        shadowOption.SetupCallback(EnableApplyButton);

        ssaoOption.SetupList(ssaoOptionStr);
        ssaoOption.SetupCallback(EnableApplyButton);

        blurOption.SetupList(blurOptionStr);
        blurOption.SetupCallback(EnableApplyButton);
    }

    /// <summary>
    /// Takes the index only to match the callback signature; any change simply enables the apply
    /// button.
    /// </summary>
    private void EnableApplyButton(int notUsing)
    {
        EnableApplyButton();
    }

    public override void ApplySetting()
    {
        currentTextureQualityOption = textureQualityOption.CurrentValue;
        currentRenderDistanceOption = renderDistanceOption.CurrentValue;
        currentVCloudOption = vCloudOption.CurrentValue;
        currentSkyboxOption = skyboxOption.CurrentValue;
        currentShadowOption = shadowOption.CurrentValue;
        currentSsaoOption = ssaoOption.CurrentValue;
        currentBlurOption = blurOption.CurrentValue;
        // Saving comes before the render changes because the two static helpers called below read
        // "SkyboxOption" and "ShadowOption" from PlayerPrefs, not from the fields.
        SaveToPlayerPref();

        // The true argument also applies the expensive changes of the quality level switch.
        QualitySettings.SetQualityLevel(currentTextureQualityOption, true);

        // There is no default case, so an index outside 0..3 leaves the far clip plane as it was.
        switch (currentRenderDistanceOption)
        {
            case 0:
                Camera.main.farClipPlane = 12500f;
                break;
            case 1:
                Camera.main.farClipPlane = 25000f;
                break;
            case 2:
                Camera.main.farClipPlane = 50000f;
                break;
            case 3:
                Camera.main.farClipPlane = 100000f;
                break;
        }

        if (currentVCloudOption == 0)
        {
            TimeOfDay.Inst.SetRenderFeatureActive("VCloud", false);
            // This shader global is inverted: 1 disables the clouds and 0 enables them.
            Shader.SetGlobalFloat("_DisableHomemadeVCloud", 1.0f);
        }
        else
        {
            TimeOfDay.Inst.SetRenderFeatureActive("VCloud", true);
            Shader.SetGlobalFloat("_DisableHomemadeVCloud", 0.0f);
            // option 1 is 8 samples  2 ^       (2 + option)
            // option 2 is 16 samples 2 ^       (2 + option)
            // option 3 is 32 samples 2 ^       (2 + option)
            // option 4 is 64 samples 2 ^       (2 + option)
            CameraManager.Inst.SetFullVolumetricCloudSteps((int)Mathf.Pow(2, (2 + currentVCloudOption)));
        }

        // Downsampling is turned on whatever the cloud option is.
        CameraManager.Inst.SetFullVolumetricCloudDownSample(true);

        // The atmosphere is on only for a skybox index above 0 in a scene from the second group of
        // the helper.
        UpdateEnableAtmosphereRenderFeature();

        switch (currentSkyboxOption)
        {
            // option 0 is 1 samples,   atmosphere OFF
            case 0:
                TimeOfDay.Inst.SetSkyboxAndAtmosphereSample(1);
                break;
            // option 1 is 1 samples,   atmosphere ON
            case 1:
                TimeOfDay.Inst.SetSkyboxAndAtmosphereSample(1);
                break;
            // option 2 is 4 samples,   atmosphere ON
            case 2:
                TimeOfDay.Inst.SetSkyboxAndAtmosphereSample(4);
                break;
            // option 3 is 8 samples,   atmosphere ON
            case 3:
                TimeOfDay.Inst.SetSkyboxAndAtmosphereSample(8);
                break;
            // option 4 is 16 samples,  atmosphere ON
            case 4:
                TimeOfDay.Inst.SetSkyboxAndAtmosphereSample(16);
                break;
        }

        // Options 0, 1 , 2 are off, partial, and full.

        UpdateEnableShadowCastingRenderFeature();

        //Bool SSAO
        TimeOfDay.Inst.SetRenderFeatureActive("SSAO", currentSsaoOption == 1);

        //Bool BLUR
        CameraPostProcessAutoFocus.EnableDof(currentBlurOption == 1);
    }

    /// <summary>
    /// Restores the widgets from the fields, then applies and saves, so after this call the
    /// renderer matches the last committed choices.
    /// </summary>
    public override void ResetSetting()
    {
        textureQualityOption.InitDefaultValue(currentTextureQualityOption);
        renderDistanceOption.InitDefaultValue(currentRenderDistanceOption);
        vCloudOption.InitDefaultValue(currentVCloudOption);
        skyboxOption.InitDefaultValue(currentSkyboxOption);
        shadowOption.InitDefaultValue(currentShadowOption);
        ssaoOption.InitDefaultValue(currentSsaoOption);
        blurOption.InitDefaultValue(currentBlurOption);

        ApplySetting();
        SaveToPlayerPref();
    }

    /// <summary>
    /// Sets the fields to the constants; ResetSetting copies them into the widgets and applies
    /// them, and the repeated apply and save after it act on the same values.
    /// </summary>
    public override void ResetToDefault()
    {
        currentTextureQualityOption = defaultTextureQualityOption;
        currentRenderDistanceOption = defaultRenderDistanceOption;
        currentVCloudOption = defaultVCloudOption;
        currentSkyboxOption = defaultSkyboxOption;
        currentShadowOption = defaultShadowOption;
        currentSsaoOption = defaultSsaoOption;
        currentBlurOption = defaultBlurOption;

        ResetSetting();
        ApplySetting();
        SaveToPlayerPref();
    }

    /// <summary>
    /// Keys match SetupDataFromPlayerPrefs and the two static helpers, so renaming one requires
    /// renaming all of them.
    /// </summary>
    protected override void SaveToPlayerPref()
    {
        PlayerPrefs.SetInt("TextureQualityOption", currentTextureQualityOption);
        PlayerPrefs.SetInt("RenderDistanceOption", currentRenderDistanceOption);
        PlayerPrefs.SetInt("VCloudOption", currentVCloudOption);
        PlayerPrefs.SetInt("SkyboxOption", currentSkyboxOption);
        PlayerPrefs.SetInt("ShadowOption", currentShadowOption);
        PlayerPrefs.SetInt("SsaoOption", currentSsaoOption);
        PlayerPrefs.SetInt("Blur-Type", currentBlurOption);
        base.SaveToPlayerPref();
    }

    /// <summary>
    /// GetInt gives 0 for a missing key, so the atmosphere is off. Scene names in neither list also
    /// leave locationOption false. For example, skybox 2 in "TRAVEL" gives on, and in "PORT" gives
    /// off.
    /// </summary>
    public static void UpdateEnableAtmosphereRenderFeature()
    {
        bool visualOption = PlayerPrefs.GetInt("SkyboxOption")>0;
        bool locationOption = false;
        switch (SceneManager.GetActiveScene().name)
        {
            case "LanguageSelection":
            case "PersistenceScene":
            case "PORT":
            case "MAINMENU":
            case "PVPMenu":
            case "TUTORIAL_SHIPYARD":
            case "ShipyardLoadout":
            case "Shipyard":
                locationOption = false;
                break;
            case "BATTLE":
            case "TRAVEL":
            case "PVP":
            case "DriveSimulator":
            case "TUTORIAL_COMBAT":
                locationOption = true;
                break;
        }
        TimeOfDay.Inst.SetRenderFeatureActive("Atmosphere", visualOption && locationOption);
    }

    public static void UpdateEnableShadowCastingRenderFeature()
    {
        // A missing key reads as 0 and turns shadows off; a value outside 0..2 matches no branch
        // and leaves the shadow state unchanged.
        int option = PlayerPrefs.GetInt("ShadowOption");
        // 0 is OFF
        if (option == 0)
        {
            TimeOfDay.Inst.SetShadow(false);
        }
        // 2 is ON
        else if (option == 2)
        {
            TimeOfDay.Inst.SetShadow(true);
        }
        // 1 is PARTIAL SHADOW
        else if (option == 1)
        {
            // Partial means shadows are off only in "PORT" and "MAINMENU" and on in every other
            // scene.
            string scene = SceneManager.GetActiveScene().name;
            if (scene == "PORT" || scene == "MAINMENU")
            {
                TimeOfDay.Inst.SetShadow(false);
            }
            else
            {
                TimeOfDay.Inst.SetShadow(true);
            }
        }
    }
}
