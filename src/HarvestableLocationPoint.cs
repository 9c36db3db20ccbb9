/*
 * Runs a harvestable encounter that drifts across the travel map and starts a battle when the
 * player interacts with it. InitEncounterData fixes its speed and a flat heading toward the player
 * ship, and PositionUpdate then moves it along that heading unless it is stationary.
 * LoadStreamAssets instantiates its prefab, which may widen the interaction ranges. The harvest
 * state lets Interaction fire once, UnLoaderTrigger destroys an interacted encounter, and
 * ResetState makes it available again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HarvestableLocationPoint : EncounterLocationPoint
{
	public enum HarvestStates
	{
		Available,
		Interacted,
		Inactive
	}

	private const string HARVEST_DIRECTORY = "Harvestable/PF_";

	private HarvestStates currentHarvestState;

	private AbstractHarvestableObject harvestableObject;

	private bool isAssetsLoaded;

	private TravelRangeIndicator cacheRangeIndicator;

	private Vector3 moveDirection;

	public HarvestStates HarvestState
	{
		get
		{
			return currentHarvestState;
		}
		set
		{
			currentHarvestState = value;
		}
	}

	protected override void InitEncounterData()
	{
		base.InitEncounterData();
		// A negative speed from the data falls back to 2.7; zero is kept and leaves the point
		// still, since MoveHarvestEncounter skips zero speed.
		moveSpeed = HarvestDataManager.Inst.GetMoveSpeed(encounterData.Harvestid);
		if (moveSpeed < 0f)
		{
			moveSpeed = 2.7f;
		}
		// The places tool's scene has the player's data but no player ship.
		Airship playerShip = PlayerManager.Inst != null ? PlayerManager.Inst.Airship.GetPlayerShip() : null;
		if (playerShip != null)
		{
			// The heading runs from the origin toward the ship with height dropped, e.g. origin
			// (0,0,0) and ship (100,50,40) give (100,0,40); with no ship it stays zero and the
			// point never moves.
			moveDirection = playerShip.Position() - originScenePos;
			moveDirection.y = 0f;
		}
		if ((bool)SceneController.Inst)
		{
			TravelController gameController = SceneController.Inst.GetGameController<TravelController>();
			cacheRangeIndicator = gameController.CreateRangeIndicatorForLocationPoint(this, INTERACT_INNER_RANGE, new Color(0.75f, 0.75f, 0.75f), 1f, 3f);
		}
	}

	public override void Interaction(EncounterTypes type)
	{
		// Both the current and the next mode must be TRAVEL, so no transition is pending, and the
		// Interacted check stops a second trigger from starting another battle.
		if (travelController.CurrentGameMode == global::AbstractGameModeController.GameMode.TRAVEL && travelController.NextGameMode == global::AbstractGameModeController.GameMode.TRAVEL && currentHarvestState != HarvestStates.Interacted)
		{
			PlayerManager.Inst.Airship.CruisingProcesser.InterruptCruising(true);
			currentHarvestState = HarvestStates.Interacted;
			travelController.SetTransitionToGameMode(global::AbstractGameModeController.GameMode.BATTLE);
			travelController.TriggerTransitionOut();
			if (PlayerManager.Inst.Airship.Location.LocationPoint == null)
			{
				PlayerManager.Inst.Airship.Location.LocationPoint = this;
			}
			// In autopilot the ship's location is set to this point even if one was already set,
			// and the voyage is paused and flagged as paused by harvesting.
			if (ShipControllerCanvas.inst.IsAutoPilotMode)
			{
				if (PlayerManager.Inst.Profile.DestinationLocationId == LocationId)
				{
					PlayerManager.Inst.Airship.Location.ResetVoyageDestination();
				}
				PlayerManager.Inst.Airship.Location.LocationPoint = this;
				PlayerManager.Inst.Airship.GetPlayerShip().StateController.SetDestinationPos(null);
				PersistencePanel.Inst.worldmap.PauseVoyage();
				travelController.ExteriorTravelInfoPanel.EnableExteriorTravelInfo(false);
				PersistencePanel.Inst.worldmap.SetPauseVoyageOnHarvesting(true);
			}
		}
	}

	public override void SetVisibleRenderingEncounter(bool isVisible)
	{
		if (harvestableObject != null)
		{
			// This resolves to isVisible && visible: hiding always deactivates the object, and
			// showing takes effect only when the point itself is visible.
			harvestableObject.gameObject.SetActive(isVisible ? (isVisible == visible) : isVisible);
		}
	}

	protected override void UnLoaderTrigger()
	{
		if (harvestableObject != null)
		{
			UnityEngine.Object.Destroy(harvestableObject.gameObject);
		}
		isAssetsLoaded = false;
		if (currentHarvestState == HarvestStates.Interacted)
		{
			DestroyEncounter();
		}
	}

	protected override void VisibleTrigger()
	{
		if (harvestableObject != null)
		{
			harvestableObject.SetVisible(visible);
		}
	}

	protected override IEnumerator LoadStreamAssets()
	{
		// A running or finished load returns at once, so repeated calls create one object.
		if (isAssetsLoading || harvestableObject != null || isAssetsLoaded)
		{
			yield break;
		}
		isAssetsLoading = true;
		string streamAssetsName = HarvestDataManager.Inst.GetStreamAssetsName(EncounterData.Harvestid);
		ResourceRequest request = Resources.LoadAsync(HARVEST_DIRECTORY + streamAssetsName, typeof(GameObject));
		while (!request.isDone)
		{
			yield return 0;
		}
		harvestableObject = (Instantiate(request.asset, base.transform) as GameObject).GetComponent<AbstractHarvestableObject>();
		harvestableObject.transform.localPosition = Vector3.zero;
		if (harvestableObject.OverrideInteractArea > 0f)
		{
			INTERACT_INNER_RANGE = harvestableObject.OverrideInteractArea;
			// The outer range stays 50 beyond the inner one, e.g. an override of 300 gives 300 and
			// 350, and an existing indicator is resized to match.
			INTERACT_OUTER_RANGE = harvestableObject.OverrideInteractArea + 50f;
			if ((bool)cacheRangeIndicator)
			{
				cacheRangeIndicator.ModifyRange(INTERACT_INNER_RANGE);
			}
		}
		// The current visibility may have changed while the asset loaded, so it is applied now.
		VisibleTrigger();
		isAssetsLoading = false;
		isAssetsLoaded = true;
	}

	protected override void PositionUpdate(float distance)
	{
		if (!isStationary)
		{
			MoveHarvestEncounter();
		}
	}

	private void MoveHarvestEncounter()
	{
		if (moveSpeed != 0f)
		{
			// Moves moveSpeed * deltaTime along the normalized heading, e.g. 2.7 at 0.02 s is
			// 0.054 units per frame, then refreshes worldCoords from the new position.
			cacheTransform.Translate(moveSpeed * Time.deltaTime * moveDirection.normalized);
			worldCoords = WorldOriginManager.GetWorldCoordsFromScenePos(cacheTransform.position);
		}
	}

	public void SetHarvestInactive()
	{
		// Expects the asset to be loaded; disabling the collider first stops further trigger
		// contacts before the travel controller marks the point inactive and exited.
		locationCollider.enabled = false;
		harvestableObject.Harvest();
		travelController.SetInactivedHarvestLocation(this);
		travelController.TriggerLocationPointExit(this);
	}

	public override void ResetState()
	{
		currentHarvestState = HarvestStates.Available;
	}
}
