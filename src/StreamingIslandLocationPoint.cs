/*
 * Streams a distant island prefab from Resources by prefabName and keeps it loaded and rendered
 * over much larger ranges than other points. Start records its world coordinates and re-derives
 * its scene position whenever the world coordinate origin moves. Each RenderingUpdate shows or
 * hides the island, leaving a gap between render and cull distances. It also steps the player
 * boundary state one level at a time, while trigger enter and exit report the airship in or out of
 * range.
 */
using System.Collections;
using System.Collections.Generic;
using ProceduralGeneration;
using UnityEngine;

[RequireComponent(typeof(MoveAbleObject))]
public class StreamingIslandLocationPoint : AbstractLocationPoint
{
	public enum PlayerBoundaryStates
	{
		InArea,
		Warning,
		Enforce,
		Maximum
	}

	private const string ISLAND_DIRECTORY = "IslandLocations/PF_";

	public string prefabName;

	private GameObject locationObject;

	private bool isAssetsLoaded;

	/// <summary>
	/// The boundaries nest as return 22000 &lt; warning 23000 &lt; enforced 24000 &lt; maximum
	/// 25000, which gives each state change a gap so it does not flip back at once.
	/// </summary>
	public static float PLAYER_MAXIMUM_BOUNDARY = 25000f;

	public static float PLAYER_ENFORCED_BOUNDARY = 24000f;

	public static float PLAYER_WARNING_BOUNDARY = 23000f;

	public static float PLAYER_RETURN_BOUNDARY = 22000f;

	private PlayerBoundaryStates boundaryState;

	public override LocationType Type => LocationType.ENVIRONMENT;

	public PlayerBoundaryStates BoundaryState
	{
		get
		{
			return boundaryState;
		}
		set
		{
			boundaryState = value;
		}
	}

	protected override void OnDrawGizmosSelected()
	{
		if (Application.isPlaying)
		{
			Gizmos.color = Color.red;
			Gizmos.DrawWireSphere(transform.position, PLAYER_MAXIMUM_BOUNDARY);
			Gizmos.color = Color.yellow;
			Gizmos.DrawWireSphere(transform.position, PLAYER_WARNING_BOUNDARY);
		}
	}

	protected override void Awake()
	{
		base.Awake();
		gameObject.layer = 14;
		// Unload lies beyond load and cull beyond render, so a distance near one edge does not
		// toggle the island on every update.
		UNLOAD_RANGE = 60000f;
		LOAD_RANGE = 59000f;
		RENDER_RANGE = 55000f;
		CULL_RANGE = 58000f;
		INTERACT_OUTER_RANGE = 0f;
		INTERACT_INNER_RANGE = 0f;
		// Starting at Maximum, a player at 10000 steps to Enforce, then Warning, then InArea over
		// three updates.
		boundaryState = PlayerBoundaryStates.Maximum;
	}

	protected override void Start()
	{
		originScenePos = transform.position;
		worldCoords = WorldOriginManager.GetWorldCoordsFromScenePos(transform.position);
		gameObject.GetComponent<MoveAbleObject>().SetOnMoveWorldCoordinate(delegate
		{
			originScenePos = WorldOriginManager.GetScenePosFromWorldCoords(worldCoords);
		});
		if ((bool)LocationPointsManager.Inst)
		{
			LocationPointsManager.Inst.AddLocationPoint(this);
		}
	}

	public override void Interaction()
	{
	}

	public void SetVisibleRenderingEncounter(bool isVisible)
	{
		if ((bool)locationObject)
		{
			locationObject.SetActive(isVisible ? (isVisible == visible) : isVisible);
		}
	}

	protected override IEnumerator LoadStreamAssets()
	{
		if (!(isAssetsLoading || (bool)locationObject || isAssetsLoaded))
		{
			isAssetsLoading = true;
			// An empty name skips instantiation but still marks the assets as loaded.
			if (!(prefabName == string.Empty))
			{
				ResourceRequest request = Resources.LoadAsync(ISLAND_DIRECTORY + prefabName, typeof(GameObject));
				while (!request.isDone)
				{
					yield return null;
				}
				locationObject = (Instantiate(request.asset, transform) as GameObject);
				locationObject.transform.localPosition = Vector3.zero;
				request = null;
			}
			isAssetsLoading = false;
			isAssetsLoaded = true;
		}
	}

	protected override void UnLoaderTrigger()
	{
		if ((bool)locationObject)
		{
			Object.Destroy(locationObject);
		}
		isAssetsLoaded = false;
	}

	protected override void VisibleTrigger()
	{
		if ((bool)locationObject)
		{
			locationObject.SetActive(visible);
		}
	}

	protected override void RenderingUpdate(float distance)
	{
		if (currentState == LocationStates.LOADED || currentState == LocationStates.INTERACT)
		{
			// Between 55000 and 58000 the current visibility is kept.
			if (distance <= RENDER_RANGE)
			{
				if (!visible)
				{
					RenderTrigger();
				}
			}
			else if (visible && distance > CULL_RANGE)
			{
				HideTrigger();
			}
		}
		switch (boundaryState)
		{
		case PlayerBoundaryStates.InArea:
			// Passing 23000 raises a warning, and the state returns to InArea only below 22000.
			if (distance > PLAYER_WARNING_BOUNDARY)
			{
				boundaryState = PlayerBoundaryStates.Warning;
			}
			break;
		case PlayerBoundaryStates.Warning:
			if (distance < PLAYER_RETURN_BOUNDARY)
			{
				boundaryState = PlayerBoundaryStates.InArea;
			}
			else if (distance > PLAYER_ENFORCED_BOUNDARY)
			{
				boundaryState = PlayerBoundaryStates.Enforce;
			}
			break;
		case PlayerBoundaryStates.Enforce:
			if (distance < PLAYER_WARNING_BOUNDARY)
			{
				boundaryState = PlayerBoundaryStates.Warning;
			}
			else if (distance > PLAYER_MAXIMUM_BOUNDARY)
			{
				boundaryState = PlayerBoundaryStates.Maximum;
			}
			break;
		case PlayerBoundaryStates.Maximum:
			if (distance < PLAYER_MAXIMUM_BOUNDARY)
			{
				boundaryState = PlayerBoundaryStates.Enforce;
			}
			break;
		}
	}

	public override void DestroyEncounter()
	{
		// The flag makes repeated calls destroy the object once.
		if (!isDestroying)
		{
			isDestroying = true;
			Object.Destroy(gameObject);
		}
	}

	public bool IsPlayerInBoundary()
	{
		return playerDistance < PLAYER_MAXIMUM_BOUNDARY;
	}

	/// <summary>
	/// Any collider entering or leaving counts, since other is not checked.
	/// </summary>
	private void OnTriggerEnter(Collider other)
	{
		TriggerAirShipInRange();
	}

	private void OnTriggerExit(Collider other)
	{
		TriggerAirShipOutRange();
	}
}
