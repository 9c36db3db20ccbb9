/*
 * Keeps one airship's obstacle-avoidance state and turns it into navigation decisions. Sensor
 * flags, a dictionary of detected obstacles keyed by GameObject, and six candidate free directions
 * are filled by other code. AddObjectToDetectDict asks for a new heading, SetFreeDirPairEntry
 * stores candidates, SelectTheMostSuitableFreeDir picks one, and Reset wipes it all and settles
 * back into normal routine. Each frame, Update refreshes cruising debug texts for the player
 * fleet, runs the flagship's wait-for-fleet countdown and, while the ship is off its normal
 * routine, a timer that forces Reset. Sensor reach is derived from speed, turn rate and ship size.
 */
using System.Collections.Generic;
using UnityEngine;


public partial class AirshipAINavData : MonoBehaviour
{
    [field: SerializeField] public OrientationTypes CurrentFocusOrientation { get; private set; }

    /// <summary>
    /// Side on which an object came too close. TriggerObjectTooCloseToAirshipSide sets it, and
    /// Initialize, Reset and DisableTooCloseToAirshipBOol put it back to Bow.
    /// </summary>
    [field: SerializeField] public AvoidingOrientationType currentcloseObjSide { get; private set; }
    /// <summary>
    /// Chosen avoidance heading. Vector3.zero means none is chosen, which FreeDirIsNull and
    /// CheckBackToNormalRoutine both rely on.
    /// </summary>
    [field: SerializeField] public Vector3 currentFreeDir { get; private set; }


    [field: SerializeField] public Vector3 CurrentDestinationOnAvoiding { get; private set; }

    public Faction ShipFaction { get; private set; }

    /// <summary>
    /// Raised by Update's flagship countdown after allies stayed unready for limitWaitCruisingTime
    /// seconds; lowered when this ship stops being ready or the drive activates.
    /// </summary>
    [field: SerializeField] public bool NeedToStopAndWaitForFleet { get; private set; }

    [field: SerializeField] public bool DisableSensors { get; private set; }

    [field: SerializeField] public bool IsGoingOnAvoidingPath { get; private set; }
    /// <summary>
    /// Request for a fresh free direction, raised by ToggleNeedNewFreeDir, SetNeedToBackUp(true)
    /// and the player branch of the hard reset timer.
    /// </summary>
    [field: SerializeField] public bool IsNeedNewFreeDir { get; private set; }

    [field: SerializeField] public bool AllSensorsBoolClear { get; private set; }

    [field: SerializeField] public bool IsAvoidingProjectile { get; private set; }

    [field: SerializeField] public bool DebugIsTooCloseToTarget { get; private set; }
    [field: SerializeField] public bool CantFindFreeDir { get; private set; }
    [field: SerializeField] public bool StopTravelIsReached { get; private set; }
    [field: SerializeField] public bool isFindingFreeDirFromProjectile { get; private set; }
    [field:SerializeField] public bool IsPlayer { get; private set; }
    [field:SerializeField] public bool IsEscort { get; private set; }

    [field: SerializeField] public bool IsInBattle { get; private set; }

    [field: SerializeField] public bool IsBackToNormalRoutine { get; private set; }
    [field: SerializeField] public bool IsFlagShip { get; private set; }

    [field: SerializeField] public bool NeedForceBackUp { get; private set; }

    [field: SerializeField] public bool NeedForceForward { get; private set; }

    [field: SerializeField] public bool NeedToGetAway { get; private set; }


    [field: SerializeField] public bool IsEnvironmentAirship { get; private set; }

    /// <summary>
    /// Divisor that scales speed times half ship length down to a small sensor-range term; see
    /// GetForwardSpeedFactor.
    /// </summary>
    float speedAvoidanceWeight = 30000;

    [Header("Decision Direction Angles")]
    public int currentFreeDirAngle;
    public bool currentFreeDirIsRight;

    /// <summary>
    /// Seconds spent off normal routine since the last timer trigger; CheckHardResetTimer and Reset
    /// set it back to 0.
    /// </summary>
    [SerializeField] float hardResetCounter;
    /// <summary>
    /// Timer triggers counted for the player ship only: counts 0 to 3 each just request a new free
    /// direction, so the fifth trigger in a row runs a full Reset.
    /// </summary>
    [SerializeField] int resetCount;

    [Header("Cruising check")]
    public bool IsReadyToCruise;

    [field: SerializeField] public AirshipColliderContainer colliderContainer { get; private set; }

    [Header("Battle-Only_Data")]
    float CalculatedDisFromHostile;
    public float DisFromEngagedHostile;
    public bool EnemyIsAtRight = false;
    public bool EnemyInFront = false;
    public bool IsReachingBattleBorder = false;

    [Header("Cruising check > This is for flagship only")]
    float limitWaitCruisingTime = 20f;
    float waitCruisingTime;
    /// <summary>
    /// True once an ally was seen unready or left behind; it is cleared only together with
    /// NeedToStopAndWaitForFleet in Update's not-ready branch.
    /// </summary>
    [SerializeField] bool startCountWaiting;


    [Header("Bool sensors")]
    public bool FrontDetected;
    public bool BackDetected;
    [Header("Port sensors")]
    public bool Front_PortDetected;
    public bool PortDetected;
    public bool Back_PortDetected;
    [Header("Starboard sensors")]
    public bool StarboardDetected;
    public bool Front_StarboardDetected;
    public bool Back_StarboardDetected;
    [Header("Contact checks")]
    public bool NoContact;
    public bool IsFrontInContact;
    public bool IsBackInContact;
    [SerializeField] bool IsFreeDirPairReset;
    /// <summary>
    /// Cached result of CheckDictClear; CheckBackToNormalRoutine reads this value rather than
    /// recounting the dictionary.
    /// </summary>
    [SerializeField] bool AllSensorsInDictClear;
    [Header("Check finishes")]
    public bool FinishedRotating;
    public bool FinishedLeadRotating;

    public bool DebugCheckInContactAndRotating;
    /// <summary>
    /// Obstacles currently being avoided. Entries leave through RemoveFromDict,
    /// ClearObjectFromDictViaSide, CheckRemoveObjectOnOutOfRange or Reset.
    /// </summary>
    Dictionary<GameObject, FoundObstacle> DetectedObjectDict = new Dictionary<GameObject, FoundObstacle>();
    public Vector3 previousBlockedPos;

    /// <summary>
    /// A free direction found by the sensors: its angle from straight ahead, where it points and
    /// on which side.
    /// </summary>
    [System.Serializable]
    public struct FreeDirPair
    {
        public int Degree;
        public Vector3 Direction;
        public bool IsRight;
    }
    /// <summary>
    /// Six candidate headings. SelectTheMostSuitableFreeDir scans them in index order, so a lower
    /// index has higher priority. ResetFreeDirPair marks every slot empty with Degree -1.
    /// </summary>
    [SerializeField] FreeDirPair[] FreeDirPairs = new FreeDirPair[6];

    [Header("Debug Offsets")]
    [SerializeField] Vector3 debugNormalRoutineOffset;
    [SerializeField] Vector3 debugReadyToCruiseOffset;
    [SerializeField] Vector3 debugLeftBehindOffset;
    [SerializeField] Vector3 debugWaitingForEscortsOffset;
    [SerializeField] Vector3 debugInterruptedOffset;

    [Header("Front Info")]
    [SerializeField] float ForwardSpeed;
    [SerializeField] float ForwardSpeedFactor;
    [SerializeField] float ForwardMaxDis;
    [SerializeField] Vector3 ForwardBoxSize;
    [Header("Port Info")]
    [SerializeField] float sideSpeed;
    [SerializeField] float sideSpeedFactor;
    [SerializeField] float sideMaxDis;
    [SerializeField] Vector3 sideBoxSize;
    [Header("FrontPort Info")]
    [SerializeField] float diagonalSpeed;
    [SerializeField] float diagonalSpeedFactor;
    [SerializeField] float diagonalMaxDis;
    [SerializeField] float frontDiagonalMaxDis;
    [SerializeField] Airship airship;

    [Header("Cruising in-game debug text")]
    StatusEffectFloatingText debugNormalRoutine;
    StatusEffectFloatingText debugReadyToCruise;
    StatusEffectFloatingText debugLeftBehind;
    StatusEffectFloatingText debugWaitingForEscorts;
    StatusEffectFloatingText debugInterrupted;
    TravelController travelController;

    /// <summary>
    /// Reused buffer so keys are removed only after enumerating DetectedObjectDict, since changing
    /// a Dictionary during foreach throws.
    /// </summary>
    private List<GameObject> markToRemoveList = new List<GameObject>();


    #region Raycast Hits
    /// <summary>
    /// Fixed-size hit buffers per sensor; the front buffer is the largest at 20 entries.
    /// </summary>
    public RaycastHit[] objHits = new RaycastHit[10];
    public RaycastHit[] frontHits = new RaycastHit[20];
    public RaycastHit[] frontPortHits = new RaycastHit[5];
    public RaycastHit[] frontStarboardHits = new RaycastHit[5];
    public RaycastHit[] backPortHits = new RaycastHit[5];
    public RaycastHit[] backStarboardHits = new RaycastHit[5];
    public RaycastHit[] backHits = new RaycastHit[5];
    public RaycastHit[] portHits = new RaycastHit[5];
    public RaycastHit[] starboardHits = new RaycastHit[5];
    #endregion

    /// <summary>
    /// Second reused removal buffer, used by CheckRemoveObjectOnOutOfRange for the same
    /// enumerate-then-remove reason.
    /// </summary>
    List<GameObject> objToRemove = new List<GameObject>();

    /// <summary>
    /// Binds the airship and zeroes the cached sensor sizes and speeds. It clears the avoidance
    /// flags but leaves DetectedObjectDict and FreeDirPairs untouched. The other methods
    /// dereference airship, so this must run before them.
    /// </summary>
    public void Initialize(Airship _airship)
    {
        airship        = _airship;
        ForwardSpeed   = 0;
        sideSpeed      = 0;
        ForwardSpeedFactor    = 0;
        sideSpeedFactor       = 0;
        ForwardMaxDis  = 0;
        sideMaxDis     = 0;
        ForwardBoxSize = Vector3.zero;
        sideBoxSize     = Vector3.zero;

        IsNeedNewFreeDir      = false;
        IsGoingOnAvoidingPath = false;
        NeedToGetAway         =  false;
        currentcloseObjSide   = AvoidingOrientationType.Bow;

        // Without a parent, IsEnvironmentAirship keeps whatever value it already had.
        if(transform.parent != null)
        {
            IsEnvironmentAirship = transform.parent.GetComponent<EnvironmentalAirship>() != null;
        }
    }

    /// <summary>
    /// Destroys the debug texts. The fields then compare equal to null under Unity's object
    /// equality, so the Display methods build new ones on their next call.
    /// </summary>
    public void DestroyAllFloatingDebugs()
    {
        if(debugLeftBehind)
        {
            Destroy(debugLeftBehind.gameObject);
        }

        if(debugNormalRoutine)
        {
            Destroy(debugNormalRoutine.gameObject);
        }

        if(debugReadyToCruise)
        {
            Destroy(debugReadyToCruise.gameObject);
        }

        if(debugWaitingForEscorts)
        {
            Destroy(debugWaitingForEscorts.gameObject);
        }
        if(debugInterrupted)
        {
            Destroy(debugInterrupted.gameObject);
        }
    }

    /// <summary>
    /// Builds the text once through FloatingTextManager and shifts it by its offset, then only
    /// rewrites the text on later calls. It is green when on normal routine and red otherwise, and
    /// it is reactivated if DisableAllDebug hid it.
    /// </summary>
    public void DisplayNormalRoutineFloatingDebug()
    {
        if(airship == null) return;
        
        if(debugNormalRoutine == null)
        {
            debugNormalRoutine = FloatingTextManager.inst.DisplayDebugStatusEffect(airship, StatusEffectFloatingText.TextType.ScrollDown, $"Is normal routine: {IsBackToNormalRoutine}", null, -1);
            debugNormalRoutine.AddOnCurrentOffset(debugNormalRoutineOffset);
        }
        else
        {
            debugNormalRoutine.DebugOverrideText($"Is normal routine: {IsBackToNormalRoutine}");
        }
        
        // Checked again so that a null result from the create call only skips coloring and
        // activation.
        if(debugNormalRoutine)
        {
            debugNormalRoutine.OverrideTextColor(IsBackToNormalRoutine ? Color.green : Color.red);
            if(!debugNormalRoutine.gameObject.activeInHierarchy) debugNormalRoutine.gameObject.SetActive(true);
        }
    }

    public void DisplayReadyToCruiseFloatingDebug(string msg)
    {
        // This is the only Display method that checks the console cruising flag itself; the others
        // depend on Update having checked it.
        if(!DebugConsoleManager.Inst.CruisingDebug) return;

        if(debugReadyToCruise == null)
        {
            debugReadyToCruise = FloatingTextManager.inst.DisplayDebugStatusEffect(airship, StatusEffectFloatingText.TextType.ScrollDown, $"Is ready to cruise: {IsReadyToCruise} | msg: {msg}", null, -1);
            debugReadyToCruise.AddOnCurrentOffset(debugReadyToCruiseOffset);
        }
        else
        {
            debugReadyToCruise.DebugOverrideText($"Is ready to cruise: {IsReadyToCruise} | msg: {msg}");
        }
        
        if(debugReadyToCruise)
        {
            debugReadyToCruise.OverrideTextColor(IsReadyToCruise ? Color.green : Color.red);
            if(!debugReadyToCruise.gameObject.activeInHierarchy) debugReadyToCruise.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Colors are reversed from the other texts: red means this escort has fallen behind.
    /// </summary>
    public void DisplayLeftBehindFloatingDebug()
    {
        if(debugLeftBehind == null)
        {
            debugLeftBehind = FloatingTextManager.inst.DisplayDebugStatusEffect(airship, StatusEffectFloatingText.TextType.ScrollDown, $"Is left behind: {airship.StateController.IsShipHasLeftBehind}", null, -1);
            debugLeftBehind.AddOnCurrentOffset(debugLeftBehindOffset);
        }
        else
        {
            debugLeftBehind.DebugOverrideText($"Is left behind: {airship.StateController.IsShipHasLeftBehind}");
        }

        if(debugLeftBehind)
        {
            debugLeftBehind.OverrideTextColor(airship.StateController.IsShipHasLeftBehind ? Color.red : Color.green);
            if(!debugLeftBehind.gameObject.activeInHierarchy) debugLeftBehind.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Counts the player flagship's escorts that are not ready, are left behind or are off normal
    /// routine. For example, with three escorts and one left behind, the text reads 1 and turns
    /// red.
    /// </summary>
    public void DisplayWaitingForEscortFloatingDebug()
    {
        bool isNull = debugWaitingForEscorts == null;

        int notReadyAmount = 0;
        // Counting happens only for a ready player flagship with escorts; in any other case the
        // count stays 0 and the text is green.
        if(IsReadyToCruise && IsPlayer && IsFlagShip && PlayerManager.Inst.Airship.GetEscortShipsPointer().Count > 0)
        {
            foreach(AirshipPointer ship in PlayerManager.Inst.Airship.GetEscortShipsPointer())
            {
                Airship escort = ship.GetShip();
                // Escorts whose pointer resolves to no ship are skipped and not counted as
                // unready.
                if(escort == null) continue;

                if(!escort.navData.IsReadyToCruise || escort.StateController.IsShipHasLeftBehind || !escort.navData.IsBackToNormalRoutine)
                {
                    notReadyAmount++;
                }
            }
        }

        if(isNull)
        {
            debugWaitingForEscorts = FloatingTextManager.inst.DisplayDebugStatusEffect(airship, StatusEffectFloatingText.TextType.ScrollDown, $"Is waiting for escorts escorts {PlayerManager.Inst.Airship.GetEscortShipsPointer().Count} not ready to cruise amount: {notReadyAmount}", null, -1);
            debugWaitingForEscorts.AddOnCurrentOffset(debugWaitingForEscortsOffset);
        }
        else
        {
            debugWaitingForEscorts.DebugOverrideText($"Is waiting for escorts escorts {PlayerManager.Inst.Airship.GetEscortShipsPointer().Count} not ready to cruise amount: {notReadyAmount}");
        }

        if(debugWaitingForEscorts)
        {
            debugWaitingForEscorts.OverrideTextColor(notReadyAmount > 0 ? Color.red : Color.green);
            if(!debugWaitingForEscorts.gameObject.activeInHierarchy) debugWaitingForEscorts.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Shows the player airship's global cruising interrupt state, whichever ship this component
    /// belongs to.
    /// </summary>
    public void DisplayCruisingInterrupt()
    {
        if(debugInterrupted == null)
        {
            debugInterrupted = FloatingTextManager.inst.DisplayDebugStatusEffect(airship, StatusEffectFloatingText.TextType.ScrollDown, $"Is interrupted: {PlayerManager.Inst.Airship.CruisingProcesser.IsInterrupted} | locationInterrupted?: {PlayerManager.Inst.Airship.CruisingProcesser.IsInterruptByLocationPoint}", null, -1);
            debugInterrupted.AddOnCurrentOffset(debugInterruptedOffset);
        }
        else
        {
            debugInterrupted.DebugOverrideText($"Is interrupted: {PlayerManager.Inst.Airship.CruisingProcesser.IsInterrupted} | locationInterrupted?: {PlayerManager.Inst.Airship.CruisingProcesser.IsInterruptByLocationPoint}");
        }

        if(debugInterrupted)
        {
            debugInterrupted.OverrideTextColor(PlayerManager.Inst.Airship.CruisingProcesser.IsInterrupted || PlayerManager.Inst.Airship.CruisingProcesser.IsInterruptByLocationPoint ? Color.red : Color.green);
            if(!debugInterrupted.gameObject.activeInHierarchy) debugInterrupted.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Hides the texts rather than destroying them, so the Display methods reuse the same objects
    /// when debugging is turned back on.
    /// </summary>
    public void DisableAllDebug()
    {
        if(debugNormalRoutine)
        {
            debugNormalRoutine.gameObject.SetActive(false);
        }

        if(debugLeftBehind)
        {
            debugLeftBehind.gameObject.SetActive(false);
        }

        if(debugWaitingForEscorts)
        {
            debugWaitingForEscorts.gameObject.SetActive(false);
        }

        if(debugReadyToCruise)
        {
            debugReadyToCruise.gameObject.SetActive(false);
        }

        if(debugInterrupted)
        {
            debugInterrupted.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The normal-routine text is always shown, the interrupt text only for the player, and the
    /// flagship gets the escort text while every other ship gets the left-behind text.
    /// </summary>
    public void EnableAllCruisingFloatingDebugs()
    {
        DisplayNormalRoutineFloatingDebug();

        if(IsPlayer)
        {
            DisplayCruisingInterrupt();
        }

        if(IsFlagShip) // is flagship
        {
            DisplayWaitingForEscortFloatingDebug();
        }
        else // not flagship
        {
            DisplayLeftBehindFloatingDebug();
        }
    }

    public void SetColliderContainer(AirshipColliderContainer container)
    {
        colliderContainer = container;
    }

    /// <summary>
    /// Order each frame: debug texts first, then the nav-mode gate, then the flagship fleet wait,
    /// then the hard reset timer. The debug texts therefore update even in modes without AI
    /// navigation.
    /// </summary>
    void Update()
    {
        if (AINavManager.Inst == null || PlayerManager.Inst == null)
            return;

        if (airship == null)
            return;

        if(DebugConsoleManager.Inst.CruisingDebug)
        {
            if(IsPlayer || IsPlayerEscort())
            {
                EnableAllCruisingFloatingDebugs();
            }
        }
        else
        {
            if(IsPlayer || IsPlayerEscort())
            {
                DisableAllDebug();
            }
        }

        // Everything below runs only in game modes that need AI navigation.
        if (!AINavManager.Inst.IsInNeedAINavGameMode())
            return;

        // check those shutdown conditions
        if(!IsInBattle && IsFlagShip)
        {
            // The countdown has two phases: first scan allies, then, once one is found unready,
            // count down.
            if(IsReadyToCruise && !PlayerManager.Inst.Airship.CruisingProcesser.DriveIsActivated) // ready to cruise, then check if other ship are ready as well
            {
                // While scanning, the stop flag is lowered and the timer is refilled to the full
                // limit before allies are checked.
                if(!startCountWaiting)
                {
                    if(NeedToStopAndWaitForFleet)
                    {
                        NeedToStopAndWaitForFleet = false;
                    }

                    if(waitCruisingTime != limitWaitCruisingTime)
                    {
                        waitCruisingTime = limitWaitCruisingTime;
                    }

                    var allies = airship.StateController.GetAllyShips();
                    foreach(var ally in allies)
                    {
                        // Reassigned for each ally and broken out of on the first unready one, so
                        // it ends true only when an unready ally was found; with no allies it
                        // stays false.
                        startCountWaiting = !ally.navData.IsReadyToCruise || ally.StateController.IsShipHasLeftBehind;
                        if(startCountWaiting)
                        {
                            startCountWaiting = true;
                            break;
                        }
                    }
                }
                else // start countdown.
                {
                    // With a 20 second limit at 60 frames per second, about 1200 frames pass
                    // before the flag is raised. The flag stays raised because the timer is not
                    // refilled in this branch.
                    if(waitCruisingTime > 0)
                    {
                        waitCruisingTime -= Time.deltaTime;
                    }
                    else
                    {
                        NeedToStopAndWaitForFleet = true;
                    }
                }
            }
            else if(!IsReadyToCruise || PlayerManager.Inst.Airship.CruisingProcesser.DriveIsActivated) // not ready to cruise, then reset count down
            {
                if(NeedToStopAndWaitForFleet)
                {
                    NeedToStopAndWaitForFleet = false; 
                    startCountWaiting = false;
                    waitCruisingTime = limitWaitCruisingTime;
                }
            }
        }
        

        // hard reset timer
        if (!IsBackToNormalRoutine)
        {
            // The limit comes from the battle setting in battle, or from the travel setting chosen
            // by whether the ship belongs to the player fleet.
            CheckHardResetTimer(IsInBattle ? AINavManager.Inst.BattleHardResetTimeLimit : AINavManager.Inst.TravelResetTimeLimit(IsPlayer || IsPlayerEscort()));

            // The out-of-range check applies only after the ship has turned onto an avoidance path
            // during battle.
            if (IsInBattle && IsGoingOnAvoidingPath && FinishedRotating)
            {
                CheckHardResetOutOfBattleRange();
            }
        }
    }

    /// <summary>
    /// Resets when the ship has drifted beyond firing reach. The limit is MaximumDistance minus
    /// twice the target's deck width, plus the manager offset. For example, 800 - 30 - 30 + 50 =
    /// 790, so a distance of 800 triggers Reset.
    /// </summary>
    void CheckHardResetOutOfBattleRange()
    {
        var state = airship.StateController;
        if (state.GetEngagedTarget() == null)
            return;

        float dis = AINavHelper.GetDistanceToLocalMagnitude(airship, state.GetEngagedTarget().transform);
        float minDisLimit = airship.PerformanceSystem.MaximumDistance - state.GetEngagedTarget().GetShipDeckWidth() - state.GetEngagedTarget().GetShipDeckWidth();
        minDisLimit += AINavManager.Inst.BattleRangeLimitOffset;

        if (dis > minDisLimit)
        {
            Reset(airship);
        }
    }

    /// <summary>
    /// Accumulates frame time and acts when the limit is hit. For the player, it first requests a
    /// new free direction up to four times. After that, and on every trigger for other ships, it
    /// runs Reset unless the cached flags already show normal routine.
    /// </summary>
    void CheckHardResetTimer(float timeLimit)
    {
        // A limit of zero or below turns the timer off.
        if (timeLimit <= 0 || IsBackToNormalRoutine) return;

        if (hardResetCounter < timeLimit)
        {
            hardResetCounter += Time.deltaTime;
        }
        else
        {
            hardResetCounter = 0;

            if (resetCount <= 3)
            {
                if (IsPlayer)
                {
                    IsNeedNewFreeDir = true;
                    resetCount++;
                }
                else
                {
                    resetCount = 0;
                    if (!CheckBackToNormalRoutine())
                    {
                        Reset(airship);
                    }
                }

            }
            else
            {
                resetCount = 0;
                if (!CheckBackToNormalRoutine())
                {
                    if (IsPlayer)
                    {
                        Debug.Log($"{airship.name} HardReset On Timer > AllSensorsInDictClear: {AllSensorsInDictClear} ");
                    }

                    Reset(airship);
                }

            }
        }
    }

    /// <summary>
    /// Speed in mph scaled by current propulsion, plus 1 so the value is 1 at standstill. For
    /// example, 60 mph at propulsion 1 gives 61.
    /// </summary>
    float GetForwardSpeed()
    {
        if (airship == null) return 0;

        ForwardSpeed = 1 + (GetSpeedMPH() * airship.PerformanceSystem.CurrentPropulsion);

        return ForwardSpeed;
    }

    float GetForwardSpeedFactor()
    {
        // For example, a forward speed of 61 and a ship length of 100 give 61 * 50 / 30000, about
        // 0.10.
        ForwardSpeedFactor = GetForwardSpeed() * (airship.GetShipLength() / 2) / speedAvoidanceWeight;

        return ForwardSpeedFactor;
    }
    /// <summary>
    /// Front sensor reach: speed factor times (2 - turn rate) plus ship length. The turn rate lies
    /// in 0.1 to 1, so the multiplier lies in 1 to 1.9. For example, 0.1 * 1.5 + 100 = 100.15,
    /// which is raised to the floor of 150. A value of 1000 is halved to 500.
    /// </summary>
    public float GetFrontMaxDis()
    {
        if (airship == null) return 0;

        ForwardMaxDis = 1 * GetForwardSpeedFactor() * (1 + (1 - GetTurnRateRPS())) + airship.GetShipLength();
        if (ForwardMaxDis > 950) ForwardMaxDis /= 2;
        if (ForwardMaxDis < 150) ForwardMaxDis = 150;

        return ForwardMaxDis;
    }

    public Vector3 GetForwardBoxSize()
    {
        // The box is the deck width plus 4 across, zero high and 1 deep.
        ForwardBoxSize = new Vector3(airship.GetShipDeckWidth() + 4, 0, 1);

        return ForwardBoxSize;
    }
    /// <summary>
    /// For example, a length of 100 at 40 mph gives 240.
    /// </summary>
    public float GetBattleBackwardDis()
    {
        return (airship.GetShipLength() * 2) + GetSpeedMPH();
    }

    /// <summary>
    /// Same form as GetForwardSpeed, but uses the current port/starboard movement value in place of
    /// propulsion.
    /// </summary>
    float GetSideSpeed()
    {
        if (airship == null) return 0;

        sideSpeed = 1 + (GetSpeedMPH() * airship.MovementSystem.GetCurrentPortStarboard());

        return sideSpeed;
    }

    float GetSideSpeedFactor()
    {
        sideSpeedFactor = GetSideSpeed() * (airship.GetShipLength() / 2) / speedAvoidanceWeight;

        return sideSpeedFactor;
    }

    /// <summary>
    /// Side sensor reach: speed term plus ship width, floored at twice the width. AI ships in
    /// battle then apply the manager multiplier when it exceeds 1, and the result is finally
    /// floored at ship length. For example, width 20 and length 100 give about 20, then 40, then 60
    /// with a 1.5 multiplier, and finally 100.
    /// </summary>
    public float GetSideMaxDis()
    {
        if (airship == null) return 0;

        sideMaxDis = 1 * GetSideSpeedFactor() * (1 + (1 - GetTurnRateRPS())) + airship.GetShipWidth();
        if (sideMaxDis < airship.GetShipWidth() * 2) sideMaxDis = airship.GetShipWidth() * 2;

        if(IsInBattle && !IsPlayer)
        {
            sideMaxDis *= AINavManager.Inst.DiagonalMaxDisMultipiler > 1 ? AINavManager.Inst.DiagonalMaxDisMultipiler : 1; //extending diagonal so airship can turn shorter
        }

        if (sideMaxDis < airship.GetShipLength()) sideMaxDis = airship.GetShipLength();

        return sideMaxDis;
    }

    /// <summary>
    /// The side box runs along the hull: ship length plus 4.
    /// </summary>
    public Vector3 GetSideBoxSize()
    {
        sideBoxSize = new Vector3(airship.GetShipLength() + 4, 0, 1);

        return sideBoxSize;
    }
    public float GetTurnRateRPS()
    {
        if (airship == null) return 0;

        return GetMaxTurnRateRPS();
    }

    /// <summary>
    /// Leaving the path also clears StopTravelIsReached and FinishedRotating so the next avoidance
    /// starts fresh.
    /// </summary>
    public void SetGoingOnAvoidPath(bool going)
    {
        IsGoingOnAvoidingPath = going;

        if (!IsGoingOnAvoidingPath)
        {
            StopTravelIsReached = false;
            FinishedRotating = false;
        }

    }

    /// <summary>
    /// Refreshes the cached AllSensorsInDictClear; call it before CheckBackToNormalRoutine so that
    /// method sees the current count.
    /// </summary>
    public bool CheckDictClear()
    {
        AllSensorsInDictClear = DetectedObjectDict.Count == 0;

        return AllSensorsInDictClear;
    }

    /// <summary>
    /// Refreshes the cached AllSensorsBoolClear, which only the battle branch of
    /// CheckBackToNormalRoutine reads.
    /// </summary>
    public bool CheckAllSensorsBoolClear()
    {
        if (!FrontDetected && !BackDetected && !StarboardDetected && !PortDetected
            && !Front_PortDetected && !Front_StarboardDetected && !Back_PortDetected && !Back_StarboardDetected)
        {
            AllSensorsBoolClear = true;
        }
        else
        {
            AllSensorsBoolClear = false;
        }

        return AllSensorsBoolClear;
    }

    public void SetBackToNormalRoutine(bool normal)
    {
        IsBackToNormalRoutine = normal;
    }

    /// <summary>
    /// Normal routine means no obstacle in the dictionary, no avoidance path and no chosen free
    /// direction; in battle all eight sensor flags must also be clear. It reads the cached flags,
    /// so refresh them first.
    /// </summary>
    public bool CheckBackToNormalRoutine()
    {
        if (IsInBattle)
        {
            if (AllSensorsBoolClear && AllSensorsInDictClear && !IsGoingOnAvoidingPath && currentFreeDir == Vector3.zero) // if go straight, at 0 degree
            {
                SetBackToNormalRoutine(true);
                return true;
            }
            else
            {
                SetBackToNormalRoutine(false);
                return false;
            }

        }
        else //not in battle
        {
            if (AllSensorsInDictClear && !IsGoingOnAvoidingPath && currentFreeDir == Vector3.zero) // if go straight, at 0 degree
            {
                SetBackToNormalRoutine(true);
                return true;
            }
            else
            {
                SetBackToNormalRoutine(false);
                return false;
            }
        }
    }

    public bool FreeDirIsNull()
    {
        return currentFreeDir == Vector3.zero;
    }

    /// <summary>
    /// Refuses a degree already held by any slot, returning false without writing. For example,
    /// with slots holding 15 and -15, adding 15 at index 2 fails. An index past slot 5 writes
    /// nothing but still returns true. A successful call clears the current heading so a new
    /// selection is needed.
    /// </summary>
    public bool SetFreeDirPairEntry(int index, Vector3 target, int degree, bool isRight)
    {
        var pairs = FreeDirPairs;
        foreach (var pair in pairs)
        {
            if(pair.Degree == degree)
            {
                return false;
            }
        }

        if(IsFreeDirPairReset)
        {
            IsFreeDirPairReset = false;
        }
        if (index < FreeDirPairs.Length)
        {
            FreeDirPairs[index].Degree = degree;
            FreeDirPairs[index].Direction = target;
            FreeDirPairs[index].IsRight = isRight;
        }

        ResetCurrentFreeDir();

        return true;
    }

    /// <summary>
    /// The angle is cleared only when a heading was set; currentFreeDirIsRight is left as it was.
    /// </summary>
    public void ResetCurrentFreeDir()
    {
        if(currentFreeDir != Vector3.zero)
        {
            currentFreeDir = Vector3.zero;
            currentFreeDirAngle = 0;
        }
    }

    /// <summary>
    /// The first acceptable slot in index order wins. Without projectile avoidance, the first pass
    /// always returns, so slot 0 is used as is.
    /// </summary>
    public void SelectTheMostSuitableFreeDir()
    {
        ResetCurrentFreeDir();

        for (int i = 0; i < 6; i++)
        {
            if(FreeDirPairs[i].Degree == 0) // obstacle detected straight ahead
            {
                // hard reset right away
                Reset(airship);
            }


            if (!IsAvoidingProjectile) // not avoiding any projectile then ignore projectile
            {
                SetCurrentFreeDir(i);
                SetCantFindFreeDir(false);

                if (AINavManager.Inst.DebugNavData)
                {
                    if (airship.navData.IsPlayer || airship.navData.IsPlayerEscort())
                    {
                        Debug.Log(($"{airship.name} Set current freeDir currentFreeDirAngle: {currentFreeDirAngle} | currentFreeDirIsRight: {currentFreeDirIsRight} | direction: {FreeDirPairs[i].Direction}").InColor(new Color(0.85f, 1f, 0.77f)), airship);
                    }
                }

                return;
            }
            else // avoiding projectile, and ignore going straight forward to avoid hitting projectile
            {
                if(FreeDirPairs[i].Degree == 0)
                {
                    if(!FrontDetected)
                    {
                        SetCurrentFreeDir(i);
                        SetCantFindFreeDir(false);
                        return;
                    }

                }
                else 
                {
                    // For example, with slots 15, -15 and 30 while avoiding a projectile, indexes
                    // 0 and 1 are skipped and 30 is chosen.
                    if(FreeDirPairs[i].Degree == 15 || FreeDirPairs[i].Degree == -15)
                    {
                        continue; // ignore slight turn when avoiding projectile
                    }

                    SetCurrentFreeDir(i);
                    SetCantFindFreeDir(false);
                    return;
                }
            }
        }

        // Reached only when the projectile branch skipped all six slots.
        if(IsPlayer || IsPlayerEscort())
        {
            Debug.Log($"{airship.name} SelectTheMostSuitableFreeDir cant find free dir".InColor(Color.red), airship);
        }

        SetCantFindFreeDir(true);
    }

    /// <summary>
    /// Copies side, heading and degree from the slot together so the three stay consistent.
    /// </summary>
    void SetCurrentFreeDir(int i)
    {
        currentFreeDirIsRight = FreeDirPairs[i].IsRight;
        currentFreeDir = FreeDirPairs[i].Direction;
        currentFreeDirAngle = FreeDirPairs[i].Degree;
    }

    /// <summary>
    /// Clears the obstacle dictionary, the candidates, the heading, the counters and every sensor
    /// and avoidance flag, then restores a destination. With all flags cleared, the closing
    /// CheckBackToNormalRoutine sets normal routine to true.
    /// </summary>
    public void Reset(Airship airship)
    {

        // The parameter hides the field, so every use of airship below refers to the argument; a
        // null argument leaves all state untouched.
        if (airship == null) return;

        if(DetectedObjectDict.Count > 0)
        {
            DetectedObjectDict.Clear();
        }

        AllSensorsInDictClear = true;
        ResetFreeDirPair();
        ResetCurrentFreeDir();

        hardResetCounter = 0;
        currentFreeDirAngle = 0;
        resetCount = 0;

        FrontDetected = false;
        BackDetected = false;
        PortDetected = false;
        StarboardDetected = false;
        Front_PortDetected = false;
        Front_StarboardDetected = false;
        Back_PortDetected = false;
        Back_StarboardDetected = false;
        NoContact = true;
        AllSensorsBoolClear = true;

        SetGoingOnAvoidPath(false);
        SetCantFindFreeDir(false);

        FinishedRotating = false;
        NeedToGetAway = false;
        currentcloseObjSide = AvoidingOrientationType.Bow;
        IsGoingOnAvoidingPath = false;
        IsFrontInContact = false;
        IsNeedNewFreeDir = false;
        IsAvoidingProjectile = false;

        if(!IsInBattle)
        {
            // set destination
            // this happens when airship is not able to complete its avoidance path, and has to go back to original destination.
            if(IsPlayer)
            {
                // The player ship goes back to the profile destination and clears any cruising
                // interrupt so cruising can resume.
                airship.StateController.SetDestinationPos(PlayerManager.Inst.Profile.DestinationCoords);

                if(PlayerManager.Inst.Airship.CruisingProcesser.IsInterrupted)
                {
                    PlayerManager.Inst.Airship.CruisingProcesser.ResumeCruisingAfterInterrupted();
                }

                if(PlayerManager.Inst.Airship.CruisingProcesser.IsInterruptByLocationPoint)
                {
                    PlayerManager.Inst.Airship.CruisingProcesser.ResetInterruptByLocationPoint();
                }

            }
            else if(IsPlayerEscort())
            {
                // An escort resumes the interrupted cruise only once the flagship and every ally
                // of the player ship are back on normal routine.
                if(airship.StateController.GetFlagShip().navData.IsBackToNormalRoutine && CheckPlayerFleetBackToNormal() && PlayerManager.Inst.Airship.CruisingProcesser.IsInterrupted)
                {
                    PlayerManager.Inst.Airship.CruisingProcesser.ResumeCruisingAfterInterrupted();
                }
            }
        }
        else // in battle mode then set new destination
        {
            if(airship)
            {
                if(IsPlayer)
                {
                    if(PlayerManager.Inst.Airship.CruisingProcesser.IsInterrupted)
                    {
                        PlayerManager.Inst.Airship.CruisingProcesser.ResumeCruisingAfterInterrupted();
                    }

                    if(PlayerManager.Inst.Airship.CruisingProcesser.IsInterruptByLocationPoint)
                    {
                        PlayerManager.Inst.Airship.CruisingProcesser.ResetInterruptByLocationPoint();
                    }
                }

                if(airship.StateController.GetDestinationPos() == null) // falling in chance that destination is null, so pathing will stop forever unless manual control
                {
                    if(airship.StateController.GetEngagedTarget())
                    {
                        AINavHelper.SetTargetDesAsNewDestination(airship, airship.StateController.GetEngagedTarget().transform.position);
                    }
                }
            }
           
        }

        CheckBackToNormalRoutine();
    }

    /// <summary>
    /// True when every ally of the player ship is on normal routine; no allies also gives true.
    /// </summary>
    public bool CheckPlayerFleetBackToNormal()
    {
        var allys = PlayerManager.Inst.Airship.GetPlayerShip().StateController.GetAllyShips();
        foreach(var Ally in allys)
        {
            if(!Ally.navData.IsBackToNormalRoutine)
            {
                return false;
            }
        }

        return true;
    }
    public void SetShipFaction(Faction faction)
    {
        ShipFaction = faction;
    }

    public void SetIsPlayer(bool isPlayer)
    {
        IsPlayer = isPlayer;
    }

    /// <summary>
    /// Sets IsGoingOnAvoidingPath directly rather than through SetGoingOnAvoidPath, so
    /// StopTravelIsReached and FinishedRotating keep their values.
    /// </summary>
    public void ToggleNeedNewFreeDir()
    {
        IsNeedNewFreeDir = true;
        ResetCurrentFreeDir();
        IsGoingOnAvoidingPath = false;
    }

    public void DisableNeedNewFreeDir()
    {
        IsNeedNewFreeDir = false;
    }

    public void SetStopTravelReached(bool reached)
    {
        StopTravelIsReached = reached;
    }

    /// <summary>
    /// Turning back-up off does not lower IsNeedNewFreeDir.
    /// </summary>
    public void SetNeedToBackUp(bool back)
    {
        NeedForceBackUp = back;
        
        if(NeedForceBackUp) IsNeedNewFreeDir = true;
    }

    public void SetNeedToForward(bool forward)
    {
        NeedForceForward = forward;
    }

    #region Checks

    /// <summary>
    /// Check if either on of the three sensor (front port, star, port port) is detected
    /// </summary>
    /// <returns></returns>
    public bool AnyPortSideBoolDetected()
    {
        return Front_PortDetected || PortDetected || Back_PortDetected;
    }

    /// <summary>
    /// Check if either on of the three sensors (front star, star, back star) is detected
    /// </summary>
    /// <returns></returns>
    public bool AnyStarboardBoolDetected()
    {
        return Front_StarboardDetected || StarboardDetected || Back_StarboardDetected;
    }

    /// <summary>
    /// Check if any sensors (port and starboard sensors) On both sides are detected
    /// </summary>
    /// <returns></returns>
    public bool IsBothSideDetected()
    {
        return AnyPortSideBoolDetected() && AnyStarboardBoolDetected();
    }

    /// <summary>
    /// Check if least one front sensor is free, either port or starboard
    /// </summary>
    /// <returns></returns>
    public bool LeastOneFrontBoolFree()
    {
        // False only when all three front sensors detect.
        return !Front_StarboardDetected || !Front_PortDetected || !FrontDetected;
    }

    /// <summary>
    /// Looks only at the two middle side sensors, not the diagonals.
    /// </summary>
    public bool LeastOneSideBoolFree()
    {
        return !PortDetected || !StarboardDetected;
    }
    #endregion

    #region projectile

    public void TriggerAvoidingProjectile()
    {
        if (IsAvoidingProjectile == false)
        {
            IsAvoidingProjectile = true;
        }
    }

    /// <summary>
    /// called when projectile is destroyed, and need dict check to disable projectile avoiding
    /// </summary>
    /// <returns></returns>
    public bool CheckDisableAvoidingOnNoneInList()
    {
        // Any projectile entry keeps projectile avoidance on; an empty dictionary turns it off and
        // returns true.
        foreach (var entry in DetectedObjectDict)
        {
            if (entry.Value.IsProjectile)
            {
                return false;
            }
        }

        DisableAvoidingProjectile();

        return true;
    }

    public void DisableAvoidingProjectile()
    {
        if (IsAvoidingProjectile == true)
        {
            IsAvoidingProjectile = false;
        }
    }
    #endregion

    #region Battle Only

        /// <summary>
        /// Reach is twice GetOptimalDis, capped at OptimalDistance. For example, OptimalDistance
        /// 500 and a target with deck width 20 and length 80 give 400, doubled to 800 and capped at
        /// 500, so a distance of 450 is in range.
        /// </summary>
        public bool IsInShootingRange()
    {      
        if(IsInBattle == false || airship.StateController.GetEngagedTarget() == null) return false;

        var engaged = airship.StateController.GetEngagedTarget();
        float adjustedOptimalRange = GetOptimalDis() * 2;
        if(adjustedOptimalRange > airship.PerformanceSystem.OptimalDistance) 
        {
            adjustedOptimalRange = airship.PerformanceSystem.OptimalDistance;
        }

        CalculatedDisFromHostile = AINavHelper.GetDistanceToLocalMagnitude(airship, engaged.transform);

        return CalculatedDisFromHostile < adjustedOptimalRange || CalculatedDisFromHostile < GetOptimalDis();
    }

    /// <summary>
    /// Return distance between this boat and cannon fire distance
    /// </summary>
    /// <returns></returns>
    public float GetOptimalDis()
    {
        var engaged = airship.StateController.GetEngagedTarget();
        if (engaged == null) return 0;

        // Reach shrinks by the target's deck width and length, and the result can go negative for
        // large targets.
        return airship.PerformanceSystem.OptimalDistance - engaged.GetShipDeckWidth() - engaged.GetShipDeckLength();
    }

    /// <summary>
    /// call when airship has taken control of the head dir, and needs to evalute its distance to target
    /// </summary>
    /// <returns></returns>
    public bool IsInvadingBattleMinimumDistance()
    {
        // Requires an engaged target while in battle. The limit is MinimumDistance minus twice the
        // target width, and boarding reach is added when the limit falls below it. For example,
        // 100 - 30 - 30 = 40, below a reach of 60, becomes 100, so a distance of 90 counts as too
        // close.
        if (!IsInBattle) return false;

        var engaged = airship.StateController.GetEngagedTarget();
        float dis = AINavHelper.GetDistanceToLocalMagnitude(airship, engaged.transform);
        float extendedMinDisLimit = airship.PerformanceSystem.MinimumDistance - engaged.GetShipWidth() - engaged.GetShipWidth();
        if (extendedMinDisLimit < BoardingActionManager.BOARDING_DISTANCE + airship.PerformanceSystem.GetCurrentBoardingRange())
        {
            extendedMinDisLimit += BoardingActionManager.BOARDING_DISTANCE + airship.PerformanceSystem.GetCurrentBoardingRange();
        }


        DebugIsTooCloseToTarget = dis < extendedMinDisLimit;

        return DebugIsTooCloseToTarget;
    }

    public bool IsInvadingBoardingDistance()
    {
        // Requires an engaged target while in battle; compares against the fixed boarding distance
        // plus this ship's current boarding range.
        if (!IsInBattle) return false;

        var engaged = airship.StateController.GetEngagedTarget();
        float dis = AINavHelper.GetDistanceToLocalMagnitude(airship, engaged.transform);
        return dis < BoardingActionManager.BOARDING_DISTANCE + airship.PerformanceSystem.GetCurrentBoardingRange();
    }

    #endregion

    public void ClearObjectFromDictViaSide(AvoidingOrientationType side)
    {
        // Does nothing in battle. Otherwise it also drops entries whose object has been destroyed,
        // which Unity reports as equal to null.
        if (IsInBattle) return;

        markToRemoveList.Clear();
        foreach (var item in DetectedObjectDict)
        {
            if (item.Value.FoundSide == side || item.Key == null)
            {
                markToRemoveList.Add(item.Key);
            }
        }

        foreach (var item in markToRemoveList) DetectedObjectDict.Remove(item);
    }

    public void SetFocusOrientation(OrientationTypes type)
    {
        if(CurrentFocusOrientation != type)
        {
            CurrentFocusOrientation = type;
        }
    }
    /// <summary>
    /// An object at the bow additionally forces backing up, which also requests a new free
    /// direction.
    /// </summary>
    public void TriggerObjectTooCloseToAirshipSide(AvoidingOrientationType types)
    {
        currentcloseObjSide = types;
        NeedToGetAway = true;

        if (types == AvoidingOrientationType.Bow)
        {
            SetNeedToBackUp(true);
        }
    }

    /// <summary>
    /// Clears the get-away state but leaves any requested free direction pending.
    /// </summary>
    public void DisableTooCloseToAirshipBOol()
    {
        NeedToGetAway = false;
        currentcloseObjSide = AvoidingOrientationType.Bow;
        SetNeedToBackUp(false);
    }

    public void SetIsFlagShip(bool flagship)
    {
        IsFlagShip = flagship;
    }

    #region Private

    public float GetSpeedMPH()
    {
        // Movement magnitude times 3.6, then divided by 1.6, read as mph. For example, 10 gives
        // 22.5.
        return airship.MovementSystem.GetMagnitude() * 3.6f / 1.6f;
    }

    public float GetMaxTurnRateRPS()
    {
        // Maximum turn divided by 6, plus 1, clamped to 0.1 to 1. For example, 0 gives 1 and -6
        // gives 0.1.
        return Mathf.Clamp(((airship.PerformanceSystem.GetMaxTurn()) / 6 + 1), 0.1f, 1);
    }

    public bool OnlyFrontDetected()
    {
        // Here "other" means the middle side sensors and all three back sensors are clear.
        bool other = !PortDetected && !StarboardDetected && !BackDetected && !Back_PortDetected && !Back_StarboardDetected;

        // Net result: both front diagonals without the centre sensor returns true whatever else
        // detects; all three front sensors returns false; otherwise any front sensor returns true
        // only when "other" holds.
        if (!FrontDetected && Front_PortDetected && Front_StarboardDetected)
        {
            return true;
        }

        if (FrontDetected && Front_PortDetected && Front_StarboardDetected)
        {
            return false;
        }

        if (FrontDetected && Front_PortDetected && !Front_StarboardDetected && other)
        {
            return true;
        }

        if (FrontDetected && !Front_PortDetected && Front_StarboardDetected && other)
        {
            return true;
        }

        if ((FrontDetected || Front_PortDetected || Front_StarboardDetected) && other)
        {
            return true;
        }

        return false;
    }

    public bool FrontAndStarboardDetected()
    {
        return FrontDetected && Front_StarboardDetected;
    }

    public bool FrontAndPortDetected()
    {
        return FrontDetected && Front_PortDetected;
    }

    public bool FrontBoolClear()
    {
        return !FrontDetected && !Front_PortDetected && !Front_StarboardDetected;
    }

    #endregion
    public void RemoveFromDict(GameObject obj, string location)
    {
        // Keys not in the dictionary are ignored.
        if (DetectedObjectDict.ContainsKey(obj))
        {
            DetectedObjectDict.Remove(obj);
        }
    }

    public void AddObjectToDetectDict(GameObject obj, FoundObstacle data)
    {
        // Dictionary.Add throws on a key already present, so check NotContainInDict before
        // calling.
        bool emptyDic = DetectedObjectDict.Count == 0;

        DetectedObjectDict.Add(obj, data);

        // A new heading is requested when obstacles were already tracked, or when the dictionary
        // was empty but a heading or avoidance path was active. The first obstacle met while going
        // straight leaves the search to other code.
        if(!emptyDic)
        {
            ToggleNeedNewFreeDir();
        }
        else // empty dict before
        {
            if(!FreeDirIsNull() || IsGoingOnAvoidingPath)
            {
               ToggleNeedNewFreeDir();
            }
        }
        

        if (AINavManager.Inst.DebugNavData)
        {
            if (airship.navData.IsPlayer || airship.navData.IsPlayerEscort())
            {
                Debug.Log($"--------------------------------------------".InColor(Color.red));
                Debug.Log($"{airship.name} adding {obj.name} to dict found from side: {data.FoundSide.ToString()} count: {DetectedObjectDict.Count}".InColor(new Color(1f, 0.02f, 0)), airship);
                Debug.Log($"--------------------------------------------".InColor(Color.red));
            }
        }

        // Any added obstacle takes the ship off normal routine, which starts the hard reset timer
        // in Update.
        SetBackToNormalRoutine(false);
    }

    public FoundObstacle GetFoundDataFromDict(GameObject obj)
    {
        // Returns the default FoundObstacle when the object is not tracked.
        DetectedObjectDict.TryGetValue(obj, out FoundObstacle data);
        return data;
    }

    public bool NotContainInDict(GameObject target)
    {
        return !DetectedObjectDict.ContainsKey(target);
    }

    /// <summary>
    /// Just to remove object that is when object it out of range
    /// </summary>
    public void CheckRemoveObjectOnOutOfRange()
    {
        // Removal happens after enumeration. Destroyed keys are skipped here and stay until
        // ClearObjectFromDictViaSide or Reset removes them.
        objToRemove.Clear();
        foreach (var entry in DetectedObjectDict)
        {
            if (entry.Key != null)
            {

                if (DetectedObjectDict.ContainsKey(entry.Key) && AINavHelper.ObjectIsOutOfRange(airship, entry.Key.transform, entry.Value.StarterDis, entry.Value.FoundSide))
                {
                    objToRemove.Add(entry.Key);
                }
            }
        }

        foreach (var obj in objToRemove)
        {
            RemoveFromDict(obj, "ObjectOutOfRange");
        }
    }

    public void ResetFreeDirPair()
    {
        for (int i = 0; i < FreeDirPairs.Length; i++)
        {
            // -1 marks an empty slot; IsFreeDirPairReset stays true until the next
            // SetFreeDirPairEntry succeeds.
            FreeDirPairs[i].Degree = -1;
            FreeDirPairs[i].Direction = Vector3.zero;
            FreeDirPairs[i].IsRight = false;
        }

        IsFreeDirPairReset = true;
    }

    public void SetCantFindFreeDir(bool enable)
    {
        CantFindFreeDir = enable;
    }

    /// <summary>
    /// No sensor on either side is detected
    /// </summary>
    /// <returns></returns>
    public bool BothSideFree()
    {
        return !AnyPortSideBoolDetected() && !AnyStarboardBoolDetected();
    }

    public void SetFindingFreeDirProjectile(bool enable)
    {
        isFindingFreeDirFromProjectile = enable;
    }


    /// <summary>
    /// The collider container is active only in battle. Player escorts also get their body collider
    /// enabled only in battle. IsPlayerEscort dereferences airship, so Initialize must run first.
    /// </summary>
    public void SetIsInBattle(bool inBattle)
    {
        IsInBattle = inBattle;

        if (colliderContainer != null)
        {
            if (colliderContainer.gameObject != null)
                colliderContainer.gameObject.SetActive(IsInBattle);
        }

        if(IsPlayerEscort()) 
        {
            airship.BodyCollider.enabled = IsInBattle;
        }
    }

    /// <summary>
    /// Return true, if airship follows a player-controlled airship, (is one of the escorts)
    /// </summary>
    /// <returns></returns>
    public bool IsPlayerEscort()
    {
        // Get IsPlayer from the flagship since Lead AI handles the logic
        IsEscort = airship.StateController.GetFlagShip() != null ? airship.StateController.GetFlagShip().navData.IsPlayer : false;
        return IsEscort;
    }


    public void SetDisableSensors(bool disable)
    {
        DisableSensors = disable;
    }
    public void SetCurrentDestinationOnAvoiding(Vector3 des)
    {
        CurrentDestinationOnAvoiding = des;
    }
}
