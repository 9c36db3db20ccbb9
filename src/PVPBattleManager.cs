/*
 * Runs one PvP airship battle from setup to result screen. InitBattleAirships binds the local
 * ship, sorts every PVPAirship into a White or Black team and gives each side its opponents;
 * StartShipsBattle then switches to GamePlay. From then on, UpdateBattleManager checks every third
 * frame whether a team has no ship still up, which starts a timed coroutine that ends the fight
 * and opens the result panel. The per-airship damage, kill and death dictionaries are created
 * during faction setup, fed by AddDamageRecord during play and read when the result screen is
 * built. The battle-intensity music switch is raised as ships lose integrity and is sent to Wwise
 * on the main camera.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Narrative;
using PluggableAI;
using SpoilOfWar;
using UnityEngine;

public class PVPBattleManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in the inspector; nothing in this class reads it.
    /// </summary>
    [SerializeField]
    [Header("Data")]
    private State[] aiGoalStates;
    public float EngagementArea;
    [SerializeField]
    private float spawnDistance;
    /// <summary>
    /// Number of frames between win checks, so the result is checked on frames divisible by 3.
    /// </summary>
    private const int UPDATE_INTERVAL = 3;
    [SerializeField]
    [Header("GUI")]
    private SpoilOfWarPanel spoilOfWarPanel;
    [SerializeField]
    private BoardingActionUI boardingActionUI;
    [SerializeField]
    private BattleUiController battleUi;
    [SerializeField]
    private BattleResultPanel battleResultPanel;
    [SerializeField]
    private PvpSurrenderedPanel pvpSurrenderedPanel;
    public static PVPBattleManager inst;
    /// <summary>
    /// Maps each Faction to its PVPAirship-to-Airship pairs. A key is created for every enum value,
    /// even one with no ships, and the Airship value may be null.
    /// </summary>
    private Dictionary<Faction, Dictionary<PVPAirship, Airship>> teamShips;
    public Airship playerAirship;
    /// <summary>
    /// Cleared and refilled with the non-null enemy-team ships in InitAirshipFaction. Every debug
    /// helper and end-of-battle effect on the enemy side iterates this list.
    /// </summary>
    private List<Airship> enemyAirships;
    private GAME_STATE currentState;
    private BattleSituationManager situationManager;
    private BoardingActionManager boardingAction;
    private RammingCollision rammingCollision;
    private PVPController pvpController;
    private float retreatTimer;
    private BGM_SWITCH currentBGMswitch;
    /// <summary>
    /// Each value's name is sent as the Wwise switch state. sw1 is set at init, sw2 at battle
    /// start, sw3 and sw4 as integrity drops, and sw5 for the result sequence.
    /// </summary>
    private enum BGM_SWITCH
    {
        sw1,
        sw2,
        sw3,
        sw4,
        sw5
    }
    /// <summary>
    /// These five tables are keyed by Airship and filled with zeros for every non-null ship at
    /// faction setup; indexing any other airship throws KeyNotFoundException.
    /// </summary>
    private Dictionary<Airship, int> takenDamageRecorded;
    private Dictionary<Airship, int> damageRecorded;
    private Dictionary<Airship, int> topDamageRecorded;
    private Dictionary<Airship, int> killRecorded;
    private Dictionary<Airship, int> deathRecorded;
    /// <summary>
    /// Cached Faction enum values, which fix the order teams are created in and visited in during
    /// win checks and the kill/death table.
    /// </summary>
    private Array cacheFaction;
    public BattleResultPanel BattleResultPanel => battleResultPanel;
    public BattleUiController BattleUi
    {
        get { return battleUi; }
        set { battleUi = value; }
    }

    private void Awake()
    {
        // The first instance to wake becomes the static instance; later ones leave it unchanged.
        if (inst == null)
        {
            inst = this;
        }

        cacheFaction = Enum.GetValues(typeof(Faction));
        currentState = GAME_STATE.Initialize;
    }

    private void Start()
    {
        // These helpers must exist before InitBattleAirships runs, since every init step uses
        // them.
        situationManager = new BattleSituationManager();
        boardingAction = new BoardingActionManager(boardingActionUI);
        rammingCollision = new RammingCollision();
        enemyAirships = new List<Airship>();
        pvpController = SceneController.Inst.GetGameController<PVPController>();
    }

    /// <summary>
    /// Resets the state and sets up the player, the teams and the resources, leaving the battle in
    /// Conversation until StartShipsBattle is called. The player ship is set up first because
    /// faction setup compares ships against playerAirship.
    /// </summary>
    public void InitBattleAirships(List<PVPAirship> pvpAirships)
    {
        currentState = GAME_STATE.Initialize;
        currentBGMswitch = BGM_SWITCH.sw1;
        situationManager.InitBattleSituation();
        InitPlayerAirship();
        InitAirshipFaction(pvpAirships);
        InitAirshipResource(pvpAirships);
        currentState = GAME_STATE.Conversation;

    }

    public void StartShipsBattle()
    {
        SetBGMSwitch(BGM_SWITCH.sw2);
        currentState = GAME_STATE.GamePlay;

        // Ends setup for the local ship and enters GamePlay, after which UpdateBattleManager
        // starts checking for a winner.
        PersistencePanel.Inst.MessagePanel.PlayTransitionIn();
        PVPAirship localPlayer = pvpController.LocalPlayer;
        localPlayer.Airship.PartSystem.SetDeployAllRiderBay(true);
        localPlayer.Airship.StateController.SetAirshipState(AirshipManager.Inst.battleState);


        // Surrender, loss of commands, loss of drives and power outage each raise the surrendered
        // panel for the local player.
        localPlayer.Airship.ShipEventSystem.onSurrender += () =>
        {
            pvpSurrenderedPanel.PlayTransitionIn();
        };

        localPlayer.Airship.ShipEventSystem.onCommandsDestroyed += () =>
        {
            pvpSurrenderedPanel.PlayTransitionIn();
        };

        localPlayer.Airship.ShipEventSystem.onDrivesDestroyed += () =>
        {
            pvpSurrenderedPanel.PlayTransitionIn();
        };

        localPlayer.Airship.ShipEventSystem.onPoweroutage += () =>
        {
            pvpSurrenderedPanel.PlayTransitionIn();
        };

        localPlayer.PlayerInput.SetDefaultAction();
        if (PersistencePanel.Inst != null)
        {
            PersistencePanel.Inst.OfficerTabsPanel.InitSkillButtons(true, false);
        }

        localPlayer.Airship.AirshipEffect.EnableShieldSound(true);

        localPlayer.ShipIndicator.ShowIndicator(true);

        // Grants 10,000,000 each of ammo, material and fuel to the local ship's fleet resource.
        localPlayer.Airship.ResourceSystem.FleetResource.AddAmmo(10000000);
        localPlayer.Airship.ResourceSystem.FleetResource.AddMaterial(10000000);
        localPlayer.Airship.ResourceSystem.FleetResource.AddFuel(10000000);

        FiringArcManager.inst.ShowFiringArc(true); 
        KillFeedManager.inst.ResetAlreadyReportedShipSinkReason();
        battleUi.PlayTransitionIn();
    }

    /// <summary>
    /// The speech queue advances on every call, even outside GamePlay; the winner check only runs
    /// during GamePlay and only every UPDATE_INTERVAL frames.
    /// </summary>
    public void UpdateBattleManager()
    {
        situationManager.UpdateSpeechQueue();

        if (currentState != GAME_STATE.GamePlay)
        {
            return;
        }

        if (Time.frameCount % UPDATE_INTERVAL == 0)
        {
            CheckBattleResult();
        }

    }

    /// <summary>
    /// Debug-style helpers that act directly on the player ship or on every non-null entry of
    /// enemyAirships.
    /// </summary>
    public void RemovePlayerCrew()
    {
        // Requests removal of 99999 crew, which is a count large enough to strip the ship.
        playerAirship.ResourceSystem.RemoveCrew(99999, false);
    }

    public void RemoveEnemyCrew()
    {
        foreach (Airship enemyAirship in enemyAirships)
        {
            if (enemyAirship == null)
                continue;

            enemyAirship.ResourceSystem.RemoveCrew(99999, false);
        }
    }

    public void DestroyPlayerShip()
    {
        playerAirship.AirshipSink.StartSinking();
    }

    public void DestroyEnemyShip()
    {
        foreach (Airship enemyAirship in enemyAirships)
        {
            if (enemyAirship == null)
                continue;

            enemyAirship.AirshipSink.StartSinking();
        }

    }

    public void RepairEnemyShip()
    {
        foreach (Airship enemyAirship in enemyAirships)
        {
            if (enemyAirship == null)
                continue;

            enemyAirship.PartSystem.RepairAllParts();
        }
    }

    /// <summary>
    /// Despite the names, these toggle targeting on the player ship's own parts.
    /// </summary>
    public void EnemyUnableTargeting()
    {
        playerAirship.PartSystem.SetAllPartsEnableTargeting(false);
    }

    public void EnemyCanTargeting()
    {
        playerAirship.PartSystem.SetAllPartsEnableTargeting(true);
    }

    /// <summary>
    /// Takes the player ship from PlayerManager, registers it for boarding, applies the
    /// firing-chain preset of the selected loadout and binds it to speech and UI.
    /// </summary>
    private void InitPlayerAirship()
    {

        playerAirship = PlayerManager.Inst.Airship.GetPlayerShip();

        boardingAction.AddPlayerSideAirship(playerAirship, true);

        int presetIndex = PlayerManager.Inst.Loadout.CurrentLoadoutDetailData.SelectingPresetIndex;
        FiringChainTypes[] shipPreset = PlayerManager.Inst.Loadout.GetPresetByShipID(PlayerManager.Inst.Loadout.CurrentSelectedIndex, presetIndex);
        playerAirship.StateController.SetupFiringChain(shipPreset);

        situationManager.BindingPlayerAirship(playerAirship);

        // Fills the player's fleet to its maximum values and assigns it to the ship once the fleet
        // has finished initializing.
        PlayerManager.Inst.Airship.FleetResource.InitializeFleet(new List<Airship>() { playerAirship }, () =>
        {
            PlayerManager.Inst.Airship.FleetResource.ForceApplyFleetCurrentValuesToMax(playerAirship);
            playerAirship.ResourceSystem.SetFleetResource(PlayerManager.Inst.Airship.FleetResource);
        });

        battleUi.SetupPlayerShip(PlayerManager.Inst.Airship.GetPlayerShipPointer().GetShip(), true);

        FloatingTextManager.inst.CreateTargetingIndicators(playerAirship);
    }

    /// <summary>
    /// Rebuilds all stat tables and team maps from scratch, so calling it again discards earlier
    /// records.
    /// </summary>
    private void InitAirshipFaction(List<PVPAirship> pvpAirships)
    {
        takenDamageRecorded = new Dictionary<Airship, int>();
        topDamageRecorded = new Dictionary<Airship, int>();
        damageRecorded = new Dictionary<Airship, int>();
        killRecorded = new Dictionary<Airship, int>();
        deathRecorded = new Dictionary<Airship, int>();

        teamShips = new Dictionary<Faction, Dictionary<PVPAirship, Airship>>();

        foreach (Faction value in cacheFaction)
        {
            teamShips.Add(value, new Dictionary<PVPAirship, Airship>());
        }
        foreach (PVPAirship airship in pvpAirships)
        {
            // TeamIndex 0 goes to WhiteFaction and any other index to BlackFaction; a ship with
            // index 1 or 2 ends up in Black.
            Faction teamFaction = airship.TeamIndex == 0 ? Faction.WhiteFaction : Faction.BlackFaction;
            teamShips[teamFaction].Add(airship, airship.Airship);

            // A null Airship still takes a team slot but gets no stat entries, so later code must
            // null-check before indexing the tables.
            if (airship.Airship != null)
            {
                takenDamageRecorded.Add(airship.Airship, 0);
                damageRecorded.Add(airship.Airship, 0);
                topDamageRecorded.Add(airship.Airship, 0);
                killRecorded.Add(airship.Airship, 0);
                deathRecorded.Add(airship.Airship, 0);
            }
        }

        //Fetch all faction and pass them to their respective enemies
        Faction enemyFaction = GetEnemyFaction();
        Faction allyFaction = GetAllyFaction();
        // This snapshot of ally ships, including the player and any null entries, is given to
        // every enemy ship as its targets.
        List<Airship> allyShips = teamShips[allyFaction].Values.ToList();



        if (playerAirship != null)
        {
            playerAirship.StateController.SetupEnemyShip(enemyAirships);
        }
        enemyAirships.Clear();
        foreach (Airship enemyShip in teamShips[enemyFaction].Values)
        {
            if (enemyShip == null)
                continue;

            enemyShip.StateController.SetupEnemyShip(allyShips);
            enemyAirships.Add(enemyShip);
        }

        battleUi.SetupEnemyShip(enemyAirships, true);

        List<Airship> validAllyShips = new List<Airship>();

        // Walks the allies backwards, skipping null and the player ship, so validAllyShips ends up
        // in reverse order.
        for (int i = allyShips.Count - 1; i >= 0; i--)
        {
            Airship allyShip = allyShips[i];
            if (allyShip == null)
                continue;

            if(allyShip == playerAirship)
                continue;

            allyShip.StateController.SetupEnemyShip(enemyAirships);
            validAllyShips.Add(allyShip);
        }

        battleUi.SetupAllyShip(validAllyShips, true);

        foreach(PVPAirship pvpPlayer in pvpController.PvpPlayers)
        {
            // Name labels are made only for players who have not despawned.
            if (pvpController.DespawnedPlayers.Contains(pvpPlayer) == false)
            {
                FloatingTextManager.inst.CreatePvpNameIndicator(pvpPlayer);
            }
        }
    }

    /// <summary>
    /// Gives every non-player, non-null ship its own fleet resource topped up to maximum. The
    /// player is skipped because it already shares PlayerManager's fleet resource.
    /// </summary>
    private void InitAirshipResource(List<PVPAirship> pvpAirships)
    {
        foreach (PVPAirship pvpAirship in pvpAirships)
        {
            if (pvpAirship.Airship == playerAirship)
                continue;

            if (pvpAirship.Airship == null)
                continue;

            FleetResource tmpFleetResource = new FleetResource();
            tmpFleetResource.InitializeFleet(new List<Airship>() { pvpAirship.Airship }, () =>
            {
                tmpFleetResource.ForceApplyFleetCurrentValuesToMax(pvpAirship.Airship);
                pvpAirship.Airship.ResourceSystem.SetFleetResource(tmpFleetResource);
            });

        }
    }

    /// <summary>
    /// The state moves to GameResult before the coroutine starts, so later UpdateBattleManager
    /// calls return early and the sequence runs only once.
    /// </summary>
    private void CheckBattleResult()
    {
        if (IsOneFactionLeft())
        {
            bool isPlayerFactionWon = CheckIsPlayerFactionWon();


            currentState = GAME_STATE.GameResult;
            StartCoroutine(StartResultSequence(isPlayerFactionWon));


        }
    }

    /// <summary>
    /// The player's team wins if any non-null ally ship is not down; an ally team of only null
    /// entries counts as a loss.
    /// </summary>
    private bool CheckIsPlayerFactionWon()
    {
        Faction allyFaction = GetAllyFaction();

        foreach (Airship ship in teamShips[allyFaction].Values)
        {
            if (ship == null)
                continue;

            if (ship.IsShipDown() == false)
            {
                return true;
            }
        }

        return false;
    }


    /// <summary>
    /// Returns true as soon as any faction has zero ships that are not down, including a faction
    /// with no non-null ships. The check also raises the music intensity as a side effect.
    /// </summary>
    private bool IsOneFactionLeft()
    {


        foreach (Faction item in cacheFaction)
        {
            int shipCounter = 0;
            foreach (Airship ship in teamShips[item].Values)
            {
                if (ship == null)
                    continue;

                // Each ship is compared against the current level, so one pass can step from sw2
                // to sw3 and then sw4. For example, a ship at 400 of 1000 integrity (0.4) moves
                // sw2 to sw3, and a later ship at 250/1000 (0.25) moves it to sw4.
                if(currentBGMswitch == BGM_SWITCH.sw2)
                {
                    if((float)ship.ResourceSystem.AllPartIntegrity / (float)ship.PerformanceSystem.GetTotalHitPoint() <= 0.5f)
                    {
                        SetBGMSwitch(BGM_SWITCH.sw3);
                    }
                }    
                else if(currentBGMswitch == BGM_SWITCH.sw3)
                {
                    if((float)ship.ResourceSystem.AllPartIntegrity / (float)ship.PerformanceSystem.GetTotalHitPoint() <= 0.3f)
                    {
                        SetBGMSwitch(BGM_SWITCH.sw4);
                    }
                }
                if (ship.IsShipDown() == false)
                {
                    shipCounter++;
                }
            }

            // Returning here stops the loop, so ships of factions not yet visited are not checked
            // for music changes on this frame.
            if (shipCounter == 0)
            {
                return true;
            }
        }

        return false;
    }

    private Faction GetAllyFaction()
    {
        // Team 0 is White and any other team is Black, matching the rule used when sorting ships
        // into teams.
        return pvpController.GetPlayerTeam() == 0 ? Faction.WhiteFaction : Faction.BlackFaction;
    }

    private Faction GetEnemyFaction()
    {
        return pvpController.GetPlayerTeam() == 0 ? Faction.BlackFaction : Faction.WhiteFaction;
    }

    private void ShowGameResultText(bool isPlayerFactionWon)
    {

        if (isPlayerFactionWon)
        {
            AkSoundEngine.PostEvent("Play_Transit_Victory_Minor", CameraManager.Inst.MainCamera.gameObject);
        }
        else
        {
            AkSoundEngine.PostEvent("Play_Transit_Defeated", CameraManager.Inst.MainCamera.gameObject);
        }

        // Shows the summary for 3 seconds with no reward data and an empty text.
        PersistencePanel.Inst.DisplayBattleSummaryPanel(isPlayerFactionWon, null, 3f, "");




    }

    /// <summary>
    /// Timeline: UI and control are torn down at once; after 3 s the ships are idled and the losing
    /// side is given its destruction effects; after 1 s more the ambient track and summary play;
    /// after 3 s more the result screen opens, about 7 s in total.
    /// </summary>
    private IEnumerator StartResultSequence(bool isPlayerFactionWon)
    {
        BattleUiTransitionOut();
        PersistencePanel.Inst.MessagePanel.PlayTransitionOut();
        FloatingTextManager.inst.ClearTargetingIndicators();
        PersistencePanel.Inst.CloseAllShipInformationPopups();
        AAFreeCamera.SetAllowFreeCamMode(false);
        SetBGMSwitch(BGM_SWITCH.sw5);
        PVPAirship localPlayer = pvpController.LocalPlayer;
        localPlayer.ShipIndicator.ShowIndicator(false);

        FiringArcManager.inst.ShowFiringArc(false);

        // Input and rider bays are switched off before the wait so the player cannot keep fighting
        // during the pause.
        localPlayer.PlayerInput.SetShipControlEnable(false);
        localPlayer.Airship.PartSystem.SetDeployAllRiderBay(false);

        situationManager.ClearRemainingSpeech();

        yield return new WaitForSeconds(3);

        PersistencePanel.Inst.ContextSensitivePanel.CancelTriggerEvent(ContextSensitivePanel.ContextTypes.FireWeapon);
        PersistencePanel.Inst.ContextSensitivePanel.CancelTriggerEvent(ContextSensitivePanel.ContextTypes.BattleMovement);

        DeactivateAllShip();

        // On a win every enemy ship decays, explodes and sinks; on a loss only the player's own
        // ship does, not its allies.
        PlayDecayAndTurnOffTrail(isPlayerFactionWon);
        PlayExplosion(isPlayerFactionWon);
        PlayShipSinking(isPlayerFactionWon);
        PlayBattleObjectiveTransitionOut();

        yield return new WaitForSeconds(1);

        AkSoundEngine.PostEvent("Play_Amb_Travel_Cruise", CameraManager.Inst.MainCamera.gameObject);
        ShowGameResultText(isPlayerFactionWon);

        yield return new WaitForSeconds(3);

        OpenPVPResultScreen();

        pvpSurrenderedPanel.PlayTransitionOut();
    }

    /// <summary>
    /// Hides the battle HUD and unbinds every ship from it; also called on its own outside the
    /// result sequence.
    /// </summary>
    public void BattleUiTransitionOut()
    {
        PersistencePanel.Inst.OfficerTabsPanel.EndBattle();
        PersistencePanel.Inst.EnemyOfficerTabsPanel.EndBattle();
        FloatingTextManager.inst.ClearPvpNameIndicator();
        battleUi.PlayTransitionOutAndUnregisterEvent();
        battleUi.UnbindPlayerShip();
        battleUi.UnbindEnemyShip();
        battleUi.UnbindAllyShip();
        boardingAction.HideBoarding();
    }

    /// <summary>
    /// Any state other than GamePlay stops UpdateBattleManager from checking for a winner.
    /// </summary>
    public void SetLeaveBattle()
    {
        currentState = GAME_STATE.None;
    }

    /// <summary>
    /// Builds both result tables from the stat dictionaries. counter is the panel's team slot, 0
    /// for the first faction visited and 1 for the next.
    /// </summary>
    private void OpenPVPResultScreen()
    {
        //Fields for team 
        int counter = 0;
        foreach (KeyValuePair<Faction, Dictionary<PVPAirship, Airship>> item in teamShips)
        {

            Faction faction = item.Key;

            int win = 0;
            // Arrays are sized to the whole team, null ships included, so slot indices line up
            // with the team's entry order.
            int packSize = item.Value.Count;
            int[] damages = new int[packSize];
            int[] damageTaken = new int[packSize];
            int[] topDamages = new int[packSize];
            ShipData[] ships = new ShipData[packSize];

            int shipCounter = 0;
            foreach (Airship ship in item.Value.Values)
            {
                if (ship != null)
                {
                    PVPAirship pvpShipItem = pvpController.GetPVPAirship(ship);

                    // A team whose ships are not all down is marked winner; any ship that is down
                    // gets one death here.
                    if (ship.IsShipDown() == false)
                    {
                        win ++;
                    }
                    else
                    {
                        deathRecorded[ship] += 1;

                        //increment kill
                        if(pvpShipItem.GetLastShotAirship() != null )
                        {
                            killRecorded[pvpShipItem.GetLastShotAirship()] += 1;
                        }


                    }

                    ships[shipCounter] = pvpShipItem.playerShipData.ToShipData();
                    damages[shipCounter] = damageRecorded[ship];
                    damageTaken[shipCounter] = takenDamageRecorded[ship];
                    topDamages[shipCounter] = topDamageRecorded[ship];
                }
                else
                {
                    ships[shipCounter] = null;
                    damages[shipCounter] = 0;
                    damageTaken[shipCounter] = 0;
                    topDamages[shipCounter] = 0;
                }



                shipCounter++;
            }


            string battlePackLocaleKey = "";
            // The white faction is labelled with the blue-team text key and any other faction with
            // the red-team key.
            if (faction == Faction.WhiteFaction)
            {
                battlePackLocaleKey = "pvp_lobby_blueteam";
            }
            else
            {
                battlePackLocaleKey = "pvp_lobby_redteam";
            }

            battleResultPanel.SetupFactionBattleResult(counter, battlePackLocaleKey, ships, damages, topDamages, damageTaken);

            if (win > 0)
            {
                battleResultPanel.SetFactionWinner(counter);
            }

            counter++;
        }

        //Show kill death
        counter = 0;
        foreach (Faction faction in cacheFaction)
        {
            int packSize = teamShips[faction].Values.Count;

            int[] kills = new int[packSize];
            int[] deaths = new int[packSize];

            int shipCounter = 0;
            foreach (Airship ship in teamShips[faction].Values)
            {
                if (ship != null)
                {
                    kills[shipCounter] = killRecorded[ship];
                    deaths[shipCounter] = deathRecorded[ship];
                }
                else
                {
                    kills[shipCounter] = 0;
                    deaths[shipCounter] = 0;
                }
                
                shipCounter++;
            }


            battleResultPanel.SetupFactionKillDeath(counter, kills, deaths);
            counter++;
        }






        battleResultPanel.OpenPopup();

        // After the panel opens, the controller is asked to check whether every player has chosen
        // to play again.
        pvpController.CheckPlayerAllPlayAgain();
    }

    /// <summary>
    /// Clears skills, retreat and surrender flags and shield sounds on the player and all enemy
    /// ships, and puts them in the idle state, so no AI or player action runs during the end
    /// effects. Allied AI ships are not reset here.
    /// </summary>
    private void DeactivateAllShip()
    {

        playerAirship.OfficerSkillSystem.DeactivateAllCurrentSkills();
        playerAirship.StateController.SetAirshipState(AirshipManager.Inst.idleState);
        playerAirship.StateController.IsRetreating = false;
        playerAirship.StateController.IsSurrender = false;
        playerAirship.StateController.IsRetreated = false;
        playerAirship.AirshipEffect.StopAllShieldVfxSounds();

        foreach (Airship enemyAirship in enemyAirships)
        {
            if (enemyAirship == null)
                continue;

            enemyAirship.OfficerSkillSystem.DeactivateAllCurrentSkills();
            enemyAirship.StateController.SetAirshipState(AirshipManager.Inst.idleState);
            enemyAirship.StateController.IsRetreating = false;
            enemyAirship.StateController.IsSurrender = false;
            enemyAirship.StateController.IsRetreated = false;
            if (enemyAirship.AirshipEffect != null)
            {
                enemyAirship.AirshipEffect.StopAllShieldVfxSounds();
            }
        }

    }

    private void PlayExplosion(bool isVictory)
    {
        if (isVictory)
        {
            foreach (Airship enemyAirship in enemyAirships)
            {
                if (enemyAirship == null)
                    continue;

                enemyAirship.AirshipSink.StartPlayExplosion();
            }
        }
        else
        {
            // A defeat adds a base camera shake of strength 1 before the player ship explodes.
            CameraManager.Inst.ShakeCamera(AbstractCamera.CameraShakeType.BaseShake, 1);
            playerAirship.AirshipSink.StartPlayExplosion();
        }
    }



    private void PlayDecayAndTurnOffTrail(bool isVictory)
    {
        if (isVictory)
        {
            foreach (Airship enemyAirship in enemyAirships)
            {
                if (enemyAirship == null)
                    continue;


                if (enemyAirship.AirshipSink != null)
                {
                    enemyAirship.AirshipSink.StartPlayDecay();
                }

                if (enemyAirship.AirshipEffect != null)
                {
                    enemyAirship.AirshipEffect.TrailTurnOff();
                }
                    
            }
        }
        else
        {
            playerAirship.AirshipSink.StartPlayDecay();
            playerAirship.AirshipEffect.TrailTurnOff();
        }
    }

    private void PlayShipSinking(bool isVictory)
    {
        if (isVictory)
        {
            foreach (Airship enemyAirship in enemyAirships)
            {
                if (enemyAirship == null)
                    continue;

                enemyAirship.AirshipSink.StartSinking();
            }
        }
        else
        {
            playerAirship.AirshipSink.StartSinking();
        }
    }

    private void SetBGMSwitch(BGM_SWITCH bgmSwitch)
    {
        currentBGMswitch = bgmSwitch;
        // The Battle_Intensity switch takes the enum name as its state, for example "sw3".
        AkSoundEngine.SetSwitch("Battle_Intensity", currentBGMswitch.ToString(), CameraManager.Inst.MainCamera.gameObject);
    }

    #region Public Methods - True Damage Recording
    /// <summary>
    /// Adds one hit to the shooter's dealt total and the target's taken total, and keeps the
    /// shooter's largest single hit. Hits of 120 then 80 give 200 dealt and a top hit of 120. Both
    /// ships must have been registered at faction setup.
    /// </summary>
    public void AddDamageRecord(Airship firing, Airship taking, int damage)
    {
        takenDamageRecorded[taking] += damage;
        damageRecorded[firing] += damage;

        if (damage > topDamageRecorded[firing])
        {
            topDamageRecorded[firing] = damage;
        }
    }
    #endregion

    #region Public Methods - For General Query
    public GAME_STATE GetCurrentGameState()
    {
        return currentState;
    }
    /// <summary>
    /// Returns the live list, not a copy, so callers see later changes to it.
    /// </summary>
    public List<Airship> GetEnemyShips()
    {
        return enemyAirships;
    }
    /// <summary>
    /// Returns null for an index at or past the end; the index must not be negative.
    /// </summary>
    public Airship GetEnemyShip(int index)
    {
        if (enemyAirships != null && enemyAirships.Count > index)
        {
            return enemyAirships[index];
        }
        return null;
    }
    #endregion
    #region Previously Battle Result Methods
    public void UpdatePlayAgainText(int current, int capacity)
    {
        // Formats the localized play-again label with a count, for example "Play Again (2/4)" for
        // 2 of 4 players.
        battleResultPanel.SetPlayAgainText(string.Format("{0} ({1}/{2})", LocalizationManager.Inst.GetLocalizedValue("battle_summary_playagain"), current, capacity));
    }
    #endregion

    #region Previously Specific Air Battle Event Methods
    private void PlayBattleObjectiveClearedSlash()
    {
        pvpController.PlayBattleObjectiveClearedSlash();
    }
    private void PlayBattleObjectiveTransitionOut()
    {
        pvpController.PlayBattleObjectiveTransitionOut();
    }
    public void StateAuthorityChanged()
    {
        Debug.Log("StateAuthorityChanged");
    }
    #endregion

    /// <summary>
    /// With isBattle false, only the officer tabs are ended; otherwise it also clears the HUD,
    /// boarding UI and team and targeting indicators, without unbinding the enemy and ally ships as
    /// BattleUiTransitionOut does.
    /// </summary>
    public void CleanupUiFromBattleScene(bool isBattle = true)
    {
        PersistencePanel.Inst.OfficerTabsPanel.EndBattle();
        PersistencePanel.Inst.EnemyOfficerTabsPanel.EndBattle();
        if (isBattle)
        {
            battleUi.PlayTransitionOutAndUnregisterEvent();
            battleUi.UnbindPlayerShip();
            boardingAction.HideBoarding();
            FloatingTextManager.inst.ClearTeamIndicator();
            FloatingTextManager.inst.ClearTargetingIndicators();
        }
    }
}
