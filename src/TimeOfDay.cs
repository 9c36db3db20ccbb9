/*
 * Drives a 24-hour lighting cycle, turning a time in hours into sun colour, intensity, shadow
 * strength, ambient light, atmosphere multipliers and a global sun direction through inspector
 * curves and gradients. The time reaches UpdateLighting from Update's auto clock, the debug
 * slider, inspector edits through OnValidate, SetTimeOfDay and active-scene changes, and override
 * mode blocks only the SetTimeOfDay path. A debug canvas offers a slider, auto-clock and override
 * toggles, and a dropdown that shows one object at a time. The canvas is visible only when a local
 * flag and a global UI manager agree. The class also keeps a list of lighthouses whose flares are
 * switched together, and forwards render settings.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Runs in edit mode too, so OnValidate and Update can run outside play, and the
/// Application.isPlaying checks below separate the two cases.
/// </summary>
[ExecuteInEditMode]
public class TimeOfDay : MonoBehaviour {
    List<LightHouseComponent> lightHouseList = new List<LightHouseComponent>();

    public static TimeOfDay Inst;
    void Awake() {
        Inst = this;
    }

    /// <summary>
    /// Invoked with the hour at the start of each UpdateLighting in play mode, before the sunlight
    /// null check, so listeners are notified even when no light is assigned.
    /// </summary>
    public Action<float> OnUpdateLightingCallback;

    [Header("Setup")]
    [SerializeField] Light sunlight;
    [SerializeField] Light sunlightForPreview;
    [SerializeField] Material skyboxMat;
    [SerializeField] Material postProcessMat;
    [SerializeField] AnimationCurve lightIntensityCurve;
    [SerializeField] Gradient lightColorCurve;
    [SerializeField] AnimationCurve shadowStrengthCurve;
    [SerializeField] AnimationCurve cityLightCurve;
    [GradientUsage(true)]
    [SerializeField] Gradient ambientColorCurve;
    [SerializeField] AnimationCurve mieMultpCurve;
    [SerializeField] AnimationCurve reileighMultpCurve;
    [SerializeField] AnimationCurve postProcessOutputMultpCurve;
    #region Setup (Solar Azimuth)
    [Header("Setup (Solar Azimuth)")]
    [SerializeField] [Range(-90f, 90f)] float latitude;
    [Range(-1f, 1f)][SerializeField] float offset;
    #endregion

    [SerializeField][Header("Debug")][Range(0f, 24f)] float timeOfDay;
    [SerializeField] float lightIntensity;
    [SerializeField] Color lightColor;
    [SerializeField] float shadowStr;
    [SerializeField] public float cityLightValue;
    [SerializeField] [ColorUsage(false, true)] Color ambientColor;
    [SerializeField] float mieMultpValue;
    [SerializeField] float reileighMultpValue;
    [SerializeField] float postProcessOutputMultpValue;

    #region Debug (Canvas)
    [SerializeField]
    [Header("Debug (Canvas)")]
    Canvas canvas;
    [SerializeField] Slider timeSlider;
    [SerializeField] Toggle autoClockToggle;
    [SerializeField] Toggle overrideToggle;
    [SerializeField] TMP_Dropdown objectSelection;
    [SerializeField] Toggle showEnemySkillsToggle;
    #endregion

    #region Debug (Object Selection)
    [SerializeField]
    [Header("Debug (Object Selection)")]
    GameObject[] objects;
    #endregion

    #region RenderFeature
    [Header("RenderFeature")]
    [SerializeField] RenderFeatureToggler renderFeatureToggler;
    [SerializeField] UniversalRenderPipelineAsset renderPipelineAsset;
    #endregion

    bool uiShouldVisible;
    bool isOverrideTime;

    /// <summary>
    /// Property IDs are resolved in Start, and isShaderIdReady tells UpdateLighting whether the sun
    /// vector and colour IDs can be used yet, since OnValidate can run before Start.
    /// </summary>
    int unscaledTimeShaderId;
    int cityLightEmissionShaderId;
    int globalSunDirShaderId;
    int globalSunColorShaderId;
    bool isShaderIdReady;

    #region Override Skybox Material Param
    public void SetTimeOfDay(float time) {
        // Add: To override time
        if (isOverrideTime) {
            return;
        }

        SetTimeOfDay_Internal(time);
    }
    public bool IsDebugShowEnemySkills() {
        return showEnemySkillsToggle.isOn;
    }
    #endregion

    public void SetTimeOfDayVisible(bool isVisible) {
        uiShouldVisible = isVisible;
        ApplyProperCanvasVisibility();
    }

    public void SetOverrideTimeOfDay(bool isOverride) {
        isOverrideTime = isOverride;
    }

    public void SetRenderFeatureActive(string key, bool toActive) {
        renderFeatureToggler.SetRenderFeatureActive(key, toActive);
    }

    public void SetSkyboxAndAtmosphereSample(int sample) {
        skyboxMat.SetFloat("_Sample", sample);
        postProcessMat.SetFloat("_Sample", sample);
    }

    public void SetShadow(bool toActive) {
        sunlight.shadows = toActive ? LightShadows.Soft : LightShadows.None;
        sunlightForPreview.shadows = toActive ? LightShadows.Soft : LightShadows.None;
    }

    public void SetRenderScale(float renderScale) {
        renderPipelineAsset.renderScale = renderScale;
    }

    void Start()
    {
        if (Application.isPlaying) {
            if (GlobalUiVisibilityManager.inst != null)
            {
                GlobalUiVisibilityManager.inst.OnGlobalUiVisibilityChanged += OnGlobalUiVisibilityChange;
            }
        }

        // Reapplies lighting when the active scene changes, because RenderSettings such as ambient
        // light belong to the active scene.
        SceneManager.activeSceneChanged += this.OnActiveSceneChanged;

        if (timeSlider != null) {
            timeSlider.onValueChanged.AddListener(SetTimeOfDay_Internal);
        }

        if (overrideToggle != null)
        {
            overrideToggle.onValueChanged.AddListener(SetOverrideTime);
        }

        // Dropdown options are built in the order of objects, so a selected index maps straight
        // onto the array in OnSelectObject.
        if (objectSelection != null) {
            List<string> names = new List<string>();
            foreach (var item in objects) {
                names.Add(item.name);
            }

            objectSelection.ClearOptions();
            objectSelection.AddOptions(names);
            objectSelection.onValueChanged.AddListener(OnSelectObject);
        }

        unscaledTimeShaderId = Shader.PropertyToID("_UnscaledTime");
        cityLightEmissionShaderId = Shader.PropertyToID("_CityLightEmission");
        globalSunDirShaderId = Shader.PropertyToID("_GlobalSunDirection");
        globalSunColorShaderId = Shader.PropertyToID("_GlobalSunColor");
        isShaderIdReady = true;

        Shader.SetGlobalFloat("_DisableHomemadeVCloud", 0f);
        Shader.SetGlobalInteger("_SkySample", 16);
    }

    void OnGlobalUiVisibilityChange(bool newVisibility)
    {
        ApplyProperCanvasVisibility();
    }

    void ApplyProperCanvasVisibility() {
        if (GlobalUiVisibilityManager.inst != null)
        {
            // The canvas shows only when both the global UI flag and the local request are true;
            // with no manager present, the canvas is left as it is.
            canvas.enabled = GlobalUiVisibilityManager.inst.globalUiVisibility && uiShouldVisible;
        }
    }

    void OnDestroy() {
        if (GlobalUiVisibilityManager.inst != null)
        {
            GlobalUiVisibilityManager.inst.OnGlobalUiVisibilityChanged -= OnGlobalUiVisibilityChange;
        }
    }

    void OnSelectObject(int idx) {
        for (int i = 0; i < objects.Length; ++i) {
            // Only the object at idx stays active, and an index outside the array deactivates all
            // of them.
            objects[i].SetActive(i == idx);
        }
    }

    void SetTimeOfDay_Internal(float time) {
        timeOfDay = time;
        UpdateLighting();
    }

    void OnActiveSceneChanged(Scene fromScene, Scene toScene) {
        UpdateLighting();
    }

    void OnValidate() {
        if (!Application.isEditor)
        {
            return;
        }

        if (sunlight == null) {
            return;
        }

        if (Application.isPlaying) {
            if (autoClockToggle != null && !autoClockToggle.isOn) {
                return;
            }
        }

        if (timeSlider != null) {
            timeSlider.value = timeOfDay;
        }
        UpdateLighting();
    }

    void UpdateLighting() {
        // Add: To do callback
        if (Application.isPlaying) {
            OnUpdateLightingCallback?.Invoke(timeOfDay);
        }

        if (sunlight == null) {
            return;
        }

        #region Object Controller
        lightIntensity = lightIntensityCurve.Evaluate(timeOfDay);
        // Gradients are sampled on 0 to 1, so the hour is divided by 24 (18 h gives 0.75), while
        // the AnimationCurves take the hour directly.
        lightColor = lightColorCurve.Evaluate(timeOfDay / 24f);
        shadowStr = shadowStrengthCurve.Evaluate(timeOfDay);
        cityLightValue = cityLightCurve.Evaluate(timeOfDay);
        ambientColor = ambientColorCurve.Evaluate(timeOfDay / 24.0f);
        mieMultpValue = mieMultpCurve.Evaluate(timeOfDay);
        reileighMultpValue = reileighMultpCurve.Evaluate(timeOfDay);
        postProcessOutputMultpValue = postProcessOutputMultpCurve.Evaluate(timeOfDay);

        sunlight.color = lightColor;
        sunlight.intensity = lightIntensity;
        sunlight.shadowStrength = shadowStr;
        RenderSettings.ambientLight = ambientColor;

        Shader.SetGlobalFloat(cityLightEmissionShaderId, cityLightValue);

        // The vector starts pointing straight down and is tilted along z by offset, so offset 0
        // keeps (0,-1,0). raot1 turns it 15 degrees per hour about z, so with latitude 0 it
        // becomes (1,0,0) at 6 h and (0,1,0) at 12 h. rot2 then tilts the result about -x by
        // latitude.
        Vector3 dir = -Vector3.up;
        dir = Vector3.Normalize(dir + new Vector3(0f, 0f, offset));
        Quaternion raot1 = Quaternion.AngleAxis(timeOfDay * 360f / 24f, Vector3.forward);
        Quaternion rot2 = Quaternion.AngleAxis(latitude, new Vector3(-1f, 0f, 0f));

        if (isShaderIdReady) {
            Shader.SetGlobalVector(globalSunDirShaderId, rot2 * raot1 * dir);
            Shader.SetGlobalColor(globalSunColorShaderId, lightColor * lightIntensity);
        }

        // The light uses the same two rotations applied to a -90 degree x rotation, which points
        // its forward axis up at 0 h, opposite the shader vector, and leaves out the offset tilt.
        sunlight.transform.localRotation = rot2 * raot1 * Quaternion.Euler(-90f, 0f, 0f);
        #endregion
    }

    void Update() {
        if (!Application.isPlaying) {
            return;
        }

        Shader.SetGlobalFloat(unscaledTimeShaderId, Time.unscaledTime);

        if (autoClockToggle != null) {
            if (!autoClockToggle.isOn) {
                return;
            }
        }

        // Advances one hour per second of scaled time and wraps at 24, so 23.99 h plus a 0.02 s
        // frame gives 0.01 h.
        float delta_time = (timeOfDay + Time.deltaTime) % 24;

        if (timeSlider != null) {
            // Setting the slider raises onValueChanged when the value changes, which calls
            // SetTimeOfDay_Internal directly; the SetTimeOfDay call below is the only path when no
            // slider exists.
            timeSlider.value = delta_time;
        }
        SetTimeOfDay(delta_time);
    }

    void SetOverrideTime(bool isOn) {
        isOverrideTime = isOn;

        // Turning override off also switches the auto clock off and hides the slider and the
        // auto-clock toggle, while turning it on shows them.
        if (!isOn) {
            autoClockToggle.isOn = false;
        }

        if (timeSlider != null) {
            if (isOn && !timeSlider.gameObject.activeInHierarchy) {
                timeSlider.gameObject.SetActive(true);
            }

            if (!isOn && timeSlider.gameObject.activeInHierarchy) {
                timeSlider.gameObject.SetActive(false);
            }
        }

        if (autoClockToggle != null) {
            autoClockToggle.gameObject.SetActive(isOn);
        }
    }

    #region LightHouseComponent
    public void RegisterLightHouse(LightHouseComponent lh)
    {
        // The Contains checks keep the list free of duplicates and make removing an unregistered
        // lighthouse do nothing.
        if (lightHouseList.Contains(lh) == false)
        {
            lightHouseList.Add(lh);
        }
    }
    public void UnRegisterLightHouse(LightHouseComponent lh)
    {
        if (lightHouseList.Contains(lh) == true)
        {
            lightHouseList.Remove(lh);
        }
    }
    public void SetLightHouseLenFlares(bool isOn)
    {
        foreach (var item in lightHouseList)
        {
            // Entries whose objects were destroyed without unregistering compare equal to null
            // under Unity's overloaded operator and are skipped.
            if (item != null)
            {
                item.SetAnimBool(isOn);
            }
        }
    }
    #endregion

}
