/*
 * Keeps one pooled amount each of material, fuel and ammo for a whole fleet of airships, bounded
 * by capacities summed from each ship's performance stats, and moves those pools to and from the
 * per-ship detail records held by the player manager. InitializeFleet sets the ship list and
 * capacities, then rebuilds the pools from the stored details. SpendResourceToFleetShipDetail
 * later writes the pools back out ship by ship, and RemoveShipResourceFromFleet works out what a
 * leaving ship carries away. Supply crates are inventory items on the active ship and up to two
 * escorts: the Fetch methods count them, and the Consume methods remove one item at a time and add
 * a fixed amount to a pool or to the player ship's morale or crew. Material changes also run a
 * banded percentage check that queues floating text when the material level moves into another
 * band.
 */
using System.Collections.Generic;
using PlayerData;
using Inventory = PlayerData.Inventory;
using UnityEngine;
using UnityEngine.Events;

public class FleetResource {
	public bool IsInitialized { get; private set; }

	public int CurrentFleetCrew => currentFleetCrew;
	public int CurrentFleetMaterial => currentFleetMaterial;
	public int CurrentFleetFuel => currentFleetFuel;
	public int CurrentFleetAmmo => currentFleetAmmo;

	public int CurrentFleetMaterialCapacity => currentFleetMaterialCapacity;
	public int CurrentFleetFuelCapacity => currentFleetFuelCapacity;
	public int CurrentFleetAmmoCapacity => currentFleetAmmoCapacity;

	public int TotalFleetMaterialCapacity => totalFleetMaterialCapacity;
	public int TotalFleetFuelCapacity => totalFleetFuelCapacity;
	public int TotalFleetAmmoCapacity => totalFleetAmmoCapacity;
	public int TotalFleetCrewCapacity => totalFleetCrewCapacity;

	public int FleetFuelCrateAmount => fuelCrateAmount;
	public int FuelCrateAddAmount => FUEL_CRATE_ADDED;

	public int FleetAmmoCrateAmount => ammoCrateAmount;
	public int AmmoCrateAddAmount => AMMO_CRATE_ADDED;

	public int FleetMaterialCrateAmount => materialCrateAmount;
	public int MaterialCrateAddAmount => MATERIAL_CRATE_ADDED;

	public int TotalFleetMaterialConsumption => totalFleetMaterialConsumption;

	public int FleetMoraleCrateAmount => moraleCrateAmount;

	public int FleetCrewCrateAmount => crewCrateAmount;
	public int MoraleCrateAddAmount => MORALE_CRATE_ADDED;

	/// <summary>
	/// Amount each opened crate adds. Fuel, ammo and material go into the fleet pools through
	/// AddFuel, AddAmmo and AddMaterial, which clamp to capacity; morale and crew go onto the
	/// player ship's resource system only.
	/// </summary>
	private readonly int FUEL_CRATE_ADDED = 7500;
	private readonly int AMMO_CRATE_ADDED = 7200;
	private readonly int MATERIAL_CRATE_ADDED = 1600;
	private readonly int MORALE_CRATE_ADDED = 500;
	private readonly int CREW_CRATE_ADDED = 500;

	/// <summary>
	/// Inventory item IDs for each crate kind; FetchResourceCrate compares them exactly against
	/// item Id, and ConsumeResourceCrate looks items up by the same string.
	/// </summary>
	private readonly string FUEL_CRATE_ID = "consume_fuel0";
	private readonly string AMMO_CRATE_ID = "consume_ammo0";
	private readonly string MATERIAL_CRATE_ID = "consume_material0";
	private readonly string MORALE_CRATE_ID = "consume_morale0";
	private readonly string CREW_CRATE_ID = "consume_crew0";

	/// <summary>
	/// Pooled amounts for the whole fleet, not per ship; after each add, the Cap methods keep
	/// material, fuel and ammo at or below the matching current capacity.
	/// </summary>
	private int currentFleetMaterial;
	private int currentFleetFuel;
	private int currentFleetAmmo;
	private int currentFleetCrew;

	/// <summary>
	/// Current capacities sum each ship's CurrentXStorage and bound the pools; total capacities sum
	/// TotalXStorage and are only exposed through the properties, never used as a bound in this
	/// class.
	/// </summary>
	private int currentFleetMaterialCapacity;
	private int currentFleetFuelCapacity;
	private int currentFleetAmmoCapacity;
	private int totalFleetMaterialCapacity;
	private int totalFleetMaterialConsumption;
	private int totalFleetFuelCapacity;
	private int totalFleetAmmoCapacity;
	private int totalFleetCrewCapacity;

	private int fuelCrateAmount;
	private int ammoCrateAmount;
	private int materialCrateAmount;
	private int moraleCrateAmount;
	private int crewCrateAmount;

	/// <summary>
	/// Set to fleet[0] by InitializeFleet. Crate effects, floating text and crate events all target
	/// this ship, so the crate methods need InitializeFleet to have run first.
	/// </summary>
	private Airship playerAirship;
	private List<Airship> fleetAirship;

	/// <summary>
	/// Written by UpdatePercentageState on every call and read straight afterwards by
	/// CheckFleetMaterialPercentage; true when the new band's enum value is higher than the old
	/// one's.
	/// </summary>
	private bool isPositiveMessageCache;
	/// <summary>
	/// Last band reported for fleet material; UpdatePercentageState changes it through its ref
	/// parameter.
	/// </summary>
	private ResourceSystem.EAirshipPercentageState materialPercentageState;

	/// <summary>
	/// Reused by FetchResourceCrate and cleared at the start of each call, so entries from an
	/// earlier count never carry over.
	/// </summary>
	private readonly List<PlayerData.Inventory.ItemSaveData> tmpItemSaveData = new List<PlayerData.Inventory.ItemSaveData>();

	public bool FleetFuelFull()
	{
		// Uses exact equality, so fuel counts as full only when it sits exactly at current
		// capacity; for example, 4999 of 5000 is not full.
		return currentFleetFuel == currentFleetFuelCapacity;
	}

	/// <summary>
	/// fleet[0] is taken as the player's ship for alerts and events, so the list must be non-empty
	/// and start with it. IsInitialized is set before the recalculation, so
	/// RecalculateFleetResourceRemain rebuilds the pool here on every initialization.
	/// </summary>
	public void InitializeFleet(List<Airship> fleet, UnityAction callback = null) {
		fleetAirship = fleet;
		playerAirship = fleet[0];

		// Capacities are summed before the rebuild so the caps inside
		// RecalculateFleetResourceRemain have real bounds to clamp against.
		CalculateTotalFleetResourceCapacity();
		IsInitialized = true;
		RecalculateFleetResourceRemain();

		callback?.Invoke();
	}

	/// <summary>
	/// Resets and re-sums all capacity totals over the fleet, including
	/// totalFleetMaterialConsumption. currentFleetCrew is filled from crew
	/// capacity, not the crew aboard; UpdateCurrentFleetCrewAmount sums the actual crew.
	/// </summary>
	public void CalculateTotalFleetResourceCapacity() {
		// An unset or empty fleet leaves every previous total as it was rather than zeroing it.
		if (fleetAirship == null || fleetAirship.Count == 0)
			return;

		// Every total is cleared before summing, so repeated calls recompute the values instead of
		// accumulating them.
		totalFleetMaterialCapacity = 0;
		totalFleetMaterialConsumption = 0;
		totalFleetFuelCapacity = 0;
		totalFleetAmmoCapacity = 0;
		totalFleetCrewCapacity = 0;
		currentFleetFuelCapacity = 0;
		currentFleetAmmoCapacity = 0;
		currentFleetMaterialCapacity = 0;
		currentFleetCrew = 0;
		foreach (Airship ship in fleetAirship) {
			totalFleetFuelCapacity += ship.PerformanceSystem.TotalFuelStorage;
			totalFleetAmmoCapacity += ship.PerformanceSystem.GetTotalAmmoStorage();
			totalFleetMaterialCapacity += ship.PerformanceSystem.TotalMaterialStorage;
			totalFleetMaterialConsumption += ship.PerformanceSystem.TotalMaterialConsumption;
			totalFleetCrewCapacity += ship.PerformanceSystem.TotalCrewCapacity;

			currentFleetFuelCapacity += ship.PerformanceSystem.CurrentFuelStorage;
			currentFleetAmmoCapacity += ship.PerformanceSystem.CurrentAmmoStorage;
			currentFleetMaterialCapacity += ship.PerformanceSystem.CurrentMaterialStorage;
			currentFleetCrew += ship.PerformanceSystem.TotalCrewCapacity;
		}
	}

	/// <summary>
	/// Copies each ship's live morale into its stored detail record and flags the record changed
	/// only when the two values differ, so unchanged ships are not marked. Ships with no detail
	/// record are skipped. RecalculateFleetResourceRemain moves morale the opposite way.
	/// </summary>
	public void UpdateFleetShipDetailMorale() {
		if (fleetAirship == null)
			return;

		foreach (Airship ship in fleetAirship) {
			ShipDetailData data = PlayerManager.Inst.Airship.PlayerShipDetail.GetShipDetail(ship.GetShipDetailID());
			if (data == null)
				continue;

			if (data.Morale != ship.ResourceSystem.GetCurrentMorale()) {
				data.Morale = ship.ResourceSystem.GetCurrentMorale();
				PlayerManager.Inst.Airship.PlayerShipDetail.SetShipDetailAndSetDataChanged(ship.GetShipDetailID(), data);
			}
		}
	}

	/// <summary>
	/// Fills the three pools to their current capacities, so those capacities must already be
	/// summed. Every fleet ship's crew is forced to max, and so is _airship's when it is given;
	/// _airship may be a ship outside the fleet list, or null.
	/// </summary>
	public void ForceApplyFleetCurrentValuesToMax(Airship _airship) {
		currentFleetMaterial = currentFleetMaterialCapacity;
		currentFleetFuel = currentFleetFuelCapacity;
		currentFleetAmmo = currentFleetAmmoCapacity;

		if (fleetAirship != null) {
			foreach (var ship in fleetAirship)
				ship.ResourceSystem.ForceMaxCurrentCrew();
		}

		if (_airship != null)
			_airship.ResourceSystem.ForceMaxCurrentCrew();
	}

	/// <summary>
	/// Used when a ship leaves the fleet. Its capacities are subtracted from the fleet figures, and
	/// any pooled amount that no longer fits the reduced capacity is written into detailData as the
	/// cargo the ship takes. Example: material pool 900, capacity 1000, leaving ship stores 300, so
	/// capacity drops to 700 and detailData.Material becomes 200; if the pool still fits, the field
	/// is set to 0. The pools, the fleet list and totalFleetMaterialConsumption stay as they are.
	/// detailData must be non-null. Returns null before initialization.
	/// </summary>
	public ShipDetailData RemoveShipResourceFromFleet(ShipDetailData detailData, Airship airship) {
		if (!IsInitialized)
			return null;

		totalFleetMaterialCapacity -= airship.PerformanceSystem.TotalMaterialStorage;
		totalFleetFuelCapacity -= airship.PerformanceSystem.TotalFuelStorage;
		totalFleetAmmoCapacity -= airship.PerformanceSystem.GetTotalAmmoStorage();
		totalFleetCrewCapacity -= airship.PerformanceSystem.TotalCrewCapacity;

		currentFleetMaterialCapacity -= airship.PerformanceSystem.CurrentMaterialStorage;
		currentFleetFuelCapacity -= airship.PerformanceSystem.CurrentFuelStorage;
		currentFleetAmmoCapacity -= airship.PerformanceSystem.CurrentAmmoStorage;

		if (currentFleetMaterial > currentFleetMaterialCapacity) {
			// The difference is negative here, so Mathf.Abs turns it into the excess; the outer
			// test guarantees the result is positive.
			int result = Mathf.Abs(currentFleetMaterialCapacity - currentFleetMaterial);
			if (result > 0)
				detailData.Material = result;
		}
		else
			detailData.Material = 0;

		if (currentFleetFuel > currentFleetFuelCapacity) {
			int result = Mathf.Abs(currentFleetFuelCapacity - currentFleetFuel);
			if (result > 0)
				detailData.Fuel = result;
		}
		else
			detailData.Fuel = 0;

		if (currentFleetAmmo > currentFleetAmmoCapacity) {
			int result = Mathf.Abs(currentFleetAmmoCapacity - currentFleetAmmo);
			if (result > 0)
				detailData.Ammo = result;
		}
		else
			detailData.Ammo = 0;

		// Crew is taken from the ship's live crew count, not from any pool.
		detailData.Crew = airship.ResourceSystem.GetCurrentCrew();

		return detailData;
	}

	/// <summary>
	/// Writes the fleet pools back into the stored detail records, filling ships in list order:
	/// each ship takes up to its current storage, and the remainder moves on to the next ship.
	/// Example: a fuel pool of 1200 with ships storing 1000 and 800 gives them 1000 and 200. The
	/// ship whose detail ID equals exceptionID is skipped and takes nothing from the pool. Any
	/// amount left after the last ship is not written anywhere.
	/// </summary>
	public void SpendResourceToFleetShipDetail(int exceptionID) {
		if (fleetAirship == null)
			return;

		// Local copies of the pools are decremented instead of the fields, so distributing the
		// pools does not change the live amounts.
		int tempFuel = currentFleetFuel;
		int tempAmmo = currentFleetAmmo;
		int tempMaterial = currentFleetMaterial;

		// If a pool is empty at the start, every stored value above zero for that resource is
		// cleared and saved, rather than going through the fill branch.
		bool tempHasNoFuel = tempFuel <= 0;
		bool tempHasNoAmmo = tempAmmo <= 0;
		bool tempHasNoMaterial = tempMaterial <= 0;

		for (int i = 0; i < fleetAirship.Count; ++i) {
			Airship ship = fleetAirship[i];

			bool tempNeedSave = false;
			int tempID = ship.GetShipDetailID();
			if (exceptionID != tempID) {
				ShipDetailData info = PlayerManager.Inst.Airship.PlayerShipDetail.GetShipDetail(tempID);
				if (info != null) {
					if (!tempHasNoFuel) {
						if (tempFuel > 0) {
							// When less remains than this ship can hold, the ship gets the
							// remainder and the pool is used up; a ship with storage 0 gets 0 and
							// takes nothing.
							if (tempFuel < ship.PerformanceSystem.CurrentFuelStorage) {
								info.Fuel = tempFuel;
								tempFuel = 0;
							}
							else {
								tempFuel -= ship.PerformanceSystem.CurrentFuelStorage;
								info.Fuel = ship.PerformanceSystem.CurrentFuelStorage;
							}

							if (!tempNeedSave)
								tempNeedSave = true;
						}
						else
							info.Fuel = 0;
					}
					else {
						if (info.Fuel > 0) {
							info.Fuel = 0;

							if (!tempNeedSave)
								tempNeedSave = true;
						}
					}

					if (!tempHasNoAmmo) {
						if (tempAmmo > 0) {
							if (tempAmmo < ship.PerformanceSystem.CurrentAmmoStorage) {
								info.Ammo = tempAmmo;
								tempAmmo = 0;
							}
							else {
								tempAmmo -= ship.PerformanceSystem.CurrentAmmoStorage;
								info.Ammo = ship.PerformanceSystem.CurrentAmmoStorage;
							}

							if (!tempNeedSave)
								tempNeedSave = true;
						}
						else
							info.Ammo = 0;
					}
					else {
						if (info.Ammo > 0) {
							info.Ammo = 0;

							if (!tempNeedSave)
								tempNeedSave = true;
						}
					}

					if (!tempHasNoMaterial) {
						if (tempMaterial > 0) {
							if (tempMaterial < ship.PerformanceSystem.CurrentMaterialStorage) {
								info.Material = tempMaterial;
								tempMaterial = 0;
							}
							else {
								tempMaterial -= ship.PerformanceSystem.CurrentMaterialStorage;
								info.Material = ship.PerformanceSystem.CurrentMaterialStorage;
							}

							if (!tempNeedSave)
								tempNeedSave = true;
						}
						else
							info.Material = 0;
					}
					else {
						if (info.Material > 0) {
							info.Material = 0;

							if (!tempNeedSave)
								tempNeedSave = true;
						}
					}

					// A record is written back and flagged changed only when at least one of the
					// three resources was assigned from the pool or cleared.
					if (tempNeedSave)
						PlayerManager.Inst.Airship.PlayerShipDetail.SetShipDetailAndSetDataChanged(tempID, info);
				}
			}
		}
	}

	/// <summary>
	/// Rebuilds the pools from scratch by summing the positive stored values over the fleet and
	/// capping after each add, so the result never exceeds current capacity, which must already be
	/// summed. Example: stored fuel of 3000 and 2500 against a capacity of 5000 gives 5000. Each
	/// ship's stored morale is also pushed into its live resource system when the two differ.
	/// </summary>
	public void RecalculateFleetResourceRemain() {
		if (!IsInitialized)
			return;

		currentFleetMaterial = 0;
		currentFleetFuel = 0;
		currentFleetAmmo = 0;
		foreach (Airship ship in fleetAirship) {
			ShipDetailData data = PlayerManager.Inst.Airship.PlayerShipDetail.GetShipDetail(ship.GetShipDetailID());
			if (data != null) {
				if (data.Material > 0) {
					currentFleetMaterial += data.Material;
					CapFleetMaterial();
				}

				if (data.Fuel > 0) {
					currentFleetFuel += data.Fuel;
					CapFleetFuel();
				}

				if (data.Ammo > 0) {
					currentFleetAmmo += data.Ammo;
					CapFleetAmmo();
				}

				if (ship.ResourceSystem.GetCurrentMorale() != data.Morale)
					ship.ResourceSystem.SetMorale(data.Morale, false);
			}
		}
	}

	/// <summary>
	/// Loads the pools from a saved game session, then caps them. If the capacities have not been
	/// summed yet they are still 0, and any positive saved value is clamped to 0.
	/// </summary>
	public void InitFleetResource(PlayerGameSession.FleetResourceGameSession fleetResourceGameSession) {
		currentFleetMaterial = fleetResourceGameSession.FleetMaterial;
		currentFleetFuel = fleetResourceGameSession.FleetFuel;
		currentFleetAmmo = fleetResourceGameSession.FleetAmmo;

		CapFleetAmmo();
		CapFleetFuel();
		CapFleetMaterial();
	}

	/// <summary>
	/// Each Update method re-sums one current capacity from the ships and then caps its pool, so
	/// shrinking storage drops the excess. These methods need fleetAirship to be set by
	/// InitializeFleet.
	/// </summary>
	public void UpdateAllResourceCapacity() {
		UpdateMaterialCapacity();
		UpdateFuelCapacity();
		UpdateAmmoCapacity();
	}

	/// <summary>
	/// Recounts every crate kind. The fuel, ammo and material fetches also open one crate when
	/// their pool is empty, so this call can change both the pools and the inventory.
	/// </summary>
	public void FetchAllFleetResources() {
		FetchFuelCrateAmountInCargo();
		FetchAmmoCrateAmountInCargo();
		FetchMaterialCrateAmountInCargo();
		FetchMoraleCrateAmountInCargo();
		FetchCrewCrateAmountInCargo();
	}

	public void UpdateMaterialCapacity() {
		currentFleetMaterialCapacity = 0;
		foreach (Airship ship in fleetAirship) {
			currentFleetMaterialCapacity += ship.PerformanceSystem.CurrentMaterialStorage;
		}

		CapFleetMaterial();
	}

	private void CapFleetMaterial()
	{
		if (currentFleetMaterial > currentFleetMaterialCapacity)
			currentFleetMaterial = currentFleetMaterialCapacity;
	}

	public void UpdateFuelCapacity() {
		currentFleetFuelCapacity = 0;
		foreach (Airship ship in fleetAirship) {
			currentFleetFuelCapacity += ship.PerformanceSystem.CurrentFuelStorage;
		}

		CapFleetFuel();
	}

	private void CapFleetFuel() {
		if (currentFleetFuel > currentFleetFuelCapacity)
			currentFleetFuel = currentFleetFuelCapacity;
	}

	public void UpdateAmmoCapacity() {
		currentFleetAmmoCapacity = 0;
		foreach (Airship ship in fleetAirship) {
			currentFleetAmmoCapacity += ship.PerformanceSystem.CurrentAmmoStorage;
		}

		CapFleetAmmo();
	}

	private void CapFleetAmmo() {
		if (currentFleetAmmo > currentFleetAmmoCapacity)
			currentFleetAmmo = currentFleetAmmoCapacity;
	}

	/// <summary>
	/// Floors the pool at 0 but does not cap it at capacity.
	/// </summary>
	public void ConsumeFuel(int amount) {
		currentFleetFuel -= amount;
		if (currentFleetFuel < 0)
			currentFleetFuel = 0;
	}

	public void AddFuel(int amount) {
		currentFleetFuel += amount;

		CapFleetFuel();
	}

	/// <summary>
	/// Applies only the upper bound; a negative amount is stored as given.
	/// </summary>
	public void SetFuel(int amount) {
		currentFleetFuel = amount;

		if (currentFleetFuel > currentFleetFuelCapacity)
			currentFleetFuel = currentFleetFuelCapacity;
	}

	public void ConsumeMaterial(int amount) {
		currentFleetMaterial -= amount;
		if (currentFleetMaterial < 0)
			currentFleetMaterial = 0;

		// Every material change re-checks the band, which can queue floating text on the player
		// ship.
		CheckFleetMaterialPercentage();
	}

	public void AddMaterial(int amount) {
		currentFleetMaterial += amount;

		CapFleetMaterial();
		CheckFleetMaterialPercentage();
	}

	public void SetMaterial(int amount) {
		currentFleetMaterial = amount;

		if (currentFleetMaterial > currentFleetMaterialCapacity)
			currentFleetMaterial = currentFleetMaterialCapacity;
		CheckFleetMaterialPercentage();
	}

	private void CheckFleetMaterialPercentage() {
		// Ratio of the pool to current capacity; for example, 300 of 1000 gives 0.3.
		float percent = (float)currentFleetMaterial / currentFleetMaterialCapacity;
		if (UpdatePercentageState(ref materialPercentageState, percent))
			FloatingTextManager.inst.QueueMaterialPercentageStateChanged(playerAirship, materialPercentageState, isPositiveMessageCache);
	}

	/// <summary>
	/// Clamps both ways, so a negative amount acts as an add bounded by capacity.
	/// </summary>
	public void ConsumeAmmo(int ammount) {
		currentFleetAmmo = currentFleetAmmo - ammount;

		if (currentFleetAmmo > currentFleetAmmoCapacity)
			currentFleetAmmo = currentFleetAmmoCapacity;
		else {
			if (currentFleetAmmo < 0)
				currentFleetAmmo = 0;
		}
	}

	public void AddAmmo(int amount) {
		currentFleetAmmo += amount;

		if (currentFleetAmmo > currentFleetAmmoCapacity)
			currentFleetAmmo = currentFleetAmmoCapacity;
		else {
			if (currentFleetAmmo < 0)
				currentFleetAmmo = 0;
		}
	}

	/// <summary>
	/// Stores the amount as given, with no clamp to capacity or to zero.
	/// </summary>
	public void SetAmmo(int amount) {
		currentFleetAmmo = amount;
	}

	/// <summary>
	/// Each loop pass removes one fuel crate item from the inventory. On success, the cached count
	/// is checked, then decremented, and AddFuel adds 7500 clamped to capacity, so with fuel 100
	/// and capacity 5000 one crate leaves 5000. The open sound posts once per call after the loop,
	/// whether or not a crate was opened.
	/// </summary>
	public void ConsumeFuelCrate(int amount = 1) {
		for (int i = 0; i < amount; ++i) {
			if (ConsumeResourceCrate(FUEL_CRATE_ID)) {
				if (fuelCrateAmount == 0)
					break;

				fuelCrateAmount -= 1;
				AddFuel(FUEL_CRATE_ADDED);
				FloatingTextManager.inst.QueueStatusEffect(playerAirship, StatusEffectFloatingText.TextType.ScrollDown, LocalizationManager.Inst.GetLocalizedValue("travel_floating_fuelused"), IconSpriteManager.Inst.GetFloatingTextGenericIcon("FuelBarrelUsed"));

				playerAirship.ShipEventSystem.onFuelCrateAmountUpdated?.Invoke();
			}
		}

		AkSoundEngine.PostEvent("Play_GUI_Open_Supply_Crate", CameraManager.Inst.MainCamera.gameObject);
	}

	/// <summary>
	/// The cached count is checked before an item is removed, and AddMaterial runs the band check
	/// for each crate opened.
	/// </summary>
	public void ConsumeMaterialCrate(int amount = 1) {
		for (int i = 0; i < amount; ++i) {
			if (materialCrateAmount == 0)
				break;

			if (ConsumeResourceCrate(MATERIAL_CRATE_ID)) {
				materialCrateAmount -= 1;
				AddMaterial(MATERIAL_CRATE_ADDED);
				FloatingTextManager.inst.QueueStatusEffect(playerAirship, StatusEffectFloatingText.TextType.ScrollDown, LocalizationManager.Inst.GetLocalizedValue("travel_floating_materialused"), IconSpriteManager.Inst.GetFloatingTextGenericIcon("SupplyVLow"));

				playerAirship.ShipEventSystem.onMaterialCrateAmountUpdated?.Invoke();
			}
		}

		AkSoundEngine.PostEvent("Play_GUI_Open_Supply_Crate", CameraManager.Inst.MainCamera.gameObject);
	}

	/// <summary>
	/// Morale goes to the player ship alone; the fleet pools are not touched.
	/// </summary>
	public void ConsumeMoraleCrate(int amount = 1) {
		for (int i = 0; i < amount; ++i) {
			if (moraleCrateAmount == 0)
				break;

			if (ConsumeResourceCrate(MORALE_CRATE_ID)) {
				moraleCrateAmount -= 1;
				playerAirship.ResourceSystem.AddMorale(MORALE_CRATE_ADDED);
				FloatingTextManager.inst.QueueStatusEffect(playerAirship, StatusEffectFloatingText.TextType.ScrollDown, LocalizationManager.Inst.GetLocalizedValue("travel_floating_moraleused"), IconSpriteManager.Inst.GetFloatingTextGenericIcon("SupplyVLow"));

				playerAirship.ShipEventSystem.onMoraleCrateAmountUpdated?.Invoke();
			}
		}

		AkSoundEngine.PostEvent("Play_GUI_Open_Supply_Crate", CameraManager.Inst.MainCamera.gameObject);
	}

	/// <summary>
	/// Opening a crew crate adds CREW_CRATE_ADDED to the player ship's crew, up to its crew
	/// capacity.
	/// </summary>
	public void ConsumeCrewCrate(int amount = 1) {
		for (int i = 0; i < amount; ++i) {
			if (crewCrateAmount == 0)
				break;

			if (ConsumeResourceCrate(CREW_CRATE_ID)) {
				crewCrateAmount -= 1;
				playerAirship.ResourceSystem.AddCrew(CREW_CRATE_ADDED);
				FloatingTextManager.inst.QueueStatusEffect(playerAirship, StatusEffectFloatingText.TextType.ScrollDown, LocalizationManager.Inst.GetLocalizedValue("travel_floating_crewused"), IconSpriteManager.Inst.GetFloatingTextGenericIcon("SupplyVLow"));

				playerAirship.ShipEventSystem.onCrewCrateAmountUpdated?.Invoke();
			}
		}

		AkSoundEngine.PostEvent("Play_GUI_Open_Supply_Crate", CameraManager.Inst.MainCamera.gameObject);
	}

	/// <summary>
	/// Counts fuel crates and, if the fuel pool is empty, opens one crate at once; the update event
	/// fires again after that.
	/// </summary>
	public void FetchFuelCrateAmountInCargo() {
		fuelCrateAmount = FetchResourceCrate(FUEL_CRATE_ID);

		if (currentFleetFuel <= 0)
			ConsumeFuelCrate();

		playerAirship.ShipEventSystem.onFuelCrateAmountUpdated?.Invoke();
	}

	public void FetchMoraleCrateAmountInCargo() {
		moraleCrateAmount = FetchResourceCrate(MORALE_CRATE_ID);
		playerAirship.ShipEventSystem.onMoraleCrateAmountUpdated?.Invoke();
	}

	public void FetchCrewCrateAmountInCargo() {
		crewCrateAmount = FetchResourceCrate(CREW_CRATE_ID);
		playerAirship.ShipEventSystem.onCrewCrateAmountUpdated?.Invoke();
	}

	/// <summary>
	/// Opens a single crate, with no loop and no cached-count check; the sound plays only when an
	/// item was actually removed.
	/// </summary>
	public void ConsumeAmmoCrate() {
		if (ConsumeResourceCrate(AMMO_CRATE_ID)) {
			ammoCrateAmount -= 1;
			AddAmmo(AMMO_CRATE_ADDED);
			AkSoundEngine.PostEvent("Play_GUI_Open_Supply_Crate", CameraManager.Inst.MainCamera.gameObject);
			FloatingTextManager.inst.QueueStatusEffect(playerAirship, StatusEffectFloatingText.TextType.ScrollDown, LocalizationManager.Inst.GetLocalizedValue("travel_floating_ammoused"), IconSpriteManager.Inst.GetFloatingTextGenericIcon("SupplyVLow"));

			playerAirship.ShipEventSystem.onAmmoCrateAmountUpdated?.Invoke();
		}
	}

	public void FetchAmmoCrateAmountInCargo() {
		ammoCrateAmount = FetchResourceCrate(AMMO_CRATE_ID);

		if (currentFleetAmmo <= 0)
			ConsumeAmmoCrate();

		playerAirship.ShipEventSystem.onAmmoCrateAmountUpdated?.Invoke();
	}

	public void FetchMaterialCrateAmountInCargo() {
		materialCrateAmount = FetchResourceCrate(MATERIAL_CRATE_ID);

		if (currentFleetMaterial <= 0)
			ConsumeMaterialCrate(1);

		playerAirship.ShipEventSystem.onMaterialCrateAmountUpdated?.Invoke();
    }

	/// <summary>
	/// Counts item entries matching itemID on the active ship plus the first and second escort
	/// ships, where an escort index of -1 means that escort is absent. Returns 0 when the player
	/// manager has no player ship.
	/// </summary>
	private int FetchResourceCrate(string itemID)
	{
		if (PlayerManager.Inst.Airship.GetPlayerShip() == null)
			return 0;

		tmpItemSaveData.Clear();

		Inventory.ItemLocation currentLoc = new Inventory.ItemLocation(Inventory.LOCATION_TYPES.Ship, PlayerManager.Inst.Profile.ActiveShip);
		var itemInPlayerAirShip = PlayerManager.Inst.Inventory.GetItemInLocation(currentLoc);
		tmpItemSaveData.AddRange(itemInPlayerAirShip);

		if (PlayerManager.Inst.Profile.FirstEscortShipIndex != -1)
		{
			var itemInEscortAirShip1 = PlayerManager.Inst.Inventory.GetItemInLocation(new Inventory.ItemLocation(Inventory.LOCATION_TYPES.Ship, PlayerManager.Inst.Profile.FirstEscortShipIndex));
			tmpItemSaveData.AddRange(itemInEscortAirShip1);
		}

		if (PlayerManager.Inst.Profile.SecondEscortShipIndex != -1)
		{
			var itemInEscortAirShip2 = PlayerManager.Inst.Inventory.GetItemInLocation(new Inventory.ItemLocation(Inventory.LOCATION_TYPES.Ship, PlayerManager.Inst.Profile.SecondEscortShipIndex));
			tmpItemSaveData.AddRange(itemInEscortAirShip2);
		}
		int tempCount = 0;
		foreach (var tempItemData in tmpItemSaveData)
        {
			if (tempItemData.Id == itemID)
            {
				tempCount += 1;
            }
        }
		return tempCount;
	}

	/// <summary>
	/// Removes one matching item, looking first on the active ship, then the first escort, then the
	/// second, and stops at the first hit. Returns false when none of them holds one.
	/// </summary>
	private bool ConsumeResourceCrate(string itemID)
	{
		Inventory.ItemLocation currentLoc = new Inventory.ItemLocation(Inventory.LOCATION_TYPES.Ship, PlayerManager.Inst.Profile.ActiveShip);
		var itemInLoc = PlayerManager.Inst.Inventory.FindItemInLocation(currentLoc, itemID);

		if (itemInLoc == null && PlayerManager.Inst.Profile.FirstEscortShipIndex != -1)
		{
			currentLoc = new Inventory.ItemLocation(Inventory.LOCATION_TYPES.Ship, PlayerManager.Inst.Profile.FirstEscortShipIndex);
			itemInLoc = PlayerManager.Inst.Inventory.FindItemInLocation(currentLoc, itemID);
		}

		if (itemInLoc == null && PlayerManager.Inst.Profile.SecondEscortShipIndex != -1)
		{
			currentLoc = new Inventory.ItemLocation(Inventory.LOCATION_TYPES.Ship, PlayerManager.Inst.Profile.SecondEscortShipIndex);
			itemInLoc = PlayerManager.Inst.Inventory.FindItemInLocation(currentLoc, itemID);
		}

		if (itemInLoc != null)
		{
			PlayerManager.Inst.Inventory.RemoveItemByUUID(itemInLoc.UUID);
			return true;
		}

		return false;
	}

	public void RefillAllResource()
	{}

	public bool FleetAmmoFull() {
		return currentFleetAmmo >= currentFleetAmmoCapacity;
	}

	public bool FleetMaterialFull() {
		return currentFleetMaterial >= currentFleetMaterialCapacity;
	}

	/// <summary>
	/// Sums the crew actually aboard each ship, so calling this after
	/// CalculateTotalFleetResourceCapacity replaces the capacity-based crew figure with the real
	/// one; crew capacity is re-summed at the same time.
	/// </summary>
	public void UpdateCurrentFleetCrewAmount() {
		if (fleetAirship == null || fleetAirship.Count == 0)
			return;

		currentFleetCrew = 0;
		totalFleetCrewCapacity = 0;
		foreach (Airship ship in fleetAirship) {
			currentFleetCrew += ship.ResourceSystem.GetCurrentCrew();
			totalFleetCrewCapacity += ship.PerformanceSystem.TotalCrewCapacity;
		}
	}

	//Returns true if the state is changed
	private bool UpdatePercentageState(ref ResourceSystem.EAirshipPercentageState prevState, float currentPercentage)
	{
		var nextState = prevState;
		var shouldUpdateState = false;
		// Reset on every call, so a change reported by a later call never carries an earlier
		// positive flag.
		isPositiveMessageCache = false;
		// A band is left only once the level passes a margin beyond that band's own classification
		// bounds, so small swings near a boundary do not flip the state. Example: Low covers 0.2
		// to 0.4 when classifying, but a Low state is re-checked only at or below 0.18 or at or
		// above 0.42, so 0.19 stays Low while 0.17 becomes VeryLow. None is always re-checked.
		switch (prevState)
		{
			case ResourceSystem.EAirshipPercentageState.None:
				shouldUpdateState = true;
				break;
			case ResourceSystem.EAirshipPercentageState.Depleted:
				//Depleted Threshold: 2%
				shouldUpdateState = currentPercentage >= 0.02f;
				break;
			case ResourceSystem.EAirshipPercentageState.VeryLow:
				//Very Low Lower Threshold: 0%, Upper Threshold 22%
				shouldUpdateState = Mathf.Approximately(currentPercentage, 0) || currentPercentage >= 0.22f;
				break;
			case ResourceSystem.EAirshipPercentageState.Low:
				//Low Lower Threshold:18%, Upper Threshold: 42%
				shouldUpdateState = currentPercentage <= 0.18f || currentPercentage >= 0.42f;
				break;
			case ResourceSystem.EAirshipPercentageState.Moderate:
				//Moderate Lower Threshold: 38%, Upper Threshold : 62%
				shouldUpdateState = currentPercentage <= 0.38f || currentPercentage >= 0.62f;
				break;
			case ResourceSystem.EAirshipPercentageState.High:
				//High  Lower Threshold: 58%, Upper Threshold : 82%
				shouldUpdateState = currentPercentage <= 0.58f || currentPercentage >= 0.82f;
				break;
			case ResourceSystem.EAirshipPercentageState.VeryHigh:
				//Very High Lower Threshold: 78%
				shouldUpdateState = currentPercentage <= 0.78f;
				break;
		}

		if (shouldUpdateState)
		{

			// Classification used whenever a re-check is due; for example, 0.45 gives Moderate and
			// 0.005 gives Depleted.
			if (currentPercentage >= 0.8f)
				nextState = ResourceSystem.EAirshipPercentageState.VeryHigh;
			else if (currentPercentage >= 0.6f)
				nextState = ResourceSystem.EAirshipPercentageState.High;
			else if (currentPercentage >= 0.4f)
				nextState = ResourceSystem.EAirshipPercentageState.Moderate;
			else if (currentPercentage >= 0.2f)
				nextState = ResourceSystem.EAirshipPercentageState.Low;
			else if (currentPercentage >= 0.01f)
				nextState = ResourceSystem.EAirshipPercentageState.VeryLow;
			else
				nextState = ResourceSystem.EAirshipPercentageState.Depleted;
		}

		// When no re-check was due, nextState still equals prevState, so false is returned and the
		// state and flag stay as they were.
		if (prevState != nextState)
		{
			isPositiveMessageCache = prevState < nextState;
			prevState = nextState;
			return true;
		}

		return false;
	}
}
