/*
 * Fills and refreshes a map header panel for one location point. SetupLocation stores the location
 * and sets its name and icon. For a port it shows warehouse and hangar usage and the facility
 * icons the player can reach; for an encounter it shows the activity colour, threat rating and
 * ship count, switching the matching UI groups on and off. UpdateLocationHeader is called
 * afterwards to refresh the distance text, destination pin and interact transition from the stored
 * location, so SetupLocation must have stored one first. SetUpPerkIcon and SetUpShipAmount add
 * slots by cloning a template child, then show or hide slots to match a count.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class InteractionLocationHeader : MonoBehaviour {
	[Header("Share UI")]
	[SerializeField] TextMeshProUGUI locationHeaderText = null;
	[SerializeField] TextMeshProUGUI locationDistanceText = null;
	[SerializeField] TextMeshProUGUI unitText = null;
	[SerializeField] Image locationIcon = null;
	[SerializeField] RectTransform pinLoop = null;
	[SerializeField] Button button = null;
	[SerializeField] PortTrackingButton trackToggle = null;
	[SerializeField] UiTransitionComponent canInteractUiTransition = null;

	[SerializeField] GlobalTooltipTriggerArea fleetThreatToolTip = null;
	
	[Header("Port UI")]
	[SerializeField] GameObject portUIGroup = null;
	[SerializeField] TextMeshProUGUI warehouseText = null;
	[SerializeField] TextMeshProUGUI hangarText = null;
	[SerializeField] PortFacilityIcon[] portFacilityIcons = null;
	[SerializeField] IconSpriteGroup facilitieIconGroup = null;

	[Header("Encounter UI")]
	[SerializeField] GameObject encounterUIGroup = null;
	[SerializeField] Image encounterActivityBG = null;
	[SerializeField] TextMeshProUGUI encounterActivityText = null;
	[SerializeField] GameObject threatGroup = null;
	[SerializeField] TextMeshProUGUI threatLevel = null;
	[SerializeField] GameObject fleetsGroup = null;
	[SerializeField] Transform shipAmountIcon = null;
	[SerializeField] TextMeshProUGUI shipAmountText = null;
	[SerializeField] GameObject perkGroup = null;
	[SerializeField] Transform perkIcon = null;
	[SerializeField] GlobalTooltipTriggerArea perkIconTemp = null;

	/// <summary>
	/// Both are read from this same GameObject in Awake; SetCanvasEnable and the two PlayTransition
	/// methods need them to be present.
	/// </summary>
	Canvas canvas = null;
	UiTransitionComponent uiTransition = null;
	/// <summary>
	/// One decimal place, so a kilometre value rounded to two places in UpdateDistance is shown
	/// with one.
	/// </summary>
	static string FLOAT_FORMAT_STRING = "f1";

	/// <summary>
	/// Set only by SetupLocation with a non-null argument, and read by every update method.
	/// </summary>
	AbstractLocationPoint refLocationPoint = null;
	/// <summary>
	/// Caches the last distance shown, so the text is rewritten only when the shown value changes;
	/// it starts at 0.
	/// </summary>
	float lastPlayerDistance = 0;
	/// <summary>
	/// Mirrors whether the pin was last switched on, so UpdatePinLocation can skip redundant
	/// SetActive calls.
	/// </summary>
	bool showingPin = false;

	/// <summary>
	/// Next free slot in portFacilityIcons; reset by ClearPortFacilityIcons and advanced by
	/// GeneratePortFacilityIcon.
	/// </summary>
	int tmpPortFacilityIconIndex = 0;

	/// <summary>
	/// Pin x positions: PIN_POS_TRACK while the track toggle is visible (ports), PIN_POS while it
	/// is hidden (encounters).
	/// </summary>
	const float PIN_POS = -86f;
	const float PIN_POS_TRACK = -158f;

	void Awake() {
		this.canvas = GetComponent<Canvas>();
		this.uiTransition = GetComponent<UiTransitionComponent>();
	}

	public void SetupLocation(AbstractLocationPoint locationPoint) {
		// A null location returns at once, so the previously stored location and the UI stay as
		// they were.
		if (locationPoint == null) {
			return;
		}
		// Stored before anything else, so later update calls follow the new location.
		refLocationPoint = locationPoint;
		this.locationHeaderText.text = LocalizationManager.Inst.GetLocalizedValue(refLocationPoint.LocationName);
		this.locationIcon.sprite = IconSpriteManager.Inst.GetMapIcon(locationPoint);

		if (locationPoint.Type == AbstractLocationPoint.LocationType.PORT) {
			if (!portUIGroup.activeSelf) {
				portUIGroup.SetActive(true);
			}
			if (encounterUIGroup.activeSelf) {
				encounterUIGroup.SetActive(false);
			}

			// The pin moves only when the toggle was hidden, so repeated port setups leave its
			// position alone.
			if (!trackToggle.gameObject.activeSelf) {
				trackToggle.gameObject.SetActive(true);
				var tempPos = pinLoop.anchoredPosition;
				tempPos.x = PIN_POS_TRACK;
                pinLoop.anchoredPosition = tempPos;
			}
			trackToggle.PortId = refLocationPoint.BaseId;
			string portAsset = PortsTravelDataManager.Inst.GetStreamAssetsNameByID(refLocationPoint.BaseId);
			// The PORT type is taken to mean a PortLocationPoint; the cast result is used without
			// a null check.
			PortLocationPoint portLoc = locationPoint as PortLocationPoint;
			Facilities.PortFacilities facilities = portLoc.Facilities;

			// A stored warehouse level below the data's start level is raised and written back, so
			// it never sits below the start level.
			int warehouseLv = PlayerManager.Inst.PortFacilities.GetWarehouseStorageUpgradeLevel(portAsset);
			if (warehouseLv < facilities.warehouseData.StartLevel) {
				PlayerManager.Inst.PortFacilities.SetWarehouseStorageUpgradeTime(portAsset, facilities.warehouseData.StartLevel);
				warehouseLv = facilities.warehouseData.StartLevel;
			}
			int warehouseLimit = 0;
			// Levels are 1-based into UpgradedValue: level 2 reads UpgradedValue[1]. Level 0
			// leaves the limit at 0, which shows "-/-".
			if (warehouseLv > 0) {
				warehouseLimit = facilities.warehouseData.UpgradedValue[warehouseLv - 1];
			}

			if (warehouseLimit <= 0) {
				warehouseText.text = $"-/-";
				warehouseText.color = Color.white;
			}
			else {
				int playerWarehouseValue = InventoryExtension.GetSortedItemsDataDictSize(PlayerManager.Inst.Inventory.GetItemInLocationAsDict(new PlayerData.Inventory.ItemLocation(PlayerData.Inventory.LOCATION_TYPES.Warehouse, portLoc.BaseId)), false);
				warehouseText.text = $"{playerWarehouseValue} / {warehouseLimit}";
				warehouseText.color = Color.white;
			}


			int tempMaxHangarSpace;
			// Returns the current hangar use and outputs the maximum; a maximum of 0 or less shows
			// "-/-".
			int tempCurrentHangarSpace = FacilitiesExtension.GetHangarSpace(portAsset, portLoc.BaseId, facilities, out tempMaxHangarSpace);

			if (tempMaxHangarSpace <= 0) {
				hangarText.text = $"-/-";
			}
			else {
				hangarText.text = $"{tempCurrentHangarSpace}/{tempMaxHangarSpace}";
			}

			List<int> warehouseVisitedList = PlayerManager.Inst.Profile.SaveVisitedWarehousePortIDList;
			// Icons are cleared before the visited check, so a port whose warehouse was never
			// visited ends with every icon hidden.
			ClearPortFacilityIcons();
			if (warehouseVisitedList.Contains(portLoc.BaseId)) {
				// Each FacilityTypes value's name is used as the building-table key.
				Facilities.FacilityTypes[] facilityTypes = (Facilities.FacilityTypes[])Enum.GetValues(typeof(Facilities.FacilityTypes));
				foreach (var d in facilityTypes) {
					var warehouseName = d.ToString();
					if (facilities.IsHasBuildingTable(warehouseName)) {
						var facilitiesTable = facilities.GetFacilitiesList(warehouseName);
						foreach (var f in facilitiesTable) {
							var facility = facilities.GetFacilityDataByIndex(f);
							if (facility != null) {
								// Candidates must have Merchant or Factory among their arrival
								// connections and an icon name without "StoreIcon".
								if (facility.Arrivalconnectiontypes.Contains(Facilities.FacilityConnectionTypes.Merchant) ||
									facility.Arrivalconnectiontypes.Contains(Facilities.FacilityConnectionTypes.Factory)) {
									if (!facility.IconName.Contains("StoreIcon")) {
										bool canPlayerAccess = false;
										// Merchant is preferred over Factory. The chosen index
										// also picks the condition, connection type and connection
										// id; arrival types [Factory, Merchant] give index 1.
										int index = facility.Arrivalconnectiontypes.IndexOf(Facilities.FacilityConnectionTypes.Merchant);
										if (index == -1) {
											index = facility.Arrivalconnectiontypes.IndexOf(Facilities.FacilityConnectionTypes.Factory);
										}
										// Facilities with no arrival or departure conditions are
										// always accessible. Otherwise only the arrival condition
										// at the chosen index is checked, and it must exist.
										if (facility.Arrivalitemconditions.Count == 0 && facility.Departureitemconditions.Count == 0) {
											canPlayerAccess = true;
										}
										else {
											if (index < facility.Arrivalitemconditions.Count && PlayerManager.Inst.Inventory.IsPlayerHasItemsInCondition(facility.Arrivalitemconditions[index])) {
												canPlayerAccess = true;
											}
										}

										// The sprite name is IconName plus "_sw".
										// GeneratePortFacilityIcon stops after six icons, so later
										// facilities are dropped.
										if (canPlayerAccess) {
											int facilityUpgradedTime = PlayerManager.Inst.PortFacilities.GetUpgradableFacilityUpgradeTimeByFacilityId(portAsset, f);
											GeneratePortFacilityIcon(LocalizationManager.Inst.GetLocalizedValue(facility.Name), facilitieIconGroup.GetSpriteByName(facility.IconName + "_sw"), facility.Arrivalconnectiontypes[index], facility.Arrivalconnectionids[index], facilityUpgradedTime);
										}
									}
								}
							}
						}
					}
				}
			}
		}
		else if (locationPoint is EncounterLocationPoint) {
			// Only encounter points reach this branch; any other non-port type leaves both groups
			// as they were.
			EncounterLocationPoint encLocation = (EncounterLocationPoint)locationPoint;
			if (!encounterUIGroup.activeSelf) {
				encounterUIGroup.SetActive(true);
			}
			if (portUIGroup.activeSelf) {
				portUIGroup.SetActive(false);
			}
			if (!threatGroup.activeSelf) {
				threatGroup.SetActive(true);
			}
			if (!fleetsGroup.activeSelf) {
				fleetsGroup.SetActive(true);
			}
			if (!perkGroup.activeSelf) {
				perkGroup.SetActive(true);
			}

			// Hides the track toggle and moves the pin back to PIN_POS, the reverse of the port
			// branch.
			if (trackToggle.gameObject.activeSelf) {
				trackToggle.gameObject.SetActive(false);
				var tempPos = pinLoop.anchoredPosition;
                tempPos.x = PIN_POS;
                pinLoop.anchoredPosition = tempPos;
            }
			encounterActivityText.text = LocalizationManager.Inst.GetLocalizedValue(encLocation.EncounterData.Activity);
			// Battle or trade encounters get a coloured background: red if hostile, yellow if only
			// guarded, green otherwise.
			if (encLocation.EncounterType.HasFlag(EncounterLocationPoint.EncounterTypes.BATTLE) || encLocation.EncounterType.HasFlag(EncounterLocationPoint.EncounterTypes.TRADE)) {
				
				if (encLocation.Hostility) {
					this.encounterActivityBG.color = Color.red;
				}
                else if (encLocation.Guarded) {
					this.encounterActivityBG.color = Color.yellow;
				}
                else {
					this.encounterActivityBG.color = Color.green;
				}
				if (threatLevel != null) {
					int resultPower = FleetDataManager.Inst.GetSumFleetPower(encLocation.EncounterData.Fleetid);
					float precent = 0f;
					// Threat is the encounter fleet's power as a percentage of the player's fleet
					// power. For example, 60 against 100 gives 60%, which falls in the white,
					// light-threat band.
					precent = ((float)resultPower / (float)PlayerManager.Inst.Airship.PlayerFleetPower) * 100f;
                    threatLevel.SetText(resultPower.ToString(),true);
					// Bands: under 51 is green, 51 up to 100 is white, 100 up to 120 is orange,
					// and 120 or more is red. Each band also sets its own tooltip key.
					if (precent < 51f) {
						threatLevel.color = Color.green;
                        fleetThreatToolTip.SetTooltipMessage("fleet_indicator_nonthreat",true);
					}
                    else if (precent >= 51f && precent < 100f)
                    {
						threatLevel.color = Color.white;
						fleetThreatToolTip.SetTooltipMessage("fleet_indicator_lightthreat",true);

					}
                    else if (precent >= 100f && precent < 120f)
                    {
                        threatLevel.color = new Color(1f, 0.51f, 0.14f);
						fleetThreatToolTip.SetTooltipMessage("fleet_indicator_potentialthreat",true);
					}
                    else if (precent >= 120f) 
					{
						threatLevel.color = Color.red;
						fleetThreatToolTip.SetTooltipMessage("fleet_indicator_highthreat",true);
					}
				}
				SetUpShipAmount(FleetDataManager.Inst.GetShipsByID(encLocation.EncounterData.Fleetid).Count);
			}
			else {
				// Non-combat encounters hide the threat, fleet and perk groups and always use a
				// green background.
				if (threatGroup.activeSelf) {
					threatGroup.SetActive(false);
				}
				if (fleetsGroup.activeSelf) {
					fleetsGroup.SetActive(false);
				}
				if (perkGroup.activeSelf) {
					perkGroup.SetActive(false);
				}
				this.encounterActivityBG.color = Color.green;
			}
		}
	}

	/// <summary>
	/// Slots are the children of the template's parent, and the template itself is one of them.
	/// Slots are cloned until there are as many as status entries, then the first entries are
	/// filled and the rest hidden. fleetIconDict must contain every returned status key, or its
	/// indexer throws KeyNotFoundException.
	/// </summary>
	public void SetUpPerkIcon(AbstractLocationPoint locationPoint, Dictionary<string,TravelLocationHeaderPanel.FleetIconInformation> fleetIconDict) {
		if (locationPoint is EncounterLocationPoint) {
			EncounterLocationPoint encLocation = (EncounterLocationPoint)locationPoint;
			if (encLocation.EncounterType.HasFlag(EncounterLocationPoint.EncounterTypes.BATTLE) || encLocation.EncounterType.HasFlag(EncounterLocationPoint.EncounterTypes.TRADE)) {
				List<string> statusIconinfo = FleetDataManager.Inst.GetStatusIconinfo(encLocation.EncounterData.Fleetid);
				// With no status icons every slot is hidden and the method returns early.
				if (statusIconinfo.Count <= 0) {
					var emptyIcons = perkIconTemp.transform.parent;
					for (int i = 0; i < emptyIcons.childCount; i++) {
						emptyIcons.GetChild(i).gameObject.SetActive(false);
					}
					return;
				}
				var icons = perkIconTemp.transform.parent;
				for (int i = icons.childCount; i < statusIconinfo.Count; i++) {
					var iconInstance = Instantiate(perkIconTemp, icons);
					iconInstance.gameObject.SetActive(true);
					iconInstance.name = $"Slot_{i}{1}";
				}
                for (int i = 0; i < icons.childCount; i++) {
					var slotTransform = icons.GetChild(i);
					if (i < statusIconinfo.Count) {
						var iconInfor = fleetIconDict[statusIconinfo[i]];
						// Takes the second Image found by the search, which includes the slot
						// itself, so each slot needs at least two Images.
						var iconImage = slotTransform.GetComponentsInChildren<Image>()[1];
						iconImage.sprite = iconInfor.IconPrefab;
						slotTransform.GetComponent<GlobalTooltipTriggerArea>().SetTooltipMessage(iconInfor.HoverText, true);
						if (!slotTransform.gameObject.activeInHierarchy) {
							slotTransform.gameObject.SetActive(true);
						}
					}
					else {
						if (slotTransform.gameObject.activeInHierarchy) {
							slotTransform.gameObject.SetActive(false);
						}
					}
				}
			}
		}
        else {
			// Locations that are not encounters hide every perk slot.
			var icons = perkIconTemp.transform.parent;
			for (int i = 0; i < icons.childCount; i++) {
				var slotTransform = icons.GetChild(i);
				if (slotTransform.gameObject.activeInHierarchy) {
					slotTransform.gameObject.SetActive(false);
				}
			}

		}
		}

	public void SetButtonListener(UnityAction callback) {
		// Existing listeners are removed first, so only the latest callback runs on click.
		this.button.onClick.RemoveAllListeners();
		this.button.onClick.AddListener(callback);
	}

	/// <summary>
	/// All three steps read the stored location and run in this order on each call.
	/// </summary>
	public void UpdateLocationHeader() {
		UpdateDistance();
		UpdatePinLocation();
		UpdateInteractionState();
	}

	public void PlayTransitionIn(Action onFinishTransitionInCallback = null, bool ignoreStateCheck = false) {
		this.uiTransition.PlayTransitionIn(onFinishTransitionInCallback, true);
	}

	public void PlayTransitionOut(Action onFinishTransitionOutCallback = null, bool ignoreStateCheck = false) {
		this.uiTransition.PlayTransitionOut(onFinishTransitionOutCallback, false);
	}

	private void UpdateDistance() {
		if (refLocationPoint == null) {
			return;
		}
		float distance = refLocationPoint.PlayerDistance;
		// Inside the interact range, "arrived" replaces the number. The non-empty unit check makes
		// this happen only once until unit text is set again.
		if (distance <= refLocationPoint.InteractRange) {
			if (unitText.text != string.Empty) {
				this.locationDistanceText.text = $"<color=#CDC19E>{LocalizationManager.Inst.GetLocalizedValue("travel_arrived")}</color>";
				// Size is measured for an empty string before clearing, so the unit rect shrinks
				// with its text.
				Vector2 size = unitText.GetPreferredValues(string.Empty);
				this.unitText.text = string.Empty;
				this.unitText.rectTransform.sizeDelta = size;
			}
			return;
		}

		float floatToShow = distance;
		// Above 1000 the value is shown in thousands rounded to two places, and the unit comes
		// from the raw distance. For example, 4560 becomes 4.56 and is shown as "4.6".
		if (distance > 1000f) {
			floatToShow = (float)Math.Round(distance / 1000, 2);
		}

		// The cached shown value is compared, not the raw distance, so small moves that round the
		// same cause no text rebuild.
		if (lastPlayerDistance != floatToShow) {
			lastPlayerDistance = floatToShow;
			this.locationDistanceText.text = floatToShow.ToString(FLOAT_FORMAT_STRING);
			string newDisplayText = WorldMap.GetUnitText(distance);
			// The unit rect is resized only when the unit string actually changes.
			if (unitText.text != newDisplayText) {
				Vector2 size = unitText.GetPreferredValues(newDisplayText);
				this.unitText.text = newDisplayText;
				this.unitText.rectTransform.sizeDelta = size;
			}	
		}
	}

	private void UpdatePinLocation() {
		if (refLocationPoint == null) {
			return;
		}

		// The pin is shown only while this location is the player's destination; the early returns
		// skip SetActive when nothing changes.
		if (refLocationPoint.LocationId == PlayerManager.Inst.Profile.DestinationLocationId) {
			if (pinLoop.gameObject.activeSelf && showingPin) {
				return;
			}
			this.pinLoop.gameObject.SetActive(true);
			showingPin = true;
		}
		else {
			if (!pinLoop.gameObject.activeSelf && !showingPin) {
				return;
			}	
			this.pinLoop.gameObject.SetActive(false);
			showingPin = false;
		}
	}

	private void UpdateInteractionState() {
		// Plays in or out on every update call according to whether the location is in the
		// INTERACT state.
		if (refLocationPoint.CurrentState == AbstractLocationPoint.LocationStates.INTERACT) {
			this.canInteractUiTransition.PlayTransitionIn(null, false);
		}
		else {
			this.canInteractUiTransition.PlayTransitionOut(null, false);
		}
	}

	public void SetCanvasEnable(bool enable) {
		this.canvas.enabled = enable;
	}

	public void SetUpShipAmount(int amount) {
		var iconGrpup = shipAmountIcon.parent;
		var textIcon = shipAmountText.transform;
		// From 1 to 5 the count is shown as icons, above 5 as text, and 0 or less changes nothing.
		// The group holds icon clones plus the text child.
		if (amount > 0 && amount <= 5) {
			// Clones are added starting from the child count minus two, that is, minus the
			// template and the text child.
			for (int i = iconGrpup.childCount - 2; i < amount; i++) {
				Instantiate(shipAmountIcon,shipAmountIcon.parent);
			}

			for (int i = 0; i < iconGrpup.childCount; i++) {
				var slotTransform = iconGrpup.GetChild(i);
				if (slotTransform != textIcon) {
					// Children below index amount+1 are shown and the text child is skipped. With
					// the template at index 0 and the text at index 1, amount 3 shows children 0,
					// 2 and 3.
					if (i < (amount + 1)) {
						if (!slotTransform.gameObject.activeInHierarchy) {
							slotTransform.gameObject.SetActive(true);
						}
					}
					else {
						if (slotTransform.gameObject.activeInHierarchy) {
							slotTransform.gameObject.SetActive(false);
						}
					}
				}
			}
			
			if (shipAmountText.gameObject.activeInHierarchy) {
				shipAmountText.gameObject.SetActive(false);
			}

		} else if (amount > 5) {
			for (int i = 0; i < iconGrpup.childCount - 1; i++) {
				var slotTransform = iconGrpup.GetChild(i);
				if(slotTransform != textIcon) { 
					if (slotTransform.gameObject.activeInHierarchy) {
						slotTransform.gameObject.SetActive(false);
					}
				}
			}
			if (!shipAmountText.gameObject.activeInHierarchy) {
				shipAmountText.gameObject.SetActive(true);
			}
			shipAmountText.text = "X" + amount.ToString() ;
		}
	}

	/// <summary>
	/// Resets the shared slot index and hides every icon, ready for a new run of
	/// GeneratePortFacilityIcon.
	/// </summary>
	private void ClearPortFacilityIcons() {
		tmpPortFacilityIconIndex = 0;
		for (int i = 0; i < portFacilityIcons.Length; i++) {
			portFacilityIcons[i].gameObject.SetActive(false);
		}
	}

	private void GeneratePortFacilityIcon(string titleName, Sprite icon, Facilities.FacilityConnectionTypes type, string connectionids, int currentFacilityLevel) {

		// Stops after six icons per setup; calls beyond that are ignored.
		if (tmpPortFacilityIconIndex >= 6) {
			return;
		}
		portFacilityIcons[tmpPortFacilityIconIndex].gameObject.SetActive(true);
		// A facility whose sprite is missing falls back to the "SBStoreIcon_sw" sprite.
		if(icon == null) {
			icon = facilitieIconGroup.GetSpriteByName("SBStoreIcon_sw");
		}
		portFacilityIcons[tmpPortFacilityIconIndex].Setup(titleName, icon , type, currentFacilityLevel,0.3f, true);
		tmpPortFacilityIconIndex++;
	}
}
