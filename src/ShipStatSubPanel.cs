/*
 * Fills a ship statistics panel with text. One group of labels shows the ship's computed values,
 * and a parallel group shows the percentage modifiers behind them. A caller first hands the panel
 * an AirshipPointer through SetupAirshipPointer. UpdateText then resolves the ship from that
 * pointer and writes every label from the ship's ResourceSystem, PerformanceSystem and
 * OfficerSkillSystem. Three public helpers derive the cruise top speed, cruise fuel use and
 * boarding speed, and UpdateText uses them for those labels. Modifier labels use two rich-text
 * styles, and the sign and style are flipped for stats where a higher percentage counts against
 * the ship.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// Defines no Unity message methods, so the labels change only when some caller invokes UpdateText.
/// Between calls the panel shows whatever was written last.
/// </summary>
public class ShipStatSubPanel : MonoBehaviour
{
    #region Inspector

    /// <summary>
    /// Labels for the raw stat values. Each is assigned in the Inspector and written by UpdateText,
    /// and writing to one that was left unassigned throws partway through the refresh.
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI maxIntegrityText;
    [SerializeField]
    private TextMeshProUGUI integrityRegenText;
    [SerializeField]
    private TextMeshProUGUI maxShieldCapText;
    [SerializeField]
    private TextMeshProUGUI shieldRegenText;
    [SerializeField]
    private TextMeshProUGUI weightText;
    [SerializeField]
    private TextMeshProUGUI maxSpeedText;
    [SerializeField]
    private TextMeshProUGUI turnRateText;
    [SerializeField]
    private TextMeshProUGUI maneuveringSpeedText;
    [SerializeField]
    private TextMeshProUGUI maxCruiseSpeedText;
    [SerializeField]
    private TextMeshProUGUI driveReadyingTimeText;
    [SerializeField]
    private TextMeshProUGUI cruisePrimingTimeText;
    [SerializeField]
    private TextMeshProUGUI cruiseAccelerationFactorText;
    [SerializeField]
    private TextMeshProUGUI powerCapText;
    [SerializeField]
    private TextMeshProUGUI powerRegenText;
    [SerializeField]
    private TextMeshProUGUI powerConsumText;
    [SerializeField]
    private TextMeshProUGUI shieldRegenPowerConsumText;
    [SerializeField]
    private TextMeshProUGUI fuelCapText;
    [SerializeField]
    private TextMeshProUGUI fuelRegenText;
    [SerializeField]
    private TextMeshProUGUI cruiseFuelConsumText;
    [SerializeField]
    private TextMeshProUGUI ammoCapText;
    [SerializeField]
    private TextMeshProUGUI ammoRegenText;
    [SerializeField]
    private TextMeshProUGUI matCapText;
    [SerializeField]
    private TextMeshProUGUI matRegenText;
    [SerializeField]
    private TextMeshProUGUI maxCrewText;
    [SerializeField]
    private TextMeshProUGUI protectedCrewText;
    [SerializeField]
    private TextMeshProUGUI crewRecoveryText;
    [SerializeField]
    private TextMeshProUGUI maxMoraleText;
    [SerializeField]
    private TextMeshProUGUI moraleRegenTravelText;
    [SerializeField]
    private TextMeshProUGUI moraleRegenBattleText;
    [SerializeField]
    private TextMeshProUGUI repairTeamText;
    [SerializeField]
    private TextMeshProUGUI passiveRepairText;
    [SerializeField]
    private TextMeshProUGUI activeRepairText;
    [SerializeField]
    private TextMeshProUGUI maxBoardingPowerText;
    [SerializeField]
    private TextMeshProUGUI maxBoardingDefenseText;
    [SerializeField]
    private TextMeshProUGUI boardingSpeedText;
    [SerializeField]
    private TextMeshProUGUI boardingRangeText;
    [SerializeField]
    private TextMeshProUGUI overallPotencyText;
    [SerializeField]
    private TextMeshProUGUI maxWeaponRangeText;
    [SerializeField]
    private TextMeshProUGUI maxWeaponReloadTimeText;
    [SerializeField]
    private TextMeshProUGUI weaponDamOnShieldText;
    [SerializeField]
    private TextMeshProUGUI weaponAccuracyText;
    [SerializeField]
    private TextMeshProUGUI maxInterceptorRangeText;
    [SerializeField]
    private TextMeshProUGUI maxInterceptorReloadTimeText;
    [SerializeField]
    private TextMeshProUGUI manaWeaponDamText;
    [SerializeField]
    private TextMeshProUGUI explosiveWeaponBlastRadiusText;
    /// <summary>
    /// Labels for the modifier percentages. UpdateText fills each one with signed, styled
    /// percentage text or with a plain dash when the value is zero or none is computed.
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI maxIntegrityEffText;
    [SerializeField]
    private TextMeshProUGUI integrityRegenEffText;
    [SerializeField]
    private TextMeshProUGUI maxShieldCapEffText;
    [SerializeField]
    private TextMeshProUGUI shieldRegenEffText;
    [SerializeField]
    private TextMeshProUGUI weightEffText;
    [SerializeField]
    private TextMeshProUGUI maxSpeedEffText;
    [SerializeField]
    private TextMeshProUGUI turnRateEffText;
    [SerializeField]
    private TextMeshProUGUI maneuveringSpeedEffText;
    [SerializeField]
    private TextMeshProUGUI maxCruiseSpeedEffText;
    [SerializeField]
    private TextMeshProUGUI driveReadyingTimeEffText;
    [SerializeField]
    private TextMeshProUGUI cruisePrimingTimeEffText;
    [SerializeField]
    private TextMeshProUGUI cruiseAccelerationFactorEffText;
    [SerializeField]
    private TextMeshProUGUI powerCapEffText;
    [SerializeField]
    private TextMeshProUGUI powerRegenEffText;
    [SerializeField]
    private TextMeshProUGUI powerConsumEffText;
    [SerializeField]
    private TextMeshProUGUI shieldRegenPowerConsumEffText;
    [SerializeField]
    private TextMeshProUGUI fuelCapEffText;
    [SerializeField]
    private TextMeshProUGUI fuelRegenEffText;
    [SerializeField]
    private TextMeshProUGUI cruiseFuelConsumEffText;
    [SerializeField]
    private TextMeshProUGUI ammoCapEffText;
    [SerializeField]
    private TextMeshProUGUI ammoRegenEffText;
    [SerializeField]
    private TextMeshProUGUI matCapEffText;
    [SerializeField]
    private TextMeshProUGUI matRegenEffText;
    [SerializeField]
    private TextMeshProUGUI maxCrewEffText;
    [SerializeField]
    private TextMeshProUGUI protectedCrewEffText;
    [SerializeField]
    private TextMeshProUGUI crewRecoveryEffText;
    [SerializeField]
    private TextMeshProUGUI maxMoraleEffText;
    [SerializeField]
    private TextMeshProUGUI moraleRegenTravelEffText;
    [SerializeField]
    private TextMeshProUGUI moraleRegenBattleEffText;
    [SerializeField]
    private TextMeshProUGUI repairTeamEffText;
    [SerializeField]
    private TextMeshProUGUI passiveRepairEffText;
    [SerializeField]
    private TextMeshProUGUI activeRepairEffText;
    [SerializeField]
    private TextMeshProUGUI maxBoardingPowerEffText;
    [SerializeField]
    private TextMeshProUGUI maxBoardingDefenseEffText;
    [SerializeField]
    private TextMeshProUGUI boardingSpeedEffText;
    [SerializeField]
    private TextMeshProUGUI boardingRangeEffText;
    [SerializeField]
    private TextMeshProUGUI overallPotencyEffText;
    [SerializeField]
    private TextMeshProUGUI maxWeaponRangeEffText;
    [SerializeField]
    private TextMeshProUGUI maxWeaponReloadTimeEffText;
    [SerializeField]
    private TextMeshProUGUI weaponDamOnShieldEffText;
    [SerializeField]
    private TextMeshProUGUI weaponAccuracyEffText;
    [SerializeField]
    private TextMeshProUGUI maxInterceptorRangeEffText;
    [SerializeField]
    private TextMeshProUGUI maxInterceptorReloadTimeEffText;
    [SerializeField]
    private TextMeshProUGUI manaWeaponDamEffText;
    [SerializeField]
    private TextMeshProUGUI explosiveWeaponBlastRadiusEffText;

    #endregion

    #region Private Variables

    /// <summary>
    /// UpdateText calls GetShip on this pointer each time instead of keeping an Airship, so every
    /// refresh uses whatever GetShip returns at that moment.
    /// </summary>
    private AirshipPointer currentPointer; 

    #endregion

    /// <summary>
    /// Only stores the pointer and writes no labels, so call UpdateText afterwards to show the
    /// ship. Passing null is accepted here, but the next UpdateText then throws when it calls
    /// GetShip.
    /// </summary>
    public void SetupAirshipPointer(AirshipPointer airship)
    {
        currentPointer = airship;
    }

    /// <summary>
    /// Rewrites every label in one pass, raw values first and modifiers second. "N0" gives group
    /// separators and no decimals, and "F2" gives two decimals; both follow the current culture.
    /// Modifier values use plain float ToString, so 12.5 shows as 12.5 and 12 shows as 12.
    /// </summary>
    public void UpdateText()
    {
        // Requires SetupAirshipPointer to have run first. A null currentPointer throws here,
        // before any label has changed.
        Airship ship = currentPointer.GetShip();

        maxIntegrityText.text = ship.ResourceSystem.AllPartIntegrity.ToString("N0");
        // No integrity regeneration value is computed here, so this label always shows a dash. The
        // same holds for every other label set to "-" below.
        integrityRegenText.text = "-";

        maxShieldCapText.text = ship.PerformanceSystem.GetTotalShieldCapacity().ToString("N0");
        // Generation-style rates get a literal "+" prefix, while capacities and consumption values
        // below are written without one.
        shieldRegenText.text = "+" + ship.PerformanceSystem.GetTotalShieldRecharge().ToString("N0");

        weightText.text = ship.PerformanceSystem.ActualShipMass.ToString("N0");

        // Speeds go through ShipDetailPanel.ConvertMPStokmh before formatting. Turn rate, drive
        // times and the acceleration factor are shown unconverted.
        maxSpeedText.text = ShipDetailPanel.ConvertMPStokmh(ship.PerformanceSystem.GetMaxForwardSpeed()).ToString("F2");
        // GetMaxTurn is divided by 6 before display, so a value of 30 becomes 5.00.
        turnRateText.text = (ship.PerformanceSystem.GetMaxTurn()/6f).ToString("F2");
        maneuveringSpeedText.text = ShipDetailPanel.ConvertMPStokmh(ship.PerformanceSystem.FinalManeuveringSpeed).ToString("F2");
        // Cruise top speed is derived by GetFullPotentialCruisingMaxSpeed rather than read from
        // PerformanceSystem, so it already includes the officer cruise bonuses applied there.
        maxCruiseSpeedText.text = ShipDetailPanel.ConvertMPStokmh(GetFullPotentialCruisingMaxSpeed(ship)).ToString("F2");

        driveReadyingTimeText.text = ship.PerformanceSystem.TotalDriveReadyingTime.ToString("F2");
        cruisePrimingTimeText.text = ship.PerformanceSystem.TotalDrivePrimingTime.ToString("F2");

        // Shown with two decimals, like the drive times above; the matching modifier label is
        // always a dash.
        cruiseAccelerationFactorText.text = ship.PerformanceSystem.TotalCruiseAccelerationFactor.ToString("F2");

        powerCapText.text = ship.PerformanceSystem.GetTotalPowerStorage().ToString("N0");
        powerRegenText.text = "+" + ship.PerformanceSystem.FinalPowerGeneration.ToString("N0");
        powerConsumText.text = ship.PerformanceSystem.FinalPowerConsumption.ToString("N0");
        // Shield power use is read from TotalShieldPowerModifiler and shown without a sign prefix,
        // like the other consumption values.
        shieldRegenPowerConsumText.text = ship.PerformanceSystem.TotalShieldPowerModifiler.ToString("N0");

        fuelCapText.text = ship.PerformanceSystem.TotalFuelStorage.ToString("N0");
        fuelRegenText.text = "+"+ship.PerformanceSystem.TotalFuelGeneration.ToString("N0");
        // GetCruiseFuelConsumption already truncates its result to an int, so "N0" only adds the
        // group separators.
        cruiseFuelConsumText.text = GetCruiseFuelConsumption(ship).ToString("N0");

        ammoCapText.text = ship.PerformanceSystem.GetTotalAmmoStorage().ToString("N0");
        ammoRegenText.text = "+" + ship.PerformanceSystem.GetTotalAmmoGeneration().ToString("N0");

        matCapText.text = ship.PerformanceSystem.TotalMaterialStorage.ToString("N0");
        matRegenText.text = "+" + ship.PerformanceSystem.TotalMaterialGeneration.ToString("N0");

        maxCrewText.text = ship.PerformanceSystem.TotalCrewCapacity.ToString("N0");
        protectedCrewText.text = ship.PerformanceSystem.TotalProtectedCrew.ToString("N0");
        // Displayed recovery is 0.5 plus TotalCrewRecoveryRate, capped at 1, times 100 and
        // truncated. A rate of 0.2 gives 70, and any rate of 0.5 or more gives 100. There is no
        // lower cap, so a rate of -0.6 gives -10.
        int recoveryRate = (int)(System.Math.Min((0.5f + ship.PerformanceSystem.TotalCrewRecoveryRate), 1f) * 100f);
        crewRecoveryText.text = recoveryRate.ToString("N0");

        // Morale capacity comes from ResourceSystem, as integrity does above, while the two morale
        // rates below come from PerformanceSystem.
        maxMoraleText.text = ship.ResourceSystem.GetCurrentMaxMoraleCapacity().ToString("N0");
        moraleRegenTravelText.text = ship.PerformanceSystem.TotalTravelMoralePerSec.ToString("N0");
        moraleRegenBattleText.text = ship.PerformanceSystem.TotalBattleMoralePerSec.ToString("N0");

        repairTeamText.text = ship.PerformanceSystem.GetTotalRepairTeam().ToString("N0");
        // Both repair labels query the TRAVEL mode. Passing false feeds the passive label and
        // passing true feeds the active one.
        passiveRepairText.text = ship.PerformanceSystem.GetCurrentRepairRate(AbstractGameModeController.GameMode.TRAVEL, false).ToString("N0");
        activeRepairText.text = ship.PerformanceSystem.GetCurrentRepairRate(AbstractGameModeController.GameMode.TRAVEL, true).ToString("N0");

        maxBoardingPowerText.text = ship.PerformanceSystem.GetCurrentBoardingPower().ToString("N0");
        maxBoardingDefenseText.text = ship.PerformanceSystem.GetCurrentBoardingResist().ToString("N0");
        // GetBoardingSpeed applies the officer boarding-speed amount and percent itself, so this
        // label already reflects them.
        boardingSpeedText.text = GetBoardingSpeed(ship).ToString("F2");
        // Boarding range is shown with two decimals, while the boarding power and defence above
        // are whole numbers.
        boardingRangeText.text = ship.PerformanceSystem.GetCurrentBoardingRange().ToString("F2");

        overallPotencyText.text = ship.PerformanceSystem.GetOverAllPotency().ToString("N0");

        maxWeaponRangeText.text = ship.PerformanceSystem.MaxWeaponRange.ToString("N0");
        maxWeaponReloadTimeText.text = ship.PerformanceSystem.MaxWeaponReloadTime.ToString("F2");
        // Damage on shield and accuracy have no raw value here and always show a dash, although
        // their modifier labels below are filled.
        weaponDamOnShieldText.text = "-";
        weaponAccuracyText.text = "-";

        maxInterceptorRangeText.text = ship.PerformanceSystem.MaxInterceptorRange.ToString("N0");
        maxInterceptorReloadTimeText.text = ship.PerformanceSystem.MaxInterceptorReloadTime.ToString("F2");
        // Mana damage and blast radius likewise have no raw value here, but their modifiers are
        // computed below.
        manaWeaponDamText.text = "-";
        explosiveWeaponBlastRadiusText.text = "-";

        // Each modifier follows one pattern. A value above zero shows "+X%" inside the intgrid
        // style, a value below zero shows "-X%" with the magnitude inside the tomato style, and
        // exactly zero shows a dash. For example, 15 gives +15% and -7.5 gives -7.5%.
        float maxIntegrityEff = ship.OfficerSkillSystem.AllPartIntegrityPercent;
        if (maxIntegrityEff > 0f) maxIntegrityEffText.text = "<style=\"intgrid\">+" + maxIntegrityEff.ToString() + "%</style>";
        else if (maxIntegrityEff < 0f) maxIntegrityEffText.text = "<style=\"tomato\">-" + (-maxIntegrityEff).ToString() + "%</style>";
        else maxIntegrityEffText.text = "-";

        integrityRegenEffText.text = "-";

        float maxShieldCapEff = ship.OfficerSkillSystem.ShipShieldCapacityPercent;
        if (maxShieldCapEff > 0f) maxShieldCapEffText.text = "<style=\"intgrid\">+" + maxShieldCapEff.ToString() + "%</style>";
        else if (maxShieldCapEff < 0f) maxShieldCapEffText.text = "<style=\"tomato\">-" + (-maxShieldCapEff).ToString() + "%</style>";
        else maxShieldCapEffText.text = "-";

        float shieldRegenEff = ship.OfficerSkillSystem.ShipShieldGenerationPercent;
        if (shieldRegenEff > 0f) shieldRegenEffText.text = "<style=\"intgrid\">+" + shieldRegenEff.ToString() + "%</style>";
        else if (shieldRegenEff < 0f) shieldRegenEffText.text = "<style=\"tomato\">-" + (-shieldRegenEff).ToString() + "%</style>";
        else shieldRegenEffText.text = "-";

        weightEffText.text = "-";

        // The max speed modifier reads only the officer main-thrust percent; no performance bonus
        // is added.
        float maxSpeedEff = ship.OfficerSkillSystem.ShipMainThrustPercent;
        if (maxSpeedEff > 0f) maxSpeedEffText.text = "<style=\"intgrid\">+" + maxSpeedEff.ToString() + "%</style>";
        else if (maxSpeedEff < 0f) maxSpeedEffText.text = "<style=\"tomato\">-" + (-maxSpeedEff).ToString() + "%</style>";
        else maxSpeedEffText.text = "-";

        // The turn-rate modifier sums the officer torque percent and the performance turn-rate
        // bonus before formatting, so 10 plus 5 shows +15%.
        float turnRateEff = ship.OfficerSkillSystem.ShipTorquePercent;
        turnRateEff += ship.PerformanceSystem.TotalTurnRatePercentBonus;
        if (turnRateEff > 0f) turnRateEffText.text = "<style=\"intgrid\">+" + turnRateEff.ToString() + "%</style>";
        else if (turnRateEff < 0f) turnRateEffText.text = "<style=\"tomato\">-" + (-turnRateEff).ToString() + "%</style>";
        else turnRateEffText.text = "-";

        // The maneuvering modifier likewise adds the performance maneuvering-thrust bonus to the
        // officer percent, so 8 plus -3 shows +5%.
        float maneuveringSpeedEff = ship.OfficerSkillSystem.ShipManeuveringThrustPercent;
        maneuveringSpeedEff += ship.PerformanceSystem.TotalManeuveringThrustPercentBonus;
        if (maneuveringSpeedEff > 0f) maneuveringSpeedEffText.text = "<style=\"intgrid\">+" + maneuveringSpeedEff.ToString() + "%</style>";
        else if (maneuveringSpeedEff < 0f) maneuveringSpeedEffText.text = "<style=\"tomato\">-" + (-maneuveringSpeedEff).ToString() + "%</style>";
        else maneuveringSpeedEffText.text = "-";

        // Reads the same ShipCruisingSpeedPercent that GetFullPotentialCruisingMaxSpeed applies to
        // thrust, so this label and the cruise speed value move together.
        float maxCruiseSpeedEff = ship.OfficerSkillSystem.ShipCruisingSpeedPercent;
        if (maxCruiseSpeedEff > 0f) maxCruiseSpeedEffText.text = "<style=\"intgrid\">+" + maxCruiseSpeedEff.ToString() + "%</style>";
        else if (maxCruiseSpeedEff < 0f) maxCruiseSpeedEffText.text = "<style=\"tomato\">-" + (-maxCruiseSpeedEff).ToString() + "%</style>";
        else maxCruiseSpeedEffText.text = "-";

        // The readying-time modifier uses the negated performance bonus with a reversed mapping,
        // where positive shows in tomato with a minus. A bonus of 20 gives -20, which shows "+20%"
        // in intgrid. A bonus of -10 gives 10, which shows "-10%" in tomato.
        float driveReadyingTimeEff = -ship.PerformanceSystem.TotalDriveReadyingTimeBonus;
        if (driveReadyingTimeEff > 0f) driveReadyingTimeEffText.text = "<style=\"tomato\">-" + driveReadyingTimeEff.ToString() + "%</style>";
        else if (driveReadyingTimeEff < 0f) driveReadyingTimeEffText.text = "<style=\"intgrid\">+" + (-driveReadyingTimeEff).ToString() + "%</style>";
        else driveReadyingTimeEffText.text = "-";

        // The priming-time modifier is the officer percent minus the performance bonus, with the
        // same reversed mapping. For example, 10 - 25 = -15 shows "+15%" in intgrid, and 30 - 10 =
        // 20 shows "-20%" in tomato.
        float cruisePrimingTimeEff = ship.OfficerSkillSystem.ShipPrimingTimePercent;
        cruisePrimingTimeEff = cruisePrimingTimeEff - ship.PerformanceSystem.TotalDrivePrimingTimeBonus;
        if (cruisePrimingTimeEff > 0f) cruisePrimingTimeEffText.text = "<style=\"tomato\">-" + cruisePrimingTimeEff.ToString() + "%</style>";
        else if (cruisePrimingTimeEff < 0f) cruisePrimingTimeEffText.text = "<style=\"intgrid\">+" + (-cruisePrimingTimeEff).ToString() + "%</style>";
        else cruisePrimingTimeEffText.text = "-";

        cruiseAccelerationFactorEffText.text = "-";

        // Power capacity and power generation use the normal mapping, where positive is shown in
        // intgrid with a plus.
        float powerCapEff = ship.OfficerSkillSystem.ShipEnergyCapacityPercent;
        if (powerCapEff > 0f) powerCapEffText.text = "<style=\"intgrid\">+" + powerCapEff.ToString() + "%</style>";
        else if (powerCapEff < 0f) powerCapEffText.text = "<style=\"tomato\">-" + (-powerCapEff).ToString() + "%</style>";
        else powerCapEffText.text = "-";

        float powerRegenEff = ship.OfficerSkillSystem.ShipEnergyGenerationPercent;
        if (powerRegenEff > 0f) powerRegenEffText.text = "<style=\"intgrid\">+" + powerRegenEff.ToString() + "%</style>";
        else if (powerRegenEff < 0f) powerRegenEffText.text = "<style=\"tomato\">-" + (-powerRegenEff).ToString() + "%</style>";
        else powerRegenEffText.text = "-";

        // Energy consumption uses the reversed mapping, so a positive officer percent of 8 is
        // shown as "-8%" in tomato and -8 as "+8%" in intgrid.
        float powerConsumEff = ship.OfficerSkillSystem.ShipEnergyConsumptionPercent;
        if (powerConsumEff > 0f) powerConsumEffText.text = "<style=\"tomato\">-" + powerConsumEff.ToString() + "%</style>";
        else if (powerConsumEff < 0f) powerConsumEffText.text = "<style=\"intgrid\">+" + (-powerConsumEff).ToString() + "%</style>";
        else powerConsumEffText.text = "-";
        
        shieldRegenPowerConsumEffText.text = "-";

        fuelCapEffText.text = "-";

        // Fuel regeneration reads the travel fuel-generation percent with the normal mapping,
        // while fuel capacity above has no modifier.
        float fuelRegenEff = ship.OfficerSkillSystem.ShipTravelFuelGenerationPercent;
        if (fuelRegenEff > 0f) fuelRegenEffText.text = "<style=\"intgrid\">+" + fuelRegenEff.ToString() + "%</style>";
        else if (fuelRegenEff < 0f) fuelRegenEffText.text = "<style=\"tomato\">-" + (-fuelRegenEff).ToString() + "%</style>";
        else fuelRegenEffText.text = "-";

        // Cruise fuel consumption uses the reversed mapping: a positive percent is shown as a
        // minus in tomato.
        float cruiseFuelConsumEff = ship.OfficerSkillSystem.ShipFuelConsumptionPercent;
        if (cruiseFuelConsumEff > 0f) cruiseFuelConsumEffText.text = "<style=\"tomato\">-" + cruiseFuelConsumEff.ToString() + "%</style>";
        else if (cruiseFuelConsumEff < 0f) cruiseFuelConsumEffText.text = "<style=\"intgrid\">+" + (-cruiseFuelConsumEff).ToString() + "%</style>";
        else cruiseFuelConsumEffText.text = "-";

        // Ammo capacity reads ActiveShipAmmoPercent with the normal mapping; material capacity and
        // material regeneration below have no modifier and show dashes.
        float ammoCapEff = ship.OfficerSkillSystem.ActiveShipAmmoPercent;
        if (ammoCapEff > 0f) ammoCapEffText.text = "<style=\"intgrid\">+" + ammoCapEff.ToString() + "%</style>";
        else if (ammoCapEff < 0f) ammoCapEffText.text = "<style=\"tomato\">-" + (-ammoCapEff).ToString() + "%</style>";
        else ammoCapEffText.text = "-";

        float ammoRegenEff = ship.OfficerSkillSystem.ShipAmmoGenerationPerSecPercent;
        if (ammoRegenEff > 0f) ammoRegenEffText.text = "<style=\"intgrid\">+" + ammoRegenEff.ToString() + "%</style>";
        else if (ammoRegenEff < 0f) ammoRegenEffText.text = "<style=\"tomato\">-" + (-ammoRegenEff).ToString() + "%</style>";
        else ammoRegenEffText.text = "-";

        matCapEffText.text = "-";
        matRegenEffText.text = "-";

        // The crew, morale and repair-team modifiers that follow each read one officer percent and
        // use the normal mapping.
        float maxCrewEff = ship.OfficerSkillSystem.CrewCapacityPercent;
        if (maxCrewEff > 0f) maxCrewEffText.text = "<style=\"intgrid\">+" + maxCrewEff.ToString() + "%</style>";
        else if (maxCrewEff < 0f) maxCrewEffText.text = "<style=\"tomato\">-" + (-maxCrewEff).ToString() + "%</style>";
        else maxCrewEffText.text = "-";

        float protCrewEff = ship.OfficerSkillSystem.MaximumProtectedCrewPercent;
        if (protCrewEff > 0f) protectedCrewEffText.text = "<style=\"intgrid\">+" + protCrewEff.ToString() + "%</style>";
        else if (protCrewEff < 0f) protectedCrewEffText.text = "<style=\"tomato\">-" + (-protCrewEff).ToString() + "%</style>";
        else protectedCrewEffText.text = "-";

        float crewRecEff = ship.OfficerSkillSystem.CrewRecoveryRatePercent;
        if (crewRecEff > 0f) crewRecoveryEffText.text = "<style=\"intgrid\">+" + crewRecEff.ToString() + "%</style>";
        else if (crewRecEff < 0f) crewRecoveryEffText.text = "<style=\"tomato\">-" + (-crewRecEff).ToString() + "%</style>";
        else crewRecoveryEffText.text = "-";

        float moraleCapEff = ship.OfficerSkillSystem.ShipMaximumMoralePercent;
        if (moraleCapEff > 0f) maxMoraleEffText.text = "<style=\"intgrid\">+" + moraleCapEff.ToString() + "%</style>";
        else if (moraleCapEff < 0f) maxMoraleEffText.text = "<style=\"tomato\">-" + (-moraleCapEff).ToString() + "%</style>";
        else maxMoraleEffText.text = "-";

        float moraleRegentEff = ship.OfficerSkillSystem.ShipTravelMoralePerSecPercent;
        if (moraleRegentEff > 0f) moraleRegenTravelEffText.text = "<style=\"intgrid\">+" + moraleRegentEff.ToString() + "%</style>";
        else if (moraleRegentEff < 0f) moraleRegenTravelEffText.text = "<style=\"tomato\">-" + (-moraleRegentEff).ToString() + "%</style>";
        else moraleRegenTravelEffText.text = "-";

        float moraleRegenbEff = ship.OfficerSkillSystem.ShipBattleMoralePerSecPercent;
        if (moraleRegenbEff > 0f) moraleRegenBattleEffText.text = "<style=\"intgrid\">+" + moraleRegenbEff.ToString() + "%</style>";
        else if (moraleRegenbEff < 0f) moraleRegenBattleEffText.text = "<style=\"tomato\">-" + (-moraleRegenbEff).ToString() + "%</style>";
        else moraleRegenBattleEffText.text = "-";

        float repairTeamEff = ship.OfficerSkillSystem.RepairTeamPercent;
        if (repairTeamEff > 0f) repairTeamEffText.text = "<style=\"intgrid\">+" + repairTeamEff.ToString() + "%</style>";
        else if (repairTeamEff < 0f) repairTeamEffText.text = "<style=\"tomato\">-" + (-repairTeamEff).ToString() + "%</style>";
        else repairTeamEffText.text = "-";

        // Both repair modifiers add RepairTeamRepairPerSecPercent to their own percent, so a
        // change there moves both labels. For example, a passive percent of 5 plus a team percent
        // of 10 shows +15%.
        float passiveRepairRateEff = ship.OfficerSkillSystem.PassiveRepairRatePercent;
        passiveRepairRateEff += ship.OfficerSkillSystem.RepairTeamRepairPerSecPercent;
        if (passiveRepairRateEff > 0f) passiveRepairEffText.text = "<style=\"intgrid\">+" + passiveRepairRateEff.ToString() + "%</style>";
        else if (passiveRepairRateEff < 0f) passiveRepairEffText.text = "<style=\"tomato\">-" + (-passiveRepairRateEff).ToString() + "%</style>";
        else passiveRepairEffText.text = "-";

        float activeRepairRateEff = ship.OfficerSkillSystem.ActiveRepairRatePercent;
        activeRepairRateEff += ship.OfficerSkillSystem.RepairTeamRepairPerSecPercent;
        if (activeRepairRateEff > 0f) activeRepairEffText.text = "<style=\"intgrid\">+" + activeRepairRateEff.ToString() + "%</style>";
        else if (activeRepairRateEff < 0f) activeRepairEffText.text = "<style=\"tomato\">-" + (-activeRepairRateEff).ToString() + "%</style>";
        else activeRepairEffText.text = "-";

        // Boarding damage and defence use the normal mapping, and each reads a single officer
        // percent.
        float maxBoardingPowerEff = ship.OfficerSkillSystem.BoardingDamagePercent;
        if (maxBoardingPowerEff > 0f) maxBoardingPowerEffText.text = "<style=\"intgrid\">+" + maxBoardingPowerEff.ToString() + "%</style>";
        else if (maxBoardingPowerEff < 0f) maxBoardingPowerEffText.text = "<style=\"tomato\">-" + (-maxBoardingPowerEff).ToString() + "%</style>";
        else maxBoardingPowerEffText.text = "-";

        float maxBoardingDefenseEff = ship.OfficerSkillSystem.BoardingDefendPercent;
        if (maxBoardingDefenseEff > 0f) maxBoardingDefenseEffText.text = "<style=\"intgrid\">+" + maxBoardingDefenseEff.ToString() + "%</style>";
        else if (maxBoardingDefenseEff < 0f) maxBoardingDefenseEffText.text = "<style=\"tomato\">-" + (-maxBoardingDefenseEff).ToString() + "%</style>";
        else maxBoardingDefenseEffText.text = "-";

        // Boarding speed uses the reversed mapping. This matches GetBoardingSpeed, where a
        // positive BoardingSpeedPercent lowers the computed speed, so a percent of 10 shows "-10%"
        // in tomato.
        float boardingSpeedEff = ship.OfficerSkillSystem.BoardingSpeedPercent;
        if (boardingSpeedEff > 0f) boardingSpeedEffText.text = "<style=\"tomato\">-" + boardingSpeedEff.ToString() + "%</style>";
        else if (boardingSpeedEff < 0f) boardingSpeedEffText.text = "<style=\"intgrid\">+" + (-boardingSpeedEff).ToString() + "%</style>";
        else boardingSpeedEffText.text = "-";

        // Boarding range has no modifier, so this label is always a dash.
        boardingRangeEffText.text = "-";


        // The overall potency modifier reads only the officer weapon-damage percent.
        float overallPotencyEff = ship.OfficerSkillSystem.ShipWeaponDamagePercent;
        if (overallPotencyEff > 0f) overallPotencyEffText.text = "<style=\"intgrid\">+" + overallPotencyEff.ToString() + "%</style>";
        else if (overallPotencyEff < 0f) overallPotencyEffText.text = "<style=\"tomato\">-" + (-overallPotencyEff).ToString() + "%</style>";
        else overallPotencyEffText.text = "-";

        // The range modifier adds MaxCommandPartRangeBonus to the officer range percent, so 5 plus
        // 10 shows +15%.
        float maxWeaponRangeEff = ship.OfficerSkillSystem.ShipWeaponRangePercent;
        maxWeaponRangeEff += ship.PerformanceSystem.MaxCommandPartRangeBonus;
        if (maxWeaponRangeEff > 0f) maxWeaponRangeEffText.text = "<style=\"intgrid\">+" + maxWeaponRangeEff.ToString() + "%</style>";
        else if (maxWeaponRangeEff < 0f) maxWeaponRangeEffText.text = "<style=\"tomato\">-" + (-maxWeaponRangeEff).ToString() + "%</style>";
        else maxWeaponRangeEffText.text = "-";

        // The reload modifier sums the officer percent and TotalPartWeaponsReloadTime, then uses
        // the reversed mapping, so 5 plus 10 shows "-15%" in tomato.
        float maxWeaponReloadTimeEff = ship.OfficerSkillSystem.PartWeaponsReloadTimePercent;
        maxWeaponReloadTimeEff += ship.PerformanceSystem.TotalPartWeaponsReloadTime;
        if (maxWeaponReloadTimeEff > 0f) maxWeaponReloadTimeEffText.text = "<style=\"tomato\">-" + maxWeaponReloadTimeEff.ToString() + "%</style>";
        else if (maxWeaponReloadTimeEff < 0f) maxWeaponReloadTimeEffText.text = "<style=\"intgrid\">+" + (-maxWeaponReloadTimeEff).ToString() + "%</style>";
        else maxWeaponReloadTimeEffText.text = "-";

        // This modifier is filled even though the raw damage-on-shield label is always a dash;
        // accuracy below works the same way.
        float weaponDamOnShieldEff = ship.OfficerSkillSystem.WeaponDamageOnShieldPercent;
        if (weaponDamOnShieldEff > 0f) weaponDamOnShieldEffText.text = "<style=\"intgrid\">+" + weaponDamOnShieldEff.ToString() + "%</style>";
        else if (weaponDamOnShieldEff < 0f) weaponDamOnShieldEffText.text = "<style=\"tomato\">-" + (-weaponDamOnShieldEff).ToString() + "%</style>";
        else weaponDamOnShieldEffText.text = "-";

        float weaponAccuracyEff = ship.OfficerSkillSystem.ShipAccuracyPercent;
        if (weaponAccuracyEff > 0f) weaponAccuracyEffText.text = "<style=\"intgrid\">+" + weaponAccuracyEff.ToString() + "%</style>";
        else if (weaponAccuracyEff < 0f) weaponAccuracyEffText.text = "<style=\"tomato\">-" + (-weaponAccuracyEff).ToString() + "%</style>";
        else weaponAccuracyEffText.text = "-";

        // Interceptor range uses the normal mapping, with no performance bonus added.
        float maxInterceptorRangeEff = ship.OfficerSkillSystem.WeaponInterceptorRangePercent;
        if (maxInterceptorRangeEff > 0f) maxInterceptorRangeEffText.text = "<style=\"intgrid\">+" + maxInterceptorRangeEff.ToString() + "%</style>";
        else if (maxInterceptorRangeEff < 0f) maxInterceptorRangeEffText.text = "<style=\"tomato\">-" + (-maxInterceptorRangeEff).ToString() + "%</style>";
        else maxInterceptorRangeEffText.text = "-";

        // Interceptor reload uses the reversed mapping and reads the officer percent only, unlike
        // the weapon reload modifier, which also adds a performance value.
        float maxInterceptorReloadTimeEff = ship.OfficerSkillSystem.PartInterceptorWeaponsReloadTimePercent;
        if (maxInterceptorReloadTimeEff > 0f) maxInterceptorReloadTimeEffText.text = "<style=\"tomato\">-" + maxInterceptorReloadTimeEff.ToString() + "%</style>";
        else if (maxInterceptorReloadTimeEff < 0f) maxInterceptorReloadTimeEffText.text = "<style=\"intgrid\">+" + (-maxInterceptorReloadTimeEff).ToString() + "%</style>";
        else maxInterceptorReloadTimeEffText.text = "-";

        // The mana damage modifier sums the officer percent and TotalManaWeaponDamage; the raw
        // mana label stays a dash.
        float manaWeaponDamEff = ship.OfficerSkillSystem.WeaponManaDamagePercent;
        manaWeaponDamEff += ship.PerformanceSystem.TotalManaWeaponDamage;
        if (manaWeaponDamEff > 0f) manaWeaponDamEffText.text = "<style=\"intgrid\">+" + manaWeaponDamEff.ToString() + "%</style>";
        else if (manaWeaponDamEff < 0f) manaWeaponDamEffText.text = "<style=\"tomato\">-" + (-manaWeaponDamEff).ToString() + "%</style>";
        else manaWeaponDamEffText.text = "-";

        // The blast radius is an int compared against integer zero. Unlike most modifiers here it
        // reads PerformanceSystem only, and it shows as a percent even though the raw label is a
        // dash.
        int esplosiveRadiusEff = ship.PerformanceSystem.TotalWeaponExplosiveRadius;
        if (esplosiveRadiusEff > 0) explosiveWeaponBlastRadiusEffText.text = "<style=\"intgrid\">+" + esplosiveRadiusEff.ToString() + "%</style>";
        else if (esplosiveRadiusEff < 0) explosiveWeaponBlastRadiusEffText.text = "<style=\"tomato\">-" + (-esplosiveRadiusEff).ToString() + "%</style>";
        else explosiveWeaponBlastRadiusEffText.text = "-";
    }

    /// <summary>
    /// Estimates the cruise top speed from propulsion, officer bonuses, mass and the Rigidbody's
    /// current drag. The result feeds the max cruise speed label after unit conversion.
    /// </summary>
    public float GetFullPotentialCruisingMaxSpeed(Airship airship)
    {
        // Base cruise thrust is forward propulsion scaled by the cruising drive factor, so a
        // propulsion of 1000 with a factor of 2 gives 2000.
        float thrust = airship.PerformanceSystem.FinalForwardPropulsion * airship.PerformanceSystem.TotalMaxCruisingDriveFactor;
        thrust += airship.OfficerSkillSystem.ShipCruisingSpeedAmount;
        // The percent is applied after the flat amount, so it also scales the flat bonus. For
        // example, 2000 + 100 = 2100, and 10% then adds 210 for 2310.
        thrust += (airship.OfficerSkillSystem.ShipCruisingSpeedPercent / 100f) * thrust;
        float mass = airship.PerformanceSystem.TotalMass;
        float drag = airship.ShipRigidbody.drag;
        // Returns the fixed point of v = (v + thrust·dt/mass)(1 − drag·dt). With thrust 2310, drag
        // 1, dt 0.02 and mass 100, this gives (2310 − 46.2) / 100 = 22.638. It uses TotalMass, not
        // the ActualShipMass shown in the weight label.
        return (thrust /drag - Time.fixedDeltaTime * thrust) / mass;
    }

    /// <summary>
    /// Gives the cruise fuel figure shown next to fuel capacity and regeneration.
    /// </summary>
    public int GetCruiseFuelConsumption(Airship airship)
    {
        // Scales TotalFuelConsumption by the drive factor minus one, then truncates toward zero. A
        // factor of 2.5 with consumption 40 gives 60, a factor of 1 gives 0, and a factor below 1
        // gives a negative result.
        return ((int)((airship.PerformanceSystem.TotalMaxCruisingDriveFactor - 1) * airship.PerformanceSystem.TotalFuelConsumption));
    }

    /// <summary>
    /// Derives boarding speed from the ratio of boarding power to boarding resist, then subtracts
    /// the officer bonuses.
    /// </summary>
    public float GetBoardingSpeed(Airship player)
    {
        float baseSpeed = 5f;
        // The casts force floating-point division, so power 150 against resist 100 gives 1.5
        // rather than the 1 an integer division would give.
        float powerRatio = (float)player.PerformanceSystem.GetCurrentBoardingPower() / (float)player.PerformanceSystem.GetCurrentBoardingResist();
        // The base of 5 is multiplied by the ratio, so power 200 against resist 100 gives 10.
        float speed = baseSpeed * powerRatio;

        // The flat amount is subtracted first, so 10 minus an amount of 1 leaves 9.
        speed = speed - player.OfficerSkillSystem.BoardingSpeedAmount;
        // The percent is then taken off the already reduced speed, so 10% of 9 removes 0.9 and
        // leaves 8.1. A negative percent raises the speed instead.
        speed = speed - (player.OfficerSkillSystem.BoardingSpeedPercent / 100f) * speed;
        return speed;
    }


}
