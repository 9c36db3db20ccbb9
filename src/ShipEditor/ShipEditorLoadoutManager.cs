/*
 * Runs the loadout-editing shipyard screen. At start it builds an editable airship from the
 * player's current loadout, or from an empty part list when no loadout is selected, and connects
 * the grid, inventory, stat and checklist panels to it. The inventory only offers PVP-whitelisted
 * parts. Every place, delete or edit goes through overrides that recheck four checklist conditions
 * and recompute the ship cost from summed median prices. Saving writes the part list and ship
 * fields into the loadout store, but only when every checklist condition passes. Closing, with or
 * without saving, unloads the active scene asynchronously and reopens loadout management, while
 * test drive loads an overlay scene and hands the airship to player control.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using GameData.Officers;
using System;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using GameData.Item;
using GameData.ShipParts;
using PluggableAI;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using UnityEngine.Events;
using UnityEngine.Rendering.Universal;
using Unity.Mathematics;

namespace ShipEditor
{
    /// <summary>
    /// Specialises the shared ship editor for loadouts: officers always start empty, inventory
    /// items are not consumed, and edits are written to the player's loadout data instead of a real
    /// hangar ship.
    /// </summary>
    public class ShipEditorLoadoutManager : BaseShipEditorManager
    {
        [SerializeField][Header("Loadout")]
        UnityEngine.UI.Button removeAllButton;
        [SerializeField]
        UnityEngine.UI.Button saveButton;
        [SerializeField]
        UnityEngine.UI.Button testDriveButton;
        [SerializeField]
        UnityEngine.UI.Button finishedButton;
        [SerializeField]
        GameObject confirmationPanel;

        [SerializeField]
        TextMeshProUGUI shipCostText;
        [SerializeField]
        Button loadoutBackButton;

        [SerializeField][Header("ChecklistPanel")]
        ChecklistPanel checklistPanel;

        [SerializeField][Header("ShipBuilder")]
        Sprite cargoBGSprite;

        [SerializeField]
        [Header("Inventory Mode Section")]
        private GameObject modifyModeUIGrp;
        [SerializeField]
        private GameObject transferModeUIGrp;
        [SerializeField]
        private Button switchToTransferButton;
        [SerializeField]
        private Button switchToModifyButton;
        [SerializeField]
        private Button transferItemButton;
        [SerializeField]
        private TextMeshProUGUI transferItemButtonText;
        [SerializeField]
        private List<GameObject> blackscreenList;

        [SerializeField][Header("Ship Roster Popup")]
        private ShipRosterShipyardPopup shipRosterShipyardPopup;

        [SerializeField][Header("Confirm Revert Popup")]
        private ConfirmRevertPopup confirmRevertPopup;

        [SerializeField][Header("Confirmation Button")]
        Button confirmationYesButton;
        [SerializeField]
        Button confirmationNoButton;

        /// <summary>
        /// Backing field for IsAdmin. The setter also enables the grid-type toggles when true, and
        /// disables and unchecks them when false.
        /// </summary>
        bool isAdmin;
        public bool IsAdmin
        {
            get => isAdmin;
            set
            {
                isAdmin = value;
                SetActiveGridTypeGrp(value);
            }
        }

        #region old SelectionManager
        /// <summary>
        /// Only stores the flag. OnUserGridClick sets it to true before forwarding a click to
        /// OnClickEditPart, and InitShipBuilder resets it to false.
        /// </summary>
        public override bool IsChangePart
        {
            get => isChangePart;
            set
            {
                isChangePart = value; 
            }
        }

        /// <summary>
        /// UUIDs chosen while in transfer mode. CheckSelectionList enables the transfer button only
        /// when this list is non-empty. It is recreated empty by both OnSwitchLocation_ToCargo and
        /// SwitchToModifyMode.
        /// </summary>
        protected List<int> selectingItemUUIDListOnTransferMode;
        #endregion

        protected override void Awake()
        {
            base.Awake();
            // Assigned through the property rather than the field so the grid-type toggles also
            // start non-interactable and unchecked.
            IsAdmin = false;
        }

        protected override void Start()
        {
            base.Start();
            // The matching unsubscribe is in OnDestroy; without it the handler would keep a
            // reference to this destroyed component.
            GlobalUiVisibilityManager.inst.OnGlobalUiVisibilityChanged += OnGlobalUiVisilibityChanged;
            StartShipyard();
        }

        protected override void AddUIListener()
        {
            base.AddUIListener();
            removeAllButton.onClick.AddListener(() =>
            {
                RemoveAllPartFromShip();
            });
            saveButton.onClick.AddListener(() =>
            {
                OnSave();
            });
            testDriveButton.onClick.AddListener(() =>
            {
                TestDrive();
            });
            finishedButton.onClick.AddListener(() =>
            {
                OnCloseShipyard();
            });
            confirmationYesButton.onClick.AddListener(() =>
            {
                OnCloseShipyard();
            });
            confirmationNoButton.onClick.AddListener(() =>
            {
                OnClickConfirmation(false);
            });
            loadoutBackButton.onClick.AddListener(() =>
            {
                OnBackToLoadout();
            });

            // Plain assignment replaces whatever onClose handler was set before. UnloadShipyard
            // removes this one with -= when leaving.
            InputSystemManager.Inst.onClose = OnBackToLoadout;
            adminToggleButton.onValueChanged.AddListener((b) =>
            {
                IsAdmin = b;
            });
        }

        void StartShipyard()
        {
            // Start With ShipData From Player Loadout
            currentPointer = PlayerManager.Inst.Airship.GetPlayerShipPointer();
            // The part list comes from the loadout's selected index below, while the frame,
            // colours and name come from this ShipData.
            currentShipData = new ShipData(PlayerManager.Inst.Loadout.CurrentLoadoutData);
            currentShipDetailData = PlayerManager.Inst.Loadout.CurrentLoadoutDetailData;

            currentAirship = AirshipManager.Inst.InstantiateAirship(currentShipData, default, "");
            currentAirship.tag = "WhiteFaction";

            currentAirship.controlMode = AirshipControlMode.ShipEditor;

            currentPointer.SetShip(currentAirship);

            // An index of -1 means no stored loadout is selected. selectingShipId then stays -1,
            // which makes Save create a new loadout instead of overwriting one.
            if (PlayerManager.Inst.Loadout.CurrentSelectedIndex != -1)
            {
                selectingShipId = PlayerManager.Inst.Loadout.CurrentSelectedIndex;
                shipPart = PlayerManager.Inst.Loadout.GetPartSaveDataList(PlayerManager.Inst.Loadout.CurrentSelectedIndex);
                shipOfficers = new List<OfficerSaveData>();

                // Both branches pass an empty officer list, so a loadout ship never carries
                // officers into the editor.
                currentAirship.Init(currentShipData.FrameId, shipPart, shipOfficers);
            }
            else
            {
                selectingShipId = -1;
                shipPart = new List<PartSaveData>();
                shipOfficers = new List<OfficerSaveData>();

                currentAirship.Init(currentShipData.FrameId, shipPart, shipOfficers);
            }

            currentAirship.SetColliderLayer(LayerMask.NameToLayer("WhiteAirShip"));
            currentAirship.ShipName = currentShipData.ShipName;
            // Parts are repaired before UpdateAllPart and UpdateResource so the stat panels show
            // full-condition values rather than damaged ones.
            currentAirship.PartSystem.RepairAllParts();

            currentAirship.PartSystem.UpdateAllPart();
            currentAirship.ResourceSystem.UpdateResource();

            statusPanel.SetupAirshipPointer(currentPointer);
            statusPanel.SetupTotalPerformanceGUI();
            shipStatSubPanel.SetupAirshipPointer(currentPointer);
            shipStatSubPanel.UpdateText();
            shipDetailPanel.SetupAirshipData(currentShipData);
            // The detail panel receives a fresh ShipDetailData, not currentShipDetailData, which
            // is kept only for firing-chain preset bookkeeping.
            shipDetailPanel.SetupShipDetailData(new ShipDetailData());
            shipDetailPanel.UpdateText();

            shipRendererSprite.SetupShip(currentShipData, shipPart, shipOfficers);

            colorPicker.Color1 = currentShipData.ShipColor1;
            colorPicker.Color2 = currentShipData.ShipColor2;
            // Cached so PlayInstallingPartSound can choose the metal or wood variant for
            // protection parts.
            shipImpactType = currentPointer.GetShip().AirshipEffect.GetImpactType();

            shipRendererSprite.SetupAirframe(currentAirship.FrameId, colorPicker.Color1, colorPicker.Color2);
            InitShipBuilder();

            shipNameInput.text = LocalizationManager.Inst.GetLocalizedValue(currentPointer.GetShip().ShipName);

            shipyardNotification.TriggerNotifyChild();

            shipGridPanel.GetComponent<UiTransitionComponent>().PlayTransitionIn();
            UpdateFiringchain();
            // SwitchToModifyMode turns modifyModeUIGrp on, and the lines that follow hide it again
            // together with every transfer control. What remains is the Modify mode state with a
            // cleared selection, but none of the mode-switching UI.
            SwitchToModifyMode();
            playerFlagshipTextObj.SetActive(false);
            switchToModifyButton.gameObject.SetActive(false);
            switchToTransferButton.gameObject.SetActive(false);
            transferItemButton.gameObject.SetActive(false);
            modifyModeUIGrp.SetActive(false);
            transferModeUIGrp.SetActive(false);
            officerToggle.gameObject.SetActive(false);
            officerSlotsPanel.gameObject.SetActive(false);
            CreateCheckLists();
            // Runs after the grid panel finishes. The checklist and the part-type toggles are
            // refreshed then, because both read the grid.
            shipGridPanel.SetOnFinishedCallback(() =>
            {
                checklistPanel.RecheckAllCondition();
                CheckPartTypeRequiredAndUpdateToggle();
            });

            InitCacheToggleDict();

            // Also sets the cargo background, clears the transfer selection and loads the
            // inventory icons.
            OnSwitchLocation_ToCargo();

            // Must run after shipPart is assigned above, since the cost is summed from that list.
            UpdateShipCost();
        }

        private void CreateCheckLists()
        {
            // Adds four conditions, each with a check and a handler that shows the same localized
            // text in red for 3 seconds. Save, TestDrive and the confirmation panel all require
            // every condition to pass.
            checklistPanel.AddCheckList(
                LocalizationManager.Inst.GetLocalizedValue("hangar_checklist_needfillupgrid"),
                () =>
                {
                    // Walks the 2D grid from its lower to upper bound in each dimension. Null
                    // cells and GridTypes.None cells are skipped, and any other cell without a
                    // Part fails the check at once. A grid with no usable cells passes.
                    var userGrids = shipGridPanel.UserGridsData;
                    int upperBoundHeight = userGrids.GetUpperBound(0);
                    int upperBoundWidth = userGrids.GetUpperBound(1);
                    for (int i = userGrids.GetLowerBound(0); i <= upperBoundHeight; ++i)
                    {
                        for (int j = userGrids.GetLowerBound(1); j <= upperBoundWidth; ++j)
                        {
                            var data = userGrids[i, j];
                            if (data != null)
                            {
                                if (data.GridType == GridTypes.None)
                                    continue;

                                // If the grid slot doesnt have part it means the checklist is not complete
                                if (data.Part == null)
                                    return false;
                            }
                        }
                    }
                    return true;
                },
                () =>
                { 
                    warningPanel.ShowText(LocalizationManager.Inst.GetLocalizedValue("hangar_checklist_needfillupgrid"), Color.red, 3.0f);
                });
            checklistPanel.AddCheckList(
                LocalizationManager.Inst.GetLocalizedValue("hangar_checklist_needinstallcommandpart"),
                () =>
                {
                    if (!currentPointer.GetShip().PerformanceSystem.IsCommandAvailability())
                        return false;
                    return true;
                },
                () =>
                {
                    warningPanel.ShowText(LocalizationManager.Inst.GetLocalizedValue("hangar_checklist_needinstallcommandpart"), Color.red, 3.0f);
                });
            checklistPanel.AddCheckList(
                LocalizationManager.Inst.GetLocalizedValue("hangar_checklist_needachievepowersurplus"),
                () => {
                    if (!currentPointer.GetShip().PerformanceSystem.IsPowerPlantAvailability())
                        return false;
                    return true;
                }, 
                () =>
                {
                    warningPanel.ShowText(LocalizationManager.Inst.GetLocalizedValue("hangar_checklist_needachievepowersurplus"), Color.red, 3.0f);
                });
            checklistPanel.AddCheckList(
                LocalizationManager.Inst.GetLocalizedValue("hangar_checklist_needshipspeed"),
                () =>
                {
                    // The converted max forward speed must reach 10. For example, 9.9 fails and
                    // exactly 10 passes.
                    if (ShipDetailPanel.ConvertMPStokmh(currentPointer.GetShip().PerformanceSystem.GetMaxForwardSpeed()) < 10)
                        return false;
                    return true;
                },
                () =>
                {
                    warningPanel.ShowText(LocalizationManager.Inst.GetLocalizedValue("hangar_checklist_needshipspeed"), Color.red, 3.0f);
                });
        }

        private void OnGlobalUiVisilibityChanged(bool newVisibility)
        {
            // Only the Canvas on this object is toggled. The GameObject stays active, so this
            // component keeps receiving Update, which returns early when mainCanvas is disabled.
            GetComponent<Canvas>().enabled = newVisibility;
        }

        void UpdateShipCost()
        {
            // Adds each part's MedianPrice, so duplicate part IDs are counted once per entry and
            // an empty list gives 0. For example, prices 1200 and 800 give 2000, shown with the
            // "N0" group separators of the current culture.
            int cost = 0;
            foreach (var data in shipPart)
            {
                int individualCost = GameItemManager.Inst.GetItemData(data.PartID).MedianPrice;
                cost += individualCost;
            }

            shipCostText.text = cost.ToString("N0");
            // Stored on currentShipData so Save can copy it into the loadout's ShipCost.
            currentShipData.ShipCost = cost;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            GlobalUiVisibilityManager.inst.OnGlobalUiVisibilityChanged -= OnGlobalUiVisilibityChanged;
        }

        protected override void Update()
        {
            // With the canvas hidden, base.Update and the admin-toggle sync below are both
            // skipped.
            if (!mainCanvas.enabled)
                return;

            base.Update();

            // Acts only when the button's visibility differs from the debug flag. When the flag
            // turns off while admin mode is on, admin mode ends and the inventory icons reload so
            // admin-only entries disappear.
            if (adminToggleButton.gameObject.activeSelf != DebugConsoleManager.Inst.ShipPartsPalette) {
                adminToggleButton.gameObject.SetActive(DebugConsoleManager.Inst.ShipPartsPalette);
                if (!DebugConsoleManager.Inst.ShipPartsPalette && IsAdmin) {
                    IsAdmin = false;
                    ReloadInventoryIcon();
                }
            }
        }

        void InitShipBuilder()
        {
            blocker.SetActive(false);
            Airship ship = currentPointer.GetShip();

            // First, Repair everything so airship parts will be in pristine condition for stats viewing
            ship.PartSystem.RepairAllParts();

            shipGridPanel.SetupAirshipPointer(currentPointer);
            // Upgrade mode is set before the grid is generated and filled, so cells are built in
            // the mode that allows editing.
            SetGridModeCycle((int)EditGridMode.Upgrade);
            shipGridPanel.GenerateGrid(ship.GetShipWidth(), ship.GetShipLength());
            shipGridPanel.SetupPartList(shipPart);
            shipGridPanel.SetupButtonsGridListener(OnUserGridClick, OnUserGridEnter, OnUserGridExit);

            GenerateOfficerSlot();

            // Turning the toggle off and then on makes its onValueChanged fire even when it was
            // already on, so the default tab's contents are reloaded.
            defaultPartTab.isOn = false;
            defaultPartTab.isOn = true;

            selectingPart = null;
            selectingOfficer = null;
            // -1 is the marker for "no inventory item selected" throughout this class.
            selectingItemUUID = -1;
            IsChangePart = false;
        }

        protected override Dictionary<int, string> GetPartTypeItems(PartTypes type)
        {
            // Keys run 0, 1, 2 and so on over the whitelisted parts only. A type missing from the
            // switch, such as Utility, leaves idList empty and returns an empty dictionary.
            Dictionary<int, string> mDic = new Dictionary<int, string>();
            int mDicIndex = 0;

            List<string> idList = new List<string>();
            switch (type)
            {
                case PartTypes.Weapon:
                    idList = PartManager.Inst.GetAllPartId(PartTypes.Weapon);
                    break;
                case PartTypes.PowerPlant:
                    idList = PartManager.Inst.GetAllPartId(PartTypes.PowerPlant);
                    break;
                case PartTypes.Command:
                    idList = PartManager.Inst.GetAllPartId(PartTypes.Command);
                    break;
                case PartTypes.Engine:
                    idList = PartManager.Inst.GetAllPartId(PartTypes.Engine);
                    break;
                case PartTypes.Protection:
                    idList = PartManager.Inst.GetAllPartId(PartTypes.Protection);
                    break;
                case PartTypes.Storage:
                    idList = PartManager.Inst.GetAllPartId(PartTypes.Storage);
                    break;
                case PartTypes.RiderBay:
                    idList = PartManager.Inst.GetAllPartId(PartTypes.RiderBay);
                    break;
            }
            foreach (var element in idList)
            {
                var data = PartManager.Inst.GetPartData(element);
                // Entries with no part data, or not on the PVP whitelist, are skipped without
                // using up a key.
                if (data != null && data.IsPVPWhitelist)
                {
                    mDic.Add(mDicIndex, element);
                    mDicIndex++;
                }
            }

            return mDic;
        }

        protected override Dictionary<int, string> GetAllPartItems()
        {
            Dictionary<int, string> mDic = new Dictionary<int, string>();
            int mDicIndex = 0;

            // Goes through every PartTypes value except Utility, continuing the key count across
            // types. For example, two whitelisted weapons and then one engine become keys 0, 1 and
            // 2 in enum order.
            foreach (PartTypes type in Enum.GetValues(typeof(PartTypes)))
            {
                if (type == PartTypes.Utility)
                    continue;
                List<string> allPartInCurrentPartTypes = PartManager.Inst.GetAllPartId(type);
                foreach (var element in allPartInCurrentPartTypes)
                {
                    if (PartManager.Inst.GetPartData(element).IsPVPWhitelist)
                    {
                        mDic.Add(mDicIndex, element);
                        mDicIndex++;
                    }
                }
            }

            return mDic;
        }

        protected override void SetupInventoryItemData(Dictionary<int, string> mDic)
        {
            inventoryPanel.SetItemsData(mDic, 0, -1);
            inventoryPanel.GenerateInventoryItems(false);
        }

        protected override void SetupInventoryPartDelegate()
        {
            inventoryPanel.SetDelegate((b) =>
            {
                // Non-part items are unchecked and ignored, so only ship parts can start a
                // placement.
                if (b.ItemData.Type != ItemTypes.ShipPart)
                {
                    b.Toggle.isOn = false;
                    return;
                }
                SetGridModeCycle((int)EditGridMode.Upgrade);

                selectingPart = PartManager.Inst.GetPartData(b.ItemId);
                selectingOfficer = null;
                SetSelectingImage(
                    IconSpriteManager.Inst.GetPartGrid(selectingPart.PartType, b.ItemData.Sprite),
                    selectingPart.SizeX, selectingPart.SizeY,
                    OrientationTypes.Bow);

                if (selectingPart.PartType == PartTypes.Weapon)
                    SetMouseSection(MouseSectionType.Select_Weapon);
                else
                    SetMouseSection(MouseSectionType.Select_Shippart);
                SetSelectingArrow(selectingPart.PartType);

                // In admin mode the UUID is forced to -1, the same marker used for "no inventory
                // item", so admin placements are not tied to a specific stored item.
                selectingItemUUID = IsAdmin ? -1 : b.UUID;
                // Cells that accept the selected part type are coloured, and the stats panel
                // previews the part's effect before it is placed.
                shipGridPanel.DisplayGridsPlaceableColorFromSelectedPartType(selectingPart.PartType);
                statusPanel.PreviewStatsChange(selectingPart, true);
                AkSoundEngine.PostEvent("Play_Shipyard_Pick", CameraManager.Inst.MainCamera.gameObject);
            });
            inventoryPanel.SetDelegateEnter(() =>
            {
                SetMouseSection(MouseSectionType.Hover_Cargo);
            });
        }

        protected override Dictionary<int, OfficersData> GetOffiersInLocation()
        {
            Dictionary<int, OfficersData> mDic = new Dictionary<int, OfficersData>();
            bool containsOfficer;
            // Only officers stored in the warehouse of the player's current base are listed. The
            // result is also kept in the playerOfficers field.
            int selectedBaseId = PlayerManager.Inst.Airship.Location.LocationPoint.BaseId;
            playerOfficers = PlayerManager.Inst.Officers.GetOfficerInLocation(PlayerData.Inventory.LOCATION_TYPES.Warehouse, selectedBaseId);

            foreach (var officer in playerOfficers)
            {
                containsOfficer = true;
                // An officer already in any slot is left out, so it cannot be offered twice.
                foreach (var slot in officerSlotButtons)
                {
                    if (slot.OfficerSave != null)
                    {
                        if (slot.OfficerSave.UUID == officer.UUID)
                        {
                            containsOfficer = false;
                        }
                    }
                }

                if (containsOfficer)
                {
                    OfficersData o = OfficersManager.Inst.GetOfficerData(officer.BaseID);
                    // Keyed by the parsed UUID. A non-numeric UUID makes int.Parse throw, and two
                    // officers with the same UUID make Add throw.
                    mDic.Add(int.Parse(officer.UUID), o);
                }
            }
            return mDic;
        }

        protected override void SetupInventoryOfficerDelegate()
        {
            inventoryPanel.SetDelegate((b) =>
            {
                // Choosing an officer switches to Officer mode and clears any part selection, so a
                // grid click targets officer slots instead of placing a part.
                SwitchEditType(EditGridMode.Officer);
                selectingPart = null;
                selectingOfficer = b.Officer;
                selectingItemUUID = -1;
                SetSelectingOfficerImage(OfficersManager.Inst.GetOfficerBadgeSprite(selectingOfficer));
                SetMouseSection(MouseSectionType.Select_Officer);
                SetSelectingArrow(false);
                HighlightAvailableOfficerSlot(selectingOfficer.OFFICERTYPES);
            });
            inventoryPanel.SetDelegateEnter(() =>
            {
                SetMouseSection(MouseSectionType.Hover_Cargo);
            });
        }

        protected override void OnClickEditPart(int x, int y)
        {
            // Each edit path runs the base logic first, then rechecks the checklist and recomputes
            // the cost, so the panel and price always match the grid.
            base.OnClickEditPart(x, y);
            checklistPanel.RecheckAllCondition();
            UpdateShipCost();
        }

        protected override void OnPlacePart(int x, int y, BasePartData partData, OrientationTypes orientationTypes, bool isAction = false)
        {
            base.OnPlacePart(x, y, partData, orientationTypes, isAction);
            checklistPanel.RecheckAllCondition();
            UpdateShipCost();
        }

        protected override void OnDeletePart(int x, int y, bool isAction = false)
        {
            base.OnDeletePart(x, y, isAction);
            checklistPanel.RecheckAllCondition();
            UpdateShipCost();
        }

        public void OnSwitchLocation_ToCargo()
        {
            inventoryPanelBG.sprite = cargoBGSprite;
            // A new list drops any earlier transfer selection before the button state is
            // refreshed.
            selectingItemUUIDListOnTransferMode = new List<int>();
            CheckSelectionList();
            ReloadInventoryIcon();
        }

        void SetActiveGridTypeGrp(bool active)
        {
            // Disabling also unchecks every toggle, while enabling leaves their checked state as
            // it was.
            foreach (var toggle in gridTypeGroup.GetComponentsInChildren<Toggle>())
            {
                toggle.interactable = active;
                if (!active)
                    toggle.isOn = active;
            }
        }

        protected override void OnUserGridClick(int x, int y)
        {
            // Only Upgrade and Officer modes edit the ship. Information mode and any other mode
            // ignore clicks.
            switch (currentMode)
            {
                case EditGridMode.Upgrade:
                case EditGridMode.Officer:
                    IsChangePart = true;
                    OnClickEditPart(x, y);
                    break;
                case EditGridMode.Infomation:
                default:
                    break;
            }
        }

        protected override void PlayInstallingPartSound()
        {
            string soundEvent = "Play_Shipyard_Install";

            // A part counts as small when its area is 3 cells or fewer. For example, 1x3 gives
            // Small and 2x2 gives Big.
            bool isSmall = true;
            if (selectingPart.SizeX * selectingPart.SizeY > 3)
                isSmall = false;

            // The event name is built as the install prefix, then a type suffix, then a size
            // suffix. For example, a 2x2 protection part on a metal ship gives
            // "Play_Shipyard_Install_Protection_Metal_Big". A type not listed gets only the size
            // suffix.
            switch (selectingPart.PartType)
            {
                case PartTypes.Command:
                    soundEvent += "_Command";
                    break;
                case PartTypes.Weapon:
                    soundEvent += "_Weapon";
                    break;
                case PartTypes.PowerPlant:
                    soundEvent += "_Power";
                    break;
                case PartTypes.Storage:
                    soundEvent += "_Storage";
                    break;
                case PartTypes.Engine:
                    soundEvent += "_Engine";
                    break;
                case PartTypes.Protection:
                    soundEvent += "_Protection";
                    // Any impact type other than Metal uses the wood variant.
                    if (shipImpactType != AirshipVFX.ImpactType.Metal)
                        soundEvent += "_Wood";
                    else
                        soundEvent += "_Metal";
                    break;
                case PartTypes.Utility:
                    // Utility posts the bare install event and returns before a size suffix is
                    // added.
                    AkSoundEngine.PostEvent(soundEvent, CameraManager.Inst.MainCamera.gameObject);
                    return;
                case PartTypes.RiderBay:
                    // Rider bays reuse the weapon sound.
                    soundEvent += "_Weapon";
                    break;
            }
            if (isSmall)
                soundEvent += "_Small";
            else
                soundEvent += "_Big";
            AkSoundEngine.PostEvent(soundEvent, CameraManager.Inst.MainCamera.gameObject);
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

        protected override GameData.Officers.OfficerSaveData GetAddedShipOfficerSaveData(OfficersData officerData, string officerUUID)
        {
            // Only in admin mode with no inventory item selected: a new officer is created at the
            // Ship location for selectingShipId, and its UUID is stored. A second call for the
            // same selection then sees a UUID other than -1 and returns null.
            if (IsAdmin && selectingItemUUID == -1)
            {
                var data = PlayerManager.Inst.Officers.Add(officerData, PlayerData.Inventory.LOCATION_TYPES.Ship, selectingShipId, false);
                selectingItemUUID = int.Parse(data.UUID);
                return data;
            }

            return null;
        }

        protected override void RemoveShipOfficerSaveData(OfficerSlotButton officerSlotButton)
        {
            // Matches by BaseID and removes only the first match, so with two officers of the same
            // BaseID the earlier one is removed.
            int officerIndex = shipOfficers.FindIndex(o => o.BaseID == officerSlotButton.OfficerSave.BaseID);
            if (officerIndex != -1)
                shipOfficers.RemoveAt(officerIndex);
        }

        bool Save(bool isFinishButton = false)
        {
            // Nothing is written unless every checklist condition passes, and false tells
            // OnCloseShipyard not to leave the editor.
            if (!checklistPanel.IsAllChecklistPassed())
                return false; // Cancel if not complete

            if (shipPart == null)
            {
                Debug.LogError("There's no ship Part to save.");
                return false;
            }
            else
            {
                if (selectingShipId == -1)
                {
                    // The new loadout's id is the loadout count read before creation. For example,
                    // with 3 existing loadouts the new id is 3, which later calls such as
                    // UpdateFiringchain use.
                    selectingShipId = PlayerManager.Inst.Loadout.AllLoadoutData().Count;
                    PlayerManager.Inst.Loadout.CreateNewLoadoutFromAirframeData(currentShipData, currentShipDetailData ,shipPart);
                }
                else
                    PlayerManager.Inst.Loadout.SetPartSaveDataList(selectingShipId, shipPart);

                // These fields are written to CurrentLoadoutData whichever branch above ran.
                PlayerManager.Inst.Loadout.CurrentLoadoutData.ShipColor1 = currentShipData.ShipColor1;
                PlayerManager.Inst.Loadout.CurrentLoadoutData.ShipColor2 = currentShipData.ShipColor2;
                PlayerManager.Inst.Loadout.CurrentLoadoutData.OriginId = currentShipData.OriginId;
                PlayerManager.Inst.Loadout.CurrentLoadoutData.FrameId = currentShipData.FrameId;
                PlayerManager.Inst.Loadout.CurrentLoadoutData.ShipName = currentShipData.ShipName;
                PlayerManager.Inst.Loadout.CurrentLoadoutData.ShipCost = currentShipData.ShipCost;
                PlayerManager.Inst.Loadout.CurrentLoadoutData.isObsolete = currentShipData.isObsolete;

                // Called only after every field is written, so the save includes the colours, name
                // and cost.
                PlayerManager.Inst.Loadout.AutoSave();

                if (isFinishButton)
                    finishedButton.interactable = false;

                return true;
            }
        }

        public void ToggleAdmin(bool change)
        {
            IsAdmin = change;
            ReloadInventoryIcon();
        }

        public void OnClickConfirmation(bool show)
        {
            // Showing requires every checklist condition to pass. Hiding always goes through, so
            // the No button can always dismiss the panel.
            if (checklistPanel.IsAllChecklistPassed() || !show)
            {
                confirmationPanel.SetActive(show);
                blocker.SetActive(show);
            }
        }

        public void OnCloseShipyard()
        {
            // The editor is left only after a successful save. Camera control is restored below
            // even when the save is refused.
            if (Save(true))
            {
                confirmationPanel.SetActive(false);
                warningPanel.ShowText(LocalizationManager.Inst.GetLocalizedValue("hangar_completingtherefit"), 3f);

                SoundManager.Inst.PlayGUISfx(SfxEnum.Play_GUI_Apply);

                // Started on SceneController instead of this component because this scene is
                // unloaded during the coroutine. A coroutine hosted on an object in that scene
                // would stop when the object is destroyed.
                SceneController.Inst.StartCoroutine(UnloadShipyard());
                LocalTimeManager.SetTimeEnable(true);
                PersistencePanel.Inst.SetInteractableSettingButton(true);

                shipRendererSprite.DestroyShip();
                if (currentAirship != null)
                    Destroy(currentAirship.gameObject);
            }
            InputSystemManager.Inst.SetInternalCameraControl(true);
        }

        public void OnSave()
        {
            Save();
        }

        public void OnBackToLoadout()
        {
            // When a popup is already open, Back closes it. Only when none is open does Back ask
            // whether to leave without saving, with OnCloseWithoutSave as the proceed action.
            if (PersistencePanel.Inst.GetFirstPopup() == null)
            {
                PersistencePanel.Inst.OpenConfirmationPanel(
                    LocalizationManager.Inst.GetLocalizedValue("hangar_checklist_unsavedloadoutwillbelost"),
                    LocalizationManager.Inst.GetLocalizedValue("hangar_checklist_closewithsaving"),
                    LocalizationManager.Inst.GetLocalizedValue("button_proceed"),
                    LocalizationManager.Inst.GetLocalizedValue("button_cancel"),
                    OnCloseWithoutSave);
            }
            else
            {
                PersistencePanel.Inst.CloseCurrentPopup();
            }
        }

        /// <summary>
        /// Leaves without calling Save. Unlike OnCloseShipyard, it does not re-enable local time or
        /// the settings button.
        /// </summary>
        public void OnCloseWithoutSave()
        {
            confirmationPanel.SetActive(false);

            SoundManager.Inst.PlayGUISfx(SfxEnum.Play_GUI_Apply);

            SceneController.Inst.StartCoroutine(UnloadShipyard());
            shipRendererSprite.DestroyShip();
            if (currentAirship != null)
                Destroy(currentAirship.gameObject);
        }

        IEnumerator UnloadShipyard()
        {
            // The Back handler is detached and escape is rebound to the persistence panel before
            // unloading, so Escape no longer reaches this manager.
            InputSystemManager.Inst.onClose -= OnBackToLoadout;
            PersistencePanel.Inst.BindOnEscape();
            shipGridPanel.DestroyAllGrids();

            // Unloads the active scene by build index and waits for it to finish before choosing
            // the newest loaded scene as the active one.
            yield return SceneManager.UnloadSceneAsync(
                SceneManager.GetActiveScene().buildIndex
            );

            SceneManager.SetActiveScene(SceneManager.GetSceneAt(SceneManager.sceneCount - 1));

            // Assets left without references by the unloaded scene are freed before loadout
            // management opens.
            yield return Resources.UnloadUnusedAssets();


            SceneController.Inst.GetGameController<PVPMenuController>().OnOpenLoadoutManagement();
            GlobalTooltipPanel.inst.HideTooltip();
        }

        protected override void UpdateFiringchain()
        {
            // The firing chain comes from the loadout preset at the selected ship id and the
            // detail data's preset index. The panel is set up with the loadout detail data's
            // preset index.
            var presetValue = currentShipDetailData.SelectingPresetIndex;
            var tempFiringChains = PlayerManager.Inst.Loadout.GetPresetByShipID(selectingShipId, presetValue);
            currentPointer.GetShip().StateController.SetupFiringChain(tempFiringChains);
            firingChainWithDetailPanel.SetupPanel(currentPointer.GetShip(), PlayerManager.Inst.Loadout.CurrentLoadoutDetailData.SelectingPresetIndex);
            firingChainWithDetailPanel.SetupFiringChainToggle(tempFiringChains);
        }

        protected override void OnChangePreset(int presetIndex)
        {
            if (currentPointer == null)
                return;

            int currentPresetIndex = currentShipDetailData.SelectingPresetIndex;
            // The current chain is written into the old preset before the new preset is loaded.
            // Without this, edits made under the previous preset would be lost on switching.
            PlayerManager.Inst.Loadout.SetFiringChainPresetDataByShipID(selectingShipId, currentPresetIndex, currentPointer.GetShip().StateController.GetCurrentFiringChain());
            var tempFiringChains = PlayerManager.Inst.Loadout.GetPresetByShipID(selectingShipId, presetIndex);

            // The index is updated only after the old preset is saved, because that save reads the
            // previous index.
            currentShipDetailData.SelectingPresetIndex = presetIndex;

            currentPointer.GetShip().StateController.SetupFiringChain(tempFiringChains);

            firingChainWithDetailPanel.SetupFiringChainToggle(tempFiringChains);
            firingChainWithDetailPanel.OnChangePreset(presetIndex);
        }

        protected override void OnChangeFiringChain()
        {
            if (currentPointer == null)
                return;

            int currentPresetIndex = currentShipDetailData.SelectingPresetIndex;
            // Saves the edited chain into the active preset straight away, so a later preset
            // switch or UpdateFiringchain reads the edited chain.
            PlayerManager.Inst.Loadout.SetFiringChainPresetDataByShipID(selectingShipId, currentPresetIndex, currentPointer.GetShip().StateController.GetCurrentFiringChain());
            firingChainWithDetailPanel.SetupFiringChainToggle(currentPointer.GetShip().StateController.GetCurrentFiringChain());
            firingChainWithDetailPanel.OnChangePreset(currentPresetIndex);
        }

        void SwitchToModifyMode()
        {
            // Switching to Modify rebuilds the inventory, hides every blackscreen, clears the
            // selection and empties the transfer list.
            inventoryPanelMode = InventoryPanelMode.Modify;
            inventoryPanel.GenerateInventoryItems(false);

            modifyModeUIGrp.SetActive(true);
            transferModeUIGrp.SetActive(false);

            foreach (var bs in blackscreenList)
            {
                bs.SetActive(false);
            }

            CancelSelect();
            inventoryPanel.SetToggleGrpEnable(true);

            selectingItemUUIDListOnTransferMode = new List<int>();
            CheckSelectionList();

            SetMouseSection(MouseSectionType.None);
        }

        void CheckSelectionList()
        {
            // The button is interactable only while at least one item is selected, and its text
            // takes one of two fixed colours to match.
            if (selectingItemUUIDListOnTransferMode.Count > 0)
            {
                transferItemButton.interactable = true;
                transferItemButtonText.color = new Color(160 / 255f, 137 / 255f, 106 / 255f);
            }
            else
            {
                transferItemButton.interactable = false;
                transferItemButtonText.color = new Color(0.277f, 0.2359425f, 0.180604f);
            }
        }

        void RemoveAllPartFromShip()
        {
            // Each occupied cell's Dependency gives the coordinates of the cell that owns the
            // part. The part's footprint is worked out from there using its size and orientation,
            // and every covered cell is cleared to the empty markers: dependency (-1,-1), UUID -1,
            // no sprites and zero integrity.
            foreach (var data in shipGridPanel.UserGridsDataList)
            {
                int x = data.Dependency.x;
                int y = data.Dependency.y;
                if (data.Part != null)
                {
                    var dependencies = shipGridPanel.GetGridDataFromOrientation(x, y, data.Part.SizeX, data.Part.SizeY, data.Orientation);

                    RemovePartGrid(x, y);
                    foreach (var grid in dependencies)
                    {
                        grid.Dependency = new Vector2Int(-1, -1);
                        grid.Part = null;
                        grid.Orientation = data.Orientation;
                        grid.UUID = -1;
                        grid.SetIconSprite(null);
                        grid.SetItemConditionSprite(null);
                        grid.SetItemQualitySprite(null);
                        grid.SetCurrentIntegrity(0);

                        grid.HighlightSelect(false, true);
                    }
                }
            }
            // The grid textures are applied once after the loop rather than per cell, so every
            // cleared cell shows at the same time.
            shipGridPanel.ShipPartsGrids.ApplyTexture();
            shipGridPanel.FloorsGrids.ApplyTexture();
            shipGridPanel.HighlightGrids.ApplyTexture();
            shipGridPanel.ItemQualityGrids.ApplyTexture();
            shipGridPanel.ItemConditionGrids.ApplyTexture();

            AkSoundEngine.PostEvent("Play_Shipyard_Remove", CameraManager.Inst.MainCamera.gameObject);
            // The removal is followed by a refresh of officer slots, cost, inventory, stats,
            // firing chain and checklist, so no panel keeps data from the removed parts.
            GenerateOfficerSlot();
            UpdateShipCost();
            ReloadInventoryIcon();
            statusPanel.SetupTotalPerformanceGUI();
            shipStatSubPanel.UpdateText();
            shipDetailPanel.UpdateText();
            CancelSelect();
            CheckPartTypeRequiredAndUpdateToggle(true);
            UpdateFiringchain();
            checklistPanel.RecheckAllCondition();
        }

        void TestDrive()
        {
            // Test drive requires a built airship and every checklist condition to pass, the same
            // gate as Save.
            if (currentAirship == null)
                return;
            if (!checklistPanel.IsAllChecklistPassed())
                return;
            SceneController.Inst.StartCoroutine(TransitionToTestDrive());
        }

        IEnumerator TransitionToTestDrive()
        {
            SceneController.Inst.ShowLoadingScreen(null);
            // The loading screen covers the overlay scene while it loads during the one-second
            // wait.
            SceneController.Inst.LoadSceneOverlay("DriveSimulator");

            yield return new WaitForSeconds(1f); // 1s pause

            // Shipyard input and this canvas are switched off before the airship is handed to
            // player control and reset.
            InputSystemManager.Inst.SetInternalShipyardControl(false);
            SetCanvasRender(false);
            WorldOriginManager.ResetWorldCoordsAndUpdateSkyboxOrigin(toSilberblumHq: true);
            GlobalTooltipPanel.inst.HideTooltip();

            currentAirship.controlMode = AirshipControlMode.Player;
            currentAirship.ShipAnimation.SetActiveInActiveValueOverDuration(1, 0f);
            currentAirship.ResetAirShip();

            var gameController = SceneController.Inst.GetGameController<PVPMenuController>();
            if (gameController != null)
            {
                // The player airship data is taken from the current loadout, not from the unsaved
                // editor state.
                PersistencePanel.Inst.InitPlayerAirshipData(PlayerManager.Inst.Loadout.CurrentLoadoutData);
                gameController.SetupSceneToTestDrive();
            }

            yield return null;

            SceneController.Inst.RemoveLoadingScreen();


        }

        /// <summary>
        /// Placing a part needs no per-part bookkeeping here, since cost and checklist are handled
        /// in OnPlacePart.
        /// </summary>
        protected override void UpdatePlacePartData(string partId, int x, int y)
        {
        }

        protected override void GetSamePartFromInventory(string lastPartId, OrientationTypes orientationTypes)
        {
            // Re-selecting the same part is not linked to any inventory item, so the UUID goes
            // back to -1.
            selectingItemUUID = -1;
            ReloadInventoryIcon(false);
        }

        protected override void UpdateDeletePartData(ShipGridButtonData originGrid)
        {
        }

        protected override GameData.Officers.OfficerSaveData GetOfficerSaveDataByOfficer(BaseOfficer officer)
        {
            // Returns the first officer whose BaseID matches, or null when there is none.
            return shipOfficers.Find(o => o.BaseID == officer.BaseID);
        }
    }
}
