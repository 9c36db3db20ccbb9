/*
 * Runs the fleet-wide cruising drive. InitializeFleet caches the travel controller and takes the
 * largest readying and priming times in the fleet. ReadyingDrive waits the readying time;
 * StartPrimingDrive runs a one-per-second countdown whose end activates the drive and calls
 * StartIncreasingThrustBySec, which pauses regular fuel consumption, charges one cruising cost at
 * once and starts a ramp adding each ship's per-second bonus until every ship reaches its total
 * bonus. Running out of fuel, interruption or cancel all go through CancelCruising, which stops
 * the coroutines and resets acceleration, sound and UI; dialogues are deferred to the end of the
 * frame and recheck their conditions there.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class AirshipCruisingProcesser : AirshipCruisingProcesserBase
{
    private TravelController travelController;
    /// <summary>
    /// Pending end-of-frame dialogue calls; each is stopped before being restarted, so at most one
    /// of each kind is queued.
    /// </summary>
    private Coroutine callFuelDiredDialogue;
    private Coroutine primingDriveDialogue;
    private Coroutine driveActivatedDialogue;
    public static readonly string PrimingDriveDialog = "onprimingdrive";
    public static readonly string DriveActivatedDialog = "ondriveactivated";
    public static readonly string FuelDriedDialog = "onfueldried";

    /// <summary>
    /// Longest readying time of any ship, so the fleet waits for its slowest member.
    /// </summary>
    public float fleetReadyingTime { get; private set; }
    float fleetPrimingDriveTime;

    /// <summary>
    /// Set by InterruptCruising and cleared only by ResetInterruptByLocationPoint.
    /// </summary>
    public bool IsInterruptByLocationPoint { get; private set; }

    public override void InitializeFleet(List<Airship> fleet)
    {
        base.InitializeFleet(fleet);

        GetTravelController();
        
        GetFleetReadyingTime(fleet);
        GetFleetPrimingTime(fleet);
    }

    private void GetFleetReadyingTime(List<Airship> fleet)
    {
        fleetReadyingTime = 0;
        // Keeps the maximum: ships with 3, 7 and 5 give 7; an empty fleet leaves 0.
        foreach (var ship in fleet)
        {
            if (fleetReadyingTime < ship.PerformanceSystem.CurrentDriveReadyingTime)
            {
                fleetReadyingTime = ship.PerformanceSystem.CurrentDriveReadyingTime;
            }
        }
    }

    private void GetFleetPrimingTime(List<Airship> fleet)
    {
        fleetPrimingDriveTime = 0;
        foreach (var ship in fleet)
        {
            if (fleetPrimingDriveTime < ship.PerformanceSystem.CurrentDrivePrimingTime)
            {
                fleetPrimingDriveTime = ship.PerformanceSystem.CurrentDrivePrimingTime;
            }
        }
    }
    private void GetTravelController()
    {
        // Looks up only while still null and once a SceneController exists, so later calls retry
        // if the scene was not ready yet.
        if (travelController == null && SceneController.Inst != null)
            travelController = SceneController.Inst.GetGameController<TravelController>();
    }
    protected override bool FuelConditionPassed()
    {
        // Requires fuel above the limit plus (factor − 1) times the limit truncated to int: with a
        // limit of 10 and a factor of 3, fuel must exceed 10 + 2·10 = 30.
        return PlayerManager.Inst.Airship.FleetResource.CurrentFleetFuel > totalFleetFuelLimitConsumption + ((totalFleetLimitMaxAccelerateFactor - 1) * (int)totalFleetFuelLimitConsumption); //Added in case of consumption greater than max one
    }

    /// <summary>
    /// This function will process fuel consumption.
    /// And checking if the fuel has been consumed last increment or not.
    /// If so will call notification to end lasted consumption.
    /// </summary>
    public void ProcessAirshipCruisingFuelConsumption(bool byPassConsumption = false)
    {
        // The bypass lets StartIncreasingThrustBySec charge once while AllowFuelConsumption is
        // still false.
        if (!AllowFuelConsumption && !byPassConsumption)
            return;

        if (isInterrupted || IsCanceled)
            return;

        FindMaxAccelerateFactorAndFuelLimit();
        currentCruisingCost = GetCruisingCost();

        //Added in case of consumption greater than max one
        if (PlayerManager.Inst.Airship.FleetResource.CurrentFleetFuel > currentCruisingCost)
            PlayerManager.Inst.Airship.FleetResource.ConsumeFuel(currentCruisingCost);
        else
        {
            if (callFuelDiredDialogue != null)
            {
                StopCoroutine(callFuelDiredDialogue);
                callFuelDiredDialogue = null;
            }

            // At end of frame the message shows only in travel mode, and cruising is cancelled
            // only if the drive is already active, so a shortage during priming just shows the
            // message.
            callFuelDiredDialogue = StartCoroutine(DelayCallDialogue(() =>
            {
                if (SceneController.Inst.GetCurrentGameMode() == AbstractGameModeController.GameMode.TRAVEL && travelController != null)
                    travelController.ShowFuelDried();

                if (driveIsActivated)
                    CancelCruising();
            }));
        }

        // Data is flagged changed on every call that passed the guards, whether or not fuel was
        // consumed.
        PlayerManager.Inst.Profile.SetDataChanged();
        PlayerManager.Inst.Notification.SetDataChanged();
        PlayerManager.Inst.Inventory.SetDataChanged();
        PlayerManager.Inst.GameSession.SetDataChanged();
    }

    private void AutoConsumeFuelCrate()
    {
        // Crates are used only if their combined fuel beats the cost: 3 crates of 50 against a
        // cost of 120 gives 150 > 120, so crates are opened one by one until fuel exceeds the
        // cost, which is then paid once.
        if (PlayerManager.Inst.Airship.FleetResource.FleetFuelCrateAmount > 0)
        {
            if (PlayerManager.Inst.Airship.FleetResource.FleetFuelCrateAmount * PlayerManager.Inst.Airship.FleetResource.FuelCrateAddAmount > currentCruisingCost)
            {
                for (int i = 0; i < PlayerManager.Inst.Airship.FleetResource.FleetFuelCrateAmount; i++)
                {
                    ConsumeFuelCrateWithFullCheck();

                    if (PlayerManager.Inst.Airship.FleetResource.CurrentFleetFuel > currentCruisingCost)
                    {
                        PlayerManager.Inst.Airship.FleetResource.ConsumeFuel(currentCruisingCost);
                        break;
                    }
                }
            }
            else
            {
                // Too little crate fuel takes the same dried-up path as having no crates; unlike
                // ProcessAirshipCruisingFuelConsumption, these messages do not check the game
                // mode.
                if (callFuelDiredDialogue != null)
                {
                    StopCoroutine(callFuelDiredDialogue);
                    callFuelDiredDialogue = null;
                }

                callFuelDiredDialogue = StartCoroutine(DelayCallDialogue(() =>
                {
                    if (travelController != null)
                        travelController.ShowFuelDried();

                    if (driveIsActivated)
                        CancelCruising();
                }));
            }
        }
        else
        {
            if (callFuelDiredDialogue != null)
            {
                StopCoroutine(callFuelDiredDialogue);
                callFuelDiredDialogue = null;
            }

            callFuelDiredDialogue = StartCoroutine(DelayCallDialogue(() =>
            {
                if (travelController != null)
                    travelController.ShowFuelDried();

                if (driveIsActivated)
                    CancelCruising();
            }));
        }
    }

    static bool ConsumeFuelCrateWithFullCheck()
    {
        // A crate is opened only if the result stays strictly below the player ship's total
        // storage; returns false without opening one otherwise.
        if (PlayerManager.Inst.Airship.FleetResource.CurrentFleetFuel + PlayerManager.Inst.Airship.FleetResource.FuelCrateAddAmount < PlayerManager.Inst.Airship.GetPlayerShip().PerformanceSystem.TotalFuelStorage)
        {
            PlayerManager.Inst.Airship.FleetResource.ConsumeFuelCrate(1);
            return true;
        }

        return false;
    }

    public override bool FleetReadyToStartReadyingDrive()
    {
        // Each ship is first marked ready and then checked; the first ship that fails clears its
        // flag and returns false, so later ships are not looked at in that call.
        foreach (var ship in fleetAirship)
        {
            ship.navData.IsReadyToCruise = true;
            ship.navData.DisplayReadyToCruiseFloatingDebug($"FleetReadyToStartReadyingDrive > ready to cruise > AllowManualCruisingCountdown: {AINavManager.Inst.AllowManualCruisingCountdown}");

            // Ships not back on their normal routine count as still avoiding and are not ready.
            if (ship.navData.IsBackToNormalRoutine)
            {
                Vector3 shipRotTarget = ship.transform.position;
                Vector3 shipRotTargetDirection;
                float shipRotAngleRemain;
                float dotDir;
                bool isDirInFront;

                // The flagship aims at its destination; a player flagship with the manual
                // countdown first gets a destination 1000 units straight ahead, so one always
                // exists.
                if(ship.StateController.GetFlagShip() == ship)
                {
                    if(ship.navData.IsPlayer && AINavManager.Inst.AllowManualCruisingCountdown) //Continous thrust when cruising, force setup des ourself based on normal remain des.
                        AINavHelper.SetTargetDesAsNewDestination(ship , ship.transform.position + (ship.transform.forward * 1000));

                    if (ship.StateController.GetDestinationPos() != null)
                    {
                        // The destination is kept in world coordinates and converted to a scene
                        // position before comparing.
                        shipRotTarget = WorldOriginManager.GetScenePosFromWorldCoords(ship.StateController.GetDestinationPos().Value);
                    }
                    else
                    {
                        ship.navData.IsReadyToCruise = false;
                        ship.navData.DisplayReadyToCruiseFloatingDebug($" no des");
                        return false;
                    }
                }
                else if(!ship.StateController.IsInFrontFlagShip)
                {
                    // A follower behind the flagship aims at its first action waypoint; with none,
                    // the target stays its own position, the direction is zero, the dot below is 0
                    // and it reports not ready.
                    if(ship.StateController.IsShipHasLeftBehind)
                    {
                        ship.navData.IsReadyToCruise = false;
                        ship.navData.DisplayReadyToCruiseFloatingDebug($"got left behind {ship.StateController.IsShipHasLeftBehind}");
                        return false;
                    }

                    if(ship.navData.IsReadyToCruise == false)
                    {
                        ship.navData.IsReadyToCruise = true;
                        ship.navData.DisplayReadyToCruiseFloatingDebug("FleetReadyToStartReadyingDrive > ready to cruise");
                    }

                    if (ship != null && ship.StateController.ActionWaypoints != null && ship.StateController.ActionWaypoints.Length > 0)
                    {
                        shipRotTarget = ship.StateController.ActionWaypoints[0].position;
                    }
                }
                else
                {
                    // A follower in front of the flagship is not ready.
                    ship.navData.IsReadyToCruise = false;
                    ship.navData.DisplayReadyToCruiseFloatingDebug("Is in front flag ship");
                    return false;
                }

                
                shipRotTargetDirection = shipRotTarget - ship.transform.position;
                shipRotAngleRemain = Vector3.Angle(shipRotTargetDirection.normalized, ship.transform.forward);

                // For unit vectors the dot is the cosine of the angle between them, so above 0.9
                // means heading within roughly 26 degrees of the target.
                dotDir = Vector3.Dot(ship.transform.forward.normalized, shipRotTargetDirection.normalized);

                isDirInFront = dotDir > 0.9f;

                if (isDirInFront)
                {
                    if (shipRotAngleRemain < 5 || shipRotAngleRemain > -5)
                    {
                        if(ship.navData.IsReadyToCruise == false)
                            ship.navData.IsReadyToCruise = true;
                        ship.navData.DisplayReadyToCruiseFloatingDebug($" finished rot angle remain: {shipRotAngleRemain}| isDirInFront: {isDirInFront} {dotDir}");
                    }
                    else
                    {
                        ship.navData.IsReadyToCruise = false;
                        ship.navData.DisplayReadyToCruiseFloatingDebug($" not finished rot angle remain: {shipRotAngleRemain} | isDirInFront: {isDirInFront} {dotDir}");
                        return false;
                    }
                }
                else
                {
                    ship.navData.IsReadyToCruise = false;
                    ship.navData.DisplayReadyToCruiseFloatingDebug($" not finished both rot angle remain: {shipRotAngleRemain} | and dot isDirInFront: {isDirInFront} {dotDir}");
                    return false;
                }
            }
            else
            {
                ship.navData.IsReadyToCruise = false;
                ship.navData.DisplayReadyToCruiseFloatingDebug($" still avoiding");
                return false;
            }
        }

        // Every ship passed, so the controlling airship's own flag is set too.
        if (airship.navData.IsReadyToCruise == false)
            airship.navData.IsReadyToCruise = true;
        airship.navData.DisplayReadyToCruiseFloatingDebug(" ready to cruise");
        return true;
    }

    public override void ResetCruisingShipUIIndicator()
    {
        base.ResetCruisingShipUIIndicator();

        ShipControllerCanvas.inst.ChangeColorMode(ShipControllerCanvas.SpdIndColor.normal);
        ShipControllerCanvas.inst.SetSpeedMaterialParameters(1, 1);
    }

    protected override void StartPrimingDrive()
    {
        // Ignored while the drive is already active.
        if (!driveIsActivated)
        {
            GetTravelController();

            ShipControllerCanvas.inst.ChangeColorMode(ShipControllerCanvas.SpdIndColor.acceleration);
            ShipControllerCanvas.inst.SetSpeedMaterialParameters(1, 1);

            // Restarting priming cancels a countdown already running.
            if (primingDriveCoroutine != null)
                StopCoroutine(primingDriveCoroutine);

            FloatingTextManager.inst.DisplayTextOverPlayerAirshipInTravel(LocalizationManager.Inst.GetLocalizedValue("travel_floating_primingcruisingdrive"));
            // When the countdown ends it calls StartIncreasingThrustBySec.
            primingDriveCoroutine = StartCoroutine(PrimingDrive(StartIncreasingThrustBySec));


            if (primingDriveDialogue != null)
            {
                StopCoroutine(primingDriveDialogue);
                primingDriveDialogue = null;
            }

            primingDriveDialogue = StartCoroutine(DelayCallDialogue(() =>
            {
                // Rechecked at end of frame: no dialogue if travel mode was left, or the drive was
                // activated or interrupted in the meantime.
                if (SceneController.Inst.GetCurrentGameMode() == AbstractGameModeController.GameMode.TRAVEL && !driveIsActivated && !isInterrupted && travelController != null)
                    travelController.ShowCruisingPrimingDrive();
            }));
        }
    }

    IEnumerator DelayCallDialogue(UnityAction action)
    {
        // Deferring to end of frame lets the action see state changed later in the same frame,
        // such as a cancel straight after a start.
        yield return new WaitForEndOfFrame();
        action?.Invoke();
    }

    protected override void StartIncreasingThrustBySec()
    {
        foreach (var ship in fleetAirship)
        {
            // The temporary factor is seeded with the per-second bonus from before it is
            // recomputed below as total bonus times acceleration factor.
            tempAccelerateFactorDict[ship] = bonusPerSecDict[ship];

            currentAccelerateFactorDict[ship] = airship.PerformanceSystem.CurrentPropulsion;

            bonusPerSecDict[ship] = totalBonusAccelerateDict[ship] * ship.PerformanceSystem.CurrentAccelerationFactor;

            ShipControllerCanvas.inst.SetSpeedMaterialParameters(2, -1);

            GetTravelController();

            // These sound, engine and canvas calls sit inside the per-ship loop, so they repeat
            // once per fleet member.
            AkSoundEngine.PostEvent("Play_Ship_Activate_Cruise_Mode", CameraManager.Inst.MainCamera.gameObject);
            AkSoundEngine.PostEvent("Play_Ship_Cruise_Mode_Hum", CameraManager.Inst.MainCamera.gameObject);
            PlayerManager.Inst.Airship.GetPlayerShip().ShipAnimation.SetEngineSoundState(false);

            // Stops any running ramp; a new one starts below only if the controlling airship has a
            // non-zero bonus.
            if (increasingAccelCoroutine != null)
                StopCoroutine(increasingAccelCoroutine);
        }

        if (totalBonusAccelerateDict[airship] != 0 || bonusPerSecDict[airship] != 0)
        {
            if (delayCallCoroutine != null)
            {
                StopCoroutine(delayCallCoroutine);
                delayCallCoroutine = null;
            }

            // Regular consumption is blocked until the DelayCallFiveSeconds callback re-enables
            // it, while the bypass call right after still charges one cost now.
            AllowFuelConsumption = false;
            delayCallCoroutine = StartCoroutine(DelayCallFiveSeconds(() =>
            {
                AllowFuelConsumption = true;
            }));

            ProcessAirshipCruisingFuelConsumption(true);

            increasingAccelCoroutine = StartCoroutine(IncreasingAcceleration());
        }

        if (driveActivatedDialogue != null)
        {
            StopCoroutine(driveActivatedDialogue);
            driveActivatedDialogue = null;
        }

        driveActivatedDialogue = StartCoroutine(DelayCallDialogue(() =>
        {
            if (SceneController.Inst.GetCurrentGameMode() == AbstractGameModeController.GameMode.TRAVEL && travelController != null)
                travelController.ShowCruisingDriveActivated();
        }));
    }

    protected override IEnumerator IncreasingAcceleration()
    {
        bool tempIsMaxSpeed;
        // Every second, ships still below their total gain one bonus step; for the controlling
        // airship with propulsion 10, total 30, bonus 5 and seed 5, current goes 20, 25, then 30,
        // ending after three ticks.
        do
        {
            yield return new WaitForSeconds(1);
            tempIsMaxSpeed = true;

            foreach (var ship in fleetAirship)
            {
                if(ship.PerformanceSystem.CurrentPropulsion + tempAccelerateFactorDict[ship] < totalBonusAccelerateDict[ship])
                {
                    tempAccelerateFactorDict[ship] += bonusPerSecDict[ship];
                    currentAccelerateFactorDict[ship] = airship.PerformanceSystem.CurrentPropulsion + tempAccelerateFactorDict[ship];

                    if (currentAccelerateFactorDict[ship] >= totalBonusAccelerateDict[ship])
                    {
                        // Clamps the reported factor so it never exceeds the total bonus.
                        currentAccelerateFactorDict[ship] = totalBonusAccelerateDict[ship];
                    }

                    if(ship.PerformanceSystem.CurrentPropulsion + tempAccelerateFactorDict[ship] < totalBonusAccelerateDict[ship])
                    {
                        tempIsMaxSpeed = false;
                    }
                }
            }

            // Fleet speed is recomputed after every tick.
            CalculateCurrentFleetSpeed();
           
        }
        while (!tempIsMaxSpeed);
        // Reached only when no ship can take another step, so the UI switches to top-speed mode.
        ShipControllerCanvas.inst.ChangeColorMode(ShipControllerCanvas.SpdIndColor.highestSpd);
        ShipControllerCanvas.inst.SetSpeedMaterialParameters(3, -1);

        yield return null;
    }

    protected override IEnumerator PrimingDrive(UnityAction onFinishedPriming)
    {
        // A priming time of 7 shows 7, then 6 as localized text, then 5 down to 1 as bare numbers,
        // one per second, finishing after six waits; the clamp below only matters for fractional
        // times such as 1.5 dropping to 0.5.
        float tempPrime = fleetPrimingDriveTime;
        FloatingTextManager.inst.DisplayTextOverPlayerAirshipInTravel(string.Format(LocalizationManager.Inst.GetLocalizedValue("travel_floating_cruisinginseconds"), (int)tempPrime));

        while (tempPrime > 1)
        {
            tempPrime--;

            if(tempPrime > 5)
                FloatingTextManager.inst.DisplayTextOverPlayerAirshipInTravel(string.Format(LocalizationManager.Inst.GetLocalizedValue("travel_floating_cruisinginseconds"), (int)tempPrime));
            else
            {
                if (tempPrime < 1)
                    tempPrime = 1;
                FloatingTextManager.inst.DisplayTextOverPlayerAirshipInTravel(string.Format($"{((int)tempPrime)}"));
            }

            yield return new WaitForSeconds(1);
        }

        // The drive counts as active only after the countdown, and IsCanceled is cleared so the
        // fuel consumption guard passes again.
        driveIsActivated = true;
        IsCanceled = false;
        onFinishedPriming?.Invoke();
    }

    protected override IEnumerator ReadyingDrive(UnityAction onFinishedReady)
    {
        // Marked as started before the wait, not after it.
        isCruisingProcessStarted = true;
        yield return new WaitForSeconds(fleetReadyingTime);
        onFinishedReady?.Invoke();
    }

    public override void InterruptCruising(bool locationPoint = false)
    {
        // Repeat calls return early while isInterrupted stays true.
        if (isInterrupted)
            return;

        isInterrupted = true;

        // Halted is flagged before CancelCruising runs.
        driveIsHalted = true;
        CancelCruising();

        GetTravelController();

        if(DebugConsoleManager.Inst.CruisingDebug)
            airship.navData.DisplayReadyToCruiseFloatingDebug("InterruptCruising");
        FloatingTextManager.inst.DisplayTextOverPlayerAirshipInTravel(LocalizationManager.Inst.GetLocalizedValue("travel_floating_cruisinghalted"));

        IsInterruptByLocationPoint = locationPoint;
    }

    public void ResetInterruptByLocationPoint()
    {
        if (!IsInterruptByLocationPoint)
            return;

        if (IsInterruptByLocationPoint)
        {
            IsInterruptByLocationPoint = false;
        }
    }

    public override void CancelCruising(bool gameControllerBypass = false)
    {
        // Does nothing when no airship is set.
        if (airship == null)
            return;

        // Coroutines stop first so no pending dialogue, countdown or ramp can act after the state
        // is reset below.
        StopAllCoroutine();

        isCruisingProcessStarted = false;
        driveIsActivated = false;

        airship.navData.IsReadyToCruise = false;
        IsCanceled = true;

        foreach (var ship in fleetAirship)
        {
            // Each ship's current factor drops back to the controlling airship's propulsion.
            currentAccelerateFactorDict[ship] = airship.PerformanceSystem.CurrentPropulsion;
        }

        // The stop event is posted only when the flag is set; CallBackFunction sets it again once
        // the event's callback fires, so it is not posted twice before that.
        if (isStopCruisePlaying)
        {
            isStopCruisePlaying = false;
            AkSoundEngine.PostEvent("Stop_Ship_Cruise_Mode_Hum", CameraManager.Inst.MainCamera.gameObject, 1, CallBackFunction, null);

            if(PlayerManager.Inst.Airship.GetPlayerShip())
                PlayerManager.Inst.Airship.GetPlayerShip().ShipAnimation.SetEngineSoundState(true);
        }
        AINavManager.Inst.ResetAllowManualCruisingCountdown();


        // Cancel colours appear only when cruising is allowed or the game controller bypasses; the
        // deactivated dialogue below is shown either way.
        if (allowCruisingProcess || gameControllerBypass)
        {
            ShipControllerCanvas.inst.ChangeColorMode(ShipControllerCanvas.SpdIndColor.cancelDrive);
            ShipControllerCanvas.inst.SetSpeedMaterialParameters(1, -1);

            if (DebugConsoleManager.Inst.CruisingDebug)
                airship.navData.DisplayReadyToCruiseFloatingDebug("CancelCruising");
        }

        if (travelController != null)
        {
            travelController.ShowCruisingDriveDeactivated();
        }

    }

    void CallBackFunction(object in_cookie, AkCallbackType callType, object in_info)
    {
        isStopCruisePlaying = true;
    }

    public override void StopAllCoroutine()
    {
        // Stops this class's dialogue coroutines, then the base ones; the handles here are left
        // non-null.
        if (callFuelDiredDialogue != null)
            StopCoroutine(callFuelDiredDialogue);

        if (primingDriveDialogue != null)
            StopCoroutine(primingDriveDialogue);

        if (driveActivatedDialogue != null)
            StopCoroutine(driveActivatedDialogue);

        base.StopAllCoroutine();
    }
}
