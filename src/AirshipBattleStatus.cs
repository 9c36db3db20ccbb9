/*
 * Drives the battle HUD for one airship. SetupAirship stores the ship and builds the static parts
 * of the display: the radar sprite, the ammo bar ranges, one arc element per hull side and the
 * firing-chain toggles. UpdateShipStat must be called repeatedly after that, and refreshes turn
 * rate, speed, target distance, ammo, and each side's weapon potency and firing colour. Both read
 * the same stored airship, and UpdateShipStat returns at once until SetupAirship has supplied one.
 * Presets are switched through OnChangePreset, and Update lets keys 1 and 2 turn the two preset
 * toggles on in the battle scene.
 */
using System;

using TMPro;

using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class AirshipBattleStatus : MonoBehaviour
{
    /// <summary>
    /// Set only by SetupAirship; UpdateShipStat does nothing while it is null.
    /// </summary>
    private Airship currentAirship;

    //For radar preset
    [Header("Arc Panel")]
    [SerializeField] private Image topViewImage;
    [SerializeField] private RectTransform arcPanel;

    /// <summary>
    /// One arc element per hull side. Each is hidden when that side's final potency is zero, and is
    /// recoloured on every update by the side's combined firing state.
    /// </summary>
    [SerializeField] private CircularBarElement bowRange;
    [SerializeField] private CircularBarElement portRange;
    [SerializeField] private CircularBarElement sternRange;
    [SerializeField] private CircularBarElement starboardRange;

    [SerializeField] private FiringChainGroup firingChainGroup;

    /// <summary>
    /// Indexed directly by the ship's selected preset index, so it needs an entry for every index
    /// that value can take.
    /// </summary>
    [SerializeField] private Toggle[] presetToggles;

    [SerializeField] private Color firingColor;
    [SerializeField] private Color idleColor;
    [SerializeField] private Color reloadColor;

    [Header("Velocity Panel")]
    [SerializeField] private TextMeshProUGUI turnText;
    [SerializeField] private TextMeshProUGUI velocityText;

    [Header("Cargo & Distance Panel")]
    [SerializeField] private TextMeshProUGUI cargoText;
    [SerializeField] private TextMeshProUGUI distanceText;

    [Header("Part Integrity Panel")]
    [SerializeField] private BarElement ammoBar;

    [Header("Firing Chain Preset Button (Prefab Variant Only)")]
    [SerializeField] private Toggle presetToggle1;
    [SerializeField] private Toggle presetToggle2;

    [SerializeField] private RectTransform firingTipText;

    bool manualGUIShowing;

    /// <summary>
    /// Last hash code seen from the performance system. It starts at 0, so unless the hash is 0,
    /// the first UpdateShipStat call rebuilds the setup GUI again.
    /// </summary>
    int currentHash = 0;
    #region SETUP

    /// <summary>
    /// The airship is stored before SetupTotalPerformanceGUI reads it. The saved preset's toggle is
    /// switched on without notification, so restoring the selection raises no change event, and the
    /// firing-chain group then shows that same preset's chains.
    /// </summary>
    public void SetupAirship(Airship airship)
    {
        currentAirship = airship;

        SetupTotalPerformanceGUI();
        if (firingChainGroup != null)
            firingChainGroup.SetupFiringChain(airship);

        //Setup Preset Button
        if (presetToggles.Length > 0)
        {
            // The selected preset index is read from PlayerManager's airship data rather than from
            // the airship argument.
            int currentPresetDetail = PlayerManager.Inst.Airship.CurrentShipDetailData().SelectingPresetIndex;
            presetToggles[currentPresetDetail].SetIsOnWithoutNotify(true);

            firingChainGroup.SetupFiringChainToggle(PlayerManager.Inst.Airship.GetPreset(currentPresetDetail));
        }
    }

    public void SetupTotalPerformanceGUI()
    {
        AbstractGameModeController.GameMode currentGameMode = SceneController.Inst.GetCurrentGameMode();

        //Load Sprite

        var sprite = Resources.Load<Sprite>("AirshipRadar/T_Radar_" + currentAirship.PrefabId);
        // The radar sprite is looked up by prefab id under Resources/AirshipRadar, and
        // SetNativeSize then sizes the image to that sprite.
        topViewImage.sprite = sprite;
        topViewImage.SetNativeSize();

        //Battle GUI

        //Setup Ammo Bar
        int ammoGen = currentAirship.PerformanceSystem.GetTotalAmmoStorage();
        int ammoStorage = currentAirship.PerformanceSystem.GetCurrentAmmoGeneration();
        // The bar style and ranges are set before any values are written. Both levels start at the
        // current ammo, and only the main value is marked final.
        ammoBar.SetupBarElementStyle(BarElement.EBarElementStyle.Regular);
        ammoBar.SetupSliderValue(ammoGen, ammoStorage);
        ammoBar.SetLv2Value(currentAirship.ResourceSystem.GetCurrentAmmo(), isSetFinalValue: false);
        ammoBar.SetMainValue(currentAirship.ResourceSystem.GetCurrentAmmo(), isSetFinalValue: true);

        //Setup Arc
        int bowStat = (int)currentAirship.PerformanceSystem.GetFinalPotencyOfSection(OrientationTypes.Bow);
        int portStat = (int)currentAirship.PerformanceSystem.GetFinalPotencyOfSection(OrientationTypes.Port);
        int starboardStat = (int)currentAirship.PerformanceSystem.GetFinalPotencyOfSection(OrientationTypes.Starboard);
        int sternStat = (int)currentAirship.PerformanceSystem.GetFinalPotencyOfSection(OrientationTypes.Stern);

        //Get max firing arc
        int bowArc = 0;
        int portArc = 0;
        int starboardArc = 0;
        int sternArc = 0;

        // Each side's arc is the widest BaseFiringArc among its weapon parts. For example, bow
        // parts with arcs 30 and 45 give bowArc 45, and a side with no weapon parts keeps 0.
        var instParts = currentAirship.PartSystem.GetWeaponParts();
        foreach (var part in instParts)
        {
            switch (part.OrientationType)
            {
                case OrientationTypes.Bow:
                    if (bowArc < part.BaseFiringArc) bowArc = part.BaseFiringArc;
                    break;
                case OrientationTypes.Port:
                    if (portArc < part.BaseFiringArc) portArc = part.BaseFiringArc;
                    break;
                case OrientationTypes.Starboard:
                    if (starboardArc < part.BaseFiringArc) starboardArc = part.BaseFiringArc;
                    break;
                case OrientationTypes.Stern:
                    if (sternArc < part.BaseFiringArc) sternArc = part.BaseFiringArc;
                    break;
            }
        }

        // A side whose final potency is zero is hidden, but its value and arc are still written to
        // the element.
        bowRange.gameObject.SetActive(bowStat != 0);
        bowRange.SetupIntegrityValue(bowStat);
        bowRange.InitArc(bowArc);

        portRange.gameObject.SetActive(portStat != 0);
        portRange.SetupIntegrityValue(portStat);
        portRange.InitArc(portArc);

        starboardRange.gameObject.SetActive(starboardStat != 0);
        starboardRange.SetupIntegrityValue(starboardStat);
        starboardRange.InitArc(starboardArc);

        sternRange.gameObject.SetActive(sternStat != 0);
        sternRange.SetupIntegrityValue(sternStat);
        sternRange.InitArc(sternArc);
    }
    #endregion

    /// <summary>
    /// Called repeatedly after SetupAirship. The per-side totals and states are local and rebuilt
    /// from the airship's systems on each call.
    /// </summary>
    public void UpdateShipStat()
    {
        if (currentAirship == null) return;

        #region Update FiringChains

        // A change in the performance system's hash code is treated as a change in the ship's
        // setup. It reruns SetupTotalPerformanceGUI, which rebuilds the radar sprite, the ammo bar
        // and the arcs.
        if (currentHash != currentAirship.PerformanceSystem.GetHashCode())
        {
            currentHash = currentAirship.PerformanceSystem.GetHashCode();
            SetupTotalPerformanceGUI();
        }

        #endregion
        #region Velocity
        // Angular speed is converted from radians to degrees, clamped to 0..100, then scaled by
        // 100 and truncated. For example, 0.5 rad/s gives 28.65°, which is displayed from the
        // integer 2864.
        float turnNumber = Mathf.Clamp(currentAirship.MovementSystem.GetAngularMagnitude() * Mathf.Rad2Deg, 0, 100);

        turnText.text = TimeConvert.GetStringWithGroupComma((int)(turnNumber * 100)) + "°";

        // The speed magnitude goes through ConvertMPStoMilePerHour, so a magnitude of 10 is
        // displayed as 22.
        int DipslayedVelocity = ConvertMPStoMilePerHour(currentAirship.MovementSystem.GetMagnitude());
        velocityText.text = TimeConvert.GetStringWithGroupComma(DipslayedVelocity)
            + " " + LocalizationManager.Inst.GetLocalizedValue("metric_kilometerhaul");
        #endregion

        #region Cargo
        // Target distance is shown only in the two faction modes, and only while the distance
        // panel's parent is active in the hierarchy. The value is multiplied by 100 and truncated,
        // so 12.345 is displayed from 1234.
        if (GameDataManager.Inst.SelectedGameMode == GameModeTypes.FactionCoop
            || GameDataManager.Inst.SelectedGameMode == GameModeTypes.FactionVS)
        {
            if (distanceText.transform.parent.gameObject.activeInHierarchy)
            {
                float distance = currentAirship.StateController.GetTargetDistance();
                distanceText.text = TimeConvert.GetStringWithGroupComma((int)(distance * 100)) + " " + LocalizationManager.Inst.GetLocalizedValue("metric_shortmeter");
            }
        }
        #endregion

        #region Resource

        // On each update, the secondary level follows the performance system's ammo storage and
        // the main level follows the ammo held. Neither value is marked final here.
        ammoBar.SetLv2Value(currentAirship.PerformanceSystem.CurrentAmmoStorage, isSetFinalValue: false);
        ammoBar.SetMainValue(currentAirship.ResourceSystem.GetCurrentAmmo(), isSetFinalValue: false);
        #endregion

        #region Firing Arc

        // Current potency, not the final potency used at setup, drives each arc's live value. The
        // summed potency of that side's destroyed parts becomes the second level.
        int bowStat = (int)currentAirship.PerformanceSystem.GetCurrentPotencyOfSection(OrientationTypes.Bow);
        int portStat = (int)currentAirship.PerformanceSystem.GetCurrentPotencyOfSection(OrientationTypes.Port);
        int starboardStat = (int)currentAirship.PerformanceSystem.GetCurrentPotencyOfSection(OrientationTypes.Starboard);
        int sternStat = (int)currentAirship.PerformanceSystem.GetCurrentPotencyOfSection(OrientationTypes.Stern);

        int bowBroken = 0;
        int portBroken = 0;
        int starboardBroken = 0;
        int sternBroken = 0;

        // Per side, Firing outranks Reloading, which outranks Idle. One firing part makes the
        // whole side Firing whatever the part order, because a later firing part still overrides
        // an earlier Reloading.
        FiringStates bowState = FiringStates.Idle;
        FiringStates portState = FiringStates.Idle;
        FiringStates starboardState = FiringStates.Idle;
        FiringStates sternState = FiringStates.Idle;

        var weaponParts = currentAirship.PartSystem.GetWeaponParts();
        foreach (var part in weaponParts)
        {
            switch (part.OrientationType)
            {
                case OrientationTypes.Bow:
                    if (part.State == PartStates.Destroyed)
                        bowBroken = bowBroken + (int)part.GetPotency();

                    if (part.FiringState == FiringStates.Firing)
                        bowState = FiringStates.Firing;

                    if (bowState != FiringStates.Firing && part.FiringState == FiringStates.Reloading)
                        bowState = FiringStates.Reloading;

                    break;
                case OrientationTypes.Port:
                    if (part.State == PartStates.Destroyed)
                        portBroken = portBroken + (int)part.GetPotency();

                    if (part.FiringState == FiringStates.Firing)
                        portState = FiringStates.Firing;

                    if (portState != FiringStates.Firing && part.FiringState == FiringStates.Reloading)
                        portState = FiringStates.Reloading;
                    break;
                case OrientationTypes.Starboard:
                    if (part.State == PartStates.Destroyed)
                        starboardBroken = starboardBroken + (int)part.GetPotency();

                    if (part.FiringState == FiringStates.Firing)
                        starboardState = FiringStates.Firing;

                    if (starboardState != FiringStates.Firing && part.FiringState == FiringStates.Reloading)
                        starboardState = FiringStates.Reloading;
                    break;
                case OrientationTypes.Stern:
                    if (part.State == PartStates.Destroyed)
                        sternBroken = sternBroken + (int)part.GetPotency();

                    if (part.FiringState == FiringStates.Firing)
                        sternState = FiringStates.Firing;

                    if (sternState != FiringStates.Firing && part.FiringState == FiringStates.Reloading)
                        sternState = FiringStates.Reloading;
                    break;
            }

            // Every weapon part's reload ratio and destroyed-or-rebooting flag is passed to the
            // firing-chain group. UpdateFiringCooldown is then called once for the whole set.
            if (firingChainGroup != null)
                firingChainGroup.AddWeaponStatus(part.OrientationType, part.FiringChainType, part.GetReloadTimeRatio(), part.IsDestroyedOrReboot());
        }

        if (firingChainGroup != null)
            firingChainGroup.UpdateFiringCooldown();

        //Bow
        bowRange.SetLv2Value(bowBroken);
        bowRange.UpdateCurrentValue(bowStat);

        // Each side's colour is picked from the three inspector colours by its combined state. Any
        // state outside these three leaves the previous colour in place.
        if (bowState == FiringStates.Firing)
            bowRange.SetColor(firingColor);
        else if (bowState == FiringStates.Idle)
            bowRange.SetColor(idleColor);
        else if (bowState == FiringStates.Reloading)
            bowRange.SetColor(reloadColor);


        //Port
        portRange.SetLv2Value(portBroken);
        portRange.UpdateCurrentValue(portStat);

        if (portState == FiringStates.Firing)
            portRange.SetColor(firingColor);
        else if (portState == FiringStates.Idle)
            portRange.SetColor(idleColor);
        else if (portState == FiringStates.Reloading)
            portRange.SetColor(reloadColor);

        //Starboard
        starboardRange.SetLv2Value(starboardBroken);
        starboardRange.UpdateCurrentValue(starboardStat);

        if (starboardState == FiringStates.Firing)
            starboardRange.SetColor(firingColor);
        else if (starboardState == FiringStates.Idle)
            starboardRange.SetColor(idleColor);
        else if (starboardState == FiringStates.Reloading)
            starboardRange.SetColor(reloadColor);

        //Stern
        sternRange.SetLv2Value(sternBroken);
        sternRange.UpdateCurrentValue(sternStat);

        if (sternState == FiringStates.Firing)
            sternRange.SetColor(firingColor);
        else if (sternState == FiringStates.Idle)
            sternRange.SetColor(idleColor);
        else if (sternState == FiringStates.Reloading)
            sternRange.SetColor(reloadColor);

        //Firing tip text toggle
        if (firingTipText != null)
        {
            // The tip is shown only while the manual control mode includes the firing flag.
            // SetActive is called only when the visible state actually differs.
            bool manualFiring = currentAirship.StateController.GetManualControlMode().HasFlag(PluggableAI.ManualControlModes.Firing);

            if (manualFiring != firingTipText.gameObject.activeInHierarchy)
                firingTipText.gameObject.SetActive(manualFiring);
        }
        #endregion
    }

    #region FIRING CHAIN PRESET
    /// <summary>
    /// Order matters here. The live firing chain is first saved into the preset that was selected,
    /// then the selection index changes, and only then is the new preset loaded into the toggle
    /// group and the state controller. Changing the index first would save the old chain into the
    /// new preset.
    /// </summary>
    public void OnChangePreset(int presetIndex)
    {
        int currentPresetDetail = PlayerManager.Inst.Airship.CurrentShipDetailData().SelectingPresetIndex;
        PlayerManager.Inst.Airship.SetFiringChainPresetData(currentPresetDetail, currentAirship.StateController.GetCurrentFiringChain());
        PlayerManager.Inst.Airship.CurrentShipDetailData().SelectingPresetIndex = presetIndex;

        PluggableAI.FiringChainTypes[] preset = PlayerManager.Inst.Airship.GetPreset(presetIndex);
        firingChainGroup.SetupFiringChainToggle(preset);
        currentAirship.StateController.SetupFiringChain(preset);
    }
    #endregion
    #region HELPER
    /// <summary>
    /// Multiplies by 2.2369363, the metres-per-second to miles-per-hour factor. Convert.ToInt32
    /// rounds to the nearest integer, with halves going to the even one.
    /// </summary>
    int ConvertMPStoMilePerHour(float magnitude)
    {
        int displayedValue = Convert.ToInt32(magnitude * 2.2369363f);
        return displayedValue;
    }
    #endregion

    /// <summary>
    /// Keys 1 and 2 are ignored while the debug console is active, when the matching toggle is
    /// unassigned, or outside the scene named BATTLE. Setting isOn, unlike SetIsOnWithoutNotify,
    /// raises the toggle's value-changed event when the value changes.
    /// </summary>
    public void Update()
    {
        if (DebugConsoleManager.Inst.IsActive == false)
        {
            if (presetToggle1 && Keyboard.current[Key.Digit1].wasPressedThisFrame)
            {
                if (SceneManager.GetActiveScene().name == "BATTLE")
                {
                    presetToggle1.isOn = true;
                }
            }

            if (presetToggle2 && Keyboard.current[Key.Digit2].wasPressedThisFrame)
            {
                if (SceneManager.GetActiveScene().name == "BATTLE")
                {
                    presetToggle2.isOn = true;
                }
            }
        }
    }


}
