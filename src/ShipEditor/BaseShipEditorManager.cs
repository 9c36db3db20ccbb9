/*
 * Turns mouse input on the ship grid and the officer slots into edits of one ship. Grid events
 * arrive through OnUserGridClick, OnUserGridEnter and OnUserGridExit, and slot events through
 * OnUserOfficerClick; each becomes a place, pick-up, delete, seat or remove step. Each step
 * updates the part list shipPart, the cells of shipGridPanel and the live Airship, which is built
 * again from that list after every part change. The held item is kept in selectingPart or
 * selectingOfficer together with selectingItemUUID and currentOrientation, and CancelSelect clears
 * all of them together. Part placements, deletions and cell type edits push ActionData records
 * onto an undo stack; Undo and Redo turn each record into its inverse and move it to the other
 * stack.
 */
using System.Collections.Generic;
using System.Linq;
using GameData.Officers;
using GameData.ShipParts;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace ShipEditor
{
    /// <summary>
    /// The editing of one ship on its grid that the shipyard, the loadout editor, the stand-alone
    /// editor and the tutorial share: picking a part or an officer from the inventory, placing,
    /// rotating, picking up and deleting parts, filling officer slots, undo and redo, and the
    /// mouse hints. The subclasses say where the items come from and where they go.
    /// </summary>
    public abstract class BaseShipEditorManager : MonoBehaviour
    {
        /// <summary>
        /// Decides what a left click on a cell does: GridType repaints the cell type, and every
        /// other value goes to part editing in OnUserGridClick.
        /// </summary>
        public enum EditGridMode
        {
            Default,
            ShipParts,
            Officer,
            Upgrade,
            Infomation,
            GridType
        }

        /// <summary>
        /// Picks which click-hint rows SetMouseSection shows. The Hover values are ignored while
        /// something is held; the Select values always apply.
        /// </summary>
        public enum MouseSectionType
        {
            None,
            Hover_Cargo,
            Hover_ShipGrid,
            Hover_OfficerSlot,
            Select_Weapon,
            Select_Shippart,
            Select_Officer,
            Transfermode
        }

        /// <summary>
        /// In this class only Transfer matters: it is passed to GenerateInventoryItems when the
        /// buttons are drawn again without reading the data.
        /// </summary>
        public enum InventoryPanelMode
        {
            Install,
            Modify,
            Transfer
        }

        [Header("Editor")]
        [SerializeField] protected Canvas mainCanvas;
        [SerializeField] protected ShipGridPanel shipGridPanel;
        [SerializeField] protected InventoryPanel inventoryPanel;
        [SerializeField] protected Image inventoryPanelBG;
        [SerializeField] protected ShipStatusPanel statusPanel;
        [SerializeField] protected ShipStatSubPanel shipStatSubPanel;
        [SerializeField] protected ShipDetailPanel shipDetailPanel;
        [SerializeField] protected WarningPanel warningPanel;
        [SerializeField] protected ShipRendererSprite shipRendererSprite;
        [SerializeField] protected FiringChainWithDetailPanel firingChainWithDetailPanel;
        [SerializeField] protected ParentNotifyableUI shipyardNotification;
        [SerializeField] protected GameObject blocker;
        [SerializeField] protected GameObject playerFlagshipTextObj;
        [SerializeField] protected TMP_InputField shipNameInput;
        [SerializeField] protected Toggle adminToggleButton;
        [SerializeField] protected Toggle shipOverviewToggle;
        [SerializeField] protected Button undoButton;
        [SerializeField] protected Button redoButton;

        [Header("Inventory Tabs")]
        [SerializeField] protected Toggle defaultPartTab;
        [SerializeField] private List<EditPartTypeToggle> partTypeToggleList;
        [SerializeField] protected ToggleGroup gridTypeGroup;

        [Header("Officer")]
        [SerializeField] protected Toggle officerToggle;
        [SerializeField] protected GameObject officerSlotsPanel;
        [SerializeField] protected Transform officerGroup;
        [SerializeField] private OfficerSlotButton officerSlotTemplate;

        [Header("Color")]
        [SerializeField] protected Toggle colorPaletteToggle;
        [SerializeField] protected ShipyardColorPicker colorPicker;

        [Header("Selecting")]
        [SerializeField] private Image selectingImage;
        [SerializeField] private GameObject selectingArrow;
        [SerializeField] protected GameObject replacableIconObj;

        [Header("Mouse Section")]
        [SerializeField] protected GameObject leftClickRow;
        [SerializeField] protected GameObject rightClickRow;
        [SerializeField] protected GameObject middleClickRow;
        [SerializeField] protected TextMeshProUGUI leftClickActionText;
        [SerializeField] protected TextMeshProUGUI rightClickActionText;
        [SerializeField] protected TextMeshProUGUI middleClickActionText;

        /// <summary>
        /// Gives the live Airship that every rebuild, officer change and required-tab check reads.
        /// It can give no ship, which RebuildAirship, GenerateOfficerSlot and
        /// CheckPartTypeRequiredAndUpdateToggle check for.
        /// </summary>
        protected AirshipPointer currentPointer;
        /// <summary>
        /// Read here only for its frame id, when the colour palette opens.
        /// </summary>
        protected Airship currentAirship;
        /// <summary>
        /// Receives the name and colour edits; OnChangeShipName does nothing while it is null.
        /// </summary>
        protected ShipData currentShipData;
        protected ShipDetailData currentShipDetailData;
        /// <summary>
        /// One entry per placed part, found by its anchor cell. RebuildAirship builds the ship from
        /// this list alone, so it has to stay in step with the part cells of the grid.
        /// </summary>
        protected List<PartSaveData> shipPart;
        protected List<OfficerSaveData> shipOfficers;
        protected List<OfficerSaveData> playerOfficers;
        /// <summary>
        /// A button's index in this list is the slot number that OnUserOfficerClick, OnAddOfficer
        /// and OnRemoveOfficer take. GenerateOfficerSlot replaces the whole list, so old indices
        /// mean nothing after it runs.
        /// </summary>
        protected List<OfficerSlotButton> officerSlotButtons = new List<OfficerSlotButton>();
        protected int selectingShipId = -1;
        /// <summary>
        /// Item id of the held thing, -1 when nothing is held. It is written into PartSaveData and
        /// the cells on placement, and into each saved part action.
        /// </summary>
        protected int selectingItemUUID = -1;
        protected BasePartData selectingPart;
        protected OfficersData selectingOfficer;
        /// <summary>
        /// Facing of the held part. The middle button cycles it through four values, and
        /// CancelSelect resets it to Bow.
        /// </summary>
        protected OrientationTypes currentOrientation;
        /// <summary>
        /// currentMode is the mode in force now; partEditMode is the part mode to come back to when
        /// the officer tab or a cell-type tab is left.
        /// </summary>
        protected EditGridMode currentMode;
        private EditGridMode partEditMode;
        protected InventoryPanelMode inventoryPanelMode;
        /// <summary>
        /// Null means the all-parts tab is open.
        /// </summary>
        protected PartTypes? currentSelectPartType;
        protected GridTypes currentSelectGridType;
        /// <summary>
        /// currentEditGrid is the cell under the mouse whether or not a part is held, and Update
        /// drops the selection on right click only while it is null, that is, off the grid.
        /// currentEnterGrid is set only while a part is held, so that a rotation can draw the
        /// preview again at the hovered cell.
        /// </summary>
        protected ShipGridButtonData currentEditGrid;
        protected ShipGridButtonData currentEnterGrid;
        /// <summary>
        /// Last action record pushed or run. Undo and Redo move it to the opposite stack after
        /// RunAction has inverted it, and OnDeletePart overwrites its uuid right after saving it.
        /// </summary>
        protected ActionData currentAction;
        /// <summary>
        /// Copied onto the anchor cell of each placed part.
        /// </summary>
        protected MerchantOfferInShipyardData tmpMerchantOfferData;
        protected int tmpPrice;
        protected AirshipVFX.ImpactType shipImpactType;
        /// <summary>
        /// Change flags. IsChangePart is set by part, officer, name and colour edits, and
        /// IsChangeGrid by cell type edits; the base code always writes them through the properties
        /// below.
        /// </summary>
        protected bool isChangePart;
        protected bool isChangeGrid;
        /// <summary>
        /// Worked out again every frame in Update.
        /// </summary>
        protected bool isRemovePartActive;

        /// <summary>
        /// Filled by InitCacheToggleDict. Until that runs, SetRequiredToggle finds no tab and does
        /// nothing.
        /// </summary>
        private Dictionary<PartTypes, EditPartTypeToggle> cacheToggleDict = new Dictionary<PartTypes, EditPartTypeToggle>();
        /// <summary>
        /// Every new user step clears redoActions, so redo replays only the steps undone since the
        /// last fresh edit.
        /// </summary>
        private readonly Stack<ActionData> undoActions = new Stack<ActionData>();
        private readonly Stack<ActionData> redoActions = new Stack<ActionData>();

        /// <summary>
        /// Virtual so a subclass can react when the flag is written.
        /// </summary>
        public virtual bool IsChangePart
        {
            get => isChangePart;
            set => isChangePart = value;
        }

        public virtual bool IsChangeGrid
        {
            get => isChangeGrid;
            set => isChangeGrid = value;
        }

        #region Life cycle

        /// <summary>
        /// Creates the pointer and the part and officer lists, then wires the UI. An override has
        /// to call this base, or the pointer and the lists stay null.
        /// </summary>
        protected virtual void Awake()
        {
            currentPointer = new AirshipPointer();
            shipPart = new List<PartSaveData>();
            shipOfficers = new List<OfficerSaveData>();
            AddUIListener();
        }

        /// <summary>
        /// Starts with no click hints and with both undo and redo disabled, since both stacks are
        /// empty.
        /// </summary>
        protected virtual void Start()
        {
            SetMouseSection(MouseSectionType.None);
            UpdateUndoRedoButton();
        }

        /// <summary>
        /// Each tab callback acts only when its toggle turns on. The officer toggle's handler gets
        /// both states itself, and the firing chain toggles react to any change.
        /// </summary>
        protected virtual void AddUIListener()
        {
            defaultPartTab.onValueChanged.AddListener(b =>
            {
                if (b) OnSwitchAllPart();
            });
            foreach (var partTypeToggle in partTypeToggleList)
            {
                partTypeToggle.Toggle.onValueChanged.AddListener(b =>
                {
                    if (b) OnSwitchPartType(partTypeToggle.PartType);
                });
            }
            officerToggle.onValueChanged.AddListener(OnSwitchOfficer);
            colorPaletteToggle.onValueChanged.AddListener(OnToggleColorPalette);
            colorPicker.SetOnChangeColorCallback(OnChangeShipColor);
            shipNameInput.onEndEdit.AddListener(OnChangeShipName);
            undoButton.onClick.AddListener(Undo);
            redoButton.onClick.AddListener(Redo);
            for (int i = 0; i < firingChainWithDetailPanel.PresetToggles.Length; i++)
            {
                // presetIndex copies i because the for loop has a single i; without the copy every
                // lambda would see its last value, Length.
                int presetIndex = i;
                firingChainWithDetailPanel.PresetToggles[i].onValueChanged.AddListener(b =>
                {
                    if (b) OnChangePreset(presetIndex);
                });
            }
            foreach (var firingChainToggle in firingChainWithDetailPanel.FiringChainGroup.FiringChainToggles)
            {
                firingChainToggle.ToggleComp.onValueChanged.AddListener(b => OnChangeFiringChain());
            }
        }

        protected virtual void OnDestroy()
        {
        }

        /// <summary>
        /// The held part or officer follows the mouse; the middle button turns a held part and the
        /// right button off the grid drops the selection. Holding the right button with nothing in
        /// hand is the remove mode.
        /// </summary>
        protected virtual void Update()
        {
            // Remove mode holds only while the right button is down with nothing in hand.
            isRemovePartActive = Mouse.current.rightButton.isPressed && selectingPart == null && selectingOfficer == null;
            // With nothing held, nothing follows the mouse and no rotate or cancel applies.
            if (selectingPart == null && selectingOfficer == null)
            {
                return;
            }
            // The held image follows the mouse's screen position.
            selectingImage.rectTransform.position = Mouse.current.position.ReadValue();
            if (selectingPart != null && Mouse.current.middleButton.wasPressedThisFrame)
            {
                // Steps the facing and wraps after four; for example value 3 plus 1 gives 4 % 4 =
                // 0.
                currentOrientation = (OrientationTypes)(((int)currentOrientation + 1) % 4);
                // Draws the image again with the new facing; SetSelectingImage also writes
                // currentOrientation.
                SetSelectingImage(selectingImage.sprite, selectingPart.SizeX, selectingPart.SizeY, currentOrientation);
                PlayRotatePartSound();
                // While over a cell, the preview is drawn again so its green and red cells match
                // the new facing.
                if (currentEnterGrid != null)
                {
                    ProcessUserGridEnter(currentEnterGrid.Pos.x, currentEnterGrid.Pos.y);
                }
            }
            else if (Mouse.current.rightButton.wasPressedThisFrame && currentEditGrid == null)
            {
                CancelSelect();
            }
        }

        #endregion

        #region Subclass hooks

        /// <summary>
        /// The two part lists feed SetupInventoryItemData when a part tab reloads: one type, or all
        /// types when currentSelectPartType is null.
        /// </summary>
        protected abstract Dictionary<int, string> GetPartTypeItems(PartTypes type);
        protected abstract Dictionary<int, string> GetAllPartItems();
        protected abstract void SetupInventoryItemData(Dictionary<int, string> mDic);
        protected abstract void SetupInventoryPartDelegate();
        protected abstract Dictionary<int, OfficersData> GetOffiersInLocation();
        protected abstract void SetupInventoryOfficerDelegate();
        protected abstract void PlayInstallingPartSound();
        protected abstract void PlayRotatePartSound();
        protected abstract void PlayRemovePartSound();
        protected abstract void PlayInstallingOfficerSound();
        /// <summary>
        /// Must return the save record for an officer seated from the inventory; OnAddOfficer
        /// passes it to the ship's officer system.
        /// </summary>
        protected abstract OfficerSaveData GetAddedShipOfficerSaveData(OfficersData officerData, string officerUUID);
        protected abstract void RemoveShipOfficerSaveData(OfficerSlotButton officerSlotButton);
        protected abstract void UpdateFiringchain();
        protected abstract void OnChangePreset(int presetIndex);
        protected abstract void OnChangeFiringChain();
        /// <summary>
        /// Called only after the fit check passes, and before shipPart and the cells change.
        /// </summary>
        protected abstract void UpdatePlacePartData(string partId, int x, int y);
        /// <summary>
        /// Called after a placement from the inventory, with the facing just used.
        /// </summary>
        protected abstract void GetSamePartFromInventory(string lastPartId, OrientationTypes orientationTypes);
        /// <summary>
        /// Receives the anchor cell while it still holds the part, before shipPart loses the entry.
        /// </summary>
        protected abstract void UpdateDeletePartData(ShipGridButtonData originGrid);
        /// <summary>
        /// May return null; every caller here either filters out or checks for null.
        /// </summary>
        protected abstract OfficerSaveData GetOfficerSaveDataByOfficer(BaseOfficer officer);

        #endregion

        #region Grid

        /// <summary>
        /// Which part types a cell type takes: engines on engine cells, the ship's inner workings
        /// inside, weapons and bays outside, armour outside and on plating, storage in storage.
        /// </summary>
        public static bool IsPartTypeCanPlaceInGridType(GridTypes gridType, PartTypes partType)
        {
            switch (gridType)
            {
                case GridTypes.Engine:
                    return partType == PartTypes.Engine;
                case GridTypes.Interior:
                    // Utility is the one type taken both inside and outside.
                    return partType == PartTypes.Command || partType == PartTypes.PowerPlant || partType == PartTypes.Storage || partType == PartTypes.Utility;
                case GridTypes.Exterior:
                    return partType == PartTypes.Weapon || partType == PartTypes.RiderBay || partType == PartTypes.Protection || partType == PartTypes.Utility;
                case GridTypes.Plating:
                    return partType == PartTypes.Protection;
                case GridTypes.Storage:
                    return partType == PartTypes.Storage;
                // Any other cell type takes no part.
                default:
                    return false;
            }
        }

        /// <summary>
        /// A part fits when every cell it would cover is inside the grid, empty and of a type that
        /// takes it. With isHighlight the covered cells show green or red.
        /// </summary>
        protected bool IsPartCanPlaceInGrid(int x, int y, BasePartData partData, OrientationTypes orientation, bool isHighlight)
        {
            // A null list means no footprint could be read, so the part does not fit.
            var grids = shipGridPanel.GetGridDataFromOrientation(x, y, partData.SizeX, partData.SizeY, orientation, !isHighlight);
            if (grids == null)
            {
                return false;
            }
            // Fewer cells than SizeX × SizeY means part of the footprint lies off the grid. For
            // example a 2×3 part needs 6 cells, and 5 returned fails even if all 5 are free.
            bool isCanPlace = grids.Count == partData.SizeX * partData.SizeY;
            // The loop does not stop at the first bad cell, so that every covered cell gets its
            // colour when highlighting.
            foreach (var grid in grids)
            {
                bool isValid = grid.Part == null && IsPartTypeCanPlaceInGridType(grid.GridType, partData.PartType);
                if (isHighlight)
                {
                    grid.HighlightSelect(true, isValid);
                }
                isCanPlace &= isValid;
            }
            if (isHighlight)
            {
                // Highlight colours are written to a texture and show only after ApplyTexture.
                shipGridPanel.HighlightGrids.ApplyTexture();
            }
            return isCanPlace;
        }

        /// <summary>
        /// The change flag is set on any click in the mode, before the edit runs.
        /// </summary>
        protected virtual void OnUserGridClick(int x, int y)
        {
            switch (currentMode)
            {
                case EditGridMode.GridType:
                    IsChangeGrid = true;
                    OnEditGridType(x, y, currentSelectGridType);
                    break;
                default:
                    IsChangePart = true;
                    OnClickEditPart(x, y);
                    break;
            }
        }

        /// <summary>
        /// Entering a cell with the left button held in GridType mode paints it too, so a drag
        /// paints a stroke of cells.
        /// </summary>
        protected virtual void OnUserGridEnter(int x, int y)
        {
            currentEditGrid = shipGridPanel.UserGridsData[x, y];
            if (selectingPart != null)
            {
                currentEnterGrid = shipGridPanel.UserGridsData[x, y];
                ProcessUserGridEnter(x, y);
            }
            else if (currentMode == EditGridMode.GridType && Mouse.current.leftButton.isPressed)
            {
                OnEditGridType(x, y, currentSelectGridType);
            }
            // SetMouseSection ignores this hover hint while something is held.
            SetMouseSection(MouseSectionType.Hover_ShipGrid);
        }

        /// <summary>
        /// Clearing both cells lets Update's right-click cancel work again off the grid.
        /// </summary>
        protected virtual void OnUserGridExit(int x, int y)
        {
            currentEditGrid = null;
            currentEnterGrid = null;
            if (selectingPart != null)
            {
                ClearHighlight();
            }
            SetMouseSection(MouseSectionType.None);
        }

        /// <summary>
        /// Previews the held part at the hovered cell; a cell under a part that would be replaced
        /// shows the replace icon.
        /// </summary>
        protected void ProcessUserGridEnter(int x, int y)
        {
            // The old preview is cleared first, since the previous footprint may cover other
            // cells.
            ClearHighlight();
            bool isCanPlace = IsPartCanPlaceInGrid(x, y, selectingPart, currentOrientation, true);
            // The replace icon shows only when the part does not fit and the hovered cell holds a
            // part. A misfit over empty cells, or any fit, shows none.
            replacableIconObj.SetActive(!isCanPlace && shipGridPanel.UserGridsData[x, y].Part != null);
        }

        /// <summary>
        /// Left click places the held part or picks a placed part up; right click drops what is
        /// held, or deletes the part under the mouse when nothing is.
        /// </summary>
        protected virtual void OnClickEditPart(int x, int y)
        {
            // Reads which button is down to tell a left click from a right one.
            if (Mouse.current.leftButton.isPressed)
            {
                if (selectingPart != null)
                {
                    // Facing and fit are read before OnPlacePart, which may put the next copy in
                    // hand.
                    OrientationTypes orientation = currentOrientation;
                    // Checked before placing: once the part is placed its cells are taken, and the
                    // same check would fail.
                    bool isPlaced = IsPartCanPlaceInGrid(x, y, selectingPart, orientation, false);
                    OnPlacePart(x, y, selectingPart, orientation);
                    if (isPlaced)
                    {
                        // The undo step of a placement is a delete at the anchor; RunAction reads
                        // the part, facing and uuid from the cells when it runs.
                        SaveActionData(ActionData.ACTIONSTATE.ONDELETEPART, orientation, x, y, null);
                    }
                }
                else if (shipGridPanel.UserGridsData[x, y].Part != null && selectingOfficer == null)
                {
                    OnSelectPart(x, y);
                }
            }
            else if (Mouse.current.rightButton.isPressed)
            {
                // With something held, a right click only drops it and never deletes what lies
                // underneath.
                if (selectingPart != null || selectingOfficer != null)
                {
                    CancelSelect();
                }
                else if (shipGridPanel.UserGridsData[x, y].Part != null)
                {
                    OnDeletePart(x, y);
                }
            }
            // The firing chain and the required tabs are refreshed after every click, whether or
            // not it changed anything.
            UpdateFiringchain();
            CheckPartTypeRequiredAndUpdateToggle(true);
        }

        /// <summary>
        /// Installs partData anchored at (x, y) when it fits, taking its item from where it lies. A
        /// placement from the inventory also plays the install sound and picks up the next copy of
        /// the same part; one replayed by undo or redo (isAction) does not.
        /// </summary>
        protected virtual void OnPlacePart(int x, int y, BasePartData partData, OrientationTypes orientationTypes, bool isAction = false)
        {
            // The fit is checked again here because undo and redo call this method directly.
            if (!IsPartCanPlaceInGrid(x, y, partData, orientationTypes, false))
            {
                return;
            }
            UpdatePlacePartData(partData.Id, x, y);
            // The entry takes selectingItemUUID, which RunAction sets from the record for a
            // replay.
            shipPart.Add(new PartSaveData
            {
                UUID = selectingItemUUID,
                PosX = x,
                PosY = y,
                Type = partData.PartType,
                PartID = partData.Id,
                Orientation = orientationTypes
            });
            // The cells get the same item id as the save entry.
            shipGridPanel.SetPartGrid(x, y, partData, orientationTypes, selectingItemUUID);
            // Only the anchor cell carries the merchant offer.
            shipGridPanel.UserGridsData[x, y].MerchantOffer = tmpMerchantOfferData;
            ClearHighlight();
            // The ship is built again before the slots are made, since slots are read from the
            // rebuilt ship's command parts.
            RebuildAirship();
            // A new command part brings new officer slots.
            if (partData.PartType == PartTypes.Command)
            {
                GenerateOfficerSlot();
            }
            if (!isAction)
            {
                PlayInstallingPartSound();
                GetSamePartFromInventory(partData.Id, orientationTypes);
            }
            IsChangePart = true;
        }

        /// <summary>
        /// Takes the part at (x, y) back to where the subclass keeps removed items.
        /// </summary>
        protected virtual void OnDeletePart(int x, int y, bool isAction = false)
        {
            var grid = shipGridPanel.UserGridsData[x, y];
            if (grid.Part == null)
            {
                return;
            }
            // Every covered cell points at its anchor, so a click anywhere on a part removes the
            // whole part.
            Vector2Int origin = grid.IsDependencyGrid ? grid.Dependency : grid.Pos;
            var originGrid = shipGridPanel.UserGridsData[origin.x, origin.y];
            // A user delete saves an undo step that places the part back with its facing and item
            // id. A replay skips this, so it pushes nothing onto the stacks.
            if (!isAction)
            {
                SaveActionData(ActionData.ACTIONSTATE.ONPLACEPART, originGrid.Orientation, origin.x, origin.y, originGrid.Part);
                // SaveActionData recorded selectingItemUUID, not this part's item, so the anchor
                // cell's uuid overwrites it.
                currentAction.uuid = originGrid.UUID;
            }
            // The officers come off while the ship still holds the command part at the anchor.
            RemovePartOfficers(origin.x, origin.y, originGrid.Part);
            // The footprint is read from the anchor's part and facing before the cells below are
            // cleared.
            var partGrids = shipGridPanel.GetGridDataFromOrientation(origin.x, origin.y, originGrid.Part.SizeX, originGrid.Part.SizeY, originGrid.Orientation, false);
            RemovePartGrid(origin.x, origin.y);
            foreach (var partGrid in partGrids)
            {
                // (-1, -1) marks a cell with no anchor, and uuid -1 a cell with no item.
                partGrid.Dependency = new Vector2Int(-1, -1);
                partGrid.Part = null;
                partGrid.UUID = -1;
                partGrid.SetIconSprite(null);
                partGrid.SetItemConditionSprite(null);
                partGrid.SetItemQualitySprite(null);
                partGrid.UpdateConditionIconSprite(null);
                partGrid.CurrentPriorityConditionSprite = ShipGridPanel.PriorityConditionSprite.NotAssign;
                partGrid.SetCurrentIntegrity(0);
                partGrid.HighlightSelect(false, true);
            }
            // All the layers cleared above are sent to their textures in one pass.
            ApplyPartTextures();
            // The slots are made again, which drops those of a removed command part.
            GenerateOfficerSlot();
            ReloadInventoryIcon(true);
            PlayRemovePartSound();
            IsChangePart = true;
        }

        /// <summary>
        /// Lifts the part at (x, y) off the ship into the hand, keeping its item and its facing.
        /// </summary>
        protected void OnSelectPart(int x, int y)
        {
            var grid = shipGridPanel.UserGridsData[x, y];
            Vector2Int origin = grid.IsDependencyGrid ? grid.Dependency : grid.Pos;
            var originGrid = shipGridPanel.UserGridsData[origin.x, origin.y];
            BasePartData partData = originGrid.Part;
            // Item id and facing are saved before OnDeletePart clears the cells.
            int uuid = originGrid.UUID;
            OrientationTypes orientation = originGrid.Orientation;
            // This delete saves an undo step, so undoing a pick-up places the part back and
            // empties the hand.
            OnDeletePart(origin.x, origin.y);

            selectingPart = partData;
            selectingOfficer = null;
            selectingItemUUID = uuid;
            // Passing the old orientation keeps the part's facing in hand.
            SetSelectingImage(IconSpriteManager.Inst.GetPartGrid(partData.PartType, GameItemManager.Inst.GetSpriteByID(partData.Id)), partData.SizeX, partData.SizeY, orientation);
            SetMouseSection(partData.PartType == PartTypes.Weapon ? MouseSectionType.Select_Weapon : MouseSectionType.Select_Shippart);
            SetSelectingArrow(partData.PartType);
            // Cells that take the held type are coloured, and the status panel previews the
            // change.
            shipGridPanel.DisplayGridsPlaceableColorFromSelectedPartType(partData.PartType);
            statusPanel.PreviewStatsChange(partData, true);
        }

        /// <summary>
        /// Drops the part anchored at (x, y) from the ship's part list and hands its item back
        /// through UpdateDeletePartData. The cells are cleared by the caller.
        /// </summary>
        protected void RemovePartGrid(int x, int y)
        {
            UpdateDeletePartData(shipGridPanel.UserGridsData[x, y]);
            // The entry is found by its anchor; with no match the list stays as it is.
            int index = shipPart.FindIndex(p => p.PosX == x && p.PosY == y);
            if (index != -1)
            {
                shipPart.RemoveAt(index);
            }
            // The ship is rebuilt here, so it loses the part before the caller clears the cells.
            RebuildAirship();
        }

        /// <summary>
        /// Non-left clicks and cells already of the type are ignored, so a drag saves one undo step
        /// per changed cell only. For example, a drag over 5 cells of which 2 already have the type
        /// saves 3 steps.
        /// </summary>
        private void OnEditGridType(int x, int y, GridTypes gridType)
        {
            var grid = shipGridPanel.UserGridsData[x, y];
            if (!Mouse.current.leftButton.isPressed || grid.GridType == gridType)
            {
                return;
            }
            // The step stores the old type; running it swaps that type back and stores the new
            // one.
            SaveActionData(ActionData.ACTIONSTATE.ONEDITGRID, x, y, grid.GridType);
            SetGridType(grid, gridType);
        }

        /// <summary>
        /// A part left on a cell that no longer takes it is marked red over its whole footprint,
        /// and a part that still fits is unmarked.
        /// </summary>
        private void SetGridType(ShipGridButtonData grid, GridTypes gridType)
        {
            grid.GridType = gridType;
            shipGridPanel.SetGridColor(grid, gridType);
            if (grid.Part != null)
            {
                bool isCanPlace = IsPartTypeCanPlaceInGridType(grid.GridType, grid.Part.PartType);
                Vector2Int origin = grid.IsDependencyGrid ? grid.Dependency : grid.Pos;
                foreach (var partGrid in shipGridPanel.GetGridDataFromOrientation(origin.x, origin.y, grid.Part.SizeX, grid.Part.SizeY, grid.Orientation, false))
                {
                    partGrid.HighlightSelect(!isCanPlace, isCanPlace);
                }
                shipGridPanel.HighlightGrids.ApplyTexture();
            }
            shipGridPanel.GridTypeTexture.ApplyTexture();
        }

        /// <summary>
        /// Turning a cell-type tab off does something only when it is the tab of the type in use.
        /// Moving from one tab to another therefore ends in GridType with the new type, whichever
        /// of the on and off events comes first.
        /// </summary>
        protected void OnSwitchGridType(EditGridTypeToggle editGridTypeToggle)
        {
            if (editGridTypeToggle.Toggle.isOn)
            {
                CancelSelect();
                currentSelectGridType = editGridTypeToggle.GridType;
                SwitchEditType(EditGridMode.GridType);
            }
            else if (currentMode == EditGridMode.GridType && editGridTypeToggle.GridType == currentSelectGridType)
            {
                SwitchEditType(partEditMode);
            }
        }

        /// <summary>
        /// Sets the mode the editor edits parts in; leaving the officer tab comes back to it.
        /// </summary>
        protected void SetGridModeCycle(int mode)
        {
            partEditMode = (EditGridMode)mode;
            SwitchEditType(partEditMode);
        }

        /// <summary>
        /// The grid shows cell types only in GridType. Every cell colour and slot highlight is
        /// reset on each switch.
        /// </summary>
        protected void SwitchEditType(EditGridMode mode)
        {
            currentMode = mode;
            shipGridPanel.ChangeDisplayMode(mode == EditGridMode.GridType ? ShipGridPanel.GridDisplayMode.Grid : ShipGridPanel.GridDisplayMode.Parts);
            shipGridPanel.RestoreGridsOriginalColor();
            foreach (var officerSlotButton in officerSlotButtons)
            {
                officerSlotButton.DisactiveHighlightBG();
            }
        }

        /// <summary>
        /// Clears the highlight of every cell, not just the last footprint.
        /// </summary>
        private void ClearHighlight()
        {
            foreach (var grid in shipGridPanel.UserGridsDataList)
            {
                grid.HighlightSelect(false, true);
            }
            replacableIconObj.SetActive(false);
            shipGridPanel.HighlightGrids.ApplyTexture();
        }

        private void ApplyPartTextures()
        {
            shipGridPanel.ShipPartsGrids.ApplyTexture();
            shipGridPanel.FloorsGrids.ApplyTexture();
            shipGridPanel.HighlightGrids.ApplyTexture();
            shipGridPanel.PartConditionGrids.ApplyTexture();
            shipGridPanel.ItemQualityGrids.ApplyTexture();
            shipGridPanel.ItemConditionGrids.ApplyTexture();
            shipGridPanel.BondingGrid.ApplyTexture();
        }

        /// <summary>
        /// The ship's part system has no single part add or remove, so the ship is built again from
        /// the part list with the officers it carries, and the panels read it again.
        /// </summary>
        private void RebuildAirship()
        {
            Airship airship = currentPointer.GetShip();
            if (airship == null)
            {
                return;
            }
            // The officers are taken as save data before the parts go, so that Init can seat them
            // again.
            var officers = airship.OfficerSkillSystem.Officers.Select(GetOfficerSaveDataByOfficer).Where(o => o != null).ToList();
            airship.RemoveAllParts();
            // Init reads shipPart, so the ship ends up with exactly the parts in the list.
            airship.Init(airship.FrameId, airship.GetShipGrid(), shipPart, officers);
            // The parts are repaired and updated once before the panels read the ship.
            airship.PartSystem.RepairAllParts();
            airship.PartSystem.UpdateAllPart(0);
            airship.ResourceSystem.UpdateResource(0);
            statusPanel.SetupTotalPerformanceGUI();
            shipStatSubPanel.UpdateText();
            shipDetailPanel.UpdateText();
        }

        #endregion

        #region Undo and redo

        /// <summary>
        /// Record for a cell type edit, where gridType holds the type before the edit.
        /// </summary>
        protected void SaveActionData(ActionData.ACTIONSTATE actionState, int x, int y, GridTypes gridType)
        {
            PushAction(new ActionData { actionState = actionState, x = x, y = y, gridType = gridType });
        }

        /// <summary>
        /// Record for a part step. uuid comes from selectingItemUUID, and a caller can correct it
        /// through currentAction.
        /// </summary>
        protected void SaveActionData(ActionData.ACTIONSTATE actionState, OrientationTypes orientation, int x, int y, BasePartData partData)
        {
            PushAction(new ActionData { actionState = actionState, orientation = orientation, x = x, y = y, partData = partData, uuid = selectingItemUUID });
        }

        /// <summary>
        /// Any fresh step empties redo. For example, undo twice and then place a part, and the two
        /// undone steps can no longer be redone.
        /// </summary>
        private void PushAction(ActionData actionData)
        {
            currentAction = actionData;
            undoActions.Push(actionData);
            redoActions.Clear();
            UpdateUndoRedoButton();
        }

        /// <summary>
        /// RunAction inverts the popped record in place and leaves it in currentAction, which then
        /// goes onto redo.
        /// </summary>
        private void Undo()
        {
            if (undoActions.Count == 0)
            {
                return;
            }
            RunAction(undoActions.Pop());
            redoActions.Push(currentAction);
            UpdateUndoRedoButton();
        }

        /// <summary>
        /// Mirror of Undo: the inverted record goes back onto the undo stack.
        /// </summary>
        private void Redo()
        {
            if (redoActions.Count == 0)
            {
                return;
            }
            RunAction(redoActions.Pop());
            undoActions.Push(currentAction);
            UpdateUndoRedoButton();
        }

        /// <summary>
        /// Runs one step and turns it into the step that takes it back.
        /// </summary>
        private void RunAction(ActionData actionData)
        {
            // The hand is emptied first, so selectingItemUUID is free to carry the replayed item
            // id.
            CancelSelect();
            currentAction = actionData;
            // A part record is keyed by its anchor cell, and a type record by the edited cell.
            var grid = shipGridPanel.UserGridsData[actionData.x, actionData.y];
            switch (actionData.actionState)
            {
                case ActionData.ACTIONSTATE.ONDELETEPART:
                    if (grid.Part == null)
                    {
                        return;
                    }
                    // Part, facing and item id are read from the cells at run time, so the inverse
                    // places back exactly what was removed.
                    actionData.partData = grid.Part;
                    actionData.orientation = grid.Orientation;
                    actionData.uuid = grid.UUID;
                    // isAction keeps OnDeletePart from saving another step.
                    OnDeletePart(actionData.x, actionData.y, true);
                    actionData.actionState = ActionData.ACTIONSTATE.ONPLACEPART;
                    break;
                case ActionData.ACTIONSTATE.ONPLACEPART:
                    // The item id travels in selectingItemUUID because OnPlacePart reads it from
                    // there; it is reset to -1 afterwards.
                    selectingItemUUID = actionData.uuid;
                    OnPlacePart(actionData.x, actionData.y, actionData.partData, actionData.orientation, true);
                    selectingItemUUID = -1;
                    actionData.actionState = ActionData.ACTIONSTATE.ONDELETEPART;
                    break;
                case ActionData.ACTIONSTATE.ONEDITGRID:
                    // Swap: the record now holds the type just replaced. For example, an Interior
                    // cell edited to Exterior saves Interior; undo sets Interior and stores
                    // Exterior, and redo sets Exterior again.
                    GridTypes oldType = grid.GridType;
                    SetGridType(grid, actionData.gridType);
                    actionData.gridType = oldType;
                    IsChangeGrid = true;
                    break;
            }
            UpdateFiringchain();
            CheckPartTypeRequiredAndUpdateToggle(true);
        }

        private void UpdateUndoRedoButton()
        {
            undoButton.interactable = undoActions.Count > 0;
            redoButton.interactable = redoActions.Count > 0;
        }

        #endregion

        #region Officer

        /// <summary>
        /// One slot per officer place of every command part, filled with the officers the part
        /// already carries.
        /// </summary>
        protected void GenerateOfficerSlot()
        {
            // ClearChildren spares the template, whose name starts with "*".
            ClearChildren(officerGroup);
            officerSlotButtons = new List<OfficerSlotButton>();
            Airship airship = currentPointer.GetShip();
            if (airship == null || airship.PartSystem.PartList == null)
            {
                return;
            }
            foreach (var commandPart in airship.PartSystem.GetCommandParts())
            {
                // Works on a copy, so each officer fills only one slot as it is matched and
                // removed.
                var officers = new List<BaseOfficer>(commandPart.Officers);
                for (int i = 0; i < commandPart.OfficerTypeAllow.Length; i++)
                {
                    OfficerSlotButton officerSlotButton = Instantiate(officerSlotTemplate, officerGroup);
                    // Taking out the "*" the copy inherits from the template's name lets the next
                    // ClearChildren destroy it.
                    officerSlotButton.name = officerSlotButton.name.Replace("*", "");
                    officerSlotButton.gameObject.SetActive(true);
                    officerSlotButton.Part = commandPart;
                    officerSlotButton.SetSlotIndex(i);
                    // slot is the index this button will have once it is added, captured for its
                    // click listener.
                    int slot = officerSlotButtons.Count;
                    officerSlotButton.AddOnClickListener(() => OnUserOfficerClick(slot));
                    officerSlotButton.AddOnEnterListener(() => SetMouseSection(MouseSectionType.Hover_OfficerSlot));

                    // First remaining officer of the slot's allowed type. For example, a part with
                    // two slots of one type and one such officer fills the first slot and leaves
                    // the second empty.
                    BaseOfficer officer = officers.Find(o => o.OfficerType == officerSlotButton.AllowOfficerType);
                    OfficerSaveData officerSave = officer != null ? GetOfficerSaveDataByOfficer(officer) : null;
                    // An officer with no save data leaves the slot empty and stays in the copy.
                    if (officerSave != null)
                    {
                        officers.Remove(officer);
                        OfficersData officerData = OfficersManager.Inst.GetOfficerData(officerSave.BaseID);
                        officerSlotButton.SetOfficer(officerSave, officerData);
                        officerSlotButton.SetIconSprite(OfficersManager.Inst.GetOfficerBadgeSprite(officerData));
                    }
                    else
                    {
                        officerSlotButton.SetSlotEmpty();
                    }
                    officerSlotButtons.Add(officerSlotButton);
                }
            }
        }

        /// <summary>
        /// Right click removes the seated officer. Left click with an officer in hand tries to seat
        /// it and always empties the hand, even if the slot refuses its type.
        /// </summary>
        protected virtual void OnUserOfficerClick(int slot)
        {
            var officerSlotButton = officerSlotButtons[slot];
            if (Mouse.current.rightButton.isPressed)
            {
                if (officerSlotButton.OfficerSave != null)
                {
                    OnRemoveOfficer(slot, officerSlotButton.Part, officerSlotButton.OfficerSave.UUID);
                }
            }
            else if (Mouse.current.leftButton.isPressed && selectingOfficer != null)
            {
                // The held item id is passed as the officer's id string.
                OnAddOfficer(slot, officerSlotButton.Part, selectingOfficer, selectingItemUUID.ToString());
                CancelSelect();
            }
        }

        /// <summary>
        /// Seats the officer in the slot when the slot takes its type; an officer already in the
        /// slot goes back first.
        /// </summary>
        protected void OnAddOfficer(int slot, CommandPart commandPart, OfficersData officerData, string officerUUID)
        {
            // A null officer or a slot number out of range does nothing.
            if (officerData == null || slot < 0 || slot >= officerSlotButtons.Count)
            {
                return;
            }
            var officerSlotButton = officerSlotButtons[slot];
            if (officerSlotButton.AllowOfficerType != officerData.OFFICERTYPES)
            {
                return;
            }
            if (officerSlotButton.OfficerSave != null)
            {
                // isReload false: the sound, panels and inventory are refreshed once at the end of
                // this method instead.
                OnRemoveOfficer(slot, commandPart, officerSlotButton.OfficerSave.UUID, false);
            }
            OfficerSaveData officerSave = GetAddedShipOfficerSaveData(officerData, officerUUID);
            Airship airship = currentPointer.GetShip();
            // The command part receives the last officer in the ship's list, taken as the one
            // AssignShipOfficer just added.
            airship.OfficerSkillSystem.AssignShipOfficer(officerSave);
            commandPart.AddOfficer(airship.OfficerSkillSystem.Officers[airship.OfficerSkillSystem.Officers.Count - 1]);
            officerSlotButton.SetOfficer(officerSave, officerData);
            officerSlotButton.SetIconSprite(OfficersManager.Inst.GetOfficerBadgeSprite(officerData));
            PlayInstallingOfficerSound();
            UpdateShipPanels();
            ReloadInventoryIcon(true);
            IsChangePart = true;
        }

        /// <summary>
        /// Takes the officer with officerUUID out of the command part and off the ship. The slot
        /// that shows it is emptied and its officer handed back through RemoveShipOfficerSaveData.
        /// </summary>
        protected void OnRemoveOfficer(int slot, CommandPart commandPart, string officerUUID, bool isReload = true)
        {
            // The slot that shows this officer of this part comes before the slot number, which is
            // -1 when a whole part is being emptied.
            OfficerSlotButton officerSlotButton = officerSlotButtons.Find(b => b.Part == commandPart && b.OfficerSave != null && b.OfficerSave.UUID == officerUUID);
            if (officerSlotButton == null && slot >= 0 && slot < officerSlotButtons.Count)
            {
                officerSlotButton = officerSlotButtons[slot];
            }
            BaseOfficer officer = commandPart.Officers.Find(o => o.UUID == officerUUID);
            // Save data comes from the slot when it has some, or else from the part's officer
            // object.
            OfficerSaveData officerSave = officerSlotButton != null && officerSlotButton.OfficerSave != null
                ? officerSlotButton.OfficerSave
                : officer != null ? GetOfficerSaveDataByOfficer(officer) : null;

            // The officer leaves the part first and the ship second.
            commandPart.RemoveOfficer(officerUUID);
            if (officerSave != null)
            {
                currentPointer.GetShip().OfficerSkillSystem.RemoveShipOfficer(officerSave);
            }
            // Only a slot that showed an officer hands it back and is emptied.
            if (officerSlotButton != null && officerSlotButton.OfficerSave != null)
            {
                RemoveShipOfficerSaveData(officerSlotButton);
                officerSlotButton.SetSlotEmpty();
            }
            if (isReload)
            {
                PlayRemovePartSound();
                UpdateShipPanels();
                ReloadInventoryIcon(true);
            }
            IsChangePart = true;
        }

        /// <summary>
        /// Only command parts carry officers. The ship's part is looked up at the anchor cell, so
        /// this has to run before the ship is rebuilt without it.
        /// </summary>
        private void RemovePartOfficers(int x, int y, BasePartData partData)
        {
            if (partData.PartType != PartTypes.Command || !(currentPointer.GetShip().PartSystem.Parts[x, y] is CommandPart commandPart))
            {
                return;
            }
            // Always removes the first officer of the part until none remain; slot -1 makes
            // OnRemoveOfficer find the slot by part and id.
            while (commandPart.Officers.Count > 0)
            {
                OnRemoveOfficer(-1, commandPart, commandPart.Officers[0].UUID, false);
            }
        }

        /// <summary>
        /// Lights the slots that take the given officer type and darkens the rest.
        /// </summary>
        protected void HighlightAvailableOfficerSlot(OfficerTypes officerType)
        {
            foreach (var officerSlotButton in officerSlotButtons)
            {
                if (officerSlotButton.AllowOfficerType == officerType)
                {
                    officerSlotButton.ActiveHighlightBG();
                }
                else
                {
                    officerSlotButton.DisactiveHighlightBG();
                }
            }
        }

        #endregion

        #region Inventory

        /// <summary>
        /// Lists the officers or the parts of the open tab. With isReloadData the lists are read
        /// again; without it only the buttons are drawn again.
        /// </summary>
        protected void ReloadInventoryIcon(bool isReloadData = true)
        {
            if (!isReloadData)
            {
                inventoryPanel.GenerateInventoryItems(inventoryPanelMode == InventoryPanelMode.Transfer);
                return;
            }
            // The officer list shows only in Officer mode with the officer tab on; otherwise the
            // part list of the open tab shows.
            if (currentMode == EditGridMode.Officer && officerToggle.isOn)
            {
                inventoryPanel.SetOfficerData(GetOffiersInLocation());
                SetupInventoryOfficerDelegate();
                inventoryPanel.GenerateInventoryItems(false);
                return;
            }
            SetupInventoryPartDelegate();
            // A null type means the all-parts tab.
            SetupInventoryItemData(currentSelectPartType.HasValue ? GetPartTypeItems(currentSelectPartType.Value) : GetAllPartItems());
        }

        /// <summary>
        /// Leaving the officer tab for a part tab returns to partEditMode; OnSwitchPartType does
        /// the same for one type.
        /// </summary>
        protected virtual void OnSwitchAllPart()
        {
            currentSelectPartType = null;
            CancelSelect();
            if (currentMode == EditGridMode.Officer)
            {
                SwitchEditType(partEditMode);
            }
            ReloadInventoryIcon(true);
        }

        protected virtual void OnSwitchPartType(PartTypes type)
        {
            currentSelectPartType = type;
            CancelSelect();
            if (currentMode == EditGridMode.Officer)
            {
                SwitchEditType(partEditMode);
            }
            ReloadInventoryIcon(true);
        }

        /// <summary>
        /// Off events are ignored; the part tab that turns on handles the way back.
        /// </summary>
        protected virtual void OnSwitchOfficer(bool isOn)
        {
            if (!isOn)
            {
                return;
            }
            CancelSelect();
            SwitchEditType(EditGridMode.Officer);
            ReloadInventoryIcon(true);
        }

        /// <summary>
        /// A later toggle of the same part type replaces an earlier one.
        /// </summary>
        protected void InitCacheToggleDict()
        {
            cacheToggleDict = new Dictionary<PartTypes, EditPartTypeToggle>();
            foreach (var partTypeToggle in partTypeToggleList)
            {
                cacheToggleDict[partTypeToggle.PartType] = partTypeToggle;
            }
        }

        /// <summary>
        /// The tabs of the part types the ship still lacks to sail (command, power, engines) show
        /// their required background.
        /// </summary>
        protected void CheckPartTypeRequiredAndUpdateToggle(bool isAnimate = true)
        {
            Airship airship = currentPointer.GetShip();
            if (airship == null)
            {
                return;
            }
            var performance = airship.PerformanceSystem;
            SetRequiredToggle(PartTypes.Command, !performance.IsCommandAvailability(), isAnimate);
            SetRequiredToggle(PartTypes.PowerPlant, !performance.IsPowerPlantAvailability(), isAnimate);
            // Engines are counted directly, while command and power use the performance checks.
            SetRequiredToggle(PartTypes.Engine, airship.PartSystem.GetEngineParts().Count == 0, isAnimate);
        }

        /// <summary>
        /// A type with no cached tab is skipped.
        /// </summary>
        private void SetRequiredToggle(PartTypes type, bool isRequired, bool isAnimate)
        {
            if (cacheToggleDict.TryGetValue(type, out var partTypeToggle))
            {
                partTypeToggle.SetRequiredBG(isRequired, isAnimate);
            }
        }

        #endregion

        #region Selecting

        /// <summary>
        /// Resets every piece of hand state at once. Every tab switch goes through it, so nothing
        /// held survives a switch.
        /// </summary>
        protected void CancelSelect()
        {
            selectingPart = null;
            selectingOfficer = null;
            selectingItemUUID = -1;
            currentOrientation = OrientationTypes.Bow;
            SetSelectingImage(null);
            SetSelectingArrow(false);
            replacableIconObj.SetActive(false);
            shipGridPanel.RestoreGridsOriginalColor();
            foreach (var officerSlotButton in officerSlotButtons)
            {
                officerSlotButton.DisactiveHighlightBG();
            }
            statusPanel.CancelPreview();
            SetMouseSection(MouseSectionType.None);
            inventoryPanel.CancelSelect();
        }

        protected void SetSelectingImage(Sprite sprite, int sizeX = 1, int sizeY = 1, OrientationTypes orientation = OrientationTypes.Bow)
        {
            // Also sets currentOrientation, so every call with the defaults resets it to Bow.
            currentOrientation = orientation;
            selectingImage.sprite = sprite;
            // A null sprite hides the image.
            selectingImage.enabled = sprite != null;
            // Size in cells times GridSize; for example, a 2×3 part with a GridSize of 32 is
            // 64×96.
            selectingImage.rectTransform.sizeDelta = new Vector2(sizeX, sizeY) * shipGridPanel.GridSize;
            // Each facing step turns the image 90° clockwise; for example value 2 gives −180°.
            selectingImage.rectTransform.localEulerAngles = new Vector3(0, 0, -90 * (int)orientation);
        }

        /// <summary>
        /// Officers show one cell in size and without rotation.
        /// </summary>
        protected void SetSelectingOfficerImage(Sprite sprite)
        {
            SetSelectingImage(sprite);
        }

        /// <summary>
        /// Only weapons and rider bays show the facing arrow.
        /// </summary>
        protected void SetSelectingArrow(PartTypes partType)
        {
            SetSelectingArrow(partType == PartTypes.Weapon || partType == PartTypes.RiderBay);
        }

        protected void SetSelectingArrow(bool isActive)
        {
            selectingArrow.SetActive(isActive);
        }

        protected virtual void SetMouseSection(MouseSectionType type)
        {
            switch (type)
            {
                case MouseSectionType.None:
                    SetMouseRows(null, null, null);
                    break;
                case MouseSectionType.Hover_Cargo:
                    // Hover hints are skipped while something is held, so the hints for the held
                    // item stay.
                    if (selectingPart != null || selectingOfficer != null) return;
                    SetMouseRows("hangar_select", null, null);
                    break;
                case MouseSectionType.Hover_ShipGrid:
                case MouseSectionType.Hover_OfficerSlot:
                    if (selectingPart != null || selectingOfficer != null) return;
                    SetMouseRows("hangar_select", "hangar_remove", null);
                    break;
                // Only a held weapon shows the middle-button row.
                case MouseSectionType.Select_Weapon:
                    SetMouseRows("hangar_place", "hangar_cancel", "hangar_rotate");
                    break;
                case MouseSectionType.Select_Shippart:
                    SetMouseRows("hangar_place", "hangar_cancel", null);
                    break;
                case MouseSectionType.Select_Officer:
                    SetMouseRows("hangar_assign", "hangar_cancel", null);
                    break;
                case MouseSectionType.Transfermode:
                    SetMouseRows("hangar_selectdeselect", "hangar_deselectall", null);
                    break;
            }
        }

        /// <summary>
        /// A null key hides its row and leaves its text as it was; the other keys are looked up in
        /// the localization table.
        /// </summary>
        private void SetMouseRows(string leftKey, string rightKey, string middleKey)
        {
            leftClickRow.SetActive(leftKey != null);
            rightClickRow.SetActive(rightKey != null);
            middleClickRow.SetActive(middleKey != null);
            if (leftKey != null) leftClickActionText.text = LocalizationManager.Inst.GetLocalizedValue(leftKey);
            if (rightKey != null) rightClickActionText.text = LocalizationManager.Inst.GetLocalizedValue(rightKey);
            if (middleKey != null) middleClickActionText.text = LocalizationManager.Inst.GetLocalizedValue(middleKey);
        }

        #endregion

        #region Ship

        /// <summary>
        /// On draws the bare frame in the picker's two colours. Off draws the full ship again from
        /// the part list and the renderer ship's officers.
        /// </summary>
        protected virtual void OnToggleColorPalette(bool isOn)
        {
            if (isOn)
            {
                shipRendererSprite.SetupAirframe(currentAirship.FrameId, colorPicker.Color1, colorPicker.Color2);
            }
            else
            {
                shipRendererSprite.SetupShip(currentShipData, shipPart, shipRendererSprite.airship.OfficerSkillSystem.Officers.Select(GetOfficerSaveDataByOfficer).Where(o => o != null).ToList());
            }
        }

        /// <summary>
        /// The picker edits one of the ship's two colours at a time.
        /// </summary>
        protected virtual void OnChangeShipColor(Color color)
        {
            // Index 0 edits the first colour, and any other index edits the second. The picker,
            // the ship data and the renderer are kept in step.
            if (colorPicker.CurrentColorIndex == 0)
            {
                colorPicker.Color1 = color;
                currentShipData.ShipColor1 = color;
                shipRendererSprite.SetColor1(color);
            }
            else
            {
                colorPicker.Color2 = color;
                currentShipData.ShipColor2 = color;
                shipRendererSprite.SetColor2(color);
            }
            IsChangePart = true;
        }

        private void OnChangeShipName(string shipName)
        {
            // A name equal to the ship's current localized name is not a change and is ignored.
            if (currentShipData == null || shipName == LocalizationManager.Inst.GetLocalizedValue(currentShipData.GetShipName()))
            {
                return;
            }
            currentShipData.ShipName = shipName;
            currentPointer.GetShip().ShipName = shipName;
            shipDetailPanel.UpdateText();
            IsChangePart = true;
        }

        /// <summary>
        /// The same panel refresh as RebuildAirship, without rebuilding the ship; officer changes
        /// use it.
        /// </summary>
        private void UpdateShipPanels()
        {
            statusPanel.SetupTotalPerformanceGUI();
            shipStatSubPanel.UpdateText();
            shipDetailPanel.UpdateText();
        }

        /// <summary>
        /// Hides or shows the editor, as the test drive does while the ship is flown.
        /// </summary>
        public void SetCanvasRender(bool isRender)
        {
            mainCanvas.enabled = isRender;
            shipGridPanel.SetEnableCanvas(isRender);
        }

        /// <summary>
        /// Children named with a leading "*" are templates and stay.
        /// </summary>
        protected void ClearChildren(Transform parent)
        {
            // Destroy takes effect at the end of the frame, so childCount and the indices stay
            // fixed while the loop runs.
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform child = parent.GetChild(i);
                if (!child.name.StartsWith("*"))
                {
                    Destroy(child.gameObject);
                }
            }
        }

        #endregion
    }
}
