/*
 * Derives an airship's performance figures from its airframe, its parts and its officer skills,
 * and keeps them in step as parts fail or recover. InitPerformanceSystem caches the airframe
 * efficiency percentages. SetupPerformance then builds the total figures from each part's share by
 * type, officer amounts and percentages, and those efficiencies. SetupCurrentPerformance copies
 * the totals into current fields and takes off every part that is down or unpowered. From then on
 * the two UpdateShipPerformance methods subtract or add one part's share, with takenOffParts
 * remembering what was removed, while the remaining members answer queries about repair, morale,
 * power, section hit points and engagement distances.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// Keeps two layers of figures. The total fields hold the ship's full rating from SetupPerformance.
/// The current fields start as copies of them and move down and up as parts go out of service and
/// come back. The actual fields hold unscaled mass and engine sums from before division by the
/// airship's ScaleFactor.
/// </summary>
public class PerformanceSystem {
    private int currentAmmoGeneration;

    private int currentPowerStorage;
    private int currentPowerGeneration;
    private int currentPowerConsumption;

    private int currentMoraleCapacity;

    private int currentRepairTeam;
    /// <summary>
    /// Repair points per second that one repair team adds to each rate variant: battle with and
    /// without materials, then travel with and without. Three airframe teams, for example, give
    /// starting rates of 180, 30, 720 and 72 in SetupPerformance.
    /// </summary>
    private const int BATTLE_REPAIR_RATE = 60;
    private const int BATTLE_REPAIR_NO_MAT_RATE = 10;
    private const int TRAVEL_REPAIR_RATE = 240;
    private const int TRAVEL_REPAIR_NO_MAT_RATE = 24;
    /// <summary>
    /// Live repair rates read by GetCurrentRepairRate. They start as the totals and are then cut or
    /// raised by part state, by command part repair percentages and by SetBonusCurrentRepairRate.
    /// </summary>
    private int currentBattleRepairRate;
    private int currentBattleRepairRateNoMat;
    private int currentTravelRepairRate;
    private int currentTravelRepairRateNoMat;

    private int currentShieldCapacity;
    private int currentShieldRecharge;
    /// <summary>
    /// Power per second that GetCurrentPowerRefill takes off the net refill while the shield is
    /// recharging and below capacity. Protection parts lower it when they go down and raise it when
    /// they come back.
    /// </summary>
    private int currentShieldPowerModifiler;
    /// <summary>
    /// Set only through SetRechargeShield; GetCurrentPowerRefill reads it to decide whether the
    /// shield power modifier is charged.
    /// </summary>
    public bool IsShieldRecharging { get; private set; }

    private int currentCargoSpace;

    private int currentProtectedCrew;

    private float currentCrewRegeneration;

    private int currentFuelGeneration;
    private int currentMaterialGeneration;

    private int currentFuelConsumption;
    private int currentMaterialConsumption;
    private int currentMoraleConsumption;

    private int currentBattleMoralePerSec;
    private int currentTravelMoralePerSec;

    private int currentBoardingPower;
    private int currentBoardingResist;
    private int currentBoardingRange;

    private int currentPartWeaponsReloadTime;
    private int currentCommandPartRangeBonus;

    private int currentManaWeaponDamage;

    private int currentWeaponExplosiveRadius;

    //Ship Moving Performance
    private float currentPropulsion;
    private float currentTurnRate;
    private float currentManeuverPropulsion;

    private float currentTurningRadius;
    private float currentForwordSpeed;
    private float currentManoeuvringSpeed;
    private float currentTurnSpeed;

    private float currentDriveReadyingTime;
    private float currentDrivePrimingTime;
    private float currentAccelerationFactor;
    private float currentMaxCruisingDriveFactor;

    private int currentShipAccuracy;

    /// <summary>
    /// Working copies of the command part percent bonuses. They shrink when a command part goes
    /// down, so an engine brought back later gets only the bonus still in force when its turn and
    /// manoeuvre share is recomputed.
    /// </summary>
    private float currentTurnRatePercentBonus;
    private float currentManeuveringThrustPercentBonus;

    #region TacticalSituationPreview
    /// <summary>
    /// Engagement distances set by CalculateShipWeaponDistanceByRange: the shortest and longest
    /// effective reach among working non-mine weapons, and an optimal distance picked from the
    /// sorted reaches. The public setters let other code overwrite them until the next
    /// recalculation.
    /// </summary>
    private float optimalDistance;
    private float minimumDistance;
    private float maximumDistance;
    #endregion

    private int totalHitPoint;

    private int totalShieldCapacity;
    private int totalShieldRecharge;
    private int totalShieldPowerModifiler;

    private int totalAmmoStorage;
    private int totalAmmoGeneration;
    private float totalCrewRecoveryRate;
    /// <summary>
    /// Ammo and power per volley are summed over all weapons as floats and rounded up only in their
    /// getters, so fractional per-weapon costs add up before any rounding.
    /// </summary>
    private float totalAmmoPerVolley;

    private int totalShipAccuracy;

    private int totalPowerStorage;
    private int totalPowerGeneration;
    private int totalPowerConsumption;
    private float totalPowerPerVolley;

    private int totalRepairTeam;
    private int totalBattleRepairRatePerSec;
    private int totalBattleRepairRatePerSecNoMat;
    private int totalTravelRepairRatePerSec;
    private int totalTravelRepairRatePerSecNoMat;
    private int totalCrewCapacity;
    private int totalProtectedCrew;

    private int totalCargoSpace;

    private int totalFuelStorage;
    private int totalMaterialStorage;
    private int totalMaterialGeneration;
    private int totalFuelConsumption;
    private int totalMoraleCapacity;
    private int totalMaterialConsumption;
    private int totalFuelGeneration;

    private int totalBattleMoralePerSec;
    private int totalTravelMoralePerSec;

    private int totalBoardingPower;
    private int totalBoardingResist;
    private int totalBoardingRange;

    private int totalPartWeaponsReloadTime;
    private int maxCommandPartRangeBonus;

    private int totalManaWeaponDamage;

    private int totalWeaponExplosiveRadius;

    /// <summary>
    /// Scaled totals: the actual long values divided by the airship's ScaleFactor at the end of
    /// SetupPerformance. They feed the speed formulas and stay fixed while the current values
    /// change with part state.
    /// </summary>
    private float totalMass;
    private float totalPropulsion;
    private float totalTurnRate;
    private float totalManeuverPropulsion;
    private float totalTurnRatePercentBonus;
    private float totalManeuveringThrustPercentBonus;
    /// <summary>
    /// Plain sums of the engines' drive time percentages. By contrast, totalDriveReadyingTime and
    /// totalDrivePrimingTime hold the airframe time after each engine's percentage is applied to
    /// it.
    /// </summary>
    private float totalDriveReadyingTimeBonus;
    private float totalDrivePrimingTimeBonus;
    private float totalDriveReadyingTime;
    private float totalDrivePrimingTime;
    private float totalCruiseAccelerationFactor;
    private float totalMaxCruisingDriveFactor;

    private int totalActiveRepair;
    private int totalPassiveRepair;

    /// <summary>
    /// Unscaled sums from before division by ScaleFactor. Mass starts at the airframe mass and adds
    /// every part's mass. Propulsion, torque and manoeuvre thrust come from engines and are then
    /// raised by officer skills and cut by airframe efficiency.
    /// </summary>
    private long actualMass;
    private long actualPropulsion;
    private long actualTurnRate;
    private long actualManeuverPropulsion;

    /// <summary>
    /// Top speeds worked out once in SetupPerformance from the totals, so they do not fall when
    /// engines go down; SetupPerformanceForTestRigging overwrites maxTurnSpeed directly.
    /// </summary>
    private float maxForwordSpeed;
    private float maxManoeuvringSpeed;
    private float maxTurnSpeed;

    /// <summary>
    /// Airframe efficiency percentages looked up once by InitPerformanceSystem. Each figure they
    /// scale is multiplied by value/100, so 100 leaves it unchanged and the default 0 would zero
    /// it.
    /// </summary>
    private int airframeThrustEfficiency;
    private int airframeManeuveringEfficiency;
    private int airframeTurnEfficiency;
    private int airframePowerGenerationEfficiency;
    private int airframeShieldGenerationEfficiency;

    private Airship currentAirship;

    // Storage, command and protection parts whose figures were taken off because they went down
    // destroyed or rebooting. Only these get them back when they work again.
    private HashSet<GenericPart> takenOffParts = new HashSet<GenericPart>();

    /// <summary>
    /// Holds the last result of either coverage distance method.
    /// </summary>
    private float currentFirePowerCoverageDis;

    /// <summary>
    /// Per-section arrays are indexed by (int)OrientationTypes and sized 4 in SetupPerformance, so
    /// every OrientationTypes value used with them must fall in 0 to 3. finalSectionPotency sums
    /// all weapons. currentSectionPotency is a copy made in SetupCurrentPerformance that drops by a
    /// weapon's potency while that weapon is down.
    /// </summary>
    private float[] currentSectionPotency;
    private float[] finalSectionPotency;
    private float overAllPotency;

    /// <summary>
    /// Shortest FinalRange of the weapons in each section, filled in SetupPerformance; 0 means no
    /// weapon has been seen for that section yet.
    /// </summary>
    private float[] sectionClosestRange;

    /// <summary>
    /// Hit points per section, with a part counted in every section GetPartSection returns.
    /// sectionHitPoint starts at current integrity and is lowered by DecreaseSectionHitPoint. The
    /// non-engine copy leaves engines out, and the max copy uses FinalIntegrity.
    /// </summary>
    private int[] sectionHitPoint;
    private int[] sectionNonEngineHitPoint;
    private int[] sectionMaxHitPoint;
    /// <summary>
    /// Per-section list of weapons, each with its share of the section's final potency.
    /// SetupPerformance adds entries at 0 percent and CalculateShipWeaponDistanceByPotency fills in
    /// the shares. The coverage methods read these lists and re-sort them in place.
    /// </summary>
    [SerializeField]
    private List<WeaponFirePower>[] sectionFirePowers;

    /// <summary>
    /// Longest range and longest cooldown between volleys over all weapons; the interceptor pair
    /// counts only weapons that are IsNullifyable. All four are set in SetupPerformance and do not
    /// change with part state.
    /// </summary>
    private int maxWeaponRange;
    private float maxWeaponReloadTime;
    private int maxInterceptorRange;
    private float maxInterceptorReloadTime;
    public int MaxWeaponRange {
        get {
            return maxWeaponRange;
        }
    }
    public float MaxWeaponReloadTime {
        get {
            return maxWeaponReloadTime;
        }
    }
    public int MaxInterceptorRange {
        get {
            return maxInterceptorRange;
        }
    }
    public float MaxInterceptorReloadTime {
        get {
            return maxInterceptorReloadTime;
        }
    }

    public float TotalTurnRatePercentBonus {
        get {
            return totalTurnRatePercentBonus;
        }
    }
    public float TotalManeuveringThrustPercentBonus {
        get {
            return totalManeuveringThrustPercentBonus;
        }
    }
    public int MaxCommandPartRangeBonus {
        get {
            return maxCommandPartRangeBonus;
        }
    }
    public int TotalPartWeaponsReloadTime {
        get {
            return totalPartWeaponsReloadTime;
        }
    }
    public int TotalManaWeaponDamage {
        get {
            return totalManaWeaponDamage;
        }
    }
    public int TotalWeaponExplosiveRadius {
        get {
            return totalWeaponExplosiveRadius;
        }
    }
    public int TotalShieldPowerModifiler {
        get {
            return totalShieldPowerModifiler;
        }
    }
    public float TotalDriveReadyingTimeBonus {
        get {
            return totalDriveReadyingTimeBonus;
        }
    }
    public float TotalDrivePrimingTimeBonus {
        get {
            return totalDrivePrimingTimeBonus;
        }
    }

    #region Setter and Getter
    //self[ElementType]
    public float CurrentPropulsion {
        get => currentPropulsion;
        set => currentPropulsion = value;
    }

    public float CurrentTurnRate {
        get => currentTurnRate;
        set => currentTurnRate = value;
    }

    public float CurrentManeuverPropulsion {
        get => currentManeuverPropulsion;
        set => currentManeuverPropulsion = value;
    }

    public int CurrentPowerGeneration {
        get => currentPowerGeneration;
        set => currentPowerGeneration = value;
    }

    public int CurrentPowerConsumption {
        get => currentPowerConsumption;
        set => currentPowerConsumption = value;
    }

    public int CurrentPowerCapacity {
        get => currentPowerStorage;
        set => currentPowerStorage = value;
    }

    public int CurrentShieldCapacity {
        get => currentShieldCapacity;
        set => currentShieldCapacity = value;
    }

    /// <summary>
    /// Reports 0 whenever the resource system is not using the shield. The stored value is kept
    /// meanwhile and is reported again once the shield is in use.
    /// </summary>
    public int CurrentShieldRecharge {
        get {
            if (!currentAirship.ResourceSystem.IsUsingShield) {
                return 0;
            }
            return currentShieldRecharge;
        }
        set => currentShieldRecharge = value;
    }

    public int CurrentRepairTeam {
        get => currentRepairTeam;
        set => currentRepairTeam = value;
    }

    public float CurrentCrewRegeneration {
        get => currentCrewRegeneration;
        set => currentCrewRegeneration = value;
    }

    public int CurrentFuelConsumption {
        get => currentFuelConsumption;
        set => currentFuelConsumption = value;
    }

    public int CurrentMaterialConsumption {
        get => currentMaterialConsumption;
        set => currentMaterialConsumption = value;
    }

    public int CurrentMoraleConsumption {
        get => currentMoraleConsumption;
        set => currentMoraleConsumption = value;
    }

    /// <summary>
    /// Set to -1 by SetupPerformance and filled with the totals by SetupCurrentPerformance, so -1
    /// shows the current figures have not been set up yet.
    /// </summary>
    public int CurrentCrewCapacity { get; private set; }

    public int CurrentFuelStorage { get; private set; }

    public int CurrentFuelGeneration {
        get => currentFuelGeneration;
        set => currentFuelGeneration = value;
    }

    public int CurrentAmmoStorage { get; private set; }

    public int CurrentMaterialStorage { get; private set; }

    public int CurrentMoraleCapacity {
        get => currentMoraleCapacity;
        set => currentMoraleCapacity = value;
    }

    public int CurrentMaterialGeneration {
        get => currentMaterialGeneration;
        set => currentMaterialGeneration = value;
    }

    public int CurrentShipAccuracy {
        get => currentShipAccuracy;
        set => currentShipAccuracy = value;
    }

    public int CurrentPartWeaponsReloadTime {
        get => currentPartWeaponsReloadTime;
        set => currentPartWeaponsReloadTime = value;
    }

    public int CurrentCommandPartRangeBonus {
        get => currentCommandPartRangeBonus;
        set => currentCommandPartRangeBonus = value;
    }

    public int CurrentManaWeaponDamage {
        get => currentManaWeaponDamage;
        set => currentManaWeaponDamage = value;
    }

    public int CurrentWeaponExplosiveRadius {
        get => currentWeaponExplosiveRadius;
        set => currentWeaponExplosiveRadius = value;
    }

    //self[ElementType]
    public float TotalMass => totalMass;

    /// <summary>
    /// The Final names return the scaled total figures from SetupPerformance, not the current ones.
    /// </summary>
    public float FinalForwardPropulsion => totalPropulsion;

    public float FinalTurnRate => totalTurnRate;

    public float FinalManeuveringSpeed => totalManeuverPropulsion;

    public int FinalPowerGeneration => totalPowerGeneration;

    public int FinalPowerConsumption => totalPowerConsumption;

    public int TotalCrewCapacity {
        get => totalCrewCapacity;
        set => totalCrewCapacity = value;
    }

    public float TotalCrewRecoveryRate {
        get => totalCrewRecoveryRate;
        set => totalCrewRecoveryRate = value;
    }

    public int TotalFuelStorage {
        get => totalFuelStorage;
        set => totalFuelStorage = value;
    }

    public int TotalMaterialStorage {
        get => totalMaterialStorage;
        set => totalMaterialStorage = value;
    }

    public int TotalMaterialGeneration {
        get => totalMaterialGeneration;
        set => totalMaterialGeneration = value;
    }

    public int TotalFuelGeneration {
        get => totalFuelGeneration;
        set => totalFuelGeneration = value;
    }

    public int TotalFuelConsumption {
        get => totalFuelConsumption;
        set => totalFuelConsumption = value;
    }

    public int TotalMaterialConsumption {
        get => totalMaterialConsumption;
        set => totalMaterialConsumption = value;
    }

    /// <summary>
    /// Unscaled values from before division by ScaleFactor.
    /// </summary>
    public long ActualShipMass => actualMass;

    public long ActualForwardPropulsion => actualPropulsion;

    public long ActualTurnRate => actualTurnRate;

    public long ActualManeuverPropulsion => actualManeuverPropulsion;

    public float OptimalDistance {
        get {
            return optimalDistance;
        }
        set {
            optimalDistance = value;
        }
    }
    public float MinimumDistance {
        get {
            return minimumDistance;
        }
        set {
            minimumDistance = value;
        }
    }
    public float MaximumDistance {
        get {
            return maximumDistance;
        }
        set {
            maximumDistance = value;
        }
    }

    public float CurrentTurningRadius {
        get => currentTurningRadius;
        set => currentTurningRadius = value;
    }

    public float CurrentForwordSpeed {
        get => currentForwordSpeed;
        set => currentForwordSpeed = value;
    }

    public float CurrentManoeuvringSpeed {
        get => currentManoeuvringSpeed;
        set => currentManoeuvringSpeed = value;
    }

    public float CurrentTurnSpeed {
        get => currentTurnSpeed;
        set => currentTurnSpeed = value;
    }

    public int CurrentProtectedCrew {
        get => currentProtectedCrew;
    }

    public float CurrentDriveReadyingTime {
        get => currentDriveReadyingTime;
    }

    public float CurrentDrivePrimingTime {
        get => currentDrivePrimingTime;
    }

    public float CurrentAccelerationFactor {
        get => currentAccelerationFactor;
    }

    public float CurrentMaxCruisingDriveFactor {
        get => currentMaxCruisingDriveFactor;
    }

    public float TotalDriveReadyingTime {
        get => totalDriveReadyingTime;
    }

    public float TotalDrivePrimingTime {
        get => totalDrivePrimingTime;
    }

    public float TotalCruiseAccelerationFactor {
        get {
            return totalCruiseAccelerationFactor;
        }
    }

    public float TotalMaxCruisingDriveFactor {
        get {
            return totalMaxCruisingDriveFactor;
        }
    }

    public int TotalProtectedCrew { get => totalProtectedCrew; }

    public int TotalBattleMoralePerSec { get => totalBattleMoralePerSec; }
    public int TotalTravelMoralePerSec { get => totalTravelMoralePerSec; }
    #endregion

    /// <summary>
    /// Only stores the airship. All figures stay at their defaults until InitPerformanceSystem,
    /// SetupPerformance and SetupCurrentPerformance run, in that order.
    /// </summary>
    public PerformanceSystem(Airship airship) {
        currentAirship = airship;
    }

    /// <summary>
    /// Reads the five airframe efficiency percentages for the airship's FrameId. It must run before
    /// SetupPerformance and the part update methods, which multiply by these values. Left at 0,
    /// they would zero thrust, turn, manoeuvre, shield recharge and power generation.
    /// </summary>
    public void InitPerformanceSystem() {
        airframeThrustEfficiency = AirframesManager.Inst.GetThrustEfficiencyByID(currentAirship.FrameId);
        airframeManeuveringEfficiency = AirframesManager.Inst.GetManeuveringEfficiencyByID(currentAirship.FrameId);
        airframeTurnEfficiency = AirframesManager.Inst.GetTurnEfficiencyByID(currentAirship.FrameId);
        airframePowerGenerationEfficiency = AirframesManager.Inst.GetPowerGenerationEfficiencyByID(currentAirship.FrameId);
        airframeShieldGenerationEfficiency = AirframesManager.Inst.GetShieldGenerationEfficiencyByID(currentAirship.FrameId);
    }

    /// <summary>
    /// Divisor that turns a percentage into a fraction in float arithmetic, so 120 becomes 1.2 and
    /// integer division is avoided.
    /// </summary>
    const float HUNDRED = 100.0f;

    /// <summary>
    /// Rebuilds every total figure from scratch in this order: airframe base values, one pass over
    /// the parts adding each part's contribution by type, officer flat amounts and percentages,
    /// airframe efficiencies, scaling by ScaleFactor, and the top speed formulas. Section arrays
    /// and per-volley sums are reset too, so a second call replaces values rather than adding to
    /// them. Current figures are untouched apart from four storage properties set to -1, so
    /// SetupCurrentPerformance must follow.
    /// </summary>
    public void SetupPerformance() {
        totalHitPoint = 0;

        totalShieldCapacity = 0;
        totalShieldRecharge = 0;
        totalShieldPowerModifiler = 0;

        // Crew, fuel, material and boarding figures start from the airframe; parts and officers
        // add to them below.
        totalCrewCapacity = AirframesManager.Inst.GetCrewByID(currentAirship.FrameId);
        totalProtectedCrew = AirframesManager.Inst.GetProtectedCrew(currentAirship.FrameId);
        totalFuelGeneration = 0;
        totalFuelStorage = AirframesManager.Inst.GetFuelStorageByID(currentAirship.FrameId);
        totalMaterialStorage = AirframesManager.Inst.GetMaterialStorageByID(currentAirship.FrameId);
        totalFuelConsumption = AirframesManager.Inst.GetFuelConsumptionByID(currentAirship.FrameId);
        // if material storage did not specify, then take it from fuel storage
        if(totalMaterialStorage <= 0) {
            totalMaterialStorage = totalFuelStorage;
        }
        // The airframe material consumption is divided by 10 with integer division, so 25 gives 2
        // and anything under 10 gives 0. A result of 0 or less falls back to the fuel consumption
        // figure.
        totalMaterialConsumption = AirframesManager.Inst.GetMaterialConsumptionByID(currentAirship.FrameId) / 10;
        if(totalMaterialConsumption <= 0) {
            totalMaterialConsumption = totalFuelConsumption;
        }
        totalBoardingPower = AirframesManager.Inst.GetBoardingPowerByID(currentAirship.FrameId);
        totalBoardingResist = AirframesManager.Inst.GetBoardingResistByID(currentAirship.FrameId);
        totalBoardingRange = 0;

        totalBattleMoralePerSec = 0;
        totalTravelMoralePerSec = 0;

        actualPropulsion = 0;
        actualTurnRate = 0;
        actualManeuverPropulsion = 0;
        actualMass = AirframesManager.Inst.GetMassByID(currentAirship.FrameId);

        totalPowerStorage = AirframesManager.Inst.GetPowerStorage(currentAirship.FrameId);
        totalPowerGeneration = 0;
        totalPowerConsumption = 0;
        totalPowerPerVolley = 0;

        totalAmmoStorage = AirframesManager.Inst.GetAmmoStorage(currentAirship.FrameId);
        totalAmmoGeneration = 0;
        totalAmmoPerVolley = 0;

        totalCargoSpace = AirframesManager.Inst.GetCargoByID(currentAirship.FrameId);

        // Starting repair rates come from the airframe's repair teams at the fixed per-team rates.
        // Power plant and command parts add their own teams to both the count and the rates in the
        // loop.
        totalRepairTeam = AirframesManager.Inst.GetRepairTeamByID(currentAirship.FrameId);
        totalBattleRepairRatePerSec = totalRepairTeam * BATTLE_REPAIR_RATE;
        totalBattleRepairRatePerSecNoMat = totalRepairTeam * BATTLE_REPAIR_NO_MAT_RATE;
        totalTravelRepairRatePerSec = totalRepairTeam * TRAVEL_REPAIR_RATE;
        totalTravelRepairRatePerSecNoMat = totalRepairTeam * TRAVEL_REPAIR_NO_MAT_RATE;
        totalCrewRecoveryRate = 0;

        totalShipAccuracy = 0;

        totalTurnRatePercentBonus = 0;
        totalManeuveringThrustPercentBonus = 0;

        totalPartWeaponsReloadTime = 0;
        maxCommandPartRangeBonus = 0;

        totalManaWeaponDamage = 0;

        totalWeaponExplosiveRadius = 0;

        totalMaterialGeneration = 0;
        totalMoraleCapacity = 0;

        totalDriveReadyingTimeBonus = 0;
        totalDrivePrimingTimeBonus = 0;

        totalDriveReadyingTime = AirframesManager.Inst.GetDriveReadyingTime(currentAirship.FrameId);
        totalDrivePrimingTime = AirframesManager.Inst.GetDrivePrimingTime(currentAirship.FrameId);
        totalCruiseAccelerationFactor = AirframesManager.Inst.GetAccelerationFactor(currentAirship.FrameId);
        totalMaxCruisingDriveFactor = AirframesManager.Inst.GetMaxCruisingDriveFactor(currentAirship.FrameId);

        // Fresh arrays on each call, so section potency, hit points, closest ranges and weapon
        // lists never carry values over from an earlier setup.
        finalSectionPotency = new float[4];
        sectionClosestRange = new float[4];
        sectionHitPoint = new int[4];
        sectionNonEngineHitPoint = new int[4];
        sectionMaxHitPoint = new int[4];
        sectionFirePowers = new List<WeaponFirePower>[4];
        overAllPotency = 0;

        maxWeaponRange = 0;
        maxWeaponReloadTime = 0;
        maxInterceptorRange = 0;
        maxInterceptorReloadTime = 0;
        // These -1 markers stay until SetupCurrentPerformance copies the totals in.
        CurrentAmmoStorage = -1;
        CurrentCrewCapacity = -1;
        CurrentFuelStorage = -1;
        CurrentMaterialStorage = -1;
        // Collects command part cruising speed percentages for use after the loop, once the
        // engines have set totalMaxCruisingDriveFactor.
        float totalAirshipCruisingSpeedModifier = 0f;
        // CalculateAllModification is called on each part first, so its Final values are current
        // before they are summed.
        foreach (GenericPart abstractPart in currentAirship.PartSystem.PartList) {
            abstractPart.CalculateAllModification();
            totalHitPoint += abstractPart.FinalIntegrity;
            actualMass += abstractPart.Mass;
            // Adds this part's integrity to every section it occupies.
            SetupSectionHitpoint(abstractPart);

            totalPowerGeneration += abstractPart.FinalPowerGeneration;
            totalPowerConsumption += abstractPart.FinalPowerConsumption;


            switch (abstractPart.PartType) {
                case PartTypes.Storage:
                    totalAmmoStorage += ((StoragePart)abstractPart).FinalAmmoStorage;
                    totalPowerStorage += ((StoragePart)abstractPart).FinalPowerStorage;
                    totalAmmoGeneration += ((StoragePart)abstractPart).FinalAmmoGeneration;
                    totalCargoSpace += ((StoragePart)abstractPart).BaseCargoSpace;

                    totalCrewCapacity += ((StoragePart)abstractPart).BaseCrewCapacity;
                    totalCrewRecoveryRate += ((StoragePart)abstractPart).BaseCrewRecoveryRate;
                    totalFuelStorage += ((StoragePart)abstractPart).FinalFuelStorage;
                    totalMaterialStorage += ((StoragePart)abstractPart).BaseMaterialStorage;
                    totalMoraleCapacity += ((StoragePart)abstractPart).MaximumMorale;
                    totalProtectedCrew += ((StoragePart)abstractPart).ProtectedCrew;

                    totalBoardingResist += ((StoragePart)abstractPart).BoardingDefense;
                    totalRepairTeam += ((StoragePart)abstractPart).RepairTeam;
                    break;
                // Power plants add repair teams to both the team count and all four rates. They
                // also add a flat BonusRepairPerSec that goes into every rate, with or without
                // materials.
                case PartTypes.PowerPlant:
                    totalPowerStorage += ((PowerPlantPart)abstractPart).FinalPowerStorage;
                    totalRepairTeam += ((PowerPlantPart)abstractPart).RepairTeam;
                    totalBattleRepairRatePerSec += ((PowerPlantPart)abstractPart).RepairTeam * BATTLE_REPAIR_RATE;
                    totalBattleRepairRatePerSecNoMat += ((PowerPlantPart)abstractPart).RepairTeam * BATTLE_REPAIR_NO_MAT_RATE;
                    totalTravelRepairRatePerSec += ((PowerPlantPart)abstractPart).RepairTeam * TRAVEL_REPAIR_RATE;
                    totalTravelRepairRatePerSecNoMat += ((PowerPlantPart)abstractPart).RepairTeam * TRAVEL_REPAIR_NO_MAT_RATE;
                    totalBattleRepairRatePerSec += ((PowerPlantPart)abstractPart).BonusRepairPerSec;
                    totalBattleRepairRatePerSecNoMat += ((PowerPlantPart)abstractPart).BonusRepairPerSec;
                    totalTravelRepairRatePerSec += ((PowerPlantPart)abstractPart).BonusRepairPerSec;
                    totalTravelRepairRatePerSecNoMat += ((PowerPlantPart)abstractPart).BonusRepairPerSec;
                    break;
                case PartTypes.Engine:
                    actualPropulsion += ((EnginePart)abstractPart).FinalPropulsion;
                    actualTurnRate += ((EnginePart)abstractPart).FinalTorque;
                    actualManeuverPropulsion += ((EnginePart)abstractPart).FinalManeuverPropulsion;
                    totalBattleRepairRatePerSec += ((EnginePart)abstractPart).BonusRepairPerSec;
                    totalBattleRepairRatePerSecNoMat += ((EnginePart)abstractPart).BonusRepairPerSec;
                    totalTravelRepairRatePerSec += ((EnginePart)abstractPart).BonusRepairPerSec;
                    totalTravelRepairRatePerSecNoMat += ((EnginePart)abstractPart).BonusRepairPerSec;

                    totalDriveReadyingTimeBonus += ((EnginePart)abstractPart).DriveReadyingTime;
                    totalDrivePrimingTimeBonus += ((EnginePart)abstractPart).DrivePrimingTime;

                    // Each engine's drive percentage is applied to the running value, so engines
                    // compound: a base of 10 with two +20 engines gives 12 and then 14.4. Because
                    // this is multiplication, part order does not change the result.
                    totalDriveReadyingTime += ((EnginePart)abstractPart).DriveReadyingTime * totalDriveReadyingTime / HUNDRED;
                    totalDrivePrimingTime += ((EnginePart)abstractPart).DrivePrimingTime * totalDrivePrimingTime / HUNDRED;
                    totalCruiseAccelerationFactor += ((EnginePart)abstractPart).AccelerationFactor * totalCruiseAccelerationFactor / 100f;
                    totalMaxCruisingDriveFactor += ((EnginePart)abstractPart).MaxCruisingDriveFactor * totalMaxCruisingDriveFactor / 100f;
                    break;

                case PartTypes.Weapon:
                    var weaponPart = (WeaponPart)abstractPart;
                    // Potency is summed both per orientation section and over the whole ship.
                    finalSectionPotency[(int)weaponPart.OrientationType] += weaponPart.GetPotency();
                    // A section's list is created with its first weapon. Entries start at 0
                    // percent until CalculateShipWeaponDistanceByPotency sets the shares.
                    if (sectionFirePowers[(int)weaponPart.OrientationType] == null) {
                        sectionFirePowers[(int)weaponPart.OrientationType] = new List<WeaponFirePower>();
                    }
                    sectionFirePowers[(int)weaponPart.OrientationType].Add(new WeaponFirePower() { 
                        Part = weaponPart,
                        FirePowerPercent = 0f });
                    overAllPotency += weaponPart.GetPotency();

                    // Keeps the shortest range per section. The == 0 test lets the first weapon
                    // fill an empty slot, since 0 would otherwise beat every range.
                    if (sectionClosestRange[(int)weaponPart.OrientationType] > weaponPart.FinalRange
                        || sectionClosestRange[(int)weaponPart.OrientationType] == 0) {
                        sectionClosestRange[(int)weaponPart.OrientationType] = weaponPart.FinalRange;
                    }

                    // Marks the best-section choice and the distance figures as needing
                    // recalculation.
                    IsNeedUpdatePotencySection = true;

                    totalAmmoPerVolley += weaponPart.BaseAmmoPerVolley;
                    totalPowerPerVolley += weaponPart.BasePowerPerVolley;

                    if (weaponPart.FinalRange > maxWeaponRange) {
                        maxWeaponRange = weaponPart.FinalRange;
                    }
                    if (weaponPart.FinalCooldownBetweenVolley > maxWeaponReloadTime) {
                        maxWeaponReloadTime = weaponPart.FinalCooldownBetweenVolley;
                    }

                    // Weapons that are IsNullifyable also count toward the interceptor range and
                    // reload maxima, on top of the all-weapon ones above.
                    if (weaponPart.IsNullifyable) {
                        if (weaponPart.FinalRange > maxInterceptorRange) {
                            maxInterceptorRange = weaponPart.FinalRange;
                        }
                        if (weaponPart.FinalCooldownBetweenVolley > maxInterceptorReloadTime) {
                            maxInterceptorReloadTime = weaponPart.FinalCooldownBetweenVolley;
                        }
                    }
                    break;

                case PartTypes.Command:
                    totalAmmoStorage += ((CommandPart)abstractPart).AmmoStorage;
                    totalRepairTeam += ((CommandPart)abstractPart).RepairTeam;
                    totalBattleRepairRatePerSec += ((CommandPart)abstractPart).RepairTeam * BATTLE_REPAIR_RATE;
                    totalBattleRepairRatePerSecNoMat += ((CommandPart)abstractPart).RepairTeam * BATTLE_REPAIR_NO_MAT_RATE;
                    totalTravelRepairRatePerSec += ((CommandPart)abstractPart).RepairTeam * TRAVEL_REPAIR_RATE;
                    totalTravelRepairRatePerSecNoMat += ((CommandPart)abstractPart).RepairTeam * TRAVEL_REPAIR_NO_MAT_RATE;
                    totalCrewCapacity += ((CommandPart)abstractPart).BaseCrewCapacity;
                    totalCrewRecoveryRate += ((CommandPart)abstractPart).CrewRecovery;
                    totalPowerStorage += ((CommandPart)abstractPart).FinalPowerStorage;
                    totalAmmoGeneration += ((CommandPart)abstractPart).FinalAmmoGeneration;
                    totalProtectedCrew += ((CommandPart)abstractPart).ProtectedCrew;
                    totalActiveRepair += ((CommandPart)abstractPart).ActiveRepair;
                    totalPassiveRepair += ((CommandPart)abstractPart).PassiveRepair;
                    totalBattleMoralePerSec += ((CommandPart)abstractPart).ShipBattleMoralePerSec;
                    totalTravelMoralePerSec += ((CommandPart)abstractPart).ShipTravelMoralePerSec;

                    totalTurnRatePercentBonus += ((CommandPart)abstractPart).TurnRatePercent;
                    totalManeuveringThrustPercentBonus += ((CommandPart)abstractPart).ManeuveringThrustPercent;
                    totalAirshipCruisingSpeedModifier += ((CommandPart)abstractPart).ShipCruisingSpeed;
                    totalShipAccuracy += ((CommandPart)abstractPart).ShipAccuracy;
                    totalMaterialGeneration += ((CommandPart)abstractPart).MaterialGeneration;
                    totalMaterialStorage += ((CommandPart)abstractPart).MaterialStorage;
                    totalFuelGeneration += ((CommandPart)abstractPart).FuelGeneration;
                    totalFuelStorage += ((CommandPart)abstractPart).FuelStorage;

                    totalBoardingPower += ((CommandPart)abstractPart).BoardingDamage;
                    totalBoardingResist += ((CommandPart)abstractPart).BoardingDefense;
                    totalBoardingRange += ((CommandPart)abstractPart).BoardingRange;

                    totalPartWeaponsReloadTime += ((CommandPart)abstractPart).PartWeaponsReloadTime;
                    // Range bonus takes the largest value among command parts rather than a sum;
                    // the other command figures add up.
                    if (maxCommandPartRangeBonus < ((CommandPart)abstractPart).RangeBonus) {
                        maxCommandPartRangeBonus = ((CommandPart)abstractPart).RangeBonus;
                    }

                    totalManaWeaponDamage += ((CommandPart)abstractPart).ManaWeaponDamage;

                    totalWeaponExplosiveRadius += ((CommandPart)abstractPart).WeaponExplosiveRadius;

                    break;
                case PartTypes.Protection:
                    // Shield capacity, recharge and power modifier count only for protection parts
                    // whose shield is active, while cargo space counts for every protection part.
                    if (((ProtectionPart)abstractPart).IsShieldActivate) {
                        totalShieldCapacity += ((ProtectionPart)abstractPart).FinalShieldCapacity;
                        totalShieldRecharge += ((ProtectionPart)abstractPart).FinalRechargeRate;
                        totalShieldPowerModifiler += ((ProtectionPart)abstractPart).ShieldPowerModifier;
                    }

                    totalCargoSpace += ((ProtectionPart)abstractPart).BaseCargoSpace;
                    break;
            }
        }

        // Each officer skill adds its flat Amount first and then its Percent of the raised value:
        // propulsion 1000 with +100 and +10% gives 1100 and then 1210. The (int) casts drop
        // fractions at each step.
        var totalOfficerSkillSystem = currentAirship.OfficerSkillSystem;
        actualPropulsion += (int)totalOfficerSkillSystem.ShipMainThrustAmount;
        actualPropulsion += (int)(actualPropulsion * totalOfficerSkillSystem.ShipMainThrustPercent/HUNDRED);
        actualManeuverPropulsion += (int)totalOfficerSkillSystem.ShipManeuveringThrustAmount;
        actualManeuverPropulsion += (int)(actualManeuverPropulsion * totalOfficerSkillSystem.ShipManeuveringThrustPercent/HUNDRED);
        // The summed command part bonus is applied after the officer percentage and compounds with
        // it: 1210 with a further 20% gives 1452. Turn rate gets the same two steps below.
        actualManeuverPropulsion += (int)(actualManeuverPropulsion * totalManeuveringThrustPercentBonus /HUNDRED);
        actualTurnRate += (int)totalOfficerSkillSystem.ShipTorqueAmount;
        actualTurnRate += (int)(actualTurnRate * totalOfficerSkillSystem.ShipTorquePercent/HUNDRED);
        actualTurnRate += (int)(actualTurnRate * totalTurnRatePercentBonus/HUNDRED);

        // Airframe efficiency is applied last to the engine figures, after officer and command
        // bonuses, so 1452 at 80 percent becomes 1161. The part update methods repeat this order
        // for a single engine.
        actualPropulsion = (int)(actualPropulsion * airframeThrustEfficiency / HUNDRED);
        actualManeuverPropulsion = (int)(actualManeuverPropulsion * airframeManeuveringEfficiency / HUNDRED);
        actualTurnRate = (int)(actualTurnRate * airframeTurnEfficiency / HUNDRED);
        // Shield recharge is scaled by airframe efficiency before the officer amounts further
        // down, so the airframe does not reduce officer shield generation.
        totalShieldRecharge = (int)(totalShieldRecharge * airframeShieldGenerationEfficiency / HUNDRED);

        // Power consumption gets the officer amount and percent but no airframe factor. Generation
        // gets the officer amount and percent and then the airframe power efficiency.
        totalPowerConsumption += (int)totalOfficerSkillSystem.ShipEnergyConsumptionAmount;
        totalPowerConsumption += (int)(totalPowerConsumption * totalOfficerSkillSystem.ShipEnergyConsumptionPercent/HUNDRED);
        totalPowerGeneration += (int)totalOfficerSkillSystem.ShipEnergyGenerationAmount;
        totalPowerGeneration += (int)(totalPowerGeneration * totalOfficerSkillSystem.ShipEnergyGenerationPercent/HUNDRED);

        totalPowerGeneration = (int)(totalPowerGeneration * airframePowerGenerationEfficiency / HUNDRED);
        totalPowerStorage += (int)totalOfficerSkillSystem.ShipEnergyCapacityAmount;
        totalPowerStorage += (int)(totalPowerStorage * totalOfficerSkillSystem.ShipEnergyCapacityPercent/HUNDRED);

        totalShieldCapacity += (int)totalOfficerSkillSystem.ShipShieldCapacityAmount;
        totalShieldCapacity += (int)(totalShieldCapacity * totalOfficerSkillSystem.ShipShieldCapacityPercent/HUNDRED);
        totalShieldRecharge += (int)totalOfficerSkillSystem.ShipShieldGenerationAmount;
        totalShieldRecharge += (int)(totalShieldRecharge * totalOfficerSkillSystem.ShipShieldGenerationPercent/HUNDRED);

        // The officer percent on repair teams is rounded up: 5 teams at 10% gives 0.5, raised to
        // 1, so 6 teams.
        totalRepairTeam += (int)totalOfficerSkillSystem.RepairTeamAmount;
        totalRepairTeam += (Mathf.CeilToInt(totalOfficerSkillSystem.RepairTeamPercent/HUNDRED * totalRepairTeam));
        totalBattleRepairRatePerSec += (int)totalOfficerSkillSystem.RepairTeamRepairPerSecAmount;
        totalBattleRepairRatePerSecNoMat += (int)totalOfficerSkillSystem.RepairTeamRepairPerSecAmount;
        totalTravelRepairRatePerSec += (int)totalOfficerSkillSystem.RepairTeamRepairPerSecAmount;
        totalTravelRepairRatePerSecNoMat += (int)totalOfficerSkillSystem.RepairTeamRepairPerSecAmount;

        // The officer repair percentage raises all four rates. Then ActiveRepairRatePercent raises
        // the two with-material rates and PassiveRepairRatePercent the two no-material ones, each
        // applied to the already raised value. A battle rate of 300 with +10% and active +20%
        // becomes 330 and then 396.
        totalBattleRepairRatePerSec += (int)(totalOfficerSkillSystem.RepairTeamRepairPerSecPercent/HUNDRED * totalBattleRepairRatePerSec);
        totalBattleRepairRatePerSecNoMat += (int)(totalOfficerSkillSystem.RepairTeamRepairPerSecPercent/HUNDRED * totalBattleRepairRatePerSecNoMat);
        totalTravelRepairRatePerSec += (int)(totalOfficerSkillSystem.RepairTeamRepairPerSecPercent/HUNDRED * totalTravelRepairRatePerSec);
        totalTravelRepairRatePerSecNoMat += (int)(totalOfficerSkillSystem.RepairTeamRepairPerSecPercent/HUNDRED * totalTravelRepairRatePerSecNoMat);
        totalBattleRepairRatePerSec += (int)(totalOfficerSkillSystem.ActiveRepairRatePercent/HUNDRED * totalBattleRepairRatePerSec);
        totalBattleRepairRatePerSecNoMat += (int)(totalOfficerSkillSystem.PassiveRepairRatePercent/HUNDRED * totalBattleRepairRatePerSecNoMat);
        totalTravelRepairRatePerSec += (int)(totalOfficerSkillSystem.ActiveRepairRatePercent/HUNDRED * totalTravelRepairRatePerSec);
        totalTravelRepairRatePerSecNoMat += (int)(totalOfficerSkillSystem.PassiveRepairRatePercent/HUNDRED * totalTravelRepairRatePerSecNoMat);

        // Officer repair teams are added to the rates at the fixed per-team values after the
        // percentages, so the percentages do not scale them. The team count itself already got
        // these teams above.
        totalBattleRepairRatePerSec += (int)totalOfficerSkillSystem.RepairTeamAmount * BATTLE_REPAIR_RATE;
        totalBattleRepairRatePerSecNoMat += (int)totalOfficerSkillSystem.RepairTeamAmount * BATTLE_REPAIR_NO_MAT_RATE;
        totalTravelRepairRatePerSec += (int)totalOfficerSkillSystem.RepairTeamAmount * TRAVEL_REPAIR_RATE;
        totalTravelRepairRatePerSecNoMat += (int)totalOfficerSkillSystem.RepairTeamAmount * TRAVEL_REPAIR_NO_MAT_RATE;

        totalAmmoGeneration += (int)totalOfficerSkillSystem.ShipAmmoGenerationPerSecAmount;
        totalAmmoGeneration += (int)(totalOfficerSkillSystem.ShipAmmoGenerationPerSecPercent/HUNDRED * totalAmmoGeneration);
        // Fuel consumption is lowered, not raised, first by the officer amount and then by the
        // officer percent of what is left.
        totalFuelConsumption -= (int)totalOfficerSkillSystem.ShipFuelConsumptionAmount;
        totalFuelConsumption -= (int)(totalOfficerSkillSystem.ShipFuelConsumptionPercent/HUNDRED * totalFuelConsumption);

        totalBattleMoralePerSec += (int)totalOfficerSkillSystem.ShipBattleMoralePerSecAmount;
        totalBattleMoralePerSec += (int)(totalOfficerSkillSystem.ShipBattleMoralePerSecPercent/HUNDRED * totalBattleMoralePerSec);
        totalTravelMoralePerSec += (int)totalOfficerSkillSystem.ShipTravelMoralePerSecAmount;
        totalTravelMoralePerSec += (int)(totalOfficerSkillSystem.ShipTravelMoralePerSecPercent/HUNDRED * totalTravelMoralePerSec);

        totalCrewCapacity += (int)totalOfficerSkillSystem.CrewCapacityAmount;
        totalCrewCapacity += (int)(totalOfficerSkillSystem.CrewCapacityPercent/HUNDRED * totalCrewCapacity);
        totalProtectedCrew += (int)totalOfficerSkillSystem.MaximumProtectedCrewAmount;
        totalProtectedCrew += (int)(totalOfficerSkillSystem.MaximumProtectedCrewPercent/HUNDRED * totalProtectedCrew);
        totalMaterialConsumption += (int)totalOfficerSkillSystem.RepairTeamMaterialConsumptionAmount;
        totalMaterialConsumption += (int)(totalOfficerSkillSystem.RepairTeamMaterialConsumptionPercent/HUNDRED * totalMaterialConsumption);
        // Crew recovery gets only a percent bonus, and the (int) cast drops the fraction of that
        // bonus. A rate of 1.5 with +50% therefore gains (int)0.75 = 0, while a rate of 4 gains 2.
        totalCrewRecoveryRate += (int)(totalOfficerSkillSystem.CrewRecoveryRatePercent/HUNDRED * totalCrewRecoveryRate);

        // Scales the unscaled sums down by ScaleFactor: an actual mass of 50000 with a ScaleFactor
        // of 10 gives a totalMass of 5000. Every physical formula below uses these scaled totals.
        totalMass = actualMass / currentAirship.ScaleFactor;
        totalPropulsion = actualPropulsion / currentAirship.ScaleFactor;
        totalTurnRate = actualTurnRate / currentAirship.ScaleFactor;
        totalManeuverPropulsion = actualManeuverPropulsion / currentAirship.ScaleFactor;

        // Drive priming time is shortened by the officer amount and then by the officer percent of
        // the shortened time.
        totalDrivePrimingTime -= totalOfficerSkillSystem.ShipPrimingTimeAmount;
        totalDrivePrimingTime -= totalOfficerSkillSystem.ShipPrimingTimePercent / HUNDRED * totalDrivePrimingTime;

        totalShipAccuracy += (int)totalOfficerSkillSystem.ShipAccuracyAmount;
        totalShipAccuracy += (int)(totalOfficerSkillSystem.ShipAccuracyPercent/HUNDRED * totalShipAccuracy);

        // Must come before the top speed lines, since the turn formula reads the rigidbody's
        // inertiaTensor and this call is given the new mass first.
        currentAirship.CalculateInertiaTensor(totalMass);

        // Top speed from force, drag and mass is (force / drag - fixedDeltaTime * force) / mass.
        // With force 1000, drag 2, a fixed step of 0.02 and mass 100, this gives (500 - 20) / 100
        // = 4.8. FindFleetPropulsion solves the same formula for force.
        maxForwordSpeed = (totalPropulsion / currentAirship.ShipRigidbody.drag - Time.fixedDeltaTime * totalPropulsion) / totalMass;
        maxManoeuvringSpeed = (totalManeuverPropulsion / currentAirship.ShipRigidbody.drag - Time.fixedDeltaTime * totalManeuverPropulsion) / totalMass;
        // Turn speed uses angular drag, and the y component of the inertia tensor in place of
        // mass, then converts radians to degrees per second.
        maxTurnSpeed = (totalTurnRate / currentAirship.ShipRigidbody.angularDrag - Time.fixedDeltaTime * totalTurnRate) / currentAirship.ShipRigidbody.inertiaTensor.y * Mathf.Rad2Deg;
        CalculateShipMovementPerformance();

        // Fills the per-section weapon shares now that all weapons and section potencies are
        // known.
        CalculateShipWeaponDistanceByPotency();
        // Listeners run before the cruising speed modifier below is applied, so during this event
        // totalMaxCruisingDriveFactor does not yet include it.
        currentAirship.ShipEventSystem.onTotalPerformanceUpdate?.Invoke();

        // Applies the summed command part cruising speed percentage: a factor of 2 with 25 gives
        // 2.5.
        totalMaxCruisingDriveFactor += totalAirshipCruisingSpeedModifier/HUNDRED * totalMaxCruisingDriveFactor;
    }

    /// <summary>
    /// Inverse of the top speed formula, giving the force needed for a target speed. With speed
    /// 4.8, mass 100, drag 2 and a fixed step of 0.02, it returns 4.8 * 100 / 0.48 = 1000.
    /// </summary>
    public float FindFleetPropulsion(float targetSpeeed) {
        return targetSpeeed * totalMass / (1 / currentAirship.ShipRigidbody.drag - Time.fixedDeltaTime);
    }

    /// <summary>
    /// Resets every current figure to its total and then runs each part through
    /// UpdateShipPerformanceInactivePart, so the ship starts at full rating minus whatever is down
    /// or unpowered. It must follow SetupPerformance, whose totals and arrays it reads. It ends by
    /// recomputing distances and speeds and raising onPerformanceUpdate.
    /// </summary>
    public void SetupCurrentPerformance() {
        currentAmmoGeneration = totalAmmoGeneration;
        currentCargoSpace = totalCargoSpace;

        currentShieldCapacity = totalShieldCapacity;
        currentShieldRecharge = totalShieldRecharge;
        currentShieldPowerModifiler = totalShieldPowerModifiler;

        currentPowerStorage = totalPowerStorage;
        currentPowerGeneration = totalPowerGeneration;
        currentPowerConsumption = totalPowerConsumption;

        currentRepairTeam = totalRepairTeam;
        currentBattleRepairRate = totalBattleRepairRatePerSec;
        currentBattleRepairRateNoMat = totalBattleRepairRatePerSecNoMat;
        currentTravelRepairRate = totalTravelRepairRatePerSec;
        currentTravelRepairRateNoMat = totalTravelRepairRatePerSecNoMat;

        currentPropulsion = totalPropulsion;
        currentTurnRate = totalTurnRate;
        currentManeuverPropulsion = totalManeuverPropulsion;

        // A copy, so taking a down weapon off the current section potency leaves the final figures
        // untouched.
        currentSectionPotency = (float[])finalSectionPotency.Clone();

        currentCrewRegeneration = totalCrewRecoveryRate;

        currentFuelConsumption = totalFuelConsumption;
        currentFuelGeneration = totalFuelGeneration;
        currentMaterialConsumption = totalMaterialConsumption;

        currentTurnRatePercentBonus = totalTurnRatePercentBonus;
        currentManeuveringThrustPercentBonus = totalManeuveringThrustPercentBonus;

        currentMoraleCapacity = totalMoraleCapacity;
        CurrentAmmoStorage = totalAmmoStorage;
        CurrentCrewCapacity = totalCrewCapacity;
        CurrentFuelStorage = totalFuelStorage;
        CurrentMaterialStorage = totalMaterialStorage;
        currentMaterialGeneration = totalMaterialGeneration;

        currentBattleMoralePerSec = totalBattleMoralePerSec;
        currentTravelMoralePerSec = totalTravelMoralePerSec;

        currentBoardingPower = totalBoardingPower;
        currentBoardingResist = totalBoardingResist;
        currentBoardingRange = totalBoardingRange;

        currentDriveReadyingTime = totalDriveReadyingTime;
        currentDrivePrimingTime = totalDrivePrimingTime;
        currentAccelerationFactor = totalCruiseAccelerationFactor;
        currentMaxCruisingDriveFactor = totalMaxCruisingDriveFactor;

        currentProtectedCrew = totalProtectedCrew;
        currentShipAccuracy = totalShipAccuracy;

        currentPartWeaponsReloadTime = totalPartWeaponsReloadTime;
        currentCommandPartRangeBonus = maxCommandPartRangeBonus;

        currentManaWeaponDamage = totalManaWeaponDamage;

        currentWeaponExplosiveRadius = totalWeaponExplosiveRadius;

        // Cleared before the pass so takenOffParts holds exactly the parts taken off this time. A
        // part left over from an earlier pass would otherwise get its figures added back twice.
        takenOffParts.Clear();
        foreach (GenericPart part in currentAirship.PartSystem.PartList) {
            UpdateShipPerformanceInactivePart(part);
        }

        // Distances are recomputed only if a weapon flagged a change. Movement is recomputed
        // because the current forces may now differ from the totals.
        CalculateShipWeaponDistanceByRange();
        CalculateShipMovementPerformance();
        currentAirship.ShipEventSystem.onPerformanceUpdate?.Invoke();
    }

    /// <summary>
    /// Takes one part's share off the current figures when the part is destroyed, rebooting or
    /// unpowered, and does nothing otherwise. Each call subtracts again, so it must be made once
    /// per change into the down state. Storage, command and protection parts that are destroyed or
    /// rebooting also lose capacity figures and are recorded in takenOffParts. A power plant loses
    /// its storage and repair only in that case too, but is not recorded.
    /// </summary>
    public void UpdateShipPerformanceInactivePart(GenericPart part) {
        if (part.IsDestroyedOrReboot() || !part.IsPowered) {
            switch (part.PartType) {
                case PartTypes.Engine:
                    int partFinalPropulsion = ((EnginePart)part).FinalPropulsion;
                    // The engine's share is rebuilt the way SetupPerformance built it, with
                    // officer percent, then airframe efficiency, then ScaleFactor, and officer
                    // flat amounts stay in place. Worked through: 500 with +10% gives 550, at 80
                    // percent that is 440, and with a ScaleFactor of 10 the ship loses 44.
                    partFinalPropulsion += (int)(partFinalPropulsion * currentAirship.OfficerSkillSystem.ShipMainThrustPercent/HUNDRED);
                    partFinalPropulsion = (int)(partFinalPropulsion * airframeThrustEfficiency/HUNDRED);
                    currentPropulsion -= partFinalPropulsion / currentAirship.ScaleFactor;
                    // Forward propulsion is held at 0 or above; turn and manoeuvre force are not
                    // clamped.
                    if (currentPropulsion < 0) currentPropulsion = 0;
                    int partFinalTurnRate = ((EnginePart)part).FinalTorque;
                    partFinalTurnRate += (int)(partFinalTurnRate * currentAirship.OfficerSkillSystem.ShipTorquePercent/HUNDRED);
                    // Uses the turn bonus in force now, which is below the total if a command part
                    // is down.
                    partFinalTurnRate += (int)(partFinalTurnRate * currentTurnRatePercentBonus/HUNDRED);
                    partFinalTurnRate = (int)(partFinalTurnRate * airframeTurnEfficiency/HUNDRED);
                    currentTurnRate -= partFinalTurnRate / currentAirship.ScaleFactor;
                    int partFinalManeuverPropulsion = ((EnginePart)part).FinalManeuverPropulsion;
                    partFinalManeuverPropulsion += (int)(partFinalManeuverPropulsion * currentAirship.OfficerSkillSystem.ShipManeuveringThrustPercent/HUNDRED);
                    partFinalManeuverPropulsion += (int)(partFinalManeuverPropulsion * currentManeuveringThrustPercentBonus/HUNDRED);
                    partFinalManeuverPropulsion = (int)(partFinalManeuverPropulsion * airframeManeuveringEfficiency/HUNDRED);
                    currentManeuverPropulsion -= partFinalManeuverPropulsion / currentAirship.ScaleFactor;

                    currentBattleRepairRate -= ((EnginePart)part).BonusRepairPerSec;
                    currentBattleRepairRateNoMat -= ((EnginePart)part).BonusRepairPerSec;
                    currentTravelRepairRate -= ((EnginePart)part).BonusRepairPerSec;
                    currentTravelRepairRateNoMat -= ((EnginePart)part).BonusRepairPerSec;

                    // Drive times and cruise factors lose the engine's percentage of the total
                    // value, not of the current one, so each engine's share is a fixed amount.
                    currentDriveReadyingTime -= ((EnginePart)part).DriveReadyingTime * totalDriveReadyingTime / HUNDRED;
                    currentDrivePrimingTime -= ((EnginePart)part).DrivePrimingTime * totalDrivePrimingTime / HUNDRED;
                    currentAccelerationFactor -= ((EnginePart)part).AccelerationFactor * totalCruiseAccelerationFactor / HUNDRED;
                    currentMaxCruisingDriveFactor -= ((EnginePart)part).MaxCruisingDriveFactor * totalMaxCruisingDriveFactor / HUNDRED;
                    CalculateShipMovementPerformance();
                    break;
                case PartTypes.Weapon:
                    WeaponPart weaponPart = (WeaponPart)part;
                    // The weapon's potency leaves its section's current total, and the
                    // best-section cache is marked stale. The distance methods handle the weapon's
                    // range by skipping weapons that are destroyed or rebooting.
                    currentSectionPotency[(int)weaponPart.OrientationType] -= weaponPart.GetPotency();

                    IsNeedUpdatePotencySection = true;
                    break;
                case PartTypes.PowerPlant:
                    // An unpowered power plant keeps its storage and repair contribution. Only a
                    // destroyed or rebooting one loses them, together with the officer energy
                    // capacity percent on that storage.
                    if (part.IsDestroyedOrReboot()) {
                        currentPowerStorage -= ((PowerPlantPart)part).FinalPowerStorage;
                        currentPowerStorage -= (int)(((PowerPlantPart)part).FinalPowerStorage * currentAirship.OfficerSkillSystem.ShipEnergyCapacityPercent/HUNDRED);
                        currentRepairTeam -= ((PowerPlantPart)part).RepairTeam;
                        int battleSubtractValue = ((PowerPlantPart)part).RepairTeam * BATTLE_REPAIR_RATE;
                        int battleNoMatSubtractValue = ((PowerPlantPart)part).RepairTeam * BATTLE_REPAIR_NO_MAT_RATE;
                        // The officer repair percentage is included in what is taken off, matching
                        // the increase SetupPerformance gave these teams.
                        battleSubtractValue += (int)(currentAirship.OfficerSkillSystem.RepairTeamRepairPerSecPercent/HUNDRED * battleSubtractValue);
                        battleNoMatSubtractValue += (int)(currentAirship.OfficerSkillSystem.RepairTeamRepairPerSecPercent/HUNDRED * battleNoMatSubtractValue);
                        currentBattleRepairRate -= battleSubtractValue;
                        currentBattleRepairRateNoMat -= battleNoMatSubtractValue;
                        int travelSubtractValue = ((PowerPlantPart)part).RepairTeam * TRAVEL_REPAIR_RATE;
                        int travelNoMatSubtractValue = ((PowerPlantPart)part).RepairTeam * TRAVEL_REPAIR_NO_MAT_RATE;
                        travelSubtractValue += (int)(currentAirship.OfficerSkillSystem.RepairTeamRepairPerSecPercent/HUNDRED * travelSubtractValue);
                        travelNoMatSubtractValue += (int)(currentAirship.OfficerSkillSystem.RepairTeamRepairPerSecPercent/HUNDRED * travelNoMatSubtractValue);
                        currentTravelRepairRate -= travelSubtractValue;
                        currentTravelRepairRateNoMat -= travelNoMatSubtractValue;
                        currentBattleRepairRate -= ((PowerPlantPart)part).BonusRepairPerSec;
                        currentBattleRepairRateNoMat -= ((PowerPlantPart)part).BonusRepairPerSec;
                        currentTravelRepairRate -= ((PowerPlantPart)part).BonusRepairPerSec;
                        currentTravelRepairRateNoMat -= ((PowerPlantPart)part).BonusRepairPerSec;
                    }
                    break;
                case PartTypes.Storage:
                    // Capacity figures go only when the part is destroyed or rebooting, and the
                    // part is recorded so UpdateShipPerformanceActivePart gives them back once.
                    // Ammo generation, with its officer percent, and crew recovery are removed
                    // whenever the part is down or unpowered.
                    if (part.IsDestroyedOrReboot()) {
                        takenOffParts.Add(part);
                        CurrentAmmoStorage -= ((StoragePart)part).FinalAmmoStorage;
                        currentCargoSpace -= ((StoragePart)part).BaseCargoSpace;
                        currentPowerStorage -= ((StoragePart)part).FinalPowerStorage;
                        currentPowerStorage -= (int)(((StoragePart)part).FinalPowerStorage * currentAirship.OfficerSkillSystem.ShipEnergyCapacityPercent/HUNDRED);
                        CurrentCrewCapacity -= ((StoragePart)part).BaseCrewCapacity;
                        CurrentFuelStorage -= ((StoragePart)part).FinalFuelStorage;
                        CurrentMaterialStorage -= ((StoragePart)part).BaseMaterialStorage;
                        currentMoraleCapacity -= ((StoragePart)part).MaximumMorale;
                        currentProtectedCrew -= ((StoragePart)part).ProtectedCrew;
                        currentBoardingResist -= ((StoragePart)part).BoardingDefense;
                        currentRepairTeam -= ((StoragePart)part).RepairTeam; 
                    }
                    currentAmmoGeneration -= ((StoragePart)part).FinalAmmoGeneration;
                    currentAmmoGeneration -= (int)(((StoragePart)part).FinalAmmoGeneration * currentAirship.OfficerSkillSystem.ShipAmmoGenerationPerSecPercent/HUNDRED);
                    currentCrewRegeneration -= ((StoragePart)part).BaseCrewRecoveryRate;
                    break;
                case PartTypes.Command:
                    if (part.IsDestroyedOrReboot()) {
                        takenOffParts.Add(part);
                        CurrentAmmoStorage -= ((CommandPart)part).AmmoStorage;
                        currentRepairTeam -= ((CommandPart)part).RepairTeam;
                        int battleSubtractValue = ((CommandPart)part).RepairTeam * BATTLE_REPAIR_RATE;
                        int battleNoMatSubtractValue = ((CommandPart)part).RepairTeam * BATTLE_REPAIR_NO_MAT_RATE;
                        battleSubtractValue += (int)(currentAirship.OfficerSkillSystem.RepairTeamRepairPerSecPercent/HUNDRED * battleSubtractValue);
                        battleNoMatSubtractValue += (int)(currentAirship.OfficerSkillSystem.RepairTeamRepairPerSecPercent/HUNDRED * battleNoMatSubtractValue);
                        currentBattleRepairRate -= battleSubtractValue;
                        currentBattleRepairRateNoMat -= battleNoMatSubtractValue;
                        int travelSubtractValue = ((CommandPart)part).RepairTeam * TRAVEL_REPAIR_RATE;
                        int travelNoMatSubtractValue = ((CommandPart)part).RepairTeam * TRAVEL_REPAIR_NO_MAT_RATE;
                        travelSubtractValue += (int)(currentAirship.OfficerSkillSystem.RepairTeamRepairPerSecPercent/HUNDRED * travelSubtractValue);
                        travelNoMatSubtractValue += (int)(currentAirship.OfficerSkillSystem.RepairTeamRepairPerSecPercent/HUNDRED * travelNoMatSubtractValue);
                        currentTravelRepairRate -= travelSubtractValue;
                        currentTravelRepairRateNoMat -= travelNoMatSubtractValue;

                        // Command percentages are undone by dividing the current value. A turn
                        // rate of 120 with a 20 percent part down becomes 120 / 1.2 = 100, and the
                        // bonus left for engines drops by 20.
                        if (((CommandPart)part).TurnRatePercent > 0) {
                            currentTurnRate /= (HUNDRED + ((CommandPart)part).TurnRatePercent) / HUNDRED;
                            currentTurnRatePercentBonus -= ((CommandPart)part).TurnRatePercent;
                        }
                        if (((CommandPart)part).ManeuveringThrustPercent > 0) {
                            currentManeuverPropulsion /= (HUNDRED + ((CommandPart)part).ManeuveringThrustPercent) / HUNDRED;
                            currentManeuveringThrustPercentBonus -= ((CommandPart)part).ManeuveringThrustPercent;
                        }

                        currentPowerStorage -= ((CommandPart)part).FinalPowerStorage;
                        currentAmmoGeneration -= ((CommandPart)part).FinalAmmoGeneration;
                        currentProtectedCrew -= ((CommandPart)part).ProtectedCrew;

                        currentBattleMoralePerSec -= ((CommandPart)part).ShipBattleMoralePerSec;
                        currentTravelMoralePerSec -= ((CommandPart)part).ShipTravelMoralePerSec;

                        currentMaxCruisingDriveFactor -= ((CommandPart)part).ShipCruisingSpeed/HUNDRED * currentMaxCruisingDriveFactor;
                        currentShipAccuracy -= ((CommandPart)part).ShipAccuracy;

                        currentMaterialGeneration -= ((CommandPart)part).MaterialGeneration;
                        CurrentMaterialStorage -= ((CommandPart)part).MaterialStorage;
                        currentFuelGeneration -= ((CommandPart)part).FuelGeneration;
                        CurrentFuelStorage -= ((CommandPart)part).FuelStorage;

                        currentBoardingPower -= ((CommandPart)part).BoardingDamage;
                        currentBoardingResist -= ((CommandPart)part).BoardingDefense;
                        currentBoardingRange -= ((CommandPart)part).BoardingRange;

                        currentPartWeaponsReloadTime -= ((CommandPart)part).PartWeaponsReloadTime;
                        // If this part held the highest range bonus, the bonus is recomputed from
                        // the command parts still working and the weapons recalculate their
                        // modifications. A part with a lower bonus changes nothing.
                        if (((CommandPart)part).RangeBonus > 0
                            && currentCommandPartRangeBonus <= ((CommandPart)part).RangeBonus) {
                            currentCommandPartRangeBonus = GetMaxCommandPartRangeBonus();
                            RecalculateWeaponBonus();
                        }

                        currentManaWeaponDamage -= ((CommandPart)part).ManaWeaponDamage;

                        currentWeaponExplosiveRadius -= ((CommandPart)part).WeaponExplosiveRadius;

                        // Active and passive repair percentages are taken off as a share of the
                        // current rates: a with-material battle rate of 200 and ActiveRepair 10
                        // give 180.
                        currentBattleRepairRate -= (int)(((CommandPart)part).ActiveRepair/HUNDRED * currentBattleRepairRate);
                        currentBattleRepairRateNoMat -= (int)(((CommandPart)part).PassiveRepair/HUNDRED * currentBattleRepairRateNoMat);
                        currentTravelRepairRate -= (int)(((CommandPart)part).ActiveRepair/HUNDRED * currentTravelRepairRate);
                        currentTravelRepairRateNoMat -= (int)(((CommandPart)part).PassiveRepair/HUNDRED * currentTravelRepairRateNoMat);
                    }
                    break;
                case PartTypes.Protection:
                    // Only a destroyed or rebooting protection part loses shield capacity and
                    // cargo, while recharge and the shield power modifier go whatever the cause.
                    if (part.IsDestroyedOrReboot()) {
                        takenOffParts.Add(part);
                        currentShieldCapacity -= ((ProtectionPart)part).FinalShieldCapacity;
                        currentCargoSpace -= ((ProtectionPart)part).BaseCargoSpace;
                    }

                    currentShieldPowerModifiler -= ((ProtectionPart)part).ShieldPowerModifier;
                    int protectionPartFinalRechargeRate = ((ProtectionPart)part).FinalRechargeRate;
                    protectionPartFinalRechargeRate = (int)(protectionPartFinalRechargeRate * airframeShieldGenerationEfficiency/HUNDRED);
                    currentShieldRecharge -= protectionPartFinalRechargeRate;
                    break;
            }

            // Every part type's power generation and consumption go. They are scaled by the
            // officer percentages and, for generation, airframe efficiency, in the same order as
            // SetupPerformance.
            int finalPowerGeneration = part.FinalPowerGeneration;
            finalPowerGeneration += (int)(part.FinalPowerGeneration * currentAirship.OfficerSkillSystem.ShipEnergyGenerationPercent/HUNDRED);
            finalPowerGeneration = (int)(finalPowerGeneration * airframePowerGenerationEfficiency/HUNDRED);
            currentPowerGeneration -= finalPowerGeneration;
            currentPowerConsumption -= part.FinalPowerConsumption;
            currentPowerConsumption -= (int)(part.FinalPowerConsumption * currentAirship.OfficerSkillSystem.ShipEnergyConsumptionPercent/HUNDRED);

            // Both distance methods run after every change, but the range one returns at once
            // unless a weapon has marked the sections stale.
            CalculateShipWeaponDistanceByPotency();
            CalculateShipWeaponDistanceByRange();
        }
    }

    /// <summary>
    /// This is the reverse of UpdateShipPerformanceInactivePart for a part that is working again.
    /// The storage, command and protection figures come back only if they were taken off (the part
    /// was destroyed or rebooting); an unpowered part kept them.
    /// </summary>
    public void UpdateShipPerformanceActivePart(GenericPart part) {
        // Acts only when the part is neither destroyed nor rebooting and is powered. Like the
        // inactive case it adds again on every call, so it belongs once per return to service.
        if (!part.IsDestroyedOrReboot() && part.IsPowered) {
            switch (part.PartType) {
                case PartTypes.Engine:
                    int partFinalPropulsion = ((EnginePart)part).FinalPropulsion;
                    partFinalPropulsion += (int)(partFinalPropulsion * currentAirship.OfficerSkillSystem.ShipMainThrustPercent/HUNDRED);
                    partFinalPropulsion = (int)(partFinalPropulsion * airframeThrustEfficiency/HUNDRED);
                    currentPropulsion += partFinalPropulsion / currentAirship.ScaleFactor;
                    int partFinalTurnRate = ((EnginePart)part).FinalTorque;
                    partFinalTurnRate += (int)(partFinalTurnRate * currentAirship.OfficerSkillSystem.ShipTorquePercent/HUNDRED);
                    partFinalTurnRate += (int)(partFinalTurnRate * currentTurnRatePercentBonus/HUNDRED);
                    partFinalTurnRate = (int)(partFinalTurnRate * airframeTurnEfficiency/HUNDRED);
                    currentTurnRate +=  partFinalTurnRate / currentAirship.ScaleFactor;
                    int partFinalManeuverPropulsion = ((EnginePart)part).FinalManeuverPropulsion;
                    partFinalManeuverPropulsion += (int)(partFinalManeuverPropulsion * currentAirship.OfficerSkillSystem.ShipManeuveringThrustPercent/HUNDRED);
                    partFinalManeuverPropulsion += (int)(partFinalManeuverPropulsion * currentManeuveringThrustPercentBonus/HUNDRED);
                    partFinalManeuverPropulsion = (int)(partFinalManeuverPropulsion * airframeManeuveringEfficiency/HUNDRED);
                    currentManeuverPropulsion += partFinalManeuverPropulsion / currentAirship.ScaleFactor;

                    currentBattleRepairRate += ((EnginePart)part).BonusRepairPerSec;
                    currentBattleRepairRateNoMat += ((EnginePart)part).BonusRepairPerSec;
                    currentTravelRepairRate += ((EnginePart)part).BonusRepairPerSec;
                    currentTravelRepairRateNoMat += ((EnginePart)part).BonusRepairPerSec;

                    currentDriveReadyingTime += ((EnginePart)part).DriveReadyingTime * totalDriveReadyingTime / HUNDRED;
                    currentDrivePrimingTime += ((EnginePart)part).DrivePrimingTime * totalDrivePrimingTime / HUNDRED;
                    currentAccelerationFactor += ((EnginePart)part).AccelerationFactor * totalCruiseAccelerationFactor / HUNDRED;
                    currentMaxCruisingDriveFactor += ((EnginePart)part).MaxCruisingDriveFactor * totalMaxCruisingDriveFactor / HUNDRED;
                    CalculateShipMovementPerformance();
                    break;
                case PartTypes.PowerPlant:
                    // A power plant adds back its storage with the officer energy capacity percent
                    // and its repair teams. Its repair rates come back with the officer repair
                    // percent, and its flat bonus repair returns to all four rates.
                    currentPowerStorage += ((PowerPlantPart)part).FinalPowerStorage;
                    currentPowerStorage += (int)(((PowerPlantPart)part).FinalPowerStorage * currentAirship.OfficerSkillSystem.ShipEnergyCapacityPercent/HUNDRED);
                    currentRepairTeam += ((PowerPlantPart)part).RepairTeam;

                    int battleAddValue = ((PowerPlantPart)part).RepairTeam * BATTLE_REPAIR_RATE;
                    int battleNoMatAddValue = ((PowerPlantPart)part).RepairTeam * BATTLE_REPAIR_NO_MAT_RATE;
                    battleAddValue += (int)(currentAirship.OfficerSkillSystem.RepairTeamRepairPerSecPercent/HUNDRED * battleAddValue);
                    battleNoMatAddValue += (int)(currentAirship.OfficerSkillSystem.RepairTeamRepairPerSecPercent/HUNDRED * battleNoMatAddValue);
                    currentBattleRepairRate += battleAddValue;
                    currentBattleRepairRateNoMat += battleNoMatAddValue;
                    int travelAddValue = ((PowerPlantPart)part).RepairTeam * TRAVEL_REPAIR_RATE;
                    int travelNoMatAddValue = ((PowerPlantPart)part).RepairTeam * TRAVEL_REPAIR_NO_MAT_RATE;
                    travelAddValue += (int)(currentAirship.OfficerSkillSystem.RepairTeamRepairPerSecPercent/HUNDRED * travelAddValue);
                    travelNoMatAddValue += (int)(currentAirship.OfficerSkillSystem.RepairTeamRepairPerSecPercent/HUNDRED * travelNoMatAddValue);
                    currentTravelRepairRate += travelAddValue;
                    currentTravelRepairRateNoMat += travelNoMatAddValue;
                    currentBattleRepairRate += ((PowerPlantPart)part).BonusRepairPerSec;
                    currentBattleRepairRateNoMat += ((PowerPlantPart)part).BonusRepairPerSec;
                    currentTravelRepairRate += ((PowerPlantPart)part).BonusRepairPerSec;
                    currentTravelRepairRateNoMat += ((PowerPlantPart)part).BonusRepairPerSec;
                    break;
                case PartTypes.Weapon:
                    WeaponPart weaponPart = (WeaponPart)part;
                    currentSectionPotency[(int)weaponPart.OrientationType] += weaponPart.GetPotency();

                    IsNeedUpdatePotencySection = true;
                    break;
                case PartTypes.Storage:
                    // Remove returns true only if the part's figures were taken off, so capacity
                    // comes back once and an unpowered part that kept its figures gets nothing
                    // extra. Ammo generation and crew recovery come back in both cases.
                    if (takenOffParts.Remove(part)) {
                        CurrentAmmoStorage += ((StoragePart)part).FinalAmmoStorage;
                        currentCargoSpace += ((StoragePart)part).BaseCargoSpace;
                        currentPowerStorage += ((StoragePart)part).FinalPowerStorage;
                        currentPowerStorage += (int)(((StoragePart)part).FinalPowerStorage * currentAirship.OfficerSkillSystem.ShipEnergyCapacityPercent/HUNDRED);
                        currentMoraleCapacity += ((StoragePart)part).MaximumMorale;
                        currentProtectedCrew += ((StoragePart)part).ProtectedCrew;
                        currentBoardingResist += ((StoragePart)part).BoardingDefense;
                        currentRepairTeam += ((StoragePart)part).RepairTeam;
                        CurrentCrewCapacity += ((StoragePart)part).BaseCrewCapacity;
                        CurrentFuelStorage += ((StoragePart)part).FinalFuelStorage;
                        CurrentMaterialStorage += ((StoragePart)part).BaseMaterialStorage;
                    }
                    currentAmmoGeneration += ((StoragePart)part).FinalAmmoGeneration;
                    currentAmmoGeneration += (int)(((StoragePart)part).FinalAmmoGeneration * currentAirship.OfficerSkillSystem.ShipAmmoGenerationPerSecPercent/HUNDRED);
                    currentCrewRegeneration += ((StoragePart)part).BaseCrewRecoveryRate;
                    break;
                case PartTypes.Command:
                    // A command part that was only unpowered lost nothing, so nothing is added.
                    // Otherwise it leaves takenOffParts and every command figure comes back.
                    if (!takenOffParts.Remove(part)) break;
                    CurrentAmmoStorage += ((CommandPart)part).AmmoStorage;
                    currentRepairTeam += ((CommandPart)part).RepairTeam;
                    battleAddValue = ((CommandPart)part).RepairTeam * BATTLE_REPAIR_RATE;
                    battleNoMatAddValue = ((CommandPart)part).RepairTeam * BATTLE_REPAIR_NO_MAT_RATE;
                    battleAddValue += (int)(currentAirship.OfficerSkillSystem.RepairTeamRepairPerSecPercent/HUNDRED * battleAddValue);
                    battleNoMatAddValue += (int)(currentAirship.OfficerSkillSystem.RepairTeamRepairPerSecPercent/HUNDRED * battleNoMatAddValue);
                    currentBattleRepairRate += battleAddValue;
                    currentBattleRepairRateNoMat += battleNoMatAddValue;
                    travelAddValue = ((CommandPart)part).RepairTeam * TRAVEL_REPAIR_RATE;
                    travelNoMatAddValue = ((CommandPart)part).RepairTeam * TRAVEL_REPAIR_NO_MAT_RATE;
                    travelAddValue += (int)(currentAirship.OfficerSkillSystem.RepairTeamRepairPerSecPercent/HUNDRED * travelAddValue);
                    travelNoMatAddValue += (int)(currentAirship.OfficerSkillSystem.RepairTeamRepairPerSecPercent/HUNDRED * travelNoMatAddValue);
                    currentTravelRepairRate += travelAddValue;
                    currentTravelRepairRateNoMat += travelNoMatAddValue;

                    if (((CommandPart)part).TurnRatePercent > 0) {
                        // Percent bonuses are restored by multiplying the current value: a turn
                        // rate of 100 with a 20 percent part back becomes 120.
                        currentTurnRate *= (HUNDRED + ((CommandPart)part).TurnRatePercent) / HUNDRED;
                        currentTurnRatePercentBonus += ((CommandPart)part).TurnRatePercent;
                    }
                    if (((CommandPart)part).ManeuveringThrustPercent > 0) {
                        currentManeuveringThrustPercentBonus += ((CommandPart)part).ManeuveringThrustPercent;
                        currentManeuverPropulsion *= (HUNDRED + ((CommandPart)part).ManeuveringThrustPercent) / HUNDRED;
                    }

                    currentPowerStorage += ((CommandPart)part).FinalPowerStorage;
                    currentAmmoGeneration += ((CommandPart)part).FinalAmmoGeneration;
                    currentProtectedCrew += ((CommandPart)part).ProtectedCrew;

                    currentBattleMoralePerSec += ((CommandPart)part).ShipBattleMoralePerSec;
                    currentTravelMoralePerSec += ((CommandPart)part).ShipTravelMoralePerSec;

                    currentMaxCruisingDriveFactor += ((CommandPart)part).ShipCruisingSpeed/HUNDRED * currentMaxCruisingDriveFactor;
                    currentShipAccuracy += ((CommandPart)part).ShipAccuracy;

                    currentMaterialGeneration += ((CommandPart)part).MaterialGeneration;
                    CurrentMaterialStorage += ((CommandPart)part).MaterialStorage;
                    currentFuelGeneration += ((CommandPart)part).FuelGeneration;
                    CurrentFuelStorage += ((CommandPart)part).FuelStorage;

                    currentBoardingPower += ((CommandPart)part).BoardingDamage;
                    currentBoardingResist += ((CommandPart)part).BoardingDefense;
                    currentBoardingRange += ((CommandPart)part).BoardingRange;

                    currentPartWeaponsReloadTime += ((CommandPart)part).PartWeaponsReloadTime;
                    // A range bonus above the one in force becomes the new maximum, and the
                    // weapons recalculate their modifications.
                    if (currentCommandPartRangeBonus < ((CommandPart)part).RangeBonus) {
                        currentCommandPartRangeBonus = ((CommandPart)part).RangeBonus;
                        RecalculateWeaponBonus();
                    }

                    currentManaWeaponDamage += ((CommandPart)part).ManaWeaponDamage;

                    currentWeaponExplosiveRadius += ((CommandPart)part).WeaponExplosiveRadius;

                    currentBattleRepairRate += (int)(((CommandPart)part).ActiveRepair/HUNDRED * currentBattleRepairRate);
                    currentBattleRepairRateNoMat += (int)(((CommandPart)part).PassiveRepair/HUNDRED * currentBattleRepairRateNoMat);
                    currentTravelRepairRate += (int)(((CommandPart)part).ActiveRepair/HUNDRED * currentTravelRepairRate);
                    currentTravelRepairRateNoMat += (int)(((CommandPart)part).PassiveRepair/HUNDRED * currentTravelRepairRateNoMat);
                    break;
                case PartTypes.Protection:
                    // The shield power modifier and recharge come back on every return, while
                    // capacity and cargo come back only if takenOffParts held the part.
                    currentShieldPowerModifiler += ((ProtectionPart)part).ShieldPowerModifier;

                    if (takenOffParts.Remove(part)) {
                        currentShieldCapacity += ((ProtectionPart)part).FinalShieldCapacity;
                        currentCargoSpace += ((ProtectionPart)part).BaseCargoSpace;
                    }
                    int protectionPartFinalRechargeRate = ((ProtectionPart)part).FinalRechargeRate;
                    protectionPartFinalRechargeRate = (int)(protectionPartFinalRechargeRate * airframeShieldGenerationEfficiency/HUNDRED);
                    currentShieldRecharge += protectionPartFinalRechargeRate;



                    break;
            }

            // Power generation and consumption return for every part type, scaled as in
            // SetupPerformance.
            int finalPowerGeneration = part.FinalPowerGeneration;
            finalPowerGeneration += (int)(part.FinalPowerGeneration * currentAirship.OfficerSkillSystem.ShipEnergyGenerationPercent/HUNDRED);
            finalPowerGeneration = (int)(finalPowerGeneration * airframePowerGenerationEfficiency/HUNDRED);
            currentPowerGeneration += finalPowerGeneration;
            currentPowerConsumption += part.FinalPowerConsumption;
            currentPowerConsumption += (int)(part.FinalPowerConsumption * currentAirship.OfficerSkillSystem.ShipEnergyConsumptionPercent/HUNDRED);
        }
    }

    /// <summary>
    /// Re-runs CalculateAllModification on every weapon after the command range bonus in force has
    /// changed.
    /// </summary>
    private void RecalculateWeaponBonus() {
        var weaponParts = currentAirship.PartSystem.GetWeaponParts();
        foreach (var part in weaponParts) {
            part.CalculateAllModification();
        }
    }

    /// <summary>
    /// Highest RangeBonus among command parts that are not destroyed or rebooting. Unpowered ones
    /// still count, and 0 is returned when none qualify.
    /// </summary>
    private int GetMaxCommandPartRangeBonus() {
        List<CommandPart> commandParts = currentAirship.PartSystem.GetCommandParts();
        int actualRangeBonus = 0;
        foreach (CommandPart commandPart in commandParts) {
            if (!commandPart.IsDestroyedOrReboot() && actualRangeBonus < commandPart.RangeBonus) {
                actualRangeBonus = commandPart.RangeBonus;
            }
        }
        return actualRangeBonus;
    }

    /// <summary>
    /// Adds the part's integrity to each section from GetPartSection, so a part spanning two
    /// sections counts in both; engines stay out of the non-engine totals.
    /// </summary>
    private void SetupSectionHitpoint(GenericPart part) {
        var partSection = part.GetPartSection();
        foreach (var orientationType in partSection) {
            sectionHitPoint[(int)orientationType] += part.CurrentIntegrity;
            sectionMaxHitPoint[(int)orientationType] += part.FinalIntegrity;
            if (part.PartType != PartTypes.Engine) {
                sectionNonEngineHitPoint[(int)orientationType] += part.CurrentIntegrity;
            }
        }
    }

    /// <summary>
    /// Effective reach for each working non-mine weapon is FinalRange minus its mount's distance
    /// from the ship's centre, floored at 0. That distance is half the deck length for bow and
    /// stern and half the deck width for the sides, so a 300 range bow weapon on an 80 long deck
    /// reaches 260. The method is skipped unless IsNeedUpdatePotencySection is set, and it does not
    /// clear the flag.
    /// </summary>
    private void CalculateShipWeaponDistanceByRange() {
        if (!IsNeedUpdatePotencySection) {
            return;
        }

        var weaponParts = currentAirship.PartSystem.GetWeaponParts();
        List<int> weaponRangeList = new List<int>();
        // With no working non-mine weapon, minimumDistance stays at float.MaxValue,
        // maximumDistance stays at 0, and optimalDistance becomes 0.
        minimumDistance = float.MaxValue;
        maximumDistance = 0;
        foreach (WeaponPart weaponPart in weaponParts) {
            int weaponDistFromCenter = 0;
            if (weaponPart.ProjectileType != ProjectileTypes.Mine) {
                switch (weaponPart.OrientationType) {
                    case OrientationTypes.Bow:
                    case OrientationTypes.Stern:
                        weaponDistFromCenter = currentAirship.GetShipDeckLength() / 2;
                        break;
                    case OrientationTypes.Starboard:
                    case OrientationTypes.Port:
                        weaponDistFromCenter = currentAirship.GetShipDeckWidth() / 2;
                        break;
                }
                if (!weaponPart.IsDestroyedOrReboot()) {
                    int weaponInitialDist = weaponPart.FinalRange - weaponDistFromCenter;
                    if (weaponInitialDist < 0) {
                        weaponInitialDist = 0;
                    }
                    weaponRangeList.Add(weaponInitialDist);
                    if (weaponInitialDist < minimumDistance) {
                        minimumDistance = weaponInitialDist;
                    }
                    if (weaponInitialDist > maximumDistance) {
                        maximumDistance = weaponInitialDist;
                    }
                }
            }
        }

        // Sorted longest reach first.
        weaponRangeList.Sort((int x, int y) => y.CompareTo(x));
        // Picks index (count + 1) / 2 of the descending list, or the longest reach when that index
        // is near the end. Five reaches give index 3, the fourth longest, and four give index 2.
        // Three give 2, which is not below count - 1, so the maximum is used, as it is for 0, 1
        // and 2 entries.
        int weaponRangeMedian = (weaponRangeList.Count + 1) / 2;
        if (weaponRangeMedian >= weaponRangeList.Count - 1) {
            optimalDistance = maximumDistance;
        } else {
            optimalDistance = weaponRangeList[weaponRangeMedian];
        }
    }

    /// <summary>
    /// Rebuilds each section's list with each weapon's potency as a percentage of the section's
    /// final potency, sorted by FinalRange from shortest to longest. Weapons of 30 and 10 potency
    /// in a 40 section get 75 and 25. Shares use final potency, so they do not change when weapons
    /// go down; the coverage methods skip down weapons instead.
    /// </summary>
    private void CalculateShipWeaponDistanceByPotency() {
        for (int i = 0; i < sectionFirePowers.Length; i++) {
            float potency = finalSectionPotency[i];
            // A section with no weapons gets an empty list, so every slot holds a list after this
            // runs.
            if (sectionFirePowers[i] == null) {
                sectionFirePowers[i] = new List<WeaponFirePower>();
            } else {
                List<WeaponFirePower> list = sectionFirePowers[i];
                List<WeaponFirePower> weaponWithPercentFirePower = new List<WeaponFirePower>();
                foreach(var firePower in list) {
                    float firePowerPercent = firePower.Part.GetPotency() / potency * 100;
                    weaponWithPercentFirePower.Add(new WeaponFirePower() {
                        Part = firePower.Part,
                        FirePowerPercent = firePowerPercent
                    });
                }
                var orderedList = weaponWithPercentFirePower.OrderBy(x => x.Part.FinalRange);
                List<WeaponFirePower> sortedList = new List<WeaponFirePower>();
                foreach (var order in orderedList) {
                    sortedList.Add(order);
                }

                // The rebuilt list replaces the old one, and the coverage methods may later
                // re-sort it in place.
                sectionFirePowers[i] = sortedList;
            }
        }
    }

    /// <summary>
    /// Walks the section list in its stored order, skipping mines and weapons that are destroyed or
    /// rebooting. It adds shares until the running sum reaches percent or the last entry is
    /// reached. Each weapon passed sets the distance to its range, and the one that reaches the sum
    /// replaces it only if shorter. The stored order is ascending after
    /// CalculateShipWeaponDistanceByPotency but descending once either method below has sorted it.
    /// Returns 0 for an empty or missing list.
    /// </summary>
    public float GetCoverageBaseSectionFirePower(OrientationTypes side, float percent) {
        var sectionPower = sectionFirePowers[(int)side];
        if(sectionPower == null || sectionPower.Count == 0) {
            return 0;
        }
        float firePowerCoverageDis = float.MaxValue;
        float firePowerRunningSum = 0;
        for (int i = 0; i < sectionPower.Count; i++) {
            if(sectionPower[i].Part.ProjectileType != ProjectileTypes.Mine && !sectionPower[i].Part.IsDestroyedOrReboot() ) {
                firePowerRunningSum += sectionPower[i].FirePowerPercent;
                if(firePowerRunningSum >= percent || i == (sectionPower.Count - 1)) {
                    if (firePowerCoverageDis > sectionPower[i].Part.FinalRange) {
                        firePowerCoverageDis = sectionPower[i].Part.FinalRange;
                    }
                    break;
                } else {
                    firePowerCoverageDis = (sectionPower[i].Part.FinalRange);
                }
            }
        }
        // A distance beyond maximumDistance, including float.MaxValue when no weapon counted, is
        // cut to maximumDistance. With an engaged target, it is cut to maximumDistance minus twice
        // that target's deck width instead.
        if (firePowerCoverageDis > maximumDistance) {
            Airship engagedTarget = currentAirship.StateController.GetEngagedTarget();
            if(engagedTarget == null) {
                firePowerCoverageDis = maximumDistance;
            } else {
                firePowerCoverageDis = (maximumDistance - engagedTarget.GetShipDeckWidth() - engagedTarget.GetShipDeckWidth());
            }
        }
        currentFirePowerCoverageDis = firePowerCoverageDis;
        return currentFirePowerCoverageDis;
    }

    /// <summary>
    /// Longest range among the section's working non-mine weapons. The in-place sort does not
    /// change this result but leaves the stored list longest first for later callers.
    /// </summary>
    public float GetCoverageMaxDisFromOrientationType(OrientationTypes side) {
        var sectionPower = sectionFirePowers[(int)side];
        if (sectionPower == null || sectionPower.Count == 0) {
            return 0;
        }
        float maxRange = 0;
        sectionPower.Sort((x, y) => y.Part.FinalRange.CompareTo(x.Part.FinalRange));
        for (int i = 0; i < sectionPower.Count; i++) {
            if (sectionPower[i].Part.ProjectileType != ProjectileTypes.Mine
                && !sectionPower[i].Part.IsDestroyedOrReboot()
                && maxRange < sectionPower[i].Part.FinalRange) {
                maxRange = sectionPower[i].Part.FinalRange;
            }
        }
        return maxRange;
    }

    /// <summary>
    /// Same walk as GetCoverageBaseSectionFirePower after sorting the list longest range first, so
    /// the result is the range at which the counted shares reach percent. Ranges 300, 200 and 100
    /// with shares 40, 30 and 30 and percent 60 reach 40 at 300, then 70 at 200, so the result is
    /// 200. If the shares never reach percent, the range of the last counted weapon is used before
    /// the clamp.
    /// </summary>
    public float GetCoverageDistanceBasedOnWeaponRange(OrientationTypes side, float percent) {
        var sectionPower = sectionFirePowers[(int)side];
        if (sectionPower == null || sectionPower.Count == 0) {
            return 0;
        }
        float firePowerCoverageDis = float.MaxValue;
        float firePowerRunningSum = 0;
        sectionPower.Sort((x, y) => y.Part.FinalRange.CompareTo(x.Part.FinalRange));
        for (int i = 0; i < sectionPower.Count; i++) {
            if (sectionPower[i].Part.ProjectileType != ProjectileTypes.Mine 
                && !sectionPower[i].Part.IsDestroyedOrReboot() ) {
                firePowerRunningSum += sectionPower[i].FirePowerPercent;
                if (firePowerRunningSum >= percent || i == (sectionPower.Count - 1)) {
                    if (firePowerCoverageDis > sectionPower[i].Part.FinalRange) {
                        firePowerCoverageDis = sectionPower[i].Part.FinalRange;
                    }
                    break;
                } else {
                    firePowerCoverageDis = (sectionPower[i].Part.FinalRange);
                }
            }
        }
        if (firePowerCoverageDis > maximumDistance) {
            Airship engagedTarget = currentAirship.StateController.GetEngagedTarget();
            if (engagedTarget == null) {
                firePowerCoverageDis = maximumDistance;
            } else {
                firePowerCoverageDis = (maximumDistance - engagedTarget.GetShipDeckWidth() - engagedTarget.GetShipDeckWidth());
            }
        }
        currentFirePowerCoverageDis = firePowerCoverageDis;
        return currentFirePowerCoverageDis;
    }
    /// <summary>
    /// Starts from the section with the highest current potency. It switches to any section with
    /// positive current potency whose coverage distance for percent beats the best found so far,
    /// starting from 0, so the highest-potency section is kept only if no section with potency has
    /// a positive coverage distance. Calling this sorts every section's list longest first.
    /// </summary>
    public OrientationTypes GetFurthestFirePowerCoverageEngageSide(float percent) {
        OrientationTypes highestPotencySection = FindCurrentHighestPotencySection();
        float currentHighestRange = 0;
        float testFirePowerCoverageRange = GetCoverageDistanceBasedOnWeaponRange(highestPotencySection, percent);
        foreach (OrientationTypes sectionType in Enum.GetValues(typeof(OrientationTypes))) {
            testFirePowerCoverageRange = GetCoverageDistanceBasedOnWeaponRange(sectionType, percent);
            if (testFirePowerCoverageRange > currentHighestRange && currentSectionPotency[(int)sectionType] > 0) {
                currentHighestRange = testFirePowerCoverageRange;
                highestPotencySection = sectionType;
            }
        }
        return highestPotencySection;
    }
    /// <summary>
    /// Current speeds use the current force in the first term but the total force in the
    /// fixedDeltaTime term, and always the total mass. The turning radius is forward speed over
    /// turn speed in radians: 4.8 at 30 degrees per second gives 4.8 / 0.524, about 9.2.
    /// </summary>
    private void CalculateShipMovementPerformance() {
        currentForwordSpeed = (currentPropulsion / currentAirship.ShipRigidbody.drag - Time.fixedDeltaTime * totalPropulsion) / totalMass;
        currentManoeuvringSpeed = (currentManeuverPropulsion / currentAirship.ShipRigidbody.drag - Time.fixedDeltaTime * totalManeuverPropulsion) / totalMass;
        currentTurnSpeed = (currentTurnRate / currentAirship.ShipRigidbody.angularDrag - Time.fixedDeltaTime * totalTurnRate) / currentAirship.ShipRigidbody.inertiaTensor.y * Mathf.Rad2Deg;

        currentTurningRadius = currentForwordSpeed / (currentTurnSpeed * Mathf.Deg2Rad);
    }

    /// <summary>
    /// Sets total and current propulsion force directly, without recomputing current speeds or top
    /// speeds.
    /// </summary>
    public void SetForwardSpeed(float speed) {
        totalPropulsion = speed;
        currentPropulsion = speed;
    }

    public void SetTurnSpeed(float speed) {
        totalTurnRate = speed;
        currentTurnRate = speed;
    }

    /// <summary>
    /// Replaces the movement figures with values derived from responsiveness. A responsiveness of 2
    /// gives propulsion 100000, mass max(1500, 1000) = 1500, and turn and manoeuvre force
    /// min(100000, 150000) = 100000. maxTurnSpeed is taken as given, and current speeds are not
    /// recomputed here.
    /// </summary>
    public void SetupPerformanceForTestRigging(float responsiveness, float maxTurn) {
        SetForwardSpeed(50000 * responsiveness);
        SetTotalMass(Mathf.Max(3000 / responsiveness, 1000));
        SetTurnSpeed(Mathf.Min(50000 * responsiveness, 150000));
        totalManeuverPropulsion = Mathf.Min(50000 * responsiveness, 150000);
        currentManeuverPropulsion = Mathf.Min(50000 * responsiveness, 150000);
        maxTurnSpeed = maxTurn;
    }

    /// <summary>
    /// Writes the scaled mass to the rigidbody and rebuilds actualMass by multiplying back by
    /// ScaleFactor, truncated to a whole number.
    /// </summary>
    public void SetTotalMass(float mass) {
        totalMass = mass;
        currentAirship.ShipRigidbody.mass = totalMass;
        actualMass = (int)(mass * currentAirship.ScaleFactor);
    }

    public float GetTotalDynamic() {
        return 0;
    }

    public int GetTotalHitPoint() {
        return totalHitPoint;
    }

    public int GetTotalPowerStorage() {
        return totalPowerStorage;
    }

    public int GetTotalAmmoStorage() {
        return totalAmmoStorage;
    }

    /// <summary>
    /// Rounds the float sum up, so 2.1 gives 3.
    /// </summary>
    public int GetTotalPowerPerVolley() {
        return Mathf.CeilToInt(totalPowerPerVolley);
    }

    public int GetTotalAmmoPerVolley() {
        return Mathf.CeilToInt(totalAmmoPerVolley);
    }

    public int GetTotalShieldCapacity() {
        return totalShieldCapacity;
    }

    public int GetTotalShieldRecharge() {
        return totalShieldRecharge;
    }

    public int GetTotalRepairTeam() {
        return totalRepairTeam;
    }

    public int GetCurrentAmmoGeneration() {
        return currentAmmoGeneration;
    }

    /// <summary>
    /// BATTLE, PVP and TUTORIAL_COMBAT use the battle rates, and every other mode uses the travel
    /// rates. useMat picks the rate with materials; otherwise the no-material rate is returned.
    /// </summary>
    public int GetCurrentRepairRate(AbstractGameModeController.GameMode gameMode, bool useMat) {
        switch (gameMode) {
            case AbstractGameModeController.GameMode.BATTLE:
                if (!useMat) {
                    return currentBattleRepairRateNoMat;
                } else {
                    return currentBattleRepairRate;
                }
            case AbstractGameModeController.GameMode.PVP:
            case AbstractGameModeController.GameMode.TUTORIAL_COMBAT:
                if (!useMat) {
                    return currentBattleRepairRateNoMat;
                } else {
                    return currentBattleRepairRate;
                }
            default:
                if (!useMat) {
                    return currentTravelRepairRateNoMat;
                } else {
                    return currentTravelRepairRate;
                }
        }
    }

    /// <summary>
    /// Changes only the two battle rates. With percent true the amount is a percentage of the
    /// current value, so 300 with 10 becomes 330 and a second call compounds to 363; otherwise it
    /// is added flat. Negative amounts lower the rates, and SetupCurrentPerformance resets them.
    /// </summary>
    public void SetBonusCurrentRepairRate(int amount, bool percent) {
        if (percent) {
            currentBattleRepairRate += (int) (amount / 100.0f * currentBattleRepairRate);
            currentBattleRepairRateNoMat += (int) (amount / 100.0f * currentBattleRepairRateNoMat);
        } else {
            currentBattleRepairRate += amount;
            currentBattleRepairRateNoMat += amount;
        }
    }

    /// <summary>
    /// Only BATTLE returns the battle morale rate; every other mode returns the travel rate.
    /// </summary>
    public int GetCurrentMoralePerSec(AbstractGameModeController.GameMode gameMode) {
        switch (gameMode) {
            case AbstractGameModeController.GameMode.BATTLE:
                return currentBattleMoralePerSec;
            case AbstractGameModeController.GameMode.TRAVEL:
                return currentTravelMoralePerSec;
            default:
                return currentTravelMoralePerSec;
        }
    }

    public int GetCurrentBoardingPower() {
        return currentBoardingPower;
    }

    public int GetCurrentBoardingResist() {
        return currentBoardingResist;
    }

    public int GetCurrentBoardingRange() {
        return currentBoardingRange;
    }

    public int GetTotalAmmoGeneration() {
        return totalAmmoGeneration;
    }

    public int GetTotalCargoSpace() {
        return totalCargoSpace;
    }

    public int GetCurrentCargoSpace() {
        return currentCargoSpace;
    }

    public void SetRechargeShield(bool recharging) {
        IsShieldRecharging = recharging;
    }

    /// <summary>
    /// Net power per second is generation minus consumption, less the shield power modifier while
    /// recharging below CurrentShieldCapacity: 50 - 20 with a modifier of 10 gives 20. The result
    /// can be negative.
    /// </summary>
    public int GetCurrentPowerRefill() {
        int refillRate = currentPowerGeneration - currentPowerConsumption;
        if (IsShieldRecharging && currentAirship.ResourceSystem.CurrentShieldIntegrity < CurrentShieldCapacity) {
            refillRate -= currentShieldPowerModifiler;
        }
        return refillRate;
    }

    /// <summary>
    /// True when the part system lists at least one command part, whatever its state.
    /// </summary>
    public bool IsCommandAvailability() {
        if (currentAirship.PartSystem.GetCommandParts().Count > 0) {
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// Uses the totals, so parts that are down are ignored; IsPowerPlantAvailability is true only
    /// when this is above 0.
    /// </summary>
    public int GetTotalPowerRefill() {
        return totalPowerGeneration - totalPowerConsumption;
    }

    public bool IsPowerPlantAvailability() {
        return GetTotalPowerRefill() > 0;
    }

    /// <summary>
    /// Section lookups index by (int)type. The final potency and hit point arrays exist only after
    /// SetupPerformance, and currentSectionPotency only after SetupCurrentPerformance.
    /// </summary>
    public float GetCurrentPotencyOfSection(OrientationTypes type) {
        return currentSectionPotency[(int)type];
    }

    public float GetFinalPotencyOfSection(OrientationTypes type) {
        return finalSectionPotency[(int)type];
    }

    public float GetClosestFireRangeOfSection(OrientationTypes type) {
        return sectionClosestRange[(int)type];
    }
    public float GetOverAllPotency() {
        return overAllPotency;
    }

    public int GetHitPointOfSection(OrientationTypes type) {
        return sectionHitPoint[(int)type];
    }

    public int GetMaxHitPointOfSection(OrientationTypes type) {
        return sectionMaxHitPoint[(int)type];
    }

    /// <summary>
    /// No floor is applied, so section hit points can go below 0; the caller says whether the
    /// damage also counts against the non-engine total.
    /// </summary>
    public void DecreaseSectionHitPoint(OrientationTypes section, int damage, bool isNonEngine) {
        sectionHitPoint[(int)section] -= damage;
        if (isNonEngine) {
            sectionNonEngineHitPoint[(int)section] -= damage;
        }
    }

    public float GetMaxForwardSpeed() {
        return maxForwordSpeed;
    }

    public float GetMaxSideSpeed() {
        return maxManoeuvringSpeed;
    }

    /// <summary>
    /// Acceleration is total force over total mass, with no drag.
    /// </summary>
    public float GetMaxAcceleration() {
        return totalPropulsion / totalMass;
    }

    /// <summary>
    /// Uses manoeuvre force, so this backward figure equals the sideways acceleration.
    /// </summary>
    public float GetMaxBackward() {
        return totalManeuverPropulsion / totalMass;
    }

    public float GetMaxTurn() {
        return maxTurnSpeed;
    }

    /// <summary>
    /// Crew capacity times MORALE_PER_CREW, plus storage morale and the officer flat amount, then
    /// the officer percent of the whole. For example, 20 crew at 5 gives 100, adding 50 and 10
    /// makes 160, and +10% makes 176. Before SetupCurrentPerformance the crew capacity is -1, which
    /// makes the first term negative.
    /// </summary>
    public int GetCalculateMoraleCapacity() {
        int tempCapacity = CurrentCrewCapacity * currentAirship.MORALE_PER_CREW;

        tempCapacity += currentMoraleCapacity;
        tempCapacity += (int)currentAirship.OfficerSkillSystem.ShipMaximumMoraleAmount;
        tempCapacity += (int)(currentAirship.OfficerSkillSystem.ShipMaximumMoralePercent / 100.0f * tempCapacity);
        return tempCapacity;
    }
    /// <summary>
    /// Set whenever a weapon is added, taken off or restored, and cleared only by
    /// FindCurrentHighestPotencySection; CalculateShipWeaponDistanceByRange also waits on it.
    /// </summary>
    public bool IsNeedUpdatePotencySection {
        get; private set;
    }

    private OrientationTypes currentBestSection;
    /// <summary>
    /// Returns the cached section unless a weapon change set the flag. With currentSection given,
    /// that section is the starting candidate and is kept unless another has strictly higher
    /// current potency. Without it, only a section above 0 can replace the cache, so all-zero
    /// potencies leave the previous answer. The flag is cleared after recomputing.
    /// </summary>
    public OrientationTypes FindCurrentHighestPotencySection(OrientationTypes? currentSection = null) {
        if (!IsNeedUpdatePotencySection) {
            return currentBestSection;
        }
        float highestPotency = 0;
        if (currentSection != null) {
            highestPotency = GetCurrentPotencyOfSection((OrientationTypes) currentSection);
            currentBestSection = (OrientationTypes) currentSection;
        }
        foreach (OrientationTypes sectionType in Enum.GetValues(typeof(OrientationTypes))) {
            if (GetCurrentPotencyOfSection(sectionType) > highestPotency) {
                highestPotency = GetCurrentPotencyOfSection(sectionType);
                currentBestSection = sectionType;
            }
        }
        IsNeedUpdatePotencySection = false;
        return currentBestSection;
    }

    private OrientationTypes currentWorstSection;
    /// <summary>
    /// Starts from Bow and moves only on strictly lower potency, so ties keep the earlier section
    /// and a section with no weapons, at 0, wins over armed ones. Nothing is cached between calls.
    /// </summary>
    public OrientationTypes FindLeastFirePowerPotencySection() {
        float lowestPotency = GetCurrentPotencyOfSection(OrientationTypes.Bow);
        currentWorstSection = OrientationTypes.Bow;
        foreach (OrientationTypes sectionType in Enum.GetValues(typeof(OrientationTypes))) {
            float potency = GetCurrentPotencyOfSection(sectionType);
            if (potency < lowestPotency) {
                lowestPotency = potency;
                currentWorstSection = sectionType;
            }
        }
        return currentWorstSection;
    }

    /// <summary>
    /// Changes current propulsion directly for testing, without recomputing speeds.
    /// </summary>
    public void DebugAddOverallForwardSpeed(float value) {
        currentPropulsion += value;
        if (currentPropulsion + value <= 0) {
            currentPropulsion = 10;
            return;
        }
        currentPropulsion += value;
    }

    /// <summary>
    /// Section with the most current hit points. The strict comparison keeps the earlier section on
    /// ties, and Bow is returned when no section is above 0.
    /// </summary>
    public OrientationTypes FindSectionWithHighestIntegrity() {
        OrientationTypes section = OrientationTypes.Bow;
        float highestIntegrity = 0;
        foreach (OrientationTypes sectionType in Enum.GetValues(typeof(OrientationTypes))) {
            if (sectionHitPoint[(int)sectionType] > highestIntegrity) {
                highestIntegrity = sectionHitPoint[(int)sectionType];
                section = sectionType;
            }
        }
        return section;
    }

    /// <summary>
    /// Section with the largest gap between max and current hit points. Bow is returned when no
    /// section has lost any, and ties keep the earlier section.
    /// </summary>
    public OrientationTypes FindMostDamagedSection() {
        OrientationTypes section = OrientationTypes.Bow;
        float tempHitPointDiff;
        float highestHitPointDiff = 0;
        foreach (OrientationTypes sectionType in Enum.GetValues(typeof(OrientationTypes))) {
            tempHitPointDiff = sectionMaxHitPoint[(int)sectionType] - sectionHitPoint[(int)sectionType];
            if (tempHitPointDiff > highestHitPointDiff) {
                highestHitPointDiff = tempHitPointDiff;
                section = sectionType;
            }
        }
        return section;
    }

    /// <summary>
    /// Returns the stored hash, which is 0 until CreateHashCode fills it.
    /// </summary>
    public override int GetHashCode() {
        return hash;
    }

    private object officer;
    private int hash;
    /// <summary>
    /// Combines movement, mass, power and ammo totals into one tuple hash. Power generation and
    /// consumption enter only as their sum, as do ammo storage and generation, so 30 + 10 and 20 +
    /// 20 hash alike.
    /// </summary>
    private void CreateHashCode() {
        hash = Tuple.Create(totalPropulsion, totalTurnRate, totalManeuverPropulsion, totalMass, totalPowerStorage, totalPowerGeneration + totalPowerConsumption, totalAmmoStorage + totalAmmoGeneration).GetHashCode();
    }
}
