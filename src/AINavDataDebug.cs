/*
 * Holds live AI navigation, speed, battle, weapon and fuel values for one airship as public
 * fields, so they can be read and edited in the Unity inspector. Header attributes group the
 * fields into sections there. Apart from the two setters below, the class has no behaviour of its
 * own; the values are written from outside. The two serializable structs pair an object with its
 * data so that lists of these pairs display as expandable entries in the inspector.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Serialization;

/// <summary>
/// Initialize must be called before anything relies on the two private references, because they
/// start as null.
/// </summary>
public class AINavDataDebug : MonoBehaviour
{
    /// <summary>
    /// Only Initialize assigns these fields, and nothing in this class reads them afterwards.
    /// </summary>
    AirshipAINavData navData;
    Airship airship;

    public WorldCoords shipCoord;
    public WorldCoords targetTravelCoord;
    public WorldCoords originCoord;

    /// <summary>
    /// Unity does not serialize TimeSpan, so this field holds a value at runtime but does not
    /// appear in the inspector.
    /// </summary>
    public TimeSpan ETA;
    public int AllyShipCount;

    [Header("Travel data")] 
    public float StopDis;
    public bool isPauseVoyage;
    public bool isInCinematicSequence;
    public bool IsTutorialEncounterEnded;
    public bool HasDest;

    [Header("Avoiding data")]
    public bool battleHandleShipOrient;
    public bool battleMoveFreeDir;

    [Header("Sensors data")]
    public float shipCheckDis;

    [Header("Speed data")]
    public float currentPropulsion;
    public float currentManeuverPropulsion;
    public float currentAcceleration;
    public float currentPortStarboardSpeed;
    public float currentForwardRatio;
    public float speedKPH;
    public float speedMPH;
    public float OldForwardSpeed;
    public float FleetLimitMaxAccel;
    public float maxTurnRateRPS;
    public float FrontMaxDis;
    public float SideMaxDis;
    public float DiagonalMaxDis;
    public float ForwardSpeedFactor;
    public float SideSpeedFactor;
    public float RawFrontMaxDis;
    public float RawSideMaxDis;

    [Header("Cruising data")]
    public float currentAccelerateFactor;
    public float totalBonusAccelerate;

    public float tempAccelerateFactorDict;

    public float bonusPerSec;

    [Header("Battle data")]
    public OrientationTypes CurrentFocusOrientation;
    public float focusFirePowerPercent;
    [Header("Weapon data")]
    public List<DebugWeaponSectionPotencyPair> weapons = new List<DebugWeaponSectionPotencyPair>();
    /// <summary>
    /// Each of these per-section arrays is created with exactly four slots, so index 4 or above
    /// throws IndexOutOfRangeException.
    /// </summary>
    public float[] CurrentSectionPotency = new float[4];

    public float[] FinalSectionPotency = new float[4];
    public float MaxDis;
    public float MinDis;
    public float OptimalDis;
    public float BoardingDis;
    public float SupposedDis;
    public float rawDis;
    public float DisFromEngagedHostile;
    public float CurrentDis;
    public float CurrentUsingSectionPotency;

    [Header("Fuel matters")]
    public float FleetCruisingCost;
    public float CurrentFuel;
    public float CurrentFleetFuelInContainer;
    public float TotalFuelCostFromTravelTime;
    public float FuelDistanceCoverage;
    public float[] currentSectionDisCovered = new float[4];
    public float TargetTravelDistance;
    public float RemainingDistance;
    public float TraveledDistance;
    public float SupposedETA;
    public float FleetMaxSpeed;
    public float TestFuelCoverageInKPH;
    public float MeterPerSec;

    public float AvailableCostInTank;
    public float TraveledTimeSec;

    public float realPotentialCruisingSpeed;

    public bool IsInShootingRange;
    public bool KeptOrigin;

    public bool TriggeredCountTravelTime;

    [SerializeField]
    public List<DebugNavDataDetectDictPair> debugDetectDict = new List<DebugNavDataDetectDictPair>();

    public void Initialize(AirshipAINavData data, Airship _airship)
    {
        navData = data;
        airship = _airship;
    }

    /// <summary>
    /// Only TraveledTimeSec is zeroed here; every other travel value, such as TraveledDistance,
    /// keeps its current value.
    /// </summary>
    public void ResetTraveledTime() {
        TraveledTimeSec = 0;
    }
}

/// <summary>
/// Pairs a detected GameObject with its FoundObstacle record so the debugDetectDict list can show
/// them side by side.
/// </summary>
[Serializable]
public struct DebugNavDataDetectDictPair
{
    public GameObject Obj;
    public FoundObstacle Data;

    public DebugNavDataDetectDictPair(GameObject _obj, FoundObstacle _data)
    {
        Obj = _obj;
        Data = _data;
    }
}

/// <summary>
/// One row of the weapons list: a weapon part, the orientation it is counted under, its potency and
/// an integer range.
/// </summary>
[Serializable]
public struct DebugWeaponSectionPotencyPair
{
    public WeaponPart Part;
    public OrientationTypes Type;
    public float Potency;
    public int Range;

    public DebugWeaponSectionPotencyPair(WeaponPart pt, OrientationTypes _type, float potency, int range)
    {
        Part = pt;
        Type = _type;
        Potency = potency;
        Range = range;
    }
}
