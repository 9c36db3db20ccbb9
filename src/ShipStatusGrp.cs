/*
 * Shows a ship's performance in a panel of seven UiBars and several text fields, reading
 * everything from the ship behind an AirshipPointer. SetupAirshipPointer must run first, because
 * the setup, update and preview methods all read the ship through that pointer.
 * SetupTotalPerformanceGUI fills the panel from design totals and sets the change caches to -1, so
 * the next UpdateCurrentPerformanceGUI rewrites the texts it gates. Each update call sets the bars
 * from live resources, but rewrites a text only when its source value differs from its cache.
 * PreviewStatsChange overlays how one part would shift the bars, and CancelPreview removes that
 * overlay and restores the totals.
 */
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class ShipStatusGrp : MonoBehaviour
{
    /// <summary>
    /// Assigned only by SetupAirshipPointer; a null pointer here makes the setup, update and
    /// preview methods throw when they fetch the ship.
    /// </summary>
    private AirshipPointer currentPointer;


    [SerializeField] private UiBar shieldBar;
    [SerializeField] private UiBar integrityBar;
    [SerializeField] private UiBar powerBar;
    [SerializeField] private UiBar engineBar;
    [SerializeField] private UiBar potencyBar;
    [SerializeField] private UiBar crewBar;
    [SerializeField] private UiBar moraleBar;
    [SerializeField] private TextMeshProUGUI repairText;
    [SerializeField] private TextMeshProUGUI turningText;
    [SerializeField] private TextMeshProUGUI maxSpeedText;
    [SerializeField] private TextMeshProUGUI weightText;
    [SerializeField] private TextMeshProUGUI cargoSlotText;
    [SerializeField] private TextMeshProUGUI fuelText;
    [SerializeField] private TextMeshProUGUI ammunitionText;
    [SerializeField] private TextMeshProUGUI materialText;
    [SerializeField] private TextMeshProUGUI recoveryCrewPercentText;

    /// <summary>
    /// Parent transform for the temporary part that PreviewStatsChange builds only to read its
    /// calculated stats.
    /// </summary>
    [SerializeField] private Transform previewPartParent;

    private int currentHash;
    /// <summary>
    /// The single live preview part; replaced on each PreviewStatsChange call and destroyed by
    /// CancelPreview.
    /// </summary>
    private GenericPart previewPart;

    // Cache performance data to avoid unnecessary UI updates
    private int cacheCurrentRepair;
    /// <summary>
    /// Each cache holds the value last written to its text; -1 is the sentinel that forces a
    /// rewrite. cacheCurrentRepair holds the repair team count and cacheCurrentActiveRepair the
    /// active repair count.
    /// </summary>
    private int cacheCurrentActiveRepair;
    private float cacheMaxTurn;
    private float cacheMaxForwardSpeed;
    private long cacheActualShipMass;
    private int cacheTotalCargoSpace;
    private int cacheShieldCapacity;
    private int cacheShieldIntegrity;
    private int cacheAmmunitionMax;
    private int cacheAmmunitionRefill;
    private int cacheFuelMax;
    private int cacheFuelRefill;
    private int cacheMaterialMax;
    private int cacheMaterialRefill;
    /// <summary>
    /// Per-second suffix built in Start as a slash plus the localized short-second label; until
    /// Start runs it is null, which string interpolation renders as empty.
    /// </summary>
    private string cachePerSecStr;
    private int cacheRecoveryCrewPercent;

    private void Start()
    {
        cachePerSecStr = "/" + LocalizationManager.Inst.GetLocalizedValue("metric_shortsec");
    }

    public void SetupAirshipPointer(AirshipPointer airship)
    {
        this.currentPointer = airship;
    }

    /// <summary>
    /// Most bars get the same total as both value and maximum, so they read full; integrity is the
    /// exception and shows current against maximum part integrity. CancelPreview also calls this to
    /// restore the panel after a preview.
    /// </summary>
    public void SetupTotalPerformanceGUI()
    {
        Airship ship = this.currentPointer.GetShip();
        // Falls back to GameMode.NONE when no SceneController exists, so this pass works without
        // one; the morale rate below is computed for that mode.
        AbstractGameModeController.GameMode gameMode = SceneController.Inst != null ? SceneController.Inst.GetCurrentGameMode() : AbstractGameModeController.GameMode.NONE;

        // A ship with zero total shield gets an empty bar labelled with the localized no-shield
        // text instead of a value.
        if (ship.PerformanceSystem.GetTotalShieldCapacity() != 0)
        {
            shieldBar.SetBarMaxValue(ship.PerformanceSystem.GetTotalShieldCapacity());
            shieldBar.SetBarValue(ship.PerformanceSystem.CurrentShieldCapacity, ship.PerformanceSystem.CurrentShieldCapacity,
                ship.PerformanceSystem.CurrentShieldRecharge);
        }
        else
        {
            shieldBar.SetBarMaxValue(0f);
            shieldBar.SetBarValue(0f, 0f, 0);
            shieldBar.SetBarText(LocalizationManager.Inst.GetLocalizedValue("metric_noshield"));
        }

        integrityBar.SetBarMaxValue(ship.PerformanceSystem.GetTotalHitPoint());
        integrityBar.SetBarValue(ship.ResourceSystem.AllPartIntegrity, ship.ResourceSystem.MaxPartIntegrity, 0);

        powerBar.SetBarMaxValue(ship.PerformanceSystem.GetTotalPowerStorage());
        powerBar.SetBarValue(ship.PerformanceSystem.GetTotalPowerStorage(), ship.PerformanceSystem.GetTotalPowerStorage(),
            ship.PerformanceSystem.GetTotalPowerRefill());

        engineBar.SetBarMaxValue((int)ship.PerformanceSystem.ActualForwardPropulsion);
        engineBar.SetBarValue((int)ship.PerformanceSystem.ActualForwardPropulsion, (int)ship.PerformanceSystem.ActualForwardPropulsion, 0);

        var maxCrew = ship.PerformanceSystem.TotalCrewCapacity;
        var currCrew = ship.PerformanceSystem.CurrentProtectedCrew;
        crewBar.SetBarMaxValue(maxCrew);
        crewBar.SetBarValue(maxCrew, maxCrew, currCrew);

        // Base recovery of 0.5 plus the ship's rate, capped at 1 and truncated to a whole percent:
        // a rate of 0.25 gives 75%, and a rate of 0.7 gives 1.2, capped to 100%.
        int crewRecoveryPercent = (int)(System.Math.Min(0.5f + ship.PerformanceSystem.TotalCrewRecoveryRate, 1f) * 100);
        recoveryCrewPercentText.SetText(crewRecoveryPercent.ToString() + "%");

        var maxMorale = ship.PerformanceSystem.GetCalculateMoraleCapacity();
        var currMoraleSec = ship.PerformanceSystem.GetCurrentMoralePerSec(gameMode);
        moraleBar.SetBarMaxValue(maxMorale);
        moraleBar.SetBarValue(maxMorale, maxMorale, currMoraleSec);

        // Sums the potency of every weapon part regardless of its state, so the bar shows the full
        // armed potency.
        float previewPotency = 0;
        foreach (WeaponPart weaponPart in ship.PartSystem.GetWeaponParts())
        {
            previewPotency += weaponPart.GetPotency();
        }

        potencyBar.SetBarMaxValue((int)previewPotency);
        potencyBar.SetBarValue((int)previewPotency, (int)previewPotency, 0);







        // Mass uses invariant digit grouping, so 12345 shows as 12,345 in any culture; speed and
        // turn below use the current culture with two decimals.
        weightText.text = ship.PerformanceSystem.ActualShipMass.ToString("N0", CultureInfo.InvariantCulture);
        maxSpeedText.text = ShipDetailPanel.ConvertMPStokmh(ship.PerformanceSystem.GetMaxForwardSpeed()).ToString("F2");
        // Max turn is divided by 6 and shown with two decimals, so 45 shows as 7.50.
        turningText.text = (ship.PerformanceSystem.GetMaxTurn() / 6f).ToString("F2");


        {
            var fuelMax = ship.PerformanceSystem.TotalFuelStorage;
            var fuelRefill = ship.PerformanceSystem.CurrentFuelGeneration;
            // With no positive generation only the storage is shown, e.g. 2,000; otherwise a
            // lawngreen-styled part follows, made of +5 and the per-second suffix. Ammunition and
            // material use the same format.
            if (fuelRefill <= 0)
            {
                fuelText.text = fuelMax.ToString("N0");
            }
            else
            {
                fuelText.text = $"{fuelMax:N0}<style=\"lawngreen\">(+{fuelRefill:N0}{cachePerSecStr})</style>";
            }
        }
        
        {
            var ammunitionMax = ship.PerformanceSystem.GetTotalAmmoStorage();
            var ammunitionRefill = ship.PerformanceSystem.GetCurrentAmmoGeneration();
            if (ammunitionRefill <= 0)
            {
                ammunitionText.text = ammunitionMax.ToString("N0");
            }
            else
            {
                ammunitionText.text = $"{ammunitionMax:N0}<style=\"lawngreen\">(+{ammunitionRefill:N0}{cachePerSecStr})</style>";
            }
        }

        {
            var materialMax = ship.PerformanceSystem.TotalMaterialStorage;
            var materialRefill = ship.PerformanceSystem.CurrentMaterialGeneration;
            if (materialRefill <= 0)
            {
                materialText.text = materialMax.ToString("N0");
            }
            else
            {
                materialText.text = $"{materialMax:N0}<style=\"lawngreen\">(+{materialRefill:N0}{cachePerSecStr})</style>";
            }
        }

        cargoSlotText.text = ship.PerformanceSystem.GetTotalCargoSpace().ToString();


        // Shown as active repairs over repair teams, e.g. 2/4.
        var currentRepair = ship.ResourceSystem.GetCurrentActiveRepair();
        repairText.text = $"{currentRepair}/{ship.PerformanceSystem.CurrentRepairTeam}";

        // Reset cache to force update
        cacheCurrentRepair = -1;
        cacheCurrentActiveRepair = -1;
        cacheMaxTurn = -1;
        cacheMaxForwardSpeed = -1;
        cacheActualShipMass = -1;
        cacheTotalCargoSpace = -1;
        cacheShieldCapacity = -1;
        cacheAmmunitionMax = -1;
        cacheAmmunitionRefill = -1;
        cacheFuelMax = -1;
        cacheFuelRefill = -1;
        cacheMaterialMax = -1;
        cacheMaterialRefill = -1;
        cacheRecoveryCrewPercent = -1;
    }

    /// <summary>
    /// Called repeatedly. The bars are set on every call, while the shield bar and the texts change
    /// only when their source values differ from the caches. It reads SceneController.Inst
    /// directly, without the NONE fallback used in setup, so a scene controller must exist.
    /// </summary>
    public void UpdateCurrentPerformanceGUI()
    {
        Airship ship = this.currentPointer.GetShip();
        AbstractGameModeController.GameMode gameMode = SceneController.Inst.GetCurrentGameMode();

        // Only update shield if values changed
        var shieldCap = ship.PerformanceSystem.CurrentShieldCapacity;
        var shieldIntegrity = ship.ResourceSystem.CurrentShieldIntegrity;
        if (shieldCap != cacheShieldCapacity || shieldIntegrity != cacheShieldIntegrity)
        {
            if (shieldCap != 0)
            {
                // Recharge is shown only while the shield is below capacity: at 80 of 100 the
                // recharge rate is passed, and at 100 of 100 the rate is 0.
                var shieldRecharge = shieldIntegrity < shieldCap ? ship.PerformanceSystem.CurrentShieldRecharge : 0;
                shieldBar.SetBarValue(shieldIntegrity, shieldCap, shieldRecharge);
            }
            else
            {
                shieldBar.SetBarMaxValue(0f);
                shieldBar.SetBarValue(0f, 0f, 0);
                shieldBar.SetBarText(LocalizationManager.Inst.GetLocalizedValue("metric_noshield"));
            }
            cacheShieldCapacity = shieldCap;
            cacheShieldIntegrity = shieldIntegrity;
        }

        var currentActiveRepair = ship.ResourceSystem.GetCurrentActiveRepair();
        // Material counts as enough only when fleet material strictly exceeds total fleet
        // consumption and IsMaterialRepair is false; this flag feeds the repair rate below.
        var isEnoughMaterialToFullyRepair = ship.ResourceSystem.GetFleetMaterial() > ship.ResourceSystem.GetTotalFleetMaterialConsumption() &&
                                   !ship.ResourceSystem.IsMaterialRepair;
        // With no active repairs the rate is 0, whatever the material.
        var currentRepair = currentActiveRepair > 0
            ? ship.PerformanceSystem.GetCurrentRepairRate(gameMode, isEnoughMaterialToFullyRepair)
            : 0;
        integrityBar.SetBarValue(ship.ResourceSystem.AllPartIntegrity, ship.ResourceSystem.MaxPartIntegrity, currentRepair);

        powerBar.SetBarValue(ship.ResourceSystem.GetCurrentPower(), ship.PerformanceSystem.CurrentPowerCapacity, ship.PerformanceSystem.GetCurrentPowerRefill());

        // Only engines in Perfect state add propulsion. Both the ship's current propulsion and
        // this sum are multiplied by ScaleFactor and then truncated to int before reaching the
        // bar.
        float currentEnginePropulsion = 0;
        foreach (EnginePart enginePart in ship.PartSystem.GetEngineParts())
        {
            if (enginePart.State == PartStates.Perfect)
            {
                currentEnginePropulsion += enginePart.FinalPropulsion;
            }
        }


        engineBar.SetBarValue((int)(ship.PerformanceSystem.CurrentPropulsion * ship.ScaleFactor), (int)(currentEnginePropulsion * ship.ScaleFactor), 0);


        crewBar.SetBarValue(ship.ResourceSystem.GetCurrentCrew(), ship.PerformanceSystem.CurrentCrewCapacity,
            ship.PerformanceSystem.CurrentProtectedCrew);

        // Update recovery crew percentage only if changed
        var crewRecoveryPercent = (int)(System.Math.Min(0.5f + ship.PerformanceSystem.TotalCrewRecoveryRate, 1f) * 100);
        if (crewRecoveryPercent != cacheRecoveryCrewPercent)
        {
            cacheRecoveryCrewPercent = crewRecoveryPercent;
            recoveryCrewPercentText.SetText(crewRecoveryPercent.ToString() + "%");
        }

        moraleBar.SetBarValue(ship.ResourceSystem.GetCurrentMorale(), ship.ResourceSystem.GetCurrentMoraleCapacity(),
            ship.PerformanceSystem.GetCurrentMoralePerSec(gameMode));

        // Weapons that are destroyed or rebooting count toward neither total; the rest add to the
        // maximum, and only Perfect ones add to the current value. Take three weapons of potency
        // 10: one destroyed, one in another state and one Perfect give 10 of 20.
        float currentPotency = 0;
        float maxPotency = 0;
        foreach (WeaponPart weaponPart in ship.PartSystem.GetWeaponParts())
        {
            if (!weaponPart.IsDestroyedOrReboot())
            {
                maxPotency += weaponPart.GetPotency();
                if (weaponPart.State == PartStates.Perfect)
                {
                    currentPotency += weaponPart.GetPotency();
                }
            }
        }


        potencyBar.SetBarValue((int)currentPotency, (int)maxPotency, 0);

        // Only update weight if value changed
        if (ship.PerformanceSystem.ActualShipMass != cacheActualShipMass)
        {
            cacheActualShipMass = ship.PerformanceSystem.ActualShipMass;
            weightText.text = ship.PerformanceSystem.ActualShipMass.ToString("N0", CultureInfo.InvariantCulture);
        }

        // Only update max speed text if value changed
        if (ship.PerformanceSystem.GetMaxForwardSpeed() != cacheMaxForwardSpeed)
        {
            cacheMaxForwardSpeed = ship.PerformanceSystem.GetMaxForwardSpeed();
            maxSpeedText.text = ShipDetailPanel.ConvertMPStokmh(ship.PerformanceSystem.GetMaxForwardSpeed()).ToString("F2");
        }

        // Only update max turn text if value changed
        if (ship.PerformanceSystem.GetMaxTurn() != cacheMaxTurn)
        {
            cacheMaxTurn = ship.PerformanceSystem.GetMaxTurn();
            turningText.text = (ship.PerformanceSystem.GetMaxTurn() / 6f).ToString("F2");
        }

        // Only update fuel text if value changed
        {
            var fuelMax = ship.PerformanceSystem.TotalFuelStorage;
            var fuelRefill = ship.PerformanceSystem.CurrentFuelGeneration;
            // Rewritten when either the storage or the generation changes, with the same
            // formatting as the setup pass.
            if (fuelMax != cacheFuelMax || fuelRefill != cacheFuelRefill)
            {
                cacheFuelMax = fuelMax;
                cacheFuelRefill = fuelRefill;
                if (fuelRefill <= 0)
                {
                    fuelText.text = fuelMax.ToString("N0");
                }
                else
                {
                    fuelText.text = $"{fuelMax:N0}<style=\"lawngreen\">(+{fuelRefill:N0}{cachePerSecStr})</style>";
                }
            }
        }

        // Only update ammunition text if value changed
        {
            var ammoMax = ship.PerformanceSystem.GetTotalAmmoStorage();
            var ammoRefill = ship.PerformanceSystem.GetCurrentAmmoGeneration();
            if (ammoMax != cacheAmmunitionMax || ammoRefill != cacheAmmunitionRefill)
            {
                cacheAmmunitionMax = ammoMax;
                cacheAmmunitionRefill = ammoRefill;
                if (ammoRefill <= 0)
                {
                    ammunitionText.text = ammoMax.ToString("N0");
                }
                else
                {
                    ammunitionText.text = $"{ammoMax:N0}<style=\"lawngreen\">(+{ammoRefill:N0}{cachePerSecStr})</style>";
                }
            }
        }

        // Only update material text if value changed
        {
            var materialMax = ship.PerformanceSystem.TotalMaterialStorage;
            var materialRefill = ship.PerformanceSystem.CurrentMaterialGeneration;
            if (materialMax != cacheMaterialMax || materialRefill != cacheMaterialRefill)
            {
                cacheMaterialMax = materialMax;
                cacheMaterialRefill = materialRefill;
                if (materialRefill <= 0)
                {
                    materialText.text = materialMax.ToString("N0");
                }
                else
                {
                    materialText.text = $"{materialMax:N0}<style=\"lawngreen\">(+{materialRefill:N0}{cachePerSecStr})</style>";
                }
            }
        }

        // Only update cargo slot text if value changed
        if (ship.PerformanceSystem.GetTotalCargoSpace() != cacheTotalCargoSpace)
        {
            cacheTotalCargoSpace = ship.PerformanceSystem.GetTotalCargoSpace();
            cargoSlotText.text = ship.PerformanceSystem.GetTotalCargoSpace().ToString();
        }

        // Rewritten when either the active repair count or the repair team count changes.
        if (currentActiveRepair != cacheCurrentActiveRepair || ship.PerformanceSystem.CurrentRepairTeam != cacheCurrentRepair)
        {
            repairText.text = $"{currentActiveRepair}/{ship.PerformanceSystem.CurrentRepairTeam}";
            cacheCurrentRepair = ship.PerformanceSystem.CurrentRepairTeam;
            cacheCurrentActiveRepair = currentActiveRepair;
        }
    }

    /// <summary>
    /// Applies ForceFinish to each of the seven bars.
    /// </summary>
    public void ForceFinishAllBar()
    {
        shieldBar.ForceFinish();
        integrityBar.ForceFinish();
        powerBar.ForceFinish();
        engineBar.ForceFinish();
        potencyBar.ForceFinish();
        crewBar.ForceFinish();
        moraleBar.ForceFinish();
    }

    /// <summary>
    /// Builds a temporary part under previewPartParent to read its final stats, then shows each
    /// affected bar at its current total plus the part's contribution, or minus it when toEquip is
    /// false. Any earlier preview part is destroyed first, so only one exists at a time.
    /// </summary>
    public void PreviewStatsChange(BasePartData selectingPart, bool toEquip)
    {
        if (this.previewPart != null)
        {
            Destroy(this.previewPart.gameObject);
        }


        // The part is built as a real object under previewPartParent, bound to the current ship,
        // and then has its modifications calculated, so its Final values are ready before they are
        // read below.
        this.previewPart = PartManager.Inst.Instantiatation(selectingPart.PartType, selectingPart.Id, this.previewPartParent);
        previewPart.Init(this.currentPointer.GetShip());
        previewPart.CalculateAllModification();


        Airship ship = this.currentPointer.GetShip();
        // sign turns the part's stat into an addition when equipping or a subtraction when
        // removing. With MaxPartIntegrity 1000 and FinalIntegrity 150, toEquip false previews 850.
        int sign = toEquip ? 1 : -1;


        integrityBar.PreviewValue(ship.ResourceSystem.MaxPartIntegrity + sign * previewPart.FinalIntegrity);
        // Each cast assumes the instantiated part's class matches PartType, and a mismatch throws
        // InvalidCastException. RiderBay, Utility and any other types preview only integrity.
        switch (selectingPart.PartType)
        {
            case PartTypes.RiderBay:
                break;
            case PartTypes.Weapon:
                var weaponPart = (WeaponPart)previewPart;
                float previewPotency = 0;
                foreach (WeaponPart shipWeaponPart in ship.PartSystem.GetWeaponParts())
                {
                    previewPotency += shipWeaponPart.GetPotency();
                }

                // Current potency is summed over all weapons regardless of state and then
                // truncated, while the new weapon's potency is rounded: a total of 37.6 becomes
                // 37, and with a 4.6 part, equipping previews 37 + 5 = 42.
                potencyBar.PreviewValue((int)previewPotency + sign * Mathf.RoundToInt(weaponPart.GetPotency()));
                break;
            case PartTypes.PowerPlant:
                var powerPlantPart = (PowerPlantPart)previewPart;
                powerBar.PreviewValue(ship.PerformanceSystem.GetTotalPowerStorage() + sign * powerPlantPart.FinalPowerStorage);
                break;
            case PartTypes.Storage:
                var storagePart = (StoragePart)previewPart;
                // Storage parts shift both power storage and crew capacity.
                powerBar.PreviewValue(ship.PerformanceSystem.GetTotalPowerStorage() + sign * storagePart.FinalPowerStorage);
                crewBar.PreviewValue(ship.PerformanceSystem.CurrentCrewCapacity + sign * storagePart.BaseCrewCapacity);
                break;
            case PartTypes.Command:
                var commandPart = (CommandPart)previewPart;
                crewBar.PreviewValue(ship.PerformanceSystem.CurrentCrewCapacity + sign * commandPart.BaseCrewCapacity);
                break;
            case PartTypes.Engine:
                var enginePart = (EnginePart)previewPart;
                engineBar.PreviewValue((int)ship.PerformanceSystem.ActualForwardPropulsion + sign * enginePart.FinalPropulsion);
                break;
            case PartTypes.Protection:
                var protectionPart = (ProtectionPart)previewPart;
                // Shield capacity is previewed only when the protection part's shield is active.
                if (protectionPart.IsShieldActivate)
                {
                    shieldBar.PreviewValue(ship.PerformanceSystem.GetTotalShieldCapacity() + sign * protectionPart.FinalShieldCapacity);
                }

                break;
            case PartTypes.Utility:
                break;
            default:
                break;
        }
    }

    public void CancelPreview()
    {
        // Does nothing unless a preview part exists. Totals are restored through
        // SetupTotalPerformanceGUI, which also resets the text caches, and only then are the bar
        // previews cancelled and their lengths redrawn.
        if (this.previewPart != null)
        {
            Destroy(this.previewPart.gameObject);
            SetupTotalPerformanceGUI();
            shieldBar.CancelPreview();
            integrityBar.CancelPreview();
            engineBar.CancelPreview();
            moraleBar.CancelPreview();
            powerBar.CancelPreview();
            potencyBar.CancelPreview();
            crewBar.CancelPreview();


            shieldBar.ForceUpdateBarLength();
            integrityBar.ForceUpdateBarLength();
            engineBar.ForceUpdateBarLength();
            moraleBar.ForceUpdateBarLength();
            powerBar.ForceUpdateBarLength();
            potencyBar.ForceUpdateBarLength();
            crewBar.ForceUpdateBarLength();
        }
    }
}
