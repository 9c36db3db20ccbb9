/*
 * Runs a full-screen hangar popup that lists either saved ship loadouts or creatable airframes as
 * a paged set of toggles, and shows the chosen ship's render, part grid, stats and record.
 * SetLoadoutMode picks one of three modes, which decides which list builder runs and which buttons
 * are visible; the paging row calls back through OnUpdatePage to rebuild the same kind of list for
 * the new page. Choosing a toggle writes the current loadout data and index into
 * PlayerManager.Inst.Loadout and sets up shipRendererSprite, and the information methods then read
 * their values from that rendered airship, so the renderer must be set up first.
 * isBlockingBackToPVPMenu is set just before ClosePopup by paths that must not reopen the PVP
 * menu, and ClosePopup clears it again.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using AirshipDLC;
using GameData.Officers;
using GameData.ShipParts;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

#endregion

/// <summary>
/// Each list rebuild destroys the old toggles and clones shipSlotToggleTemplate for every visible
/// entry, so per-entry state lives only in the closures attached to each clone.
/// </summary>
public class LoadoutManagement : BaseFullScreenPopup
{
	// Canvas
	[SerializeField] private Canvas            canvasObject;
	[SerializeField] private TextMeshProUGUI   hangarText;
	[SerializeField] private TextMeshProUGUI   shipNameText;
	[SerializeField] private TextMeshProUGUI   shipClassText;
	[SerializeField] private Button            changeAirshipButton;
	[SerializeField] private TextMeshProUGUI   changeAirshipText;
	
	[Header("Ship Slot Section")]
	[SerializeField] private ShipSlotToggle    currentFlagShip;
	[SerializeField] private ShipSlotToggle    currentFirstEscortShip;
	[SerializeField] private ShipSlotToggle    currentSecondEscortShip;
	[SerializeField] private ShipSlotToggle    shipSlotToggleTemplate;
	[SerializeField] private RectTransform     shipSlotGroup;
	[SerializeField] private PagingRow         pagingRow;

	[Header("Viewport mode")]
	[SerializeField] private GameObject        portraitButton;
	[SerializeField] private GameObject        blueprintButton;
	[SerializeField] private GameObject        shipRenderingImage;
	[SerializeField] private GameObject        portraitBG;

	[Header("Ship Sprite Redering")]
	[SerializeField] private ShipRendererSprite shipRendererSprite;

	[Header("Ship Grid Panel")]
	[SerializeField] private ShipGridPanel     shipGridPanel;

	[Header("Ship Information Tab")] 
	[SerializeField] private RectTransform     tabGroup;
	[SerializeField] private Toggle            defualtTab;
	[SerializeField] private List<GameObject>  tabObjList;
	
	[SerializeField] private Toggle            overviewTab;
	[SerializeField] private Toggle            infoTab;

	[Header("Overview")]
	[SerializeField] private TextMeshProUGUI   healthText;
	[SerializeField] private TextMeshProUGUI   energyText;
	[SerializeField] private TextMeshProUGUI   ammunitionText;
	[SerializeField] private TextMeshProUGUI   crewText;
	[SerializeField] private TextMeshProUGUI   supplyText;
	[SerializeField] private TextMeshProUGUI   maxSpeedText;
	[SerializeField] private TextMeshProUGUI   shieldText;
	[SerializeField] private TextMeshProUGUI   porpulsionText;
	[SerializeField] private TextMeshProUGUI   firePowerText;
	[SerializeField] private TextMeshProUGUI   moraleText;
	[SerializeField] private TextMeshProUGUI   cargoSlotText;
	[SerializeField] private TextMeshProUGUI   maxTurnText;
	[SerializeField] private TextMeshProUGUI   dryWeightText;
	[SerializeField] private TextMeshProUGUI   repairTeamText;

	[Header("Info")]
	[SerializeField] private TextMeshProUGUI   airframeText;
	[SerializeField] private TextMeshProUGUI   descriptionText;
	[SerializeField] private TextMeshProUGUI   LBHText;
	[SerializeField] private TextMeshProUGUI   launchText;
	[SerializeField] private TextMeshProUGUI   totalGridText;
	[SerializeField] private TextMeshProUGUI   BWRText;
	[SerializeField] private TextMeshProUGUI   KCText;

	[Header("Officers")]
	[SerializeField] private RectTransform     officerGroup;
	[SerializeField] private RectTransform     officerTemplate;

	[Header("Cargo")]
	[SerializeField] private InventoryPanelV2  inventoryPanel;

	[Header("Ship fleet power")] 
	[SerializeField] private GameObject playerPowerGroup;
	[SerializeField] private GameObject selectedShipPowerGroup;

	[Header("Buttons")]
	[SerializeField] private Button            cancleButton;
	[SerializeField] private Button            selectShipButton;
	[SerializeField] private Button            customizeButton;
	[SerializeField] private Button            createButton;
	[SerializeField] private Button            createVesselButton;
	[SerializeField] private Button            removeLoadoutButton;

	/// <summary>
	/// Number of toggle slots per page. In the escort modes one slot holds the undo entry, so those
	/// pages list one ship fewer.
	/// </summary>
	[SerializeField] private int MAX_PAGE_INVENTORY = 16;

	/// <summary>
	/// Fleet slot being picked (flagship or an escort). It decides whether slot 0 is the undo entry
	/// and which list toggle is preselected.
	/// </summary>
	private ShipSelectedMode                   currentSelectedShip;
	private List<OfficerSlotButton>            officerSlotButtons;

	/// <summary>
	/// Zero-based index of the last page. For example, 31 ships with 16 per page gives (31 - 1) /
	/// 16 = 1, which is two pages.
	/// </summary>
	private int                                maxPage;

	private enum ViewportMode
	{
		Portrait,
		Blueprint
	}

	public enum LoadoutMode
	{
		SelectToBattle,
		CreateVessel,
		ManageLoadout
	}
	/// <summary>
	/// Mode from the last SetLoadoutMode call. OnUpdatePage reads it to rebuild airframes rather
	/// than ships in CreateVessel mode.
	/// </summary>
	private LoadoutMode                        currentMode;
	/// <summary>
	/// When true, the next ClosePopup skips BackToPVPMenu and resets the flag, so it affects only
	/// one close.
	/// </summary>
	private bool                               isBlockingBackToPVPMenu;
	/// <summary>
	/// Team index kept from the last SetLoadoutMode call that passed one. As an int field it starts
	/// at 0, not -1, until a call sets it.
	/// </summary>
	private int                                currentTeamIndexTmp;

	// ======= END OF VARIABLE ==========

	protected override void Awake()
	{
		// Registers OnUpdatePage with the paging row, so every page change rebuilds the current
		// list.
		base.Awake();
		pagingRow.SetupOnUpdatePage(OnUpdatePage);

		playerPowerGroup.SetActive(false);
		selectedShipPowerGroup.SetActive(false);
	}
	// ======= End of MonoBehaviour ==========
	public override void OpenPopup()
	{
		// Resets the page so the next list build starts on the first page.
		pagingRow.ResetCurrentPage();

		// Transition
		mainUiTransition.PlayTransitionIn(() =>
		{
			// The title, default tab, portrait view and layout rebuild are set inside the callback
			// given to PlayTransitionIn, not at the moment the popup opens.
			hangarText.text   = LocalizationManager.Inst.GetLocalizedValue("pvp_lobby")
				+ " - " + LocalizationManager.Inst.GetLocalizedValue("pvp_selectship");

			defualtTab.isOn = true;

			SwitchToPortraitMode();
			RebuildShipInformationTab();
		});

		OpenPopupWithoutForceCloseOthers();
	}
	/// <summary>
	/// Runs the base close and the outgoing transition. It then either returns to the PVP menu or
	/// only consumes the blocking flag.
	/// </summary>
	public override void ClosePopup()
	{
		base.ClosePopup();

		mainUiTransition.PlayTransitionOut(null);
		if (isBlockingBackToPVPMenu == false)
		{
			BackToPVPMenu();
		}
		else
		{
			isBlockingBackToPVPMenu = false;
		}
	}
	/// <summary>
	/// Receives the slot as an int, for example from a UI event, and casts it to ShipSelectedMode.
	/// It then rebuilds the ship list so the undo entry and the preselection match the new slot.
	/// </summary>
	public void OnSwitchCurrentSelectedShip(int shipSelectedMode)
	{
		currentSelectedShip = (ShipSelectedMode)shipSelectedMode;
		CreateShipLists();
	}
	public void CancelAndClosePopup()
	{
		// If the match lobby panel is showing, the stored team's fleet is told the popup is
		// closing, and the return to the PVP menu is blocked so the lobby stays in front.
		PVPMenuController pvpGameController = SceneController.Inst.GetGameController<PVPMenuController>();
		if (pvpGameController.MatchLobbyPanel.IsShowing)
		{
			if (currentTeamIndexTmp != -1)
			{
				pvpGameController.MatchLobbyPanel.GetShipFleet(currentTeamIndexTmp).OnCloseLoadOutPopup();
			}

			isBlockingBackToPVPMenu = true;
		}

		ClosePopup();
	}
	/// <summary>
	/// Stores the mode, builds the matching list and shows only that mode's buttons. A teamIndex of
	/// -1 keeps the previously stored team.
	/// </summary>
	public void SetLoadoutMode(LoadoutMode mode, int teamIndex = -1)
	{
		if (teamIndex != -1)
		{
			currentTeamIndexTmp = teamIndex;
		}

		currentMode = mode;

		// In CreateVessel mode the Overview tab is made non-interactive and the Info tab is turned
		// on. Airframe selection fills only the Info fields through SetupAirframeInformation, not
		// the overview stats.
		switch (currentMode)
		{
			case LoadoutMode.CreateVessel:
			{
				CreateAirframeLists();

				cancleButton.gameObject.SetActive(true);
				selectShipButton.gameObject.SetActive(false);
				customizeButton.gameObject.SetActive(false);
				createButton.gameObject.SetActive(true);
				createVesselButton.gameObject.SetActive(false);
				removeLoadoutButton.gameObject.SetActive(false);

				overviewTab.interactable = false;
				infoTab.isOn             = true;
				break;
			}
			case LoadoutMode.SelectToBattle:
			{
				CreateShipLists();

				cancleButton.gameObject.SetActive(false);
				selectShipButton.gameObject.SetActive(true);
				customizeButton.gameObject.SetActive(false);
				createButton.gameObject.SetActive(false);
				createVesselButton.gameObject.SetActive(false);
				removeLoadoutButton.gameObject.SetActive(false);

				overviewTab.interactable = true;
				break;
			}
			case LoadoutMode.ManageLoadout:
			{
				CreateShipLists();

				cancleButton.gameObject.SetActive(false);
				selectShipButton.gameObject.SetActive(false);
				customizeButton.gameObject.SetActive(true);
				createButton.gameObject.SetActive(false);
				createVesselButton.gameObject.SetActive(true);
				removeLoadoutButton.gameObject.SetActive(true);

				overviewTab.interactable = true;
				break;
			}
		}
	}
	/// <summary>
	/// Builds one page of saved loadouts. Escort header slots with no selection are reset to empty
	/// here. Header slots that do have a selection are filled later by GenerateShipView, but only
	/// when their ship appears on the current page.
	/// </summary>
	private void CreateShipLists()
	{
		ClearChildren(shipSlotGroup);

		if (PlayerManager.Inst.Loadout.FirstEscortSelectedIndex == -1)
		{
			currentFirstEscortShip.Setup(
				null, -1, false, ShipSlotToggleState.Empty, false, true, true);
		}

		if (PlayerManager.Inst.Loadout.SecondEscortSelectedIndex == -1)
		{
			currentSecondEscortShip.Setup(
				null, -1, false, ShipSlotToggleState.Empty, false, true, true);
		}

		// Store currently picking player data
		List<ShipData> allShip = new List<ShipData>(PlayerManager.Inst.Loadout.AllLoadoutData());

		// Positions in allShip are the loadout indexes used across PlayerManager. activeShip is a
		// filtered and sorted view, and obsolete ships are left out unless the debug airframe
		// unlock is on.
		List<ShipData> activeShip;
		
		if (!DebugConsoleManager.Inst.IsUnlockedAirframe)
		{
			activeShip = new List<ShipData>();
			foreach (ShipData ship in allShip)
			{
				if (!ship.isObsolete)
				{
					activeShip.Add(ship);
				}
			}
		}
		else
		{
			activeShip = new List<ShipData>(allShip);	
		}
		activeShip.Sort(ShipData.CompareClass);

		int shipsPerPage = currentSelectedShip != ShipSelectedMode.Flagship
			? MAX_PAGE_INVENTORY - 1
			: MAX_PAGE_INVENTORY;
		maxPage = (activeShip.Count - 1) / shipsPerPage;
		pagingRow.ReloadMaxpage(maxPage, false);
		
		for (int i = 0; i < MAX_PAGE_INVENTORY; i++)
		{
			// Outside flagship mode, slot 0 of every page is taken by the undo entry, so each such
			// page lists at most 15 ships. The ship index is offset past the undo entry.
			if (currentSelectedShip != ShipSelectedMode.Flagship && i == 0)
			{
				// Generate undo button
				GenerateUndo();
			}
			else
			{
				// Maps a slot to a position in activeShip, skipping the undo slot. For example, in
				// escort mode with 15 per page, page 1 and i = 1 give 1 - (16 - 15) + 15 = 15; in
				// flagship mode, page 1 and i = 0 give 16. Once past the end of the list, the
				// method returns and the remaining slots stay empty.
				int currentShip = i - (MAX_PAGE_INVENTORY - shipsPerPage) + pagingRow.CurrentPage * shipsPerPage;
				if (currentShip > activeShip.Count - 1)
				{
					return;
				}
			
				// Because of sorting, the page position differs from the data index, so IndexOf
				// maps the ship back to its position in the full loadout list.
				int currentDataIndex = allShip.IndexOf(activeShip[currentShip]);
				GenerateShipView(activeShip[currentShip], currentDataIndex);
			}
		}
	}
	/// <summary>
	/// Builds one page of airframes for a new vessel. It uses the whitelist plus the PvP airframes
	/// of each installed DLC, or the full airframe list under the debug unlock.
	/// </summary>
	private void CreateAirframeLists()
	{
		ClearChildren(shipSlotGroup);

		// Whitelist and full-list IDs arrive as strings and are parsed with Int32.Parse, which
		// throws on text that is not an integer.
		List<int> allFrameId        = new List<int>();

		if (!DebugConsoleManager.Inst.IsUnlockedAirframe)
		{
			foreach (string idstr in new List<string>(AirframesManager.Inst.GetWhiteListAirFrameIDs(0)))
			{
				allFrameId.Add(Int32.Parse(idstr));
			}
			foreach (string curInstalled in DLCManager.Inst.AllInstalledDLC)
			{
				foreach (int aid in AirframesManager.Inst.GetPvpDLCAirframeList(curInstalled))
				{
					allFrameId.Add(aid);
				}
			}
		}
		else
		{
			foreach (string idstr in new List<string>(AirframesManager.Inst.GetAirframeidList()))
			{
				allFrameId.Add(Int32.Parse(idstr));
			}
		}

		// Dictionary.Add throws on a repeated key, so an ID that appears in both the whitelist and
		// a DLC list would stop the build.
		Dictionary<int, AirframeClass> activeFrameId = new Dictionary<int, AirframeClass>();
		foreach (int frameId in allFrameId)
		{
			AirframeClass frameClass = AirframesManager.Inst.GetAirframeclassByID(frameId);
			activeFrameId.Add(frameId, frameClass);
		}
		
		// Entries are sorted by airframe class using the same comparer as the ship list.
		List<KeyValuePair<int, AirframeClass>> sortedAirframe = activeFrameId.ToList();
		sortedAirframe.Sort((pair1, pair2) => ShipData.CompareClass(pair1.Value, pair2.Value));

		// Every slot holds an airframe here because this list has no undo entry, so the full
		// MAX_PAGE_INVENTORY is used per page.
		maxPage =(activeFrameId.Count - 1) / MAX_PAGE_INVENTORY;
		pagingRow.ReloadMaxpage(maxPage, false);

		for (int i = 0; i < MAX_PAGE_INVENTORY; i++)
		{
			// For example, page 2 and slot 3 give 3 + 2 * 16 = 35.
			int currentFrame = i + pagingRow.CurrentPage * MAX_PAGE_INVENTORY;
			if (currentFrame > activeFrameId.Count - 1)
			{
				return;
			}

			// Finds the airframe's position in the unsorted ID list. That index is used only for
			// the toggle's name and Setup argument; selection goes by frame ID.
			int currentDataIndex = Array.IndexOf(allFrameId.ToArray(), sortedAirframe[currentFrame].Key);
			GenerateAirframeView(Convert.ToInt32(sortedAirframe[currentFrame].Key), currentDataIndex);
		}
	}
	/// <summary>
	/// Creates a view-only toggle for one airframe under shipSlotGroup.
	/// </summary>
	private void GenerateAirframeView(int frameId, int index)
	{
		ShipSlotToggle title = Instantiate(shipSlotToggleTemplate, shipSlotGroup);
		title.gameObject.SetActive(true);
		title.name = "Title " + index;

		title.Setup(frameId,
		            index,
		            false,
		            ShipSlotToggleState.ViewOnly,
		            false);

		// Turning the toggle on selects the airframe. The toggle is non-interactive while on, so
		// clicking it again cannot turn it off, and it becomes interactive again when it is turned
		// off.
		title.AddToggleListener((b) =>
		{
			if (b)
			{
				OnSelectAirframeIndex(frameId);
			}

			title.Toggle.interactable = !b;
		});
	}
	/// <summary>
	/// Creates a toggle for one saved loadout and attaches the selection handler. If the ship is
	/// stored as flagship or as an escort, it also fills the matching header slot.
	/// </summary>
	private void GenerateShipView(ShipData ship, int index)
	{
		ShipSlotToggle title = Instantiate(shipSlotToggleTemplate, shipSlotGroup);
		title.gameObject.SetActive(true);
		title.name = "Title " + index;

		title.Setup(ship,
		            index,
		            false,
		            ShipSlotToggleState.ViewOnly,
		            false,
		            true,
		            true);
		title.UpdateShipCostText();

		// CurrentSelectedIndex is set before OnSelectShipIndex, which sets it again after loading
		// the data for that index.
		title.AddToggleListener((b) =>
		{
			if (b)
			{
				PlayerManager.Inst.Loadout.CurrentSelectedIndex = index;
				OnSelectShipIndex(index);
			}

			title.Toggle.interactable = !b;
		});

		// A ship matching one of the three stored indexes always refreshes that header slot. The
		// list toggle is selected only when the popup is picking that same slot.
		if (PlayerManager.Inst.Loadout.CurrentSelectedIndex == index)
		{
			if (currentSelectedShip == ShipSelectedMode.Flagship)
			{
				title.Select();
			}

			currentFlagShip.Setup(
				ship,
				index,
				false,
				ShipSlotToggleState.ViewOnly,
				false,
				true,
				true);
		}

		if (PlayerManager.Inst.Loadout.FirstEscortSelectedIndex == index)
		{
			if (currentSelectedShip == ShipSelectedMode.FirstEscort)
			{
				title.Select();
			}

			currentFirstEscortShip.Setup(
				ship,
				index,
				false,
				ShipSlotToggleState.ViewOnly,
				false,
				true,
				true);
		}

		if (PlayerManager.Inst.Loadout.SecondEscortSelectedIndex == index)
		{
			if (currentSelectedShip == ShipSelectedMode.SecondEscort)
			{
				title.Select();
			}

			currentSecondEscortShip.Setup(
				ship,
				index,
				false,
				ShipSlotToggleState.ViewOnly,
				false,
				true,
				true);
		}
	}
	/// <summary>
	/// Adds the entry that picks no ship. Its handler calls OnSelectShipIndex with -1.
	/// </summary>
	private void GenerateUndo()
	{
		ShipSlotToggle title = Instantiate(shipSlotToggleTemplate, shipSlotGroup);
		title.gameObject.SetActive(true);
		title.name = "Title Undo";

		title.Setup(null,
		            -1,
		            false,
		            ShipSlotToggleState.Undo,
		            false,
					true,
					true);

		title.AddToggleListener((b) =>
		{
			if (b)
			{
				OnSelectShipIndex(-1);
			}

			title.Toggle.interactable = !b;
		});

		// The undo entry is selected as soon as it is created. GenerateShipView may select a ship
		// toggle after it on the same page.
		title.Select();
	}
	/// <summary>
	/// Destroys every child except those whose names begin with "*", which keeps such children
	/// across rebuilds.
	/// </summary>
	private void ClearChildren(Transform _parent)
	{
		Transform child = null;
		// Unity's Destroy is deferred until the end of the frame, so childCount does not shrink
		// during the loop and GetChild(i) stays valid.
		for (int i = 0; i < _parent.transform.childCount; i++)
		{
			child = _parent.transform.GetChild(i);
			if (!child.name.StartsWith("*"))
			{
				Destroy(child.gameObject);
			}
		}
	}
	/// <summary>
	/// Page-change callback. It rebuilds whichever list the current mode shows.
	/// </summary>
	public void OnUpdatePage()
	{
		if (currentMode == LoadoutMode.CreateVessel) {
			CreateAirframeLists();
		} else {
			CreateShipLists();
		}
	}
	/// <summary>
	/// With -1 (the undo entry), it only rewires changeAirshipButton so a click clears the escort
	/// slot, saves and rebuilds the list. With a real index, it loads that loadout, renders it and
	/// fills every information field.
	/// </summary>
	private void OnSelectShipIndex(int index)
	{
		if (index == -1)
		{
			if (currentSelectedShip == ShipSelectedMode.FirstEscort)
			{
				changeAirshipButton.interactable =
					(PlayerManager.Inst.Profile.FirstEscortShipIndex == -1 ? false : false);
			}
			else if (currentSelectedShip == ShipSelectedMode.SecondEscort)
			{
				changeAirshipButton.interactable =
					(PlayerManager.Inst.Profile.SecondEscortShipIndex == -1 ? false : false);
			}

			// Existing handlers are cleared first, so repeated undo selections do not stack
			// several handlers on the button.
			changeAirshipButton.onClick.RemoveAllListeners();
			changeAirshipButton.onClick.AddListener(() =>
			{
				AkSoundEngine.PostEvent(
					"Play_GUI_Ring_Ship_Bell",
					CameraManager.Inst.MainCamera.gameObject
				);

				if ((currentSelectedShip == ShipSelectedMode.FirstEscort) ||
				    (currentSelectedShip == ShipSelectedMode.SecondEscort))
				{
					PlayerManager.Inst.Airship.SwitchEscort(currentSelectedShip, index, true);
				}

				// The profile is marked changed before autosave is triggered, and the list is then
				// rebuilt so the header slots show the cleared escort.
				PlayerManager.Inst.Profile.SetDataChanged();
				PlayerManager.Inst.TriggerAutoSave();
				CreateShipLists();
			});
			return;
		}

		// AllLoadoutData and AllLoadoutDeatilData are read with the same index, so the two lists
		// must stay aligned entry by entry.
		PlayerManager.Inst.Loadout.CurrentLoadoutData =
			PlayerManager.Inst.Loadout.AllLoadoutData()[index];
		PlayerManager.Inst.Loadout.CurrentLoadoutDetailData =
			PlayerManager.Inst.Loadout.AllLoadoutDeatilData()[index];

		PlayerManager.Inst.Loadout.CurrentSelectedIndex = index;

		// The renderer is set up before the information methods because both of them read sizes
		// and stats from shipRendererSprite.airship.
		List<PartSaveData> parts = PlayerManager.Inst.Loadout.GetPartSaveDataList(index);
		shipRendererSprite.SetupShip(
			PlayerManager.Inst.Loadout.CurrentLoadoutData,
			parts, new List<OfficerSaveData>());

		SetupAirframeInformation(PlayerManager.Inst.Loadout.CurrentLoadoutData.FrameId);
		SetupAirshipInformation(PlayerManager.Inst.Loadout.CurrentLoadoutData,
		                        PlayerManager.Inst.Loadout.CurrentLoadoutDetailData);

		// Only loadouts at index 3 or above can be removed with this button.
		removeLoadoutButton.interactable = index >= 3;
	}
	/// <summary>
	/// Builds a fresh ShipData and ShipDetailData for the airframe without adding them to the
	/// loadout list, and renders the bare airframe in white.
	/// </summary>
	private void OnSelectAirframeIndex(int frameId)
	{
		ShipData data = new ShipData()
		{
			ShipName  = AirframesManager.Inst.GetFramenameByID(frameId),
			FrameId   = frameId,
			OriginId  = PlayerManager.Inst.Loadout.GenerateShipOriginName("loadout_"),
			ShipColor1 = Color.white,
			ShipColor2 = Color.white
		};

		ShipDetailData shipDetailData = new ShipDetailData()
		{
			LaunchedTime               = DateTime.Now.Date
		};

		// CurrentSelectedIndex is set to -1 because the new data has no position in the saved
		// loadout list.
		PlayerManager.Inst.Loadout.CurrentSelectedIndex      = -1;
		PlayerManager.Inst.Loadout.CurrentLoadoutData        = data;
		PlayerManager.Inst.Loadout.CurrentLoadoutDetailData = shipDetailData;

		shipRendererSprite.SetupAirframe(frameId, Color.white, Color.white);

		SetupAirframeInformation(frameId);
	}
	/// <summary>
	/// Fills the class, name and Info fields from the airframe and the rendered model. It
	/// regenerates the grid panel from the rendered ship's width and length.
	/// </summary>
	private void SetupAirframeInformation(int frameId)
	{
		shipClassText.text = "<style=gray2>"
			+ LocalizationManager.Inst.GetLocalizedValue("ship_class_"
				+ AirframesManager.Inst.GetAirframeclassByID(frameId).ToString())
			+ " " + LocalizationManager.Inst.GetLocalizedValue("shipattribute_class")
			+ "</style>";
		shipNameText.text = "<style=palegold2>" + LocalizationManager.Inst.GetLocalizedValue(AirframesManager.Inst.GetFramenameByID(frameId))
		                       + "</style>";


		// The grid panel gets the renderer's pointer first, then builds the grid. It gets null
		// grid-button listeners, so clicks on the grid do nothing here.
		shipGridPanel.SetupAirshipPointer(
			shipRendererSprite.airshipPointer);

		shipGridPanel.GenerateGrid(
			shipRendererSprite.airship.GetShipWidth(),
			shipRendererSprite.airship.GetShipLength(),
			false);
		shipGridPanel.SetupButtonsGridListener(
			null,
			null,
			null);

		shipGridPanel.ChangeDisplayMode(ShipGridPanel.GridDisplayMode.Grid);


		// Counts the grid cells with a type greater than zero. For example, rows {0,2,1} and
		// {0,0,3} give 3. The count stays 0 when no grid data loads for the frame.
		int     occupiedGrid = 0;
		ShipGridData airframeData = ShipGridData.LoadShipGridData(frameId);
		if (airframeData != null)
		{
			int[] rowData = new int[0];
			for (int colIndex = 0; colIndex < airframeData.PartGrid.Length; ++colIndex)
			{
				rowData = Array.FindAll(airframeData.PartGrid[colIndex], typ => typ > 0);
				occupiedGrid += rowData.Length;
			}
		}
		
		// The mesh bounds of the rendered airship give length from z, height from y and beam from
		// x.
		Bounds  airframeBB = ModelHelper.RecursiveMeshBB(shipRendererSprite.airship.gameObject);
		float   lengthVal  = airframeBB.size.z;
		float   heightVal  = airframeBB.size.y;
		float   beamVal    = airframeBB.size.x;

		airframeText.text     = "<style=\"gray2\">" + LocalizationManager.Inst.GetLocalizedValue(AirframesManager.Inst.GetFramenameByID(frameId)) + "</style>";
		descriptionText.text  = "<style=\"gray2\">" + LocalizationManager.Inst.GetLocalizedValue(AirframesManager.Inst.GetDescriptionByID(frameId)) + "</style>";
		// The text is shown in length, beam, height order, each with two decimals.
		LBHText.text          = "<style=\"gray2\">" + lengthVal.ToString("F2") + LocalizationManager.Inst.GetLocalizedValue("metric_shortmeter") 
			                        + "</style> / <style=\"gray2\">" + beamVal.ToString("F2") + LocalizationManager.Inst.GetLocalizedValue("metric_shortmeter") 
			                        + "</style> / <style=\"gray2\">" + heightVal.ToString("F2") + LocalizationManager.Inst.GetLocalizedValue("metric_shortmeter") + "</style>";
		totalGridText.text    = "<style=\"gray2\">" + occupiedGrid + "</style>";
	}
	/// <summary>
	/// Overwrites the name and fills the Overview and record fields from the rendered airship's
	/// systems and the detail data. The grid panel switches to part display.
	/// </summary>
	private void SetupAirshipInformation(ShipData shipData, ShipDetailData shipDetailData)
	{
		shipNameText.text      = "<style=palegold2>" + LocalizationManager.Inst.GetLocalizedValue(shipData.ShipName)
		                         + "</style>";

		// Show ship part data
		shipGridPanel.ChangeDisplayMode(ShipGridPanel.GridDisplayMode.Parts);
		shipGridPanel.SetupPartList(shipRendererSprite.shipPartData);

		if (SceneController.Inst != null)
		{
			SceneController.Inst.GetCurrentGameMode();
		}

		// Setup ship information value
		healthText.text      = "<style=\"gray2\">" +
		                       shipRendererSprite.airship.ResourceSystem.AllPartIntegrity.ToString("N0") + " / " +
		                       shipRendererSprite.airship.PerformanceSystem.GetTotalHitPoint().ToString("N0") +
		                       "</style>";
		energyText.text      = "<style=\"gray2\">" +
							   shipRendererSprite.airship.PerformanceSystem.GetTotalPowerStorage().ToString("N0") + " / " +
							   shipRendererSprite.airship.PerformanceSystem.GetTotalPowerStorage().ToString("N0") + " (+" +
							   shipRendererSprite.airship.PerformanceSystem.GetTotalPowerRefill().ToString("N0") + ")" +
							   "</style>";
		ammunitionText.text  = "<style=\"gray2\">" +
							   shipRendererSprite.airship.ResourceSystem.GetCurrentAmmo().ToString("N0") + " / " +
							   shipRendererSprite.airship.PerformanceSystem.CurrentAmmoStorage.ToString("N0") + " (+" +
							   shipRendererSprite.airship.PerformanceSystem.GetCurrentAmmoGeneration().ToString("N0") + ")" +
							   "</style>";

		int currentCrew = shipRendererSprite.airship.PerformanceSystem.TotalCrewCapacity;
		int totalCrew   = shipRendererSprite.airship.PerformanceSystem.CurrentCrewCapacity;
		crewText.text        = "<style=\"gray2\">" + totalCrew.ToString("N0") + " / " + currentCrew.ToString("N0") + "</style>";

		int currentFuel = shipRendererSprite.airship.PerformanceSystem.TotalFuelStorage;
		int totalFuel   = shipRendererSprite.airship.PerformanceSystem.CurrentFuelStorage;
		supplyText.text      = "<style=\"gray2\">" + totalFuel.ToString("N0") + " / " + currentFuel.ToString("N0") + "</style>";

		maxSpeedText.text    = "<style=\"gray2\">"
		                       + ShipDetailPanel.ConvertMPStokmh(
			                       shipRendererSprite.airship.PerformanceSystem.GetMaxForwardSpeed()).ToString("F2") 
		                       + " " + LocalizationManager.Inst.GetLocalizedValue("metric_kilometerhour") + "</style>";

		int maxShield = shipRendererSprite.airship.PerformanceSystem.GetTotalShieldCapacity();
		if (maxShield <= 0)
		{
			shieldText.text = "<style=\"gray2\">" + LocalizationManager.Inst.GetLocalizedValue("metric_noshield") + "</style>";
		}
		else
		{
			shieldText.text = ("<style=\"gray2\">"
				+ shipRendererSprite.airship.PerformanceSystem.CurrentShieldCapacity.ToString("N0") + " / " + maxShield.ToString("N0")
				+ " (+" + shipRendererSprite.airship.PerformanceSystem.CurrentShieldRecharge.ToString("N0") + ")</style>");
		}

		porpulsionText.text = "<style=\"gray2\">"
			+ (shipRendererSprite.airship.PerformanceSystem.CurrentPropulsion * shipRendererSprite.airship.ScaleFactor).ToString("N0")
			+ "</style>";

		// Firepower is the summed potency of the weapon parts that are not destroyed or rebooting.
		float potencyTotal = 0f;
		foreach (var weaponPart in shipRendererSprite.airship.PartSystem.GetWeaponParts())
		{
			if (!weaponPart.IsDestroyedOrReboot())
			{
				potencyTotal += weaponPart.GetPotency();
			}
		}
		firePowerText.text = "<style=\"gray2\">" + potencyTotal.ToString("N0") + "</style>";

		int maxMorale = shipRendererSprite.airship.ResourceSystem.GetCurrentMoraleCapacity();
		int morale = shipRendererSprite.airship.ResourceSystem.GetCurrentMorale();
		moraleText.text        = "<style=\"gray2\">" + morale.ToString("N0") + " / " + maxMorale.ToString("N0") + "</style>";
		cargoSlotText.text     = "<style=\"gray2\">"
		                         + shipRendererSprite.airship.PerformanceSystem.GetTotalCargoSpace().ToString("N0")
		                         + "</style>";
		// GetMaxTurn is divided by 6 and shown with two decimals; for example, 30 gives 5.00.
		maxTurnText.text       = "<style=\"gray2\">"
		                         + (shipRendererSprite.airship.PerformanceSystem.GetMaxTurn() / 6f).ToString("F2") + " "
			                         + LocalizationManager.Inst.GetLocalizedValue("metric_roundpermin") + "</style>";
		dryWeightText.text     = "<style=\"gray2\">"
			+ shipRendererSprite.airship.PerformanceSystem.ActualShipMass.ToString("N0", CultureInfo.InvariantCulture)
			+ " " + LocalizationManager.Inst.GetLocalizedValue("metric_kilometer") + "</style>";
		repairTeamText.text    = "<style=\"gray2\">" + shipRendererSprite.airship.PerformanceSystem.GetTotalRepairTeam().ToString("N0")
		                         + " (" + shipRendererSprite.airship.PerformanceSystem.CurrentRepairTeam.ToString("N0") + " " 
		                         + LocalizationManager.Inst.GetLocalizedValue("metric_active") + ")</style>";

		// The launch date is formatted with en-US culture as the day and full month name, followed
		// by the year, whatever the player's locale.
		launchText.text        = "<style=\"gray2\">" + shipDetailData.LaunchedTime.ToString("dd MMMM", new CultureInfo("en-US"))
		                         + " " + shipDetailData.LaunchedTime.Year + "</style>";
		// Shown as battle/win/retreat counts, then kill/capsize counts on the next field.
		BWRText.text           = "<style=\"gray2\">" + shipDetailData.Battle + "/" + shipDetailData.Win + "/" + shipDetailData.Retreat
		                         + "</style>";
		KCText.text            = "<style=\"gray2\">" + shipDetailData.Kill + "/" + shipDetailData.Capsize + "</style>";
	}
	/// <summary>
	/// Builds one slot per allowed officer type on each command part of the rendered ship. Each
	/// slot shows the first officer on that part whose type matches.
	/// </summary>
	private void GenerateOfficerSlot()
	{
		officerSlotButtons = new List<OfficerSlotButton>();
		ClearChildren(officerGroup);

		List<CommandPart> commandParts = shipRendererSprite.airshipPointer.GetShip().PartSystem.GetCommandParts();
		for (int i = 0; i < commandParts.Count; ++i)
		{
			// The number of slots per command part comes from its OfficerTypeAllow array, and j
			// indexes the type that slot accepts.
			int                typeLength = commandParts[i].OfficerTypeAllow.Length;
			for (int j = 0; j < typeLength; j++)
			{
				RectTransform slot = Instantiate(officerTemplate);
				slot.SetParent(officerGroup.transform, false);
				slot.name = commandParts[i].UUID + " Slot " + j;
				slot.gameObject.SetActive(true);

				OfficerSlotButton button = slot.GetComponent<OfficerSlotButton>();
				button.Part = commandParts[i];
				button.SetSlotIndex(j);

				// The slot stays empty unless an officer of that slot's allowed type is found.
				// Null entries in Officers are skipped.
				bool empty = true;
				foreach (BaseOfficer officer in commandParts[i].Officers)
				{
					if (officer == null || officer.OfficerType != commandParts[i].OfficerTypeAllow[j])
					{
						continue;
					}

					OfficersData officersData = OfficersManager.Inst.GetOfficerData(officer.BaseID);
					OfficerSaveData officerSave = null;
					officerSave = PlayerManager.Inst.Officers.GetOfficerSaveByUUID(officer.UUID);
					
					button.SetOfficer(officerSave, officersData);
					button.SetIconSprite(OfficersManager.Inst.GetOfficerBadgeSprite(officersData));
					empty = false;
					break;
				}

				// An empty slot is hidden when a slot already collected accepts the same officer
				// type, so only one empty slot per type stays visible.
				if (empty)
				{
					button.SetSlotEmpty();

					if (officerSlotButtons.FindIndex(s => s.AllowOfficerType == button.AllowOfficerType) != -1)
					{
						// Do not add to child if there is already some officer slot that allow the same
						// duplicate type
						button.gameObject.SetActive(false);
					}
				}

				officerSlotButtons.Add(button);
			}
		}

		// Sort and display
		officerSlotButtons.Sort((b1, b2) => b1.AllowOfficerType.CompareTo(b2.AllowOfficerType));
		// After sorting by allowed type, the sibling index matches the list order, so slots appear
		// grouped by type.
		for (int i = 0; i < officerSlotButtons.Count; i++)
		{
			officerSlotButtons[i].transform.SetSiblingIndex(i);
		}
		officerTemplate.gameObject.SetActive(false);
	}
	/// <summary>
	/// Shows the rendered portrait and its background and disables the grid panel canvas.
	/// SwitchToBlueprintMode does the reverse.
	/// </summary>
	public void SwitchToPortraitMode()
	{
		portraitButton.SetActive(true);
		blueprintButton.SetActive(false);
		shipRenderingImage.SetActive(true);
		shipGridPanel.SetEnableCanvas(false);
		portraitBG.SetActive(true);
	}
	
	public void SwitchToBlueprintMode()
	{
		portraitButton.SetActive(false);
		blueprintButton.SetActive(true);
		shipRenderingImage.SetActive(false);
		shipGridPanel.SetEnableCanvas(true);
		portraitBG.SetActive(false);
	}

	public void OpenCreateNewVessel()
	{
		SetLoadoutMode(LoadoutMode.CreateVessel);
	}

	public void BackToManageLoadout()
	{
		SetLoadoutMode(LoadoutMode.ManageLoadout);
	}

	/// <summary>
	/// Both customize actions leave through TransitionToShipEditor and hide the render image.
	/// </summary>
	public void CustomizeCurrentShip()
	{
		TransitionToShipEditor();
		shipRenderingImage.SetActive(false);
	}

	public void CustomizeNewVessel()
	{
		TransitionToShipEditor();
		shipRenderingImage.SetActive(false);
	}
	
	/// <summary>
	/// Blocks the return to the PVP menu before closing, then has the PVP player set up ship data
	/// from the loadout state.
	/// </summary>
	public void SelectCurrentShip()
	{
		isBlockingBackToPVPMenu = true;

		ClosePopup();
		SceneController.Inst.GetGameController<PVPMenuController>().PlayerPVP.SetupShipData();
	}

	/// <summary>
	/// Removes the loadout at CurrentSelectedIndex, then rebuilds the list so it drops the removed
	/// ship.
	/// </summary>
	public void RemoveLoadout()
	{
		PlayerManager.Inst.Loadout.RemoveLoadoutByShipID(PlayerManager.Inst.Loadout.CurrentSelectedIndex);
		CreateShipLists();
	}
	
	/// <summary>
	/// Hides every tab object, shows the one at the toggle's tabIndex, then rebuilds the layout,
	/// since the visible content has changed size.
	/// </summary>
	public void OnSelectTab(ShipInfoTabToggle shipInfoTabToggle)
	{
		foreach (var tabObj in tabObjList)
		{
			tabObj.SetActive(false);
		}

		tabObjList[shipInfoTabToggle.tabIndex].SetActive(true);
		RebuildShipInformationTab();
	}

	/// <summary>
	/// Child layout groups are rebuilt first, and the root is rebuilt again after the frame ends,
	/// so the outer layout is computed from the children's updated sizes.
	/// </summary>
	public IEnumerator RebuildShipInformationTabCoroutine()
	{
		foreach (var layout in tabGroup.GetComponentsInChildren<LayoutGroup>())
		{
			LayoutRebuilder.ForceRebuildLayoutImmediate(layout.GetComponent<RectTransform>());
		}
		yield return new WaitForEndOfFrame();
		
		LayoutRebuilder.ForceRebuildLayoutImmediate(tabGroup);
	}

	public void RebuildShipInformationTab()
	{
		StartCoroutine(RebuildShipInformationTabCoroutine());
	}

	/// <summary>
	/// Blocks the PVP menu return, closes the popup and turns off general input control before
	/// opening the shipyard.
	/// </summary>
	private void TransitionToShipEditor()
	{
		isBlockingBackToPVPMenu = true;
		ClosePopup();
		InputSystemManager.Inst.SetInternalGeneralControl(false);

		// The shipyard overlay scene loads and its sound plays only when this popup belongs to the
		// active scene.
		if (gameObject.scene == SceneManager.GetActiveScene())
		{
			SceneController.Inst.LoadSceneOverlay("ShipyardLoadout");

			AkSoundEngine.PostEvent(
				"Play_Transit_Enter_Shipyard", CameraManager.Inst.MainCamera.gameObject);
		}
	}

	/// <summary>
	/// Does nothing when there is no scene controller or the current game mode is already PVP.
	/// Otherwise it reopens the PVP menu panel.
	/// </summary>
	private void BackToPVPMenu()
	{
		if (SceneController.Inst == null)
		{
			return;
		}
		if (SceneController.Inst.GetCurrentGameMode() == AbstractGameModeController.GameMode.PVP)
		{
			return;
		}
		
		SceneController.Inst?.GetGameController<PVPMenuController>().PVPMenuPanel.OpenPopup();
	}
}
