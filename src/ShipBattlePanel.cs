/*
 * Drives one ship's battle status panel from a bound Airship. BindAirship resets the cached
 * values, subscribes to the ship's damage, repair, vital-integrity and performance events, and
 * sets up the bars, radar heatmap, toggles and firing-chain presets. After that, Update polls the
 * ship each frame for shield, power, speed, crew and cargo. When the ship goes down or retreats,
 * Update marks the panel as surrendered and calls Unbind, which removes the handlers and clears
 * the binding. For the player's ship, the toggle handlers and preset handlers write firing-chain
 * flags both to the live ship and to PlayerManager's stored presets.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;
using System;
using PluggableAI;

public class ShipBattlePanel : MonoBehaviour
{
    [Header("Setup")]
    [SerializeField] private UiBar shieldBar;
    [SerializeField] private UiBar powerBar;
    [SerializeField] private CircularBarElement bowArc;
    [SerializeField] private CircularBarElement sternArc;
    [SerializeField] private CircularBarElement starboardArc;
    [SerializeField] private CircularBarElement portArc;
    [SerializeField] private TextMeshProUGUI nameText;
    [SerializeField] private TextMeshProUGUI speedText;
    [SerializeField] private TextMeshProUGUI crewText;

    [SerializeField] private TextMeshProUGUI crewFleetText;
    [SerializeField] private Image crewFleetImg;
    [SerializeField] private TextMeshProUGUI cargoStorageText;
    [SerializeField] private Image cargoStorageImg;

    [SerializeField] private TextMeshProUGUI shipStatusText;

    [SerializeField] private Button infoButton;

    [SerializeField] private Toggle riderbayToggle;
    [SerializeField] private Toggle mineToggle;
    [SerializeField] private Toggle directWeaponToggle;
    [SerializeField] private Toggle repairToggle;
    [SerializeField] private Toggle usingShieldToggle;

    [SerializeField] private Image radarImage;
    [SerializeField] private HeatmapComponent heatmap;
    [SerializeField] private AirshipBattleStatusVfxController vfxController;

    [SerializeField] private GameObject surrenderGrp;

    [SerializeField] private Image[] commandImageIcons;

    [SerializeField] private Image flagShipIcon;
    [SerializeField] private Toggle commandListToggle;
    [SerializeField] private Image currentCommandImage;
    [SerializeField] private UiTransitionComponent commandListUiTransition;

    [Header("Dynamic Tooltip Gameobject Reference")]
    [SerializeField] private GameObject shieldIcon;
    [SerializeField] private GameObject powerIcon;

    [Header("Playership only")]
    [SerializeField] private bool isPlayerShip;
    [SerializeField] private bool isFlagShip;
    [SerializeField] private FiringChainGroup playerFiringChain;
    [SerializeField] private Toggle[] playerPresetToggles;

    [Header("Enemyship/Allyship")]
    [SerializeField] private GameObject glowBg;
    [SerializeField] private Button panelButton;

    private Airship bindedAirship;
    /// <summary>
    /// Set by BindAirship. For the player ship it stays true, so UpdateFiringArc runs every frame;
    /// for other ships UpdateFiringArc clears it after one pass.
    /// </summary>
    private bool bToUpdateFiringArc;

    private bool isInPvP;
    /// <summary>
    /// -1 means no player ship id is assigned. BindAirship resets it to -1, and
    /// TogglePlayerRiderBay skips persisting while it is -1.
    /// </summary>
    private int playerShipID = -1;

    /// <summary>
    /// Starts at -1 so the first Update always sees a different magnitude and writes the speed
    /// text.
    /// </summary>
    private float cacheShipSpeed = -1;
    /// <summary>
    /// Changed only through SetPanelSelected, which ignores calls on the player ship's panel.
    /// </summary>
    [HideInInspector] public bool isPanelSelected = false;
    /// <summary>
    /// Raised by SetSurrender when the panel switches to its surrendered state.
    /// </summary>
    public UnityAction<ShipBattlePanel> OnShipSurrender;
    /// <summary>
    /// Raised at the end of ClickCommandButton, after the command is applied and the list is
    /// closed.
    /// </summary>
    public UnityAction<ShipBattlePanel> OnIssueCommand;

    #region Getter/Setter
    public Airship BindedAirship { get => bindedAirship; }

    public Button InfoButton { get => infoButton; set => infoButton = value; }
    public Toggle[] PlayerPresetToggles { get => playerPresetToggles; set => playerPresetToggles = value; }
    public FiringChainGroup PlayerFiringChain { get => playerFiringChain; set => playerFiringChain = value; }

    public Button PanelButton => panelButton;
    #endregion

    #region Cached Strings
    private string cachePowerTooltipStr;
    private string cacheShieldTooltipStr;
    private string cacheShieldTooltipStr_NoShield;
    /// <summary>
    /// Joined with the lowercased EscortCommand name to build the localization key for the floating
    /// command text.
    /// </summary>
    private string cacheFloatingCommandPrefix;
    #endregion


    void Start()
    {
        // The cached format strings are read in Update. Unity calls Start before the first Update,
        // so they are filled by then.
        CacheTooltipString();
    }

    private void CacheTooltipString()
    {
        // The {0}/{1} placeholders are filled in Update with the current and total values through
        // String.Format.
        cachePowerTooltipStr = LocalizationManager.Inst.GetLocalizedValue("Tooltip_Fleet_Energy_Bar") + " : {0}/{1}";
        cacheShieldTooltipStr = LocalizationManager.Inst.GetLocalizedValue("Tooltip_Fleet_Shield_Bar") + " : {0}/{1}";
        cacheShieldTooltipStr_NoShield = LocalizationManager.Inst.GetLocalizedValue("Tooltip_Fleet_Shield_Bar") + " : " + LocalizationManager.Inst.GetLocalizedValue("metric_noshield");

        cacheFloatingCommandPrefix = "battle_floating_command_";
    }

    /// <summary>
    /// Can be called again to rebind the panel. The -1 resets force the crew, cargo and speed text
    /// to refresh on the next update, and every event handler is removed before it is added so a
    /// rebind does not register it twice.
    /// </summary>
    public void BindAirship(Airship airship, bool isPVP = false)
    {
        isInPvP = isPVP;
        bindedAirship = airship;
        playerShipID = -1;
        cacheShipSpeed = -1;

        lastCrew = -1;
        lastTotalCrew = -1;
        lastCurrentCargo = -1;
        lastTotalCargo = -1;

        // Runs after bindedAirship is assigned, because SetSurrender compares the bound ship with
        // the player's ship.
        SetSurrender(false);

        // Icon index 7 is the same icon ClickCommandButton uses for its default command.
        if (currentCommandImage != null) currentCommandImage.sprite = commandImageIcons[7].sprite;

        // The radar sprite is loaded from Resources by the ship's PrefabId. The same sprite is
        // handed to the heatmap.
        Sprite radarSprite = Resources.Load<Sprite>("AirshipRadar/T_Radar_" + bindedAirship.PrefabId);
        radarImage.sprite = radarSprite;

        heatmap.SetupAirship(bindedAirship, radarSprite);
        bindedAirship.ShipEventSystem.onTakingDamage -= OnUpdatePartIntegrity;
        bindedAirship.ShipEventSystem.onTakingDamage += OnUpdatePartIntegrity;
        bindedAirship.ShipEventSystem.onPartRepaired -= OnUpdatePartIntegrity;
        bindedAirship.ShipEventSystem.onPartRepaired += OnUpdatePartIntegrity;

        vfxController.Reset();
        bindedAirship.ShipEventSystem.onVitalPartMinPercentageUpdate -= OnVitalPartMinPercentageUpdate;
        bindedAirship.ShipEventSystem.onVitalPartMinPercentageUpdate += OnVitalPartMinPercentageUpdate;

        nameText.SetText(LocalizationManager.Inst.GetLocalizedValue(bindedAirship.ShipName));

        shieldBar.SetBarMaxValue(bindedAirship.PerformanceSystem.GetTotalShieldCapacity());
        powerBar.SetBarMaxValue(bindedAirship.PerformanceSystem.GetTotalPowerStorage());

        UpdateCrewNumberText();
        UpdateCargoStorageText();

        // This is overwritten further down for the player ship, where the toggle's visibility
        // depends on whether the ship has any non-mine weapon.
        if (directWeaponToggle) directWeaponToggle.gameObject.SetActive(isPlayerShip);

        if (isPlayerShip)
        {
            if (playerFiringChain != null)
            {
                playerFiringChain.SetupFiringChain(bindedAirship);

                // Preset Setup
                if (playerPresetToggles.Length > 0)
                {
                    // The preset index is read from player data and used directly as an index into
                    // playerPresetToggles, so it must be below that array's length.
                    if (isInPvP)
                    {
                        int currentPreset = PlayerManager.Inst.Loadout.CurrentLoadoutDetailData.SelectingPresetIndex;
                        playerPresetToggles[currentPreset].SetIsOnWithoutNotify(true);
                        playerFiringChain.SetupFiringChainToggle(PlayerManager.Inst.Loadout.GetPresetByShipID(PlayerManager.Inst.Loadout.CurrentSelectedIndex, currentPreset));
                    }
                    else
                    {
                        if (PlayerManager.Inst.Airship.CurrentShipDetailData() != null)
                        {
                            int currentPreset = PlayerManager.Inst.Airship.CurrentShipDetailData().SelectingPresetIndex;
                            playerPresetToggles[currentPreset].SetIsOnWithoutNotify(true);
                            playerFiringChain.SetupFiringChainToggle(PlayerManager.Inst.Airship.GetPreset(currentPreset));
                        }
                        else
                        {
                            // With no ship detail data, preset 0 is selected and all four
                            // firing-chain slots are set to All.
                            playerPresetToggles[0].SetIsOnWithoutNotify(true);
                            playerFiringChain.SetupFiringChainToggle(new FiringChainTypes[4] { FiringChainTypes.All, FiringChainTypes.All, FiringChainTypes.All, FiringChainTypes.All });
                        }
                    }
                }
            }

            // The insufficient-ammo and insufficient-power events are subscribed only on the
            // flagship panel. Both effects are still switched off for every player ship panel.
            if (isFlagShip)
            {
                bindedAirship.ShipEventSystem.onInsufficientAmmo -= PlayInSufficientAmmoVfx;
                bindedAirship.ShipEventSystem.onInsufficientAmmo += PlayInSufficientAmmoVfx;
                bindedAirship.ShipEventSystem.onInsufficientPower -= PlayInSufficientPowerVfx;
                bindedAirship.ShipEventSystem.onInsufficientPower += PlayInSufficientPowerVfx;
            }
            PlayInSufficientAmmoVfx(false);
            PlayInSufficientPowerVfx(false);

            // The rider-bay toggle is shown only if the ship has at least one rider bay part.
            if (riderbayToggle != null) riderbayToggle.gameObject.SetActive(bindedAirship.PartSystem.GetRiderBayParts().Count > 0);

            if (mineToggle != null)
            {
                bool enableMineToggle = false;
                // Shows the mine toggle as soon as any weapon part fires mines.
                foreach (WeaponPart wp in bindedAirship.PartSystem.GetWeaponParts())
                {
                    if (wp.ProjectileType != ProjectileTypes.Mine) continue;

                    enableMineToggle = true;
                    break;
                }

                mineToggle.gameObject.SetActive(enableMineToggle);
            }
            if (directWeaponToggle != null)
            {
                bool enableDirectToggle = false;
                // The direct-weapon toggle is shown if any weapon part is not a mine layer, so a
                // ship with only mines hides it.
                foreach (WeaponPart wp in bindedAirship.PartSystem.GetWeaponParts())
                {
                    if (wp.ProjectileType == ProjectileTypes.Mine) continue;

                    enableDirectToggle = true;
                    break;
                }

                directWeaponToggle.gameObject.SetActive(enableDirectToggle);
            }
            // A toggle that is on means the ship is not using material repair.
            if (repairToggle != null) repairToggle.SetIsOnWithoutNotify(!bindedAirship.ResourceSystem.IsMaterialRepair);
            if (usingShieldToggle != null)
            {
                EnableUsingShieldToggle();
                usingShieldToggle.SetIsOnWithoutNotify(bindedAirship.ResourceSystem.IsUsingShield);
            }
        }

        bToUpdateFiringArc = true;

        if (bindedAirship != null && isPlayerShip)
        {
            // These two subscriptions have no matching removal before the add. Unbind removes
            // them.
            bindedAirship.ShipEventSystem.onPerformanceUpdate += EnableUsingShieldToggle;
            bindedAirship.ShipEventSystem.onTotalPerformanceUpdate += EnableUsingShieldToggle;
        }
    }

    /// <summary>
    /// Runs on bind and on every performance update, so the shield toggle appears or disappears as
    /// the ship's shield capacity changes.
    /// </summary>
    private void EnableUsingShieldToggle()
    {
        if (bindedAirship == null)
        {
            if (usingShieldToggle != null) usingShieldToggle.gameObject.SetActive(false);
            return;
        }

        if (!isPlayerShip) return;

        if (usingShieldToggle != null)
        {
            // The shield toggle is shown only while the ship has shield capacity. Its state
            // mirrors the ship's current shield use without notifying.
            usingShieldToggle.gameObject.SetActive(bindedAirship.PerformanceSystem.CurrentShieldCapacity > 0);
            usingShieldToggle.SetIsOnWithoutNotify(bindedAirship.ResourceSystem.IsUsingShield);
        }
    }

    /// <summary>
    /// Removes exactly the handlers that BindAirship added, under the same player-ship and flagship
    /// conditions. Clearing bindedAirship stops all per-frame work in Update.
    /// </summary>
    public void Unbind()
    {
        if (bindedAirship == null) return;

        bindedAirship.ShipEventSystem.onTakingDamage -= OnUpdatePartIntegrity;
        bindedAirship.ShipEventSystem.onPartRepaired -= OnUpdatePartIntegrity;
        bindedAirship.ShipEventSystem.onVitalPartMinPercentageUpdate -= OnVitalPartMinPercentageUpdate;

        if (isPlayerShip)
        {
            bindedAirship.ShipEventSystem.onPerformanceUpdate -= EnableUsingShieldToggle;
            bindedAirship.ShipEventSystem.onTotalPerformanceUpdate -= EnableUsingShieldToggle;
        }


        if (isPlayerShip && isFlagShip)
        {
            bindedAirship.ShipEventSystem.onInsufficientAmmo -= PlayInSufficientAmmoVfx;
            bindedAirship.ShipEventSystem.onInsufficientPower -= PlayInSufficientPowerVfx;
        }

        bindedAirship = null;
    }

    /// <summary>
    /// Assigns the fleet ship id and syncs the toggles and command icon from stored player data. An
    /// id of -1 only clears the field. The active ship hides its mine and direct toggles; any other
    /// ship reads those states from the first slot of its preset 0.
    /// </summary>
    public void SetPlayerShipId(int shipID, bool isPVP = false)
    {
        playerShipID = shipID;
        if (shipID == -1) return;

        if (playerShipID == PlayerManager.Inst.Profile.ActiveShip)
        {
            if (mineToggle != null) mineToggle.gameObject.SetActive(false);
            if (directWeaponToggle != null) directWeaponToggle.gameObject.SetActive(false);
        }
        else
        {
            FiringChainTypes[] initialPreset = PlayerManager.Inst.Airship.GetPresetByShipID(playerShipID, 0);

            // Both toggles are cleared first, so they stay off when the ship has no stored preset.
            if (mineToggle != null) mineToggle.SetIsOnWithoutNotify(false);
            if (directWeaponToggle != null) directWeaponToggle.SetIsOnWithoutNotify(false);

            if (initialPreset != null)
            {
                bool mineToggleOn = initialPreset[0].HasFlag(FiringChainTypes.Mine);
                if (mineToggle != null) mineToggle.SetIsOnWithoutNotify(mineToggleOn);

                bool directToggleOn = initialPreset[0].HasFlag(FiringChainTypes.DirectFire);
                if (directWeaponToggle != null) directWeaponToggle.SetIsOnWithoutNotify(directToggleOn);
            }
        }

        // Outside PvP, the rider-bay and command states are read from PlayerManager's per-ship
        // data.
        if (riderbayToggle != null && !isPVP)
        {
            bool deployIsOn = PlayerManager.Inst.Airship.GetShipDeployFighter(playerShipID);
            riderbayToggle.SetIsOnWithoutNotify(deployIsOn);
        }

        if (commandListToggle != null && !isPVP)
        {
            int retreatCommand = PlayerManager.Inst.Airship.GetShipEscortCommandId(playerShipID);

            Sprite currentSprite;

            // Turns a stored escort command id into the matching icon. This is the reverse of
            // ClickCommandButton's mapping. Both 31 and 1317 select icon 3, and 388 and any
            // unknown id select icon 7.
            switch (retreatCommand)
            {
                case 337:
                    currentSprite = commandImageIcons[0].sprite;
                    break;
                case 21:
                    currentSprite = commandImageIcons[1].sprite;
                    break;
                case 41:
                    currentSprite = commandImageIcons[2].sprite;
                    break;
                case 31:
                case 1317:
                    currentSprite = commandImageIcons[3].sprite;
                    break;
                case 71:
                    currentSprite = commandImageIcons[4].sprite;
                    break;
                case 81:
                    currentSprite = commandImageIcons[5].sprite;
                    break;
                case 91:
                    currentSprite = commandImageIcons[6].sprite;
                    break;
                default:
                    currentSprite = commandImageIcons[7].sprite;
                    break;

                case 388:
                    currentSprite = commandImageIcons[7].sprite;
                    break;
            }
            currentCommandImage.sprite = currentSprite;
        }
    }

    /// <summary>
    /// Polls the bound ship each frame. Nothing runs while no ship is bound.
    /// </summary>
    private void Update()
    {
        if (bindedAirship != null)
        {
            if (bindedAirship.ResourceSystem.GetShieldState() != ResourceSystem.ShieldStates.Off)
            {
                int currentShield = bindedAirship.PerformanceSystem.CurrentShieldCapacity;
                int currentIntegrity = bindedAirship.ResourceSystem.CurrentShieldIntegrity;

                int currentRecharge;
                // The recharge segment appears only while the shield is below capacity. For
                // example, integrity 80 of 100 shows the recharge rate, while 100 of 100 passes 0.
                if (currentIntegrity < currentShield)
                {
                    currentRecharge = bindedAirship.PerformanceSystem.CurrentShieldRecharge;
                }
                else
                {
                    currentRecharge = 0;
                }

                shieldBar.SetBarValue(currentIntegrity, currentShield, currentRecharge);

                // The tooltip text is rewritten only while the pointer is over this panel's shield
                // icon.
                if (GlobalTooltipPanel.inst.onEnterObject == shieldIcon)
                {
                    GlobalTooltipPanel.inst.SetMessage(String.Format(cacheShieldTooltipStr, currentIntegrity, bindedAirship.PerformanceSystem.GetTotalShieldCapacity()));
                }
            }
            else
            {
                // When the shield state is Off, the bar is emptied and the no-shield tooltip is
                // shown.
                shieldBar.SetBarValue(0, 0, 0);
                if (GlobalTooltipPanel.inst.onEnterObject == shieldIcon)
                {
                    GlobalTooltipPanel.inst.SetMessage(cacheShieldTooltipStr_NoShield);
                }
            }

            powerBar.SetBarValue(bindedAirship.ResourceSystem.GetCurrentPower(), bindedAirship.PerformanceSystem.CurrentPowerCapacity, bindedAirship.PerformanceSystem.GetCurrentPowerRefill());
            if (GlobalTooltipPanel.inst.onEnterObject == powerIcon)
            {
                GlobalTooltipPanel.inst.SetMessage(String.Format(cachePowerTooltipStr, bindedAirship.ResourceSystem.GetCurrentPower(), bindedAirship.PerformanceSystem.GetTotalPowerStorage()));
            }

            // The speed text is updated only when the movement magnitude changes.
            if (cacheShipSpeed != bindedAirship.MovementSystem.GetMagnitude())
            {
                cacheShipSpeed = bindedAirship.MovementSystem.GetMagnitude();

                // The magnitude is scaled by 3.6 and capped at 999. For example, 10 becomes 36,
                // and 300 becomes 1080, which is shown as 999.
                int speedKph = Mathf.Min(999, Mathf.RoundToInt(cacheShipSpeed * 3.6f));

                speedText.SetText(speedKph.ToString());
            }

            UpdateCrewNumberText();
            UpdateCargoStorageText();

            // SetSurrender runs before Unbind because it reads the still-bound ship to choose the
            // status text. After Unbind, the firing-arc step below returns early because no ship
            // is bound.
            if (bindedAirship.IsShipDown() || bindedAirship.StateController.IsRetreated)
            {
                vfxController.SetRedBlinkSpeed(0);
                vfxController.SetGlassCrack(true);
                SetSurrender(true);
                Unbind();
            }


            if (bToUpdateFiringArc)
            {
                UpdateFiringArc();
            }
        }
    }

    /// <summary>
    /// For each of the four sections, finds the largest base firing arc among its weapons. An arc
    /// is shown only if the section's final potency, truncated to int, is not zero; a potency of
    /// 0.6, for example, truncates to 0 and hides the arc. For the player ship, each weapon's
    /// reload and destroyed state is also fed to the firing-chain display.
    /// </summary>
    private void UpdateFiringArc()
    {
        if (bindedAirship == null || playerFiringChain == null) return;

        int maxFinalPotencyBow = (int)bindedAirship.PerformanceSystem.GetFinalPotencyOfSection(OrientationTypes.Bow);
        int maxFinalPotencyPort = (int)bindedAirship.PerformanceSystem.GetFinalPotencyOfSection(OrientationTypes.Port);
        int maxFinalPotencyStarboard = (int)bindedAirship.PerformanceSystem.GetFinalPotencyOfSection(OrientationTypes.Starboard);
        int maxFinalPotencyStern = (int)bindedAirship.PerformanceSystem.GetFinalPotencyOfSection(OrientationTypes.Stern);
        int maxFiringArcBow = 0;
        int maxFiringArcPort = 0;
        int maxFiringArcStr = 0;
        int maxFiringArcSt = 0;
        foreach (WeaponPart wp in bindedAirship.PartSystem.GetWeaponParts())
        {
            switch (wp.OrientationType)
            {
                case OrientationTypes.Bow:
                    if (maxFiringArcBow < wp.BaseFiringArc) maxFiringArcBow = wp.BaseFiringArc;
                    break;
                case OrientationTypes.Port:
                    if (maxFiringArcPort < wp.BaseFiringArc) maxFiringArcPort = wp.BaseFiringArc;
                    break;
                case OrientationTypes.Starboard:
                    if (maxFiringArcStr < wp.BaseFiringArc) maxFiringArcStr = wp.BaseFiringArc;
                    break;
                case OrientationTypes.Stern:
                    if (maxFiringArcSt < wp.BaseFiringArc) maxFiringArcSt = wp.BaseFiringArc;
                    break;
            }

            if (isPlayerShip)
            {
                playerFiringChain.AddWeaponStatus(wp.OrientationType, wp.FiringChainType, wp.GetReloadTimeRatio(), wp.IsDestroyedOrReboot());
            }
        }
        if (isPlayerShip)
        {
            playerFiringChain.UpdateFiringCooldown();
        }


        bowArc.gameObject.SetActive(maxFinalPotencyBow != 0);
        bowArc.InitArc(maxFiringArcBow);
        bowArc.SetupIntegrityValue(0, 0);

        portArc.gameObject.SetActive(maxFinalPotencyPort != 0);
        portArc.InitArc(maxFiringArcPort);
        portArc.SetupIntegrityValue(0, 0);

        starboardArc.gameObject.SetActive(maxFinalPotencyStarboard != 0);
        starboardArc.InitArc(maxFiringArcStr);
        starboardArc.SetupIntegrityValue(0, 0);

        sternArc.gameObject.SetActive(maxFinalPotencyStern != 0);
        sternArc.InitArc(maxFiringArcSt);
        sternArc.SetupIntegrityValue(0, 0);

        // Non-player panels compute their arcs once per bind. The player panel keeps refreshing so
        // the cooldown display stays current.
        if (!isPlayerShip) bToUpdateFiringArc = false;
    }

    /// <summary>
    /// These last-shown values start at -1, and BindAirship resets them to -1, so the first update
    /// always writes the text.
    /// </summary>
    private int lastCrew = -1, lastTotalCrew = -1;
    private int lastCurrentCargo = -1, lastTotalCargo = -1;

    private void UpdateCargoStorageText()
    {
        if (cargoStorageText == null) return;

        int currentCargos = -1;
        int totalCargos = -1;

        // The counts come from the profile's active ship, not from the bound airship.
        currentCargos = InventoryExtension.GetCargoItemsCount(PlayerManager.Inst.Profile.ActiveShip, out totalCargos);

        if (lastCurrentCargo != currentCargos || lastTotalCargo != totalCargos)
        {
            lastCurrentCargo = currentCargos;
            lastTotalCargo = totalCargos;

            if (cargoStorageText != null)
            {
                // Below capacity shows grey, exactly full uses the strgrid style, and over
                // capacity uses tomato. For example, 12/10 shows in tomato.
                if (currentCargos < totalCargos)
                {
                    cargoStorageImg.color = GlobalData.GetColorPalette(EColorPalette.grey);
                    cargoStorageText.SetText($"{currentCargos}/{totalCargos}");
                }
                else if (currentCargos == totalCargos)
                {
                    cargoStorageImg.color = GlobalData.GetColorPalette(EColorPalette.strgrid);
                    cargoStorageText.SetText($"<style=\"strgrid\">{currentCargos}/{totalCargos}</style>");
                }
                else
                {
                    cargoStorageImg.color = GlobalData.GetColorPalette(EColorPalette.tomato);
                    cargoStorageText.SetText($"<style=\"tomato\">{currentCargos}/{totalCargos}</style>");
                }
            }
        }
    }

    /// <summary>
    /// Reads bindedAirship without a null check, so it must only be called while a ship is bound.
    /// </summary>
    private void UpdateCrewNumberText()
    {
        int currentCrew = bindedAirship.ResourceSystem.GetCurrentCrew();
        int totalCrew = bindedAirship.PerformanceSystem.TotalCrewCapacity;

        if (lastCrew != currentCrew || lastTotalCrew != totalCrew)
        {
            lastCrew = currentCrew;
            lastTotalCrew = totalCrew;

            if (crewText != null) crewText.SetText(currentCrew.ToString());
            if (crewFleetText != null)
            {
                // The text turns tomato at or below a quarter of capacity. For example, 5/20 =
                // 0.25 is tomato and 6/20 = 0.3 is grey. With a total of 0, float division gives
                // Infinity for positive crew (grey) or NaN for zero crew (tomato).
                if (currentCrew * 1.0f / totalCrew > 0.25f)
                {
                    crewFleetImg.color = GlobalData.GetColorPalette(EColorPalette.grey);
                    crewFleetText.SetText($"{currentCrew}/{totalCrew}");
                }
                else
                {
                    crewFleetImg.color = GlobalData.GetColorPalette(EColorPalette.tomato);
                    crewFleetText.SetText($"<style=\"tomato\">{currentCrew}/{totalCrew}</style>");
                }
            }
        }
    }

    /// <summary>
    /// Called on both damage and repair. It repaints the part's rectangle on the heatmap with the
    /// color for its current state.
    /// </summary>
    private void OnUpdatePartIntegrity(GenericPart genericPart)
    {
        Color32 partColor = HeatmapComponent.GetPartColor(genericPart.State);
        heatmap.SetPixelOfHeatMap(genericPart.PosX, genericPart.PosY, genericPart.SizeX, genericPart.SizeY, genericPart.Orientation, partColor);
    }

    /// <summary>
    /// The glass crack shows at or below 30% vital integrity. From 50% down to 0%, the red blink
    /// speed rises from 1 to 3; for example, 0.25 gives Lerp(3,1,0.5) = 2. Above 50% the blink is
    /// 0.
    /// </summary>
    private void OnVitalPartMinPercentageUpdate(float currentPercentage, float percentageDiff)
    {
        if (!vfxController) return;
        vfxController.SetVitalIntegrityAndPlayEffect(currentPercentage, percentageDiff);

        if (currentPercentage <= 0.3f)
        {
            vfxController.SetGlassCrack(true);
        }
        else
        {
            vfxController.SetGlassCrack(false);
        }

        if (currentPercentage <= 0.5f)
        {
            vfxController.SetRedBlinkSpeed(Mathf.Lerp(3, 1, currentPercentage * 2));
        }
        else
        {
            vfxController.SetRedBlinkSpeed(0);
        }
    }

    /// <summary>
    /// Before switching, saves the ship's current firing chain into the old preset slot. It then
    /// makes the new index current and applies the new preset to both the toggle display and the
    /// ship.
    /// </summary>
    public void OnChangePreset(int presetIndex)
    {
        if (!isPlayerShip || bindedAirship == null) return;

        FiringChainTypes[] preset;

        if (isInPvP)
        {
            int oldPreset = PlayerManager.Inst.Loadout.CurrentLoadoutDetailData.SelectingPresetIndex;
            preset = PlayerManager.Inst.Loadout.GetPresetByShipID(PlayerManager.Inst.Loadout.CurrentSelectedIndex, presetIndex);
            PlayerManager.Inst.Loadout.SetFiringChainPresetDataByShipID(PlayerManager.Inst.Loadout.CurrentSelectedIndex, oldPreset, bindedAirship.StateController.GetCurrentFiringChain());
            PlayerManager.Inst.Loadout.CurrentLoadoutDetailData.SelectingPresetIndex  = presetIndex;

            playerFiringChain.SetupFiringChainToggle(preset);
            bindedAirship.StateController.SetupFiringChain(preset);
        }
        else
        {
            if (PlayerManager.Inst.Airship.CurrentShipDetailData() != null)
            {
                int oldPreset = PlayerManager.Inst.Airship.CurrentShipDetailData().SelectingPresetIndex;
                preset = PlayerManager.Inst.Airship.GetPreset(presetIndex);
                PlayerManager.Inst.Airship.SetFiringChainPresetData(oldPreset, bindedAirship.StateController.GetCurrentFiringChain());
                PlayerManager.Inst.Airship.CurrentShipDetailData().SelectingPresetIndex = presetIndex;
            }
            else
            {
                // Without ship detail data, nothing is saved and the ship gets four All slots.
                preset = new FiringChainTypes[] { FiringChainTypes.All, FiringChainTypes.All, FiringChainTypes.All, FiringChainTypes.All };
            }

            playerFiringChain.SetupFiringChainToggle(preset);
            bindedAirship.StateController.SetupFiringChain(preset);
        }
    }

    /// <summary>
    /// Ignored on non-player panels, even though only the flagship panel subscribes these handlers.
    /// </summary>
    private void PlayInSufficientAmmoVfx(bool isInsufficient)
    {
        if (!isPlayerShip) return;
        vfxController.PlayInsufficientAmmo(isInsufficient);
    }

    private void PlayInSufficientPowerVfx(bool isInsufficient)
    {
        if (!isPlayerShip) return;
        vfxController.PlayInsufficientPower(isInsufficient);
    }

    public void OnSetPreset(int preset)
    {
        // Assigning isOn, unlike SetIsOnWithoutNotify, raises the toggle's value-changed event, so
        // whatever listens to that toggle runs.
        playerPresetToggles[preset].isOn = true;
    }

    public void SetPanelSelected(bool isSelected)
    {
        if (isPlayerShip) return;

        isPanelSelected = isSelected;
        glowBg.SetActive(isPanelSelected);
    }

    public void SetCommandButtonInteractable(bool isOn)
    {
        if (commandListToggle != null) commandListToggle.interactable = isOn;
    }

    private void SetSurrender(bool isSurrender)
    {
        // The player's own ship never enters or leaves the surrendered state through this panel.
        if (bindedAirship == PlayerManager.Inst.Airship.GetPlayerShip()) return;

        if (isSurrender)
        {
            // Set surrender text to grey out foe ship
            if (bindedAirship != null)
            {
                // Retreat is checked first, then surrender, then capsize. If none applies, the
                // status text is left as it was.
                if (bindedAirship.StateController.IsRetreated)
                {
                    shipStatusText.SetText(LocalizationManager.Inst.GetLocalizedValue("fleet_escaped"));
                }
                else if (bindedAirship.StateController.IsSurrender)
                {
                    shipStatusText.SetText(LocalizationManager.Inst.GetLocalizedValue("fleet_surrendered"));
                }
                else if (bindedAirship.IsShipDown())
                {
                    shipStatusText.SetText(LocalizationManager.Inst.GetLocalizedValue("fleet_capsized"));
                }
                // Stops the free camera from focusing on a ship that is out of the fight.
                AAFreeCamera.RemoveFocusTarget(bindedAirship.transform);
            }
            surrenderGrp.SetActive(true);
            EnableInfoButtonInteractable(false);
            panelButton.interactable = false;

            OnShipSurrender?.Invoke(this);
        }
        else
        {
            surrenderGrp.SetActive(false);
            EnableInfoButtonInteractable(true);
            panelButton.interactable = true;
        }
    }

    public void EnableInfoButtonInteractable(bool enable)
    {
        if (infoButton == null) return;
        infoButton.interactable = enable;
    }

    public void OnClickCommandToggle(bool isOn)
    {
        if (isOn)
        {
            commandListUiTransition.PlayTransitionIn();
        }
        else
        {
            commandListUiTransition.PlayTransitionOut(null, true);
        }
    }

    public void ForceCloseCommandList()
    {
        // Setting isOn here goes through the toggle's normal notification.
        commandListToggle.isOn = false;
    }

    /// <summary>
    /// The member order matches the index passed to ClickCommandButton. Each name, lowercased,
    /// forms the end of a localization key.
    /// </summary>
    private enum EscortCommand
    {
        Board,
        FullAssault,
        EvasiveAssault,
        FullEvasion,
        SternRake,
        Outmanuever,
        Retreat,
        Regroup
    }

    /// <summary>
    /// Maps a command index to an icon and a command id, activates the officer skill for that id,
    /// stores the id for playerShipID, shows floating text, and closes the list. For example, 1
    /// gives the key "battle_floating_command_fullassault" and id 21. Index 7 and any out-of-range
    /// index fall to the default id 388. An out-of-range value has no enum name, so ToString gives
    /// its digits.
    /// </summary>
    public void ClickCommandButton(int command)
    {
        // Unity's bool conversion on the object treats both null and destroyed airships as absent.
        if (!bindedAirship) return;

        Sprite currentSprite = null;
        string emphasis = ((EscortCommand)command).ToString();
        int commandId = -1;

        switch (command)
        {
            case 0:
                currentSprite = commandImageIcons[0].sprite;
                commandId = 337;
                break;
            case 1:
                currentSprite = commandImageIcons[1].sprite;
                commandId = 21;
                break;
            case 2:
                currentSprite = commandImageIcons[2].sprite;
                commandId = 41;
                break;
            case 3:
                currentSprite = commandImageIcons[3].sprite;
                commandId = 1317;
                break;
            case 4:
                currentSprite = commandImageIcons[4].sprite;
                commandId = 71;
                break;
            case 5:
                currentSprite = commandImageIcons[5].sprite;
                commandId = 81;
                break;
            case 6:
                currentSprite = commandImageIcons[6].sprite;
                commandId = 91;
                break;
            default:
                currentSprite = commandImageIcons[7].sprite;
                commandId = 388;
                break;
        }

        bindedAirship.OfficerSkillSystem.ActivateSkill(OfficerSkillManager.Inst.GetActiveSkill(commandId));
        PlayerManager.Inst.Airship.SetShipEscortCommandId(playerShipID, commandId);

        currentCommandImage.sprite = currentSprite;
        FloatingTextManager.inst.DisplayStatusEffect(bindedAirship, StatusEffectFloatingText.TextType.NoScroll, LocalizationManager.Inst.GetLocalizedValue(cacheFloatingCommandPrefix + emphasis.ToLower()), currentSprite, true);

        ForceCloseCommandList();
        OnIssueCommand?.Invoke(this);
    }

    public void SetupForAllyPanel()
    {
        panelButton.interactable = false;
    }

    public void SetEnableFlagShipIcon(bool enable)
    {
        flagShipIcon.enabled = enable;
    }

    #region Toggle Functions
    public void TogglePlayerRiderBay(bool isOn)
    {
        // Always changes the live ship. The choice is persisted only outside PvP and when a ship
        // id is set.
        bindedAirship.PartSystem.SetDeployAllRiderBay(isOn);
        if (playerShipID != -1 && !isInPvP) PlayerManager.Inst.Airship.SetShipDeployFighter(playerShipID, isOn);
    }
    /// <summary>
    /// Sets or clears the Mine flag in every firing-chain slot. In PvP it edits the ship's current
    /// chain. Otherwise it starts from the ship's stored preset 0, falls back to the current chain
    /// if none is stored, and writes the result back to preset 0.
    /// </summary>
    public void TogglePlayerMine(bool isOn)
    {
        FiringChainTypes[] currentFiringChain;

        if (isInPvP)
        {
            currentFiringChain = bindedAirship.StateController.GetCurrentFiringChain();

            for (int i = 0; i < currentFiringChain.Length; i++)
            {
                if (isOn)
                {
                    currentFiringChain[i] |= FiringChainTypes.Mine;
                }
                else
                {
                    currentFiringChain[i] &= ~FiringChainTypes.Mine;
                }
            }

            if (playerFiringChain != null)
            {
                playerFiringChain.SetupFiringChainToggle(currentFiringChain);
            }
            bindedAirship.StateController.SetupFiringChain(currentFiringChain);
        }
        else
        {
            currentFiringChain = PlayerManager.Inst.Airship.GetPresetByShipID(playerShipID, 0);
            if (currentFiringChain == null) currentFiringChain = bindedAirship.StateController.GetCurrentFiringChain();

            for (int i = 0; i < currentFiringChain.Length; i++)
            {
                if (isOn)
                {
                    currentFiringChain[i] |= FiringChainTypes.Mine;
                }
                else
                {
                    currentFiringChain[i] &= ~FiringChainTypes.Mine;
                }
            }

            if (playerFiringChain != null)
            {
                playerFiringChain.SetupFiringChainToggle(currentFiringChain);
            }
            bindedAirship.StateController.SetupFiringChain(currentFiringChain);

            PlayerManager.Inst.Airship.SetFiringChainPresetDataByShipID(playerShipID, 0, currentFiringChain);
        }

    }

    /// <summary>
    /// Works like TogglePlayerMine, but turns DirectFire, Missile and Torpedo on or off together.
    /// </summary>
    public void TogglePlayerDirectWeapon(bool isOn)
    {
        FiringChainTypes[] currentFiringChain;

        if (isInPvP)
        {
            currentFiringChain = bindedAirship.StateController.GetCurrentFiringChain();

            for (int i = 0; i < currentFiringChain.Length; i++)
            {
                if (isOn)
                {
                    currentFiringChain[i] |= FiringChainTypes.DirectFire;
                    currentFiringChain[i] |= FiringChainTypes.Missile;
                    currentFiringChain[i] |= FiringChainTypes.Torpedo;
                }
                else
                {
                    currentFiringChain[i] &= ~FiringChainTypes.DirectFire;
                    currentFiringChain[i] &= ~FiringChainTypes.Missile;
                    currentFiringChain[i] &= ~FiringChainTypes.Torpedo;
                }
            }

            if (playerFiringChain != null)
            {
                playerFiringChain.SetupFiringChainToggle(currentFiringChain);
            }
            bindedAirship.StateController.SetupFiringChain(currentFiringChain);
        }
        else
        {
            currentFiringChain = PlayerManager.Inst.Airship.GetPresetByShipID(playerShipID, 0);
            if (currentFiringChain == null) currentFiringChain = bindedAirship.StateController.GetCurrentFiringChain();

            for (int i = 0; i < currentFiringChain.Length; i++)
            {
                if (isOn)
                {
                    currentFiringChain[i] |= FiringChainTypes.DirectFire;
                    currentFiringChain[i] |= FiringChainTypes.Missile;
                    currentFiringChain[i] |= FiringChainTypes.Torpedo;
                }
                else
                {
                    currentFiringChain[i] &= ~FiringChainTypes.DirectFire;
                    currentFiringChain[i] &= ~FiringChainTypes.Missile;
                    currentFiringChain[i] &= ~FiringChainTypes.Torpedo;
                }
            }

            if (playerFiringChain != null)
            {
                playerFiringChain.SetupFiringChainToggle(currentFiringChain);
            }
            bindedAirship.StateController.SetupFiringChain(currentFiringChain);

            PlayerManager.Inst.Airship.SetFiringChainPresetDataByShipID(playerShipID, 0, currentFiringChain);
        }
    }

    public void TogglePlayerRepair(bool isOn)
    {
        // The toggle means repair is allowed, so blocking on travel is its inverse.
        bindedAirship.ResourceSystem.SetBlockRepairOnTravel(!isOn);
    }

    /// <summary>
    /// Reads the toggle's own isOn value rather than taking an argument, so the toggle must already
    /// hold its new state when this runs.
    /// </summary>
    public void ToggleShipUsingShield()
    {
        if (usingShieldToggle == null) return;

        if (usingShieldToggle.isOn)
        {
            if (bindedAirship) bindedAirship.ResourceSystem.TurnOnShield();
        }
        else
        {
            if (bindedAirship) bindedAirship.ResourceSystem.TurnOffShield();
        }
    }
    #endregion
}
