/*
 * Represents a port on the travel map. Assigning PortID loads its conversations and item
 * conditions. Start runs only for a port id inside the data manager's list, and adds transition
 * and dock child points, a range indicator and the facility data. When travel mode is steady and
 * the ship is not already at this port, Interaction records the port as location and destination,
 * updates warehouse and visit records, and moves the ship and any escorts into this port's
 * warehouse. It then switches to PORT mode and cancels the voyage, while asset streaming is handed
 * to the PortController by the port's stream asset name.
 */
using System.Collections;
using System.Collections.Generic;
using Facilities;
using UnityEngine;

public class PortLocationPoint : AbstractLocationPoint
{
	private int portid;

	private string spotConvarsation;

	private string[] approachItemConditions;

	private string[] approachConvarsations;

	private string[] arrivalItemConditions;

	private string[] arrivalConvarsations;

	private string[] departureItemConditions;

	private string[] departureConvarsations;

	private Transform transitionPoint;

	private Transform dockPoint;

	private string shortDescription;

	private PortFacilities facilities;

	public override LocationType Type => LocationType.PORT;

	public int PortID
	{
		get
		{
			return portid;
		}
		set
		{
			portid = value;
			// The arrays are reloaded on each assignment, so reads after it match the new id.
			InitPortData();
		}
	}

	public string[] ArrivalItemConditions => arrivalItemConditions;

	public string[] ArrivalConvarsations => arrivalConvarsations;

	public string SpotConvarsation => spotConvarsation;

	public string[] ApproachItemConditions => approachItemConditions;

	public string[] ApproachConvarsations => approachConvarsations;

	public string[] DepartureItemConditions => departureItemConditions;

	public string[] DepartureConvarsations => departureConvarsations;

	public Transform TransitionPoint => transitionPoint;

	public Transform DockPoint => dockPoint;

	public string ShortDescription
	{
		get
		{
			return shortDescription;
		}
		set
		{
			shortDescription = value;
		}
	}

	public PortFacilities Facilities
	{
		get
		{
			return facilities;
		}
		set
		{
			facilities = value;
		}
	}

	protected override void Start()
	{
		// Ids outside the list's count skip all setup, including base.Start; e.g. with five ids, 5
		// or -1 is skipped.
		if (portid >= 0 && portid < PortsTravelDataManager.Inst.GetPortIDList().Count)
		{
			GameObject transitionPointObject = new GameObject();
			transitionPointObject.transform.SetParent(base.transform, false);
			transitionPointObject.name = "TransitionPoint";
			transitionPoint = transitionPointObject.transform;
			transitionPoint.localPosition = new Vector3(0f, -150f, 0f);
			GameObject dockPointObject = new GameObject();
			dockPointObject.transform.SetParent(base.transform, false);
			dockPointObject.name = "DockPoint";
			dockPoint = dockPointObject.transform;
			// Dock x and z come from the first two data values; y is fixed 400 below the point,
			// which is 250 below the transition point.
			dockPoint.localPosition = new Vector3(PortsTravelDataManager.Inst.GetDockPositionByID(portid)[0], -400f, PortsTravelDataManager.Inst.GetDockPositionByID(portid)[1]);
			dockPoint.localRotation = Quaternion.Euler(new Vector3(0f, PortsTravelDataManager.Inst.GetDockRotationByID(portid), 0f));
			base.Start();
			if ((bool)SceneController.Inst)
			{
				TravelController gameController = SceneController.Inst.GetGameController<TravelController>();
				gameController.CreateRangeIndicatorForLocationPoint(this, INTERACT_INNER_RANGE, new Color(0.75f, 0.75f, 0.75f), 1f, 3f);
			}
			// Facilities already assigned through the property are kept.
			if (facilities == null)
			{
				InitFacility();
			}
		}
	}

	public void InitFacility()
	{
		// Facilities are looked up by the stream asset name for BaseId, while streaming in this
		// class uses portid.
		string streamAssetsNameByID = PortsTravelDataManager.Inst.GetStreamAssetsNameByID(BaseId);
		facilities = PortFacilities.GetPortFacilitie(streamAssetsNameByID);
	}

	public override void Interaction()
	{
		// Comparing against the ship's current location point stops a second entry once this port
		// is set.
		if (travelController.CurrentGameMode == global::AbstractGameModeController.GameMode.TRAVEL && travelController.NextGameMode == global::AbstractGameModeController.GameMode.TRAVEL && !(PlayerManager.Inst.Airship.Location.LocationPoint == this))
		{
			PortController.IsInteractingPortLocation = true;
			PlayerManager.Inst.Airship.Location.LocationPoint = this;
			PlayerManager.Inst.Profile.DestinationLocationId = LocationId;
			string streamAssetsNameByID = PortsTravelDataManager.Inst.GetStreamAssetsNameByID(BaseId);
			PortFacilities portFacilitie = PortFacilities.GetPortFacilitie(streamAssetsNameByID);
			// Raises the stored warehouse level to the facility start level, e.g. a stored 0 with
			// a start of 2 becomes 2; higher stored levels are left alone.
			if (PlayerManager.Inst.PortFacilities.GetWarehouseStorageUpgradeLevel(streamAssetsNameByID) < portFacilitie.warehouseData.StartLevel)
			{
				PlayerManager.Inst.PortFacilities.SetWarehouseStorageUpgradeTime(streamAssetsNameByID, portFacilitie.warehouseData.StartLevel);
				PlayerManager.Inst.PortFacilities.SetDataChanged();
			}
			if (portFacilitie.warehouseData.IsFacilityActive)
			{
				PlayerManager.Inst.Profile.SaveLastestWarehousePortID = BaseId;
			}
			PlayerManager.Inst.Profile.AddVisitedWarehousePortIDToList(BaseId);
			ItemTrackingManager.Inst.AddVisitedLocation(this);
			PlayerManager.Inst.Profile.SetDataChanged();
			PlayerManager.Inst.Airship.CurrentShipDetailData().Location = new PlayerData.Inventory.ItemLocation(PlayerData.Inventory.LOCATION_TYPES.Warehouse, BaseId);
			// An index of -1 leaves that escort slot out.
			if (PlayerManager.Inst.Profile.FirstEscortShipIndex != -1)
			{
				PlayerManager.Inst.Airship.GetPlayerFleetShipDetailDataByID(PlayerManager.Inst.Profile.FirstEscortShipIndex).Location = new PlayerData.Inventory.ItemLocation(PlayerData.Inventory.LOCATION_TYPES.Warehouse, BaseId);
			}
			if (PlayerManager.Inst.Profile.SecondEscortShipIndex != -1)
			{
				PlayerManager.Inst.Airship.GetPlayerFleetShipDetailDataByID(PlayerManager.Inst.Profile.SecondEscortShipIndex).Location = new PlayerData.Inventory.ItemLocation(PlayerData.Inventory.LOCATION_TYPES.Warehouse, BaseId);
			}
			PlayerManager.Inst.Airship.SetDataChanged();
			travelController.SetTransitionToGameMode(global::AbstractGameModeController.GameMode.PORT);
			travelController.TriggerTransitionOut();
			PersistencePanel.Inst.worldmap.CancelVoyage();
		}
	}

	protected override IEnumerator LoadStreamAssets()
	{
		// This coroutine leaves isAssetsLoading false throughout.
		isAssetsLoading = false;
		PortController portController = SceneController.Inst.GetGameController<PortController>();
		// Polls one frame at a time until a PortController exists in the scene.
		while (!portController)
		{
			yield return null;
			portController = SceneController.Inst.GetGameController<PortController>();
		}
		// Without stream loading the controller is never asked for assets.
		if (!portController.IsStreamload)
		{
			yield break;
		}
		portController = SceneController.Inst.GetGameController<PortController>();
		portController.StartLoadStreamAssets(PortsTravelDataManager.Inst.GetStreamAssetsNameByID(portid));
	}

	protected override void UnLoaderTrigger()
	{
		// Nothing is unloaded when there is no scene controller or port controller, or when stream
		// loading is off.
		if (!(SceneController.Inst == null))
		{
			PortController gameController = SceneController.Inst.GetGameController<PortController>();
			if (gameController != null && gameController.IsStreamload)
			{
				gameController.UnLoadStreamAssets(PortsTravelDataManager.Inst.GetStreamAssetsNameByID(portid));
			}
		}
	}

	protected override void InteractRangeTrigger()
	{
	}

	private void InitPortData()
	{
		arrivalConvarsations = PortsTravelDataManager.Inst.GetArrivalConvarsationsByID(portid).ToArray();
		arrivalItemConditions = PortsTravelDataManager.Inst.GetArrivalItemConditionsByID(portid).ToArray();
		approachConvarsations = PortsTravelDataManager.Inst.GetApproachConvarsationsByID(portid).ToArray();
		approachItemConditions = PortsTravelDataManager.Inst.GetApproachItemConditionsByID(portid).ToArray();
		departureConvarsations = PortsTravelDataManager.Inst.GetDepartureConvarsationsByID(portid).ToArray();
		departureItemConditions = PortsTravelDataManager.Inst.GetDepartureItemConditionsByID(portid).ToArray();
		spotConvarsation = PortsTravelDataManager.Inst.GetSpotConvarsationByID(portid);
	}

	protected override void VisibleTrigger()
	{
	}
}
