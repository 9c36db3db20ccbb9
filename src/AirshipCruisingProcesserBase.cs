/*
 * Runs a fleet's cruising drive. InitializeFleet works out each ship's thrust cap, including
 * officer skill bonuses summed over the whole fleet, plus the slowest ship's top speed and the
 * fuel cost. ProcessStartingDrive then starts a chain of steps: ReadyingDrive, StartPrimingDrive,
 * PrimingDrive, StartIncreasingThrustBySec and IncreasingAcceleration. In this base class each
 * step calls the next before its first yield, so the chain up to launching IncreasingAcceleration
 * runs inside the starting call. IncreasingAcceleration raises thrust once per second and
 * recomputes each ship's thrust so every ship targets the slowest ship's speed. CancelCruising,
 * also reached through InterruptCruising, stops the coroutines and clears allowCruisingProcess, so
 * ProcessStartingDrive refuses until EnableAllowCruisingProcess(true).
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class AirshipCruisingProcesserBase : MonoBehaviour
{
	/// <summary>
	/// Gate checked by ProcessStartingDrive. InitializeFleet sets it true and CancelCruising clears
	/// it.
	/// </summary>
	protected bool allowCruisingProcess = true;

	/// <summary>
	/// Only CancelCruising writes this, and it only ever clears it.
	/// </summary>
	protected bool isStopCruisePlaying = true;

	/// <summary>
	/// Lead ship, fleet[0]. Its propulsion and navData are used for the fleet in several places,
	/// and CancelCruising does nothing while it is null.
	/// </summary>
	protected Airship airship;

	protected List<Airship> fleetAirship;

	/// <summary>
	/// Extra thrust built up per ship by IncreasingAcceleration. It is empty before
	/// InitializeFleet, which makes CalculateCurrentFleetSpeed return early.
	/// </summary>
	protected Dictionary<Airship, float> tempAccelerateFactorDict;

	[SerializeField]
	protected float totalFleetLimitMaxAccelerateFactor;

	[SerializeField]
	protected float minimumFleetShipMaxSpeed;

	[SerializeField]
	protected int currentCruisingCost;

	[SerializeField]
	protected float totalFleetLimitAccelerateBonus;

	[SerializeField]
	protected float totalFleetFuelLimitConsumption;

	[SerializeField]
	protected float totalSkillDriveBonusRaw;

	[SerializeField]
	protected float totalSkillDriveBonusPercent;

	/// <summary>
	/// Per-ship thrust cap: propulsion times TotalMaxCruisingDriveFactor, plus the fleet's raw and
	/// percent skill bonuses.
	/// </summary>
	protected Dictionary<Airship, float> totalBonusAccelerateDict;

	/// <summary>
	/// Thrust added to a ship on each one-second IncreasingAcceleration tick.
	/// </summary>
	protected Dictionary<Airship, float> bonusPerSecDict;

	protected bool isCruisingProcessStarted;

	protected bool driveIsActivated;

	protected bool driveIsHalted;

	protected bool isInterrupted;

	/// <summary>
	/// Thrust each ship should use now, read through GetCurrentAccelerateFactor.
	/// </summary>
	protected Dictionary<Airship, float> currentAccelerateFactorDict;

	/// <summary>
	/// Each step stops a running copy of its coroutine before starting it again. StopAllCoroutine
	/// stops all four handles.
	/// </summary>
	protected Coroutine readyTheDriveCoroutine;

	protected Coroutine primingDriveCoroutine;

	protected Coroutine increasingAccelCoroutine;

	protected Coroutine delayCallCoroutine;

	public bool AllowCruisingProcess => allowCruisingProcess;

	public bool IsCruisingProcessStarted
	{
		get
		{
			return isCruisingProcessStarted;
		}
		private set
		{
			isCruisingProcessStarted = value;
		}
	}

	public bool DriveIsActivated => driveIsActivated;

	public bool IsInterrupted => isInterrupted;

	public float TotalFleetFuelConsumption => totalFleetFuelLimitConsumption;

	public float TotalFleetLimitMaxAccelerateFactor => totalFleetLimitMaxAccelerateFactor;

	public bool CruisingActionActivate { get; private set; }

	public Dictionary<Airship, float> DefaultShipMaxForwardSpeed { get; protected set; }

	public bool AllowFuelConsumption { get; protected set; }

	public bool IsCanceled { get; protected set; }

	/// <summary>
	/// The fleet must be non-empty, since fleet[0] becomes the lead ship. Every dictionary is
	/// rebuilt, so any earlier acceleration progress is discarded.
	/// </summary>
	public virtual void InitializeFleet(List<Airship> fleet)
	{
		driveIsActivated = false;
		fleetAirship = fleet;
		currentAccelerateFactorDict = new Dictionary<Airship, float>();
		totalBonusAccelerateDict = new Dictionary<Airship, float>();
		bonusPerSecDict = new Dictionary<Airship, float>();
		tempAccelerateFactorDict = new Dictionary<Airship, float>();
		DefaultShipMaxForwardSpeed = new Dictionary<Airship, float>();
		totalFleetLimitAccelerateBonus = 0f;
		totalSkillDriveBonusRaw = 0f;
		totalSkillDriveBonusPercent = 0f;
		airship = fleet[0];
		EnableAllowCruisingProcess(enable: true);
		// Skill totals must be complete before the next loop adds them to each cap.
		foreach (Airship ship in fleet)
		{
			totalSkillDriveBonusRaw += ship.OfficerSkillSystem.ShipCruisingSpeedAmount;
			totalSkillDriveBonusPercent += ship.OfficerSkillSystem.ShipCruisingSpeedPercent;
		}
		foreach (Airship ship in fleet)
		{
			totalBonusAccelerateDict[ship] = ship.PerformanceSystem.FinalForwardPropulsion * ship.PerformanceSystem.TotalMaxCruisingDriveFactor;
			totalBonusAccelerateDict[ship] += totalSkillDriveBonusRaw;
			// The percent bonus applies after the raw one. Propulsion 100 with factor 2 gives 200;
			// raw 10 makes 210; 5 percent adds 10.5, for a cap of 220.5.
			totalBonusAccelerateDict[ship] += totalSkillDriveBonusPercent / 100f * totalBonusAccelerateDict[ship];
			tempAccelerateFactorDict[ship] = 0f;
			bonusPerSecDict[ship] = 0f;
			DefaultShipMaxForwardSpeed[ship] = 0f;
			ship.SetupCruisingProcesser(this);
		}
		// Order matters: FindMaxAccelerateFactorAndFuelLimit divides by the
		// DefaultShipMaxForwardSpeed values filled here.
		CalculateCurrentFleetSpeed();
		FindMaxAccelerateFactorAndFuelLimit();
	}

	public void EnableAllowCruisingProcess(bool enable)
	{
		allowCruisingProcess = enable;
	}

	/// <summary>
	/// Returns true only when this call starts readying. It refuses while the drive is active, when
	/// disallowed, or when the AINavManager cruising toggle is off.
	/// </summary>
	public bool ProcessStartingDrive()
	{
		if (driveIsActivated || !allowCruisingProcess || !AINavManager.Inst.IsCruisingToggleOn)
		{
			return false;
		}
		bool readyToStart = FuelConditionPassed();
		if (readyToStart)
		{
			readyToStart = FleetReadyToStartReadyingDrive();
		}
		if (readyToStart && !isCruisingProcessStarted)
		{
			StartReadyingDrive();
			return true;
		}
		// Conditions failed after readying began: stop readying and flag the interruption.
		// Clearing isCruisingProcessStarted lets a later passing call start again.
		if (!readyToStart && isCruisingProcessStarted)
		{
			if (readyTheDriveCoroutine != null)
			{
				StopCoroutine(readyTheDriveCoroutine);
			}
			isCruisingProcessStarted = false;
			isInterrupted = true;
		}
		return false;
	}

	/// <summary>
	/// Hook for subclasses; the base version always passes.
	/// </summary>
	protected virtual bool FuelConditionPassed()
	{
		return true;
	}

	public int GetCruisingCost()
	{
		// Cost grows with the drive factor above 1. Factor 1.5 and consumption 40 give 0.5 * 40 =
		// 20, factor 1 gives 0, and the int cast truncates toward zero.
		return (int)((totalFleetLimitMaxAccelerateFactor - 1f) * totalFleetFuelLimitConsumption);
	}

	protected void FindMaxAccelerateFactorAndFuelLimit()
	{
		// Null until InitializeFleet runs.
		if (DefaultShipMaxForwardSpeed == null)
		{
			return;
		}
		// The fleet limit is the smallest ship factor. An empty fleet leaves it at float.MaxValue.
		totalFleetLimitMaxAccelerateFactor = float.MaxValue;
		totalFleetFuelLimitConsumption = 0f;
		foreach (Airship ship in fleetAirship)
		{
			if (ship.PerformanceSystem.CurrentMaxCruisingDriveFactor < totalFleetLimitMaxAccelerateFactor)
			{
				totalFleetLimitMaxAccelerateFactor = ship.PerformanceSystem.CurrentMaxCruisingDriveFactor;
			}
		}
		foreach (Airship ship in fleetAirship)
		{
			int totalFuelConsumption = ship.PerformanceSystem.TotalFuelConsumption;
			// Each ship burns fuel in proportion to fleet speed over its own top speed. Fleet
			// speed 10, ship speed 20 and consumption 30 add 15.
			float scaledFuelConsumption = minimumFleetShipMaxSpeed / DefaultShipMaxForwardSpeed[ship] * 100f / 100f * (float)totalFuelConsumption;
			totalFleetFuelLimitConsumption += scaledFuelConsumption;
		}
	}

	public virtual bool FleetReadyToStartReadyingDrive()
	{
		return true;
	}

	public void StartReadyingDrive()
	{
		// Any previous ReadyingDrive is stopped first, so only one chain runs. The halt and
		// interrupt flags are cleared before starting.
		if (!driveIsActivated)
		{
			if (readyTheDriveCoroutine != null)
			{
				StopCoroutine(readyTheDriveCoroutine);
			}
			driveIsHalted = false;
			isInterrupted = false;
			readyTheDriveCoroutine = StartCoroutine(ReadyingDrive(StartPrimingDrive));
		}
	}

	public virtual void ResetCruisingShipUIIndicator()
	{
	}

	/// <summary>
	/// Ships without an entry fall back to their base propulsion.
	/// </summary>
	public float GetCurrentAccelerateFactor(Airship airship)
	{
		if (currentAccelerateFactorDict.ContainsKey(airship))
		{
			return currentAccelerateFactorDict[airship];
		}
		return airship.PerformanceSystem.FinalForwardPropulsion;
	}

	/// <summary>
	/// Second step of the chain, called back by ReadyingDrive.
	/// </summary>
	protected virtual void StartPrimingDrive()
	{
		if (!driveIsActivated)
		{
			if (primingDriveCoroutine != null)
			{
				StopCoroutine(primingDriveCoroutine);
			}
			primingDriveCoroutine = StartCoroutine(PrimingDrive(StartIncreasingThrustBySec));
		}
	}

	/// <summary>
	/// Sets minimumFleetShipMaxSpeed to the slowest ship's terminal speed, then gives each ship the
	/// thrust that holds it at that speed.
	/// </summary>
	protected void CalculateCurrentFleetSpeed()
	{
		if (tempAccelerateFactorDict.Count == 0)
		{
			return;
		}
		minimumFleetShipMaxSpeed = float.MaxValue;
		Airship airship = null;
		foreach (Airship ship in fleetAirship)
		{
			if (!(ship == null))
			{
				if (airship == null)
				{
					airship = ship;
				}
				float totalMass = ship.PerformanceSystem.TotalMass;
				float drag = ship.ShipRigidbody.drag;
				// Base propulsion plus the extra thrust built up so far, capped at the ship's
				// total cap.
				float forwardForce = ship.PerformanceSystem.FinalForwardPropulsion + tempAccelerateFactorDict[ship];
				if (forwardForce >= totalBonusAccelerateDict[ship])
				{
					forwardForce = totalBonusAccelerateDict[ship];
				}
				// Terminal speed under Unity's linear drag, v = (F/m)(1/drag - dt). F 1000, drag
				// 0.5, dt 0.02 and mass 100 give (2000 - 20) / 100 = 19.8.
				float maxForwardSpeed = (forwardForce / drag - Time.fixedDeltaTime * forwardForce) / totalMass;
				DefaultShipMaxForwardSpeed[ship] = maxForwardSpeed;
				if (maxForwardSpeed < minimumFleetShipMaxSpeed)
				{
					minimumFleetShipMaxSpeed = maxForwardSpeed;
				}
			}
		}
		foreach (Airship ship in fleetAirship)
		{
			float totalMass = ship.PerformanceSystem.TotalMass;
			float drag = ship.ShipRigidbody.drag;
			// Inverse of the speed formula: 19.8 * 100 / (2 - 0.02) = 1000. The slowest ship keeps
			// its own thrust, and faster ships get less.
			totalFleetLimitAccelerateBonus = minimumFleetShipMaxSpeed * totalMass / (1f / drag - Time.fixedDeltaTime);
			currentAccelerateFactorDict[ship] = totalFleetLimitAccelerateBonus;
		}
	}

	/// <summary>
	/// Third step: sets the per-second step to cap times CurrentAccelerationFactor, then starts the
	/// ramp and a five-second timer that enables fuel consumption.
	/// </summary>
	protected virtual void StartIncreasingThrustBySec()
	{
		foreach (Airship ship in fleetAirship)
		{
			// Carries the previous step into the accumulator. Both are 0 right after
			// InitializeFleet.
			tempAccelerateFactorDict[ship] = bonusPerSecDict[ship];
			currentAccelerateFactorDict[ship] = airship.PerformanceSystem.CurrentPropulsion;
			bonusPerSecDict[ship] = totalBonusAccelerateDict[ship] * ship.PerformanceSystem.CurrentAccelerationFactor;
			if (increasingAccelCoroutine != null)
			{
				StopCoroutine(increasingAccelCoroutine);
			}
		}
		// Skips the ramp and the fuel timer when the lead ship has neither a cap nor a step.
		if (!(totalBonusAccelerateDict[airship] == 0f) || !(bonusPerSecDict[airship] == 0f))
		{
			if (delayCallCoroutine != null)
			{
				StopCoroutine(delayCallCoroutine);
				delayCallCoroutine = null;
			}
			delayCallCoroutine = StartCoroutine(DelayCallFiveSeconds(delegate
			{
				AllowFuelConsumption = true;
			}));
			increasingAccelCoroutine = StartCoroutine(IncreasingAcceleration());
		}
	}

	/// <summary>
	/// Waits 5 real seconds, using unscaled time.
	/// </summary>
	protected IEnumerator DelayCallFiveSeconds(UnityAction action)
	{
		yield return new WaitForSecondsRealtime(5f);
		action?.Invoke();
	}

	/// <summary>
	/// Uses scaled time, so the ramp pauses while Time.timeScale is 0. The real-time fuel timer
	/// keeps counting.
	/// </summary>
	protected virtual IEnumerator IncreasingAcceleration()
	{
		bool isReachMaximumAccellerate;
		do
		{
			yield return new WaitForSeconds(1f);
			isReachMaximumAccellerate = true;
			foreach (Airship ship in fleetAirship)
			{
				// Only ships still under their cap grow; the others count as finished.
				if (ship.PerformanceSystem.CurrentPropulsion + tempAccelerateFactorDict[ship] < totalBonusAccelerateDict[ship])
				{
					tempAccelerateFactorDict[ship] += bonusPerSecDict[ship];
					currentAccelerateFactorDict[ship] = airship.PerformanceSystem.CurrentPropulsion + tempAccelerateFactorDict[ship];
					// The reported thrust never exceeds the cap.
					if (currentAccelerateFactorDict[ship] >= totalBonusAccelerateDict[ship])
					{
						currentAccelerateFactorDict[ship] = totalBonusAccelerateDict[ship];
					}
					// The loop ends after a tick in which no ship stays under its cap. With cap
					// 220, propulsion 100 and step 50, ticks reach 150, 200, then 250, and it
					// stops after three seconds.
					if (ship.PerformanceSystem.CurrentPropulsion + tempAccelerateFactorDict[ship] < totalBonusAccelerateDict[ship])
					{
						isReachMaximumAccellerate = false;
					}
				}
			}
			// Fleet speed and per-ship targets are recomputed on every tick.
			CalculateCurrentFleetSpeed();
		}
		while (!isReachMaximumAccellerate);
		yield return null;
	}

	/// <summary>
	/// Sets driveIsActivated, which makes ProcessStartingDrive and StartReadyingDrive refuse, then
	/// calls the next step before yielding.
	/// </summary>
	protected virtual IEnumerator PrimingDrive(UnityAction onFinishedPriming)
	{
		driveIsActivated = true;
		IsCanceled = false;
		onFinishedPriming?.Invoke();
		yield return null;
	}

	/// <summary>
	/// First step: sets isCruisingProcessStarted and calls the callback before its first yield. In
	/// this base class the next step therefore runs at once, inside StartCoroutine.
	/// </summary>
	protected virtual IEnumerator ReadyingDrive(UnityAction onFinishedReady)
	{
		Debug.Log("ReadyingDrive".InColor(new Color(1f, 0.69f, 0.71f)));
		isCruisingProcessStarted = true;
		onFinishedReady?.Invoke();
		yield return null;
	}

	public virtual void InterruptCruising(bool locationPoint = false)
	{
		// The isInterrupted guard makes repeat calls do nothing until ResetInterrupt clears it.
		if (!isInterrupted)
		{
			isInterrupted = true;
			driveIsHalted = true;
			CancelCruising();
			if (DebugConsoleManager.Inst.CruisingDebug)
			{
				airship.navData.DisplayReadyToCruiseFloatingDebug("InterruptCruising ");
			}
		}
	}

	/// <summary>
	/// Clears only the interrupt flag. allowCruisingProcess stays as CancelCruising left it, so
	/// EnableAllowCruisingProcess(true) is still needed before the drive can start again.
	/// </summary>
	public void ResumeCruisingAfterInterrupted()
	{
		ResetCruisingShipUIIndicator();
		ResetInterrupt();
	}

	public void ResetInterrupt()
	{
		if (isInterrupted)
		{
			isInterrupted = false;
		}
	}

	public virtual void CancelCruising(bool gameControllerBypass = false)
	{
		// Needs InitializeFleet first; with no lead ship it does nothing.
		if (!(airship == null))
		{
			StopAllCoroutine();
			isCruisingProcessStarted = false;
			driveIsActivated = false;
			AllowFuelConsumption = false;
			airship.navData.IsReadyToCruise = false;
			IsCanceled = true;
			foreach (Airship ship in fleetAirship)
			{
				// Sets every ship's target back to the lead ship's current propulsion.
				currentAccelerateFactorDict[ship] = airship.PerformanceSystem.CurrentPropulsion;
			}
			if (isStopCruisePlaying)
			{
				isStopCruisePlaying = false;
			}
			// The debug display shows only on the call that first clears allowCruisingProcess.
			if (allowCruisingProcess)
			{
				allowCruisingProcess = false;
				airship.navData.DisplayReadyToCruiseFloatingDebug("CancelCruising");
			}
		}
	}

	public float GetMinimumFleetShipMaxSpeed()
	{
		return minimumFleetShipMaxSpeed;
	}

	public void SetCruisingActionActivate(bool activate)
	{
		if (CruisingActionActivate != activate)
		{
			CruisingActionActivate = activate;
		}
	}

	public float GetTotalAccelerateFactor(Airship airship)
	{
		if (totalBonusAccelerateDict.ContainsKey(airship))
		{
			return totalBonusAccelerateDict[airship];
		}
		return airship.PerformanceSystem.FinalForwardPropulsion;
	}

	public float GetFullFleetPotentialCruisingMaxSpeed()
	{
		// Starts at float.MaxValue, which is also the result for an empty fleet.
		float lowestSpeed = float.MaxValue;
		foreach (Airship ship in fleetAirship)
		{
			float fullPotentialCruisingMaxSpeed = GetFullPotentialCruisingMaxSpeed(ship);
			if (fullPotentialCruisingMaxSpeed < lowestSpeed)
			{
				lowestSpeed = fullPotentialCruisingMaxSpeed;
			}
		}
		return lowestSpeed;
	}

	/// <summary>
	/// Uses the stored cap when there is one. Otherwise it uses propulsion times the max drive
	/// factor, without skill bonuses, in the same terminal speed formula.
	/// </summary>
	public float GetFullPotentialCruisingMaxSpeed(Airship airship)
	{
		float finalForwardPropulsion = ((!totalBonusAccelerateDict.ContainsKey(airship)) ? (airship.PerformanceSystem.FinalForwardPropulsion * airship.PerformanceSystem.TotalMaxCruisingDriveFactor) : totalBonusAccelerateDict[airship]);
		float totalMass = airship.PerformanceSystem.TotalMass;
		float drag = airship.ShipRigidbody.drag;
		return (finalForwardPropulsion / drag - Time.fixedDeltaTime * finalForwardPropulsion) / totalMass;
	}

	/// <summary>
	/// Stops every handle that is set but leaves the handles themselves set.
	/// </summary>
	public virtual void StopAllCoroutine()
	{
		if (readyTheDriveCoroutine != null)
		{
			StopCoroutine(readyTheDriveCoroutine);
		}
		if (primingDriveCoroutine != null)
		{
			StopCoroutine(primingDriveCoroutine);
		}
		if (increasingAccelCoroutine != null)
		{
			StopCoroutine(increasingAccelCoroutine);
		}
		if (delayCallCoroutine != null)
		{
			StopCoroutine(delayCallCoroutine);
		}
	}
}
