/*
 * Runs a scripted shipyard editor on top of BaseShipEditorManager. It keeps its own in-memory
 * cargo, warehouse and officer lists, and lets an outside controller lock or unlock each UI area
 * through bit flags. The controller must call SetPlayerAirframe first, to build the ship, pointer
 * and ship data. It then fills the inventories with AddItemCargo, AddItemWarehouse and
 * AddOfficerInventory, and calls StartTutorialShipyard. After that, grid clicks, inventory
 * delegates and tab switches move items between the lists and the ship's parts. Each of them then
 * reruns the checklist conditions, and those conditions gate finishing and test driving.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using System.Collections;
using System.Collections.Generic;
using System;
using PlayerData;
using GameData.Officers;
using Object = UnityEngine.Object;
using GameData.ShipParts;

namespace ShipEditor
{
	public class ShipEditorTutorialManager : BaseShipEditorManager
	{
		/// <summary>
		/// Inspector references. Every one of them is dereferenced without a null check, so each
		/// must be assigned in the scene.
		/// </summary>
		[Header("In Game")]
		[SerializeField] Button removeAllButton;
		[SerializeField] Button testDriveButton;
		[SerializeField] Button finishedButton;
		[SerializeField] Button rosterButton;
		[SerializeField] GameObject confirmationPanel;

		[SerializeField] TextMeshProUGUI cargoSpaceText;
		[SerializeField] TextMeshProUGUI warehouseSpaceText;

		[SerializeField] Toggle cargoTab;
		[SerializeField] Toggle warehouseTab;

		[Header("ChecklistPanel")]
		[SerializeField] ChecklistPanel checklistPanel;

		[SerializeField, Header("ShipBuilder")] Sprite cargoBGSprite;
		[SerializeField] Sprite warehouseBGSprite;

		[SerializeField, Header("Inventory Mode Section")] GameObject modeSelectionObj;
		[SerializeField] GameObject modifyModeUIGrp;
		[SerializeField] GameObject transferModeUIGrp;
		[SerializeField] Button switchToTransferButton;
		[SerializeField] Button switchToModifyButton;
		[SerializeField] Button transferItemButton;
		[SerializeField] TextMeshProUGUI transferItemButtonText;
		/// <summary>
		/// Overlays switched on together in transfer mode and off together in modify mode.
		/// </summary>
		[SerializeField] List<GameObject> blackscreenList;

		[SerializeField, Header("Ship Roster Popup")] ShipRosterShipyardPopup shipRosterShipyardPopup;

		[Header("Confirm Revert Popup")]
		[SerializeField] ConfirmRevertPopup confirmRevertPopup;

		[Header("Confirmation Button")]
		[SerializeField] Button confirmationYesButton;
		[SerializeField] Button confirmationNoButton;

		[Header("FiringChains Panel")]
		[SerializeField] GraphicRaycaster raycaster;

		[Header("Glow UI")]
		[SerializeField] GameObject finishedGlow;
		[SerializeField] GameObject officerGlow;
		[SerializeField] GameObject colorGlow;


		/// <summary>
		/// Per part type, whether inventory buttons of that type may be used. A type with no key
		/// counts as locked, so every part type starts locked until SetupWhiteList sets it.
		/// </summary>
		Dictionary<PartTypes, bool> isPartUIWhitelist;
		bool isOfficerUIWhitelist;
		/// <summary>
		/// Gates both selecting an installed part with the left button and removing one with the
		/// right button in OnClickEditPart.
		/// </summary>
		bool isDeletePartWhitelist;
		bool isRemoveOfficerWhitelist;

		/// <summary>
		/// Picks which in-memory list the inventory reads, and which list receives or loses parts
		/// when they are removed or placed.
		/// </summary>
		PlayerData.Inventory.LOCATION_TYPES currentInventoryLocation;
		/// <summary>
		/// Refreshed from the ship's total cargo space only in UpdateSpaceText. The cargo checklist
		/// compares against whatever value that method last wrote.
		/// </summary>
		int cargoSpace;
		int warehouseSpace;
		bool isWarehouseAvailable;
		/// <summary>
		/// UUIDs picked while in transfer mode. The list is replaced with a new empty one on every
		/// mode or location switch.
		/// </summary>
		List<int> selectingItemUUIDListOnTransferMode;

		List<OfficerSaveData> officerItems;
		List<PlayerData.Inventory.ItemSaveData> cargoItems;
		List<PlayerData.Inventory.ItemSaveData> warehouseItems;
		/// <summary>
		/// Shared counter for cargo and warehouse UUIDs, so items in the two lists never collide.
		/// With AddItemCargo(["a","b"]) then AddItemWarehouse(["c"]), the UUIDs are 0, 1 and 2.
		/// </summary>
		int nextItemUUID;

		/// <summary>
		/// Hooks the outside controller listens to. Each is invoked with ?. so an unset hook is
		/// skipped.
		/// </summary>
		public UnityEngine.Events.UnityAction onOpenOfficerTab;
		public UnityEngine.Events.UnityAction onPressFinished;
		public UnityEngine.Events.UnityAction<bool> onOpenColorTab;
		public UnityEngine.Events.UnityAction<Color> onChangeShipColor;

		/// <summary>
		/// Creates the empty inventories and the empty whitelist before anything else runs. The
		/// remove-officer flag keeps its default of false, so officer removal is locked from the
		/// start.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			currentInventoryLocation = PlayerData.Inventory.LOCATION_TYPES.Ship;
			cargoItems = new List<PlayerData.Inventory.ItemSaveData>();
			warehouseItems = new List<PlayerData.Inventory.ItemSaveData>();
			officerItems = new List<OfficerSaveData>();
			isPartUIWhitelist = new Dictionary<PartTypes, bool>();
			isOfficerUIWhitelist = false;
			isDeletePartWhitelist = false;
		}

		/// <summary>
		/// Rebuilds every panel from currentShipData and the renderer's airship, then returns the
		/// editor to modify mode.
		/// </summary>
		public void ReloadPanel()
		{
			playerFlagshipTextObj.SetActive(true);
			shipRendererSprite.SetupShip(currentShipData, selectingShipId);
			currentAirship = shipRendererSprite.airship;
			currentAirship.ShipName = currentShipData.GetShipName();
			currentPointer = shipRendererSprite.airshipPointer;
			currentAirship.PerformanceSystem.SetupPerformance();
			currentAirship.PerformanceSystem.SetupCurrentPerformance();
			currentAirship.PartSystem.UpdateAllPart(0);
			InitShipBuilder();
			statusPanel.SetupAirshipPointer(currentPointer);
			statusPanel.SetupTotalPerformanceGUI();
			shipStatSubPanel.SetupAirshipPointer(currentPointer);
			shipStatSubPanel.UpdateText();
			shipDetailPanel.SetupAirshipData(currentShipData);
			shipDetailPanel.SetupShipDetailData(currentShipDetailData);
			shipDetailPanel.UpdateText();
			shipNameInput.text = LocalizationManager.Inst.GetLocalizedValue(currentPointer.GetShip().ShipName);
			shipyardNotification.TriggerNotifyChild();
			// Setting the toggle off and then on forces onValueChanged to fire. Unity does not
			// raise the event when isOn is set to the value it already has.
			shipOverviewToggle.isOn = false;
			shipOverviewToggle.isOn = true;
			InitCacheToggleDict();
			CheckPartTypeRequiredAndUpdateToggle(false);
			UpdateFiringchain();
			checklistPanel.RecheckAllCondition();
			SwitchToModifyMode();
		}

		/// <summary>
		/// Subscribes to the global visibility event. OnDestroy removes the same handler, so the
		/// singleton never calls into a destroyed manager.
		/// </summary>
		protected override void Start()
		{
			base.Start();
			GlobalUiVisibilityManager.inst.OnGlobalUiVisibilityChanged += OnGlobalUiVisilibityChanged;
		}

		protected override void AddUIListener()
        {
			base.AddUIListener();
			// The finished button and the confirmation's yes button both go straight to
			// OnCloseShipyard, so neither depends on the confirmation panel being open.
			rosterButton.onClick.AddListener(() => OpenShipRosterPopup());
			removeAllButton.onClick.AddListener(() => ResetShipToCargo());
			testDriveButton.onClick.AddListener(() => TestDrive());
			finishedButton.onClick.AddListener(() => OnCloseShipyard());
			confirmationYesButton.onClick.AddListener(() => OnCloseShipyard());
			confirmationNoButton.onClick.AddListener(() => OnClickConfirmation(false));
			// The bool is ignored, so any value change runs the switch, including a tab turning
			// off.
			cargoTab.onValueChanged.AddListener((bool b) => OnSwitchLocation_ToCargo());
			warehouseTab.onValueChanged.AddListener((bool b) => OnSwitchLocation_ToWarehouse());
		}

		/// <summary>
		/// Needs currentPointer, currentShipData and currentShipDetailData from SetPlayerAirframe.
		/// Each call adds the mode and transfer button listeners again, so a second call would make
		/// those buttons fire twice.
		/// </summary>
		public void StartTutorialShipyard()
        {
			cargoSpace = 0;
			warehouseSpace = 0;

			// The warehouse counts as available only when its space is above zero. With
			// warehouseSpace at 0 here, the tab and the transfer button are disabled.
			if (warehouseSpace > 0)
			{
				isWarehouseAvailable = true;
				warehouseTab.interactable = true;
			}
			else
			{
				isWarehouseAvailable = false;
				warehouseTab.interactable = false;
			}

			InitShipBuilder();
			statusPanel.SetupAirshipPointer(currentPointer);
			statusPanel.SetupTotalPerformanceGUI();
			shipStatSubPanel.SetupAirshipPointer(currentPointer);
			shipStatSubPanel.UpdateText();
			shipDetailPanel.SetupAirshipData(currentShipData);
			shipDetailPanel.SetupShipDetailData(currentShipDetailData);
			shipDetailPanel.UpdateText();

			shipNameInput.text = LocalizationManager.Inst.GetLocalizedValue(currentPointer.GetShip().ShipName);
			shipyardNotification.TriggerNotifyChild();

			shipGridPanel.GetComponent<UiTransitionComponent>().PlayTransitionIn();

			UpdateFiringchain();

			// Hands the renderer empty part and officer lists.
			shipRendererSprite.SetupShip(currentShipData, new List<GameData.ShipParts.PartSaveData>(), new List<OfficerSaveData>());

			// Mode selection button
			switchToModifyButton.onClick.AddListener(SwitchToModifyMode);
			switchToTransferButton.onClick.AddListener(SwitchToTransferMode);
			if (!isWarehouseAvailable)
				switchToTransferButton.interactable = false;

			// Transfer button
			transferItemButton.onClick.AddListener(TransferSelection);

			// The checklist must be built after isWarehouseAvailable is known, because the
			// warehouse entry is added only when it is true.
			SwitchToModifyMode();

			CreateCheckLists();

			// After the grid panel signals it has finished, the conditions and part-type toggles
			// are checked again.
			shipGridPanel.SetOnFinishedCallback(() =>
			{
				checklistPanel.RecheckAllCondition();
				CheckPartTypeRequiredAndUpdateToggle(false);
			});
			InitCacheToggleDict();
			// Starts on the cargo tab. This also clears the transfer selection and reloads the
			// inventory icons.
			OnSwitchLocation_ToCargo();
		}

		/// <summary>
		/// Registers each checklist entry as a localized label, a condition delegate, and a warning
		/// that shows the same label in red. The warning call passes 3 as its last argument.
		/// </summary>
		private void CreateCheckLists()
        {
			checklistPanel.AddCheckList(LocalizationManager.Inst.GetLocalizedValue("hangar_checklist_needfillupgrid"),
											new ChecklistCondition(() => {
												// Passes only when every grid cell whose GridType is
												// not None holds a part. Null cells and None cells
												// are skipped.
												ShipGridButtonData[,] gridPanels = shipGridPanel.UserGridsData;
												int maxIndexX = gridPanels.GetUpperBound(0);
												int maxIndexY = gridPanels.GetUpperBound(1);
												for (int x = gridPanels.GetLowerBound(0); x <= maxIndexX; x++)
												{
													for (int y = gridPanels.GetLowerBound(1); y <= maxIndexY; y++)
													{
														var grid = gridPanels[x, y];
														if (grid != null && grid.GridType != GridTypes.None && grid.Part == null)
														{
															// Found empty grid on shipyard
															return false;
														}
													}
												}
												return true;
											}),
											new ChecklistWarningText( () =>
											{
												warningPanel.ShowText(LocalizationManager.Inst.GetLocalizedValue("hangar_checklist_needfillupgrid"), Color.red, 3);
											})
			);
			checklistPanel.AddCheckList(LocalizationManager.Inst.GetLocalizedValue("hangar_checklist_needinstallcommandpart"),
											new ChecklistCondition(() => {
												if (!currentPointer.GetShip().PerformanceSystem.IsCommandAvailability())
												{
													return false;
												}
												return true;
											}),
											new ChecklistWarningText(() =>
											{
												warningPanel.ShowText(LocalizationManager.Inst.GetLocalizedValue("hangar_checklist_needinstallcommandpart"), Color.red, 3);
											})
			);
			checklistPanel.AddCheckList(LocalizationManager.Inst.GetLocalizedValue("hangar_checklist_needachievepowersurplus"),
											new ChecklistCondition(() => {
												if (!currentPointer.GetShip().PerformanceSystem.IsPowerPlantAvailability())
												{
													return false;
												}
												return true;
											}),
											new ChecklistWarningText(() =>
											{
												warningPanel.ShowText(LocalizationManager.Inst.GetLocalizedValue("hangar_checklist_needachievepowersurplus"), Color.red, 3);
											})
			);
			checklistPanel.AddCheckList(LocalizationManager.Inst.GetLocalizedValue("hangar_checklist_needshipspeed"),
											new ChecklistCondition(() => {
												// The max forward speed, after
												// ShipDetailPanel.ConvertMPStokmh, must be at least
												// 10 for this entry to pass.
												if (ShipDetailPanel.ConvertMPStokmh(currentPointer.GetShip().PerformanceSystem.GetMaxForwardSpeed()) < 10)
												{
													return false;
												}
												return true;
											}),
											new ChecklistWarningText(() =>
											{
												warningPanel.ShowText(LocalizationManager.Inst.GetLocalizedValue("hangar_checklist_needshipspeed"), Color.red, 3);
											})
			);
			checklistPanel.AddCheckList(LocalizationManager.Inst.GetLocalizedValue("hangar_checklist_needcleanupcargo"),
											new ChecklistCondition(() => {
												// Uses cargoSpace as last set by UpdateSpaceText,
												// not a fresh read from the ship.
												return GetCargoItemCount() <= cargoSpace;
											}),
											new ChecklistWarningText(() =>
											{
												warningPanel.ShowText(LocalizationManager.Inst.GetLocalizedValue("hangar_checklist_needcleanupcargo"), Color.red, 3);
											})
			);
			// Decided once, at creation. If the warehouse is unlocked later, this entry is not
			// added.
			if (isWarehouseAvailable)
				checklistPanel.AddCheckList(LocalizationManager.Inst.GetLocalizedValue("hangar_checklist_needcleanupwarehouse"),
												new ChecklistCondition(() => {
													return GetWarehouseCount() <= warehouseSpace;
												}),
												new ChecklistWarningText(() =>
												{
													warningPanel.ShowText(LocalizationManager.Inst.GetLocalizedValue("hangar_checklist_needcleanupwarehouse"), Color.red, 3);
												})
				);
		}

		private void OnGlobalUiVisilibityChanged(bool newVisibility)
		{
			GetComponent<Canvas>().enabled = newVisibility;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			GlobalUiVisibilityManager.inst.OnGlobalUiVisibilityChanged -= OnGlobalUiVisilibityChanged;
		}

		/// <summary>
		/// While the main canvas is disabled, the base per-frame editor logic does not run at all.
		/// </summary>
		protected override void Update()
		{
			if (!mainCanvas.enabled)
			{
				return;
			}
			base.Update();
		}

		/// <summary>
		/// Repairs all parts before building the grid. It also clears the selected part, selected
		/// officer and selected UUID, where -1 means nothing is selected.
		/// </summary>
		private void InitShipBuilder()
		{
			blocker.SetActive(false);
			var ship = currentPointer.GetShip();

			ship.PartSystem.RepairAllParts();

			shipGridPanel.SetupAirshipPointer(currentPointer);
			SetGridModeCycle((int)EditGridMode.Default);
			shipGridPanel.GenerateGrid(ship.GetShipWidth(), ship.GetShipLength(), true);


			shipGridPanel.SetupPartList(shipPart);
			shipGridPanel.SetupButtonsGridListener(OnUserGridClick, OnUserGridEnter, OnUserGridExit);
			GenerateOfficerSlot();
			defaultPartTab.isOn = false;
			// Off then on, so the default tab's value-change listeners fire even if it was already
			// on.
			defaultPartTab.isOn = true;
			selectingPart = null;
			selectingOfficer = null;
			selectingItemUUID = -1;
			IsChangePart = false;
		}

		/// <summary>
		/// Builds the UUID-to-id map that the inventory shows for one part type. An item matches
		/// when its type is ShipPart and its sub type string equals the enum name, so "Engine"
		/// matches PartTypes.Engine.
		/// </summary>
		protected override Dictionary<int, string> GetPartTypeItems(PartTypes type)
		{
			Dictionary<int, string> dic = new Dictionary<int, string>();

			// Warehouse items are filtered as they are. Duplicate UUIDs in the list would make
			// Dictionary.Add throw.
			if (currentInventoryLocation == PlayerData.Inventory.LOCATION_TYPES.Warehouse)
			{
				foreach (var item in warehouseItems)
				{
					var itemtype = GameItemManager.Inst.GetTypeByID(item.Id);
					bool isAdd = false;
					if (itemtype == GameData.Item.ItemTypes.ShipPart)
					{
						var partType = GameItemManager.Inst.GetSubTypeByID(item.Id);
						switch (type)
						{
							case PartTypes.Weapon:
								isAdd |= partType == PartTypes.Weapon.ToString();
								break;
							case PartTypes.PowerPlant:
								isAdd |= partType == PartTypes.PowerPlant.ToString();
								break;
							case PartTypes.Command:
								isAdd |= partType == PartTypes.Command.ToString();
								break;
							case PartTypes.Engine:
								isAdd |= partType == PartTypes.Engine.ToString();
								break;
							case PartTypes.Protection:
								isAdd |= partType == PartTypes.Protection.ToString();
								break;
							case PartTypes.Storage:
								isAdd |= partType == PartTypes.Storage.ToString();
								break;
							case PartTypes.Utility:
								isAdd |= partType == PartTypes.Utility.ToString();
								break;
							case PartTypes.RiderBay:
								isAdd |= partType == PartTypes.RiderBay.ToString();
								break;
						}
					}
					if (isAdd)
					{
						dic.Add(item.UUID, item.Id);
					}
				}
			}
			else if (currentInventoryLocation == PlayerData.Inventory.LOCATION_TYPES.Ship)
			{
				// For cargo, UUIDs already installed on the ship are dropped first. For example,
				// cargo UUIDs 0, 1 and 2 with part 1 installed leave 0 and 2 to be type-filtered.
				Dictionary<int, string> cargoDic = new Dictionary<int, string>();
				foreach (var item in cargoItems)
				{
					cargoDic.Add(item.UUID, item.Id);
				}
				foreach (var part in shipPart)
				{
					int uuid = part.UUID;
					if (cargoDic.ContainsKey(uuid))
					{
						cargoDic.Remove(uuid);
					}
				}
				foreach (var item in cargoDic)
				{
					var itemtype = GameItemManager.Inst.GetTypeByID(item.Value);
					bool isAdd = false;
					if (itemtype == GameData.Item.ItemTypes.ShipPart)
					{
						var partType = GameItemManager.Inst.GetSubTypeByID(item.Value);
						switch (type)
						{
							case PartTypes.Weapon:
								isAdd |= partType == PartTypes.Weapon.ToString();
								break;
							case PartTypes.PowerPlant:
								isAdd |= partType == PartTypes.PowerPlant.ToString();
								break;
							case PartTypes.Command:
								isAdd |= partType == PartTypes.Command.ToString();
								break;
							case PartTypes.Engine:
								isAdd |= partType == PartTypes.Engine.ToString();
								break;
							case PartTypes.Protection:
								isAdd |= partType == PartTypes.Protection.ToString();
								break;
							case PartTypes.Storage:
								isAdd |= partType == PartTypes.Storage.ToString();
								break;
							case PartTypes.Utility:
								isAdd |= partType == PartTypes.Utility.ToString();
								break;
							case PartTypes.RiderBay:
								isAdd |= partType == PartTypes.RiderBay.ToString();
								break;
						}
					}
					if (isAdd)
					{
						dic.Add(item.Key, item.Value);
					}
				}
			}
			return dic;
		}

		/// <summary>
		/// Same source choice as GetPartTypeItems, but with no type filter. Here installed UUIDs
		/// are removed after either list is read.
		/// </summary>
		protected override Dictionary<int, string> GetAllPartItems()
		{
			Dictionary<int, string> dic = new Dictionary<int, string>();
			if (currentInventoryLocation == PlayerData.Inventory.LOCATION_TYPES.Warehouse)
			{
				foreach (var item in warehouseItems)
				{
					dic.Add(item.UUID, item.Id);
				}
			}
			else if (currentInventoryLocation == PlayerData.Inventory.LOCATION_TYPES.Ship)
			{
				foreach (var item in cargoItems)
				{
					dic.Add(item.UUID, item.Id);
				}
			}
			foreach (var part in shipPart)
			{
				int uuid = part.UUID;
				if (dic.ContainsKey(uuid))
				{
					dic.Remove(uuid);
				}
			}
			return dic;
		}

		protected override void SetupInventoryItemData(Dictionary<int, string> mDic)
		{
			// Runs before the items are set so that cargoSpace is fresh when it is passed as the
			// capacity below.
			UpdateSpaceText();
		
			if(currentInventoryLocation == PlayerData.Inventory.LOCATION_TYPES.Warehouse)
            {
				inventoryPanel.SetItemsData(mDic, warehouseSpace);
			}
			else if(currentInventoryLocation == PlayerData.Inventory.LOCATION_TYPES.Ship)
            {
				inventoryPanel.SetItemsData(mDic, cargoSpace);
			}

			// Transfer mode is passed so the items can be generated for multi-select. The
			// whitelist is reapplied afterward so the tutorial's locks hold on the regenerated
			// list.
			inventoryPanel.GenerateInventoryItems(inventoryPanelMode == InventoryPanelMode.Transfer);
			CheckInventoryUIWhiteList();
		}

		/// <summary>
		/// Wires inventory clicks for parts. In modify mode a click picks a part for placement. In
		/// transfer mode clicks add or remove UUIDs from the transfer selection.
		/// </summary>
		protected override void SetupInventoryPartDelegate()
		{
			inventoryPanel.SetDelegate((b) => {
				if (inventoryPanelMode == InventoryPanelMode.Modify)
				{
					// Non-part items cannot be picked in modify mode, so their toggle is switched
					// back off.
					if (b.ItemData.Type != GameData.Item.ItemTypes.ShipPart)
					{
						b.Toggle.isOn = false;
						return;
					}

					SetGridModeCycle((int)EditGridMode.Default);
					// Turns the clicked item into the part being placed. The cursor image, mouse
					// hints, placeable-grid colours and stat preview all follow from
					// selectingPart.
					selectingPart = PartManager.Inst.GetPartData(b.ItemId);
					selectingOfficer = null;

					SetSelectingImage(IconSpriteManager.Inst.GetPartGrid(selectingPart.PartType, b.ItemData.Sprite), selectingPart.SizeX, selectingPart.SizeY);
					if (selectingPart.PartType == PartTypes.Weapon)
						SetMouseSection(MouseSectionType.Select_Weapon);
					else
						SetMouseSection(MouseSectionType.Select_Shippart);

					SetSelectingArrow(selectingPart.PartType);
					// Remembered so that UpdatePlacePartData can later remove this exact entry
					// from the cargo or warehouse list.
					selectingItemUUID = b.UUID;
					shipGridPanel.DisplayGridsPlaceableColorFromSelectedPartType(this.selectingPart.PartType);

					statusPanel.PreviewStatsChange(this.selectingPart, true);
					AkSoundEngine.PostEvent("Play_Shipyard_Pick", CameraManager.Inst.MainCamera.gameObject);

				}
				else if (inventoryPanelMode == InventoryPanelMode.Transfer)
				{
					// One button can carry several UUIDs, and all of them are added.
					foreach (int UUID in b.TransferUUIDS)
					{
						selectingItemUUIDListOnTransferMode.Add(UUID);
					}
					CheckSelectionList();
					AkSoundEngine.PostEvent("Play_Shipyard_Pick", CameraManager.Inst.MainCamera.gameObject);
				}
			});

			inventoryPanel.SetDelegateDiselect((b) => {
				if (inventoryPanelMode == InventoryPanelMode.Transfer)
				{
					foreach (int UUID in b.TransferUUIDS)
					{
						// List.Remove drops only the first matching occurrence of each UUID.
						selectingItemUUIDListOnTransferMode.Remove(UUID);
					}
					CheckSelectionList();
					AkSoundEngine.PostEvent("Play_Shipyard_Remove", CameraManager.Inst.MainCamera.gameObject);

				}
			});
			inventoryPanel.SetDelegateEnter(()=> {
				if(inventoryPanelMode == InventoryPanelMode.Modify)
                {
					SetMouseSection(MouseSectionType.Hover_Cargo);
				}
			});
		}

		/// <summary>
		/// Lists the inventory officers that are not seated in any slot, matched by UUID string.
		/// Each UUID must parse as an int, which AddOfficerInventory ensures by using the running
		/// count.
		/// </summary>
		protected override Dictionary<int, OfficersData> GetOffiersInLocation()
		{
			Dictionary<int, OfficersData> dic = new Dictionary<int, OfficersData>();
			foreach (var item in officerItems)
			{
				bool isAdd = true;
				foreach (var officerSlotButton in officerSlotButtons)
				{
					if (officerSlotButton.OfficerSave != null)
					{
						if (officerSlotButton.OfficerSave.UUID == item.UUID)
						{
							isAdd = false;
						}
					}
				}
				if (isAdd)
				{
					var itemData = OfficersManager.Inst.GetOfficerData(item.BaseID);
					dic.Add(int.Parse(item.UUID), itemData);
				}
			}
			return dic;
		}

		protected override void SetupInventoryOfficerDelegate()
		{
			// In modify mode an officer click switches the grid to officer mode and highlights the
			// slots that accept this officer's type. Transfer-mode clicks are ignored.
			inventoryPanel.SetDelegate((b) => {
				if (inventoryPanelMode == InventoryPanelMode.Modify)
				{
					SwitchEditType(EditGridMode.Officer);
					selectingPart = null;
					selectingOfficer = b.Officer;
					selectingItemUUID = b.UUID;
					SetSelectingOfficerImage(OfficersManager.Inst.GetOfficerBadgeSprite(selectingOfficer));

					SetMouseSection(MouseSectionType.Select_Officer);
					SetSelectingArrow(false);
					HighlightAvailableOfficerSlot(selectingOfficer.OFFICERTYPES);
				}
			});
			inventoryPanel.SetDelegateEnter(() => {
				if (inventoryPanelMode == InventoryPanelMode.Modify)
				{
					SetMouseSection(MouseSectionType.Hover_Cargo);
				}
			});
		}

		/// <summary>
		/// The left button places the selected part, or selects an installed one when nothing is
		/// held, no officer is selected and removal is whitelisted. The right button removes an
		/// installed part only when removal is whitelisted, nothing is held and isRemovePartActive
		/// is set.
		/// </summary>
		protected override void OnClickEditPart(int x, int y)
		{
			if (Mouse.current.leftButton.isPressed)
			{
				// Add Part
				if (selectingPart != null)
				{
					OnPlacePart(x, y, selectingPart, currentOrientation);
					// Records an ONDELETEPART action at the placement coordinates and orientation.
					SaveActionData(ActionData.ACTIONSTATE.ONDELETEPART, currentOrientation, x, y, null);
				}
				// Select own part
				else if (shipGridPanel.UserGridsData[x, y].Part != null && selectingOfficer == null && isDeletePartWhitelist)
				{
					OnSelectPart(x, y);
				}
			}
			else if (Mouse.current.rightButton.isPressed)
			{
				// An early return here also skips the firing-chain, toggle and checklist refresh
				// at the end.
				if (!isDeletePartWhitelist || selectingPart != null)
				{
					return;
				}
				// Remove Part
				if (shipGridPanel.UserGridsData[x, y].Part != null && isRemovePartActive)
				{
					OnDeletePart(x, y);
				}
			}
			// Runs after either button path and also when the click changed nothing.
			UpdateFiringchain();
			CheckPartTypeRequiredAndUpdateToggle(true);
			checklistPanel.RecheckAllCondition();
		}

		/// <summary>
		/// Rechecks after every placement, whichever caller triggered it.
		/// </summary>
		protected override void OnPlacePart(int x, int y, BasePartData partData, OrientationTypes orientationTypes, bool isAction = false)
		{
			base.OnPlacePart(x, y, partData, orientationTypes, isAction);
			checklistPanel.RecheckAllCondition();
		}

		protected override void OnDeletePart(int x, int y, bool isAction = false)
		{
			base.OnDeletePart(x, y, isAction);
			checklistPanel.RecheckAllCondition();
		}

		/// <summary>
		/// Flips between Ship and Warehouse. Any other location value leaves it unchanged, though
		/// the selection and icons are still reset.
		/// </summary>
		void OnSwitchLocation()
		{
			if (currentInventoryLocation == PlayerData.Inventory.LOCATION_TYPES.Ship)
			{
				currentInventoryLocation = PlayerData.Inventory.LOCATION_TYPES.Warehouse;
				inventoryPanelBG.sprite = warehouseBGSprite;
			}
			else if (currentInventoryLocation == PlayerData.Inventory.LOCATION_TYPES.Warehouse)
			{
				currentInventoryLocation = PlayerData.Inventory.LOCATION_TYPES.Ship;
				inventoryPanelBG.sprite = cargoBGSprite;
			}
			// A new location means old transfer picks no longer apply, so the selection is cleared
			// and the transfer button state is recomputed.
			selectingItemUUIDListOnTransferMode = new List<int>();
			CheckSelectionList();
			ReloadInventoryIcon(true);
		}

		void OnSwitchLocation_ToCargo()
		{
			currentInventoryLocation = PlayerData.Inventory.LOCATION_TYPES.Ship;
			inventoryPanelBG.sprite = cargoBGSprite;
			selectingItemUUIDListOnTransferMode = new List<int>();
			CheckSelectionList();
			ReloadInventoryIcon(true);
		}

		void OnSwitchLocation_ToWarehouse()
		{
			currentInventoryLocation = PlayerData.Inventory.LOCATION_TYPES.Warehouse;
			inventoryPanelBG.sprite = warehouseBGSprite;
			selectingItemUUIDListOnTransferMode = new List<int>();
			CheckSelectionList();
			ReloadInventoryIcon(true);
		}

		/// <summary>
		/// Disabling also turns every toggle off. Enabling leaves each toggle's isOn as it is.
		/// </summary>
		void SetActiveGridTypeGrp(bool active)
        {
			var toggleList = gridTypeGroup.GetComponentsInChildren<Toggle>();
			foreach (var item in toggleList)
			{
				item.interactable = active;
				if (!active)
				{
					item.isOn = active;
				}
			}
		}

		/// <summary>
		/// Clicks are handled only in Default or Officer mode. IsChangePart is set before editing.
		/// </summary>
		protected override void OnUserGridClick(int x, int y)
		{
			if (currentMode == BaseShipEditorManager.EditGridMode.Default || currentMode == BaseShipEditorManager.EditGridMode.Officer)
			{
				IsChangePart = true;
				OnClickEditPart(x, y);
			}
		}

		/// <summary>
		/// The right button removes the slot's officer if removal is whitelisted. The left button
		/// seats selectingOfficer under selectingItemUUID and then clears the selection.
		/// </summary>
		protected override void OnUserOfficerClick(int slot)
		{
			var officerSlotButton = officerSlotButtons[slot];
			if (Mouse.current.rightButton.isPressed)
			{
				if (isRemoveOfficerWhitelist)
				{
					// Remove Officer From Slot
					OnRemoveOfficer(slot, officerSlotButton.Part, officerSlotButton.OfficerSave?.UUID);
				}
			}
			else if (Mouse.current.leftButton.isPressed)
			{
				// Add Officer To Slot
				OnAddOfficer(slot, officerSlotButton.Part, selectingOfficer, selectingItemUUID.ToString());
				selectingItemUUID = -1;
				selectingOfficer = null;
				SetSelectingImage(null);
				SetSelectingArrow(false);
				replacableIconObj.SetActive(false);
			}
			GlobalTooltipPanel.inst.HideTooltip();
		}

		/// <summary>
		/// Builds the event name from the part type and size. A 2x2 Protection part on a Metal ship
		/// has area 4, which is above 3, so it plays Play_Shipyard_Install_Protection_Metal_Big. A
		/// 1x3 Weapon has area 3, so it plays Play_Shipyard_Install_Weapon_Small.
		/// </summary>
		protected override void PlayInstallingPartSound()
		{
			string eventAudio = "Play_Shipyard_Install";

			bool isSmall = true;

			// Size check
			if (selectingPart.SizeX * selectingPart.SizeY > 3)
			{
				isSmall = false;
			}

			// Type of ship part check
			switch (selectingPart.PartType)
			{
				case PartTypes.Command:
					eventAudio += "_Command";
					break;
				case PartTypes.Weapon:
					eventAudio += "_Weapon";
					break;
				case PartTypes.PowerPlant:
					eventAudio += "_Power";
					break;
				case PartTypes.Storage:
					eventAudio += "_Storage";
					break;
				case PartTypes.Engine:
					eventAudio += "_Engine";
					break;
				case PartTypes.Protection:
					eventAudio += "_Protection";
					if (shipImpactType == AirshipVFX.ImpactType.Metal)
					{
						eventAudio += "_Metal";
					}
					else
					{
						eventAudio += "_Wood";
					}
					break;
				case PartTypes.Utility:
					// Utility parts play the bare install event and get no size suffix.
					AkSoundEngine.PostEvent(eventAudio, CameraManager.Inst.MainCamera.gameObject);
					return;
				case PartTypes.RiderBay:
					// RiderBay reuses the weapon sound family.
					eventAudio += "_Weapon";
					break;
			}

			if (isSmall)
			{
				eventAudio += "_Small";
			}
			else
			{
				eventAudio += "_Big";
			}

			AkSoundEngine.PostEvent(eventAudio, CameraManager.Inst.MainCamera.gameObject);
		}

		protected override void PlayRotatePartSound()
		{
			AkSoundEngine.PostEvent("Play_Shipyard_Rotate", CameraManager.Inst.MainCamera.gameObject);
		}

		protected override void PlayRemovePartSound()
		{
			AkSoundEngine.PostEvent("Play_Shipyard_Remove", CameraManager.Inst.MainCamera.gameObject);
		}

		protected override void PlayInstallingOfficerSound()
		{
			AkSoundEngine.PostEvent("Play_Shipyard_Install_Officer", CameraManager.Inst.MainCamera.gameObject);
		}

		/// <summary>
		/// Creates a fresh level 1 officer with zero experience and zero victory points, located on
		/// the Ship with LocationId 0. The record is added to shipOfficers. officerUUID must be an
		/// int string or int.Parse throws.
		/// </summary>
		protected override OfficerSaveData GetAddedShipOfficerSaveData(OfficersData officerData, string officerUUID)
		{
			OfficerSaveData newOfficerData = new OfficerSaveData
			{
				BaseID = officerData.ID,
				CurrentEXP = 0,
				VictoryPoint = 0,
				CurrentLevel = 1,
				UUID = officerUUID,
				Location = new PlayerData.Inventory.ItemLocation()
				{
					LocationId = 0,
					LocationType = PlayerData.Inventory.LOCATION_TYPES.Ship
				}
			};
			// The officer keeps the UUID of the inventory entry it was taken from.
			selectingItemUUID = int.Parse(newOfficerData.UUID);
			shipOfficers.Add(newOfficerData);
			return newOfficerData;
		}

		/// <summary>
		/// Matches on BaseID, not UUID. If two seated officers share a BaseID, the first in the
		/// list is removed.
		/// </summary>
		protected override void RemoveShipOfficerSaveData(OfficerSlotButton officerSlotButton)
		{
			var index = shipOfficers.FindIndex((OfficerSaveData o) => o.BaseID == officerSlotButton.OfficerSave.BaseID);
			if (index != -1)
			{
				shipOfficers.RemoveAt(index);
			}
		}

		/// <summary>
		/// Succeeds only when every checklist entry passes and shipPart exists. With isFinishButton
		/// it also disables the finished button, so further presses are blocked.
		/// </summary>
		private bool Save(bool isFinishButton = false)
		{
			if (!checklistPanel.IsAllChecklistPassed())
			{
				return false;
			}
			if (shipPart == null)
			{
				Debug.LogError("There's no ship Part to save.");
				return false;
			}

			if (isFinishButton)
            {
				finishedButton.interactable = false;
			}
			return true;
		}

		/// <summary>
		/// Showing requires a fully passed checklist. Hiding is always allowed. The blocker follows
		/// the panel.
		/// </summary>
		public void OnClickConfirmation(bool show)
		{
			if (checklistPanel.IsAllChecklistPassed() || !show)
            {
				confirmationPanel.SetActive(show);
				blocker.SetActive(show);
			}
		}

		/// <summary>
		/// onPressFinished fires only after Save(true) succeeds, so the outside controller sees
		/// finished only for a valid ship.
		/// </summary>
		public void OnCloseShipyard()
		{
			if(Save(true))
            {
				onPressFinished?.Invoke();
				confirmationPanel.SetActive(false);
				warningPanel.ShowText(LocalizationManager.Inst.GetLocalizedValue("hangar_completingtherefit"), 3);
				SoundManager.Inst.PlayGUISfx(SfxEnum.Play_GUI_Apply);
			}
		}

		public void OnSave()
		{
			Save();
		}

		public void OnBackToLoadout()
		{
			// The last argument is the proceed callback, so OnCloseWithoutSave runs only if the
			// player confirms.
			PersistencePanel.Inst.OpenConfirmationPanel(
				LocalizationManager.Inst.GetLocalizedValue("hangar_checklist_unsavedloadoutwillbelost"),
				LocalizationManager.Inst.GetLocalizedValue("hangar_checklist_closewithsaving"),
				LocalizationManager.Inst.GetLocalizedValue("button_proceed"),
				LocalizationManager.Inst.GetLocalizedValue("button_cancel"),
				OnCloseWithoutSave);
		}

		public void OnCloseWithoutSave()
		{
			confirmationPanel.SetActive(false);
			SoundManager.Inst.PlayGUISfx(SfxEnum.Play_GUI_Apply);
			// The coroutine is hosted on SceneController so that it keeps running after this
			// scene, and this manager with it, is unloaded.
			SceneController.Inst.StartCoroutine(UnloadShipyard());
			shipRendererSprite.DestroyShip();
			if (currentAirship != null) Destroy(currentAirship.gameObject);
		}

		/// <summary>
		/// Unloads the active scene by build index. It then makes PORT active if that scene is
		/// loaded, and waits for unused assets to be released before hiding the tooltip.
		/// </summary>
		IEnumerator UnloadShipyard()
		{
			shipGridPanel.DestroyAllGrids();

			yield return SceneManager.UnloadSceneAsync(SceneManager.GetActiveScene().buildIndex);
			var scene = SceneManager.GetSceneByName("PORT");
			if (scene.isLoaded)
			{
				SceneManager.SetActiveScene(scene);
			}

			yield return Resources.UnloadUnusedAssets();


			GlobalTooltipPanel.inst.HideTooltip();
		}

		/// <summary>
		/// Reads the ship's current cargo space into cargoSpace and colours each counter by fill.
		/// Below capacity uses white, equal uses strgrid, and above uses tomato. For example, 5
		/// items in 4 slots shows tomato.
		/// </summary>
		void UpdateSpaceText()
        {
			cargoSpace = currentAirship.PerformanceSystem.GetTotalCargoSpace();

			int itemCount = GetCargoItemCount();
			if (itemCount < cargoSpace)
			{
				cargoSpaceText.SetText(LocalizationManager.Inst.GetLocalizedValue("hangar_space") + " <style=\"white\">{0}/{1}</style>", itemCount, cargoSpace);
			}
			else if (itemCount == cargoSpace)
			{
				cargoSpaceText.SetText(LocalizationManager.Inst.GetLocalizedValue("hangar_space") + " <style=\"strgrid\">{0}/{1}</style>", itemCount, cargoSpace);
			}
			else
			{
				cargoSpaceText.SetText(LocalizationManager.Inst.GetLocalizedValue("hangar_space") + " <style=\"tomato\">{0}/{1}</style>", itemCount, cargoSpace);
			}

			if (isWarehouseAvailable)
			{
				int warehouseItemCount = GetWarehouseCount();
				if (warehouseItemCount < warehouseSpace)
				{
					warehouseSpaceText.SetText(LocalizationManager.Inst.GetLocalizedValue("hangar_space") + " <style=\"white\">{0}/{1}</style>", warehouseItemCount, warehouseSpace);
				}
				else if (warehouseItemCount == warehouseSpace)
				{
					warehouseSpaceText.SetText(LocalizationManager.Inst.GetLocalizedValue("hangar_space") + " <style=\"strgrid\">{0}/{1}</style>", warehouseItemCount, warehouseSpace);
				}
				else
				{
					warehouseSpaceText.SetText(LocalizationManager.Inst.GetLocalizedValue("hangar_space") + " <style=\"tomato\">{0}/{1}</style>", warehouseItemCount, warehouseSpace);
				}
			}
            else
            {
				warehouseSpaceText.SetText(LocalizationManager.Inst.GetLocalizedValue("hangar_unavailable"));
			}
		}

		/// <summary>
		/// Loads the preset at SelectingPresetIndex into the ship's state controller and the firing
		/// chain panel. Presets must hold an entry at that index.
		/// </summary>
		protected override void UpdateFiringchain()
		{
			int selectedIndex = currentShipDetailData.SelectingPresetIndex;
			PluggableAI.FiringChainTypes[] firingChains = currentShipDetailData.Presets[selectedIndex];
			currentPointer.GetShip().StateController.SetupFiringChain(firingChains);
			firingChainWithDetailPanel.SetupPanel(currentPointer.GetShip(), 0);
			firingChainWithDetailPanel.SetupFiringChainToggle(firingChains);
		}

		/// <summary>
		/// Stores the live chain into the old preset before switching. Going from preset 0 to 2
		/// writes the current chain into Presets[0], then loads Presets[2].
		/// </summary>
		protected override void OnChangePreset(int presetIndex)
		{
			if (currentPointer == null)
			{
				return;
			}
			int selectedIndex = currentShipDetailData.SelectingPresetIndex;
			currentShipDetailData.Presets[selectedIndex] = currentPointer.GetShip().StateController.GetCurrentFiringChain();

			PluggableAI.FiringChainTypes[] firingChains = currentShipDetailData.Presets[presetIndex];
			currentShipDetailData.SelectingPresetIndex = presetIndex;
			currentPointer.GetShip().StateController.SetupFiringChain(firingChains);
			firingChainWithDetailPanel.SetupFiringChainToggle(firingChains);
			firingChainWithDetailPanel.OnChangePreset(presetIndex);
		}

		/// <summary>
		/// Writes the live chain back into the active preset, so presets keep each edit.
		/// </summary>
		protected override void OnChangeFiringChain()
		{
			if (currentPointer == null)
			{
				return;
			}
			int selectedIndex = currentShipDetailData.SelectingPresetIndex;
			currentShipDetailData.Presets[selectedIndex] = currentPointer.GetShip().StateController.GetCurrentFiringChain();
			firingChainWithDetailPanel.SetupFiringChainToggle(currentPointer.GetShip().StateController.GetCurrentFiringChain());
			firingChainWithDetailPanel.OnChangePreset(selectedIndex);
		}
		
		/// <summary>
		/// Regenerates the inventory for single selection and hides the transfer overlays. It
		/// cancels any held part or officer and clears the transfer picks.
		/// </summary>
		void SwitchToModifyMode()
		{
			inventoryPanelMode = InventoryPanelMode.Modify;
			inventoryPanel.GenerateInventoryItems(isCanDisableSelect: false);
			CheckInventoryUIWhiteList();
			modifyModeUIGrp.SetActive(true);
			transferModeUIGrp.SetActive(false);
			foreach (GameObject item in blackscreenList)
			{
				item.SetActive(false);
			}

			CancelSelect();
			inventoryPanel.SetToggleGrpEnable(true);
			selectingItemUUIDListOnTransferMode = new List<int>();
			CheckSelectionList();
			SetMouseSection(MouseSectionType.None);

		}

		/// <summary>
		/// The same steps as modify mode, reversed. Items can be multi-selected, the toggle group
		/// is disabled and the overlays are shown.
		/// </summary>
		void SwitchToTransferMode()
		{
			inventoryPanelMode = InventoryPanelMode.Transfer;
			inventoryPanel.GenerateInventoryItems(isCanDisableSelect: true);
			CheckInventoryUIWhiteList();

			modifyModeUIGrp.SetActive(false);
			transferModeUIGrp.SetActive(true);
			foreach (GameObject item in blackscreenList)
			{
				item.SetActive(true);
			}

			CancelSelect();
			inventoryPanel.SetToggleGrpEnable(false);
			selectingItemUUIDListOnTransferMode = new List<int>();
			CheckSelectionList();
			SetMouseSection(MouseSectionType.Transfermode);
		}

		/// <summary>
		/// The transfer button is usable only while at least one UUID is picked. The text colour
		/// switches with it.
		/// </summary>
		void CheckSelectionList()
        {
			if (selectingItemUUIDListOnTransferMode.Count > 0)
            {
				transferItemButton.interactable = true;
				transferItemButtonText.color = new Color(0.627451f, 0.5372549f, 0.4156863f);
			}
			else
            {
				transferItemButton.interactable = false;
				transferItemButtonText.color = new Color(0.277f, 0.2359425f, 0.180604f);
			}
		}

		void TransferSelection()
        {
        }

		/// <summary>
		/// Counts cargo after removing UUIDs installed on the ship. The result is the number of
		/// entries GetSortedItemsDataDict returns, not the raw list length.
		/// </summary>
		int GetCargoItemCount()
        {
			Dictionary<int, string> mDic = new Dictionary<int, string>();
			foreach (var item in cargoItems)
			{
				mDic.Add(item.UUID, item.Id);
			}

			foreach (var part in shipPart)
			{
				int uuid = part.UUID;
				if (mDic.ContainsKey(uuid))
				{
					mDic.Remove(uuid);
				}
			}

			int count = mDic.GetSortedItemsDataDict(out var _).Count;
			return count;
		}

		/// <summary>
		/// Same counting as GetCargoItemCount, applied to the warehouse list.
		/// </summary>
		int GetWarehouseCount()
        {
			Dictionary<int, string> mDic = new Dictionary<int, string>();
			foreach (var item in warehouseItems)
			{
				mDic.Add(item.UUID, item.Id);
			}

			foreach (var part in shipPart)
			{
				int uuid = part.UUID;
				if (mDic.ContainsKey(uuid))
				{
					mDic.Remove(uuid);
				}
			}

			int count = mDic.GetSortedItemsDataDict(out var _).Count;
			return count;
		}

		/// <summary>
		/// Strips every installed part from the grid, first unseating the officers of command
		/// parts. It then refreshes the inventory, stats, firing chain and checklist.
		/// </summary>
		public void ResetShipToCargo()
		{
			// Loop through all grids, remove all part
			foreach (var grid in shipGridPanel.UserGridsDataList)
			{
				int x = grid.Dependency.x;
				int y = grid.Dependency.y;
				if (grid.Part != null)
				{
					// Collects every cell the part covers, based on its size and orientation, so
					// that all of them can be cleared.
					var originGrids = shipGridPanel.GetGridDataFromOrientation(x, y, grid.Part.SizeX, grid.Part.SizeY, grid.Orientation, false);

					// Check the officer in command column
					if (grid.Part.PartType == PartTypes.Command)
					{
						// Remove Officer
						var commandPart = (CommandPart)currentPointer.GetShip().PartSystem.Parts[x, y];
						// Loops until the command part has no officers. Each OnRemoveOfficer call
						// must shrink commandPart.Officers, or this loop never ends.
						while (commandPart.Officers.Count > 0)
						{
							var officer = commandPart.Officers[0];
							var index = officerSlotButtons.FindIndex((OfficerSlotButton s) => s.gameObject.activeInHierarchy && s.AllowOfficerType == officer.OfficerType);
							OnRemoveOfficer(index, commandPart, officer.UUID, false);
						}
					}

					// Remove Part and revert grids data
					RemovePartGrid(x, y);
					foreach (var originGrid in originGrids)
					{
						// Dependency (-1,-1) and UUID -1 mark the cell as empty.
						originGrid.Dependency = new Vector2Int(-1, -1);
						originGrid.Part = null;
						originGrid.Orientation = grid.Orientation;
						originGrid.UUID = -1;
						originGrid.SetIconSprite(null);
						originGrid.SetItemConditionSprite(null);
						originGrid.SetItemQualitySprite(null);
						originGrid.SetCurrentIntegrity(0);
						originGrid.HighlightSelect(false, true);
					}

					// Grid textures are pushed after each part is cleared, so the layers match the
					// cleared cells.
					shipGridPanel.ShipPartsGrids.ApplyTexture();
					shipGridPanel.FloorsGrids.ApplyTexture();
					shipGridPanel.HighlightGrids.ApplyTexture();
					shipGridPanel.ItemQualityGrids.ApplyTexture();
					shipGridPanel.ItemConditionGrids.ApplyTexture();
					shipGridPanel.BondingGrid.ApplyTexture();
				}
			}
			AkSoundEngine.PostEvent("Play_Shipyard_Remove", CameraManager.Inst.MainCamera.gameObject);
			GenerateOfficerSlot();
			OnSwitchLocation_ToCargo();
			ReloadInventoryIcon(true);
			statusPanel.SetupTotalPerformanceGUI();
			shipStatSubPanel.UpdateText();
			shipDetailPanel.UpdateText();
			CancelSelect();
			CheckPartTypeRequiredAndUpdateToggle(true);
			UpdateFiringchain();
			checklistPanel.RecheckAllCondition();
		}

		public void OpenShipRosterPopup()
		{
		}

		public void OnRevertPress()
		{
		}

		/// <summary>
		/// Runs only with a built airship and a fully passed checklist.
		/// </summary>
		public void TestDrive()
		{
			// Opens test drive screen with current loadout
			if (currentAirship == null) return;

			// Make sure option cannot be used if performance is setup with errors
			if(!checklistPanel.IsAllChecklistPassed())
            {
				return;
            }

			SceneController.Inst.StartCoroutine(TransitionToTestDrive());
		}

		/// <summary>
		/// Shows the loading screen, overlays the DriveSimulator scene, and waits 1 second before
		/// handing the ship to player control. It sets up whichever of the port or PvP controllers
		/// is present, then removes the loading screen one frame later.
		/// </summary>
		IEnumerator TransitionToTestDrive()
		{
			SceneController.Inst.ShowLoadingScreen();
			SceneController.Inst.LoadSceneOverlay("DriveSimulator");
			yield return new WaitForSeconds(1f);
			InputSystemManager.Inst.SetInternalShipyardControl(false);
			SetCanvasRender(false);
			GlobalTooltipPanel.inst.HideTooltip();

			currentAirship.controlMode = AirshipControlMode.Player;
			currentAirship.ShipAnimation.SetActiveInActiveValueOverDuration(1, 0);
			currentAirship.ResetAirShip();
			var controller = SceneController.Inst.GetGameController<PortController>();
			if (controller != null)
			{
				PersistencePanel.Inst.InitPlayerAirshipData(PlayerManager.Inst.Airship.CurrentShipData());
				controller.SetupSceneToTestDrive();
			}
			var pvpController = SceneController.Inst.GetGameController<PVPMenuController>();
			if (pvpController != null)
			{
				PersistencePanel.Inst.InitPlayerAirshipData(PlayerManager.Inst.Loadout.CurrentLoadoutData);
				pvpController.SetupSceneToTestDrive();
			}

			yield return 0;
			SceneController.Inst.RemoveLoadingScreen();
		}

		/// <summary>
		/// Removes the placed item from the active location's list by selectingItemUUID. If no
		/// entry matches, nothing is removed.
		/// </summary>
		protected override void UpdatePlacePartData(string partId, int x, int y)
		{
			if (currentInventoryLocation == PlayerData.Inventory.LOCATION_TYPES.Warehouse)
			{
				var index = warehouseItems.FindIndex((PlayerData.Inventory.ItemSaveData i) => i.UUID == selectingItemUUID);
				if (index != -1)
				{
					warehouseItems.RemoveAt(index);
				}
			}
			else if (currentInventoryLocation == PlayerData.Inventory.LOCATION_TYPES.Ship)
			{
				var index = cargoItems.FindIndex((PlayerData.Inventory.ItemSaveData i) => i.UUID == selectingItemUUID);
				if (index != -1)
				{
					cargoItems.RemoveAt(index);
				}
			}
		}

		/// <summary>
		/// After a placement, tries to pick another inventory entry with the same part id in the
		/// same orientation, so the player can keep placing. If none is left, the selection is
		/// cancelled.
		/// </summary>
		protected override void GetSamePartFromInventory(string lastPartId, OrientationTypes orientationTypes)
		{
			OrientationTypes tempOrientation = orientationTypes;
			ReloadInventoryIcon(true);
			var partInventoryButton = inventoryPanel.CheckIsNextPartAvailable(lastPartId);
			if (partInventoryButton != null)
			{
				selectingPart = PartManager.Inst.GetPartData(partInventoryButton.ItemId);
				selectingOfficer = null;
				string spriteId = GameItemManager.Inst.GetSpriteByID(partInventoryButton.ItemId);
				SetSelectingImage(IconSpriteManager.Inst.GetPartGrid(selectingPart.PartType, spriteId), selectingPart.SizeX, selectingPart.SizeY, tempOrientation);

				if (selectingPart.PartType == PartTypes.Weapon)
					SetMouseSection(MouseSectionType.Select_Weapon);
				else
					SetMouseSection(MouseSectionType.Select_Shippart);

				SetSelectingArrow(selectingPart.PartType);
				selectingItemUUID = partInventoryButton.UUID;
				shipGridPanel.DisplayGridsPlaceableColorFromSelectedPartType(this.selectingPart.PartType);
				statusPanel.PreviewStatsChange(this.selectingPart, true);
			}
			else
			{
				CancelSelect();
			}
		}

		/// <summary>
		/// A removed part goes back into whichever location is active. Removing while the warehouse
		/// tab is open therefore puts it in the warehouse.
		/// </summary>
		protected override void UpdateDeletePartData(ShipGridButtonData originGrid)
		{
			var partData = new PlayerData.Inventory.ItemSaveData
			{
				Id = originGrid.Part.Id,
				UUID = originGrid.UUID
			};

			if (currentInventoryLocation == PlayerData.Inventory.LOCATION_TYPES.Warehouse)
			{
				warehouseItems.Add(partData);
			}
			else if (currentInventoryLocation == PlayerData.Inventory.LOCATION_TYPES.Ship)
			{
				cargoItems.Add(partData);
			}
		}

		protected override void OnSwitchOfficer(bool isOn)
		{
			base.OnSwitchOfficer(isOn);
			onOpenOfficerTab?.Invoke();
		}

		protected override void OnToggleColorPalette(bool isOn)
		{
			// Resets the airframe to white on both colours before the base palette logic runs.
			shipRendererSprite.SetupAirframe(currentAirship.FrameId, Color.white, Color.white);
			base.OnToggleColorPalette(isOn);
			onOpenColorTab?.Invoke(isOn);
		}

		protected override void OnChangeShipColor(Color color)
		{
			base.OnChangeShipColor(color);
			onChangeShipColor?.Invoke(color);
		}

		/// <summary>
		/// Returns the first seated officer with the same BaseID, or null if none matches.
		/// </summary>
		protected override OfficerSaveData GetOfficerSaveDataByOfficer(BaseOfficer officer)
		{
			return shipOfficers.Find((OfficerSaveData o) => o.BaseID == officer.BaseID);
		}

		void SetInventoryPartButtonInteraction(PartTypes type, bool isInteractable)
        {
			inventoryPanel.SetInventoryInteractionByType(type, isInteractable);
		}

		void SetInventoryOfficerButtonInteraction(bool isInteractable)
        {
			inventoryPanel.SetOfficerInventoryInteraction(isInteractable);
		}

		/// <summary>
		/// Applies the whitelist to every PartTypes value. Types absent from the dictionary are
		/// locked.
		/// </summary>
		void CheckInventoryUIWhiteList()
        {
			foreach (PartTypes type in System.Enum.GetValues(typeof(PartTypes)))
			{
				SetInventoryPartButtonInteraction(type, isPartUIWhitelist.ContainsKey(type) && isPartUIWhitelist[type]);
			}
			SetInventoryOfficerButtonInteraction(isOfficerUIWhitelist);
		}

		/// <summary>
		/// Tests each flag bit on its own, so one call can switch several areas. Passing
		/// Weapon|Engine with true unlocks both part types and leaves the others unchanged.
		/// Inventory locks are reapplied at the end.
		/// </summary>
		public void SetupWhiteList(TutorialShipyardController.Shipyard_UI_Flag uiflag, bool enable)
        {
			if ((uiflag & TutorialShipyardController.Shipyard_UI_Flag.FinishedButton) != 0)
			{
				finishedButton.interactable = enable;
			}

			if ((uiflag & TutorialShipyardController.Shipyard_UI_Flag.Cargo) != 0)
			{
				cargoTab.interactable = enable;
			}

			if ((uiflag & TutorialShipyardController.Shipyard_UI_Flag.Warehouse) != 0)
			{
				warehouseTab.interactable = enable;
			}

			if ((uiflag & TutorialShipyardController.Shipyard_UI_Flag.FiringArc) != 0)
			{
				raycaster.enabled = enable;
			}

			if ((uiflag & TutorialShipyardController.Shipyard_UI_Flag.FiringPresets) != 0)
			{
				foreach (Toggle toggle in firingChainWithDetailPanel.PresetToggles)
				{
					toggle.interactable = enable;
				}
			}

			if ((uiflag & TutorialShipyardController.Shipyard_UI_Flag.Weapon) != 0)
			{
				isPartUIWhitelist[PartTypes.Weapon] = enable;
			}

			if ((uiflag & TutorialShipyardController.Shipyard_UI_Flag.PowerPlant) != 0)
			{
				isPartUIWhitelist[PartTypes.PowerPlant] = enable;
			}

			if ((uiflag & TutorialShipyardController.Shipyard_UI_Flag.Storage) != 0)
			{
				isPartUIWhitelist[PartTypes.Storage] = enable;
			}

			if ((uiflag & TutorialShipyardController.Shipyard_UI_Flag.Command) != 0)
			{
				isPartUIWhitelist[PartTypes.Command] = enable;
			}

			if ((uiflag & TutorialShipyardController.Shipyard_UI_Flag.Engine) != 0)
			{
				isPartUIWhitelist[PartTypes.Engine] = enable;
			}

			if ((uiflag & TutorialShipyardController.Shipyard_UI_Flag.Protection) != 0)
			{
				isPartUIWhitelist[PartTypes.Protection] = enable;
			}

			if ((uiflag & TutorialShipyardController.Shipyard_UI_Flag.Utility) != 0)
			{
				isPartUIWhitelist[PartTypes.Utility] = enable;
			}

			if ((uiflag & TutorialShipyardController.Shipyard_UI_Flag.RiderBay) != 0)
			{
				isPartUIWhitelist[PartTypes.RiderBay] = enable;
			}

			if ((uiflag & TutorialShipyardController.Shipyard_UI_Flag.Officer) != 0)
			{
				isOfficerUIWhitelist = enable;
			}

			if ((uiflag & TutorialShipyardController.Shipyard_UI_Flag.ShipNameInput) != 0)
			{
				shipNameInput.interactable = enable;
			}

			if ((uiflag & TutorialShipyardController.Shipyard_UI_Flag.ShipColor) != 0)
			{
				colorPaletteToggle.interactable = enable;
			}

			if ((uiflag & TutorialShipyardController.Shipyard_UI_Flag.RemovePart) != 0)
			{
				isDeletePartWhitelist = enable;
			}

			if ((uiflag & TutorialShipyardController.Shipyard_UI_Flag.RemoveAllPart) != 0)
			{
				removeAllButton.interactable = enable;
			}

			if ((uiflag & TutorialShipyardController.Shipyard_UI_Flag.RemoveOfficer) != 0)
			{
				isRemoveOfficerWhitelist = enable;
			}

			CheckInventoryUIWhiteList();
		}

		/// <summary>
		/// Glows are toggled per flag bit. RemoveOfficer switches the glow on every officer slot
		/// button.
		/// </summary>
		public void SetupUIGlow(TutorialShipyardController.Shipyard_UI_Flag uiflag, bool enable)
		{
			if ((uiflag & TutorialShipyardController.Shipyard_UI_Flag.FinishedButton) != 0)
			{
				finishedGlow.SetActive(enable);
			}

			if ((uiflag & TutorialShipyardController.Shipyard_UI_Flag.Officer) != 0)
			{
				officerGlow.SetActive(enable);
			}

			if ((uiflag & TutorialShipyardController.Shipyard_UI_Flag.ShipColor) != 0)
			{
				colorGlow.SetActive(enable);
			}

			if ((uiflag & TutorialShipyardController.Shipyard_UI_Flag.RemoveOfficer) != 0)
			{
				if (officerSlotButtons != null)
				{
					foreach (OfficerSlotButton officerSlotButton in officerSlotButtons)
					{
						officerSlotButton.SetButtonGlowForTutorial(enable);
					}
				}
			}
		}

		/// <summary>
		/// Builds the tutorial ship from scratch. It creates a new pointer, ship data with OriginId
		/// "tutorial", empty part and officer lists, and an airship in ShipEditor control mode at
		/// (10000,10000,10000). The panels and renderer are then pointed at it.
		/// </summary>
		public void SetPlayerAirframe(string shipName, int frameId)
        {
			currentPointer = new AirshipPointer();
			currentAirship = currentPointer.GetShip();
			currentShipData = new ShipData();
			currentShipData.ShipName = shipName;
			currentShipData.FrameId = frameId;
			currentShipData.OriginId = "tutorial";
			currentShipDetailData = new ShipDetailData();
			currentAirship = AirshipManager.Inst.InstantiateAirship(currentShipData, default, "", false);
			currentAirship.transform.position = new Vector3(10000, 10000, 10000);
			currentAirship.transform.tag = "WhiteFaction";
			currentAirship.controlMode = AirshipControlMode.ShipEditor;
			currentPointer.SetShip(currentAirship);
			selectingShipId = -1;


			shipPart = new List<GameData.ShipParts.PartSaveData>();
			shipOfficers = new List<OfficerSaveData>();
			currentAirship.Init(currentShipData.FrameId, shipPart, shipOfficers);
			currentAirship.ShipName = currentShipData.ShipName;
			currentAirship.PartSystem.RepairAllParts();
			currentAirship.PartSystem.UpdateAllPart(0);
			currentAirship.ResourceSystem.UpdateResource(0);
			statusPanel.SetupAirshipPointer(currentPointer);
			statusPanel.SetupTotalPerformanceGUI();
			shipStatSubPanel.SetupAirshipPointer(currentPointer);
			shipStatSubPanel.UpdateText();
			shipDetailPanel.SetupAirshipData(currentShipData);
			shipDetailPanel.SetupShipDetailData(new ShipDetailData());
			shipDetailPanel.UpdateText();
			shipRendererSprite.SetupShip(currentShipData, shipPart, shipOfficers);

			shipNameInput.text = LocalizationManager.Inst.GetLocalizedValue(currentPointer.GetShip().ShipName);
			colorPicker.Color1 = currentShipData.ShipColor1;
			colorPicker.Color2 = currentShipData.ShipColor2;
			shipImpactType = currentPointer.GetShip().AirshipEffect.GetImpactType();
		}

		/// <summary>
		/// Each officer's UUID is the list count at insertion, so the UUIDs run "0", "1" and so on.
		/// levels must have at least as many entries as officerIds.
		/// </summary>
		public void AddOfficerInventory(List<int>officerIds, List<int> levels)
        {
			for(int i = 0; i < officerIds.Count; i++)
            {
				officerItems.Add(new OfficerSaveData
				{
					BaseID = officerIds[i],
					UUID = officerItems.Count.ToString(),
					CurrentLevel = levels[i],
				});
            }
        }

		public void AddItemCargo(List<string> itemIds)
        {
			foreach (string id in itemIds)
            {
				cargoItems.Add(new PlayerData.Inventory.ItemSaveData { 
					Id = id,
					UUID = nextItemUUID++ // Make sure it is unique, this is only used for checking existence in tutorial
				});
            }
        }

		public void AddItemWarehouse(List<string> itemIds)
		{
			foreach (string id in itemIds)
			{
				warehouseItems.Add(new PlayerData.Inventory.ItemSaveData
				{
					Id = id,
					UUID = nextItemUUID++ // Make sure it is unique, this is only used for checking existence in tutorial
				});
			}
		}

		/// <summary>
		/// Public access for the outside controller. The result depends on the location currently
		/// selected.
		/// </summary>
		public Dictionary<int, string> GetCurrentPartTypeItemsInventory(PartTypes type)
        {
			return GetPartTypeItems(type);
		}

		public Dictionary<int, OfficersData> GetCurrentOffierInventory()
		{
			return GetOffiersInLocation();
		}

		public ShipData GetShipData()
        {
			return currentShipData;
        }

		/// <summary>
		/// Sets the mouse-hint rows for the given context. The hover cases return early while a
		/// part or officer is held, so the place, assign and cancel hints stay visible.
		/// </summary>
		protected override void SetMouseSection(MouseSectionType type)
		{
			switch (type)
			{
				default:
					break;
				case MouseSectionType.None:
					leftClickRow.SetActive(false);
					rightClickRow.SetActive(false);
					middleClickRow.SetActive(false);
					break;
				case MouseSectionType.Hover_Cargo:
					if (selectingPart != null || selectingOfficer != null)
					{
						return;
					}
					leftClickRow.SetActive(true);
					leftClickActionText.text = LocalizationManager.Inst.GetLocalizedValue("hangar_select");
					rightClickRow.SetActive(false);
					middleClickRow.SetActive(false);
					break;
				case MouseSectionType.Hover_ShipGrid:
					if (selectingPart != null || selectingOfficer != null)
					{
						return;
					}
					leftClickRow.SetActive(false);
					rightClickRow.SetActive(false);
					middleClickRow.SetActive(false);
					break;
				case MouseSectionType.Hover_OfficerSlot:
					if (selectingPart != null || selectingOfficer != null)
					{
						return;
					}
					leftClickRow.SetActive(false);
					rightClickRow.SetActive(false);
					middleClickRow.SetActive(false);
					break;
				case MouseSectionType.Select_Weapon:
					leftClickRow.SetActive(true);
					leftClickActionText.text = LocalizationManager.Inst.GetLocalizedValue("hangar_place");
					rightClickRow.SetActive(true);
					rightClickActionText.text = LocalizationManager.Inst.GetLocalizedValue("hangar_cancel");
					middleClickRow.SetActive(true);
					middleClickActionText.text = LocalizationManager.Inst.GetLocalizedValue("hangar_rotate");
					break;
				case MouseSectionType.Select_Shippart:
					leftClickRow.SetActive(true);
					leftClickActionText.text = LocalizationManager.Inst.GetLocalizedValue("hangar_place");
					rightClickRow.SetActive(true);
					rightClickActionText.text = LocalizationManager.Inst.GetLocalizedValue("hangar_cancel");
					middleClickRow.SetActive(false);
					break;
				case MouseSectionType.Select_Officer:
					leftClickRow.SetActive(true);
					leftClickActionText.text = LocalizationManager.Inst.GetLocalizedValue("hangar_assign");
					rightClickRow.SetActive(true);
					rightClickActionText.text = LocalizationManager.Inst.GetLocalizedValue("hangar_cancel");
					middleClickRow.SetActive(false);
					break;
				case MouseSectionType.Transfermode:
					leftClickRow.SetActive(true);
					leftClickActionText.text = LocalizationManager.Inst.GetLocalizedValue("hangar_selectdeselect");
					rightClickRow.SetActive(true);
					rightClickActionText.text = LocalizationManager.Inst.GetLocalizedValue("hangar_deselectall");
					middleClickRow.SetActive(false);
					break;
			}
		}
	}


}
