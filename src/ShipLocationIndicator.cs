/*
 * Maintains one on-screen indicator icon per known location, keyed by LocationId in
 * locationIconDict. The three Process methods sync that dictionary with the current port,
 * scripted-encounter and random-encounter sets, creating, rebinding or destroying icons.
 * UpdateLocationDistance positions the icons each call and hides those that are hidden or beyond
 * 5000 units, unless the icon is the current destination. It also marks the nearest
 * quick-interaction point. Canvas visibility is the AND of the global UI flag and this indicator's
 * own flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.UI;

public partial class ShipLocationIndicator : MonoBehaviour
{
	[SerializeField]
	private Canvas locationsIconCanvas;

	private const float observationRange = 5000f;

	[Header("Location container Group")]
	[SerializeField]
	private IndicatorLocationIcon indicatorLocationIconTemplate;

	[SerializeField]
	private RectTransform locationContainer;

	[SerializeField]
	private RectTransform parentCanvasRt;

	private Vector3 currentplayerPosition;
	private WorldCoords currentShipCoords;

	private Dictionary<int, IndicatorLocationIcon> locationIconDict = new Dictionary<int, IndicatorLocationIcon>();

	/// <summary>
	/// A reused buffer for removals, because locationIconDict cannot be changed while it is being
	/// enumerated.
	/// </summary>
	private List<int> removeList = new List<int>();

	private Vector2 checkDisplayClampedVector = Vector3.zero;

	/// <summary>
	/// This indicator's own visibility request. The canvas is enabled only when both this and the
	/// global visibility flag are true.
	/// </summary>
	private bool uiShouldVisible;

	private void Start()
	{
		GlobalUiVisibilityManager.inst.OnGlobalUiVisibilityChanged += OnGlobalUiVisibilityChanged;
		// Seeds the local flag from the canvas's initial state, so a global toggle does not turn
		// on a canvas that started disabled.
		uiShouldVisible = locationsIconCanvas.enabled;
	}

	private void OnGlobalUiVisibilityChanged(bool newVisibility)
	{
		ApplyProperUiVisibility();
	}

	private void ApplyProperUiVisibility()
	{
		if (locationsIconCanvas != null)
		{
			locationsIconCanvas.enabled = GlobalUiVisibilityManager.inst.globalUiVisibility && uiShouldVisible;
		}
	}

	private void OnDestroy()
	{
		// Unsubscribes so the global manager does not keep calling into a destroyed component.
		GlobalUiVisibilityManager.inst.OnGlobalUiVisibilityChanged -= OnGlobalUiVisibilityChanged;
	}

	public void ShowIndicator(bool toShow)
	{
		uiShouldVisible = toShow;
		ApplyProperUiVisibility();
	}

	public void UpdateLocationDistance(Vector3 playerPosition)
	{
		currentplayerPosition = playerPosition;
		currentShipCoords = WorldOriginManager.GetWorldCoordsFromScenePos(currentplayerPosition);
		IndicatorLocationIcon indicatorLocationIcon = null;
		// First pass: among points in INTERACT state that support quick interaction, the nearest
		// one is chosen. The strict less-than keeps the earlier icon on ties. If none qualifies,
		// the result stays null.
		float closestDistance = float.PositiveInfinity;
		foreach (KeyValuePair<int, IndicatorLocationIcon> locationIcon in locationIconDict)
		{
			IndicatorLocationIcon icon = locationIcon.Value;
			if (icon.ReferenceLocationPoint != null && icon.ReferenceLocationPoint.CurrentState == AbstractLocationPoint.LocationStates.INTERACT && icon.ReferenceLocationPoint.IsSupportQuickInteraction())
			{
				float playerDistance = icon.ReferenceLocationPoint.PlayerDistance;
				if (playerDistance < closestDistance)
				{
					closestDistance = playerDistance;
					indicatorLocationIcon = icon;
				}
			}
		}
		foreach (KeyValuePair<int, IndicatorLocationIcon> iconEntry in locationIconDict)
		{
			IndicatorLocationIcon icon = iconEntry.Value;
			AbstractLocationPoint referenceLocationPoint = icon.ReferenceLocationPoint;
			if (referenceLocationPoint == null)
			{
				icon.gameObject.SetActive(value: false);
				continue;
			}
			bool isDestination = referenceLocationPoint.LocationId == PlayerManager.Inst.Profile.DestinationLocationId;
			// The current destination skips this hiding step and is shown and positioned even when
			// hidden or beyond range.
			if (referenceLocationPoint.CurrentState == AbstractLocationPoint.LocationStates.HIDDEN || referenceLocationPoint.PlayerDistance > 5000f)
			{
				if (!isDestination)
				{
					if (!icon.gameObject.activeInHierarchy)
					{
						continue;
					}
					icon.gameObject.SetActive(value: false);
					continue;
				}
			}
			if ((referenceLocationPoint.PlayerDistance < 5000f || isDestination) && !icon.gameObject.activeInHierarchy)
			{
				icon.gameObject.SetActive(value: true);
			}
			bool isQuickInteraction = false;
			if (indicatorLocationIcon != null && icon == indicatorLocationIcon)
			{
				isQuickInteraction = true;
			}
			UpdateIconPosition(referenceLocationPoint, icon, isQuickInteraction);
		}
	}

	/// <summary>
	/// An existing entry is rebound when its point differs or was destroyed, rather than recreated.
	/// After the loop, port icons missing from the passed set are removed.
	/// </summary>
	public void ProcessPortLocation(Dictionary<int, PortLocationPoint> portLocationPoints)
	{
		foreach (KeyValuePair<int, PortLocationPoint> portLocationPoint in portLocationPoints)
		{
			AbstractLocationPoint locationPoint = portLocationPoint.Value;
			if (!locationIconDict.ContainsKey(locationPoint.LocationId))
			{
				AddLocationPoint(locationPoint);
			}
			else if (locationIconDict[locationPoint.LocationId].ReferenceLocationPoint == null || locationIconDict[locationPoint.LocationId].ReferenceLocationPoint != locationPoint)
			{
				locationIconDict[locationPoint.LocationId].ReferenceLocationPoint = locationPoint;
			}
		}
		// Matches icons against the passed dictionary's keys, not against each point's LocationId.
		RemoveUnlistedLocationButton(AbstractLocationPoint.LocationType.PORT, portLocationPoints.Keys.ToList());
	}

	public void ProcessScriptedEncounterLocation(Dictionary<int, EncounterLocationPoint> encounterLocationPoints)
	{
		foreach (KeyValuePair<int, EncounterLocationPoint> encounterLocationPoint in encounterLocationPoints)
		{
			AbstractLocationPoint locationPoint = encounterLocationPoint.Value;
			if (!locationIconDict.ContainsKey(locationPoint.LocationId))
			{
				AddLocationPoint(locationPoint);
			}
			else if (locationIconDict[locationPoint.LocationId].ReferenceLocationPoint == null || locationIconDict[locationPoint.LocationId].ReferenceLocationPoint != locationPoint)
			{
				locationIconDict[locationPoint.LocationId].ReferenceLocationPoint = locationPoint;
			}
		}
		RemoveUnlistedLocationButton(AbstractLocationPoint.LocationType.SCRIPTED_ENCOUNTER, encounterLocationPoints.Keys.ToList());
	}

	public void ProcessRandomEncounterLocation(Dictionary<int, EncounterLocationPoint> randomLocationPoints)
	{
		foreach (KeyValuePair<int, EncounterLocationPoint> randomLocationPoint in randomLocationPoints)
		{
			AbstractLocationPoint locationPoint = randomLocationPoint.Value;
			if (!locationIconDict.ContainsKey(locationPoint.LocationId))
			{
				AddLocationPoint(locationPoint);
			}
			else if (locationIconDict[locationPoint.LocationId].ReferenceLocationPoint == null || locationIconDict[locationPoint.LocationId].ReferenceLocationPoint != locationPoint)
			{
				locationIconDict[locationPoint.LocationId].ReferenceLocationPoint = locationPoint;
			}
		}
		RemoveUnlistedLocationButton(AbstractLocationPoint.LocationType.RANDOM_ENCOUNTER, randomLocationPoints.Keys.ToList());
	}

	/// <summary>
	/// Without a template nothing is added, so the next Process call tries again. New icons start
	/// inactive until UpdateLocationDistance activates them. Sorting after each add keeps draw
	/// order by type.
	/// </summary>
	private void AddLocationPoint(AbstractLocationPoint locationPoint)
	{
		if (indicatorLocationIconTemplate == null)
		{
			return;
		}
		IndicatorLocationIcon indicatorLocationIcon = UnityEngine.Object.Instantiate(indicatorLocationIconTemplate, locationContainer);
		indicatorLocationIcon.gameObject.SetActive(value: false);
		indicatorLocationIcon.name = locationPoint.name + "_LocationIcon";
		indicatorLocationIcon.ReferenceLocationPoint = locationPoint;
		indicatorLocationIcon.SetLocationIcon(IconSpriteManager.Inst.GetMapIcon(locationPoint));
		indicatorLocationIcon.UpdateLocationText();
		indicatorLocationIcon.sortingOrder = GetLocationIconSortingOrderFromLocationType(locationPoint.Type);
		locationIconDict.Add(locationPoint.LocationId, indicatorLocationIcon);
		SortLocationIcons();
	}

	private void UpdateIconPosition(AbstractLocationPoint locationPoint, IndicatorLocationIcon locationIcon, bool isQuickInteraction)
	{
		// The label distance comes from world coordinates, while the lift uses the scene distance
		// to the camera.
		float distance = WorldCoords.Distance(currentShipCoords, locationPoint.WorldCoords);
		locationIcon.SetText(distance, isQuickInteraction);
		float cameraDistance = Vector3.Distance(locationPoint.transform.position, CameraManager.Inst.MainCamera.transform.position);
		// Lifts the icon above the point as the camera gets closer. At 1500 or more the lift is 0,
		// at 500 or less it is 200, and at 1000 it is 100.
		float heightOffset = Mathf.Clamp(math.remap(1500f, 500f, 0f, 200f, cameraDistance), 0f, 200f);
		float screenDepth = CameraManager.Inst.MainCamera.WorldToScreenPoint(locationPoint.transform.position).z;
		Vector2 canvasPosition = BaseFloatingText.WorldToCanvasPosition(parentCanvasRt, CameraManager.Inst.MainCamera, locationPoint.transform.position);
		Vector2 iconPosition = canvasPosition + Vector2.up * heightOffset;
		float margin = 90f;
		float topMargin = 130f;
		float leftMargin = 200f;
		float rightMargin = 800f;
		float bottomMargin = 400f;
		// A negative screen z means the point is behind the camera. There the position is left
		// unclamped and the icon switches to its behind-camera visual.
		bool isBehindCamera = screenDepth < 0f;
		if (!isBehindCamera)
		{
			// Clamps to a box within a ±1920 by ±1080 canvas space. x ranges from -1630 to 1030
			// and y from -590 to 860, keeping icons out of the margins.
			iconPosition.x = Mathf.Clamp(iconPosition.x, -1920f + margin + leftMargin, 1920f - margin - rightMargin);
			iconPosition.y = Mathf.Clamp(iconPosition.y, -1080f + margin + bottomMargin, 1080f - margin - topMargin);
		}
		locationIcon.SetRectAnchoredPosition(iconPosition);
		// The arrow points from the drawn icon back to the true projected spot. Its length scales
		// with this object's x scale.
		locationIcon.SetArrowPointingDirection(canvasPosition - iconPosition, 100f * base.transform.localScale.x);
		locationIcon.SetIconStateAndVisual(isBehindCamera);
		locationIcon.ShowCurrentDestinationMarker(locationPoint.LocationId == PlayerManager.Inst.Profile.DestinationLocationId);
	}

	/// <summary>
	/// Treats a key as this type when it is at least the type's integer value and its offset is
	/// under 100000. For type value T, key T+42 survives only if 42 is among the passed keys.
	/// </summary>
	private void RemoveUnlistedLocationButton(AbstractLocationPoint.LocationType removeType, List<int> locationIDList)
	{
		foreach (KeyValuePair<int, IndicatorLocationIcon> locationIcon in locationIconDict)
		{
			if (locationIcon.Key >= (int)removeType)
			{
				int localId = locationIcon.Key - (int)removeType;
				if (localId < 100000 && !locationIDList.Contains(localId))
				{
					removeList.Add(locationIcon.Key);
				}
			}
		}
		foreach (int removeId in removeList)
		{
			RemoveLocationPoint(removeId);
		}
		removeList.Clear();
	}

	private void RemoveLocationPoint(int locationId)
	{
		if (locationIconDict.ContainsKey(locationId) && locationIconDict[locationId] != null)
		{
			UnityEngine.Object.Destroy(locationIconDict[locationId].gameObject);
			locationIconDict.Remove(locationId);
		}
	}

	/// <summary>
	/// Encounters get 1, so they sort after and draw above ports, resources, environments and
	/// unknown points, which get 0. Any other type gets -1.
	/// </summary>
	private int GetLocationIconSortingOrderFromLocationType(AbstractLocationPoint.LocationType locationType)
	{
		int result = -1;
		switch (locationType)
		{
		case AbstractLocationPoint.LocationType.UNKNOWN:
		case AbstractLocationPoint.LocationType.PORT:
		case AbstractLocationPoint.LocationType.RESOURCE:
		case AbstractLocationPoint.LocationType.ENVIRONMENT:
			result = 0;
			break;
		case AbstractLocationPoint.LocationType.SCRIPTED_ENCOUNTER:
		case AbstractLocationPoint.LocationType.RANDOM_ENCOUNTER:
			result = 1;
			break;
		}
		return result;
	}

	private void SortLocationIcons()
	{
		// The dictionary is rebuilt in ascending sortingOrder, with OrderBy keeping insertion
		// order within a tier. Each icon is then moved to the end of its siblings, so the higher
		// tiers are drawn last and on top.
		locationIconDict = locationIconDict.OrderBy((KeyValuePair<int, IndicatorLocationIcon> x) => x.Value.sortingOrder).ToDictionary((KeyValuePair<int, IndicatorLocationIcon> x) => x.Key, (KeyValuePair<int, IndicatorLocationIcon> x) => x.Value);
		foreach (KeyValuePair<int, IndicatorLocationIcon> locationIcon in locationIconDict)
		{
			locationIcon.Value.transform.SetAsLastSibling();
		}
	}
}
