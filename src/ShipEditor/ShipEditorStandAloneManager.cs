/*
 * Runs a standalone editor for the preset ship list and airframe grids, moving through the State
 * values. ChangeState shows one panel and rebuilds its content, while OnOK and OnBack pick the
 * next state from the current one. Ship slots come from ShipDefaultDataManager, with the list
 * index used as the ship ID. Choosing a slot loads its layout and officers into the shared fields
 * currentShipData, shipPart and shipOfficers, and Save writes them back under that index. The
 * airframe path edits the cell types of a frame grid, rebuilds the grid on each resize, and writes
 * it out with SaveFrameGrid.
 */
using System.Collections.Generic;
using System.Linq;
using GameData.Officers;
using GameData.ShipParts;
using PlayerData.Inventory;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using System.Threading.Tasks;
using UnityEngine.InputSystem;

namespace ShipEditor
{
    /// <summary>
    /// Specialises BaseShipEditorManager for editing preset data rather than a player's ship. Part
    /// and officer lists come from the global managers, not from an inventory. The inventory-sync
    /// and sound overrides are empty, so placing or removing parts changes only shipPart,
    /// shipOfficers and the grid.
    /// </summary>
    public class ShipEditorStandAloneManager : BaseShipEditorManager
    {
        /// <summary>
        /// Each value matches one branch of ChangeState, which turns on that state's panel and
        /// turns off the others. OnOK, OnBack and OnDeleteShip also switch on the current value.
        /// </summary>
        public enum State
        {
            SelectionState,
            ShipSelection,
            FrameSelection,
            ShipBuilder,
            AirframeBuilder,
            AirframeBuilderSelection
        }


        [SerializeField, Header("Standalone")] 
        private GameObject slotSelectionPanel;
        [SerializeField] private GameObject frameSelectionPanel;
        [SerializeField] private GameObject airframeBuilderSelectionPanel;
        [SerializeField] private Canvas editGridCanvas;
        [SerializeField] private TextMeshProUGUI indexText;
        [SerializeField] private GameObject adminPanel;
        [SerializeField] private GameObject midAdminPanel;


        #region Ship Selection

        [SerializeField, Header("SlotSelection")] 
        private int maxSaveSlot;

        [SerializeField] private RectTransform slotTemplate;
        [SerializeField] private RectTransform slotParent;
        [SerializeField] private Color savedTextCol;
        [SerializeField] private Color emptTextCol;
        [SerializeField] private InputField searchShipInput;
        [SerializeField] private Toggle isSearchShipId;
        [SerializeField] private Toggle isSearchShipName;
        [SerializeField] private Toggle isSearchFrameId;
        [SerializeField] private Toggle isSearchFrameName;
        [SerializeField] private List<RectTransform> slotObject;
        [SerializeField] private Button createNewButton;
        [SerializeField] private Button editShipButton;
        #endregion


        #region Frame Selection

        [SerializeField, Header("FrameSelection")]
        private RectTransform frameSlotTemplate;
        [SerializeField] private RectTransform frameSlotParent;
        [SerializeField] private InputField searchFrameInput;
        [SerializeField] private Toggle isSearchFrameId_F;
        [SerializeField] private Toggle isSearchPrefabId_F;
        [SerializeField] private Toggle isSearchFrameName_F;
        [SerializeField] private List<RectTransform> frameObject;
        [SerializeField] private Button frameSelectionOKButton;
        [SerializeField] private Button frameSelectionBackButton;
        private int selectingFrameSlot;

        #endregion

        #region Airframe Selection

        [SerializeField, Header("AirFrameBuilderSelection")]
        private InputField searchFrameBilderInput;
        [SerializeField] private Toggle isSearchFrameId_FB;
        [SerializeField] private Toggle isSearchPrefabId_FB;
        [SerializeField] private Toggle isSearchFrameName_FB;
        [SerializeField] private List<RectTransform> frameBuilderObject;
        [SerializeField] private Button airframeBuilderOKButton;
        public List<RectTransform> FrameBuilderObject { get => frameBuilderObject; set => frameBuilderObject = value; }

        #endregion
        

        [SerializeField, Header("Airframe Editor")] private AirframeDataPanel airframeDataPanel;
        
        #region Frame Grid Count

        [SerializeField, Header("Frame Grid Count")]
        private TMP_InputField rowCountText;

        [SerializeField] private TMP_InputField columnCountText;
        [SerializeField] private Button AddColumnButton;
        [SerializeField] private Button RemoveColumnButton;
        [SerializeField] private Button AddRowButton;
        [SerializeField] private Button RemoveRowButton;

        #endregion

        #region Edit Grid Magic Number

        [SerializeField, Header("Edit Grid Type Toggle")]
        private List<EditGridTypeToggle> editTypeToggleList;

        #endregion

        #region Ship Save Button

        [SerializeField, Header("Ship Save Button")]
        private Button saveGridButton;

        [SerializeField] private Button savePartButton;

        #endregion

        #region Save Confirmation

        [SerializeField, Header("Confirmation Popup")]
        private GameObject deleteShipConfirmationPanel;

        [SerializeField] private GameObject changingShipConfirmationPanel;
        [SerializeField] private GameObject switchToAirframeEditorConfirmationPanel;

        [SerializeField, Header("Confirmation Button")]
        private Button confirmationSaveGridButton;

        [SerializeField] private Button confirmationSavePartButton;
        [SerializeField] private Button confirmationDeleteShipButton;
        [SerializeField] private Button confirmationChangingShipButton;
        [SerializeField] private Button confirmationSwitchToAirFrameEditorButton;

        [SerializeField, Header("Admin Buttons")]
        private Button midShipSelectionButton;

        [SerializeField] private Button shipSelectionButton;
        [SerializeField] private Button midAirframeEditorButton;
        [SerializeField] private Button airframeEditorButton;


        #endregion

        /// <summary>
        /// Set only by ChangeState. It chooses the branch taken by OnOK, OnBack and OnDeleteShip,
        /// and it is rechecked by the async slot builder and by OnUserGridEnter.
        /// </summary>
        private State currentState;
        private string shipNameKey;
        /// <summary>
        /// Incremented at the start of each GenerateShipSlot run. After each await, a pending run
        /// compares its own copy with this field and stops when a newer run has started.
        /// </summary>
        private int shipSlotGeneration;

        /// <summary>
        /// The setter also sets the grid save button's enabled flag from the value. ChangeState
        /// resets the flag to false on entering a builder, and SaveFrameGrid resets it after
        /// writing.
        /// </summary>
        public override bool IsChangeGrid
        {
            get => isChangeGrid;
            set
            {
                isChangeGrid = value;
                saveGridButton.enabled = isChangeGrid;
            }
        }

        /// <summary>
        /// Works like IsChangeGrid, but for the part save button. Save clears it, and
        /// OnClickToggleAdmin and OnClickEditAirframe read it to decide whether to ask for
        /// confirmation first.
        /// </summary>
        public override bool IsChangePart
        {
            get => isChangePart;
            set
            {
                isChangePart = value;
                savePartButton.enabled = isChangePart;
            }
        }
        
        protected override void Awake()
        {
            base.Awake();
        }

        /// <summary>
        /// base.Start runs first so that the base setup is done before the grid-type toggles are
        /// made interactable and the toggle cache is built. The editor then opens in
        /// SelectionState, which shows the middle admin panel.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            SetActiveGridTypeGrp(true);
            InitCacheToggleDict();
            
            ChangeState(State.SelectionState);
            
            adminPanel.SetActive(true);
            indexText.transform.parent.gameObject.SetActive(true);
        }
        
        /// <summary>
        /// While the main canvas is disabled the base per-frame update is skipped entirely, so no
        /// grid or input handling runs.
        /// </summary>
        protected override void Update()
        {
            if(!(mainCanvas.enabled==true)){

                return;
            }
            base.Update();
        }

        /// <summary>
        /// Wires every control to its handler after the base listeners. The search fields refilter
        /// on each keystroke or toggle change, and the row and column fields apply only when
        /// editing ends.
        /// </summary>
        protected override void AddUIListener()
        {
            base.AddUIListener();
            foreach (EditGridTypeToggle editTypeToggle in editTypeToggleList)
            {
                // Since C# 5 the foreach variable is a fresh copy on each pass, so each lambda
                // passes its own toggle to OnSwitchGridType.
                editTypeToggle.Toggle.onValueChanged.AddListener(b => OnSwitchGridType(editTypeToggle));   
            }
            
            #region Slot Selection

            searchShipInput.onValueChanged.AddListener(b => SearchShipSlot());
            isSearchShipId.onValueChanged.AddListener(b => SearchShipSlot());
            isSearchShipName.onValueChanged.AddListener(b => SearchShipSlot());
            isSearchFrameId.onValueChanged.AddListener(b => SearchShipSlot());
            isSearchFrameName.onValueChanged.AddListener(b => SearchShipSlot());
            searchFrameInput.onValueChanged.AddListener(b => SearchFrameSlot());
            isSearchFrameId_F.onValueChanged.AddListener(b => SearchFrameSlot());
            isSearchPrefabId_F.onValueChanged.AddListener(b => SearchFrameSlot());
            isSearchFrameName_F.onValueChanged.AddListener(b => SearchFrameSlot());
            
            searchFrameBilderInput.onValueChanged.AddListener(b => SearchFrameBuilderSlot());
            isSearchFrameId_FB.onValueChanged.AddListener(b => SearchFrameBuilderSlot());
            isSearchPrefabId_FB.onValueChanged.AddListener(b => SearchFrameBuilderSlot());
            isSearchFrameName_FB.onValueChanged.AddListener(b => SearchFrameBuilderSlot());
            #endregion
            
            #region Ship Size Button

            // onEndEdit passes the field text to SetRow and SetColumn, which parse it as an
            // integer.
            rowCountText.onEndEdit.AddListener(SetRow);
            columnCountText.onEndEdit.AddListener(SetColumn);
            AddColumnButton.onClick.AddListener(() => EditColumn(true));
            RemoveColumnButton.onClick.AddListener(() => EditColumn(false));
            AddRowButton.onClick.AddListener(() => EditRow(true));
            RemoveRowButton.onClick.AddListener(() => EditRow(false));

            #endregion

            #region Confirmation

            confirmationSaveGridButton.onClick.AddListener(SaveFrameGrid);
            confirmationSavePartButton.onClick.AddListener(OnSave);
            // The ship is deleted first, and then OnBack runs while the state is still
            // ShipSelection, which moves the editor on to FrameSelection.
            confirmationDeleteShipButton.onClick.AddListener(
                () =>
                {
                    OnDeleteShip();
                    OnBack();

                });
            
            // Confirming a ship change calls the same method that OnClickToggleAdmin calls when
            // there are no unsaved part changes.
            confirmationChangingShipButton.onClick.AddListener(()=>ReloadInventoryIcon(true));
            confirmationSwitchToAirFrameEditorButton.onClick.AddListener(SelectAirframe);
            midShipSelectionButton.onClick.AddListener(()=>OnClickToggleAdmin(changingShipConfirmationPanel));
            shipSelectionButton.onClick.AddListener(()=>OnClickToggleAdmin(changingShipConfirmationPanel));
            midAirframeEditorButton.onClick.AddListener(()=>OnClickEditAirframe(switchToAirframeEditorConfirmationPanel));
            airframeEditorButton.onClick.AddListener(()=>OnClickEditAirframe(switchToAirframeEditorConfirmationPanel));

            #endregion


            // OnBack in ShipSelection moves to FrameSelection, so this button starts a new ship by
            // choosing a frame.
            createNewButton.onClick.AddListener(OnBack);
            editShipButton.onClick.AddListener(OnOK);
            airframeBuilderOKButton.onClick.AddListener(OnOK);
            frameSelectionOKButton.onClick.AddListener(OnOK);
            frameSelectionBackButton.onClick.AddListener(OnBack);
        }


        /// <summary>
        /// Each branch sets the same set of panels on or off, so the order of calls between states
        /// does not leave a stray panel showing. The selection branches clear the slot parent and
        /// rebuild it, so the slot lists are regenerated on every entry.
        /// </summary>
        public void ChangeState(State state)
        {
            currentState = state;

            switch (currentState)
            {
                case State.SelectionState:
                    midAdminPanel.SetActive(true);
                    slotSelectionPanel.SetActive(false);
                    frameSelectionPanel.SetActive(false);
                    
                    airframeBuilderSelectionPanel.SetActive(false);
                    blocker.SetActive(true);
                    break;
                case State.ShipSelection:
                    midAdminPanel.SetActive(false);
                    slotSelectionPanel.SetActive(true);
                    frameSelectionPanel.SetActive(false);
                    
                    airframeBuilderSelectionPanel.SetActive(false);
                    blocker.SetActive(true);
                    // Old clones are destroyed before regeneration. Without this, each entry would
                    // append a second copy of every slot under the parent.
                    ClearChildren(slotParent.transform);
                    GenerateShipSlot();
                    break;
                case State.FrameSelection:
                    midAdminPanel.SetActive(false);
                    slotSelectionPanel.SetActive(false);
                    frameSelectionPanel.SetActive(true);
                    
                    airframeBuilderSelectionPanel.SetActive(false);
                    blocker.SetActive(true);
                    ClearChildren(frameSlotParent.transform);
                    GenerateFrameSlot();
                    break;
                case State.AirframeBuilderSelection:
                    midAdminPanel.SetActive(false);
                    slotSelectionPanel.SetActive(false);
                    frameSelectionPanel.SetActive(false);
                    
                    airframeBuilderSelectionPanel.SetActive(true);
                    blocker.SetActive(true);
                    // The airframe panel builds its own slot list. OnOK later reads its
                    // selectingFrameSlot, not this class's field.
                    airframeDataPanel.GeneratePrefabID();
                    airframeDataPanel.GenerateFrameSlot();
                    break;
                
                case State.ShipBuilder:
                    midAdminPanel.SetActive(false);
                    slotSelectionPanel.SetActive(false);
                    frameSelectionPanel.SetActive(false);
                    airframeDataPanel.gameObject.SetActive(false);
                    
                    airframeBuilderSelectionPanel.SetActive(false);
                    blocker.SetActive(false);
                    
                    
                    // Requires currentPointer to hold a loaded ship, set by
                    // LoadDataFromStreamingAssets or CreateNewShipAtStreamingAssets before this
                    // state is entered.
                    Airship ship = currentPointer.GetShip();
                    ship.PartSystem.RepairAllParts();
                    shipGridPanel.SetupAirshipPointer(currentPointer);
                    // The grid mode is reset before the grid is rebuilt, so a leftover edit mode
                    // from the previous state does not apply to the new grid.
                    SetGridModeCycle((int)EditGridMode.Default);
                    shipGridPanel.GenerateGrid(ship.GetShipWidth(), ship.GetShipLength());
                    shipGridPanel.SetupPartList(shipPart);
                    shipGridPanel.SetupButtonsGridListener(OnUserGridClick, OnUserGridEnter, OnUserGridExit);
                    GenerateOfficerSlot();
                    
                    // Turning the tab off and then on forces its onValueChanged to fire even if it
                    // was already on, because a Unity Toggle raises the event only when its value
                    // changes.
                    defaultPartTab.isOn = false;
                    defaultPartTab.isOn = true;
                    
                    // Clears any part or officer picked in the previous state, so the first click
                    // on the new grid places nothing.
                    selectingPart = null;
                    selectingOfficer = null;
                    selectingItemUUID = -1;

                    // Ship mode saves parts only. Grid-type editing stays on its canvas, which is
                    // disabled here.
                    saveGridButton.gameObject.SetActive(false);
                    savePartButton.gameObject.SetActive(true);
                    editGridCanvas.enabled = false;
                    gridTypeGroup.gameObject.SetActive(true);
                    undoButton.gameObject.SetActive(true);
                    redoButton.gameObject.SetActive(true);
                    columnCountText.text = ship.GetShipWidth().ToString();
                    rowCountText.text = ship.GetShipLength().ToString();

                    // Resetting both flags also disables both save buttons through the property
                    // setters, until the next edit.
                    IsChangeGrid = false;
                    IsChangePart = false;
                    break;
                case State.AirframeBuilder:
                    midAdminPanel.SetActive(false);
                    slotSelectionPanel.SetActive(false);
                    frameSelectionPanel.SetActive(false);
                    
                    airframeBuilderSelectionPanel.SetActive(false);
                    blocker.SetActive(false);
                    
                    Airship ship2 = currentPointer.GetShip();
                    shipGridPanel.SetupAirshipPointer(currentPointer);
                    SetGridModeCycle((int)EditGridMode.Default);
                    shipGridPanel.GenerateGrid(ship2.GetShipWidth(), ship2.GetShipLength());
                    shipGridPanel.SetupButtonsGridListener(OnUserGridClick, OnUserGridEnter, OnUserGridExit);
                    // Airframe mode edits cell types only, so the officer slot list is emptied and
                    // its buttons are destroyed.
                    officerSlotButtons = new List<OfficerSlotButton>();
                    ClearChildren(officerGroup);
                    defaultPartTab.isOn = false;
                    defaultPartTab.isOn = true;

                    selectingPart = null;
                    selectingOfficer = null;
                    selectingItemUUID = -1;

                    // The reverse of ShipBuilder: the grid save button and airframe data panel are
                    // shown, the part save button is hidden, and the grid-type canvas is enabled.
                    saveGridButton.gameObject.SetActive(true);
                    savePartButton.gameObject.SetActive(false);
                    airframeDataPanel.gameObject.SetActive(true);
                    editGridCanvas.enabled = true;
                    gridTypeGroup.gameObject.SetActive(true);
                    undoButton.gameObject.SetActive(true);
                    redoButton.gameObject.SetActive(true);
                    columnCountText.text = ship2.GetShipWidth().ToString();
                    rowCountText.text = ship2.GetShipLength().ToString();
                    // The undo and redo buttons were turned on a few lines above; these two calls
                    // leave them hidden in this state.
                    undoButton.gameObject.SetActive(false);
                    redoButton.gameObject.SetActive(false);
                    IsChangeGrid = false;
                    IsChangePart = false;
                    break;
            }
        }

        /// <summary>
        /// Builds a fresh, part-less ship for the given frame ID and enters AirframeBuilder. The
        /// ShipData has black colours and the frame's name as its ship name.
        /// </summary>
        public void ReloadFrame(int frameID,string prefabID="")
        {


            // The current ship is destroyed here only when a prefab ID is given. OnOK passes an
            // empty one because SelectAirframe has already removed the ship.
            if(prefabID != string.Empty){
                Destroy(currentPointer.GetShip().gameObject);
            }

            ShipData newFrame = new ShipData
            {
                FrameId = frameID,
                ShipName = AirframesManager.Inst.GetFramenameByID(frameID),
                ShipColor1 = Color.black,
                ShipColor2 = Color.black
            };


            // The name field is filled from the localized frame name, and is filled again below if
            // the instantiated ship has its own name.
            shipNameInput.text = LocalizationManager.Inst.GetLocalizedValue(newFrame.ShipName);
            currentShipData = newFrame;
            colorPicker.Color1 = currentShipData.ShipColor1;
            colorPicker.Color2 = currentShipData.ShipColor2;
            Airship airship = AirshipManager.Inst.InstantiateAirship(currentShipData.FrameId,
                currentShipData.ShipColor1, currentShipData.ShipColor2, Color.clear, "", false);
            if(prefabID != string.Empty){
                airship.PrefabId = prefabID;
            }
            // Temporarily use ShipEditor, for program not to recognize it as squad member and try to repair 

            airship.controlMode = AirshipControlMode.ShipEditor;
            // Fresh empty lists stand for the parts and officers, because an airframe is edited
            // with no parts installed.
            shipPart = new List<PartSaveData>();
            shipOfficers = new List<OfficerSaveData>();

            // This is the same tag that the ship-loading paths below set, so every editor ship
            // gets the same faction tag.
            airship.transform.tag = "WhiteFaction";
            currentPointer = new AirshipPointer(airship);
            statusPanel.SetupAirshipPointer(currentPointer);
            if (currentPointer.GetShip().ShipName != null)
            {
                shipNameInput.text = LocalizationManager.Inst.GetLocalizedValue(currentPointer.GetShip().ShipName);
            }

            statusPanel.SetupTotalPerformanceGUI();
            shipStatSubPanel.SetupAirshipPointer(currentPointer);
            shipStatSubPanel.UpdateText();
            shipDetailPanel.SetupAirshipData(currentShipData);
            shipDetailPanel.SetupShipDetailData(new ShipDetailData());
            shipDetailPanel.UpdateText();
            // A null grid argument is passed; EditColumn and EditRow pass a ShipGridData built
            // from the current cells.
            airship.InitShipGrid(currentShipData.FrameId, null);
            ChangeState(State.AirframeBuilder);
        }

        #region Ship Selection

        /// <summary>
        /// Builds one toggle row per non-obsolete preset ship; the row shows the ship's index,
        /// frame, localized name and fleet usage count. When the error toggle is on, each row also
        /// awaits a part check and then a power check before it is added. Because it is async void,
        /// a second call can start while the first is suspended; the generation check then ends the
        /// older run.
        /// </summary>
        private async void GenerateShipSlot()
        {
            // Pre-increment gives this run a unique number. For example, if the user deletes a
            // ship while run 3 is awaiting, run 4 begins and run 3 returns at its next check.
            int generation = ++shipSlotGeneration;
            if (slotObject != null)
            {
                slotObject.Clear();
            }

            // The template stays hidden; only clones are shown, and each clone name has its
            // asterisks removed.
            slotTemplate.gameObject.SetActive(false);
            selectingShipId = -1;
            for (int i = 0; i < ShipDefaultDataManager.Inst.Ships.Count; i++)
            {
                // Obsolete ships are skipped but keep their place in the list, so IDs stay equal
                // to list indices. With five ships where index 2 is obsolete, the rows read 0, 1,
                // 3, 4.
                if (ShipDefaultDataManager.Inst.Ships[i].isObsolete) continue;
                RectTransform clone = Instantiate(slotTemplate);
                clone.SetParent(slotParent, false);
                clone.gameObject.SetActive(true);
                clone.name = clone.name.Replace("*", "");
                // A per-iteration copy is used so that each toggle closure keeps its own index and
                // not the final loop value.
                int shipId = i;
                clone.GetComponent<Toggle>().onValueChanged.AddListener(b =>
                {
                    if (b) selectingShipId = shipId;
                });
                clone.Find("ShipId").GetComponent<Text>().text = i.ToString();
                clone.Find("FrameName").GetComponent<Text>().text =
                    AirframesManager.Inst.GetFramenameByID(ShipDefaultDataManager.Inst.Ships[i].FrameId);
                clone.Find("FrameId").GetComponent<Text>().text = ShipDefaultDataManager.Inst.Ships[i].FrameId.ToString();
                
                var shipNameText = clone.Find("Name").GetComponent<Text>();
                // Builds the localization key from the index, for example "ship_7_shipname" for
                // index 7. The stored name is overwritten in memory when it differs from this key.
                var shipName = $"ship_{shipId.ToString()}_shipname";
                shipNameKey = shipName;
                if (ShipDefaultDataManager.Inst.Ships[i].GetShipName()!= shipName)
                {
                    ShipDefaultDataManager.Inst.Ships[i].ShipName = shipName;
                }
                
                shipNameText.text = LocalizationManager.Inst.GetLocalizedValue(ShipDefaultDataManager.Inst.Ships[i].GetShipName());

                var usingFleet = clone.Find("UsingFleet").GetComponent<Text>();
                var using_fleet_num_count = 0;
                // Counts every occurrence of this index across all fleets. A ship listed twice in
                // one fleet counts twice. Fleet IDs are strings, parsed with int.Parse.
                foreach (var str in FleetDataManager.Inst.GetFleetIDList())
                {
                    var fleet = FleetDataManager.Inst.GetShipsByID(int.Parse(str));
                    foreach (int fleetShipIndex in fleet)
                    {
                        if (i == fleetShipIndex)
                        {
                            using_fleet_num_count++;
                        }
                    }
                }
                usingFleet.text = using_fleet_num_count.ToString();
                

                // Both checks write to the shared fields currentShipData, shipPart and
                // shipOfficers. That is why ships are checked one after another, and why OnOK
                // reloads these fields after a ship is chosen.
                if (ManageAirShipTool.inst.checkErrorToggle.isOn)
                {
                    
                    var errorToggle = clone.Find("IsError").GetComponent<Toggle>();
                    // The power check runs only if the part check found no error. The checks are
                    // awaited one ship at a time.
                    bool isError = await CheckErrorShipPart(i);
                    // Stops if a newer slot build started or the user left ShipSelection during
                    // the await. In that case the clone is not added to slotObject.
                    if (generation != shipSlotGeneration || currentState != State.ShipSelection) return;
                    if (!isError) isError = await CheckErrorShipPower(i);
                    if (generation != shipSlotGeneration || currentState != State.ShipSelection) return;
                    errorToggle.isOn = isError;
                }

                // Rows are added only after their checks finish, so the search methods see only
                // rows that are complete.
                slotObject.Add(clone);
            }
        }

        /// <summary>
        /// Builds one toggle row per airframe ID from AirframesManager, showing the frame ID, the
        /// prefab ID, the name and a count of preset ships.
        /// </summary>
        private void GenerateFrameSlot()
        {
            if (frameObject != null)
            {
                frameObject.Clear();
            }

            frameSlotTemplate.gameObject.SetActive(false);
            selectingFrameSlot = -1;
            // IDs come back as strings and are parsed with int.Parse for each lookup, so each
            // entry must be integer text.
            var frameIDs = AirframesManager.Inst.GetAirframeidList().ToArray();
            for (int i = 0; i < frameIDs.Length; i++)
            {
                RectTransform clone = Instantiate(frameSlotTemplate);
                clone.SetParent(frameSlotParent, false);
                clone.gameObject.SetActive(true);
                clone.name = clone.name.Replace("*", "");
                // The toggle stores the row position i, not the parsed frame ID. OnOK uses this
                // position as the FrameId of the new ship.
                int slot = i;
                clone.GetComponent<Toggle>().onValueChanged.AddListener(b =>
                {
                    if (b) selectingFrameSlot = slot;
                });
                clone.Find("FrameId").GetComponent<Text>().text = frameIDs[i];
                clone.Find("PrefabId").GetComponent<Text>().text = AirframesManager.Inst.GetPrefabsidByID(int.Parse(frameIDs[i]));
                clone.Find("Name").GetComponent<Text>().text =
                    AirframesManager.Inst.GetFramenameByID(int.Parse(frameIDs[i]));

                var usingFleet = clone.Find("UsingShip").GetComponent<UnityEngine.UI.Text>();
                var using_fleet_num_count = 0;
                // Counts the preset ships whose FrameId equals the row position i, obsolete ones
                // included.
                foreach (var presetShip in ShipDefaultDataManager.Inst.Ships)
                {
                    if (presetShip.FrameId == i)
                    {
                        using_fleet_num_count++;
                    }
                }

                usingFleet.text = using_fleet_num_count.ToString();

                frameObject.Add(clone);
            }
        }

        /// <summary>
        /// An empty query shows every row. Otherwise every row is hidden first and then re-shown if
        /// any enabled field contains the query as a case-sensitive substring. For example, "1"
        /// with only the ship ID toggle on shows IDs 1, 10, 21 and so on; with no toggle on,
        /// nothing is shown.
        /// </summary>
        public void SearchShipSlot()
        {
            if (string.IsNullOrEmpty(searchShipInput.text))
            {
                foreach (var slot in slotObject)
                {
                    slot.gameObject.SetActive(true);
                }
            }
            else
            {
                // Hiding every row first is needed because the checks below only ever turn rows
                // on.
                foreach (var slot in slotObject)
                {
                    slot.gameObject.SetActive(false);
                }
                // The checks are ORed: a row matched by one field stays visible even if later
                // fields do not match.
                foreach (var slot in slotObject)
                {
                    if (isSearchShipName.isOn)
                    {
                        if (slot.Find("Name").GetComponent<Text>().text.Contains(searchShipInput.text))
                        {
                            slot.gameObject.SetActive(true);
                        }
                    }
                    if (isSearchShipId.isOn)
                    {
                        if (slot.Find("ShipId").GetComponent<Text>().text.Contains(searchShipInput.text))
                        {
                            slot.gameObject.SetActive(true);
                        }
                    }
                    if (isSearchFrameId.isOn)
                    {
                        if (slot.Find("FrameId").GetComponent<Text>().text.Contains(searchShipInput.text))
                        {
                            slot.gameObject.SetActive(true);
                        }
                    }
                    if (isSearchFrameName.isOn && slot.Find("FrameName").GetComponent<Text>().text.Contains(searchShipInput.text))
                    {
                        slot.gameObject.SetActive(true);
                    }
                }
            }
        }


        /// <summary>
        /// Works like SearchShipSlot for the frame rows, matching the name, frame ID and prefab ID
        /// fields against searchFrameInput.
        /// </summary>
        public void SearchFrameSlot()
        {
            if (string.IsNullOrEmpty(searchFrameInput.text))
            {
                foreach (var slot in frameObject)
                {
                    slot.gameObject.SetActive(true);
                }
            }
            else
            {
                foreach (var slot in frameObject)
                {
                    slot.gameObject.SetActive(false);
                }
                foreach (var slot in frameObject)
                {
                    if (isSearchFrameName_F.isOn)
                    {
                        if (slot.Find("Name").GetComponent<Text>().text.Contains(searchFrameInput.text))
                        {
                            slot.gameObject.SetActive(true);
                        }
                    }
                    if (isSearchFrameId_F.isOn)
                    {
                        if (slot.Find("FrameId").GetComponent<Text>().text.Contains(searchFrameInput.text))
                        {
                            slot.gameObject.SetActive(true);
                        }
                    }
                    if (isSearchPrefabId_F.isOn)
                    {
                        if (slot.Find("PrefabId").GetComponent<Text>().text.Contains(searchFrameInput.text))
                        {
                            slot.gameObject.SetActive(true);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Filters the airframe-builder rows held in FrameBuilderObject, which are filled from
        /// outside this class through the public property. The show and hide rules are the same as
        /// for the other two searches.
        /// </summary>
        public void SearchFrameBuilderSlot()
        {
            if (string.IsNullOrEmpty(searchFrameBilderInput.text))
            {
                foreach (var slot in frameBuilderObject)
                {
                    slot.gameObject.SetActive(true);
                }
            }
            else
            {
                foreach (var slot in frameBuilderObject)
                {
                    slot.gameObject.SetActive(false);
                }
                foreach (var slot in frameBuilderObject)
                {
                    if (isSearchFrameName_FB.isOn)
                    {
                        if (slot.Find("Name").GetComponent<Text>().text.Contains(searchFrameBilderInput.text))
                        {
                            slot.gameObject.SetActive(true);
                        }
                    }
                    if (isSearchFrameId_FB.isOn)
                    {
                        if (slot.Find("FrameId").GetComponent<Text>().text.Contains(searchFrameBilderInput.text))
                        {
                            slot.gameObject.SetActive(true);
                        }
                    }
                    if (isSearchPrefabId_FB.isOn)
                    {
                        if (slot.Find("PrefabId").GetComponent<Text>().text.Contains(searchFrameBilderInput.text))
                        {
                            slot.gameObject.SetActive(true);
                        }
                    }
                }
            }
        }
        #endregion


        ///<summary>
        /// Override from Base Ship Editor
        /// </summary>

        protected override Dictionary<int, string> GetPartTypeItems(PartTypes type)
        {
            // Builds a dictionary keyed 0, 1, 2 and so on, in the order PartManager returns IDs. A
            // type with no case below leaves itemIDs empty and gives an empty dictionary.
            Dictionary<int, string> retDic = new Dictionary<int, string>();
            List<string> itemIDs = new List<string>();
            int cnt = 0;

            switch (type)
            {
                case PartTypes.Weapon:
                    itemIDs = PartManager.Inst.GetAllPartId(PartTypes.Weapon);
                    break;
                case PartTypes.PowerPlant:
                    itemIDs = PartManager.Inst.GetAllPartId(PartTypes.PowerPlant);
                    break;
                case PartTypes.Command:
                    itemIDs = PartManager.Inst.GetAllPartId(PartTypes.Command);
                    break;
                case PartTypes.Engine:
                    itemIDs = PartManager.Inst.GetAllPartId(PartTypes.Engine);
                    break;
                case PartTypes.Protection:
                    itemIDs = PartManager.Inst.GetAllPartId(PartTypes.Protection);
                    break;
                case PartTypes.Storage:
                    itemIDs = PartManager.Inst.GetAllPartId(PartTypes.Storage);
                    break;
                case PartTypes.RiderBay:
                    itemIDs = PartManager.Inst.GetAllPartId(PartTypes.RiderBay);
                    break;
            }

            // For example, IDs ["w1","w2"] become {0:"w1", 1:"w2"}. The keys are positions, not
            // part IDs.
            foreach (string itemID in itemIDs)
            {
                retDic.Add(cnt, itemID);
                cnt++;
            }
            
            return retDic;
        }

        /// <summary>
        /// Uses one running counter across every PartTypes value, so keys stay unique and
        /// contiguous. The same ID returned under two types would appear twice, under different
        /// keys.
        /// </summary>
        protected override Dictionary<int, string> GetAllPartItems()
        {
            Dictionary<int, string> retDic = new Dictionary<int, string>();

            int cnt = 0;
            foreach (PartTypes partType in System.Enum.GetValues(typeof(PartTypes)))
            {
                foreach (string itemID in PartManager.Inst.GetAllPartId(partType))
                {
                    retDic.Add(cnt, itemID);
                    cnt++;
                }
            }
            return retDic;
        }

        protected override void SetupInventoryItemData(Dictionary<int, string> mDic)
        {
            // The dictionary replaces the inventory panel's item data, and its item views are then
            // regenerated.
            inventoryPanel.SetItemsData(mDic, 0);
            inventoryPanel.GenerateInventoryItems(false);
        }

        /// <summary>
        /// Installs the inventory click handler used while the part tab is active. Clicks act only
        /// in Install mode.
        /// </summary>
        protected override void SetupInventoryPartDelegate()
        {
            inventoryPanel.SetDelegate(b =>
            {
                if (inventoryPanelMode == InventoryPanelMode.Install)
                {
                    // An item that is not a ship part has its toggle switched back off, so it
                    // never stays selected.
                    if (b.ItemData.Type != GameData.Item.ItemTypes.ShipPart)
                    {
                        b.Toggle.isOn = false;
                        return;
                    }
                    
                    // The grid mode is reset before the selection so that a clicked part is always
                    // placed in default mode.
                    SetGridModeCycle((int)EditGridMode.Default);
                    selectingPart = PartManager.Inst.GetPartData(b.ItemId);
                    selectingOfficer = null;

                    // The cursor preview image uses the part's footprint size, from SizeX and
                    // SizeY.
                    SetSelectingImage(IconSpriteManager.Inst.GetPartGrid(selectingPart.PartType, b.ItemData.Sprite),
                        selectingPart.SizeX,
                        selectingPart.SizeY);

                    // Weapons get their own mouse section, and every other part type shares the
                    // generic one.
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
                    // Cells that can take this part type are coloured, and the stat panel previews
                    // the change before the part is placed.
                    shipGridPanel.DisplayGridsPlaceableColorFromSelectedPartType(selectingPart.PartType);
                    statusPanel.PreviewStatsChange(selectingPart);
                }
            });

            inventoryPanel.SetDelegateEnter(() =>
            {
                if (inventoryPanelMode == InventoryPanelMode.Install)
                {
                    SetMouseSection(MouseSectionType.Hover_Cargo);
                }
            });
        }

        /// <summary>
        /// Gives every officer from OfficerDataManager, keyed by officer ID. Two officers with the
        /// same ID would make Dictionary.Add throw.
        /// </summary>
        protected override Dictionary<int, OfficersData> GetOffiersInLocation()
        {
            Dictionary<int, OfficersData> retDic = new Dictionary<int, OfficersData>();
            foreach (var officer in OfficerDataManager.Inst.officersDataList)
            {
                retDic.Add(officer.ID, officer);
            }

            return retDic;
        }

        /// <summary>
        /// The officer-tab counterpart of SetupInventoryPartDelegate. A click switches the grid to
        /// officer mode and clears any selected part.
        /// </summary>
        protected override void SetupInventoryOfficerDelegate()
        {
            inventoryPanel.SetDelegate(b =>
            {
                if (inventoryPanelMode == InventoryPanelMode.Install)
                {
                    SwitchEditType(EditGridMode.Officer);
                    selectingPart = null;
                    selectingOfficer = b.Officer;
                    selectingItemUUID = -1;


                    SetSelectingOfficerImage(OfficersManager.Inst.GetOfficerBadgeSprite(selectingOfficer));

                    SetMouseSection(MouseSectionType.Select_Officer);

                    SetSelectingArrow(false);
                    // Highlights only the officer slots that accept this officer's type.
                    HighlightAvailableOfficerSlot(selectingOfficer.OFFICERTYPES);
                }
            });

            inventoryPanel.SetDelegateEnter(() =>
            {
                if (inventoryPanelMode == InventoryPanelMode.Install)
                {
                    SetMouseSection(MouseSectionType.Hover_Cargo);
                }
            });
        }

        /// <summary>
        /// Advances from the current state. ShipSelection loads an existing ship, or falls through
        /// to FrameSelection when the index is out of range or null. FrameSelection creates a ship.
        /// ShipBuilder saves and returns to the list. AirframeBuilderSelection opens the chosen
        /// frame. A missing selection of -1 makes it do nothing.
        /// </summary>
        public void OnOK()
        {
            switch (currentState)
            {
                case State.ShipSelection:
                    if (selectingShipId == -1) 
                        return;

                    // Both the count check and the null check guard the list lookup. Failing
                    // either sends the user to frame selection instead of loading.
                    if (ShipDefaultDataManager.Inst.Ships.Count > selectingShipId 
                        && ShipDefaultDataManager.Inst.Ships[selectingShipId] != null)
                    {
                        currentShipData = ShipDefaultDataManager.Inst.Ships[selectingShipId];
                        shipNameInput.text = LocalizationManager.Inst.GetLocalizedValue(currentShipData.GetShipName());
                        LoadDataFromStreamingAssets();

                        indexText.text = selectingShipId.ToString();
                        ChangeState(State.ShipBuilder);
                    }
                    else
                    {
                        ChangeState(State.FrameSelection);
                    }

                    break;

                case State.FrameSelection:
                    if (selectingFrameSlot == -1) 
                        return;

                    // selectingFrameSlot is a row position from GenerateFrameSlot and is used here
                    // directly as the frame ID.
                    ShipData newFrame = new ShipData
                    {
                        FrameId = selectingFrameSlot,
                        ShipName = AirframesManager.Inst.GetFramenameByID(selectingFrameSlot),
                        ShipColor1 = Color.black,
                        ShipColor2 = Color.black
                    };


                    shipNameInput.text = newFrame.ShipName;
                    currentShipData = newFrame;
                    colorPicker.Color1 = currentShipData.ShipColor1;
                    colorPicker.Color2 = currentShipData.ShipColor2;
                    // The new ship is appended, so IndexOf finds it at the last index, and that
                    // index becomes its ship ID for every save.
                    ShipDefaultDataManager.Inst.Ships.Add(newFrame);
                    selectingShipId = ShipDefaultDataManager.Inst.Ships.IndexOf(newFrame);
                    // Instantiates the ship and saves at once, so the new index has an empty
                    // stored layout before ShipBuilder is entered.
                    CreateNewShipAtStreamingAssets();
                    indexText.text = selectingShipId.ToString();
                    ChangeState(State.ShipBuilder);
                    break;

                // Saves and then returns to the list, which rebuilds every slot and reruns any
                // error checks.
                case State.ShipBuilder:
                    Save();
                    ChangeState(State.ShipSelection);
                    break;
                case State.AirframeBuilderSelection:
                    if (airframeDataPanel.selectingFrameSlot == -1) 
                        return;

                    airframeDataPanel.LoadAirframeData();
                    airframeDataPanel.SetAirframeDataText();
                    // ReloadFrame already ends in ChangeState(AirframeBuilder), so the call below
                    // enters that state a second time.
                    ReloadFrame(airframeDataPanel.selectingFrameSlot,"");
                    indexText.text = airframeDataPanel.selectingFrameSlot.ToString();
                    ChangeState(State.AirframeBuilder);
                    break;
                case State.AirframeBuilder:
                    break;
            }
        }


        /// <summary>
        /// ShipSelection and FrameSelection switch to each other; in the other states it does
        /// nothing.
        /// </summary>
        public void OnBack()
        {
            switch (currentState)
            {
                case State.ShipSelection:
                    ChangeState(State.FrameSelection);
                    break;

                case State.FrameSelection:
                    
                    ChangeState(State.ShipSelection);
                    break;

                case State.ShipBuilder:
                    break;
                case State.AirframeBuilder:
                    break;
            }
        }

        /// <summary>
        /// Works only in ShipSelection with a valid selected index. The ship is marked obsolete
        /// instead of being removed, so the other ships keep their indices and IDs.
        /// </summary>
        public void OnDeleteShip()
        {
            switch (currentState)
            {
                case State.ShipSelection:
                    if (selectingShipId == -1)
                        return;

                    if (ShipDefaultDataManager.Inst.Ships.Count > selectingShipId &&
                        ShipDefaultDataManager.Inst.Ships[selectingShipId] != null)
                    {
                        // The flag is saved to disk at once, and the list is rebuilt so that the
                        // obsolete row disappears.
                        ShipDefaultDataManager.Inst.Ships[selectingShipId].isObsolete = true;
                        ShipDefaultDataManager.Inst.SaveShipDefault();
                        ClearChildren(slotParent.transform);
                        GenerateShipSlot();
                    }

                    break;
                
                case State.FrameSelection:
                case State.ShipBuilder:
                case State.AirframeBuilder:

                    break;
            }
        }

        /// <summary>
        /// Sets whether every grid-type toggle can be clicked. Turning them off also switches them
        /// off; turning them on leaves their isOn values as they are.
        /// </summary>
        private void SetActiveGridTypeGrp(bool active)
        {
            foreach (var toggle in gridTypeGroup.GetComponentsInChildren<Toggle>())
            {
                toggle.interactable = active;
                if (!active)
                {
                    toggle.isOn = active;
                }
            }
        }

        /// <summary>
        /// The four sound hooks are empty, so edits here play no sound.
        /// </summary>
        protected override void PlayInstallingPartSound()
        {
        }

        protected override void PlayInstallingOfficerSound()
        {
        }

        protected override void PlayRotatePartSound()
        {
        }

        protected override void PlayRemovePartSound()
        {
        }

        /////////////////////////////////
        //// Standalone Ship Editor//////
        /////////////////////////////////
        private void LoadDataFromStreamingAssets()
        {
            // Needs currentShipData and selectingShipId to be set first, as OnOK does. It builds
            // the ship, loads its stored parts and officers, and points every stat panel at it.
            Airship airship = AirshipManager.Inst.InstantiateAirship(currentShipData, Color.clear, "", false);
            // Temporarily use ShipEditor, for program not to recognize it as squad member and try to repair 
            airship.transform.tag = "WhiteFaction";
            airship.controlMode = AirshipControlMode.ShipEditor;
            // A ship with no stored layout gets an empty list, so later saves and edits never meet
            // a null shipPart.
            shipPart = ShipPartLayoutDataManager.Inst.GetShipPartLayout(selectingShipId);
            if (shipPart == null)
            {
                shipPart = new List<PartSaveData>();
            }

            shipOfficers = OfficerSaveNPCDataManager.Inst.GetOfficerSaveDataList(selectingShipId);

            // The ship is built from the frame, parts and officers before the pointer is made, so
            // every panel set up below sees the installed parts.
            airship.Init(currentShipData.FrameId, shipPart, shipOfficers);
            airship.PartSystem.RepairAllParts();

            currentPointer = new AirshipPointer(airship);
            statusPanel.SetupAirshipPointer(currentPointer);
            statusPanel.SetupTotalPerformanceGUI();
            shipStatSubPanel.SetupAirshipPointer(currentPointer);
            shipStatSubPanel.UpdateText();
            shipDetailPanel.SetupAirshipData(currentShipData);
            shipDetailPanel.SetupShipDetailData(new ShipDetailData());
            shipDetailPanel.UpdateText();
            // The renderer is given the same lists that the editor edits.
            shipRendererSprite.SetupShip(currentShipData, shipPart, shipOfficers);
        }

        /// <summary>
        /// Like LoadDataFromStreamingAssets, but with empty part and officer lists. It then calls
        /// Save, so the new ship index has stored layout, officers and a name key right away.
        /// </summary>
        private void CreateNewShipAtStreamingAssets()
        {
            Airship airship = AirshipManager.Inst.InstantiateAirship(currentShipData, Color.clear, "", false);
            airship.transform.tag = "WhiteFaction";
            // Temporarily use ShipEditor, for program not to recognize it as squad member and try to repair 
            airship.controlMode = AirshipControlMode.ShipEditor;
            shipPart = new List<PartSaveData>();
            shipOfficers = new List<OfficerSaveData>();

            airship.Init(currentShipData.FrameId, shipPart, shipOfficers);
            airship.PartSystem.RepairAllParts();
            currentPointer = new AirshipPointer(airship);
            statusPanel.SetupAirshipPointer(currentPointer);
            // The name field is filled from the instantiated ship's name, overwriting the value
            // OnOK put there.
            shipNameInput.text = currentPointer.GetShip().ShipName;

            statusPanel.SetupTotalPerformanceGUI();
            shipStatSubPanel.SetupAirshipPointer(currentPointer);
            shipStatSubPanel.UpdateText();
            shipDetailPanel.SetupAirshipData(currentShipData);
            shipDetailPanel.SetupShipDetailData(new ShipDetailData());
            shipDetailPanel.UpdateText();

            Save();
        }

        /// <summary>
        /// Records the hovered cell, runs the base placement preview while a part is selected, and
        /// sets the hover mouse section.
        /// </summary>
        protected override void OnUserGridEnter(int x, int y)
        {
            currentEditGrid = shipGridPanel.UserGridsData[x, y];

            if (selectingPart != null)
            {
                currentEnterGrid = shipGridPanel.UserGridsData[x, y];

                ProcessUserGridEnter(x, y);
            }

            // In ship mode with remove active, moving over a cell that holds a part deletes it, so
            // dragging across the grid clears parts.
            if ((currentState == State.ShipBuilder)
                && shipGridPanel.UserGridsData[x, y].Part != null
                && isRemovePartActive)
            {
                OnDeletePart(x, y, false);
            }

            SetMouseSection(MouseSectionType.Hover_ShipGrid);
        }

        /// <summary>
        /// Makes a level-1 officer record at ship location 0 with UUID "-1", adds it to
        /// shipOfficers and returns it. Parsing the UUID sets selectingItemUUID to -1.
        /// </summary>
        protected override OfficerSaveData GetAddedShipOfficerSaveData(OfficersData officerData, string officerUUID)
        {
            var officerSaveData = new OfficerSaveData()
            {
                BaseID = officerData.ID,
                CurrentEXP = 0,
                VictoryPoint = 0,
                CurrentLevel = 1,
                UUID = "-1",
                Location = new ItemLocation()
                {
                    LocationId = 0,
                    LocationType = LOCATION_TYPES.Ship
                }
            };

            selectingItemUUID = int.Parse(officerSaveData.UUID);
            shipOfficers.Add(officerSaveData);
            return officerSaveData;
        }

        /// <summary>
        /// Removes only the first officer whose BaseID matches. Two officers with the same base ID
        /// leave the second one in the list.
        /// </summary>
        protected override void RemoveShipOfficerSaveData(OfficerSlotButton officerSlotButton)
        {
            int index = shipOfficers.FindIndex(o => o.BaseID == officerSlotButton.OfficerSave.BaseID);
            if (index != -1)
            {
                shipOfficers.RemoveAt(index);
            }
        }

        /// <summary>
        /// Resets the selected ship's stored name to its index key, for example "ship_4_shipname",
        /// so names are always read through localization.
        /// </summary>
        private void GenerateLocalizedKey()
        {
            shipNameKey = $"ship_{selectingShipId.ToString()}_shipname";
            ShipDefaultDataManager.Inst.Ships[selectingShipId].ShipName = shipNameKey;
        }

        /// <summary>
        /// Writes the layout and officers under selectingShipId, resets the name key, and saves the
        /// ship list. It returns false without writing anything only when shipPart is null.
        /// </summary>
        private bool Save()
        {
            if (shipPart == null)
            {
                Debug.LogError("There's no ship Part to save.");
                return false;
            }

            // save structure
            ShipPartLayoutDataManager.Inst.SetShipPartLayout(selectingShipId, shipPart);

            // save officers
            OfficerSaveNPCDataManager.Inst.SetOfficerSaveDataList(selectingShipId, shipOfficers);

            // save shipname
            GenerateLocalizedKey();
            // The layout and officers go to their own managers before this call; this call saves
            // only the ship list with its updated name key.
            ShipDefaultDataManager.Inst.SaveShipDefault();

            Debug.Log("Saved : " + selectingShipId);
            warningPanel.ShowText(LocalizationManager.Inst.GetLocalizedValue("hangar_saved"));
            IsChangePart = false;
            return true;
        }

        /// <summary>
        /// Writes the current cell types to ShipsData/GridLayout/&lt;row&gt;.json as PartGrid[x][y],
        /// with x running over the width and y over the length, for the airframe row being edited (a
        /// new frame's row, not the frame it was seeded from). Airframe data is saved afterwards.
        /// </summary>
        public void SaveFrameGrid(){

            var Grid = new ShipGridData();

            Airship currentShip = currentPointer.GetShip();

            int width = currentShip.GetShipWidth();
            int height = currentShip.GetShipLength();
            

            // The outer index is x, over the width; the inner index is y, over the length. A
            // 3-wide, 2-long ship gives three arrays of two cell types each.
            Grid.PartGrid = new int[width][];
            for (int x = 0; x < width; x++)
            {
                Grid.PartGrid[x] = new int[height];
                for (int y = 0; y < height; y++)
                {
                    
                    Grid.PartGrid[x][y] = (int)shipGridPanel.UserGridsData[x, y].GridType;
                }
            }

            // The file name is the airframe panel's selected row. For example, row 5 writes
            // ShipsData/GridLayout/5.json.
            Grid.SaveJSON($"ShipsData/GridLayout/{airframeDataPanel.selectingFrameSlot}.json");




            // The airframe data is saved after the grid file, and the change flag is cleared last.
            airframeDataPanel.SaveAirframeData();
            warningPanel.ShowText(LocalizationManager.Inst.GetLocalizedValue("hangar_saved"));
            IsChangeGrid = false;
        }

        /// <summary>
        /// Asks for confirmation only when parts have unsaved changes; otherwise it proceeds to
        /// ReloadInventoryIcon(true) at once, the same call the confirm button makes.
        /// </summary>
        private void OnClickToggleAdmin(GameObject confirm)
        {
            if (IsChangePart)
            {
                confirm.SetActive(true);
            }
            else
            {
                ReloadInventoryIcon(true);
            }
        }

        private void OnSave()
        {
            Save();
        }

        /// <summary>
        /// Grows or shrinks the width by one, copies every cell that fits into a new grid, rebuilds
        /// the ship grid and re-enters AirframeBuilder so the panel and counts refresh. For
        /// example, a 4x3 grid becomes 5x3, and column 4 is filled with 0.
        /// </summary>
        private void EditColumn(bool isAdd)
        {
            
            Airship currentShip = currentPointer.GetShip();
            
            // The width is not clamped, so removing from a width of 1 gives 0.
            int width = currentShip.GetShipWidth() + (isAdd ? 1 : -1);
            int length = currentShip.GetShipLength();

            var shipGridSaveData = CreateShipGridData(width, length);
            
            currentShip.InitShipGrid(currentShipData.FrameId,shipGridSaveData);
            ChangeState(State.AirframeBuilder);
        }

        /// <summary>
        /// Sets the width from the text field, keeping the current length. The text must be an
        /// integer, or int.Parse throws.
        /// </summary>
        private void SetColumn(string ColumnCount)
        {
            Airship currentShip = currentPointer.GetShip();

            int width = int.Parse(ColumnCount);
            int length = currentShip.GetShipLength();
            
            var shipGridSaveData = CreateShipGridData(width, length);
            
            currentShip.InitShipGrid(currentShipData.FrameId,shipGridSaveData);
            ChangeState(State.AirframeBuilder);
        }

        /// <summary>
        /// Same as EditColumn, applied to the length.
        /// </summary>
        private void EditRow(bool isAdd)
        {
            Airship currentShip = currentPointer.GetShip();

            int width = currentShip.GetShipWidth();
            int length = currentShip.GetShipLength() + (isAdd ? 1 : -1);
            
            var shipGridSaveData = CreateShipGridData(width, length);
            
            currentShip.InitShipGrid(currentShipData.FrameId,shipGridSaveData);
            ChangeState(State.AirframeBuilder);
        }

        /// <summary>
        /// Sets the length from the text field, keeping the width. As in SetColumn, the text must
        /// parse as an integer.
        /// </summary>
        private void SetRow(string rowCount)
        {
            Airship currentShip = currentPointer.GetShip();

            int width = currentShip.GetShipWidth();
            int length = int.Parse(rowCount);

            var shipGridSaveData = CreateShipGridData(width, length);

            currentShip.InitShipGrid(currentShipData.FrameId,shipGridSaveData);

            ChangeState(State.AirframeBuilder);
        }

        /// <summary>
        /// Builds a width-by-length grid that keeps each old cell type still inside both sizes,
        /// leaving 0 in new cells. For example, resizing 4x3 to 3x5 drops column 3 and sets rows 3
        /// and 4 to 0.
        /// </summary>
        private ShipGridData CreateShipGridData(int width, int length)
        {
            var shipGridSaveData = new ShipGridData()
            {
                PartGrid = new int[width][],
            };
            // Columns are allocated inside the y loop when first reached. With a length of 0 the
            // loop body never runs, so every column stays null.
            for (int y = 0; y < length; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    if (shipGridSaveData.PartGrid[x] == null)
                    {
                        shipGridSaveData.PartGrid[x] = new int[length];
                    }

                    // Reads from the grid panel's current cells, so this must run before
                    // InitShipGrid replaces them.
                    if (x < shipGridPanel.UserGridsData.GetLength(0) && y < shipGridPanel.UserGridsData.GetLength(1))
                    {
                        shipGridSaveData.PartGrid[x][y] = (int)shipGridPanel.UserGridsData[x, y].GridType;
                    }

                }
            }

            return shipGridSaveData;
        }

        /// <summary>
        /// The firing-chain and preset hooks are empty in this editor.
        /// </summary>
        protected override void UpdateFiringchain()
        {
        }

        protected override void OnChangePreset(int presetIndex)
        {
        }

        protected override void OnChangeFiringChain()
        {
        }

        /// <summary>
        /// Asks for confirmation when there are unsaved part or grid changes; otherwise it goes
        /// straight to airframe selection.
        /// </summary>
        public void OnClickEditAirframe(GameObject confirm)
        {
            if (IsChangePart  || IsChangeGrid)
            {
                confirm.SetActive(true);
            }
            else
            {
                SelectAirframe();
            }
        }

        /// <summary>
        /// The current ship is destroyed before the airframe list opens, which is why OnOK later
        /// passes an empty prefab ID to ReloadFrame.
        /// </summary>
        public void SelectAirframe()
        {
            RemoveCurrentAirShip();
            ChangeState(State.AirframeBuilderSelection);
        }

        /// <summary>
        /// Checks for a null pointer and a null ship before destroying, so calling this with no
        /// ship loaded does nothing.
        /// </summary>
        public void RemoveCurrentAirShip()
        {
            if (currentPointer != null)
            {
                var airship = currentPointer.GetShip();
                if (airship != null)
                {
                    Destroy(airship.gameObject);
                }
            }
        }
        
        /// <summary>
        /// Reports an error when the ship has no stored layout or any part fails
        /// IsPartCanPlaceInGrid on its frame's grid. It overwrites currentShipData and shipPart as
        /// a side effect.
        /// </summary>
        private async Task<bool> CheckErrorShipPart(int shipIndex)
        {
            currentShipData = ShipDefaultDataManager.Inst.Ships[shipIndex];

            shipPart = ShipPartLayoutDataManager.Inst.GetShipPartLayout(shipIndex);
            if (shipPart == null)
            {
                return true;
            }

            // The frame grid is reloaded into the grid panel only when the frame differs from the
            // last one loaded, so consecutive ships on the same frame reuse it.
            if (_frameID != currentShipData.FrameId)
            {
                InitShipGrid(currentShipData.FrameId);
                var width = _shipGrid.PartGrid.Length;
                var length = _shipGrid.PartGrid[0].Length;
                shipGridPanel.LoadShipGridButtonData(width, length, _shipGrid);
            }

            // The first part that cannot be placed ends the check, so later parts are not tested.
            foreach (var partSaveData in shipPart)
            {
                BasePartData partData = PartManager.Inst.GetPartData(partSaveData.PartID);
                if (!IsPartCanPlaceInGrid(partSaveData.PosX, partSaveData.PosY, partData, partSaveData.Orientation,
                        false))
                {
                    return true;
                }
            }

            // Only the error-free path yields, letting the UI run between ships. The early returns
            // complete without yielding.
            await Task.Yield();
            return false;
        }
        
        /// <summary>
        /// Sets up the renderer with the ship's stored parts and officers and reports an error when
        /// its total power refill is negative. A missing layout counts as an empty one here, not as
        /// an error.
        /// </summary>
        private async Task<bool> CheckErrorShipPower(int shipIndex)
        {
            currentShipData = ShipDefaultDataManager.Inst.Ships[shipIndex];
            shipPart = ShipPartLayoutDataManager.Inst.GetShipPartLayout(shipIndex);
            if (shipPart == null)
            {
                shipPart = new List<PartSaveData>();
            }

            shipOfficers = OfficerSaveNPCDataManager.Inst.GetOfficerSaveDataList(shipIndex);
            shipRendererSprite.SetupShip(currentShipData, shipPart, shipOfficers);
            // The grid panel's part list is replaced with the renderer's part data as part of this
            // check.
            shipGridPanel.SetupPartList(shipRendererSprite.shipPartData);

            // Zero refill passes; only a value below zero counts as an error.
            if (shipRendererSprite.airship.PerformanceSystem.GetTotalPowerRefill() < 0)
            {
                return true;
            }

            await Task.Yield();
            return false;
        }

        /// <summary>
        /// The frame ID of the grid last loaded into _shipGrid. It starts at -1, so the first error
        /// check always loads a grid.
        /// </summary>
        private int _frameID = -1;

        /// <summary>
        /// Records the frame and loads its grid data into _shipGrid. The second parameter is not
        /// read.
        /// </summary>
        public void InitShipGrid(int frameId, ShipGridData shipGridData = null)
        {
            _frameID = frameId;
            LoadShipGrid();
        }

        private ShipGridData _shipGrid = null;

        private void LoadShipGrid()
        {    
            _shipGrid = ShipGridData.LoadShipGridData(_frameID);
        }


        /// <summary>
        /// Paints the current grid type onto a cell only while the left mouse button is held. The
        /// old type is recorded first so that the action can be undone.
        /// </summary>
        private void OnEditType(int x, int y)
        {
            if (Mouse.current.leftButton.isPressed)
            {
                ShipGridButtonData grid = shipGridPanel.UserGridsData[x, y];
                // SaveActionData runs before the type changes, so the action stores the previous
                // type.
                SaveActionData(ActionData.ACTIONSTATE.ONEDITGRID, x, y, grid.GridType);
                if (grid.Part != null)
                {
                    grid.GridType = currentSelectGridType;
                    
                    shipGridPanel.SetGridColor(grid, currentSelectGridType);

                    // If the cell holds a part, every cell of that part is rehighlighted to show
                    // whether the part type is still allowed on the new cell type.
                    bool isCanPlace = IsPartTypeCanPlaceInGridType(grid.GridType, grid.Part.PartType);
                    
                    var partGrids = shipGridPanel.GetGridDataFromOrientation(
                        grid.Dependency.x, grid.Dependency.y, grid.Part.SizeX, grid.Part.SizeY, grid.Orientation, false);
                    foreach (var partGrid in partGrids)
                    {
                        partGrid.HighlightSelect(!isCanPlace, isCanPlace);
                    }

                    // Cells with parts refresh the highlight texture, and empty cells refresh the
                    // grid-type texture; only the texture that changed is re-uploaded.
                    shipGridPanel.HighlightGrids.ApplyTexture();

                }
                else
                {
                    grid.GridType = currentSelectGridType;
                    shipGridPanel.SetGridColor(grid, grid.GridType);

                    shipGridPanel.GridTypeTexture.ApplyTexture();

                }
            }
        }

        /// <summary>
        /// Sets a cell to the given type without checking the mouse, using the same highlight logic
        /// as the mouse version. The previous type is then written into currentAction.
        /// </summary>
        private void OnEditType(int x, int y, GridTypes type)
        {
            ShipGridButtonData grid = shipGridPanel.UserGridsData[x, y];
            GridTypes oldType = grid.GridType;
            if (grid.Part != null)
            {
                grid.GridType = type;
                shipGridPanel.SetGridColor(grid, type);

                bool isCanPlace = IsPartTypeCanPlaceInGridType(grid.GridType, grid.Part.PartType);
                    
                var partGrids = shipGridPanel.GetGridDataFromOrientation(
                    grid.Dependency.x, grid.Dependency.y, grid.Part.SizeX, grid.Part.SizeY, grid.Orientation, false);
                foreach (var partGrid in partGrids)
                {
                    partGrid.HighlightSelect(!isCanPlace, isCanPlace);
                }

                shipGridPanel.HighlightGrids.ApplyTexture();
            }
            else
            {
                grid.GridType = type;
                shipGridPanel.SetGridColor(grid, grid.GridType);
                shipGridPanel.GridTypeTexture.ApplyTexture();

            }
            // Unlike the mouse version, this writes the old type into the action after the change,
            // from the value saved at the top.
            currentAction.gridType = oldType;
        }

        protected override void UpdatePlacePartData(string partId, int x, int y)
        {
            // No Data Update for Standalone Ship editor
        }

        protected override void UpdateDeletePartData(ShipGridButtonData originGrid)
        {
            // No Data Update for Standalone Ship editor
        }

        protected override void GetSamePartFromInventory(string lastPartId, OrientationTypes orientationTypes)
        {
            // No Data Update for Standalone Ship editor
        }

        /// <summary>
        /// Returns the first officer record with a matching BaseID, or null when there is none, as
        /// List.Find does.
        /// </summary>
        protected override OfficerSaveData GetOfficerSaveDataByOfficer(BaseOfficer officer)
        {
            return shipOfficers.Find(o => o.BaseID == officer.BaseID);
        }

        /// <summary>
        /// After the base cleanup, the slot list clones under slotParent are destroyed.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            ClearChildren(slotParent.transform);
        }

        /// <summary>
        /// Destroys the grid panel's cells and the ship slot rows.
        /// </summary>
        public void DestroyAllGrids()
        {
            shipGridPanel.DestroyAllGrids();
            ClearChildren(slotParent.transform);
        }
    }
}
