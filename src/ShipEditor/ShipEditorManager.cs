/*
 * Runs the in-game shipyard editor. On start it pauses industry production, works out cargo
 * capacity and the port warehouse capacity, builds an editable copy of the selected ship, and
 * wires up the grid, stats, firing-chain and checklist panels. The inventory panel is filled from
 * the fleet cargo, the port warehouse or the merchant tab, depending on currentInventoryLocation
 * and the active tab; in admin mode it offers every part ID instead. Placing and removing parts
 * moves inventory items right away, while merchant purchases stay as UUID -1 placeholders until
 * Save turns them into real items and deducts currency. Closing the editor saves first, then
 * unloads the shipyard scene and makes the PORT scene active again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using GameData.ShipParts;
using GameData.Officers;
using GameData.Item;
using PluggableAI;
using TMPro;

namespace ShipEditor
{

    /// <summary>
    /// Concrete editor used while docked in a port. It overrides the base editor's inventory,
    /// officer, sound and part-data hooks so that every edit is reflected in the player's
    /// inventory, officers, merchants and fleet data.
    /// </summary>
    public class ShipEditorManager : BaseShipEditorManager
    {
        /// <summary>
        /// Runs ResetShipToCargo, which strips every installed part and officer from the editing
        /// ship.
        /// </summary>
        [SerializeField]
        [Header("In Game")]
        private Button removeAllButton;

        /// <summary>
        /// Calls OnSave. IsChangePart sets whether it can be pressed, so it is only enabled while
        /// there are unsaved edits.
        /// </summary>
        [SerializeField]
        private Button saveButton;

        /// <summary>
        /// Opens confirmRevertPopup. Like saveButton, IsChangePart decides whether it can be
        /// pressed.
        /// </summary>
        [SerializeField]
        private Button revertButton;

        /// <summary>
        /// Starts TestDrive. The test drive is refused while no editing ship exists or any
        /// checklist condition fails.
        /// </summary>
        [SerializeField]
        private Button testDriveButton;

        /// <summary>
        /// Runs OnCloseShipyard. A successful finishing Save disables it, so the close sequence
        /// cannot start twice.
        /// </summary>
        [SerializeField]
        private Button finishedButton;

        /// <summary>
        /// Opens the ship roster through OpenShipRosterPopup, which first requires every checklist
        /// condition to pass.
        /// </summary>
        [SerializeField]
        private Button rosterButton;

        /// <summary>
        /// UpdateSpaceText writes "used/total" here, coloured by a rich-text style that depends on
        /// whether the cargo is under, at or over capacity.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI cargoSpaceText;

        /// <summary>
        /// Shows the warehouse's used/total count, or the localized "hangar_unavailable" text when
        /// this port offers no warehouse space.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI warehouseSpaceText;

        /// <summary>
        /// The cargo, warehouse and merchant tabs each switch the inventory source.
        /// StartInGameShipyard disables the warehouse tab when the port has no warehouse space.
        /// </summary>
        [SerializeField]
        private Toggle cargoTab;

        [SerializeField]
        private Toggle warehouseTab;

        [SerializeField]
        private Toggle merchantTab;


        /// <summary>
        /// Holds the fit-out conditions registered in CreateCheckLists. Save, TestDrive and
        /// OpenShipRosterPopup all refuse to go ahead unless every condition passes.
        /// </summary>
        [Header("ChecklistPanel")]
        [SerializeField]
        private ChecklistPanel checklistPanel;

        /// <summary>
        /// The three background sprites are swapped into inventoryPanelBG by the location-switch
        /// methods, one per inventory source.
        /// </summary>
        [SerializeField]
        [Header("ShipBuilder")]
        private Sprite cargoBGSprite;

        [SerializeField]
        private Sprite warehouseBGSprite;

        [SerializeField]
        private Sprite merchantBGSprite;

        [Header("Inventory Mode Section")]
        [SerializeField]
        private GameObject modeSelectionObj;

        /// <summary>
        /// modifyModeUIGrp and transferModeUIGrp are always shown one at a time by
        /// SwitchToModifyMode and SwitchToTransferMode.
        /// </summary>
        [SerializeField]
        private GameObject modifyModeUIGrp;

        [SerializeField]
        private GameObject transferModeUIGrp;

        /// <summary>
        /// Its click listener is added in StartInGameShipyard, not in AddUIListener. It is made
        /// non-interactable when the port has no warehouse.
        /// </summary>
        [SerializeField]
        private Button switchToTransferButton;

        [SerializeField]
        private Button switchToModifyButton;

        /// <summary>
        /// Runs TransferSelection. CheckSelectionList enables it only while the transfer selection
        /// holds at least one UUID.
        /// </summary>
        [SerializeField]
        private Button transferItemButton;

        [SerializeField]
        private TextMeshProUGUI transferItemButtonText;

        /// <summary>
        /// These overlays are active only in transfer mode.
        /// </summary>
        [SerializeField]
        private List<GameObject> blackscreenList;

        /// <summary>
        /// Lists the player's ships. Its callback in OnConfirmTransactionInShipyardAndOpenRoster
        /// switches the editor to the chosen ship.
        /// </summary>
        [Header("Ship Roster Popup")]
        [SerializeField]
        private ShipRosterShipyardPopup shipRosterShipyardPopup;

        [Header("Confirm Revert Popup")]
        [SerializeField]
        private ConfirmRevertPopup confirmRevertPopup;

        /// <summary>
        /// Keeps the pending merchant purchases, looked up by grid position. Save reads it to
        /// settle the placeholder parts, and UpdateDeletePartData cancels an offer when its part is
        /// removed.
        /// </summary>
        [Header("Merchant Mode")]
        [SerializeField]
        private MerchantTabInShipEditor merchantTabInShipEditor;

        /// <summary>
        /// shipEditorObjList and merchantObjList are shown as opposite sets by
        /// SetMerchantObjListActive.
        /// </summary>
        [SerializeField]
        private List<GameObject> shipEditorObjList;

        [SerializeField]
        private List<GameObject> merchantObjList;

        /// <summary>
        /// OpenShipRosterPopup opens this instead of the roster when merchant transactions are
        /// still pending, so the player confirms them before the ship is saved.
        /// </summary>
        [SerializeField]
        private ConfirmTransactionInShipyardPopup confirmTransactionInShipyardPopup;

        /// <summary>
        /// Setting this also enables or disables the grid-type toggles and, when false, switches
        /// them off. It does not reload the inventory, so callers that need the admin part list
        /// refreshed must call ReloadInventoryIcon themselves.
        /// </summary>
        public bool IsAdmin
        {
            set
            {
                isAdmin = value;
                SetActiveGridTypeGrp(value);
            }
            get { return isAdmin; }
        }

        /// <summary>
        /// Unsaved-edit flag. The setter ties the revert and save buttons to it. It becomes true on
        /// a grid edit or remove-all, and false after InitShipBuilder or a non-finishing Save.
        /// </summary>
        public override bool IsChangePart
        {
            set
            {
                isChangePart = value;
                revertButton.interactable = isChangePart;
                saveButton.interactable = isChangePart;
            }
            get { return isChangePart; }
        }

        /// <summary>
        /// Per-ship cargo capacities filled by GetCargoTotalSlot and handed to
        /// inventoryPanel.SetShipSlot. They are only current after UpdateSpaceText has run.
        /// </summary>
        int tmpFlagshipOrSelectionShipTotalSlot;
        int tmpFirstEscortTotalSlot;
        int tmpSecondEscortTotalSlot;
        bool isAdmin;
        /// <summary>
        /// Either Ship (fleet cargo) or Warehouse (this port's warehouse). The merchant tab also
        /// sets Ship, so parts removed in merchant view go to cargo.
        /// </summary>
        PlayerData.Inventory.LOCATION_TYPES currentInventoryLocation;

        /// <summary>
        /// cargoSpace is recalculated on every UpdateSpaceText. warehouseSpace and
        /// isWarehouseAvailable are set once in StartInGameShipyard from the port's warehouse
        /// level.
        /// </summary>
        int cargoSpace;
        int warehouseSpace;
        bool isWarehouseAvailable;

        /// <summary>
        /// UUIDs picked in transfer mode. It is replaced with a new empty list on every mode
        /// switch, location switch and completed transfer, and CheckSelectionList reads its Count.
        /// </summary>
        List<int> selectingItemUUIDListOnTransferMode;

        /// <summary>
        /// Defaults the inventory source to ship cargo, but only when the player manager and its
        /// airship already exist. Setting IsAdmin false here also disables the grid-type toggles
        /// before Start runs.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            if (PlayerManager.Inst != null && PlayerManager.Inst.Airship != null)
            {
                currentInventoryLocation = PlayerData.Inventory.LOCATION_TYPES.Ship;
            }

            IsAdmin = false;

        }

        /// <summary>
        /// Rebuilds the editor for a newly chosen selectingShipId, called from the roster callback.
        /// CreateEditingShip must come before InitShipBuilder, because the builder reads the new
        /// ship through currentPointer and the new shipPart list.
        /// </summary>
        public void ReloadPanel()
        {

            // The flagship label is shown only when the ship being edited is the player's active
            // ship.
            playerFlagshipTextObj.SetActive(PlayerManager.Inst.Profile.ActiveShip == selectingShipId);
            CreateEditingShip();
            InitShipBuilder();
            PersistencePanel.Inst.InitPlayerAirshipData(PlayerManager.Inst.Airship.CurrentShipData());
            statusPanel.SetupAirshipPointer(currentPointer);
            statusPanel.SetupTotalPerformanceGUI();

            shipStatSubPanel.SetupAirshipPointer(currentPointer);
            shipStatSubPanel.UpdateText();

            shipDetailPanel.SetupAirshipData(currentShipData);
            shipDetailPanel.SetupShipDetailData(currentShipDetailData);
            shipDetailPanel.UpdateText();
            shipNameInput.text = LocalizationManager.Inst.GetLocalizedValue(currentPointer.GetShip().ShipName);
            shipyardNotification.TriggerNotifyChild();
            // Switching the toggle off and then on makes onValueChanged fire even if it was
            // already on, so the overview tab always rebuilds for the new ship.
            shipOverviewToggle.isOn = false;
            shipOverviewToggle.isOn = true;

            InitCacheToggleDict();
            // Refreshes the part-type toggles and firing chain for the new ship, then re-evaluates
            // every checklist condition against it.
            CheckPartTypeRequiredAndUpdateToggle(false);
            UpdateFiringchain();
            checklistPanel.RecheckAllCondition();
            // Leaves any transfer mode and clears the transfer selection. Then the merchant tab is
            // set up again for this ship.
            SwitchToModifyMode();
            merchantTabInShipEditor.Setup(this);

        }

        /// <summary>
        /// base.Start runs first. The global UI visibility subscription made here is removed in
        /// OnDestroy.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            GlobalUiVisibilityManager.inst.OnGlobalUiVisibilityChanged += OnGlobalUiVisilibityChanged;
            StartInGameShipyard();
        }

        /// <summary>
        /// The base listeners are registered first, then the in-game buttons and tabs.
        /// </summary>
        protected override void AddUIListener()
        {
            base.AddUIListener();
            rosterButton.onClick.AddListener(() => OpenShipRosterPopup());
            revertButton.onClick.AddListener(() => OnRevertPress());
            removeAllButton.onClick.AddListener(() => ResetShipToCargo());
            saveButton.onClick.AddListener(() => OnSave());
            testDriveButton.onClick.AddListener(() => TestDrive());
            finishedButton.onClick.AddListener(() => OnCloseShipyard());
            // Each tab listener ignores the new toggle value, so the matching switch method runs
            // whenever that toggle changes state.
            cargoTab.onValueChanged.AddListener((b) => OnSwitchLocation_ToCargo());
            warehouseTab.onValueChanged.AddListener((b) => OnSwitchLocation_ToWarehouse());
            merchantTab.onValueChanged.AddListener((b) => OnSwitchLocation_ToMerchant());
            // Only sets IsAdmin. Unlike ToggleAdmin, it does not reload the inventory icons.
            adminToggleButton.onValueChanged.AddListener((b) => IsAdmin = b);
        }


        /// <summary>
        /// One-time setup of the port shipyard. The order matters: capacities first, then the
        /// editing ship, panels and mode buttons, then checklists, and finally the cargo tab, which
        /// loads the inventory using everything set up before it.
        /// </summary>
        private void StartInGameShipyard()
        {
            // Production stays paused until OnCloseShipyard or OnCloseWithoutSave sets this flag
            // back to false.
            IndustryProductionManager.Inst.isPauseProduct = true;
            //update ship status --> update morale and supplies of ship
            PlayerManager.Inst.Airship.FleetResource.UpdateFleetShipDetailMorale();
            PlayerManager.Inst.Airship.FleetResource.SpendResourceToFleetShipDetail(-1);

            //inventory
            cargoSpace = PlayerManager.Inst.Airship.GetPlayerShip().PerformanceSystem.GetTotalCargoSpace();

            PortController portController = SceneController.Inst.GetGameController<PortController>();
            string portStreamName = PortsTravelDataManager.Inst.GetStreamAssetsNameByID(portController.CurrentPortLocation.PortID);
            int warehouseUpgradeTime = PlayerManager.Inst.PortFacilities.GetWarehouseStorageUpgradeLevel(portStreamName);
            // If the stored warehouse level is below the port's starting level, the starting level
            // is saved and used. For example, a stored 0 with StartLevel 1 is saved as 1.
            if (warehouseUpgradeTime<portController.PortFacilities.warehouseData.StartLevel)
            {
                PlayerManager.Inst.PortFacilities.SetWarehouseStorageUpgradeTime(portStreamName, portController.PortFacilities.warehouseData.StartLevel);
                warehouseUpgradeTime = portController.PortFacilities.warehouseData.StartLevel;
            }
            warehouseSpace = 0;
            // Warehouse levels start at 1 and index UpgradedValue from 0, so level 3 reads
            // UpgradedValue[2]. Level 0 means no warehouse and leaves the space at 0.
            if (warehouseUpgradeTime > 0)
            {
                warehouseSpace = portController.PortFacilities.warehouseData.UpgradedValue[warehouseUpgradeTime - 1];
            }

            // The warehouse counts as available only with positive capacity. This decides the
            // warehouse tab here and, below, the transfer-mode button.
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

            //building
            currentPointer = PlayerManager.Inst.Airship.GetPlayerShipPointer();
            selectingShipId = PlayerManager.Inst.Profile.ActiveShip;
            CreateEditingShip();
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

            shipRendererSprite.SetupShip(currentShipData, selectingShipId);

            //transfer mode
            switchToModifyButton.onClick.AddListener(SwitchToModifyMode);
            switchToTransferButton.onClick.AddListener(SwitchToTransferMode);
            if (!isWarehouseAvailable)
            {
                switchToTransferButton.interactable = false;
            }
            transferItemButton.onClick.AddListener(TransferSelection);

            // Resets to modify mode and creates the transfer selection list, which
            // CheckSelectionList and the location switches depend on.
            SwitchToModifyMode();

            CreateCheckLists();
            // After the grid panel finishes, the checklist and required-part toggles are evaluated
            // again against the finished grid.
            shipGridPanel.SetOnFinishedCallback(() =>
            {
                checklistPanel.RecheckAllCondition();
                CheckPartTypeRequiredAndUpdateToggle(false);
            });
            InitCacheToggleDict();
            merchantTabInShipEditor.Setup(this);
            // Sets the inventory source to cargo and fills the inventory panel. It runs last
            // because it needs shipPart, the capacities and the delegates already in place.
            OnSwitchLocation_ToCargo();
        }

        /// <summary>
        /// Spawns a fresh Airship for selectingShipId from saved ship data, parts and the officers
        /// stationed on it. It then swaps this instance into currentPointer in place of whatever
        /// ship the pointer held.
        /// </summary>
        private void CreateEditingShip()
        {
            // The pointer's current ship is read before anything changes. On first open this is
            // the ship behind the player ship pointer; on a roster switch it is the previous
            // editing instance.
            Airship previousAirship = currentPointer.GetShip();
            currentShipData = PlayerManager.Inst.Airship.AllShipsData()[selectingShipId];
            currentShipDetailData = PlayerManager.Inst.Airship.AllShipDetailData()[selectingShipId];

            currentAirship = AirshipManager.Inst.InstantiateAirship(currentShipData);
            // The new instance is parented under the player airship, tagged as white faction and
            // set to editor control.
            currentAirship.transform.parent = PlayerManager.Inst.Airship.transform;
            currentAirship.transform.tag = Tags.WhiteFaction;
            currentAirship.controlMode = AirshipControlMode.ShipEditor;
            // shipPart is the list that the grid edits, and Save writes it back with SetShipPart.
            shipPart = PlayerManager.Inst.Airship.GetShipPart(selectingShipId, true);
            List<OfficerSaveData> officerList = PlayerManager.Inst.Officers.GetOfficerInLocation(PlayerData.Inventory.LOCATION_TYPES.Ship, selectingShipId);
            currentAirship.Init(currentShipData.FrameId, shipPart, officerList);

            // The old ship is stripped of parts, its engine sound is stopped and it is destroyed.
            // The new one takes its position and rotation so the view does not jump.
            if (previousAirship != null)
            {
                // Get the rotation and position from the previous airship's transform
                Quaternion previousRotation = previousAirship.Rotation();
                Vector3 previousPosition = previousAirship.Position();
                // Remove all parts from the previous airship and destroy it
                previousAirship.RemoveAllParts();
                previousAirship.ShipAnimation.SetEngineSoundState(false);
                Object.Destroy(previousAirship.gameObject);
                // Set the rotation and position of the new airship
                currentAirship.transform.SetPositionAndRotation(previousPosition, previousRotation);

            }
            // From here on, every panel that reads currentPointer sees the editing instance.
            currentPointer.SetShip(currentAirship);

            currentAirship.ShipName = currentShipData.GetShipName();

            // Parts are fully repaired and then updated with a zero time step, so stats and
            // resources reflect an undamaged ship right away.
            currentAirship.PartSystem.RepairAllParts();
            currentAirship.PartSystem.UpdateAllPart(0);
            currentAirship.ResourceSystem.UpdateResource(0);
            // The colour picker and the sprite preview are loaded from the saved ship data. The
            // impact type is kept for PlayInstallingPartSound.
            colorPicker.Color1 = currentShipData.ShipColor1;
            colorPicker.Color2 = currentShipData.ShipColor2;
            shipRendererSprite.SetupShip(currentShipData, selectingShipId);
            shipImpactType = currentAirship.AirshipEffect.GetImpactType();

        }

        /// <summary>
        /// Registers five conditions in order. Each has a predicate and a failure action that shows
        /// the same localized text in red on warningPanel.
        /// </summary>
        private void CreateCheckLists()
        {
            checklistPanel.AddCheckList(LocalizationManager.Inst.GetLocalizedValue("hangar_checklist_needfillupgrid"), () =>
            {
                // Passes only if every cell whose grid type is not None holds a part. Null cells
                // and None cells are skipped, and the first empty usable cell fails the check.
                var grids = shipGridPanel.UserGridsData;
                int maxX = grids.GetUpperBound(0);
                int maxY = grids.GetUpperBound(1);
                for (int x = grids.GetLowerBound(0); x <= maxX; x++)
                {
                    for (int y = grids.GetLowerBound(1); y <= maxY; y++)
                    {
                        var grid = grids[x, y];
                        if (grid == null || grid.GridType == GridTypes.None)
                        {
                            continue;
                        }
                        if (grid.Part == null)
                        {
                            return false;
                        }
                    }
                }
                return true;
            }, ()=> warningPanel.ShowText(LocalizationManager.Inst.GetLocalizedValue("hangar_checklist_needfillupgrid"), Color.red));
            checklistPanel.AddCheckList(LocalizationManager.Inst.GetLocalizedValue("hangar_checklist_needinstallcommandpart"), () =>
            {
                // Both the command and power-surplus checks pass or fail directly on the
                // PerformanceSystem query for the editing ship.
                var airship = currentPointer.GetShip();
                var performance = airship.PerformanceSystem;
                if (!performance.IsCommandAvailability())
                {
                    return false;
                }
                return true;
            }, ()=> warningPanel.ShowText(LocalizationManager.Inst.GetLocalizedValue("hangar_checklist_needinstallcommandpart"), Color.red));
            checklistPanel.AddCheckList(LocalizationManager.Inst.GetLocalizedValue("hangar_checklist_needachievepowersurplus"), () =>
            {
                var airship = currentPointer.GetShip();
                var performance = airship.PerformanceSystem;
                if (!performance.IsPowerPlantAvailability())
                {
                    return false;
                }
                return true;
            }, () => warningPanel.ShowText(LocalizationManager.Inst.GetLocalizedValue("hangar_checklist_needachievepowersurplus"), Color.red));
            checklistPanel.AddCheckList(LocalizationManager.Inst.GetLocalizedValue("hangar_checklist_needshipspeed"), () =>
            {
                var airship = currentPointer.GetShip();
                var performance = airship.PerformanceSystem;
                // Max forward speed is converted to km/h, and anything below 10 fails. So 9.9 km/h
                // fails and exactly 10 passes.
                if (ShipDetailPanel.ConvertMPStokmh(performance.GetMaxForwardSpeed()) < 10)
                {
                    return false;
                }
                return true;
            }, ()=> warningPanel.ShowText(LocalizationManager.Inst.GetLocalizedValue("hangar_checklist_needshipspeed"), Color.red));
            checklistPanel.AddCheckList(LocalizationManager.Inst.GetLocalizedValue("hangar_checklist_needpowerammomorethanconsumption"), () =>
            {
                var airship = currentPointer.GetShip();
                var performance = airship.PerformanceSystem;
                // Per-volley ammo and power use must each not exceed their storage. Equal values
                // pass, and going over on either one fails.
                if (performance.GetTotalAmmoPerVolley() > performance.GetTotalAmmoStorage() ||
                performance.GetTotalPowerPerVolley() > performance.GetTotalPowerStorage())
                {
                    return false;
                }
                return true;
            }, () => warningPanel.ShowText(LocalizationManager.Inst.GetLocalizedValue("hangar_checklist_needpowerammomorethanconsumption"), Color.red));
        }

        /// <summary>
        /// Hides or shows this object's Canvas to follow the global UI visibility setting.
        /// </summary>
        private void OnGlobalUiVisilibityChanged(bool newVisibility)
        {
            GetComponent<Canvas>().enabled = newVisibility;
        }

        /// <summary>
        /// Removes the handler added in Start, so the global manager keeps no reference to a
        /// destroyed editor.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            GlobalUiVisibilityManager.inst.OnGlobalUiVisibilityChanged -= OnGlobalUiVisilibityChanged;
        }

        /// <summary>
        /// When mainCanvas is disabled, all per-frame work is skipped, including the base Update.
        /// </summary>
        protected override void Update()
        {
            if (!mainCanvas.enabled) return;
            base.Update();
            // The admin toggle is shown only while the debug parts palette is on. If the palette
            // is turned off while admin mode is on, admin mode is dropped and the inventory is
            // reloaded without the admin part list.
            if (adminToggleButton.gameObject.activeSelf!= DebugConsoleManager.Inst.ShipPartsPalette)
            {
                adminToggleButton.gameObject.SetActive(DebugConsoleManager.Inst.ShipPartsPalette);
                if (!DebugConsoleManager.Inst.ShipPartsPalette && IsAdmin)
                {
                    IsAdmin = false;
                    ReloadInventoryIcon(true);
                }
            }

        }

        /// <summary>
        /// Rebuilds the grid to the editing ship's width and length, loads shipPart into it, wires
        /// the cell callbacks and officer slots, and clears any held selection. It expects
        /// CreateEditingShip to have run first.
        /// </summary>
        private void InitShipBuilder()
        {


            blocker.SetActive(false);
            Airship airship = currentPointer.GetShip();
            airship.PartSystem.RepairAllParts();


            shipGridPanel.SetupAirshipPointer(currentPointer);
            SetGridModeCycle(ShipGridDisplayModes.ShipParts);
            shipGridPanel.DestroyAllGrids();
            shipGridPanel.GenerateGrid(airship.GetShipWidth(), airship.GetShipLength());
            shipGridPanel.SetupPartList(shipPart);
            shipGridPanel.SetupButtonsGridListener(OnUserGridClick, OnUserGridEnter, OnUserGridExit);
            GenerateOfficerSlot();
            defaultPartTab.isOn = false;
            // Switching the default part tab off and then on forces its change event, so the part
            // list reloads even if the tab was already on.
            defaultPartTab.isOn = true;

            selectingPart = null;
            selectingOfficer = null;
            // -1 means the held part is not an inventory item. Later code treats it as an admin or
            // merchant placement.
            selectingItemUUID = -1;
            IsChangePart = false;
        }

        /// <summary>
        /// Builds the UUID→part ID map for one part-type filter. In admin mode the keys are a
        /// sequence 0,1,2… over PartManager IDs; Utility is not in the admin switch, so it gets an
        /// empty list. Otherwise the map comes from warehouse or fleet items whose ship-part
        /// subtype string matches the type name.
        /// </summary>
        protected override Dictionary<int, string> GetPartTypeItems(PartTypes type)
        {
            Dictionary<int, string> mSelectingDic = new();
            if (IsAdmin)
            {
                var mSelectingPartList = new List<string>();
                int uuid = 0;
                switch (type)
                {
                    case PartTypes.Weapon:
                        mSelectingPartList = PartManager.Inst.GetAllPartId(PartTypes.Weapon);
                        break;
                    case PartTypes.PowerPlant:
                        mSelectingPartList = PartManager.Inst.GetAllPartId(PartTypes.PowerPlant);
                        break;
                    case PartTypes.Command:
                        mSelectingPartList = PartManager.Inst.GetAllPartId(PartTypes.Command);
                        break;
                    case PartTypes.Engine:
                        mSelectingPartList = PartManager.Inst.GetAllPartId(PartTypes.Engine);
                        break;
                    case PartTypes.Protection:
                        mSelectingPartList = PartManager.Inst.GetAllPartId(PartTypes.Protection);
                        break;
                    case PartTypes.Storage:
                        mSelectingPartList = PartManager.Inst.GetAllPartId(PartTypes.Storage);
                        break;
                    case PartTypes.RiderBay:
                        mSelectingPartList = PartManager.Inst.GetAllPartId(PartTypes.RiderBay);
                        break;
                }

                foreach (string pID in mSelectingPartList)
                {
                    mSelectingDic.Add(uuid, pID);
                    uuid++;
                }
            }
            else
            {
                if (currentInventoryLocation == PlayerData.Inventory.LOCATION_TYPES.Warehouse)
                {
                    int warehouseID = PlayerManager.Inst.Airship.Location.LocationPoint.BaseId;
                    // Items stored in this port's warehouse, matched by the airship location's
                    // BaseId.
                    List<PlayerData.Inventory.ItemSaveData> itemInWarehouseList = PlayerManager.Inst.Inventory.GetItemInLocation(new PlayerData.Inventory.ItemLocation(PlayerData.Inventory.LOCATION_TYPES.Warehouse, warehouseID));



                    foreach (PlayerData.Inventory.ItemSaveData item in itemInWarehouseList)
                    {
                        ItemTypes itemTypes = GameItemManager.Inst.GetTypeByID(item.Id);

                        bool isTypeCorrect = false;

                        // Only ShipPart items are considered. Their subtype string must exactly
                        // equal the enum name, for example "PowerPlant".
                        if (itemTypes == ItemTypes.ShipPart)
                        {
                            string subType = GameItemManager.Inst.GetSubTypeByID(item.Id);
                            switch (type)
                            {
                                case PartTypes.Weapon:
                                    isTypeCorrect |= (subType == "Weapon");
                                    break;
                                case PartTypes.PowerPlant:
                                    isTypeCorrect |= (subType == "PowerPlant");
                                    break;
                                case PartTypes.Command:
                                    isTypeCorrect |= (subType == "Command");
                                    break;
                                case PartTypes.Engine:
                                    isTypeCorrect |= (subType == "Engine");
                                    break;
                                case PartTypes.Protection:
                                    isTypeCorrect |= (subType == "Protection");
                                    break;
                                case PartTypes.Storage:
                                    isTypeCorrect |= (subType == "Storage");
                                    break;
                                case PartTypes.Utility:
                                    isTypeCorrect |= (subType == "Utility");
                                    break;
                                case PartTypes.RiderBay:
                                    isTypeCorrect |= (subType == "RiderBay");
                                    break;
                            }

                        }

                        if (isTypeCorrect)
                        {

                            // Dictionary.Add throws on a repeated key, so warehouse UUIDs must be
                            // unique here.
                            mSelectingDic.Add(item.UUID, item.Id);

                        }

                    }
                }
                else if (currentInventoryLocation == PlayerData.Inventory.LOCATION_TYPES.Ship)
                {
                    // Fleet items minus the UUIDs of parts currently installed on the editing
                    // ship, so installed parts are not offered twice.
                    var mSelectingFleetItemData = GetAllFleetItemsData();
                    foreach (var item in shipPart)
                    {
                        int uuid = item.UUID;
                        if (mSelectingFleetItemData.ContainsKey(uuid))
                        {
                            mSelectingFleetItemData.Remove(uuid);
                        }
                    }

                    foreach (KeyValuePair<int, string> item in mSelectingFleetItemData)
                    {
                        ItemTypes itemTypes = GameItemManager.Inst.GetTypeByID(item.Value);

                        bool isTypeCorrect = false;

                        if (itemTypes == ItemTypes.ShipPart)
                        {
                            string subType = GameItemManager.Inst.GetSubTypeByID(item.Value);
                            switch (type)
                            {
                                case PartTypes.Weapon:
                                    isTypeCorrect |= (subType == "Weapon");
                                    break;
                                case PartTypes.PowerPlant:
                                    isTypeCorrect |= (subType == "PowerPlant");
                                    break;
                                case PartTypes.Command:
                                    isTypeCorrect |= (subType == "Command");
                                    break;
                                case PartTypes.Engine:
                                    isTypeCorrect |= (subType == "Engine");
                                    break;
                                case PartTypes.Protection:
                                    isTypeCorrect |= (subType == "Protection");
                                    break;
                                case PartTypes.Storage:
                                    isTypeCorrect |= (subType == "Storage");
                                    break;
                                case PartTypes.Utility:
                                    isTypeCorrect |= (subType == "Utility");
                                    break;
                                case PartTypes.RiderBay:
                                    isTypeCorrect |= (subType == "RiderBay");
                                    break;
                            }

                        }

                        if (isTypeCorrect)
                        {

                            mSelectingDic.Add(item.Key, item.Value);

                        }

                    }
                }

            }

            return mSelectingDic;
        }

        /// <summary>
        /// Unfiltered version of GetPartTypeItems. Admin mode lists every part type except Utility
        /// with running keys from 0. Otherwise it takes warehouse or fleet items and drops any UUID
        /// already installed in shipPart. If the location is neither Ship nor Warehouse, the result
        /// starts empty.
        /// </summary>
        protected override Dictionary<int, string> GetAllPartItems()
        {
            Dictionary<int, string> items = new();
            if (IsAdmin)
            {
                int uuid = 0;
                foreach (PartTypes pType in System.Enum.GetValues(typeof(PartTypes)))
                {
                    if (pType == PartTypes.Utility)
                    {
                        continue;
                    }

                    foreach (string id in PartManager.Inst.GetAllPartId(pType))
                    {
                        items.Add(uuid, id);
                        uuid++;
                    }
                }
            }
            else
            {
                if (currentInventoryLocation == PlayerData.Inventory.LOCATION_TYPES.Warehouse)
                {
                    int warehouseID = PlayerManager.Inst.Airship.Location.LocationPoint.BaseId;
                    List<PlayerData.Inventory.ItemSaveData> itemInWarehouseList = PlayerManager.Inst.Inventory.GetItemInLocation(new PlayerData.Inventory.ItemLocation(PlayerData.Inventory.LOCATION_TYPES.Warehouse, warehouseID));
                    foreach (var item in itemInWarehouseList)
                    {
                        items.Add(item.UUID, item.Id);

                    }
                }
                else if (currentInventoryLocation == PlayerData.Inventory.LOCATION_TYPES.Ship)
                {
                    items = GetAllFleetItemsData();
                }
                //Remove installed items
                foreach (var item in shipPart)
                {
                    int uuid = item.UUID;
                    if (items.ContainsKey(uuid))
                    {
                        items.Remove(uuid);
                    }
                }
            }

            return items;
        }

        /// <summary>
        /// Merges item UUID→ID maps across the fleet. For the ship being edited it uses its items
        /// at its ship location, and for the other fleet members it uses GetShipCargoItems. An
        /// escort index of -1 means that escort slot is empty. For example, editing the first
        /// escort gives flagship cargo, plus first-escort items, plus second-escort cargo if there
        /// is one. A ship outside the fleet falls back to InventoryExtension's fleet list.
        /// </summary>
        private Dictionary<int, string> GetAllFleetItemsData()
        {
            Dictionary<int, string> mSelectingFleetItemData = new();
            if (selectingShipId == PlayerManager.Inst.Profile.ActiveShip)
            {
                foreach (var tmpItemSaveData in PlayerManager.Inst.Inventory.GetItemInLocation(new PlayerData.Inventory.ItemLocation(PlayerData.Inventory.LOCATION_TYPES.Ship, PlayerManager.Inst.Profile.ActiveShip)))
                {
                    mSelectingFleetItemData.Add(tmpItemSaveData.UUID, tmpItemSaveData.Id);
                }
                if (PlayerManager.Inst.Profile.FirstEscortShipIndex != -1)
                {
                    foreach (var itemCargo in PlayerManager.Inst.Inventory.GetShipCargoItems(PlayerManager.Inst.Profile.FirstEscortShipIndex))
                    {
                        // Add throws if the same UUID appears in two sources, so the merged
                        // sources must not overlap.
                        mSelectingFleetItemData.Add(itemCargo.Key, itemCargo.Value);
                    }
                }
                if (PlayerManager.Inst.Profile.SecondEscortShipIndex != -1)
                {
                    foreach (var itemCargo in PlayerManager.Inst.Inventory.GetShipCargoItems(PlayerManager.Inst.Profile.SecondEscortShipIndex))
                    {
                        mSelectingFleetItemData.Add(itemCargo.Key, itemCargo.Value);
                    }
                }
            }
            else if (selectingShipId == PlayerManager.Inst.Profile.FirstEscortShipIndex)
            {
                foreach (var itemCargo in PlayerManager.Inst.Inventory.GetShipCargoItems(PlayerManager.Inst.Profile.ActiveShip))
                {
                    mSelectingFleetItemData.Add(itemCargo.Key, itemCargo.Value);
                }
                foreach (var tmpItemSaveData in PlayerManager.Inst.Inventory.GetItemInLocation(new PlayerData.Inventory.ItemLocation(PlayerData.Inventory.LOCATION_TYPES.Ship, PlayerManager.Inst.Profile.FirstEscortShipIndex)))
                {
                    mSelectingFleetItemData.Add(tmpItemSaveData.UUID, tmpItemSaveData.Id);
                }
                if (PlayerManager.Inst.Profile.SecondEscortShipIndex != -1)
                {
                    foreach (var itemCargo in PlayerManager.Inst.Inventory.GetShipCargoItems(PlayerManager.Inst.Profile.SecondEscortShipIndex))
                    {
                        mSelectingFleetItemData.Add(itemCargo.Key, itemCargo.Value);
                    }
                }
            }
            else if (selectingShipId == PlayerManager.Inst.Profile.SecondEscortShipIndex)
            {
                foreach (var itemCargo in PlayerManager.Inst.Inventory.GetShipCargoItems(PlayerManager.Inst.Profile.ActiveShip))
                {
                    mSelectingFleetItemData.Add(itemCargo.Key, itemCargo.Value);
                }
                foreach (var tmpItemSaveData in PlayerManager.Inst.Inventory.GetItemInLocation(new PlayerData.Inventory.ItemLocation(PlayerData.Inventory.LOCATION_TYPES.Ship, PlayerManager.Inst.Profile.SecondEscortShipIndex)))
                {
                    mSelectingFleetItemData.Add(tmpItemSaveData.UUID, tmpItemSaveData.Id);
                }
                if (PlayerManager.Inst.Profile.FirstEscortShipIndex != -1)
                {
                    foreach (var itemCargo in PlayerManager.Inst.Inventory.GetShipCargoItems(PlayerManager.Inst.Profile.FirstEscortShipIndex))
                    {
                        mSelectingFleetItemData.Add(itemCargo.Key, itemCargo.Value);
                    }
                }
            }
            else
            {
                mSelectingFleetItemData = InventoryExtension.GetAllFleetItemsData();
            }
            return mSelectingFleetItemData;
        }

        /// <summary>
        /// UpdateSpaceText must run first, because it recalculates cargoSpace and the per-ship slot
        /// counts used right below.
        /// </summary>
        protected override void SetupInventoryItemData(Dictionary<int, string> mDic)
        {


            UpdateSpaceText();

            if (currentInventoryLocation == PlayerData.Inventory.LOCATION_TYPES.Warehouse)
            {
                // Warehouse view is capped by the port warehouse capacity. Ship view is capped by
                // the fleet's combined cargo and also gets the per-ship split.
                inventoryPanel.SetItemsData(mDic, warehouseSpace);
            }
            else if (currentInventoryLocation == PlayerData.Inventory.LOCATION_TYPES.Ship)
            {
                inventoryPanel.SetItemsData(mDic, cargoSpace, PlayerManager.Inst.Profile.ActiveShip);
                inventoryPanel.SetShipSlot(tmpFlagshipOrSelectionShipTotalSlot, tmpFirstEscortTotalSlot, tmpSecondEscortTotalSlot);
            }

            // Items are generated in their transfer form only while the panel is in transfer mode.
            inventoryPanel.GenerateInventoryItems(inventoryPanelMode == InventoryPanelMode.Transfer);

        }

        /// <summary>
        /// Part-button handlers. In modify mode a click picks the part up for placement; in
        /// transfer mode it adds to or removes from the transfer selection.
        /// </summary>
        protected override void SetupInventoryPartDelegate()
        {
            inventoryPanel.SetDelegate((PartInventoryButton b) =>
            {
                if (inventoryPanelMode==InventoryPanelMode.Modify)
                {
                    // Non-part items cannot be placed, so their toggle is switched back off and
                    // nothing is selected.
                    if (b.ItemData.Type != ItemTypes.ShipPart)
                    {
                        b.Toggle.isOn = false;
                        return;
                    }
                    SetGridModeCycle(ShipGridDisplayModes.ShipParts);
                    selectingPart = PartManager.Inst.GetPartData(b.ItemId);
                    selectingOfficer = null;
                    SetSelectingImage(IconSpriteManager.Inst.GetPartGrid(selectingPart.PartType, b.ItemData.Sprite), selectingPart.SizeX, selectingPart.SizeY);
                    if (selectingPart.PartType == PartTypes.Weapon)
                    {
                        SetMouseSection(MouseSectionType.Select_Weapon);
                    }
                    else
                    {
                        SetMouseSection(MouseSectionType.Select_Shippart);
                    }

                    SetSelectingArrow(selectingPart.PartType);

                    // Admin picks get -1 so UpdatePlacePartData creates a new item. Resetting
                    // tmpMerchantOfferData separates an inventory pick from an earlier merchant
                    // pick.
                    selectingItemUUID = IsAdmin ? -1 : b.UUID;
                    tmpMerchantOfferData = new();
                    shipGridPanel.DisplayGridsPlaceableColorFromSelectedPartType(selectingPart.PartType);
                    statusPanel.PreviewStatsChange(selectingPart, true);
                    AkSoundEngine.PostEvent("Play_Shipyard_Pick", CameraManager.Inst.MainCamera.gameObject);
                }
                else if (inventoryPanelMode == InventoryPanelMode.Transfer)
                {
                    // A stacked button can carry several UUIDs, and all of them join the selection
                    // together.
                    foreach (var uuid in b.TransferUUIDS)
                    {
                        selectingItemUUIDListOnTransferMode.Add(uuid);
                    }
                    CheckSelectionList();
                    AkSoundEngine.PostEvent("Play_Shipyard_Pick", CameraManager.Inst.MainCamera.gameObject);
                }
            });
            inventoryPanel.SetDelegateDiselect((PartInventoryButton b) =>
            {
                if (inventoryPanelMode == InventoryPanelMode.Transfer)
                {
                    foreach (var uuid in b.TransferUUIDS)
                    {
                        // List.Remove takes out the first matching UUID, undoing what the select
                        // handler added.
                        selectingItemUUIDListOnTransferMode.Remove(uuid);
                    }
                    CheckSelectionList();
                    AkSoundEngine.PostEvent("Play_Shipyard_Remove", CameraManager.Inst.MainCamera.gameObject);
                }
            });
            inventoryPanel.SetDelegateEnter(() =>
            {
                if (inventoryPanelMode == InventoryPanelMode.Modify)
                {
                    SetMouseSection(MouseSectionType.Hover_Cargo);
                }
            });

        }

        /// <summary>
        /// Returns every officer the player owns who is not shown in any officer slot button, keyed
        /// by the officer's UUID parsed as an int. int.Parse throws if a UUID is not integer text.
        /// </summary>
        protected override Dictionary<int, OfficersData> GetOffiersInLocation()
        {

            var officers = new Dictionary<int, OfficersData>();
            playerOfficers = PlayerManager.Inst.Officers.GetAllOfficers();

            foreach (OfficerSaveData mOfficer in playerOfficers)
            {
                bool isEquip = true;
                foreach (var Button in officerSlotButtons)
                {
                    if (Button.OfficerSave != null && Button.OfficerSave.UUID == mOfficer.UUID)
                        isEquip = false;
                }

                if (isEquip)
                {
                    OfficersData mOfficerData = OfficersManager.Inst.GetOfficerData(mOfficer.BaseID);
                    officers.Add(int.Parse(mOfficer.UUID), mOfficerData);
                }

            }

            return officers;
        }

        /// <summary>
        /// Officer-button handler, active only in modify mode. It switches the grid to officer
        /// editing, holds the chosen officer and highlights the slots that accept that officer
        /// type.
        /// </summary>
        protected override void SetupInventoryOfficerDelegate()
        {
            inventoryPanel.SetDelegate((PartInventoryButton b) =>
            {
                if (inventoryPanelMode == InventoryPanelMode.Modify)
                {
                    SwitchEditType(EditGridMode.Officer);
                    selectingPart = null;
                    selectingOfficer = b.Officer;
                    selectingItemUUID = b.UUID;
                    tmpMerchantOfferData = new();
                    SetSelectingOfficerImage(OfficersManager.Inst.GetOfficerBadgeSprite(selectingOfficer));
                    SetMouseSection(MouseSectionType.Select_Officer);
                    SetSelectingArrow(false);
                    HighlightAvailableOfficerSlot(selectingOfficer.OFFICERTYPES);
                }
            });
            inventoryPanel.SetDelegateEnter(() =>
            {
                if (inventoryPanelMode == InventoryPanelMode.Modify)
                {
                    SetMouseSection(MouseSectionType.Hover_Cargo);
                }
            });

        }


        /// <summary>
        /// Edits, placements and deletions each re-run the checklist after the base class has
        /// changed the grid, so the conditions always reflect the current layout.
        /// </summary>
        protected override void OnClickEditPart(int x, int y)
        {
            base.OnClickEditPart(x, y);
            checklistPanel.RecheckAllCondition();

        }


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

        private void OnSwitchLocation()
        {
            SetMerchantObjListActive(false);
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
            selectingItemUUIDListOnTransferMode = new();
            CheckSelectionList();
            ReloadInventoryIcon(true);
        }
        /// <summary>
        /// Shows the fleet cargo. Each location switch hides the merchant objects, clears the
        /// transfer selection and reloads the inventory.
        /// </summary>
        private void OnSwitchLocation_ToCargo()
        {
            SetMerchantObjListActive(false);
            currentInventoryLocation = PlayerData.Inventory.LOCATION_TYPES.Ship;
            inventoryPanelBG.sprite = cargoBGSprite;
            selectingItemUUIDListOnTransferMode = new();
            CheckSelectionList();
            ReloadInventoryIcon(true);
        }
        /// <summary>
        /// Shows the port warehouse. The tab is only interactable when warehouse space is positive.
        /// </summary>
        private void OnSwitchLocation_ToWarehouse()
        {
            SetMerchantObjListActive(false);
            currentInventoryLocation = PlayerData.Inventory.LOCATION_TYPES.Warehouse;
            inventoryPanelBG.sprite = warehouseBGSprite;
            selectingItemUUIDListOnTransferMode = new();
            CheckSelectionList();
            ReloadInventoryIcon(true);
        }
        /// <summary>
        /// Modify mode is forced first, because OnSelectMerchantPart only accepts offers in modify
        /// mode. The location is set to Ship so that anything removed in merchant view goes to
        /// fleet cargo.
        /// </summary>
        private void OnSwitchLocation_ToMerchant()
        {
            SwitchToModifyMode();
            SetMerchantObjListActive(true);
            currentInventoryLocation = PlayerData.Inventory.LOCATION_TYPES.Ship;
            inventoryPanelBG.sprite = merchantBGSprite;
            selectingItemUUIDListOnTransferMode = new();
            CheckSelectionList();
            merchantTabInShipEditor.ReloadMerchantTab();
            ReloadInventoryIcon(true);
        }
        /// <summary>
        /// Merchant objects and editor objects are always shown as opposite sets.
        /// </summary>
        private void SetMerchantObjListActive(bool isActive)
        {
            foreach (GameObject obj in merchantObjList)
            {
                obj.SetActive(isActive);
            }
            foreach (GameObject obj in shipEditorObjList)
            {
                obj.SetActive(!isActive);
            }
        }
        /// <summary>
        /// When disabling, each grid-type toggle is also switched off. When enabling, toggles are
        /// only made interactable and keep their current state.
        /// </summary>
        private void SetActiveGridTypeGrp(bool active)
        {
            foreach (Toggle t in gridTypeGroup.GetComponentsInChildren<Toggle>())
            {
                t.interactable = active;
                if (!active)
                {
                    t.isOn = active;
                }
            }
        }

        /// <summary>
        /// Only ship-part and officer modes accept clicks. Each such click marks the ship as
        /// changed before the edit runs, and other modes ignore clicks.
        /// </summary>
        protected override void OnUserGridClick(int x, int y)
        {
            switch (currentMode)
            {
                case EditGridMode.ShipParts:
                case EditGridMode.Officer:
                    IsChangePart = true;
                    OnClickEditPart(x, y);
                    break;
            }
        }

        /// <summary>
        /// Builds the Wwise event name from the part type, the material for protection parts, and
        /// the size. A part covering more than 3 cells is Big, so a 2x2 engine plays
        /// "Play_Shipyard_Install_Engine_Big" and a 1x3 protection part on a metal ship plays
        /// "Play_Shipyard_Install_Protection_Metal_Small".
        /// </summary>
        protected override void PlayInstallingPartSound()
        {
            string soundPath = "Play_Shipyard_Install";
            bool isSmallPart = true;
            if (selectingPart.SizeX * selectingPart.SizeY > 3)
            {
                isSmallPart = false;
            }
            switch (selectingPart.PartType)
            {
                case PartTypes.Command:
                    soundPath += "_Command";
                    break;
                case PartTypes.Weapon:
                    soundPath += "_Weapon";
                    break;
                case PartTypes.PowerPlant:
                    soundPath += "_Power";
                    break;
                case PartTypes.Storage:
                    soundPath += "_Storage";
                    break;
                case PartTypes.Engine:
                    soundPath += "_Engine";
                    break;
                case PartTypes.Protection:
                    soundPath += "_Protection";
                    if (shipImpactType == AirshipVFX.ImpactType.Metal)
                    {
                        soundPath += "_Metal";
                    }
                    else
                    {
                        soundPath += "_Wood";
                    }
                    break;
                // Utility parts post the plain install event with no type or size suffix and
                // return early.
                case PartTypes.Utility:
                    AkSoundEngine.PostEvent(soundPath, CameraManager.Inst.MainCamera.gameObject);
                    return;
                // Rider bays reuse the weapon install sound.
                case PartTypes.RiderBay:
                    soundPath += "_Weapon";
                    break;
            }
            if (isSmallPart)
            {
                soundPath += "_Small";
            }
            else
            {
                soundPath += "_Big";
            }
            AkSoundEngine.PostEvent(soundPath, CameraManager.Inst.MainCamera.gameObject);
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
        /// In admin mode with nothing from inventory (-1), a new officer is created directly on the
        /// edited ship, and its UUID is stored so later steps treat it as a real item. Otherwise
        /// the existing officer is moved to the ship, and its save record gets that location set
        /// explicitly.
        /// </summary>
        protected override OfficerSaveData GetAddedShipOfficerSaveData(OfficersData officerData, string officerUUID)
        {
            OfficerSaveData officerSaveData;
            if (IsAdmin && selectingItemUUID == -1)
            {
                officerSaveData = PlayerManager.Inst.Officers.Add(officerData, PlayerData.Inventory.LOCATION_TYPES.Ship, selectingShipId);
                selectingItemUUID = int.Parse(officerSaveData.UUID);
            }
            else
            {
                var location = new PlayerData.Inventory.ItemLocation()
                {
                    LocationType = PlayerData.Inventory.LOCATION_TYPES.Ship,
                    LocationId = selectingShipId
                };
                PlayerManager.Inst.Officers.MoveLocation(officerUUID, location);
                officerSaveData = PlayerManager.Inst.Officers.GetOfficerSaveByUUID(selectingItemUUID.ToString());
                officerSaveData.Location = new PlayerData.Inventory.ItemLocation(PlayerData.Inventory.LOCATION_TYPES.Ship, selectingShipId);
            }
            
            return officerSaveData;
        }

        /// <summary>
        /// A removed officer always goes to this port's warehouse, whichever inventory tab is
        /// showing.
        /// </summary>
        protected override void RemoveShipOfficerSaveData(OfficerSlotButton officerSlotButton)
        {
            var location = new PlayerData.Inventory.ItemLocation()
            {
                LocationType = PlayerData.Inventory.LOCATION_TYPES.Warehouse,
                LocationId = PlayerManager.Inst.Airship.Location.LocationPoint.BaseId
            };
            PlayerManager.Inst.Officers.MoveLocation(officerSlotButton.OfficerSave.UUID, location);

        }



        /// <summary>
        /// Writes the edited layout to the save data. It stops unless every checklist condition
        /// passes, then settles merchant purchases, stores the parts and moves each part's item
        /// onto the edited ship. It returns true only when the save went through.
        /// </summary>
        bool Save(bool isFinishButton = false)
        {
            if (!checklistPanel.IsAllChecklistPassed()) return false;

            if (shipPart == null)
            {
                Debug.LogError(string.Format("There's no ship Part to save."));
                return false;
            }

            // VIP officers are forced back to the flagship before the parts are written.
            PlayerManager.Inst.Officers.ForceMoveVIPToFlagship();
            int itemPurchasedPrice = 0;
            for (int i = 0; i < shipPart.Count; i++)
            {
                // UUID -1 marks a merchant purchase placed on the grid. The transaction is found
                // by the part's grid position, recorded with the merchant, turned into a real
                // inventory item on the ship, and the merchant's spent budget is adjusted by the
                // negative price.
                if (shipPart[i].UUID == -1)
                {
                    PlayerTransactionInShipyard playerTransactionInShipyard = merchantTabInShipEditor.GetTransactionFromPosition(shipPart[i].PosX, shipPart[i].PosY);
                    itemPurchasedPrice += playerTransactionInShipyard.Price;
                    if (playerTransactionInShipyard.isRestockable)
                    {
                        MerchantWorldManager.Inst.AddMerchantRestockableIDList(playerTransactionInShipyard.MerchantID, playerTransactionInShipyard.RefID);
                    }
                    else
                    {
                        MerchantWorldManager.Inst.AddMerchantUnrestockableIDList(playerTransactionInShipyard.MerchantID, playerTransactionInShipyard.RefID);
                    }
                    // The new UUID is written back into shipPart, so the SetShipPart and
                    // MoveLocation calls below handle a real item instead of -1.
                    shipPart[i].UUID = PlayerManager.Inst.Inventory.Add(playerTransactionInShipyard.RefID, PlayerData.Inventory.LOCATION_TYPES.Ship, playerTransactionInShipyard.shipID, null, playerTransactionInShipyard.ItemCondition, playerTransactionInShipyard.ItemQuality);
                    MerchantWorldManager.Inst.UpdateMerchantSpentBudget(playerTransactionInShipyard.MerchantID, -playerTransactionInShipyard.Price);
                }
            }
            // All purchase prices are summed and deducted from currency1 in one step. For example,
            // purchases of 100 and 250 take 350 off the balance.
            if (itemPurchasedPrice > 0)
            {
                int currency1 = PlayerManager.Inst.Inventory.GetCurrency(CurrencyEnum.currency1.ToString());
                PlayerManager.Inst.Inventory.SetCurrency(CurrencyEnum.currency1.ToString(), (currency1 - itemPurchasedPrice));
                MerchantWorldManager.Inst.SetDataChanged();
                PersistencePanel.Inst.SetCurrencyAmount(PlayerManager.Inst.Inventory.GetCurrency(CurrencyEnum.currency1.ToString()));
                AkSoundEngine.PostEvent("Play_Transit_Enter_Store", CameraManager.Inst.MainCamera.gameObject);
                // The merchant tab is rebuilt only when the editor stays open, because a finishing
                // save is followed by closing the shipyard.
                if (!isFinishButton)
                {
                    merchantTabInShipEditor.Setup(this);
                }
            }

            // The part list is stored first. Then every part's item is moved to the edited ship,
            // fleet items are relocated, and the inventory, officer and airship data are all
            // marked changed.
            PlayerManager.Inst.Airship.SetShipPart(selectingShipId, shipPart);
            var location = new PlayerData.Inventory.ItemLocation()
            {
                LocationType = PlayerData.Inventory.LOCATION_TYPES.Ship,
                LocationId = selectingShipId
            };
            foreach (PartSaveData part in shipPart)
            {

                PlayerManager.Inst.Inventory.MoveLocation(part.UUID, location);

            }
            InventoryExtension.RelocationFleetItem();
            PlayerManager.Inst.Inventory.SetDataChanged();
            PlayerManager.Inst.Officers.SetDataChanged();
            PlayerManager.Inst.Airship.SetDataChanged();

            // An edited escort is reloaded so its instance picks up the new parts.
            if (selectingShipId == PlayerManager.Inst.Profile.FirstEscortShipIndex)
            {
                PlayerManager.Inst.Airship.ReloadEscort(ShipSelectedMode.FirstEscort);
            }
            else if (selectingShipId == PlayerManager.Inst.Profile.SecondEscortShipIndex)
            {
                PlayerManager.Inst.Airship.ReloadEscort(ShipSelectedMode.SecondEscort);
            }
            // A finishing save disables the finish button and leaves IsChangePart alone. A normal
            // save clears IsChangePart, which disables the save and revert buttons.
            if (isFinishButton)
            {
                finishedButton.interactable = false;
            }
            else
            {
                IsChangePart = false;
            }
            return true;

        }

        /// <summary>
        /// Public admin switch. Unlike the admin toggle's listener, it also reloads the inventory
        /// so the admin or real part list appears right away.
        /// </summary>
        public void ToggleAdmin(bool change)
        {
            IsAdmin = change;
            ReloadInventoryIcon(true);
        }

        /// <summary>
        /// Closes only if the finishing Save succeeds. It then resumes production, restores time,
        /// input and settings, reloads the player airship, starts unloading the scene and destroys
        /// the editing instances. Camera control is given back even when the save is refused.
        /// </summary>
        public void OnCloseShipyard()
        {
            if (Save(true))
            {
                IndustryProductionManager.Inst.isPauseProduct = false;
                warningPanel.ShowText(LocalizationManager.Inst.GetLocalizedValue("hangar_completingtherefit"), 3);
                SoundManager.Inst.PlayGUISfx(SfxEnum.Play_GUI_Apply);
                PlayerManager.Inst.Airship.ReLoad();
                InputSystemManager.Inst.SetInternalGeneralControl(true);
                // The coroutine runs on SceneController rather than on this component, so it is
                // not tied to the lifetime of this object while the shipyard scene unloads.
                SceneController.Inst.StartCoroutine(UnloadShipyard());
                LocalTimeManager.SetTimeEnable(true);
                PersistencePanel.Inst.SetInteractableSettingButton(true);
                shipRendererSprite.DestroyShip();
                var portController = SceneController.Inst.GetGameController<PortController>();
                if (portController != null)
                {
                    portController.IsReadyToleave();
                }
                if (currentAirship != null)
                {
                    Destroy(currentAirship.gameObject);
                }
            }
            InputSystemManager.Inst.SetInternalCameraControl(true);
        }

        public void OnSave()
        {
            Save();
        }

        /// <summary>
        /// Leaves without calling Save, so unsaved grid edits are not written back. Production
        /// resumes, the scene unloads and the editing instances are destroyed.
        /// </summary>
        public void OnCloseWithoutSave()
        {
            IndustryProductionManager.Inst.isPauseProduct = false;
            SoundManager.Inst.PlayGUISfx(SfxEnum.Play_GUI_Apply);
            SceneController.Inst.StartCoroutine(UnloadShipyard());
            shipRendererSprite.DestroyShip();
            if(currentAirship != null)
            {
                Destroy(currentAirship.gameObject);
            }
        }


        /// <summary>
        /// Clears the grids, waits for the currently active scene to unload by build index, makes
        /// PORT active again if it is loaded, and then frees unused assets.
        /// </summary>
        IEnumerator UnloadShipyard()
        {
            shipGridPanel.DestroyAllGrids();
            yield return SceneManager.UnloadSceneAsync(SceneManager.GetActiveScene().buildIndex);
            var portScene = SceneManager.GetSceneByName("PORT");
            if (portScene.isLoaded)
            {
                SceneManager.SetActiveScene(portScene);
            }

            yield return Resources.UnloadUnusedAssets();
            GlobalTooltipPanel.inst.HideTooltip();
        }
        /// <summary>
        /// Shows used/total for cargo and warehouse. The rich-text style is "white" below capacity,
        /// "strgrid" at capacity and "tomato" above it, so 12/12 uses strgrid and 13/12 uses
        /// tomato. Capacity is recalculated here, which also refreshes the per-ship slot fields.
        /// </summary>
        private void UpdateSpaceText()
        {
            cargoSpace = GetCargoTotalSlot();
            var itemInCargoCount = GetCargoItemCount();
            if (itemInCargoCount < cargoSpace)
            {
                cargoSpaceText.SetText(LocalizationManager.Inst.GetLocalizedValue("hangar_space") + " <style=\"white\">{0}/{1}</style>", itemInCargoCount, cargoSpace);

            }
            else if (itemInCargoCount == cargoSpace)
            {
                cargoSpaceText.SetText(LocalizationManager.Inst.GetLocalizedValue("hangar_space") + " <style=\"strgrid\">{0}/{1}</style>", itemInCargoCount, cargoSpace);
            }
            else
            {
                cargoSpaceText.SetText(LocalizationManager.Inst.GetLocalizedValue("hangar_space") + " <style=\"tomato\">{0}/{1}</style>", itemInCargoCount, cargoSpace);
            }


            // A port with no warehouse space shows the localized unavailable text instead of a
            // count.
            if (isWarehouseAvailable)
            {
                var itemInWarehouseCount = GetWarehouseCount();
                if (itemInWarehouseCount < warehouseSpace)
                {
                    warehouseSpaceText.SetText(LocalizationManager.Inst.GetLocalizedValue("hangar_space") + " <style=\"white\">{0}/{1}</style>", itemInWarehouseCount, warehouseSpace);

                }
                else if (itemInWarehouseCount == warehouseSpace)
                {
                    warehouseSpaceText.SetText(LocalizationManager.Inst.GetLocalizedValue("hangar_space") + " <style=\"strgrid\">{0}/{1}</style>", itemInWarehouseCount, warehouseSpace);
                }
                else
                {
                    warehouseSpaceText.SetText(LocalizationManager.Inst.GetLocalizedValue("hangar_space") + " <style=\"tomato\">{0}/{1}</style>", itemInWarehouseCount, warehouseSpace);
                }
            }
            else
            {
                warehouseSpaceText.SetText(LocalizationManager.Inst.GetLocalizedValue("hangar_unavailable"));
            }
        }

        /// <summary>
        /// Loads the firing-chain preset currently selected for the edited ship into its state
        /// controller, then into the detail panel's display and toggles.
        /// </summary>
        protected override void UpdateFiringchain()
        {
            int selectingPresetIndex = currentShipDetailData.SelectingPresetIndex;
            var currentPresets = PlayerManager.Inst.Airship.GetPresetByShipID(selectingShipId, selectingPresetIndex);
            currentPointer.GetShip().StateController.SetupFiringChain(currentPresets);
            firingChainWithDetailPanel.SetupPanel(currentPointer.GetShip(), PlayerManager.Inst.Airship.CurrentShipDetailData().SelectingPresetIndex);

            firingChainWithDetailPanel.SetupFiringChainToggle(currentPresets);

        }

        /// <summary>
        /// The current chain is saved into the old preset before switching. Without this, edits
        /// made since the last change would be lost when the new preset is loaded.
        /// </summary>
        protected override void OnChangePreset(int presetIndex)
        {
            if (currentPointer == null) return;

            int prePresetIndex = currentShipDetailData.SelectingPresetIndex;
            PlayerManager.Inst.Airship.SetFiringChainPresetDataByShipID(selectingShipId, prePresetIndex, currentPointer.GetShip().StateController.GetCurrentFiringChain());
            var newPresets = PlayerManager.Inst.Airship.GetPresetByShipID(selectingShipId, presetIndex);
            currentShipDetailData.SelectingPresetIndex = presetIndex;

            currentPointer.GetShip().StateController.SetupFiringChain(newPresets);
            firingChainWithDetailPanel.SetupFiringChainToggle(newPresets);
            firingChainWithDetailPanel.OnChangePreset(presetIndex);

        }


        /// <summary>
        /// Every firing-chain change is written straight into the current preset, so switching
        /// presets later keeps it.
        /// </summary>
        protected override void OnChangeFiringChain()
        {
            if (currentPointer == null) return;

            int presetIndex = currentShipDetailData.SelectingPresetIndex;
            PlayerManager.Inst.Airship.SetFiringChainPresetDataByShipID(selectingShipId, presetIndex, currentPointer.GetShip().StateController.GetCurrentFiringChain());
            firingChainWithDetailPanel.SetupFiringChainToggle(currentPointer.GetShip().StateController.GetCurrentFiringChain());
            firingChainWithDetailPanel.OnChangePreset(presetIndex);
        }

        /// <summary>
        /// Normal editing mode. Inventory items are rebuilt in their modify form, the transfer
        /// overlays are hidden, any held part or officer is dropped, the filter toggles are
        /// re-enabled and the transfer selection is cleared.
        /// </summary>
        private void SwitchToModifyMode()
        {
            inventoryPanelMode = InventoryPanelMode.Modify;
            inventoryPanel.GenerateInventoryItems(false);
            modifyModeUIGrp.SetActive(true);
            transferModeUIGrp.SetActive(false);
            foreach (GameObject obj in blackscreenList)
            {
                obj.SetActive(false);
            }
            CancelSelect();
            inventoryPanel.SetToggleGrpEnable(true);
            selectingItemUUIDListOnTransferMode = new();
            CheckSelectionList();
            SetMouseSection(MouseSectionType.None);

        }
        /// <summary>
        /// Transfer mode. Filter toggles are disabled and overlays cover the editor, so only
        /// multi-selection of inventory items is possible. Any held selection is cancelled so
        /// nothing can be placed meanwhile.
        /// </summary>
        private void SwitchToTransferMode()
        {
            inventoryPanelMode = InventoryPanelMode.Transfer;
            inventoryPanel.GenerateInventoryItems(true);
            modifyModeUIGrp.SetActive(false);
            transferModeUIGrp.SetActive(true);
            foreach (GameObject obj in blackscreenList)
            {
                obj.SetActive(true);
            }
            CancelSelect();
            inventoryPanel.SetToggleGrpEnable(false);
            selectingItemUUIDListOnTransferMode = new();
            CheckSelectionList();
            SetMouseSection(MouseSectionType.Transfermode);
        }

        /// <summary>
        /// The transfer button and its text colour follow whether the selection is empty. The two
        /// fixed colours mark the enabled and disabled states.
        /// </summary>
        private void CheckSelectionList()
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

        /// <summary>
        /// Moves every selected UUID to the other side. Warehouse items go to the active ship's
        /// location and cargo items go to this port's warehouse. Afterwards the selection is
        /// cleared and the checklist and inventory are refreshed.
        /// </summary>
        private void TransferSelection()
        {
            if (inventoryPanelMode == InventoryPanelMode.Modify)
            {
                return;
            }

            var tmpWarehouseLocation = new PlayerData.Inventory.ItemLocation()
            {
                LocationType = PlayerData.Inventory.LOCATION_TYPES.Warehouse,
                LocationId = PlayerManager.Inst.Airship.Location.LocationPoint.BaseId
            };
            var tmpShipLocation = new PlayerData.Inventory.ItemLocation()
            {
                LocationType = PlayerData.Inventory.LOCATION_TYPES.Ship,
                LocationId = PlayerManager.Inst.Profile.ActiveShip
            };

            if (currentInventoryLocation == PlayerData.Inventory.LOCATION_TYPES.Warehouse)
            {
                foreach (var uuid in selectingItemUUIDListOnTransferMode)
                {
                    PlayerManager.Inst.Inventory.MoveLocation(uuid, tmpShipLocation);
                }
            }
            else if (currentInventoryLocation == PlayerData.Inventory.LOCATION_TYPES.Ship)
            {
                foreach (var uuid in selectingItemUUIDListOnTransferMode)
                {
                    PlayerManager.Inst.Inventory.MoveLocation(uuid, tmpWarehouseLocation);
                }
            }
            selectingItemUUIDListOnTransferMode = new();
            checklistPanel.RecheckAllCondition();
            CheckSelectionList();
            ReloadInventoryIcon(true);

        }
        /// <summary>
        /// Returns the base editor's current part-type filter. It is nullable, so callers must
        /// handle null.
        /// </summary>
        public PartTypes? GetCurrenFilter()
        {
            return currentSelectPartType;
        }

        /// <summary>
        /// Used cargo slots. This is the fleet items minus installed parts, grouped by
        /// GetSortedItemsDataDict; the number of grouped entries is returned, not the raw item
        /// count, and the grouping output is ignored.
        /// </summary>
        private int GetCargoItemCount()
        {
            var allItems = GetAllFleetItemsData();
            foreach (var item in shipPart)
            {
                int uuid = item.UUID;
                if (allItems.ContainsKey(uuid))
                {
                    allItems.Remove(uuid);
                }
            }
            var dict = allItems.GetSortedItemsDataDict(out Dictionary<int, List<int>> placeholder,isDebug: false);
            return dict.Count;
        }

        /// <summary>
        /// Used warehouse slots, counted the same way: this port's warehouse items minus anything
        /// installed on the edited ship, grouped, then the entries counted.
        /// </summary>
        private int GetWarehouseCount()
        {
            int warehouseID = PlayerManager.Inst.Airship.Location.LocationPoint.BaseId;
            List<PlayerData.Inventory.ItemSaveData> itemInWarehouseList = PlayerManager.Inst.Inventory.GetItemInLocation(new PlayerData.Inventory.ItemLocation(PlayerData.Inventory.LOCATION_TYPES.Warehouse, warehouseID));

            Dictionary<int, string> itemInWarehouse = new Dictionary<int, string>();
            foreach (var item in itemInWarehouseList)
            {
                itemInWarehouse.Add(item.UUID, item.Id);
            }

            //Remove installed items
            foreach (var item in shipPart)
            {
                int uuid = item.UUID;
                if (itemInWarehouse.ContainsKey(uuid))
                {
                    itemInWarehouse.Remove(uuid);
                }
            }
            var dict = itemInWarehouse.GetSortedItemsDataDict(out Dictionary<int, List<int>> placeholder, isDebug: false);
            return dict.Count;
        }

        /// <summary>
        /// Removes every part from the editing ship and clears its grid cells. Officers in command
        /// parts are removed first. Afterwards it switches to the cargo tab, refreshes all stats
        /// panels and checklists, and marks the ship as changed.
        /// </summary>
        public void ResetShipToCargo()
        {
            var grids = shipGridPanel.UserGridsDataList;
            foreach (var grid in grids)
            {
                int x = grid.Dependency.x;
                int y = grid.Dependency.y;
                if (grid.Part != null)
                {
                    List<ShipGridButtonData> mGridList =
                        shipGridPanel.GetGridDataFromOrientation(x, y, grid.Part.SizeX, grid.Part.SizeY,
                            grid.Orientation);
                    if (grid.Part.PartType == PartTypes.Command)
                    {
                        var airship = currentPointer.GetShip();
                        CommandPart commandPart = (CommandPart)airship.PartSystem.Parts[x,y];

                        // Repeats until the command part holds no officers, so each
                        // OnRemoveOfficer call must take the officer out of that list. The slot
                        // index is the first active slot whose allowed type matches the officer.
                        while (commandPart.Officers.Count>0)
                        {
                            BaseOfficer officer = commandPart.Officers[0];
                            int officerSlotButtonIndex = officerSlotButtons.FindIndex(s=> s.gameObject.activeInHierarchy && s.AllowOfficerType == officer.OfficerType);

                            OnRemoveOfficer(officerSlotButtonIndex, commandPart, officer.UUID, false);

                        }
                    }


                    // After the base removal, every cell the part's footprint covered is reset to
                    // the empty state: origin (-1,-1), no part, UUID -1, and no icon, condition,
                    // quality or integrity.
                    RemovePartGrid(x, y);

                    foreach (var item in mGridList)
                    {
                        item.Dependency = new(-1, -1);
                        item.Part = null;
                        item.Orientation = grid.Orientation;
                        item.UUID = -1;
                        item.SetIconSprite(null);
                        item.SetItemConditionSprite(null);
                        item.SetItemQualitySprite(null);
                        item.SetCurrentIntegrity(0);
                        item.HighlightSelect(false, true);
                    }

                    // All grid layer textures are applied again so the cleared cells are drawn.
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
            IsChangePart = true;
            CancelSelect();
            CheckPartTypeRequiredAndUpdateToggle(true);
            UpdateFiringchain();
            checklistPanel.RecheckAllCondition();

        }

        /// <summary>
        /// Requires every checklist condition to pass. If merchant transactions are pending, the
        /// confirm popup is shown first; otherwise it goes straight to saving and opening the
        /// roster.
        /// </summary>
        public void OpenShipRosterPopup()
        {
            if (!checklistPanel.IsAllChecklistPassed())
            {
                return;
            }
            if (merchantTabInShipEditor.IsPlayerMakeTransaction())
            {
                confirmTransactionInShipyardPopup.OpenPopup(this);
            }
            else
            {
                OnConfirmTransactionInShipyardAndOpenRoster();
            }
        }
        public void OnRevertPress()
        {
            confirmRevertPopup.OpenPopup(this);
        }
        /// <summary>
        /// Saves the current ship, then opens the roster. A picked ship is accepted if it is not in
        /// transfer (TimeTransferred &lt;= 0) and is docked at this port; the flagship and both
        /// escorts are always accepted. An accepted pick becomes selectingShipId and the panel is
        /// rebuilt.
        /// </summary>
        public void OnConfirmTransactionInShipyardAndOpenRoster()
        {
            Save();
            shipRosterShipyardPopup.OpenPopup(selectingShipId, (int selectedIndex) =>
            {
                var tmpShipDetailData = PlayerManager.Inst.Airship.AllShipDetailData()[selectedIndex];
                bool isAvailableShip = ((tmpShipDetailData.TimeTransferred <= 0)
                                        && tmpShipDetailData.Location.LocationId == PlayerManager.Inst.Airship.Location.LocationPoint.BaseId);

                if (selectedIndex == PlayerManager.Inst.Profile.ActiveShip ||
                    selectedIndex == PlayerManager.Inst.Profile.FirstEscortShipIndex ||
                    selectedIndex == PlayerManager.Inst.Profile.SecondEscortShipIndex)
                {
                    isAvailableShip = true;
                }

                if (isAvailableShip)
                {
                    selectingShipId = selectedIndex;
                    ReloadPanel();
                }

            },
               true);
        }

        /// <summary>
        /// Needs an existing editing ship and every checklist condition passing before the
        /// test-drive transition starts.
        /// </summary>
        public void TestDrive()
        {
            if (currentAirship == null)
            {
                return;
            }
            if (!checklistPanel.IsAllChecklistPassed())
            {
                return;
            }
            SceneController.Inst.StartCoroutine(TransitionToTestDrive());
        }

        /// <summary>
        /// Shows the loading screen and loads the simulator scene as an overlay, waiting one
        /// real-time second so the timescale has no effect. It then hides the editor, hands the
        /// editing ship to player control and resets it, and removes the loading screen one frame
        /// after the port sets up the test drive.
        /// </summary>
        IEnumerator TransitionToTestDrive()
        {
            SceneController.Inst.ShowLoadingScreen();
            SceneController.Inst.LoadSceneOverlay("DriveSimulator");
            yield return new WaitForSecondsRealtime(1.0f);
            InputSystemManager.Inst.SetInternalShipyardControl(false);
            SetCanvasRender(false);
            GlobalTooltipPanel.inst.HideTooltip();
            currentAirship.controlMode = AirshipControlMode.Player;
            currentAirship.ShipAnimation.SetActiveInActiveValueOverDuration(1.0f, 0.0f);
            currentAirship.ResetAirShip();
            var portController = SceneController.Inst.GetGameController<PortController>();
            if (portController != null)
            {
                PersistencePanel.Inst.InitPlayerAirshipData(PlayerManager.Inst.Airship.CurrentShipData());
                portController.SetupSceneToTestDrive();
            }

            yield return null;
            SceneController.Inst.RemoveLoadingScreen();
        }


        /// <summary>
        /// Works out cargo capacity for flagship, first escort and second escort, and returns their
        /// sum. The edited ship uses the live editing instance, so unsaved parts count. Every other
        /// ship uses saved data: frame base cargo plus the CargoSpace of each Storage and
        /// Protection part. For example, frame 10 with two storage parts of 4 and one protection
        /// part of 1 gives 19. Escort slots with index -1 contribute 0.
        /// </summary>
        private int GetCargoTotalSlot()
        {
            tmpFlagshipOrSelectionShipTotalSlot = 0;
            tmpFirstEscortTotalSlot = 0;
            tmpSecondEscortTotalSlot = 0;
            if (selectingShipId == PlayerManager.Inst.Profile.ActiveShip)
            {
                tmpFlagshipOrSelectionShipTotalSlot = currentAirship.PerformanceSystem.GetTotalCargoSpace();
                if (PlayerManager.Inst.Profile.FirstEscortShipIndex != -1)
                {
                    List<PartSaveData> shippart = PlayerManager.Inst.Airship.GetShipPart(PlayerManager.Inst.Profile.FirstEscortShipIndex);
                    int cargospace = AirframesManager.Inst.GetCargoByID(PlayerManager.Inst.Airship.AllShipsData()[PlayerManager.Inst.Profile.FirstEscortShipIndex].FrameId);
                    foreach (var part in shippart)
                    {
                        var tmpPart = PartManager.Inst.GetPartData(part.Type, part.PartID);
                        if (part.Type == PartTypes.Storage)
                        {
                            cargospace += ((StoragePartData)tmpPart).CargoSpace;
                        }
                        else if (part.Type == PartTypes.Protection)
                        {
                            cargospace += ((ProtectionPartData)tmpPart).CargoSpace;
                        }
                    }
                    tmpFirstEscortTotalSlot = cargospace;
                }
                if (PlayerManager.Inst.Profile.SecondEscortShipIndex != -1)
                {
                    List<PartSaveData> shippart = PlayerManager.Inst.Airship.GetShipPart(PlayerManager.Inst.Profile.SecondEscortShipIndex);
                    int cargospace = AirframesManager.Inst.GetCargoByID(PlayerManager.Inst.Airship.AllShipsData()[PlayerManager.Inst.Profile.SecondEscortShipIndex].FrameId);
                    foreach (var part in shippart)
                    {
                        var tmpPart = PartManager.Inst.GetPartData(part.Type, part.PartID);
                        if (part.Type == PartTypes.Storage)
                        {
                            cargospace += ((StoragePartData)tmpPart).CargoSpace;
                        }
                        else if (part.Type == PartTypes.Protection)
                        {
                            cargospace += ((ProtectionPartData)tmpPart).CargoSpace;
                        }
                    }
                    tmpSecondEscortTotalSlot = cargospace;
                }
            }
            else if (selectingShipId == PlayerManager.Inst.Profile.FirstEscortShipIndex)
            {
                List<PartSaveData> shippart = PlayerManager.Inst.Airship.GetShipPart(PlayerManager.Inst.Profile.ActiveShip);
                int cargospace = AirframesManager.Inst.GetCargoByID(PlayerManager.Inst.Airship.AllShipsData()[PlayerManager.Inst.Profile.ActiveShip].FrameId);
                foreach (var part in shippart)
                {
                    var tmpPart = PartManager.Inst.GetPartData(part.Type, part.PartID);
                    if (part.Type == PartTypes.Storage)
                    {
                        cargospace += ((StoragePartData)tmpPart).CargoSpace;
                    }
                    else if (part.Type == PartTypes.Protection)
                    {
                        cargospace += ((ProtectionPartData)tmpPart).CargoSpace;
                    }
                }
                tmpFlagshipOrSelectionShipTotalSlot = cargospace;
                tmpFirstEscortTotalSlot = currentAirship.PerformanceSystem.GetTotalCargoSpace();
                if (PlayerManager.Inst.Profile.SecondEscortShipIndex != -1)
                {
                    List<PartSaveData> escortShipPart = PlayerManager.Inst.Airship.GetShipPart(PlayerManager.Inst.Profile.SecondEscortShipIndex);
                    cargospace = AirframesManager.Inst.GetCargoByID(PlayerManager.Inst.Airship.AllShipsData()[PlayerManager.Inst.Profile.SecondEscortShipIndex].FrameId);
                    foreach (var part in escortShipPart)
                    {
                        var tmpPart = PartManager.Inst.GetPartData(part.Type, part.PartID);
                        if (part.Type == PartTypes.Storage)
                        {
                            cargospace += ((StoragePartData)tmpPart).CargoSpace;
                        }
                        else if (part.Type == PartTypes.Protection)
                        {
                            cargospace += ((ProtectionPartData)tmpPart).CargoSpace;
                        }
                    }
                    tmpSecondEscortTotalSlot = cargospace;
                }
            }
            else if (selectingShipId == PlayerManager.Inst.Profile.SecondEscortShipIndex)
            {
                List<PartSaveData> shippart = PlayerManager.Inst.Airship.GetShipPart(PlayerManager.Inst.Profile.ActiveShip);
                int cargospace = AirframesManager.Inst.GetCargoByID(PlayerManager.Inst.Airship.AllShipsData()[PlayerManager.Inst.Profile.ActiveShip].FrameId);
                foreach (var part in shippart)
                {
                    var tmpPart = PartManager.Inst.GetPartData(part.Type, part.PartID);
                    if (part.Type == PartTypes.Storage)
                    {
                        cargospace += ((StoragePartData)tmpPart).CargoSpace;
                    }
                    else if (part.Type == PartTypes.Protection)
                    {
                        cargospace += ((ProtectionPartData)tmpPart).CargoSpace;
                    }
                }
                tmpFlagshipOrSelectionShipTotalSlot = cargospace;
                if (PlayerManager.Inst.Profile.FirstEscortShipIndex != -1)
                {
                    List<PartSaveData> escortShipPart = PlayerManager.Inst.Airship.GetShipPart(PlayerManager.Inst.Profile.FirstEscortShipIndex);
                    cargospace = AirframesManager.Inst.GetCargoByID(PlayerManager.Inst.Airship.AllShipsData()[PlayerManager.Inst.Profile.FirstEscortShipIndex].FrameId);
                    foreach (var part in escortShipPart)
                    {
                        var tmpPart = PartManager.Inst.GetPartData(part.Type, part.PartID);
                        if (part.Type == PartTypes.Storage)
                        {
                            cargospace += ((StoragePartData)tmpPart).CargoSpace;
                        }
                        else if (part.Type == PartTypes.Protection)
                        {
                            cargospace += ((ProtectionPartData)tmpPart).CargoSpace;
                        }
                    }
                    tmpFirstEscortTotalSlot = cargospace;
                }
                tmpSecondEscortTotalSlot = currentAirship.PerformanceSystem.GetTotalCargoSpace();
            }
            else
            {
                List<PartSaveData> shippart = PlayerManager.Inst.Airship.GetShipPart(PlayerManager.Inst.Profile.ActiveShip);
                int cargospace = AirframesManager.Inst.GetCargoByID(PlayerManager.Inst.Airship.AllShipsData()[PlayerManager.Inst.Profile.ActiveShip].FrameId);
                foreach (var part in shippart)
                {
                    var tmpPart = PartManager.Inst.GetPartData(part.Type, part.PartID);
                    if (part.Type == PartTypes.Storage)
                    {
                        cargospace += ((StoragePartData)tmpPart).CargoSpace;
                    }
                    else if (part.Type == PartTypes.Protection)
                    {
                        cargospace += ((ProtectionPartData)tmpPart).CargoSpace;
                    }
                }
                tmpFlagshipOrSelectionShipTotalSlot = cargospace;
                if (PlayerManager.Inst.Profile.FirstEscortShipIndex != -1)
                {
                    List<PartSaveData> escortShipPart = PlayerManager.Inst.Airship.GetShipPart(PlayerManager.Inst.Profile.FirstEscortShipIndex);
                    cargospace = AirframesManager.Inst.GetCargoByID(PlayerManager.Inst.Airship.AllShipsData()[PlayerManager.Inst.Profile.FirstEscortShipIndex].FrameId);
                    foreach (var part in escortShipPart)
                    {
                        var tmpPart = PartManager.Inst.GetPartData(part.Type, part.PartID);
                        if (part.Type == PartTypes.Storage)
                        {
                            cargospace += ((StoragePartData)tmpPart).CargoSpace;
                        }
                        else if (part.Type == PartTypes.Protection)
                        {
                            cargospace += ((ProtectionPartData)tmpPart).CargoSpace;
                        }
                    }
                    tmpFirstEscortTotalSlot = cargospace;
                }
                if (PlayerManager.Inst.Profile.SecondEscortShipIndex != -1)
                {
                    List<PartSaveData> escortShipPart = PlayerManager.Inst.Airship.GetShipPart(PlayerManager.Inst.Profile.SecondEscortShipIndex);
                    cargospace = AirframesManager.Inst.GetCargoByID(PlayerManager.Inst.Airship.AllShipsData()[PlayerManager.Inst.Profile.SecondEscortShipIndex].FrameId);
                    foreach (var part in escortShipPart)
                    {
                        var tmpPart = PartManager.Inst.GetPartData(part.Type, part.PartID);
                        if (part.Type == PartTypes.Storage)
                        {
                            cargospace += ((StoragePartData)tmpPart).CargoSpace;
                        }
                        else if (part.Type == PartTypes.Protection)
                        {
                            cargospace += ((ProtectionPartData)tmpPart).CargoSpace;
                        }
                    }
                    tmpSecondEscortTotalSlot = cargospace;
                }
            }

            return tmpFlagshipOrSelectionShipTotalSlot + tmpFirstEscortTotalSlot + tmpSecondEscortTotalSlot;
        }
        protected override void UpdatePlacePartData(string partId, int x, int y)
        {

            if (IsAdmin && selectingItemUUID == -1)
            {
                selectingItemUUID = PlayerManager.Inst.Inventory.Add(partId, PlayerData.Inventory.LOCATION_TYPES.Ship, selectingShipId, null, ItemCondition.Regula, ItemQuality.I);
            }
            else
            {

                if (selectingItemUUID == -1)
                {
                    merchantTabInShipEditor.BuyItem(tmpMerchantOfferData, tmpPrice, selectingShipId, x, y);
                }
                else
                {
                    if (currentInventoryLocation == PlayerData.Inventory.LOCATION_TYPES.Warehouse)
                    {
                        var location = new PlayerData.Inventory.ItemLocation()
                        {
                            LocationType = PlayerData.Inventory.LOCATION_TYPES.Ship,
                            LocationId = selectingShipId
                        };

                        PlayerManager.Inst.Inventory.MoveLocation(selectingItemUUID, location);
                    }
                }
            }
        }
        /// <summary>
        /// After a placement, tries to keep a part of the same kind in hand. Admin keeps the same
        /// part with UUID -1. Otherwise it tries the same merchant offer if still available, then
        /// the next inventory button with the same part ID, and cancels the selection if neither
        /// exists.
        /// </summary>
        protected override void GetSamePartFromInventory(string lastPartId,OrientationTypes orientationTypes)
        {
            if (isAdmin)
            {
                selectingItemUUID = -1;
                ReloadInventoryIcon(false);
            }
            else
            {
                OrientationTypes tmpOrientationTypes = orientationTypes;

                // The inventory is reloaded first, so the just-placed item is gone before looking
                // for the next one.
                ReloadInventoryIcon(true);



                if (merchantTabInShipEditor.IsMerchantOfferAvailable(tmpMerchantOfferData, tmpPrice))
                {
                    SetGridModeCycle(ShipGridDisplayModes.ShipParts);
                    GameData.Item.ItemData itemData = GameItemManager.Inst.GetItemData(tmpMerchantOfferData.RefID);
                    selectingPart = PartManager.Inst.GetPartData(tmpMerchantOfferData.RefID);
                    selectingOfficer = null;
                    SetSelectingImage(IconSpriteManager.Inst.GetPartGrid(selectingPart.PartType, itemData.Sprite), selectingPart.SizeX, selectingPart.SizeY,tmpOrientationTypes);
                    if (selectingPart.PartType == PartTypes.Weapon)
                    {
                        SetMouseSection(MouseSectionType.Select_Weapon);
                    }
                    else
                    {
                        SetMouseSection(MouseSectionType.Select_Shippart);
                    }
                    SetSelectingArrow(selectingPart.PartType);
                    selectingItemUUID = -1;
                    shipGridPanel.DisplayGridsPlaceableColorFromSelectedPartType(selectingPart.PartType);
                    statusPanel.PreviewStatsChange(selectingPart, true);
                }
                else
                {
                    var itemButton = inventoryPanel.CheckIsNextPartAvailable(lastPartId);
                    if (itemButton != null)
                    {

                        selectingPart = PartManager.Inst.GetPartData(itemButton.ItemId);
                        selectingOfficer = null;
                        string partSpriteName = GameItemManager.Inst.GetSpriteByID(itemButton.ItemId);
                        SetSelectingImage(IconSpriteManager.Inst.GetPartGrid(selectingPart.PartType, partSpriteName), selectingPart.SizeX, selectingPart.SizeY,tmpOrientationTypes);
                        if (selectingPart.PartType == PartTypes.Weapon)
                        {
                            SetMouseSection(MouseSectionType.Select_Weapon);
                        }
                        else
                        {
                            SetMouseSection(MouseSectionType.Select_Shippart);
                        }
                        SetSelectingArrow(selectingPart.PartType);
                        selectingItemUUID = itemButton.UUID;
                        shipGridPanel.DisplayGridsPlaceableColorFromSelectedPartType(selectingPart.PartType);
                        statusPanel.PreviewStatsChange(selectingPart, true);
                    }
                    else
                    {
                        CancelSelect();
                    }
                }

            }
        }

        /// <summary>
        /// A real item goes back to the location of the current tab: the port warehouse, or the
        /// active ship's cargo. A -1 placeholder cancels the merchant offer at that grid position
        /// instead.
        /// </summary>
        protected override void UpdateDeletePartData(ShipGridButtonData originGrid)
        {
            if (originGrid.UUID != -1)
            {
                if (currentInventoryLocation == PlayerData.Inventory.LOCATION_TYPES.Warehouse)
                {
                    var location = new PlayerData.Inventory.ItemLocation()
                    {
                        LocationType = PlayerData.Inventory.LOCATION_TYPES.Warehouse,
                        LocationId = PlayerManager.Inst.Airship.Location.LocationPoint.BaseId
                    };

                    PlayerManager.Inst.Inventory.MoveLocation(originGrid.UUID, location);
                }
                else if (currentInventoryLocation == PlayerData.Inventory.LOCATION_TYPES.Ship)
                {
                    var location = new PlayerData.Inventory.ItemLocation()
                    {
                        LocationType = PlayerData.Inventory.LOCATION_TYPES.Ship,
                        LocationId = PlayerManager.Inst.Profile.ActiveShip
                    };

                    PlayerManager.Inst.Inventory.MoveLocation(originGrid.UUID, location);
                }
            }
            else
            {
                merchantTabInShipEditor.RejectOffer(originGrid.Pos.x, originGrid.Pos.y);
            }
        }

        protected override OfficerSaveData GetOfficerSaveDataByOfficer(BaseOfficer officer)
        {
            return PlayerManager.Inst.Officers.GetOfficerSaveByUUID(officer.UUID);
        }

        /// <summary>
        /// Changing the part filter also reloads the merchant tab, so offers follow the same
        /// filter.
        /// </summary>
        protected override void OnSwitchAllPart()
        {
            base.OnSwitchAllPart();
            merchantTabInShipEditor.ReloadMerchantTab();
        }

        protected override void OnSwitchPartType(PartTypes type)
        {
            base.OnSwitchPartType(type);
            merchantTabInShipEditor.ReloadMerchantTab();
        }

        /// <summary>
        /// Only accepted in modify mode. The offer and price are stored for UpdatePlacePartData's
        /// BuyItem call, and UUID -1 marks the held part as a purchase rather than an owned item.
        /// </summary>
        public void OnSelectMerchantPart(MerchantOfferInShipyardData merchantOfferData,int price)
        {
            if (inventoryPanelMode == InventoryPanelMode.Modify)
            {
                tmpMerchantOfferData = merchantOfferData;
                tmpPrice = price;
                SetGridModeCycle(ShipGridDisplayModes.ShipParts);
                GameData.Item.ItemData itemData = GameItemManager.Inst.GetItemData(merchantOfferData.RefID);
                selectingPart = PartManager.Inst.GetPartData(merchantOfferData.RefID);
                selectingOfficer = null;
                SetSelectingImage(IconSpriteManager.Inst.GetPartGrid(selectingPart.PartType, itemData.Sprite), selectingPart.SizeX, selectingPart.SizeY);
                if (selectingPart.PartType == PartTypes.Weapon)
                {
                    SetMouseSection(MouseSectionType.Select_Weapon);
                }
                else
                {
                    SetMouseSection(MouseSectionType.Select_Shippart);
                }

                SetSelectingArrow(selectingPart.PartType);
                selectingItemUUID = -1;
                shipGridPanel.DisplayGridsPlaceableColorFromSelectedPartType(selectingPart.PartType);
                statusPanel.PreviewStatsChange(selectingPart, true);
                AkSoundEngine.PostEvent("Play_Shipyard_Pick", CameraManager.Inst.MainCamera.gameObject);
            }
        }

    }
}
