/*
 * Holds shared tuning values, debug switches and timers that airship navigation reads, split into
 * player and NPC variants that callers pick with an isPlayer flag. Awake registers the first
 * instance as the static Inst, forces a few inspector values, seeds the manual cruising countdown
 * from the player ship, and restores the cruising toggle from PlayerPrefs. Update advances two
 * repeating obstacle-check timers that GetAiNavTick exposes. The manual cruising methods keep
 * three flags and a countdown value in step: enabling and disabling both end by clearing the
 * finished flag and refilling the countdown from the player ship's drive readying time.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Should store the informations the nav will read from 
/// </summary>
public class AINavManager : MonoBehaviour
{
    /// <summary>
    /// Only the first instance to wake is stored; later instances leave it unchanged.
    /// </summary>
    public static AINavManager Inst;

    /// <summary>
    /// Overall avoiding layersmask for updating obstacle data
    /// </summary>
    [field: SerializeField] public LayerMask AIPlayerAvoidingMasks { get; private set; }
    
    [field: SerializeField] public LayerMask AINPCAvoidingMasks { get; private set; }

    /// <summary>
    /// How many hits can the ai process if it detectes things around it to prevent crash
    /// </summary>
    [field: SerializeField] public int AIRayCastHitMax { get; private set; }

    [field: SerializeField] public float PlayerMaxObstacleCheckTick { get; private set; }

    [field: SerializeField] public float NPCMaxObstacleCheckTick { get; private set; }

    [field: SerializeField] public float BattleHardResetTimeLimit { get; private set; }

    [field: SerializeField] public float DiagonalMaxDisMultipiler { get; private set; }

    [field: SerializeField] public float BaseBackUpRange { get; private set; }

    [field: SerializeField] public float BattleBaseBackUpRange { get; private set;}

    [field: SerializeField] public float BattleRangeLimitOffset { get; private set; }

    [field: SerializeField] public float BattleEnemyAirshipCheckDistance { get; private set; }

    [field: SerializeField] public float BattleAlliesAirshipCheckDistance { get; private set; }

    [field: SerializeField] public float TravelAirshipCheckDistance { get; private set; }

    [field: SerializeField] public float BattleNPCNearAirshipCheckDistance { get; private set; }


    [field: SerializeField] public float ObjectOutOfRangeMultiplier { get; private set; }

    [field: SerializeField] public bool AllowManualCruisingCountdown { get; private set; }
    [field: SerializeField] public bool IsCruisingToggleOn { get; private set; }
    
    [field: SerializeField] public bool FinishedCountdownManualCruising { get; private set; }


    /// <summary>
    /// Is used to draw all player airship 
    /// </summary>
    [field: SerializeField] public bool DebugDrawAllPlayer { get; private set; }

    [field: SerializeField] public bool DebugPlayerSpeed { get; private set; }
    [field: SerializeField] public bool DebugPlayerPortSpeed { get; private set; }
    [field: SerializeField] public bool DebugPlayerRot { get; private set; }
    [field: SerializeField] public bool DebugNPCSpeed { get; private set; }
    [field: SerializeField] public bool DebugNPCPortSpeed { get; private set; }
    [field: SerializeField] public bool DebugNPCRot { get; private set; }
    [field: SerializeField] public bool DebugFirePowerCoverage { get; private set; }
    [field: SerializeField] public bool DebugRepairRate { get; private set; }
    [field: SerializeField] public bool DebugCruisingVoidCombat { get; private set; }
    [field: SerializeField] public bool DebugNavData { get; private set; }
    [field: SerializeField] public bool DebugProjectile { get; private set; }
    /// <summary>
    /// To prevent program crash when calling any debug draws that might create problem during Expo
    /// </summary>
    [field: SerializeField] public bool DebugStopAINavDrawCalls { get; private set; }
    [field: SerializeField] public bool DebugInfiniteFuel { get; private set; }

    /// <summary>
    /// The amount of time when the moving airship can tick the moving distance to see if it has stucked and need to reset
    /// </summary>
    [SerializeField] float PlayerTravelResetTimeLimit = 10;
    [SerializeField] float NPCTravelResetTimeLimit = 5;

    /// <summary>
    /// For debugging, given the source inf of the debug, it will printout the info
    /// </summary>
    [field: SerializeField] public bool PrintoutTravelCheckReset { get; private set; }

    [field: SerializeField] public bool PrintoutCheckTooClose { get; private set; }

    [field: SerializeField] public bool Default { get; private set; }
    [field: SerializeField] public bool DefaultBOthMinus { get; private set; }
    [field: SerializeField] public bool CosBOthMinus { get; private set; }
    [field: SerializeField] public bool MinusCosSign { get; private set; }
    [field: SerializeField] public bool CosMinusSign { get; private set; }


    const string CruiseOn = "CruiseOn";

    private void Awake()
    {
        if (Inst == null)
        {
            Inst = this;
        }

        // Overwrites whatever was serialized in the inspector, so this cap is 15 at runtime
        // whatever the scene sets.
        AIRayCastHitMax = 15;

        // These two debug switches are forced off at startup even if enabled in the inspector.
        DebugRepairRate = false;

        DebugCruisingVoidCombat = false;

        // Seeding is skipped when there is no player manager or ship yet, leaving the countdown at
        // its field value of 0 until ResetAllowManualCruisingCountdown runs.
        if (PlayerManager.Inst && PlayerManager.Inst.Airship.GetPlayerShip())
        {
            currentManualCountdown = PlayerManager.Inst.Airship.GetPlayerShip().PerformanceSystem.CurrentDriveReadyingTime;
        }

        // The toggle persists across sessions as 1 or 0 under the CruiseOn key; on first run it
        // defaults to on and writes that default so later runs read it back.
        if (PlayerPrefs.HasKey(CruiseOn))
        {
            IsCruisingToggleOn = PlayerPrefs.GetInt(CruiseOn) == 1;
        } 
        else
        {
            IsCruisingToggleOn = true;
            PlayerPrefs.SetInt(CruiseOn, 1);
        }

        // The countdown permission always starts off; AllowManualCruising is what turns it on.
        SetAllowManualCruisingCountdown(false);
    }

    /// <summary>
    /// Seconds before manual cruising, refilled from the player ship's drive readying time; nothing
    /// in this class decrements it.
    /// </summary>
    public float currentManualCountdown = 0;

    [SerializeField] public float DebPlayerPowerConsumption;
    [SerializeField] public float DebugPlayerPowerRefill;

    /// <summary>
    /// Repeating timers for player and NPC obstacle checks, advanced every frame in Update.
    /// </summary>
    float currentPlayerTick;
    float currentNPCTick;


    private void Update()
    {
        // Counts up while below the limit and drops to 0 on the first frame after reaching it, so
        // the value cycles from 0 to slightly past the limit. With a limit of 0.5 and 0.2 s frames
        // it reads 0.2, 0.4, 0.6, then 0. A limit of 0 or less keeps it at 0 every frame.
        if (currentPlayerTick < PlayerMaxObstacleCheckTick)
        {
            currentPlayerTick += Time.deltaTime;
        }
        else
        {
            currentPlayerTick = 0;
        }

        if (currentNPCTick < NPCMaxObstacleCheckTick)
        {
            currentNPCTick += Time.deltaTime;
        }
        else
        {
            currentNPCTick = 0;
        }
    }

    /// <summary>
    /// Returns the current phase of the repeating timer for the requested side, not a flag; false
    /// selects the NPC timer.
    /// </summary>
    public float GetAiNavTick(bool isPlayer)
    {
        if (!isPlayer)
        {
            return currentNPCTick;
        }

        return currentPlayerTick;
    }

    /// <summary>
    /// True selects the player avoidance mask, false the NPC one.
    /// </summary>
    public LayerMask GetLayerMask(bool isPlayer)
    {
        if (!isPlayer)
        {
            return AINPCAvoidingMasks;
        }

        return AIPlayerAvoidingMasks;
    }

    /// <summary>
    /// Stuck-check limit for travel: 10 s for the player and 5 s for NPCs unless changed in the
    /// inspector.
    /// </summary>
    public float TravelResetTimeLimit(bool isPlayer)
    {
        if (!isPlayer)
        {
            return NPCTravelResetTimeLimit;
        }

        return PlayerTravelResetTimeLimit;
    }

    /// <summary>
    /// To check if the world will need Ai to translate commands of the player at the current juncture
    /// </summary>
    /// <returns></returns>
    public bool IsInNeedAINavGameMode()
    {
        // True only in travel or battle mode; every other mode reports no need. Requires
        // SceneController.Inst to be set.
        return SceneController.Inst.GetCurrentGameMode() == AbstractGameModeController.GameMode.TRAVEL || SceneController.Inst.GetCurrentGameMode() == AbstractGameModeController.GameMode.BATTLE;
    }

    public void ClearPlayerFleetFloatingText()
    {
        // Walks the ally ships reported by the player ship's state controller and removes each
        // one's floating debug objects.
        var playerFleet = PlayerManager.Inst.Airship.GetPlayerShip().StateController.GetAllyShips();

        foreach (Airship ship in playerFleet)
        {
            ship.navData.DestroyAllFloatingDebugs();
        }
    }

    #region Manual Cruising

    public void AllowManualCruising()
    {
        // Turns the player ship's sensors back on if they were disabled, then arms the countdown
        // and refills it.
        if (PlayerManager.Inst.Airship.GetPlayerShip().navData.DisableSensors)
        {
            PlayerManager.Inst.Airship.GetPlayerShip().navData.SetDisableSensors(false);
        }

        SetAllowManualCruisingCountdown(true);

        ResetAllowManualCruisingCountdown();
    }

    public void ResetAllowManualCruisingCountdown()
    {
        SetFinishedCountdownManualCruising(false);
        // Needs a player ship to exist, since the countdown is read from its current drive
        // readying time.
        ResetCurrentManualCountdown(PlayerManager.Inst.Airship.GetPlayerShip().PerformanceSystem.CurrentDriveReadyingTime);
    }
    /// <summary>
    /// Disarms the countdown but still refills it, so a later AllowManualCruising starts from the
    /// full time.
    /// </summary>
    public void DisableAllowManualCruising()
    {
        SetAllowManualCruisingCountdown(false);
        ResetAllowManualCruisingCountdown();
    }

    void SetAllowManualCruisingCountdown(bool enable)
    {
        AllowManualCruisingCountdown = enable;
    }

    public void SetFinishedCountdownManualCruising(bool enable)
    {
        FinishedCountdownManualCruising = enable;
    }     

    public void ResetCurrentManualCountdown(float max)
    {
        // Either way the countdown ends up equal to max; the check only skips a same-value
        // assignment.
        if (currentManualCountdown != max)
        {
            currentManualCountdown = max;
        }
    }

    /// <summary>
    /// Updates the toggle and persists it immediately; Awake reads it back on the next run.
    /// </summary>
    public void SetToggleCruisingValue(bool isOn)
    {
        IsCruisingToggleOn = isOn;
        PlayerPrefs.SetInt(CruiseOn, IsCruisingToggleOn ? 1 : 0);
    }


    #endregion
}
