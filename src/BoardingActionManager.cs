/*
 * Tracks boarding between player-side and hostile airships, with one BoardingAction for each
 * player-side/hostile pair kept in boardingDict, keyed by player-side ship and then by hostile
 * ship. Adding a ship to either side pairs it with every ship already on the other side, and
 * registers its boarding VFX component and UI entry. UpdateBoarding reads Time.deltaTime and works
 * in two passes: first it advances each pair's state by distance, refreshes gauge and health UI
 * and applies crew damage in Boarding; then it plays or stops each ship's VFX and starts or stops
 * the boarding sound according to whether the player's airship is boarding. ClearAllAirship stops
 * effects and resets everything.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BoardingActionManager
{
    /// <summary>
    /// Base radius for the Aware state; the larger boarding range of the two ships is added to it.
    /// </summary>
    public static readonly int BOARDING_AWARE_DISTANCE = 100;
    /// <summary>
    /// Base radius inside which the boarding meter fills, also extended by the larger boarding
    /// range of the pair.
    /// </summary>
    public static readonly int BOARDING_DISTANCE = 20;
    private List<Airship> playerSideAirships;
    private List<Airship> hostileAirships;
    private Airship playerAirship;

    /// <summary>
    /// Outer key is a player-side airship, inner key a hostile airship; each value holds that
    /// pair's meter and state.
    /// </summary>
    private Dictionary<Airship, Dictionary<Airship, BoardingAction>> boardingDict;
    /// <summary>
    /// One boarding VFX component per airship on either side, used to play or stop effects each
    /// frame and to stop them all on clear.
    /// </summary>
    private Dictionary<Airship, AirshipBoardingVFX> boardingDictVfx;

    /// <summary>
    /// Seconds to fill the meter before the power/resist multiplier and the officer skills are
    /// applied.
    /// </summary>
    private const float BOARDING_METER_FILLUP_TIME = 5;
    /// <summary>
    /// Seconds between crew-damage exchanges while a pair is in Boarding.
    /// </summary>
    private const float BOARDING_DAMAGE_TICK = 3;
    /// <summary>
    /// Committed crew is divided by this to give the base damage and defence figures, so 30 crew
    /// give 1.0.
    /// </summary>
    private const float BOARDING_DAMAGE_LENGTH_FACTOR = 30;
    private const int BOARDING_MORALE_DECUCT = 250;

    private float deltaTime;
    /// <summary>
    /// True between posting the start/ongoing sound events and posting the stop events, so each
    /// pair of events is posted once per change rather than every frame.
    /// </summary>
    private bool isBoardingSoundPlaying = false;

    //UI
    private BoardingActionUI boardingUI;
    public BoardingActionManager(BoardingActionUI ui)
    {
        playerSideAirships = new List<Airship>();
        hostileAirships = new List<Airship>();
        boardingUI = ui;

        boardingDict = new Dictionary<Airship, Dictionary<Airship, BoardingAction>>();
        boardingDictVfx = new Dictionary<Airship, AirshipBoardingVFX>();
    }

    /// <summary>
    /// Each ship should be added once: a second call for the same ship would call Dictionary.Add
    /// with hostile keys that already exist, which throws.
    /// </summary>
    public void AddPlayerSideAirship(Airship airship, bool isPlayerAirship)
    {
        playerSideAirships.Add(airship);
        boardingUI.AddAirship(airship);
        // Only one player airship is stored; a later call with isPlayerAirship true replaces it.
        if (isPlayerAirship)
        {
            playerAirship = airship;
        }

        if (!boardingDictVfx.ContainsKey(airship))
            boardingDictVfx.Add(airship, airship.GetComponent<AirshipBoardingVFX>());

        if (boardingDict.ContainsKey(airship) == false)
            boardingDict.Add(airship, new Dictionary<Airship, BoardingAction>());

        // Pairs only with hostiles added earlier; hostiles added later get their pair with this
        // ship from AddHostileAirship.
        foreach (var hostileAirship in hostileAirships)
        {
            if (!boardingDictVfx.ContainsKey(hostileAirship))
                boardingDictVfx.Add(hostileAirship, hostileAirship.GetComponent<AirshipBoardingVFX>());

            boardingDict[airship].Add(hostileAirship, new BoardingAction(airship, hostileAirship));
        }
    }

    /// <summary>
    /// Registers a hostile ship and pairs it with every player-side ship already added, so the two
    /// add methods together cover either order of arrival.
    /// </summary>
    public void AddHostileAirship(Airship airship)
    {
        hostileAirships.Add(airship);
        if (!boardingDictVfx.ContainsKey(airship))
            boardingDictVfx.Add(airship, airship.GetComponent<AirshipBoardingVFX>());

        boardingUI.AddAirship(airship);

        foreach (var playerSideAirship in playerSideAirships)
        {
            if (boardingDict.ContainsKey(playerSideAirship) == false)
                boardingDict.Add(playerSideAirship, new Dictionary<Airship, BoardingAction>());

            if (!boardingDictVfx.ContainsKey(playerSideAirship))
                boardingDictVfx.Add(playerSideAirship, playerSideAirship.GetComponent<AirshipBoardingVFX>());

            // Dictionary.Add throws if this hostile is already paired with the ship, so each
            // hostile must be added once.
            boardingDict[playerSideAirship].Add(airship, new BoardingAction(playerSideAirship, airship));
        }
    }

    /// <summary>
    /// Effects and sound are stopped before boardingDictVfx is cleared, because
    /// ForceStopBoardingVfx walks that dictionary; in the other order the playing effects would no
    /// longer be reachable.
    /// </summary>
    public void ClearAllAirship()
    {
        playerSideAirships.Clear();
        hostileAirships.Clear();
        playerAirship = null;
        ForceStopBoardingVfx();
        boardingDictVfx.Clear();
        boardingDict.Clear();
        boardingUI.ClearAirship();
    }

    /// <summary>
    /// Stops every registered ship's boarding effects, and posts the stop events at the main camera
    /// only if the loop sound is on.
    /// </summary>
    public void ForceStopBoardingVfx()
    {
        foreach (var item in boardingDictVfx)
        {
            item.Value.StopBoardingVfx();
        }
        if (isBoardingSoundPlaying)
        {
            AkSoundEngine.PostEvent("Play_Boarding_Stop", CameraManager.Inst.MainCamera.gameObject);
            AkSoundEngine.PostEvent("Stop_Boarding_OnGoing", CameraManager.Inst.MainCamera.gameObject);
            isBoardingSoundPlaying = false;
        }
    }

    public void HideBoarding()
    {
        boardingUI.HideAllBoarding();
    }

    /// <summary>
    /// The first pass handles each pair's state, UI and damage; the second handles each ship's VFX
    /// and the shared boarding sound.
    /// </summary>
    public void UpdateBoarding()
    {
        deltaTime = Time.deltaTime;
        foreach (var pair in boardingDict)
        {
            // This local hides the playerAirship field; here it is the player-side ship that owns
            // the current row.
            Airship playerAirship = pair.Key;

            foreach (var pair2 in pair.Value)
            {
                Airship hostileAirship = pair2.Key;
                BoardingAction boardingAction = pair2.Value;

                // The state is advanced before the switch, so the UI and the damage reflect this
                // frame's distance and meter.
                boardingAction.ProcessBoardingDistance(deltaTime);
                // Uses the same extended range as ProcessBoardingDistance, so the closeness bar
                // and the state agree on the aware edge.
                int commonBoardingRange = Mathf.Max(playerAirship.PerformanceSystem.GetCurrentBoardingRange(), hostileAirship.PerformanceSystem.GetCurrentBoardingRange());
                int maxBoardingAwareDistance = BOARDING_AWARE_DISTANCE + commonBoardingRange;
                switch (boardingAction.BoardingState)
                {
                    // A ship can sit in several pairs, so its health bar is hidden only when
                    // ShouldShowBoardingHealthForAirship finds none of its pairs active.
                    case BoardingAction.EBoardingState.None:
                        boardingUI.HideBoardingGauge(playerAirship, hostileAirship);
                        if (!ShouldShowBoardingHealthForAirship(playerAirship, true))
                        {
                            boardingUI.HideBoardingHealth(playerAirship);
                        }
                        if (!ShouldShowBoardingHealthForAirship(hostileAirship, false))
                        {
                            boardingUI.HideBoardingHealth(hostileAirship);
                        }
                        break;
                    case BoardingAction.EBoardingState.Aware:
                        // Meter seconds over fill time; for example 2.5 s of a 5 s fill gives 0.5.
                        boardingAction.BoardingMeterRatio = boardingAction.BoardingMeterTimer / boardingAction.CurrentBoardingTimeFillUp;
                        // Closeness reads 0 at the aware edge and 1 at zero distance; with range
                        // 10 the edge is 110, so a ship 55 units away reads (110 - 55) / 110 =
                        // 0.5.
                        float distanceToBoardingRange = Mathf.Clamp01(((maxBoardingAwareDistance) - playerAirship.StateController.GetTargetDistance(hostileAirship)) / maxBoardingAwareDistance);
                        boardingUI.DisplayBoarding(playerAirship, hostileAirship, boardingAction.BoardingMeterRatio, distanceToBoardingRange);
                        break;
                    case BoardingAction.EBoardingState.PrepareBoarding:
                        boardingAction.BoardingMeterRatio = boardingAction.BoardingMeterTimer / boardingAction.CurrentBoardingTimeFillUp;
                        distanceToBoardingRange = Mathf.Clamp01(((maxBoardingAwareDistance) - playerAirship.StateController.GetTargetDistance(hostileAirship)) / maxBoardingAwareDistance);
                        boardingUI.DisplayBoarding(playerAirship, hostileAirship, boardingAction.BoardingMeterRatio, distanceToBoardingRange);
                        break;
                    case BoardingAction.EBoardingState.Boarding:
                        boardingAction.BoardingMeterRatio = boardingAction.BoardingMeterTimer / boardingAction.CurrentBoardingTimeFillUp;
                        distanceToBoardingRange = Mathf.Clamp01(((maxBoardingAwareDistance) - playerAirship.StateController.GetTargetDistance(hostileAirship)) / maxBoardingAwareDistance);
                        boardingUI.DisplayBoarding(playerAirship, hostileAirship, boardingAction.BoardingMeterRatio, distanceToBoardingRange);
                        // Damage is applied after the display and only in Boarding, on its own
                        // 3-second tick timer.
                        boardingAction.ProcessBoardingDamage(deltaTime);
                        break;
                }
            }
        }

        // Set when the single player airship is playing boarding VFX this frame; the sound logic
        // below depends on it.
        bool isPlayerBoarding = false;

        foreach (var pair in boardingDictVfx)
        {
            // The side decides how the VFX check searches boardingDict: by the ship's own row for
            // player-side ships, or by scanning every row for it as a hostile key.
            if (playerSideAirships.Contains(pair.Key))
            {
                if (ShouldShowBoardingVfxForAirship(pair.Key, true))
                {
                    pair.Value.PlayBoardingVfx();
                    // Compares with the field, the stored player airship, not with the loop local
                    // from the first pass.
                    if (pair.Key == playerAirship)
                    {
                        isPlayerBoarding = true;
                    }
                }
                else
                {
                    pair.Value.StopBoardingVfx();
                }
            }
            else if (hostileAirships.Contains(pair.Key))
            {
                if (ShouldShowBoardingVfxForAirship(pair.Key, false))
                {
                    pair.Value.PlayBoardingVfx();
                    if (pair.Key == playerAirship)
                    {
                        isPlayerBoarding = true;
                    }
                }
                else
                {
                    pair.Value.StopBoardingVfx();
                }
            }
        }

        // Sound events are posted only when isPlayerBoarding differs from the stored sound state,
        // which gives one start and one stop per boarding episode.
        if (!isBoardingSoundPlaying && isPlayerBoarding)
        {
            AkSoundEngine.PostEvent("Play_Boarding_Start", CameraManager.Inst.MainCamera.gameObject);
            AkSoundEngine.PostEvent("Play_Boarding_OnGoing", CameraManager.Inst.MainCamera.gameObject);
            isBoardingSoundPlaying = true;
        }
        else if (isBoardingSoundPlaying && !isPlayerBoarding)
        {
            AkSoundEngine.PostEvent("Play_Boarding_Stop", CameraManager.Inst.MainCamera.gameObject);
            AkSoundEngine.PostEvent("Stop_Boarding_OnGoing", CameraManager.Inst.MainCamera.gameObject);
            isBoardingSoundPlaying = false;
        }
    }

    /// <summary>
    /// A ship passed as player-side must have a row in boardingDict, or the indexer throws. The
    /// player-side branch needs a hostile partner that is not down, while the hostile branch checks
    /// that the hostile itself is not down; both need a state other than None.
    /// </summary>
    private bool ShouldShowBoardingHealthForAirship(Airship airship, bool isPlayerSideAirship)
    {
        bool result = false;
        if (isPlayerSideAirship)
        {
            foreach (var pair in boardingDict[airship])
            {
                if (pair.Key.IsShipDown() == false && pair.Value.BoardingState != BoardingAction.EBoardingState.None)
                {
                    result = true;
                    break;
                }
            }
        }
        else
        {
            foreach (var pair in boardingDict)
            {
                // The inner break only leaves the inner loop, so this check ends the outer scan
                // after a match.
                if (result == true)
                    break;
                foreach (var pair2 in pair.Value)
                {

                    if (pair2.Key == airship && pair2.Key.IsShipDown() == false && pair2.Value.BoardingState != BoardingAction.EBoardingState.None)
                    {
                        result = true;
                        break;
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Like the health check, but it requires the Boarding state and returns false at once if the
    /// ship itself is down. In both branches the partner ship must also be up: the hostile for
    /// player-side ships, and the row owner for hostiles.
    /// </summary>
    private bool ShouldShowBoardingVfxForAirship(Airship airship, bool isPlayerSideAirship)
    {
        if (airship.IsShipDown())
            return false;

        bool result = false;
        if (isPlayerSideAirship)
        {
            foreach (var pair in boardingDict[airship])
            {
                if (pair.Key.IsShipDown() == false && pair.Value.BoardingState == BoardingAction.EBoardingState.Boarding)
                {
                    result = true;
                    break;
                }
            }
        }
        else
        {
            foreach (var pair in boardingDict)
            {
                if (result == true)
                    break;
                foreach (var pair2 in pair.Value)
                {
                    if (pair2.Key == airship && pair.Key.IsShipDown() == false && pair2.Value.BoardingState == BoardingAction.EBoardingState.Boarding)
                    {
                        result = true;
                        break;
                    }
                }
            }
        }

        return result;
    }
    /// <summary>
    /// Holds the meter and state for one player-side/hostile pair. The meter timer rises inside
    /// boarding distance and falls outside it, clamped to 0 through the fill time, and a full meter
    /// puts the pair in Boarding.
    /// </summary>
    public class BoardingAction
    {
        /// <summary>
        /// None means out of aware range or a ship is down or has no crew; Aware means inside aware
        /// range but outside boarding distance; PrepareBoarding means the meter is filling;
        /// Boarding means the meter is full.
        /// </summary>
        public enum EBoardingState
        {
            None,
            Aware,
            PrepareBoarding,
            Boarding
        }

        /// <summary>
        /// Written by BoardingActionManager each frame as timer over fill time; nothing in this
        /// class updates it.
        /// </summary>
        private float boardingMeterRatio;
        private float boardingMeterTimer;
        /// <summary>
        /// Accumulates only while damage is processed and resets after each tick, so a partial tick
        /// is kept when a pair leaves Boarding.
        /// </summary>
        private float boardingDamageTimer;
        /// <summary>
        /// Sum of both ships' boarding power over the sum of both resists, fixed at construction.
        /// </summary>
        private float boardingTimeMultiplier;
        private float timeNeededToFullBoarding;

        public float CurrentBoardingTimeFillUp
        {
            get
            {
                return timeNeededToFullBoarding;
            }
        }

        public float BoardingMeterTimer
        {
            get
            {
                return boardingMeterTimer;
            }
        }
        public float BoardingMeterRatio
        {
            get
            {
                return boardingMeterRatio;
            }
            set
            {
                boardingMeterRatio = value;
            }
        }
        private EBoardingState boardingState;
        public EBoardingState BoardingState
        {
            get
            {
                return boardingState;
            }
        }

        /// <summary>
        /// The most crew either side can commit per tick: the smaller total crew capacity of the
        /// two ships, fixed at construction.
        /// </summary>
        int boardingCapping;
        Airship playerAirship;
        Airship hostileAirship;
        public BoardingAction(Airship player, Airship hostile)
        {
            playerAirship = player;
            hostileAirship = hostile;

            // For example, powers 10 and 20 with resists 15 and 15 give 30 / 30 = 1, so the fill
            // time starts at 5 s; a zero resist sum gives an infinite or NaN multiplier under
            // float division.
            boardingTimeMultiplier = (float)(playerAirship.PerformanceSystem.GetCurrentBoardingPower() + hostileAirship.PerformanceSystem.GetCurrentBoardingPower()) / (playerAirship.PerformanceSystem.GetCurrentBoardingResist() + hostileAirship.PerformanceSystem.GetCurrentBoardingResist());
            timeNeededToFullBoarding = BOARDING_METER_FILLUP_TIME * boardingTimeMultiplier;
            // Only the player-side ship's officer skills shorten the time: a flat amount first,
            // then a percent of what remains. For example, 5 s minus 1 s, minus 20% of 4 s, gives
            // 3.2 s.
            timeNeededToFullBoarding -= playerAirship.OfficerSkillSystem.BoardingSpeedAmount;
            timeNeededToFullBoarding -= playerAirship.OfficerSkillSystem.BoardingSpeedPercent / 100f * timeNeededToFullBoarding;

            boardingCapping = Mathf.Min(playerAirship.PerformanceSystem.TotalCrewCapacity, hostileAirship.PerformanceSystem.TotalCrewCapacity);

            // Recomputes the fill time whenever the player-side ship's performance changes, but
            // reuses the stored multiplier, so only the officer-skill part can change.
            playerAirship.ShipEventSystem.onTotalPerformanceUpdate += () =>
            {
                timeNeededToFullBoarding = BOARDING_METER_FILLUP_TIME * boardingTimeMultiplier;
                timeNeededToFullBoarding -= playerAirship.OfficerSkillSystem.BoardingSpeedAmount;
                timeNeededToFullBoarding -= playerAirship.OfficerSkillSystem.BoardingSpeedPercent / 100f * timeNeededToFullBoarding;
            };
        }

        /// <summary>
        /// Every BOARDING_DAMAGE_TICK seconds, each side's damage minus the other side's defence,
        /// floored, is taken from the other side's crew; a result of 0 or less removes nothing.
        /// </summary>
        public void ProcessBoardingDamage(float deltaTime)
        {
            boardingDamageTimer += deltaTime;

            // At most one tick fires per call, and the timer resets to 0 instead of carrying the
            // overshoot.
            if (boardingDamageTimer >= BOARDING_DAMAGE_TICK)
            {
                // Committed crew is the current crew capped by boardingCapping, so a large ship
                // cannot bring more crew than the smaller ship's capacity.
                int playerAirshipCrewForBoarding = Mathf.Min(boardingCapping, playerAirship.ResourceSystem.GetCurrentCrew());
                int hostileAirshipCrewForBoarding = Mathf.Min(boardingCapping, hostileAirship.ResourceSystem.GetCurrentCrew());

                float playerAirshipBoardingDamage = CalculateBoardingDamage(playerAirship, playerAirshipCrewForBoarding);
                float playerAirshipBoardingDefend = CalculateBoardingDefend(playerAirship, playerAirshipCrewForBoarding);

                float hostileAirshipBoardingDamage = CalculateBoardingDamage(hostileAirship, hostileAirshipCrewForBoarding);
                float hostileAirshipBoardingDefend = CalculateBoardingDefend(hostileAirship, hostileAirshipCrewForBoarding);

                // For example, hostile damage 3.7 against player defence 1.2 floors 2.5 to 2 crew
                // lost.
                int crewLostFromPlayerAirship = Mathf.FloorToInt(hostileAirshipBoardingDamage - playerAirshipBoardingDefend);
                int crewLostFromHostileAirship = Mathf.FloorToInt(playerAirshipBoardingDamage - hostileAirshipBoardingDefend);


                if (crewLostFromPlayerAirship > 0)
                {
                    playerAirship.ResourceSystem.RemoveCrew(crewLostFromPlayerAirship, true);
                }

                if (crewLostFromHostileAirship > 0)
                {
                    hostileAirship.ResourceSystem.RemoveCrew(crewLostFromHostileAirship, true);
                }

                boardingDamageTimer = 0;
            }
        }

        /// <summary>
        /// A ship that is down or has no crew forces None without touching the meter, so the meter
        /// later resumes from its old value.
        /// </summary>
        public void ProcessBoardingDistance(float deltaTime)
        {
            if (playerAirship.ResourceSystem.GetCurrentCrew() <= 0 ||
                hostileAirship.ResourceSystem.GetCurrentCrew() <= 0 ||
                playerAirship.IsShipDown() ||
                hostileAirship.IsShipDown())
            {
                boardingState = EBoardingState.None;
                return;
            }

            int commonBoardingRange = Mathf.Max(playerAirship.PerformanceSystem.GetCurrentBoardingRange(), hostileAirship.PerformanceSystem.GetCurrentBoardingRange());

            float distance = playerAirship.StateController.GetTargetDistance(hostileAirship);
            // Both radii include the larger boarding range; with range 10 a pair becomes Aware at
            // 110 units and starts filling at 30.
            if (distance <= BOARDING_AWARE_DISTANCE + commonBoardingRange)
            {
                if (distance > BOARDING_DISTANCE + commonBoardingRange)
                {
                    boardingState = EBoardingState.Aware;
                    // The meter drains at one second per second in Aware and beyond aware range,
                    // so backing off undoes progress at the rate it was built.
                    boardingMeterTimer -= deltaTime;
                    boardingMeterTimer = Mathf.Clamp(boardingMeterTimer, 0, timeNeededToFullBoarding);
                }
                else
                {
                    boardingMeterTimer += deltaTime;
                    boardingMeterTimer = Mathf.Clamp(boardingMeterTimer, 0, timeNeededToFullBoarding);
                    // Once the timer is clamped at the fill time, the pair stays in Boarding for
                    // as long as it remains inside boarding distance.
                    if (boardingMeterTimer < timeNeededToFullBoarding)
                    {
                        boardingState = EBoardingState.PrepareBoarding;
                    }
                    else
                    {
                        if (boardingState != EBoardingState.Boarding)
                        {
                            boardingState = EBoardingState.Boarding;
                        }
                    }
                }
            }
            else
            {
                boardingMeterTimer -= deltaTime;
                boardingMeterTimer = Mathf.Clamp(boardingMeterTimer, 0, timeNeededToFullBoarding);
                boardingState = EBoardingState.None;
            }
        }

        /// <summary>
        /// Damage is base × (morale + 1) + flat + (base × (morale + 0.5) + flat) × (1 + percent /
        /// 100), where base is crew / 30 and morale is current over capacity. With 30 crew, full
        /// morale and no officer bonus this gives 2 + 1.5 = 3.5.
        /// </summary>
        public static float CalculateBoardingDamage(Airship airship, float crewAmount)
        {
            float resultBoardingInPercentage = crewAmount / BOARDING_DAMAGE_LENGTH_FACTOR;
            float moraleFactor = (float)airship.ResourceSystem.GetCurrentMorale() / airship.ResourceSystem.GetCurrentMoraleCapacity();
            float officerBoardingDamOnly = airship.OfficerSkillSystem.BoardingDamageAmount;
            float officerBoardingDamAndMorale = 1f + airship.OfficerSkillSystem.BoardingDamagePercent / 100f;
            float result = (resultBoardingInPercentage * (moraleFactor + 1) + officerBoardingDamOnly) + (resultBoardingInPercentage * (moraleFactor + 0.5f) + officerBoardingDamOnly) * officerBoardingDamAndMorale;
            return result;
        }
        /// <summary>
        /// Defence uses the same base and morale ratio without the +1 and +0.5 terms; with 30 crew,
        /// full morale and no bonus it gives 1 + 1 = 2, so two such ships each lose floor(3.5 - 2)
        /// = 1 crew per tick.
        /// </summary>
        public static float CalculateBoardingDefend(Airship airship, float crewAmount)
        {
            float resultBoardingInPercentage = crewAmount / BOARDING_DAMAGE_LENGTH_FACTOR;
            float moraleFactor = (float)airship.ResourceSystem.GetCurrentMorale() / airship.ResourceSystem.GetCurrentMoraleCapacity();
            float officerBoardingDefOnly = airship.OfficerSkillSystem.BoardingDefendAmount;
            float officerBoardingDefAndMorale = 1f + airship.OfficerSkillSystem.BoardingDefendPercent / 100f;
            float result = (resultBoardingInPercentage * (moraleFactor) + officerBoardingDefOnly) + (resultBoardingInPercentage * moraleFactor + officerBoardingDefOnly) * officerBoardingDefAndMorale;
            return result;
        }
    }
}
