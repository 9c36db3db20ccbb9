/*
 * Tracks one airship's power, ammo, shield, crew, morale, fuel and material, and turns their
 * levels into state enums whose setters raise ShipEventSystem events when a value changes.
 * UpdateResource is the per-frame driver: it stores the frame's delta time, then runs the shield,
 * repair, power, ammo, crew and morale updates, and the fleet fuel, ammo and material updates when
 * a FleetResource is attached. Rates build up in float accumulators, and only whole units move
 * into the integer pools or the fleet stock. Power state changes call UpdatePowerPolicy, which
 * switches part groups on or off in policy order. Crew percentage sets the penalty ratios that the
 * repair and fleet ammo updates read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class ResourceSystem
{
    /// <summary>
    /// Coarse percentage bands used by UpdatePercentageState for floating-text messages.
    /// Declaration order matters: a move to a later member counts as a positive change. None means
    /// no band has been assigned yet, so the first evaluation always picks one.
    /// </summary>
    public enum EAirshipPercentageState
    {
        None = 0,
        Depleted,
        VeryLow,
        Low,
        Moderate,
        High,
        VeryHigh
    }

    /// <summary>
    /// Chosen in UpdatePower. Full, Half, Quarter and Sufficient apply only while power refill is
    /// positive. Reserve means no positive refill but some stored power. Shortage means the pool is
    /// empty with no positive refill. Shortage, Quarter, Half and Full drive UpdatePowerPolicy.
    /// </summary>
    public enum PowerStates
    {
        Full,
        Half,
        Quarter,
        Sufficient,
        Reserve,
        Shortage
    }

    public enum AmmoStates
    {
        Full,
        Low,
        Depleted
    }

    /// <summary>
    /// Set in UpdateCrew from crew divided by total crew capacity: 0 gives NoCrew, up to 50% gives
    /// Half, below 100% gives NotFull, and anything else gives Full.
    /// </summary>
    public enum CrewStates
    {
        NoCrew,
        Half,
        NotFull,
        Full,
    }

    /// <summary>
    /// None is used when the ship has no total shield capacity. Off is used when protection power
    /// is cut or current capacity is zero. Depleted, Low and Full follow integrity, as handled by
    /// UpdateShield and CheckAndApplyShieldState.
    /// </summary>
    public enum ShieldStates
    {
        None,
        Full,
        Low,
        Depleted,
        Off
    }

    public enum IntegrityStates
    {
        Perfect,
        Damage,
        Critical
    }

    /// <summary>
    /// Chosen in SetAllPartIntegrity. The declaration order does not follow the thresholds: Light
    /// covers 70% to below 75%, which is below both Eighty and SeventyFive.
    /// </summary>
    public enum ShipDamageStates
    {
        None,
        Light,
        Eighty,
        SeventyFive,
        Medium,
        Heavy
    }

    public enum FuelStates
    {
        Depleted,
        Low,
        High,
        Sufficient
    }

    public enum MaterialStates
    {
        Depleted,
        Low,
        High,
        Sufficient
    }


    public enum MoraleStates
    {
        Depleted,
        Low,
        Quarter,
        Half,
        High,
        Sufficient
    }


    /// <summary>
    /// Backing fields for the change-notifying state properties below. Their zero default is each
    /// enum's first member, so power reads Full and integrity reads Perfect until something assigns
    /// them.
    /// </summary>
    private ShieldStates shieldStates_internal;
    private PowerStates powerState_internal;
    private AmmoStates ammoState_internal;
    private IntegrityStates integrityState_internal;
    private ShipDamageStates damageState_internal;
    private CrewStates crewState_internal;
    private FuelStates _fuelStateInternal;
    private MaterialStates _materialStateInternal;
    private MoraleStates moraleState_internal;

    /// <summary>
    /// Per-resource band caches, passed by ref to UpdatePercentageState. They start at None, so the
    /// first update of each one always reports a band. supplyPercentageState tracks fuel.
    /// </summary>
    private EAirshipPercentageState powerPercentageState;
    private EAirshipPercentageState ammoPercentageState;
    private EAirshipPercentageState crewPercentageState;
    private EAirshipPercentageState supplyPercentageState;
    private EAirshipPercentageState moralePercentageState;

    /// <summary>
    /// Each state setter does nothing when the value is unchanged. Otherwise it invokes its event
    /// with the old and new values before storing. During the callback the backing field still
    /// holds the old value, so a listener calling GetPowerState sees the previous state and must
    /// use the arguments instead.
    /// </summary>
    private PowerStates shipPowerState
    {
        get => powerState_internal;
        set
        {
            if (powerState_internal != value)
            {
                currentAirship.ShipEventSystem.onPowerStateUpdate?.Invoke(powerState_internal,
                    value);
                powerState_internal = value;
            }
        }
    }

    private AmmoStates shipAmmoState
    {
        get => ammoState_internal;
        set
        {
            if (ammoState_internal != value)
            {
                currentAirship.ShipEventSystem.onAmmoStateUpdate?.Invoke(ammoState_internal,
                    value);
                ammoState_internal = value;
            }
        }

    }

    private IntegrityStates shipIntegrityState
    {
        get => integrityState_internal;
        set
        {
            if (integrityState_internal != value)
            {
                currentAirship.ShipEventSystem.onIntegrityStateUpdate?.Invoke(
                    integrityState_internal, value);
                integrityState_internal = value;
            }
        }
    }

    private ShipDamageStates shipDamageState
    {
        get => damageState_internal;
        set
        {
            if (damageState_internal != value)
            {
                currentAirship.ShipEventSystem.onShipDamageStateUpdate?.Invoke(damageState_internal,
                    value);
                damageState_internal = value;
            }
        }
    }

    private CrewStates shipCrewState
    {
        get => crewState_internal;
        set
        {
            if (crewState_internal != value)
            {
                currentAirship.ShipEventSystem.onCrewStateUpdate?.Invoke(crewState_internal, value);
                crewState_internal = value;
            }
        }
    }

    private FuelStates shipFuelState
    {
        get => _fuelStateInternal;
        set
        {
            if (_fuelStateInternal != value)
            {
                currentAirship.ShipEventSystem.onFuelStateUpdate?.Invoke(_fuelStateInternal, value);
                _fuelStateInternal = value;
            }
        }
    }

    private MaterialStates shipMaterialState
    {
        get => _materialStateInternal;
        set
        {
            if (_materialStateInternal != value)
            {
                currentAirship.ShipEventSystem.onMaterialStateUpdate?.Invoke(_materialStateInternal,
                    value);
                _materialStateInternal = value;
            }
        }
    }

    /// <summary>
    /// Besides notifying, the morale setter maps the new state to the officer skill reactivation
    /// ratio: Depleted 3, Low 2, Quarter 1.5, Half 1.2, High 1. Any other state leaves the previous
    /// ratio in place.
    /// </summary>
    private MoraleStates shipMoraleState
    {
        get => moraleState_internal;
        set
        {
            if (moraleState_internal != value)
            {
                currentAirship.ShipEventSystem.onMoraleStateUpdate?.Invoke(moraleState_internal,
                    value);
                moraleState_internal = value;
                switch (moraleState_internal)
                {
                    case MoraleStates.Depleted:
                        currentSkillReactivationRatio = 3;
                        break;
                    case MoraleStates.Low:
                        currentSkillReactivationRatio = 2;
                        break;
                    case MoraleStates.Quarter:
                        currentSkillReactivationRatio = 1.5f;
                        break;
                    case MoraleStates.Half:
                        currentSkillReactivationRatio = 1.2f;
                        break;
                    case MoraleStates.High:
                        currentSkillReactivationRatio = 1;
                        break;
                }
            }
        }
    }

    private ShieldStates shieldState
    {
        get => shieldStates_internal;
        set
        {
            if (shieldStates_internal != value)
            {
                currentAirship.ShipEventSystem.onShieldStateUpdate?.Invoke(shieldStates_internal,
                    value);
                shieldStates_internal = value;
            }
        }
    }
    

    /// <summary>
    /// SUPPLY_CRATE_ADDED is exposed as SupplyPerCrate. SHIELD_REACTIVATION_TIME is the number of
    /// seconds, summed from frame deltas, that a disabled shield collider waits before it is
    /// enabled again.
    /// </summary>
    private readonly int SUPPLY_CRATE_ADDED = 2000;
    private readonly int SHIELD_REACTIVATION_TIME = 3;
    private readonly int SUPPLY_CONSUME_PER_CREW;
    private const int REPAIR_TRAVEL_MATERIAL_COST = 1;
    private const int REPAIR_BATTLE_MATERIAL_COST = 4;
    private Airship currentAirship;
    private FleetResource currentFleetResource;
    /// <summary>
    /// Scratch result of the last UpdatePercentageState call: true when that call moved to a higher
    /// band. Callers read it right after a true return, before any other band update resets it.
    /// </summary>
    private bool isPositiveMessageCache = false;
    private ShipDecay shipDeterScript;
    private AirshipVFX shipVFXScript;

    /// <summary>
    /// Both policy lists hold part groups in priority order. UpdatePowerPolicy cuts power from the
    /// end of the list and restores it from the front. powerPolicyStatus records the last power
    /// request made for each group, and UpdateShield reads its Protection entry.
    /// </summary>
    private List<PartTypes> currentPowerPolicyOrder;
    private Dictionary<PartTypes, bool> powerPolicyStatus;
    private List<PartTypes> repairPolicyOrder;
    private List<PartTypes> defaultPowerPolicyOrder;

    /// <summary>
    /// Looks up the optional ShipDecay and AirshipVFX components; SetAllPartIntegrity checks both
    /// for null before use.
    /// </summary>
    public ResourceSystem(Airship airship)
    {
        currentAirship = airship;
        shipDeterScript = currentAirship.GetComponent<ShipDecay>();
        shipVFXScript = currentAirship.GetComponent<AirshipVFX>();

        // The backing field defaults to Full, so this assignment fires onPowerStateUpdate.
        // UpdatePowerPolicy is subscribed only at the end of the constructor, so it does not react
        // to this first change.
        shipPowerState = PowerStates.Shortage;

        defaultPowerPolicyOrder = new List<PartTypes>()
        {
            PartTypes.PowerPlant,
            PartTypes.Command,
            PartTypes.Engine,
            PartTypes.Protection,
            PartTypes.Utility,
            PartTypes.Storage,
            PartTypes.Weapon,
            PartTypes.RiderBay
        };
        // Holds a reference to the same list as defaultPowerPolicyOrder, not a copy.
        currentPowerPolicyOrder = defaultPowerPolicyOrder;

        // Every group starts marked unpowered, so UpdateShield treats protection as off until a
        // policy pass or ForceResetResource turns it on. Utility has an entry here but no case in
        // SetPowerByType, so for that group only the flag ever changes.
        powerPolicyStatus = new Dictionary<PartTypes, bool>()
        {
            { PartTypes.PowerPlant, false },
            { PartTypes.Command, false },
            { PartTypes.Engine, false },
            { PartTypes.Protection, false },
            { PartTypes.Utility, false },
            { PartTypes.Storage, false },
            { PartTypes.Weapon, false },
            { PartTypes.RiderBay, false }
        };

        repairPolicyOrder = new List<PartTypes>()
        {
            PartTypes.PowerPlant,
            PartTypes.Command,
            PartTypes.Engine,
            PartTypes.Protection,
            PartTypes.Utility,
            PartTypes.Storage,
            PartTypes.Weapon,
            PartTypes.RiderBay
        };
        // Replaces the empty list from the field initializer, which runs before this constructor
        // body.
        currentRepairPolicyOrder = repairPolicyOrder;

        // From here on, every power state change made by UpdatePower or ForceResetResource drives
        // part power switching.
        currentAirship.ShipEventSystem.onPowerStateUpdate += UpdatePowerPolicy;
    }

    private List<PartTypes> currentRepairPolicyOrder = new();

    private int allPartIntegrity = 0;
    private int maxPartIntegrity = 0;
    private int currentShieldIntegrity = 0;
    /// <summary>
    /// -1 cannot equal any crew count, so the first UpdateMorale always computes morale capacity,
    /// even with zero crew.
    /// </summary>
    private int lastCrew = -1;
    private int currentActiveRepair = 0;
    private int currentPowerResource = 0;
    private int currentAmmoResource = 0;
    private int currentCrew = 0;
    private int currentFuel = 0;
    private int currentMaterial = 0;

    /// <summary>
    /// Fractional accumulators. Each carries a sub-unit remainder across frames until its magnitude
    /// passes 1, and then the whole part is moved into its pool.
    /// </summary>
    private float refillShieldIntegrity = 0;
    private float repairShipIntegrity = 0;
    private float powerRefill = 0;
    private float ammoProduction = 0;
    private float fuelRegen = 0;
    private float materialRegen = 0;
    private float currentDeltaTime = 0;
    /// <summary>
    /// The reload ratio is written by UpdateCrew. The skill reactivation ratio is written by the
    /// morale state setter.
    /// </summary>
    private float currentReloadSpeedRatio = 1f;
    private float currentSkillReactivationRatio = 1f;

    private int supplyCrateAmount = 0;
    private int currentMoraleCapacity = 0;
    private int currentMaxMoraleCapacity = 0;
    private int currentMorale = 0;
    private float moraleRegen = 0f;

    /// <summary>
    /// Seconds summed while the shield collider is disabled in the Full or Low state. It is reset
    /// on entering Depleted or Off, or when capacity vanishes.
    /// </summary>
    private float currentShieldReactivationTime = 0;

    /// <summary>
    /// Reused buffer for UpdateRepair, cleared for each part group so no new list is allocated each
    /// frame.
    /// </summary>
    private List<GenericPart> repairingParts = new List<GenericPart>();

    private float vitalPartMinPercentage_internal = 0.4f;

    /// <summary>
    /// The setter fires only on a change that is not approximately equal. The second event argument
    /// is how far the value dropped, floored at 0. For example, 0.4 to 0.3 passes 0.1, while 0.4 to
    /// 0.5 passes 0.
    /// </summary>
    [HideInInspector]
    public float vitalPartMinPercentage
    {
        get => vitalPartMinPercentage_internal;
        set
        {
            if (!Mathf.Approximately(vitalPartMinPercentage_internal, value))
            {
                float prev = vitalPartMinPercentage_internal;
                float deltaPercent = Mathf.Max(0, prev - value);
                vitalPartMinPercentage_internal = value;
                currentAirship.ShipEventSystem.onVitalPartMinPercentageUpdate?.Invoke(vitalPartMinPercentage_internal, deltaPercent);
            }
        }
    }

    /// <summary>
    /// When IsMaterialRepair is true, UpdateRepair treats fleet material as unavailable.
    /// IsUsingShield gates shield refill in UpdateShield.
    /// </summary>
    public bool IsMaterialRepair { get; private set; } = false;
    public bool IsUsingShield { get; private set; } = false;


    private PortController portController;

    private int backUpCurrentShieldIntegrity;

    public void SetFleetResource(FleetResource fleetResource)
    {
        currentFleetResource = fleetResource;
    }

    /// <summary>
    /// Fills the pools with a large value and relies on clamping. Crew is clamped to current
    /// capacity here. Power is clamped by the UpdatePower call below. Shield and morale are clamped
    /// by their next frame update, and ammo is overwritten by UpdateAmmo when storage is nonzero.
    /// </summary>
    public void ForceResetResource()
    {
        currentPowerResource = 200000000;
        currentAmmoResource = 200000000;
        currentShieldIntegrity = 200000000;
        currentCrew = 200000000;
        if (currentCrew > currentAirship.PerformanceSystem.CurrentCrewCapacity)
        {
            currentCrew = currentAirship.PerformanceSystem.CurrentCrewCapacity;
        }

        currentMorale = 200000000;

        // Forcing Shortage first and then powering every group in policy order makes the following
        // UpdatePower recompute the state from scratch. A change out of Shortage then reaches
        // UpdatePowerPolicy.
        shipPowerState = PowerStates.Shortage;
        foreach (var policy in currentPowerPolicyOrder)
        {
            SetPowerByType(policy, true);
        }

        UpdatePower();
        CheckCrewPenalty();
        SetUsingShield(currentShieldIntegrity > 0);
    }

    public void ReFillMorale()
    {
        currentMorale = 200000000;
    }

    /// <summary>
    /// The order is fixed. UpdateRepair runs before UpdateCrew, so repair uses the penalty ratios
    /// from the previous CheckCrewPenalty call, while UpdateFleetAmmo runs after UpdateCrew and
    /// sees this frame's ratios. A delta of 0 adds nothing to any accumulator but still
    /// re-evaluates states.
    /// </summary>
    public void UpdateResource(float deltaTime = 0f)
    {
        currentDeltaTime = deltaTime;

        UpdateShield();
        UpdateRepair();
        UpdatePower();
        UpdateAmmo();
        UpdateCrew();
        UpdateMorale();

        if (currentFleetResource != null)
        {
            UpdateFleetFuel();
            UpdateFleetAmmo();
            UpdateFleetMaterial();
        }
    }

    /// <summary>
    /// The early return means states are not re-evaluated when only the total hit points change.
    /// Zero total hit points count as full integrity. Example: 360 of 500 gives 0.72, which yields
    /// Damage (0.6 or more) and Light (0.7 to below 0.75).
    /// </summary>
    public void SetAllPartIntegrity(int integrity)
    {
        if (allPartIntegrity == integrity) return;
        allPartIntegrity = integrity;
        float integrityPercentage;

        if (currentAirship.PerformanceSystem.GetTotalHitPoint() > 0)
        {
            integrityPercentage = (float)allPartIntegrity /
                                  (float)currentAirship.PerformanceSystem.GetTotalHitPoint();
        }
        else
        {
            integrityPercentage = 1f;
        }

        if (shipDeterScript != null)
        {
            shipDeterScript.IntegrityNumUpdate(integrityPercentage);
        }

        if (shipVFXScript != null)
        {
            shipVFXScript.IntegrityCheck(integrityPercentage);
        }

        if (integrityPercentage >= 0.9f)
        {
            shipIntegrityState = IntegrityStates.Perfect;
        }
        else if (integrityPercentage >= 0.6f)
        {
            shipIntegrityState = IntegrityStates.Damage;
        }
        else
        {
            shipIntegrityState = IntegrityStates.Critical;
        }

        if (integrityPercentage >= 0.9f)
        {
            shipDamageState = ShipDamageStates.None;
        }
        else if (integrityPercentage >= 0.8f)
        {
            shipDamageState = ShipDamageStates.Eighty;
        }
        else if (integrityPercentage >= 0.75f)
        {
            shipDamageState = ShipDamageStates.SeventyFive;
        }
        else if (integrityPercentage >= 0.7f)
        {
            shipDamageState = ShipDamageStates.Light;
        }
        else if (integrityPercentage >= 0.4f)
        {
            shipDamageState = ShipDamageStates.Medium;
        }
        else
        {
            shipDamageState = ShipDamageStates.Heavy;
        }
    }

    /// <summary>
    /// For a new save, morale comes from the session. Otherwise the stored ship detail morale is
    /// used when it is above -1, and -1 or a missing detail falls back to the session value. A
    /// nonzero crew backup takes priority over the session crew through SetCrew, which clamps the
    /// value and updates the fleet.
    /// </summary>
    public void SetAllResourceSaveData(PlayerGameSession.AirshipGameSession airshipSession,
        bool newSave = false
    )
    {
        currentPowerResource = airshipSession.ShipPower;
        if (newSave)
        {
            currentMorale = airshipSession.ShipMorale;
        }
        else
        {
            var shipDetail =
                PlayerManager.Inst.Airship.PlayerShipDetail.GetShipDetail(
                    currentAirship.GetShipDetailID());
            if (shipDetail != null && shipDetail.Morale > -1)
            {
                currentMorale = shipDetail.Morale;
            }
            else
            {
                currentMorale = airshipSession.ShipMorale;
            }
        }

        if (backupCrew == 0)
        {
            currentCrew = airshipSession.ShipCrew;
        }
        else
        {
            ApplyBackCrewToCurrentCrew();
        }

        currentShieldIntegrity = airshipSession.ShipShield;
        // The shield is switched on whenever current capacity is positive, whatever the saved
        // shield value.
        SetUsingShield(currentAirship.PerformanceSystem.CurrentShieldCapacity > 0);
        CheckCrewPenalty();
    }

    /// <summary>
    /// Per-hour supply use: crew count times the per-crew constant, plus the ship's fuel
    /// consumption.
    /// </summary>
    public int GetSupplyConsumePerHour()
    {
        return currentCrew * SUPPLY_CONSUME_PER_CREW + currentAirship.PerformanceSystem.CurrentFuelConsumption;
    }

    public int SupplyPerCrate => SUPPLY_CRATE_ADDED;

    public void SetBlockRepairOnTravel(bool block)
    {
        IsMaterialRepair = block;
    }

    public void SetMaxPartIntegrity(int integrity)
    {
        maxPartIntegrity = integrity;
    }

    public PowerStates GetPowerState()
    {
        return shipPowerState;
    }

    public AmmoStates GetAmmoState()
    {
        return shipAmmoState;
    }

    public IntegrityStates GetIntegrityState()
    {
        return shipIntegrityState;
    }

    public ShieldStates GetShieldState()
    {
        return shieldState;
    }

    public CrewStates GetCrewState()
    {
        return shipCrewState;
    }

    public FuelStates GetFuelState()
    {
        return shipFuelState;
    }

    public MaterialStates GetMaterialState()
    {
        return shipMaterialState;
    }

    public MoraleStates GetMoraleState()
    {
        return shipMoraleState;
    }

    /// <summary>
    /// For these setters, a percent value is a fraction of capacity, and the int cast truncates it,
    /// so 0.5 of 301 gives 150. Nothing is clamped here; the per-frame updates clamp later.
    /// </summary>
    public void SetShield(float value, bool percent)
    {
        if (percent)
        {
            currentShieldIntegrity =
                (int)((float)currentAirship.PerformanceSystem.CurrentShieldCapacity * value);
        }
        else
        {
            currentShieldIntegrity = (int)value;
        }
    }

    public void SetAmmo(float value, bool percent)
    {
        if (percent)
        {
            currentAmmoResource =
                (int)((float)currentAirship.PerformanceSystem.GetTotalAmmoStorage() * value);
        }
        else
        {
            currentAmmoResource = (int)value;
        }
    }

    public void SetPower(float value, bool percent)
    {
        if (percent)
        {
            currentPowerResource =
                (int)((float)currentAirship.PerformanceSystem.GetTotalPowerStorage() * value);
        }
        else
        {
            currentPowerResource = (int)value;
        }
    }

    /// <summary>
    /// The percent form scales total crew capacity but the result is capped at current capacity.
    /// The fleet crew total and the crew penalties are refreshed right away.
    /// </summary>
    public void SetCrew(float value, bool percent = false)
    {
        if (percent)
        {
            currentCrew = (int)((float)currentAirship.PerformanceSystem.TotalCrewCapacity * value);
        }
        else
        {
            currentCrew = (int)value;
        }

        if (currentCrew > currentAirship.PerformanceSystem.CurrentCrewCapacity)
        {
            currentCrew = currentAirship.PerformanceSystem.CurrentCrewCapacity;
        }

        if (currentFleetResource != null)
            currentFleetResource.UpdateCurrentFleetCrewAmount();

        CheckCrewPenalty();
    }

    /// <summary>
    /// The percent form uses the capacity from the last CalculateMoraleCapacity. Values above
    /// capacity stay until UpdateMorale clamps them.
    /// </summary>
    public void SetMorale(float value, bool percent)
    {
        if (percent)
        {
            currentMorale = (int)((float)currentMoraleCapacity * value);
        }
        else
        {
            currentMorale = (int)value;
        }
    }

    /// <summary>
    /// Band tracking with hysteresis. The current band is left only once the value passes its edges
    /// by 0.02, and the new band is then picked from the exact 0.2-step edges. Example: in Moderate
    /// (0.4 to 0.6), 0.39 stays Moderate and 0.38 re-bands to Low; rising from Low, 0.41 stays and
    /// 0.42 gives Moderate. Depleted exits at 0.02, while VeryLow exits downward only at about 0.
    /// Returns true only when the band changes.
    /// </summary>
    private bool UpdatePercentageState(ref EAirshipPercentageState prevState, float currentPercentage)
    {
        var targetState = prevState;
        var shouldUpdate = false;
        // Reset on every call, so a false return always leaves the flag false.
        isPositiveMessageCache = false;
        switch (prevState)
        {
            case EAirshipPercentageState.None:
                shouldUpdate = true;
                break;
            case EAirshipPercentageState.Depleted:
                shouldUpdate = currentPercentage >= 0.02f;
                break;
            case EAirshipPercentageState.VeryLow:
                shouldUpdate = Mathf.Approximately(currentPercentage, 0) ||
                               currentPercentage >= 0.22f;
                break;
            case EAirshipPercentageState.Low:
                shouldUpdate = currentPercentage <= 0.18f || currentPercentage >= 0.42f;
                break;
            case EAirshipPercentageState.Moderate:
                shouldUpdate = currentPercentage <= 0.38f || currentPercentage >= 0.62f;
                break;
            case EAirshipPercentageState.High:
                shouldUpdate = currentPercentage <= 0.58f || currentPercentage >= 0.82f;
                break;
            case EAirshipPercentageState.VeryHigh:
                shouldUpdate = currentPercentage <= 0.78f;
                break;
        }

        if (shouldUpdate)
        {
            if (currentPercentage >= 0.8f)
            {
                targetState = EAirshipPercentageState.VeryHigh;
            }
            else if (currentPercentage >= 0.6f)
            {
                targetState = EAirshipPercentageState.High;
            }
            else if (currentPercentage >= 0.4f)
            {
                targetState = EAirshipPercentageState.Moderate;
            }
            else if (currentPercentage >= 0.2f)
            {
                targetState = EAirshipPercentageState.Low;
            }
            else if (currentPercentage >= 0.01f)
            {
                targetState = EAirshipPercentageState.VeryLow;
            }
            else
            {
                targetState = EAirshipPercentageState.Depleted;
            }
        }

        if (prevState != targetState)
        {
            isPositiveMessageCache = prevState < targetState;
            prevState = targetState;
            return true;
        }

        return false;
    }

    public int GetCurrentPower()
    {
        return currentPowerResource;
    }

    /// <summary>
    /// A fleet's shared ammo takes precedence over the ship's own pool.
    /// </summary>
    public int GetCurrentAmmo()
    {
        if (currentFleetResource != null)
            return currentFleetResource.CurrentFleetAmmo;
        return currentAmmoResource;
    }

    /// <summary>
    /// Clamping inside the getter keeps the count within current capacity even when capacity shrank
    /// since the last UpdateCrew.
    /// </summary>
    public int GetCurrentCrew()
    {
        if (currentCrew > currentAirship.PerformanceSystem.CurrentCrewCapacity)
            currentCrew = currentAirship.PerformanceSystem.CurrentCrewCapacity;
        return currentCrew;
    }

    public int GetSupplyCrateAmount()
    {
        return supplyCrateAmount;
    }

    /// <summary>
    /// These fleet getters return -1 when no FleetResource is attached.
    /// </summary>
    public int GetFleetFuel()
    {
        if (currentFleetResource != null)
        {
            return currentFleetResource.CurrentFleetFuel;
        }

        return -1;
    }

    public int GetFleetFuelCapacity()
    {
        if (currentFleetResource != null)
        {
            return currentFleetResource.CurrentFleetFuelCapacity;
        }

        return -1;
    }

    /// <summary>
    /// This method, ConsumeFuelCrate, IsFleetAmmoFull and ConsumeFleetAmmoCrate dereference the
    /// fleet without a check, so SetFleetResource must have been called first.
    /// </summary>
    public bool IsFleetFuelFull()
    {
        return currentFleetResource.FleetFuelFull();
    }

    public void ConsumeFuelCrate()
    {
        currentFleetResource.ConsumeFuelCrate(1);
    }

    public int GetFleetFuelCrateAmount()
    {
        if (currentFleetResource != null)
        {
            return currentFleetResource.FleetFuelCrateAmount;
        }

        return -1;
    }

    public int GetFleetAmmoCapacity()
    {
        if (currentFleetResource != null)
        {
            return currentFleetResource.CurrentFleetAmmoCapacity;
        }

        return -1;
    }

    public bool IsFleetAmmoFull()
    {
        return currentFleetResource.FleetAmmoFull();
    }

    public void ConsumeFleetAmmoCrate()
    {
        currentFleetResource.ConsumeAmmoCrate();
    }

    public int GetFleetAmmoCrateAmount()
    {
        if (currentFleetResource != null)
        {
            return currentFleetResource.FleetAmmoCrateAmount;
        }

        return -1;
    }

    public int GetFleetCrewCrateAmount()
    {
        if (currentFleetResource != null)
        {
            return currentFleetResource.FleetCrewCrateAmount;
        }

        return -1;
    }

    public int GetFleetMaterial()
    {
        if (currentFleetResource != null)
        {
            return currentFleetResource.CurrentFleetMaterial;
        }

        return -1;
    }

    public int GetFleetmaterialCapcacity()
    {
        if (currentFleetResource != null)
        {
            return currentFleetResource.CurrentFleetMaterialCapacity;
        }

        return -1;
    }

    public int GetFleetMaterialCrateAmount()
    {
        if (currentFleetResource != null)
        {
            return currentFleetResource.FleetMaterialCrateAmount;
        }

        return -1;
    }

    public int GetTotalFleetMaterialConsumption()
    {
        if (currentFleetResource != null)
        {
            return currentFleetResource.TotalFleetMaterialConsumption;
        }

        return -1;
    }

    public void ConsumeFleetMaterial(int amount)
    {
        if (currentFleetResource != null)
        {
            currentFleetResource.ConsumeMaterial(amount);
        }
    }

    public void ConsumeFleetMaterialCrate(int amount = 1)
    {
        if (currentFleetResource != null)
        {
            currentFleetResource.ConsumeMaterialCrate(amount);
        }
    }

    public int GetCurrentMorale()
    {
        return currentMorale;
    }

    public int GetCurrentMoraleCapacity()
    {
        return currentMoraleCapacity;
    }

    /// <summary>
    /// Compares against the capacity from the last CalculateMoraleCapacity.
    /// </summary>
    public bool ShipMoraleFull()
    {
        return this.currentMorale >= this.currentMoraleCapacity;
    }

    public bool IsFleetMaterialFull()
    {
        return currentFleetResource != null && currentFleetResource.FleetMaterialFull();
    }

    public int GetFleetMoraleCrateAmount()
    {
        if (currentFleetResource != null)
        {
            return currentFleetResource.FleetMoraleCrateAmount;
        }

        return -1;
    }

    public int GetCurrentActiveRepair()
    {
        return currentActiveRepair;
    }

    /// <summary>
    /// Subtracts from the accumulator, not the pool. The whole part reaches currentPowerResource on
    /// the next UpdatePower, after that frame's refill is added. For example, consuming 2.5 with no
    /// refill moves -2 and keeps -0.5.
    /// </summary>
    public void ConsumePower(float power)
    {
        powerRefill -= power;
    }

    /// <summary>
    /// Ammo changes go through the accumulator. UpdateFleetAmmo flushes it into the fleet stock, so
    /// without a fleet nothing drains it.
    /// </summary>
    public void RefillAmmo(int ammount)
    {
        ammoProduction += ammount;
    }

    public void ConsumeAmmo(float ammount)
    {
        // Usage is recorded, floored to an int, only while the game is in GamePlay or
        // Conversation.
        if (GameManager.inst != null)
        {
            var state = GameManager.inst.GetCurrentGameState();
            if (state == GAME_STATE.GamePlay || state == GAME_STATE.Conversation)
                GameManager.inst.AddAmmoUsedRecord(currentAirship,
                    Mathf.FloorToInt(ammount));
        }

        ammoProduction -= ammount;
    }

    /// <summary>
    /// With a fleet and a cost above current morale, morale drops to 0 and morale crates cover the
    /// shortfall. The crate count is the shortfall divided by the crate amount, capped by stock,
    /// plus one more if a remainder is left and a crate is available. Example: shortfall 250, 100
    /// per crate, 5 in stock gives 2 + 1 = 3 crates. Without a fleet, or when morale suffices, the
    /// cost is simply subtracted.
    /// </summary>
    public void ConsumeMorale(int amount)
    {
        if (amount > currentMorale && currentFleetResource != null)
        {
            var temp = amount - currentMorale;
            currentMorale = 0;
            if (temp > 0)
            {
                var crateRequired = Math.Min(temp / currentFleetResource.MoraleCrateAddAmount,
                    currentFleetResource.FleetMoraleCrateAmount);
                if (crateRequired * currentFleetResource.MoraleCrateAddAmount < temp &&
                    crateRequired + 1 <= currentFleetResource.FleetMoraleCrateAmount)
                    crateRequired += 1;

                for (int i = 0; i < crateRequired; i++)
                {
                    ConsumeFleetMoraleCrate();
                }

                // Each opened crate has already added its morale through AddMorale, so the cost
                // left over is taken from that, down to zero.
                currentMorale = Math.Max(currentMorale - temp, 0);
            }
        }
        else
        {
            currentMorale -= amount;
        }

        if (GameManager.inst != null)
        {
            var state = GameManager.inst.GetCurrentGameState();
            if (state == GAME_STATE.GamePlay || state == GAME_STATE.Conversation)
                GameManager.inst.AddMaterialUsedRecord(currentAirship,
                    Mathf.FloorToInt(amount));
        }
    }

    /// <summary>
    /// The result is capped at capacity. A negative amount is not floored here; UpdateMorale clamps
    /// at 0.
    /// </summary>
    public void AddMorale(int amount)
    {
        currentMorale += amount;
        if (currentMorale > currentMoraleCapacity)
        {
            currentMorale = currentMoraleCapacity;
        }
    }

    public void ConsumeFleetMoraleCrate(int amount = 1)
    {
        if (currentFleetResource == null)
            return;
        currentFleetResource.ConsumeMoraleCrate(amount);
    }

    /// <summary>
    /// Capped at total crew capacity rather than current capacity. UpdateCrew and GetCurrentCrew
    /// later cut it to current capacity.
    /// </summary>
    public void AddCrew(int ammount)
    {
        currentCrew += ammount;

        if (currentCrew > currentAirship.PerformanceSystem.TotalCrewCapacity)
            currentCrew = currentAirship.PerformanceSystem.TotalCrewCapacity;
        if (currentFleetResource != null)
            currentFleetResource.UpdateCurrentFleetCrewAmount();
        CheckCrewPenalty();
    }

    /// <summary>
    /// In battle, damage that is not boarding damage cannot remove protected crew. Example: 20
    /// crew, 8 protected, damage 15 gives 12 removable, so 8 remain and the flag passed to the
    /// floating text is true because crew is left and the damage was cut. Boarding damage ignores
    /// protection.
    /// </summary>
    public void RemoveCrew(int crewDamage, bool isBoardingDmg = false)
    {
        var origindDmg = crewDamage;
        var totalCrew = currentCrew;
        var currRemoveAble = totalCrew;

        if (SceneController.Inst.GetCurrentGameMode() == AbstractGameModeController.GameMode.BATTLE &&
            !isBoardingDmg)
        {
            currRemoveAble = totalCrew - currentAirship.PerformanceSystem.CurrentProtectedCrew;
        }

        currRemoveAble = Mathf.Max(0, currRemoveAble);
        crewDamage = Mathf.Min(crewDamage, currRemoveAble);
        currentCrew = totalCrew - crewDamage;

        var removable = currentCrew > 0 && crewDamage < origindDmg;
        FloatingTextManager.inst.DisplayCrewReduce(currentAirship,
            crewDamage,
            currentCrew, removable);

        if (currentFleetResource != null)
            currentFleetResource.UpdateCurrentFleetCrewAmount();
        CheckCrewPenalty();
    }

    /// <summary>
    /// Adds a truncated fraction of current capacity with no cap. UpdateCrew clamps the result on
    /// the next frame.
    /// </summary>
    public void RecoveryCrew(float rate)
    {
        var crewAmount = (int)(currentAirship.PerformanceSystem.CurrentCrewCapacity * rate);
        currentCrew += crewAmount;
        if (currentFleetResource != null)
            currentFleetResource.UpdateCurrentFleetCrewAmount();
        CheckCrewPenalty();
    }

    public bool IsFuelFull()
    {
        return currentFleetResource != null && currentFleetResource.FleetFuelFull();
    }

    /// <summary>
    /// These return the unflushed remainders, not the pools.
    /// </summary>
    public float GetUpdateFramePowerRefill()
    {
        return powerRefill;
    }

    public float GetUpdateFrameConsumeAmmo()
    {
        return ammoProduction;
    }

    /// <summary>
    /// Only positive damage counts. Integrity may go below zero here; UpdateShield clamps it to 0
    /// and switches to Depleted.
    /// </summary>
    public void ApplyDamageShield(int damage)
    {
        if (damage > 0)
        {
            currentShieldIntegrity -= damage;
            currentAirship.ShipEventSystem.onShieldHit?.Invoke();
        }
    }

    public float ReloadWeaponSpeedRatio()
    {
        return currentReloadSpeedRatio;
    }

    public float OfficerSkillReactivationRatio()
    {
        return currentSkillReactivationRatio;
    }

    /// <summary>
    /// Looked up lazily and cached. The lookup repeats on each call while it is still null.
    /// </summary>
    private void GetPortController()
    {
        if (portController == null)
        {
            portController = SceneController.Inst.GetGameController<PortController>();
        }
    }

    /// <summary>
    /// Adds refill times delta to the accumulator and moves whole units only when its magnitude is
    /// strictly above 1. Example: refill 5/s at dt 0.1 gives 0.5, then 1.0 (still held), then 1.5,
    /// which moves 1. The pool is then clamped to [0, current capacity].
    /// </summary>
    private void UpdatePower()
    {
        int powerMax = currentAirship.PerformanceSystem.CurrentPowerCapacity;

        powerRefill +=
            currentAirship.PerformanceSystem.GetCurrentPowerRefill() * currentDeltaTime;

        if (powerRefill < -1 || powerRefill > 1)
        {
            int pwr = (int)powerRefill;
            currentPowerResource += pwr;
            powerRefill -= pwr;
        }

        if (currentPowerResource > powerMax)
        {
            currentPowerResource = powerMax;
        }
        if (currentPowerResource < 0)
        {
            currentPowerResource = 0;
        }

        // The percentage is taken against total power storage, not current capacity, so Full,
        // which needs exactly 1.0, requires the pool to match total storage.
        float powerPercentage = (float)currentPowerResource /
                                (float)currentAirship.PerformanceSystem.GetTotalPowerStorage();

        if (currentAirship.PerformanceSystem.GetCurrentPowerRefill() > 0)
        {
            if (powerPercentage == 1.0f)
                shipPowerState = PowerStates.Full;
            else if (powerPercentage >= 0.5f)
                shipPowerState = PowerStates.Half;
            else if (powerPercentage >= 0.25f)
                shipPowerState = PowerStates.Quarter;
            else shipPowerState = PowerStates.Sufficient;
        }
        else if (currentPowerResource > 0)
        {
            shipPowerState = PowerStates.Reserve;
        }
        else
        {
            shipPowerState = PowerStates.Shortage;
        }

        // Floating text is queued only on a band change, with the direction taken from
        // isPositiveMessageCache.
        if (UpdatePercentageState(ref powerPercentageState, powerPercentage))
        {
            FloatingTextManager.inst.QueuePowerPercentageStateChanged(currentAirship,
                powerPercentageState, isPositiveMessageCache);
        }
    }

    /// <summary>
    /// On Shortage, groups are switched off from the end of the policy list. Refill is re-read
    /// after each one, so the loop stops once refill turns positive; if it never does, every group
    /// is cut. On Quarter, Half or Full, each group marked off is re-powered from the front while
    /// refill is positive. Sufficient and Reserve change nothing.
    /// </summary>
    private void UpdatePowerPolicy(PowerStates fromState, PowerStates toState)
    {
        if (toState == PowerStates.Shortage)
        {
            for (var i = currentPowerPolicyOrder.Count - 1; i >= 0; i--)
            {
                if (currentAirship.PerformanceSystem.GetCurrentPowerRefill() <= 0)
                    SetPowerByType(currentPowerPolicyOrder[i], false);
                else
                    break;
            }

            return;
        }

        if (toState is PowerStates.Quarter or PowerStates.Half or PowerStates.Full)
        {
            foreach (var powerType in currentPowerPolicyOrder)
            {
                //power refill when current is off and power value is refilled
                if (currentAirship.PerformanceSystem.GetCurrentPowerRefill() > 0 &&
                    !powerPolicyStatus[powerType])
                    SetPowerByType(powerType, true);
            }
        }
    }

    /// <summary>
    /// The status flag is stored for every type, including Utility, which has no part list here.
    /// </summary>
    private void SetPowerByType(PartTypes type, bool power)
    {
        switch (type)
        {
            case PartTypes.Command:
                SetPowerPartList(currentAirship.PartSystem.GetCommandParts().Cast<GenericPart>().ToList(),
                    power);
                break;
            case PartTypes.Engine:
                SetPowerPartList(currentAirship.PartSystem.GetEngineParts().Cast<GenericPart>().ToList(),
                    power);
                break;
            case PartTypes.Storage:
                SetPowerPartList(currentAirship.PartSystem.GetStorageParts().Cast<GenericPart>().ToList(),
                    power);
                break;
            case PartTypes.PowerPlant:
                SetPowerPartList(currentAirship.PartSystem.GetPowerPlantParts().Cast<GenericPart>().ToList(),
                    power);
                break;
            case PartTypes.Protection:
                SetPowerPartList(currentAirship.PartSystem.GetProtectionParts().Cast<GenericPart>().ToList(),
                    power);
                break;
            case PartTypes.Weapon:
                SetPowerPartList(currentAirship.PartSystem.GetWeaponParts().Cast<GenericPart>().ToList(),
                    power);
                break;
            case PartTypes.RiderBay:
                SetPowerPartList(currentAirship.PartSystem.GetRiderBayParts().Cast<GenericPart>().ToList(),
                    power);
                break;
        }

        powerPolicyStatus[type] = power;
    }

    /// <summary>
    /// The performance system is told only about parts whose flag really changes and that are not
    /// destroyed or rebooting. Those skipped parts still get the flag, and UpdateRepair adds them
    /// back to performance when a reboot completes while powered.
    /// </summary>
    private void SetPowerPartList(List<GenericPart> parts, bool power)
    {
        foreach (var generic in parts)
        {
            if (generic.IsPowered != power && !generic.IsDestroyedOrReboot())
            {
                generic.IsPowered = power;
                if (power)
                {
                    currentAirship.PerformanceSystem.UpdateShipPerformanceActivePart(generic);
                }
                else
                {
                    currentAirship.PerformanceSystem.UpdateShipPerformanceInactivePart(generic);
                }
            }
            else
            {
                generic.IsPowered = power;
            }
        }
    }


    /// <summary>
    /// Skipped when total ammo storage is 0. Otherwise the local pool is set to current ammo
    /// storage each frame, which also replaces values from SetAmmo or RefillAllAmmo.
    /// </summary>
    private void UpdateAmmo()
    {
        if (currentAirship.PerformanceSystem.GetTotalAmmoStorage() == 0)
        {
            return;
        }

        int ammoMax = currentAirship.PerformanceSystem.CurrentAmmoStorage;

        currentAmmoResource = ammoMax;
    }

    /// <summary>
    /// Skipped while the port's supply station popup is showing, and when the fleet has no ammo
    /// capacity.
    /// </summary>
    private void UpdateFleetAmmo()
    {
        GetPortController();
        if (portController != null && portController.SupplyStationPanel.IsPopupShowing)
        {
            return;
        }

        if (currentFleetResource.TotalFleetAmmoCapacity == 0)
        {
            return;
        }


        float ammoConsume = currentAirship.PerformanceSystem.GetCurrentAmmoGeneration() *
                            currentDeltaTime;

        // The reload penalty reduces only generated ammo. A 0.5 penalty halves it, while amounts
        // from RefillAmmo and ConsumeAmmo already in the accumulator are untouched.
        ammoProduction += ammoConsume - ammoConsume * reloadPenaltyRatio;

        if (ammoProduction < -1 || ammoProduction > 1)
        {
            int ammo = (int)ammoProduction;
            currentFleetResource.AddAmmo(ammo);
            ammoProduction -= ammo;
        }

        float ammoPercentage = (float)currentFleetResource.CurrentFleetAmmo /
                               (float)currentFleetResource.TotalFleetAmmoCapacity;

        // Below 5% gives Depleted, 5% to 25% gives Low, and anything above gives Full.
        if (ammoPercentage < 0.05f)
        {
            shipAmmoState = AmmoStates.Depleted;
        }
        else if (ammoPercentage <= 0.25f && ammoPercentage >= 0.05f)
        {
            shipAmmoState = AmmoStates.Low;
        }
        else
        {
            shipAmmoState = AmmoStates.Full;
        }

        if (UpdatePercentageState(ref ammoPercentageState, ammoPercentage))
        {
            FloatingTextManager.inst.QueueAmmoPercentageStateChanged(currentAirship,
                ammoPercentageState, isPositiveMessageCache);
        }
    }


    /// <summary>
    /// These only set the usage flag and recharge flag. State and collider changes happen in
    /// UpdateShield.
    /// </summary>
    public void TurnOffShield()
    {
        SetUsingShield(false);
    }

    public void TurnOnShield()
    {
        SetUsingShield(true);
    }

    /// <summary>
    /// With no total shield capacity, the collider is disabled, integrity is zeroed and the state
    /// is None on every frame.
    /// </summary>
    private void UpdateShield()
    {
        if (currentAirship.PerformanceSystem.GetTotalShieldCapacity() == 0)
        {
            if (currentAirship.PartSystem.shieldCollider != null &&
                currentAirship.PartSystem.shieldCollider.enabled)
            {
                currentAirship.PartSystem.shieldCollider.enabled = false;
                currentShieldReactivationTime = 0;
            }

            currentShieldIntegrity = 0;
            shieldState = ShieldStates.None;
            return;
        }

        // On entering Off, the state is set once and recharge and the collider are stopped.
        // Integrity is kept, so the shield resumes from its stored value, and
        // CheckAndApplyShieldState picks a state on the next powered frame.
        if (!powerPolicyStatus[PartTypes.Protection])
        {
            if (shieldState != ShieldStates.Off)
            {
                shieldState = ShieldStates.Off;
                currentShieldReactivationTime = 0;
                currentAirship.PerformanceSystem.SetRechargeShield(false);
                currentAirship.PartSystem.shieldCollider.enabled = false;
            }

            return;
        }

        int shieldMax = currentAirship.PerformanceSystem.CurrentShieldCapacity;
        if (shieldMax > 0)
        {
            if (shieldState != ShieldStates.Off || shieldState != ShieldStates.None)
            {
                // Refill runs only below max and while IsUsingShield is set. The accumulator only
                // grows here and is flushed once it passes 1.
                if (currentShieldIntegrity < shieldMax && IsUsingShield)
                {
                    refillShieldIntegrity +=
                        currentAirship.PerformanceSystem.CurrentShieldRecharge *
                        currentDeltaTime;

                    if (refillShieldIntegrity > 1)
                    {
                        int shd = (int)refillShieldIntegrity;
                        currentShieldIntegrity += shd;
                        refillShieldIntegrity -= shd;
                    }

                    currentAirship.PerformanceSystem.SetRechargeShield(true);
                }

                // At or above max, integrity is clamped and recharging is flagged off.
                if (currentShieldIntegrity >= shieldMax)
                {
                    currentShieldIntegrity = shieldMax;
                    if (currentAirship.PerformanceSystem.IsShieldRecharging)
                    {
                        currentAirship.PerformanceSystem.SetRechargeShield(false);
                    }
                }
                else if (currentShieldIntegrity <= 0)
                {
                    // Entering Depleted resets the reactivation timer and disables the collider.
                    // The collider returns only after the state climbs to Low or Full and the
                    // timer reaches SHIELD_REACTIVATION_TIME.
                    if (shieldState != ShieldStates.Depleted)
                    {
                        shieldState = ShieldStates.Depleted;
                        currentShieldReactivationTime = 0;
                        currentAirship.PartSystem.shieldCollider.enabled = false;
                    }

                    currentShieldIntegrity = 0;
                }
            }

            // CheckAndApplyShieldState leaves Low unchanged, so Low becomes Full only here at
            // exactly max. A shield at 30% stays Low until it is fully refilled.
            if (shieldState == ShieldStates.Low)
            {
                if (currentShieldIntegrity == shieldMax)
                {
                    shieldState = ShieldStates.Full;
                }
            }
            else
            {
                CheckAndApplyShieldState();
            }

            // The timer grows only while the collider is disabled in Full or Low. It is not reset
            // on enabling.
            if (!currentAirship.PartSystem.shieldCollider.enabled &&
                (shieldState == ShieldStates.Full || shieldState == ShieldStates.Low))
            {
                currentShieldReactivationTime += currentDeltaTime;
                if (currentShieldReactivationTime >= SHIELD_REACTIVATION_TIME)
                {
                    currentAirship.PartSystem.shieldCollider.enabled = true;
                }
            }
        }
        else if (shieldState != ShieldStates.Off)
        {
            currentShieldReactivationTime = 0;
            shieldState = ShieldStates.Off;
            currentShieldIntegrity = 0;
            currentAirship.PerformanceSystem.SetRechargeShield(false);
            currentAirship.PartSystem.shieldCollider.enabled = false;
        }

        if (currentShieldIntegrity > shieldMax)
        {
            currentShieldIntegrity = shieldMax;
        }
    }

    /// <summary>
    /// Depleted rises to Low only above 25%, and Full drops to Low at 25% or below. From None or
    /// Off the state is chosen fresh: exactly 100% gives Full, below 25% gives Depleted, and
    /// anything else gives Low. Coming from Off at 60% therefore gives Low.
    /// </summary>
    private void CheckAndApplyShieldState()
    {
        float shieldPercentage = (float)currentShieldIntegrity /
                                 (float)currentAirship.PerformanceSystem.CurrentShieldCapacity;

        switch (shieldState)
        {
            case ShieldStates.Depleted:
                if (shieldPercentage > 0.25f)
                {
                    shieldState = ShieldStates.Low;
                }

                return;
            case ShieldStates.Full:
                if (shieldPercentage <= 0.25f)
                {
                    shieldState = ShieldStates.Low;
                }

                return;
            case ShieldStates.Low:
                return;
            case ShieldStates.None:
            case ShieldStates.Off:
                break;
            default:
                return;
        }

        if (shieldPercentage == 1)
        {
            shieldState = ShieldStates.Full;
        }
        else if (shieldPercentage < 0.25f)
        {
            shieldState = ShieldStates.Depleted;
        }
        else
        {
            shieldState = ShieldStates.Low;
        }
    }

    /// <summary>
    /// Does nothing when integrity already meets total hit points or there are no repair teams.
    /// Material cost is 4 per team per second in battle and 1 otherwise, reduced by the repair
    /// penalty. Example: battle, 3 teams, dt 0.5 gives 6, and a 0.5 penalty gives 3.
    /// </summary>
    private void UpdateRepair()
    {
        int repairTeam = currentAirship.PerformanceSystem.CurrentRepairTeam;
        if (allPartIntegrity >= currentAirship.PerformanceSystem.GetTotalHitPoint() ||
            repairTeam == 0)
        {
            return;
        }

        currentGameMode = SceneController.Inst.GetCurrentGameMode();
        currentMatCost = currentGameMode == AbstractGameModeController.GameMode.BATTLE ? 4 : 1;
        var matCost = currentMatCost * repairTeam * currentDeltaTime;
        matCost -= matCost * repairPenaltyRatio;
        currentActiveRepair = 0;
        // Fleet material must be strictly above this frame's cost and repair must not be blocked.
        // GetFleetMaterial returns -1 without a fleet, so the check then fails and the repair rate
        // is asked for the no-material case.
        var isFleetMatEnought = currentAirship.ResourceSystem.GetFleetMaterial() > matCost;
        isFleetMatEnought = isFleetMatEnought && !IsMaterialRepair;
        var repairRate =
            currentAirship.PerformanceSystem.GetCurrentRepairRate(currentGameMode,
                isFleetMatEnought);

        if (isFleetMatEnought && repairRate > 0)
        {
            var consumeMat = 0;
            // Material is charged through its own accumulator, so only whole units are consumed
            // and most frames pass 0.
            repairCost += matCost;
            if (repairCost > 1)
            {
                int mat = (int)repairCost;
                consumeMat = mat;
                repairCost -= mat;
            }

            ConsumeFleetMaterial(consumeMat);
        }

        float repaired = repairRate * currentDeltaTime;
        int repairing = 0;
        // The repair penalty also reduces integrity points. Whole points are handed down the
        // repair policy order, and each part is filled to its final integrity before the next part
        // gets any.
        repairShipIntegrity += repaired - repaired * repairPenaltyRatio;

        if (repairShipIntegrity > 1)
        {
            int shp = (int)repairShipIntegrity;
            repairing = shp;
            repairShipIntegrity -= shp;
        }

        foreach (var partType in currentRepairPolicyOrder)
        {
            repairingParts.Clear();
            switch (partType)
            {
                case PartTypes.Command:
                    repairingParts.AddRange(currentAirship.PartSystem.GetCommandParts());
                    break;
                case PartTypes.Engine:
                    repairingParts.AddRange(currentAirship.PartSystem.GetEngineParts());
                    break;
                case PartTypes.Storage:
                    repairingParts.AddRange(currentAirship.PartSystem.GetStorageParts());
                    break;
                case PartTypes.PowerPlant:
                    repairingParts.AddRange(currentAirship.PartSystem.GetPowerPlantParts());
                    break;
                case PartTypes.Protection:
                    repairingParts.AddRange(currentAirship.PartSystem.GetProtectionParts());
                    break;
                case PartTypes.Weapon:
                    repairingParts.AddRange(currentAirship.PartSystem.GetWeaponParts());
                    break;
                case PartTypes.RiderBay:
                    repairingParts.AddRange(currentAirship.PartSystem.GetRiderBayParts());
                    break;
            }

            foreach (var part in repairingParts)
            {
                var lastState = part.State;
                RepairPart(ref repairing, part);
                // A reboot that ends in Damaged or Perfect fires the repaired event and re-adds a
                // powered part to performance, because SetPowerPartList skipped it while it was
                // rebooting. Damaged to Perfect only fires the event.
                if (lastState == PartStates.Rebooting &&
                    (part.State is PartStates.Damaged or PartStates.Perfect))
                {
                    currentAirship.ShipEventSystem.onPartRepaired?.Invoke(part);
                    if (part.IsPowered)
                        currentAirship.PerformanceSystem.UpdateShipPerformanceActivePart(part);
                }
                else if (lastState == PartStates.Damaged && part.State == PartStates.Perfect)
                {
                    currentAirship.ShipEventSystem.onPartRepaired?.Invoke(part);
                }

                if (repairing <= 0) break;
            }

            if (repairing <= 0) break;
        }

        // Estimates the teams in use. With no points left over, including frames where no whole
        // point was produced, all teams count. Otherwise the leftover points are divided by the
        // per-team rate. Example: rate 30 with 3 teams gives 10 per team, and 15 left over gives 3
        // - 1 = 2 active.
        if (repairing == 0)
        {
            currentActiveRepair = repairTeam;
        }
        else
        {
            var reachableRate = (float)repairRate / repairTeam;
            if (reachableRate > 0)
                currentActiveRepair = Math.Max(0, repairTeam - (int)(repairing / reachableRate));
            else
                currentActiveRepair = 0;
        }
        
    }

    /// <summary>
    /// Crew is clamped to [0, current capacity], but the percentage is taken against total
    /// capacity.
    /// </summary>
    private void UpdateCrew()
    {
        int crewMax = currentAirship.PerformanceSystem.CurrentCrewCapacity;

        if (currentCrew > crewMax)
        {
            currentCrew = crewMax;
        }
        else if (currentCrew < 0)
        {
            currentCrew = 0;
        }

        float crewPercentage = (float)currentCrew /
                               (float)currentAirship.PerformanceSystem.TotalCrewCapacity;

        if (crewPercentage <= 0.0f)
        {
            shipCrewState = CrewStates.NoCrew;
        }
        else if (crewPercentage <= 0.5f)
        {
            shipCrewState = CrewStates.Half;
        }
        else if (crewPercentage < 1f)
        {
            shipCrewState = CrewStates.NotFull;
        }
        else
        {
            shipCrewState = CrewStates.Full;
        }

        // scale between 50% reload speed to 100% reload speed upon 0 crew to full crew
        if (crewPercentage <= 0.5f)
        {
            // The ratio reaches 1 already at half crew. For example, 25% crew gives Lerp(0.5, 1,
            // 0.5) = 0.75.
            currentReloadSpeedRatio = Mathf.Lerp(0.5f, 1, crewPercentage / 0.5f);
        }
        else
        {
            currentReloadSpeedRatio = 1;
        }

        if (UpdatePercentageState(ref crewPercentageState, crewPercentage))
        {
            FloatingTextManager.inst.QueueCrewPercentageStateChanged(currentAirship,
                crewPercentageState, isPositiveMessageCache);
        }

        // Recomputes penalties each frame after clamping, so they follow capacity changes too.
        CheckCrewPenalty();
    }

    /// <summary>
    /// Works on a local copy of fleet fuel. Whole regenerated units go to the fleet through
    /// AddFuel, while the clamp and the percentage use the copy, measured against the ship's total
    /// fuel storage.
    /// </summary>
    private void UpdateFleetFuel()
    {
        GetPortController();
        if (portController != null && portController.SupplyStationPanel.IsPopupShowing)
        {
            return;
        }

        int fuelMax = currentAirship.PerformanceSystem.CurrentFuelStorage;
        int fuelReg = currentAirship.PerformanceSystem.CurrentFuelGeneration;
        int currentFuel = currentFleetResource.CurrentFleetFuel;

        fuelRegen += fuelReg * currentDeltaTime;

        if (fuelRegen < -1 || fuelRegen > 1)
        {
            int fuel = (int)fuelRegen;
            currentFuel += fuel;
            currentFleetResource.AddFuel(fuel);
            fuelRegen -= fuel;
        }

        if (currentFuel > fuelMax)
        {
            currentFuel = fuelMax;
        }
        else if (currentFuel < 0)
        {
            currentFuel = 0;
        }

        float fuelPercentage =
            (float)currentFuel / currentAirship.PerformanceSystem.TotalFuelStorage;

        if (fuelPercentage <= 0f)
        {
            shipFuelState = FuelStates.Depleted;
        }
        else if (fuelPercentage <= 0.2f && supplyCrateAmount == 0)
        {
            shipFuelState = FuelStates.Low;
        }
        else
        {
            shipFuelState = FuelStates.High;
        }

        if (UpdatePercentageState(ref supplyPercentageState, fuelPercentage))
        {
            FloatingTextManager.inst.QueueFuelPercentageStateChanged(currentAirship,
                supplyPercentageState, isPositiveMessageCache);
        }
    }

    /// <summary>
    /// Skipped while the supply station popup is showing. Whole regenerated units go to the fleet.
    /// Low applies only when the fleet has no material crates. No band message is queued for
    /// material.
    /// </summary>
    private void UpdateFleetMaterial()
    {
        GetPortController();
        if (portController != null && portController.SupplyStationPanel.IsPopupShowing)
        {
            return;
        }

        var matRegen = currentAirship.PerformanceSystem.CurrentMaterialGeneration;
        materialRegen += matRegen * currentDeltaTime;

        if (materialRegen < -1 || materialRegen > 1)
        {
            int material = (int)materialRegen;
            currentFleetResource.AddMaterial(material);
            materialRegen -= material;
        }

        float materialPercentage =
            (float)currentFleetResource.CurrentFleetMaterial /
            currentFleetResource.CurrentFleetMaterialCapacity;

        if (materialPercentage <= 0f)
        {
            shipMaterialState = MaterialStates.Depleted;
        }
        else if (materialPercentage <= 0.2f &&
                 currentFleetResource.FleetMaterialCrateAmount == 0)
        {
            shipMaterialState = MaterialStates.Low;
        }
        else
        {
            shipMaterialState = MaterialStates.High;
        }
    }

    /// <summary>
    /// Recomputed only when the crew count changes; a change in performance capacity or officer
    /// skills alone does not trigger it. Example: 10 crew at 50 each is 500, plus 100 ship capacity
    /// is 600, plus a flat bonus of 50 is 650, and a 10% bonus adds 65 to give 715. The max
    /// capacity uses current crew capacity in place of crew.
    /// </summary>
    private void CalculateMoraleCapacity()
    {
        if (currentCrew == this.lastCrew) return;

        this.lastCrew = currentCrew;
        currentMoraleCapacity = currentCrew * currentAirship.MORALE_PER_CREW;
        currentMaxMoraleCapacity = currentAirship.PerformanceSystem.CurrentCrewCapacity * currentAirship.MORALE_PER_CREW;

        // add ship crew capacity
        currentMoraleCapacity += currentAirship.PerformanceSystem.CurrentMoraleCapacity;
        // add officer skill bonus: amount
        currentMoraleCapacity += (int)currentAirship.OfficerSkillSystem.ShipMaximumMoraleAmount;
        // add officer skill bonus: percentage
        currentMoraleCapacity +=
            (int)(currentAirship.OfficerSkillSystem.ShipMaximumMoralePercent / 100f *
                  currentMoraleCapacity);

        // add ship crew capacity
        currentMaxMoraleCapacity += currentAirship.PerformanceSystem.CurrentMoraleCapacity;
        // add officer skill bonus: amount
        currentMaxMoraleCapacity += (int)currentAirship.OfficerSkillSystem.ShipMaximumMoraleAmount;
        // add officer skill bonus: percentage
        currentMaxMoraleCapacity +=
            (int)(currentAirship.OfficerSkillSystem.ShipMaximumMoralePercent / 100f *
                  currentMaxMoraleCapacity);
        
        // Fires after every recompute, whether or not the numbers changed.
        currentAirship.ShipEventSystem.onCurrentMoraleCapacityChanged?.Invoke();
    }

    public int GetCurrentMaxMoraleCapacity()
    {
        return currentMaxMoraleCapacity;
    }

    /// <summary>
    /// Regeneration needs a SceneController for the game mode; without one, only capacity, clamping
    /// and states update.
    /// </summary>
    private void UpdateMorale()
    {
        CalculateMoraleCapacity();

        if (SceneController.Inst != null)
        {
            moraleRegen +=
                currentAirship.PerformanceSystem.GetCurrentMoralePerSec(SceneController.Inst
                    .GetCurrentGameMode()) * currentDeltaTime;
        }

        if (moraleRegen < -1 || moraleRegen > 1)
        {
            int morale = (int)moraleRegen;
            currentMorale += morale;
            moraleRegen -= morale;
        }

        if (currentMorale > currentMoraleCapacity)
        {
            currentMorale = currentMoraleCapacity;
        }
        else if (currentMorale < 0)
        {
            currentMorale = 0;
        }

        float moralePercentage = (float)currentMorale / (float)currentMoraleCapacity;

        // Up to 0 gives Depleted, up to 10% Low, up to 25% Quarter, up to 50% Half, and anything
        // above High. The setter also updates the skill reactivation ratio.
        if (moralePercentage <= 0f)
        {
            shipMoraleState = MoraleStates.Depleted;
        }
        else if (moralePercentage <= 0.1f)
        {
            shipMoraleState = MoraleStates.Low;
        }
        else if (moralePercentage <= 0.25f)
        {
            shipMoraleState = MoraleStates.Quarter;
        }
        else if (moralePercentage <= 0.5f)
        {
            shipMoraleState = MoraleStates.Half;
        }
        else
        {
            shipMoraleState = MoraleStates.High;
        }

        if (UpdatePercentageState(ref moralePercentageState, moralePercentage))
        {
            FloatingTextManager.inst.QueueMoralePercentageStateChanged(currentAirship,
                moralePercentageState, isPositiveMessageCache);
        }
    }

    /// <summary>
    /// Gives the part the smaller of its missing integrity and the remaining budget, and reduces
    /// the budget by ref. Example: need 30 with budget 20 gives the part 20 and leaves 0.
    /// </summary>
    private void RepairPart(ref int currentRepairIntegrity, GenericPart part)
    {
        int dif = part.FinalIntegrity - part.CurrentIntegrity; // amount of integrity it needs
        if (dif > 0)
        {
            if (dif > currentRepairIntegrity)
            {
                part.RepairPart(currentRepairIntegrity);
                currentRepairIntegrity = 0;
            }
            else
            {
                part.RepairPart(dif);
                currentRepairIntegrity = currentRepairIntegrity - dif;
            }
        }
    }

    /// <summary>
    /// Up to 10% crew sets all three penalties to 0.5. Up to 30% sets reload and thrust. Up to 50%
    /// sets reload only, and above that there are none. Reload affects fleet ammo generation,
    /// repair affects material cost and repair points, and thrust is public for other readers.
    /// </summary>
    private void CheckCrewPenalty()
    {
        float crewPercentage = (float)currentCrew /
                               (float)currentAirship.PerformanceSystem.TotalCrewCapacity;

        if (crewPercentage <= 0.1f)
        {
            reloadPenaltyRatio = 0.5f;
            forwardThrustPenaltyRatio = 0.5f;
            repairPenaltyRatio = 0.5f;
        }
        else if (crewPercentage <= 0.3f)
        {
            reloadPenaltyRatio = 0.5f;
            forwardThrustPenaltyRatio = 0.5f;
            repairPenaltyRatio = 0f;
        }
        else if (crewPercentage <= 0.5f)
        {
            reloadPenaltyRatio = 0.5f;
            forwardThrustPenaltyRatio = 0f;
            repairPenaltyRatio = 0f;
        }
        else
        {
            reloadPenaltyRatio = 0f;
            forwardThrustPenaltyRatio = 0f;
            repairPenaltyRatio = 0f;
        }
    }

    /// <summary>
    /// On the next UpdateAmmo this is replaced by current storage, unless total storage is 0.
    /// </summary>
    public void RefillAllAmmo()
    {
        currentAmmoResource = 200000000;
    }

    /// <summary>
    /// Stores the caller's list reference, so later edits to that list change the policy. Reset
    /// points back at the default list.
    /// </summary>
    public void SetPowerPolicyOrder(List<PartTypes> powerPolicyOrder)
    {
        currentPowerPolicyOrder = powerPolicyOrder;
    }

    public void ResetPowerPolicyOrder()
    {
        currentPowerPolicyOrder = defaultPowerPolicyOrder;
    }

    public int AllPartIntegrity => allPartIntegrity;
    public int MaxPartIntegrity => maxPartIntegrity;
    public int CurrentShieldIntegrity => currentShieldIntegrity;
    public FleetResource FleetResource => currentFleetResource;

    private int backupCrew = 0;

    /// <summary>
    /// Keeps the crew count in memory and writes it into the ship detail, marking it changed. A
    /// backup of 0 reads as no backup in ApplyBackCrewToCurrentCrew and SetAllResourceSaveData.
    /// </summary>
    public void BackShipCrewAmount()
    {
        backupCrew = currentCrew;
        var data = PlayerManager.Inst.Airship.GetPlayerFleetShipDetailDataByID(currentAirship.GetShipDetailID());
        data.Crew = backupCrew;
        PlayerManager.Inst.Airship
            .PlayerShipDetail.SetShipDetailAndSetDataChanged(currentAirship.GetShipDetailID(), data);
    }

    public void ApplyBackCrewToCurrentCrew()
    {
        if (backupCrew != 0)
        {
            SetCrew(backupCrew, false);
            backupCrew = 0;
        }
    }

    /// <summary>
    /// SetCrew changes the crew count, so the next UpdateMorale recomputes capacity and clamps this
    /// large morale value to it.
    /// </summary>
    public void ForceMaxCurrentCrew()
    {
        SetCrew(currentAirship.PerformanceSystem.CurrentCrewCapacity, false);
        SetMorale(2000000000, false);
    }

    /// <summary>
    /// Stores the list reference, not a copy; ResetToDefaultRepairPolicy restores the default list.
    /// </summary>
    public void OverrideRepairPolicy(List<PartTypes> overrideList)
    {
        currentRepairPolicyOrder = overrideList;
    }

    public void ResetToDefaultRepairPolicy()
    {
        currentRepairPolicyOrder = repairPolicyOrder;
    }

    /// <summary>
    /// repairCost is the material accumulator for UpdateRepair. currentMatCost and currentGameMode
    /// hold that method's last values.
    /// </summary>
    private float repairCost = 0;
    private int repairRate = 0;
    private int currentMatCost = 0;
    private AbstractGameModeController.GameMode currentGameMode;
    private float reloadPenaltyRatio = 0;
    public float forwardThrustPenaltyRatio = 0; // speed is reduced by a certain percentage
    private float repairPenaltyRatio = 0;

    /// <summary>
    /// The flag gates shield refill. The recharge flag is pushed to the performance system only
    /// when that system exists.
    /// </summary>
    public void SetUsingShield(bool enable)
    {
        IsUsingShield = enable;
        if (currentAirship.PerformanceSystem != null) currentAirship.PerformanceSystem.SetRechargeShield(enable);
    }
}
