/*
 * Drives the player's side of a merchant trade screen. It gathers what the player owns in one
 * location (a ship's cargo, the treasury, the port warehouse or the port hangar) and adds the
 * player's pending transactions from the merchant panel. GetSortedItemsDataDict then sorts and
 * stacks these entries, and one page of the result is shown on pooled TradingItemButton objects.
 * SetupRemoteAccessMode fixes the port and ship, and CheckAndSetDefaultToggle fixes the start
 * budget; filter toggles then lead to ReloadPlayerOffer, which rebuilds the shared offer and stack
 * dictionaries that every click handler reads by position. Each click moves entries in or out of
 * the merchant panel's transaction lists and then reloads this panel before the merchant panel.
 * The shown budget is the start budget adjusted by both transaction lists, and Update animates it
 * while the canvas is enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using GameData;
using GameData.Item;
using GameData.ShipParts;
using PlayerData.Inventory;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
using System;

public class MerchantPlayerOfferSection : MonoBehaviour
{
	/// <summary>
	/// Occupancy labels for the three locations, rewritten by UpdateSpaceText as "(used/max)" in a
	/// colour style that depends on how full the location is.
	/// </summary>
	[SerializeField]
	private TextMeshProUGUI cargoSpaceText;
	[SerializeField]
	private TextMeshProUGUI warehouseSpaceText;
	[SerializeField]
	private TextMeshProUGUI hangarSpaceText;
	/// <summary>
	/// Buttons per page. It sets the page offset in GenerateTradingItemsButton and the page count
	/// in ReloadPlayerOffer, and Awake passes it as the requested pool size, though the pool is
	/// never smaller than 35.
	/// </summary>
	[SerializeField]
	int MAX_PAGE_INVENTORY = 25;
	/// <summary>
	/// Template cloned into partGrpParent to fill the button pool.
	/// </summary>
	[SerializeField]
	private TradingItemButton tradingItemButtonTemplate;
	[SerializeField]
	private RectTransform partGrpParent;
	[SerializeField]
	private UiTransitionComponent uiTransition;
	[SerializeField]
	private MerchantPanel merchantPanel;
	[SerializeField]
	private ToggleGroup filterToggleGroup;
	[SerializeField]
	private GameObject ShipNameBG;
	[SerializeField]
	private TextMeshProUGUI shipNameText;
	[SerializeField]
	private TextMeshProUGUI headerText;
	[SerializeField]
	private TextMeshProUGUI budgetText;
	[SerializeField]
	private List<Toggle> locationFilterTab;
	/// <summary>
	/// filterBG and subFilterTabGrp are indexed by the integer value of MerchantPlayerOfferFilter,
	/// and OnFilterToggle walks four entries, so each list needs at least four items in enum order.
	/// </summary>
	[SerializeField]
	private List<GameObject> filterBG;
	[SerializeField]
	private List<GameObject> subFilterTabGrp;
	/// <summary>
	/// One default sub-filter toggle per main filter, indexed by the filter's enum value;
	/// OnFilterToggle flips it to reset the sub-filter.
	/// </summary>
	[SerializeField]
	private List<Toggle> defaultSubFilterTab;
	/// <summary>
	/// Length in seconds of the budget count-up animation; with zero the count is skipped and the
	/// text snaps to the target.
	/// </summary>
	[SerializeField]
	private float MoneyCountTextDuration;
	[SerializeField]
	private PagingRow pagingRow;
	[SerializeField]
	private ShipsSelectionPopup shipsSelectionPopup;

	/// <summary>
	/// Sorted offers for the current tab. Keys are item UUIDs or ship indices for owned entries, or
	/// synthetic keys near int.MaxValue for pending player transactions. Click handlers find their
	/// entry with ElementAt(index), so the order here must match the order used when the page was
	/// built.
	/// </summary>
	public Dictionary<int, PlayerOfferData> currentPlayerOffersData;
	/// <summary>
	/// Unsorted offers from the last ReloadPlayerOffer, before merchant-transaction exclusion and
	/// stacking; right-click and shift-click batch sales search it by RefID.
	/// </summary>
	private Dictionary<int, PlayerOfferData> tmpRawPlayerOffer;
	/// <summary>
	/// Has the same keys as currentPlayerOffersData; each list holds the raw keys merged into that
	/// visible stack, and its Count is shown as the stack size.
	/// </summary>
	private Dictionary<int, List<int>> currentItemStackList;

	/// <summary>
	/// One row of the player's inventory. An owned item has RefID set and a default
	/// playerTransaction. A pending transaction has a null RefID with only playerTransaction
	/// filled. GetSortedItemsDataDict separates the two by the null RefID, and
	/// GenerateTradingItemsButton separates them by comparing playerTransaction with its default.
	/// </summary>
	public struct PlayerOfferData
	{
		public string RefID;
		public ItemTypes ItemType;
		public ItemQuality itemQuality;
		public ItemCondition itemCondition;
		/// <summary>
		/// Sum of negated officer trait percentages for selling parts, passed to the price helpers;
		/// zero for anything that isn't a ship part.
		/// </summary>
		public float sellOffset;
		/// <summary>
		/// Item save UUID for goods; for airframes this holds the ship's index into AllShipsData.
		/// </summary>
		public int UUID;
		public PlayerTransaction playerTransaction;
	}

	/// <summary>
	/// Offer key to button for the entries drawn on the current page; cleared on every rebuild.
	/// </summary>
	Dictionary<int, TradingItemButton> activeTradingItemButtonDict = new Dictionary<int, TradingItemButton>();
	/// <summary>
	/// Reused buttons. CloneButton picks one by index modulo the pool size, so buttons are never
	/// destroyed.
	/// </summary>
	List<TradingItemButton> tradingItemButtonsPool = new List<TradingItemButton>();

	/// <summary>
	/// Result of the integer division in ReloadPlayerOffer, handed to pagingRow.
	/// </summary>
	private int maxPage;


	/// <summary>
	/// Used slots per location, recounted in UpdateSpaceNumber. The max values come from
	/// ReloadShipData (cargo) and ReloadPlayerOffer (warehouse, hangar), and every field holds 200
	/// until those first run.
	/// </summary>
	private int currentCargoSpace = 200;
	private int currentWarehouseSpace = 200;
	private int currentHangarSpace = 200;
	private int maxCargoSpace = 200;
	private int maxWarehouseSpace = 200;
	private int maxHangarSpace = 200;

	//--------------Budget-------------------//
	public MerchantPlayerOfferFilter currentFilter;
	public MerchantPlayerOfferSubFilter currentSubFilter;
	/// <summary>
	/// Currency read in CheckAndSetDefaultToggle; GetBudget adjusts it by the pending transactions.
	/// </summary>
	private int startBudget;  //--(+) earn;  (-) cost
	/// <summary>
	/// Seconds left in the budget count animation, counted down in unscaled time.
	/// </summary>
	private float triggerAnimationBudgetTime = 0f;
	/// <summary>
	/// currentAnimationBudget is the value shown last frame and is the start point of each lerp;
	/// targetAnimationBudget is the value the animation settles on.
	/// </summary>
	private int currentAnimationBudget;
	private int targetAnimationBudget;
	/// <summary>
	/// When true the budget text tints toward red, and the flag clears itself once the colour is
	/// close to pure red.
	/// </summary>
	public bool NoBudgetfund = false;
	private Color defaultBudgetColorText;
	/// <summary>
	/// Index into AllShipsData of the ship whose cargo is shown, or -1 for no ship.
	/// </summary>
	public int currentShipID = -1;

	/// <summary>
	/// In remote access mode the panel is used for a port the fleet isn't at, so fleet ships and
	/// escort hangar bonuses are left out; portID picks the warehouse and hangar.
	/// </summary>
	public bool isRemoteAccessMode = false;
	public int portID = -1;  //Option must be set before call ReloadPlayerOffer();


	/// <summary>
	/// Caches the budget text colour before any tinting changes it, fills the button pool and
	/// registers the page-change callback.
	/// </summary>
	private void Awake()
	{
		defaultBudgetColorText = budgetText.color;
		SetupTradingItemButtonPool(MAX_PAGE_INVENTORY);
		pagingRow.SetupOnUpdatePage(OnChangePage);
	}

	/// <summary>
	/// Grows the pool to at least 35 buttons and never shrinks it. For example, a request for 25 is
	/// raised to 35, so 35 buttons are spawned on first use. If the count already equals the
	/// request it returns without hiding anything; otherwise every pooled button is hidden first.
	/// </summary>
	public void SetupTradingItemButtonPool(int maxSpace)
	{
		if (maxSpace == tradingItemButtonsPool.Count)
			return;

		if (maxSpace < 35)
			maxSpace = 35;

		//-------- Hide all item button before delete -----//
		InventoryExtension.ResetAndHidItemButtons(tradingItemButtonsPool);

		//----- Add Item Button to Pool----------//
		for (int i = tradingItemButtonsPool.Count; i < maxSpace; i++)
		{
			SpawnNewTradingItemButton();
		}
	}

	/// <summary>
	/// Parented with worldPositionStays false so the clone takes the template's local layout inside
	/// the grid. It stays inactive until CloneButton uses it.
	/// </summary>
	private void SpawnNewTradingItemButton()
	{
		var newItemButton = Instantiate(tradingItemButtonTemplate);
		newItemButton.transform.SetParent(partGrpParent.transform, false);
		tradingItemButtonsPool.Add(newItemButton);
		newItemButton.gameObject.SetActive(false);
	}


	/// <summary>
	/// Must run before ReloadPlayerOffer because it sets portID and currentShipID, and it resets
	/// the page to the start. In local mode the active ship is shown. In remote mode the first ship
	/// by ShipData.CompareClass is shown, chosen among ships docked at the port that aren't in
	/// transfer and aren't the active ship or an escort. If no such ship exists, cargo capacity
	/// becomes zero and a Cargo focus tab is moved to Warehouse.
	/// </summary>
	public void SetupRemoteAccessMode(bool isRemoteAccessModeIn, int portIDIn)
	{
		isRemoteAccessMode = isRemoteAccessModeIn;
		portID = portIDIn;

		pagingRow.ResetCurrentPage();

		if (isRemoteAccessMode == false)
		{
			ShipNameBG.SetActive(true);

			//-------- Always first filter when open--------//
			ReloadShipData(PlayerManager.Inst.Profile.ActiveShip);
		}
		else
		{
			List<ShipData> sortAllAvailableShip = new List<ShipData>(PlayerManager.Inst.Airship.AllAvailableShips());
			List<ShipData> filteredList = new List<ShipData>();

			for (int i = sortAllAvailableShip.Count - 1; i >= 0; i--)
			{
				// A ship's position in AllShipsData is also its index into AllShipDetailData and
				// the value compared with the profile's ship indices.
				int index = PlayerManager.Inst.Airship.AllShipsData().IndexOf(sortAllAvailableShip[i]);
				ShipDetailData shipDetail = PlayerManager.Inst.Airship.AllShipDetailData()[index];

				if (shipDetail.TimeTransferred <= 0 && shipDetail.Location.LocationId == portID)
				{
					if (PlayerManager.Inst.Profile.ActiveShip != index &&
						PlayerManager.Inst.Profile.FirstEscortShipIndex != index &&
						PlayerManager.Inst.Profile.SecondEscortShipIndex != index)
					{
						filteredList.Add(sortAllAvailableShip[i]);
					}
				}
			}

			filteredList.Sort(ShipData.CompareClass);

			if (filteredList.Count > 0)
			{
				ShipNameBG.SetActive(true);
				ReloadShipData(PlayerManager.Inst.Airship.AllShipsData().IndexOf(filteredList[0]));
			}
			else
			{
				ShipNameBG.SetActive(false);
				ReloadShipData(-1);

				if (merchantPanel.focusFilterTab == MerchantPlayerOfferFilter.Cargo)
				{
					merchantPanel.focusFilterTab = MerchantPlayerOfferFilter.Warehouse;
				}
			}
		}
	}

	//Only called from Parent Controller (Save CPU cycle)
	public void ReloadPlayerOffer(string location)
	{
		// Rebuilds currentPlayerOffersData for the current filter. It resolves the port from
		// portID, recomputes warehouse and hangar capacity, totals officer selling bonuses, builds
		// raw offers for the selected location and appends every pending player transaction. It
		// then sorts and stacks with GetSortedItemsDataDict, sets the page count and retargets the
		// budget animation. Buttons are drawn by OnChangePage.
		string portName = PortsTravelDataManager.Inst.GetStreamAssetsNameByID(portID);
		var tmpPortFacilities = Facilities.PortFacilities.GetPortFacilitie(portName);
		
		//Calculate store data
		int currentLevel = PlayerManager.Inst.PortFacilities.GetWarehouseStorageUpgradeLevel(portName);
		int startLevel = tmpPortFacilities.warehouseData.StartLevel;
        // A saved warehouse level below the port's start level is raised and written back, so
        // capacity is never read from a level the port starts above.
        if (currentLevel < startLevel)
        {
			PlayerManager.Inst.PortFacilities.SetWarehouseStorageUpgradeTime(portName, startLevel);
			currentLevel = startLevel;
        }

		//Get Ware house max store space --> format should be the same as cargo Exsample: Shipyard and Ship Skins
		maxWarehouseSpace = 0;
		// Level n reads UpgradedValue[n - 1]; for example level 2 uses the second entry. Level 0
		// leaves capacity at zero.
		if (currentLevel > 0) maxWarehouseSpace = tmpPortFacilities.warehouseData.UpgradedValue[currentLevel - 1];

		//Get Hanger max store space
		maxHangarSpace = FacilitiesExtension.GetHangerMaxSpace(portName, tmpPortFacilities);

		//------------- Scrapping multiplier ------------//
		float partSellOffset = 0;
		// Each percent bonus is subtracted. For example, two bonuses of 5 and 10 give an offset of
		// -15 for every ship part.
		foreach (var spo in PlayerManager.Inst.Officers.GetGlobalTraitBonusList(PerformanceTypes.PartSellingPrice, ModTypes.Percent))
		{
			partSellOffset -= spo;
		}

		float dailySpaceLimit = 0;
		// dailySpaceLimit totals the power-plant selling bonuses and dailyFirepowerLimit the
		// engine selling bonuses; both are added on top of the general part offset for matching
		// parts.
		foreach (var spo in PlayerManager.Inst.Officers.GetGlobalTraitBonusList(PerformanceTypes.PartPowerPlantSellingPrice, ModTypes.Percent))
		{
			dailySpaceLimit -= spo;
		}

		float dailyFirepowerLimit = 0;
		foreach (var spo in PlayerManager.Inst.Officers.GetGlobalTraitBonusList(PerformanceTypes.PartDriveSellingPrice, ModTypes.Percent))
		{
			dailyFirepowerLimit -= spo;
		}

		tmpRawPlayerOffer = new Dictionary<int, PlayerOfferData>();

		switch (currentFilter)
		{
			case MerchantPlayerOfferFilter.Cargo:
			{
				headerText.text = LocalizationManager.Inst.GetLocalizedValue("inventory_cargohold");

				Dictionary<int, string> SCargoItemsList = new Dictionary<int, string>();
				// Any fleet member (active ship or either escort) shows the whole fleet's items
				// together; any other ship index shows only that ship's cargo; -1 leaves the list
				// empty.
				if (currentShipID > -1 && (currentShipID == PlayerManager.Inst.Profile.ActiveShip || currentShipID == PlayerManager.Inst.Profile.FirstEscortShipIndex || currentShipID == PlayerManager.Inst.Profile.SecondEscortShipIndex))
					SCargoItemsList = InventoryExtension.GetAllFleetItemsData();
				else if (currentShipID >= 0)
					SCargoItemsList = PlayerManager.Inst.Inventory.GetShipCargoItems(currentShipID);

				foreach (var cargo in SCargoItemsList)
				{
					PlayerOfferData offerData = new PlayerOfferData();
					offerData.UUID = cargo.Key;
					offerData.RefID = cargo.Value;
					ItemSaveData item = ItemWorldManager.Inst.GetItemSaveByUUID(offerData.UUID.ToString());
					offerData.itemQuality = item.CurrentQuality;
					offerData.itemCondition = item.CurrentCondition;

					ItemData itemData = GameItemManager.Inst.GetItemData(cargo.Value);
					if (itemData != null)
					{
						offerData.ItemType = itemData.Type;
						offerData.sellOffset = 0;
						// Parts get the general offset plus one type-specific offset, so a power
						// plant gets partSellOffset + dailySpaceLimit.
						if (itemData.Type == ItemTypes.ShipPart) 
						{
							offerData.sellOffset += partSellOffset;
							BasePartData partData = PartManager.Inst.GetPartData(cargo.Value);
							if (partData.PartType == PartTypes.PowerPlant)
								offerData.sellOffset += dailySpaceLimit;
							else if (partData.PartType == PartTypes.Engine)
								offerData.sellOffset += dailyFirepowerLimit;
						}
					}				
					else
					{
						// An unknown RefID is kept as ItemTypes.Unknown with no offset instead of
						// being dropped.
						offerData.ItemType = ItemTypes.Unknown;
						offerData.sellOffset = 0;
					}

					tmpRawPlayerOffer.Add(cargo.Key, offerData);
				}
				break;
			}

			case MerchantPlayerOfferFilter.Treasury:
			{
				headerText.text = LocalizationManager.Inst.GetLocalizedValue("inventory_treasury");

				foreach (var treasury in PlayerManager.Inst.Inventory.GetAllTreasuryItems())
				{
					PlayerOfferData offerData = new PlayerOfferData();
					offerData.UUID = treasury.UUID;
					offerData.RefID = treasury.Id;
					ItemSaveData item = ItemWorldManager.Inst.GetItemSaveByUUID(offerData.UUID.ToString());
					offerData.itemQuality = item.CurrentQuality;
					offerData.itemCondition = item.CurrentCondition;

					ItemData itemData = GameItemManager.Inst.GetItemData(treasury.Id);
					if (itemData != null)
					{
						offerData.ItemType = itemData.Type;
						offerData.sellOffset = 0;
						if (itemData.Type == ItemTypes.ShipPart)
						{
							offerData.sellOffset += partSellOffset;
							BasePartData partData = PartManager.Inst.GetPartData(treasury.Id);
							if (partData.PartType == PartTypes.PowerPlant)
								offerData.sellOffset += dailySpaceLimit;
							else if (partData.PartType == PartTypes.Engine)
								offerData.sellOffset += dailyFirepowerLimit;
						}
					}
					else
					{
						offerData.ItemType = ItemTypes.Unknown;
						offerData.sellOffset = 0;
					}

					tmpRawPlayerOffer.Add(treasury.UUID, offerData);
				}
				break;
			}

			case MerchantPlayerOfferFilter.Warehouse:
			{
				headerText.text = LocalizationManager.Inst.GetLocalizedValue("warehousestorage_header");

				foreach (var warehouse in PlayerManager.Inst.Inventory.GetItemInLocationAsDict(new ItemLocation(LOCATION_TYPES.Warehouse, portID)))
				{
					PlayerOfferData offerData = new PlayerOfferData();
					offerData.UUID = warehouse.Key;
					offerData.RefID = warehouse.Value;
					ItemSaveData item = ItemWorldManager.Inst.GetItemSaveByUUID(offerData.UUID.ToString());
					offerData.itemQuality = item.CurrentQuality;
					offerData.itemCondition = item.CurrentCondition;

					ItemData itemData = GameItemManager.Inst.GetItemData(warehouse.Value);
					if (itemData != null)
					{
						offerData.ItemType = itemData.Type;
						offerData.sellOffset = 0;
						if (itemData.Type == ItemTypes.ShipPart)
						{
							offerData.sellOffset += partSellOffset;
							BasePartData partData = PartManager.Inst.GetPartData(warehouse.Value);
							if (partData.PartType == PartTypes.PowerPlant)
								offerData.sellOffset += dailySpaceLimit;
							else if (partData.PartType == PartTypes.Engine)
								offerData.sellOffset += dailyFirepowerLimit;
						}
					}
					else
					{
						offerData.ItemType = ItemTypes.Unknown;
						offerData.sellOffset = 0;
					}

					tmpRawPlayerOffer.Add(warehouse.Key, offerData);
				}
				break;
			}

			case MerchantPlayerOfferFilter.Hangar:
			{
				headerText.text = LocalizationManager.Inst.GetLocalizedValue("hangar_header");

				// Sorting by class first fixes the order in which ships enter tmpRawPlayerOffer.
				List<ShipData> sortAllShip = new List<ShipData>( PlayerManager.Inst.Airship.AllAvailableShips());

                sortAllShip.Sort(ShipData.CompareClass);

                foreach (var ship in sortAllShip)
				{
					int index = PlayerManager.Inst.Airship.AllShipsData().IndexOf(ship);
					ShipDetailData shipDetail = PlayerManager.Inst.Airship.AllShipDetailData()[index];

                    // In local mode an escort ship docked at this port is listed even though it is
                    // part of the fleet, as long as its origin prefix is one of the four sellable
                    // ones.
                    if (isRemoteAccessMode == false && shipDetail.Location.LocationId == portID &&
						(PlayerManager.Inst.Profile.FirstEscortShipIndex == index || PlayerManager.Inst.Profile.SecondEscortShipIndex == index ) &&
					   (ship.OriginId.StartsWith("Tship_") || ship.OriginId.StartsWith("Captured_") || ship.OriginId.StartsWith("Quest_") || ship.OriginId.StartsWith("default")))
					{
						PlayerOfferData offerData = new PlayerOfferData();
						offerData.UUID = index;
						// RefID drops the last underscore part of OriginId; for example
						// "Tship_7_2" becomes "Tship_7". Quality and condition are fixed values
						// since ships have none.
						offerData.RefID = ship.OriginId.Substring(0, ship.OriginId.LastIndexOf('_'));
						offerData.ItemType = ItemTypes.Airframe;
						offerData.itemQuality = ItemQuality.I;
						offerData.itemCondition = ItemCondition.Regula;
						offerData.sellOffset = 0;

						tmpRawPlayerOffer.Add(index, offerData);
					}
					else if ((shipDetail.TimeTransferred <= 0 && shipDetail.Location.LocationId == portID || shipDetail.TimeTransferred > 0 && shipDetail.ToLocation.LocationId == portID)	// in current location OR Transfer to current location
						&& shipDetail.Status == ShipDetailData.ShipStatus.Availiable																												// ship must be in Idle mode
						&& PlayerManager.Inst.Profile.ActiveShip != index && PlayerManager.Inst.Profile.FirstEscortShipIndex != index && PlayerManager.Inst.Profile.SecondEscortShipIndex != index //Not equal to player active
						&& (ship.OriginId.StartsWith("Tship_") || ship.OriginId.StartsWith("Captured_") || ship.OriginId.StartsWith("Quest_") || ship.OriginId.StartsWith("default")))	//can only selling trading ship, captured enemy and quest ship only		
					{
						PlayerOfferData offerData = new PlayerOfferData();
						offerData.UUID = index;
						offerData.RefID = ship.OriginId.Substring(0, ship.OriginId.LastIndexOf('_'));
						offerData.ItemType = ItemTypes.Airframe;
						offerData.itemQuality = ItemQuality.I;
						offerData.itemCondition = ItemCondition.Regula;
						offerData.sellOffset = 0;

						tmpRawPlayerOffer.Add(index, offerData);
					}
				}
				break;
			}
		}

		// Pending transactions get keys from int.MaxValue - count up to int.MaxValue - 1. With 3
		// transactions that is MaxValue-3, MaxValue-2 and MaxValue-1, so the increments never
		// overflow. GetSortedItemsDataDict also uses these keys as sort values.
		var totalTransactionIndex = int.MaxValue - merchantPanel.playerTransactionList.Count;
		for (int i = 0; i < merchantPanel.playerTransactionList.Count; i++)
		{
			PlayerOfferData offerData = new PlayerOfferData();
			offerData.playerTransaction = merchantPanel.playerTransactionList[i];

			tmpRawPlayerOffer.Add(totalTransactionIndex, offerData);
			totalTransactionIndex++;
		}

		// Force filtering is off here, so pending transactions are kept by currentFilter and the
		// trailing Cargo argument has no effect.
		currentPlayerOffersData = GetSortedItemsDataDict(tmpRawPlayerOffer, merchantPanel.merchantTransactionList, out currentItemStackList, true, false, MerchantPlayerOfferFilter.Cargo);

		// Cargo, warehouse and hangar pages follow capacity, so empty slots get pages too.
		// Treasury pages follow the entry count: 26 entries give (26 - 1) / 25 = 1, and 0 entries
		// give -1 / 25 = 0 under C# truncation. A warehouse of 60 gives 60 / 25 = 2.
		switch (currentFilter)
		{
			case MerchantPlayerOfferFilter.Cargo:
			maxPage = maxCargoSpace / MAX_PAGE_INVENTORY;
			break;

			case MerchantPlayerOfferFilter.Warehouse:
			maxPage = maxWarehouseSpace / MAX_PAGE_INVENTORY;
			break;

			case MerchantPlayerOfferFilter.Hangar:
			maxPage = maxHangarSpace / MAX_PAGE_INVENTORY;
			break;

			default:
			maxPage = (currentPlayerOffersData.Count - 1) / MAX_PAGE_INVENTORY;
			break;
		}

		//-------- Pagerow ---------//
		pagingRow.ReloadMaxpage(maxPage, true);
		// Only sets the new target; Update plays the count animation.
		UpdateBudgetText();
	}

	/// <summary>
	/// Switches the ship whose cargo is shown. A negative ID clears the name and sets cargo
	/// capacity to zero. For any fleet member the name comes from CurrentShipData, and for other
	/// ships from the ship's own entry. Capacity comes back through the out parameter of
	/// InventoryExtension.GetCargoItemsCount.
	/// </summary>
	public void ReloadShipData(int shipID)
	{
		currentShipID = shipID;

		if (currentShipID < 0)
		{
			shipNameText.text = "";
			maxCargoSpace = 0;
			return;
		}

		if (currentShipID == PlayerManager.Inst.Profile.ActiveShip || currentShipID == PlayerManager.Inst.Profile.FirstEscortShipIndex || currentShipID == PlayerManager.Inst.Profile.SecondEscortShipIndex)
		{
			ShipData activeShip = PlayerManager.Inst.Airship.CurrentShipData();
			shipNameText.text = LocalizationManager.Inst.GetLocalizedValue(activeShip.GetShipName());
		}
		else
		{
			ShipData sellingShip = PlayerManager.Inst.Airship.AllShipsData()[currentShipID];
			shipNameText.text = LocalizationManager.Inst.GetLocalizedValue(sellingShip.GetShipName());
		}

		InventoryExtension.GetCargoItemsCount(currentShipID, out maxCargoSpace);
	}

	public void PlayTransitionIn()
	{
		uiTransition.PlayTransitionIn();
	}

	/// <summary>
	/// Also hides the shared item hover panel so it doesn't stay on screen after the panel leaves.
	/// </summary>
	public void PlayTransitionOut()
	{
		uiTransition.PlayTransitionOut();
		PersistencePanel.Inst.TradingItemHoverPanel.SetRenderPanel(false);
	}

	/// <summary>
	/// Page-change callback registered in Awake; it redraws the page's buttons and recounts the
	/// space labels.
	/// </summary>
	void OnChangePage()
	{
		GenerateTradingItemsButton();
		UpdateSpaceText();
	}

	private void UpdateBudgetText()
	{
		// Restarts the count only when the target changes, so repeated reloads with the same
		// budget don't replay the animation.
		if (targetAnimationBudget == GetBudget())
			return;
		triggerAnimationBudgetTime = MoneyCountTextDuration;
		targetAnimationBudget = GetBudget();
	}

	public void Update()
	{
		// The animation only advances while the canvas is enabled, so a hidden panel picks up
		// where it left off.
		if(uiTransition.Canvas.enabled)
		{
			UpdateAnimationBudgetText();
		}
	}

	/// <summary>
	/// Counts the timer down in unscaled time, so the animation still runs when Time.timeScale is
	/// zero. Progress goes from 0 to 1 through an ease-out-expo curve. Because
	/// currentAnimationBudget is rewritten every frame, each lerp starts from the last shown value.
	/// For example, with a duration of 1 and 0.5 s elapsed, prog is 0.5.
	/// </summary>
	private void UpdateAnimationBudgetText()
	{
		if (triggerAnimationBudgetTime > 0)
		{
			triggerAnimationBudgetTime -= Time.unscaledDeltaTime;
			if (triggerAnimationBudgetTime <= 0)
				triggerAnimationBudgetTime = 0;
			float prog = (MoneyCountTextDuration - triggerAnimationBudgetTime) / MoneyCountTextDuration;
			float curAnimationValue = Mathf.Lerp(currentAnimationBudget, targetAnimationBudget, EasingFunction.EaseOutExpo(0, 1, prog));

			// During the first 5% of progress the glow is set from an eased, clamped value; after
			// that it fades by 1.9 per second toward zero.
			if (prog < 0.05f)
				budgetText.fontMaterial.SetFloat("_GlowPower", Mathf.Clamp01(EasingFunction.EaseOutExpo(0, 1, Time.unscaledTime)));
			else
				budgetText.fontMaterial.SetFloat("_GlowPower", Mathf.Clamp01(budgetText.fontMaterial.GetFloat("_GlowPower") - Time.unscaledDeltaTime * 1.9f));

			// "N0" formats with group separators and no decimals.
			budgetText.text = curAnimationValue.ToString("N0");
			currentAnimationBudget = Mathf.RoundToInt(curAnimationValue);
		}

		else
		{
			// With no animation running, the text and start value snap to the target.
			currentAnimationBudget = targetAnimationBudget;
			budgetText.text = targetAnimationBudget.ToString("N0");
		}

		if (NoBudgetfund == true)
		{
			// Tints toward red, and clears the flag once red is at least 0.9 and green and blue
			// are at most 0.1. Otherwise the colour eases back to the cached default, closing part
			// of the gap each frame.
			budgetText.color = Color.Lerp(budgetText.color, Color.red, EasingFunction.EaseOutExpo(0, 1, Mathf.Clamp01(Time.unscaledTime)));
			if (budgetText.color.r >= 0.9f && budgetText.color.g <= 0.1f && budgetText.color.b <= 0.1f)
			{
				NoBudgetfund = false;
			}
		}
		else
		{
			budgetText.color = Color.Lerp(budgetText.color, defaultBudgetColorText, (Time.unscaledDeltaTime * 2));
		}
	}

	/// <summary>
	/// Returns startBudget minus player transaction prices plus each merchant transaction's price
	/// times its UUID count. For example, a start of 1000 with player transactions of 200 and 100
	/// and one merchant transaction at 50 for 3 UUIDs gives spending 300 - 150 = 150 and a budget
	/// of 850. The click handlers check merchantPanel.GetBudget() instead.
	/// </summary>
	public int GetBudget()
	{
		int spending = 0;
		for (int j = 0; j < merchantPanel.playerTransactionList.Count; j++)
		{
			spending += merchantPanel.playerTransactionList[j].Price;
		}
		for (int j = 0; j < merchantPanel.merchantTransactionList.Count; j++)
		{
			spending -= merchantPanel.merchantTransactionList[j].Price * merchantPanel.merchantTransactionList[j].UUIDS.Count;
		}
		return (startBudget - spending);
	}

	/// <summary>
	/// Takes a pooled button for an overall slot index, wrapping by pool size (index 40 with 35
	/// buttons uses button 5). It shows the button and rewires all three click events. Old
	/// listeners are removed first so a reused button doesn't also run handlers from a previous
	/// page. The handlers capture index and look up the entry with ElementAt(index) only when
	/// clicked.
	/// </summary>
	private TradingItemButton CloneButton(int index)
	{
		TradingItemButton clone = tradingItemButtonsPool[index % tradingItemButtonsPool.Count];
		clone.gameObject.SetActive(true);
		clone.Button.onClick.RemoveAllListeners();
		clone.Button.onClick.AddListener(delegate
		{
			if (clone.IsAvailable == true)
			{
				var keyboard = Keyboard.current;
				// Resolved when the button is clicked, not when it is built; after every click
				// both panels are reloaded, so the dictionary and the page stay in step.
				PlayerOfferData clickOfferData = currentPlayerOffersData.ElementAt(index).Value;
                // A left click on a pending transaction rejects just that one transaction; a left
                // click on an owned item sells one unit at the button's price. Either way the
                // merchant panel's budget must cover the price, or the click is refused with a
                // sound, the red budget flag and a speech line.
                if (clone.Mode == TradingItemButtonMode.PlayerTransaction)
                {
					//--------- Check player has budget fund to buy item ------//
					int curreny = merchantPanel.GetBudget();
					int Price = clone.Price;
					if (curreny >= Price)
					{
						PlayerTransaction transaction = clickOfferData.playerTransaction;
						merchantPanel.RejectPlayerTransaction(transaction);
					}
					else
					{
						AkSoundEngine.PostEvent("Play_GUI_Negative_Mouse_Click", CameraManager.Inst.MainCamera.gameObject);
						merchantPanel.NoBudgetfund = true;
						merchantPanel.SetMerchantSpeechByType(MerchantSpeechType.MerchantInsufficientFund);
					}
				}
				else
				{
                    switch (clone.Mode)
                    {
						case TradingItemButtonMode.PlayerOffer:
						//--------- Check player has budget fund to buy item ------//
						int curreny = merchantPanel.GetBudget();
						int Price = clone.Price;
						if (curreny >= Price)
						{
							merchantPanel.SellItem(clickOfferData, clone.Price);
						}
						else
						{
							AkSoundEngine.PostEvent("Play_GUI_Negative_Mouse_Click", CameraManager.Inst.MainCamera.gameObject);
							merchantPanel.SetMerchantSpeechByType(MerchantSpeechType.MerchantInsufficientFund);
							merchantPanel.NoBudgetfund = true;
						}
						break;
					}
                }

				// Every accepted click closes the hover panel, then reloads this panel before the
				// merchant panel so the merchant side sees the new transaction lists.
				clone.ClosePartHoverPanel();

				ReloadPlayerOffer(string.Format("{0} CloneButton name: {1} On button press", this.GetType(), clone.gameObject.name));
				merchantPanel.ReloadMerchantPanel();
			}
			else
			{
				// An unavailable button, such as an item the merchant doesn't want, only plays the
				// negative sound and the NeedlessItem speech.
				AkSoundEngine.PostEvent("Play_GUI_Negative_Mouse_Click", CameraManager.Inst.MainCamera.gameObject);
				merchantPanel.SetMerchantSpeechByType(MerchantSpeechType.NeedlessItem);
			}
		});

		clone.Button.onRightClick.RemoveAllListeners();
		// A right click acts on a batch. For a pending transaction it rejects same-RefID
		// transactions; for an owned item it sells same-RefID items not already in a merchant
		// transaction. The count is capped first by what the budget covers and then by the clicked
		// stack's size, and the first that many matches are taken.
		clone.Button.onRightClick.AddListener(delegate
		{
			if (clone.IsAvailable == true)
			{
				var keyboard = Keyboard.current;
				PlayerOfferData clickOfferData = currentPlayerOffersData.ElementAt(index).Value;
                if (clone.Mode == TradingItemButtonMode.PlayerTransaction)
                {
					//--------- Check player has budget fund to buy item ------//
					int curreny = merchantPanel.GetBudget();
					int Price = clone.Price;
					if (curreny >= Price)
					{
						PlayerTransaction currentTransaction = clickOfferData.playerTransaction;
						List<PlayerTransaction> foundSameTypeItems = merchantPanel.playerTransactionList.FindAll(s => s.RefID == currentTransaction.RefID);
						int availableItemsCanBuy = foundSameTypeItems.Count;

						//--------- Calculate max item amount able to buy -------------//
						if ((availableItemsCanBuy * currentTransaction.Price) > merchantPanel.GetBudget())
							availableItemsCanBuy = merchantPanel.GetBudget() / currentTransaction.Price;

						//--------- Available Player item stack--------------//
						int availableStack = currentItemStackList.ElementAt(index).Value.Count;
						if (availableItemsCanBuy > availableStack)
							availableItemsCanBuy = availableStack;

						//--------- get max buyable item amount -------------//
						List<PlayerTransaction> sameTypeItems = foundSameTypeItems.GetRange(0, availableItemsCanBuy);
						merchantPanel.RejectPlayerTransactionList(sameTypeItems);
						PersistencePanel.Inst.TradingItemHoverPanel.SetRenderPanel(false);
					}
					else
					{
						AkSoundEngine.PostEvent("Play_GUI_Negative_Mouse_Click", CameraManager.Inst.MainCamera.gameObject);
						merchantPanel.NoBudgetfund = true;
						merchantPanel.SetMerchantSpeechByType(MerchantSpeechType.MerchantInsufficientFund);
                    }
                }
                else
                {
                    switch (clone.Mode)
                    {
						case TradingItemButtonMode.PlayerOffer:
						//--------- Check player has budget fund to buy item ------//
						int curreny = merchantPanel.GetBudget();
						int Price = clone.Price;
						if (curreny >= Price)
						{
							List<PlayerOfferData> foundSameTypeItems = GetPlayerOffersFromTargetRef(tmpRawPlayerOffer, clickOfferData.RefID);
							int availableItemsCanBuy = foundSameTypeItems.Count;

							//--------- Calculate max item amount able to buy -------------//
							if ((availableItemsCanBuy * clone.Price) > merchantPanel.GetBudget())
								availableItemsCanBuy = merchantPanel.GetBudget() / clone.Price;

							//--------- Availabel Player item stack--------------//
							int availableStack = currentItemStackList.ElementAt(index).Value.Count;
							if (availableItemsCanBuy > availableStack)
								availableItemsCanBuy = availableStack;

							//--------- get max buyable item amount -------------//
							List<PlayerOfferData> sameTypeItems = foundSameTypeItems.GetRange(0, availableItemsCanBuy);
							merchantPanel.SellItemList(sameTypeItems, clone.Price);
							PersistencePanel.Inst.TradingItemHoverPanel.SetRenderPanel(false);
						}
						else
						{
							AkSoundEngine.PostEvent("Play_GUI_Negative_Mouse_Click", CameraManager.Inst.MainCamera.gameObject);
							merchantPanel.SetMerchantSpeechByType(MerchantSpeechType.MerchantInsufficientFund);
							merchantPanel.NoBudgetfund = true;
						}
						break;
					}
				}

				clone.ClosePartHoverPanel();

				ReloadPlayerOffer(string.Format("{0} CloneButton name: {1} On button press", this.GetType(), clone.gameObject.name));
				merchantPanel.ReloadMerchantPanel();
			}
			else
			{
				AkSoundEngine.PostEvent("Play_GUI_Negative_Mouse_Click", CameraManager.Inst.MainCamera.gameObject);
				merchantPanel.SetMerchantSpeechByType(MerchantSpeechType.NeedlessItem);
			}
		});

		clone.Button.onShiftClick.RemoveAllListeners();
		// A shift click is the right-click batch without the stack cap, so it can take every
		// matching entry the budget covers across all stacks. For example, 5 matches at 40 with a
		// budget of 500 takes all 5 even if they show as two stacks.
		clone.Button.onShiftClick.AddListener(delegate
		{
			if (clone.IsAvailable == true)
			{
				var keyboard = Keyboard.current;
				PlayerOfferData clickOfferData = currentPlayerOffersData.ElementAt(index).Value;
				if (clone.Mode == TradingItemButtonMode.PlayerTransaction)
				{
					//--------- Check player has budget fund to buy item ------//
					int curreny = merchantPanel.GetBudget();
					int Price = clone.Price;
					if (curreny >= Price)
					{
						PlayerTransaction currentTransaction = clickOfferData.playerTransaction;
						List<PlayerTransaction> foundSameTypeItems = merchantPanel.playerTransactionList.FindAll(s => s.RefID == currentTransaction.RefID);
						int availableItemsCanBuy = foundSameTypeItems.Count;

						//--------- Calculate max item amount able to buy -------------//
						if ((availableItemsCanBuy * currentTransaction.Price) > merchantPanel.GetBudget())
							availableItemsCanBuy = merchantPanel.GetBudget() / currentTransaction.Price;

						//--------- get max buyable item amount -------------//
						List<PlayerTransaction> sameTypeItems = foundSameTypeItems.GetRange(0, availableItemsCanBuy);
						merchantPanel.RejectPlayerTransactionList(sameTypeItems);
						PersistencePanel.Inst.TradingItemHoverPanel.SetRenderPanel(false);
					}
					else
					{
						AkSoundEngine.PostEvent("Play_GUI_Negative_Mouse_Click", CameraManager.Inst.MainCamera.gameObject);
						merchantPanel.NoBudgetfund = true;
						merchantPanel.SetMerchantSpeechByType(MerchantSpeechType.MerchantInsufficientFund);
					}
				}
				else
				{
					switch (clone.Mode)
					{
						case TradingItemButtonMode.PlayerOffer:
						//--------- Check player has budget fund to buy item ------//
						int curreny = merchantPanel.GetBudget();
						int Price = clone.Price;
						if (curreny >= Price)
						{
							List<PlayerOfferData> foundSameTypeItems = GetPlayerOffersFromTargetRef(tmpRawPlayerOffer, clickOfferData.RefID);
							int availableItemsCanBuy = foundSameTypeItems.Count;

							//--------- Calculate max item amount able to buy -------------//
							if ((availableItemsCanBuy * clone.Price) > merchantPanel.GetBudget())
								availableItemsCanBuy = merchantPanel.GetBudget() / clone.Price;

							//--------- get max buyable item amount -------------//
							List<PlayerOfferData> sameTypeItems = foundSameTypeItems.GetRange(0, availableItemsCanBuy);
							merchantPanel.SellItemList(sameTypeItems, clone.Price);
							PersistencePanel.Inst.TradingItemHoverPanel.SetRenderPanel(false);
						}
						else
						{
							AkSoundEngine.PostEvent("Play_GUI_Negative_Mouse_Click", CameraManager.Inst.MainCamera.gameObject);
							merchantPanel.SetMerchantSpeechByType(MerchantSpeechType.MerchantInsufficientFund);
							merchantPanel.NoBudgetfund = true;
						}
						break;
					}
				}

				clone.ClosePartHoverPanel();

				ReloadPlayerOffer(string.Format("{0} CloneButton name: {1} On button press", this.GetType(), clone.gameObject.name));
				merchantPanel.ReloadMerchantPanel();
			}
			else
			{
				AkSoundEngine.PostEvent("Play_GUI_Negative_Mouse_Click", CameraManager.Inst.MainCamera.gameObject);
				merchantPanel.SetMerchantSpeechByType(MerchantSpeechType.NeedlessItem);
			}
		});

		return clone;
	}

	/// <summary>
	/// Draws the current page. It hides the whole pool, then for each of the page's slots either
	/// fills a button from the sorted offers or shows an empty slot up to the location's capacity.
	/// When the fleet's cargo is shown, the slots that belong to each escort ship are also marked.
	/// </summary>
	private void GenerateTradingItemsButton()
	{
		activeTradingItemButtonDict.Clear();
		InventoryExtension.ResetAndHidItemButtons(tradingItemButtonsPool);
		var offerKeys = currentPlayerOffersData.Keys.ToList();

		int startCargoIndex = 0;
		int cargoCount = 0;
		int warehouseCount = 0;

		// Escort ranges are computed only for the Cargo tab showing a fleet ship; elsewhere both
		// counts stay zero, which also disables the marking for filled slots further down.
		if ((int)currentFilter == (int)MerchantPlayerOfferFilter.Cargo && (currentShipID == PlayerManager.Inst.Profile.ActiveShip || currentShipID == PlayerManager.Inst.Profile.FirstEscortShipIndex || currentShipID == PlayerManager.Inst.Profile.SecondEscortShipIndex) )
		{
			// The player ship's slots come first, and each escort's slots follow. For example,
			// player 40, first escort 20 and second escort 10 mark slots 40–59 as first escort and
			// 60–69 as second escort.
			startCargoIndex = PlayerManager.Inst.Airship.GetPlayerShip().PerformanceSystem.GetTotalCargoSpace();

            if (PlayerManager.Inst.Profile.FirstEscortShipIndex != -1)
            {
				List<PartSaveData> shipPartsDatas = PlayerManager.Inst.Airship.GetShipPart(PlayerManager.Inst.Profile.FirstEscortShipIndex);
				// An escort's capacity is its airframe cargo plus the CargoSpace of each Storage
				// and Protection part; other part types add nothing. warehouseCount holds the
				// second escort's total.
				cargoCount = AirframesManager.Inst.GetCargoByID(PlayerManager.Inst.Airship.AllShipsData()[PlayerManager.Inst.Profile.FirstEscortShipIndex].FrameId);
				foreach (PartSaveData partInfo in shipPartsDatas)
				{
					BasePartData partData = PartManager.Inst.GetPartData(partInfo.Type, partInfo.PartID);

					if (partInfo.Type == PartTypes.Storage)
					{
						StoragePartData tmpStoragePartData = (StoragePartData)partData;
						cargoCount += tmpStoragePartData.CargoSpace;
					}
					else if (partInfo.Type == PartTypes.Protection)
					{
						ProtectionPartData tmpProtectionPartData = (ProtectionPartData)partData;
						cargoCount += tmpProtectionPartData.CargoSpace;
					}
				}
			}

			if (PlayerManager.Inst.Profile.SecondEscortShipIndex != -1)
			{
				List<PartSaveData> shipPartsDatas = PlayerManager.Inst.Airship.GetShipPart(PlayerManager.Inst.Profile.SecondEscortShipIndex);
				warehouseCount = AirframesManager.Inst.GetCargoByID(PlayerManager.Inst.Airship.AllShipsData()[PlayerManager.Inst.Profile.SecondEscortShipIndex].FrameId);
				foreach (PartSaveData partInfo in shipPartsDatas)
				{
					BasePartData partData = PartManager.Inst.GetPartData(partInfo.Type, partInfo.PartID);

					if (partInfo.Type == PartTypes.Storage)
					{
						StoragePartData tmpStoragePartData = (StoragePartData)partData;
						warehouseCount += tmpStoragePartData.CargoSpace;
					}
					else if (partInfo.Type == PartTypes.Protection)
					{
						ProtectionPartData tmpProtectionPartData = (ProtectionPartData)partData;
						warehouseCount += tmpProtectionPartData.CargoSpace;
					}
				}
			}
		}

		for (var offerIndex = 0; offerIndex < MAX_PAGE_INVENTORY; offerIndex++)
		{
			// The page offset turns a page slot into an index over all offers; for example page 2,
			// slot 3 gives 3 + 2 * 25 = 53.
			int overallIndex = offerIndex + (pagingRow.CurrentPage* MAX_PAGE_INVENTORY);
			if (overallIndex > offerKeys.Count - 1)
			{
				// Past the last offer, only Cargo and Warehouse show empty slots up to their
				// capacity. Any other case ends the loop, because every later slot is also past
				// the end.
				if (((int)currentFilter == (int)MerchantPlayerOfferFilter.Cargo && overallIndex < maxCargoSpace) || (currentFilter == MerchantPlayerOfferFilter.Warehouse && overallIndex < maxWarehouseSpace))
				{
					//Empty space
					TradingItemButton itemButton = CloneButton(overallIndex);
					itemButton.ReloadForEmptySlot();

					if ((int)currentFilter == (int)MerchantPlayerOfferFilter.Cargo )
                    {
						if (cargoCount > 0 || warehouseCount > 0)
						{
							if (overallIndex >= startCargoIndex && overallIndex < startCargoIndex + cargoCount)
							{
								itemButton.SetFisrtEscort();
							}
							else if (overallIndex >= startCargoIndex + cargoCount && overallIndex < startCargoIndex + cargoCount + warehouseCount)
							{
								itemButton.SetSecondEscort();
							}
						}
					}
				}
				else
					break;
			}
			else
			{
				TradingItemButton itemButton = CloneButton(overallIndex);

				//-------------- Item Data ---------//
				Vector2 localPosition;
				// Owned items carry a default playerTransaction, so equality with a new one picks
				// the owned-item branch.
				if ( currentPlayerOffersData[offerKeys[overallIndex]].playerTransaction.Equals(new PlayerTransaction()))
				{
					itemButton.RefID = currentPlayerOffersData[offerKeys[overallIndex]].RefID;
					itemButton.ItemType = currentPlayerOffersData[offerKeys[overallIndex]].ItemType;
					itemButton.ItemQuality = currentPlayerOffersData[offerKeys[overallIndex]].itemQuality;
					itemButton.UUID = currentPlayerOffersData[offerKeys[overallIndex]].UUID;
					itemButton.Mode = TradingItemButtonMode.PlayerOffer;

					// Only items the merchant wants get a price and can be clicked. Other items
					// still get a button with price 0 so they show in the grid.
					if (MerchantExtension.IsMerchantNeed(merchantPanel.currentStoreID, itemButton.RefID, itemButton.ItemType, itemButton.UUID))
					{
						itemButton.Price = MerchantExtension.GetSellPrice(merchantPanel.currentStoreID, itemButton.RefID, itemButton.ItemType, currentPlayerOffersData[offerKeys[overallIndex]].itemQuality, currentPlayerOffersData[offerKeys[overallIndex]].itemCondition, currentPlayerOffersData[offerKeys[overallIndex]].sellOffset, merchantPanel.TraitSellOffset, itemButton.UUID);
						itemButton.OffsetPrice = MerchantExtension.GetSellOffsetPrice(merchantPanel.currentStoreID, itemButton.RefID, itemButton.ItemType, currentPlayerOffersData[offerKeys[overallIndex]].itemQuality, currentPlayerOffersData[offerKeys[overallIndex]].itemCondition, currentPlayerOffersData[offerKeys[overallIndex]].sellOffset, merchantPanel.TraitSellOffset, itemButton.UUID);
						itemButton.IsAvailable = true;
					}
					else
					{
						//--------- So user can select cargohold item -----------//
						itemButton.Price = 0;
						itemButton.IsAvailable = false;
					}

					itemButton.SetItemStackCount(currentItemStackList[offerKeys[overallIndex]].Count);
				}
				else
				{
					// Pending transactions show their stored price and UUID -1, and are always
					// clickable so they can be rejected.
					itemButton.RefID = currentPlayerOffersData[offerKeys[overallIndex]].playerTransaction.RefID;
					itemButton.ItemType = currentPlayerOffersData[offerKeys[overallIndex]].playerTransaction.ItemType;
					itemButton.ItemQuality = currentPlayerOffersData[offerKeys[overallIndex]].playerTransaction.ItemQuality;
					itemButton.UUID = -1;
					itemButton.Mode = TradingItemButtonMode.PlayerTransaction;
					itemButton.Price = currentPlayerOffersData[offerKeys[overallIndex]].playerTransaction.Price;
					itemButton.OffsetPrice = 0;
					itemButton.IsAvailable = true;

					itemButton.SetItemStackCount(currentItemStackList[offerKeys[overallIndex]].Count);
				}

				itemButton.SetSprite();

				activeTradingItemButtonDict.Add(
					offerKeys[overallIndex]
					, itemButton
				);

				if ((cargoCount > 0 || warehouseCount > 0) )
				{
					{
						if (overallIndex >= startCargoIndex && overallIndex < startCargoIndex + cargoCount)
						{
							itemButton.SetFisrtEscort();
						}
						else if (overallIndex >= startCargoIndex + cargoCount && overallIndex < startCargoIndex + cargoCount + warehouseCount)
						{
							itemButton.SetSecondEscort();
						}
					}
				}

				// If the mouse is already over a rebuilt button, its hover panel is reopened, so
				// the tooltip comes back after a reload without the pointer moving.
				localPosition = itemButton.transform.GetComponent<RectTransform>().InverseTransformPoint(Mouse.current.position.ReadValue());

				if (itemButton.transform.GetComponent<RectTransform>().rect.Contains(localPosition))
				{
					itemButton.OpenPartHoverPanel();
				}
			}
		}
	}

	/// <summary>
	/// Hides every pooled button without rebuilding anything.
	/// </summary>
	public void ResetTradingItemButtons()
	{
		InventoryExtension.ResetAndHidItemButtons(tradingItemButtonsPool);
	}

	/// <summary>
	/// Recounts used slots for cargo, warehouse and hangar whatever tab is open. Sub-filters are
	/// switched off and force filtering is switched on, so each count includes that location's
	/// pending transactions after stacking. Items already in a merchant transaction are left out.
	/// Pending transactions are also matched on ship only while the open tab is Cargo.
	/// </summary>
	private void UpdateSpaceNumber()
	{
		Dictionary<int, PlayerOfferData> rawPlayerOffer = new Dictionary<int, PlayerOfferData>();
		int startIndex = 0;

		//--------- Start Cargo Count ---------//
		Dictionary<int, string> SCargoItemsList = new Dictionary<int, string>();
		// Uses the same fleet-or-single-ship rule as the Cargo branch of ReloadPlayerOffer, so the
		// count matches the listed items.
		if (currentShipID == PlayerManager.Inst.Profile.ActiveShip || currentShipID == PlayerManager.Inst.Profile.FirstEscortShipIndex || currentShipID == PlayerManager.Inst.Profile.SecondEscortShipIndex)
			SCargoItemsList = InventoryExtension.GetAllFleetItemsData();
		else if(currentShipID >= 0)
			SCargoItemsList = PlayerManager.Inst.Inventory.GetShipCargoItems(currentShipID);

		foreach (var cargo in SCargoItemsList)
		{
			PlayerOfferData offerData = new PlayerOfferData();
			offerData.UUID = cargo.Key;
			offerData.RefID = cargo.Value;
			// Type is left Unknown here because only the count matters; the sort reads the item's
			// type from its RefID.
			offerData.ItemType = ItemTypes.Unknown;
			ItemSaveData item = ItemWorldManager.Inst.GetItemSaveByUUID(offerData.UUID.ToString());
			offerData.itemQuality = item.CurrentQuality;
			offerData.itemCondition = item.CurrentCondition;
			rawPlayerOffer.Add(cargo.Key, offerData);
		}

		// Same synthetic key range as ReloadPlayerOffer, rebuilt for each dictionary so Add never
		// meets a duplicate key.
		startIndex = int.MaxValue - merchantPanel.playerTransactionList.Count;
		for (int j = 0; j < merchantPanel.playerTransactionList.Count; j++)
		{
			PlayerOfferData offerData = new PlayerOfferData();
			offerData.playerTransaction = merchantPanel.playerTransactionList[j];
			rawPlayerOffer.Add(startIndex, offerData);

			startIndex++;
		}

		currentCargoSpace = GetSortedItemsDataDict(rawPlayerOffer, merchantPanel.merchantTransactionList, out var cargohold, false, true, MerchantPlayerOfferFilter.Cargo).Count;
		//------------- End Cargo Count--------//

		//------------ Warehouse Count ---------//
		rawPlayerOffer = new Dictionary<int, PlayerOfferData>();
		int portFacilityIndex = portID;
		foreach (var warehouse in PlayerManager.Inst.Inventory.GetItemInLocationAsDict(new ItemLocation(LOCATION_TYPES.Warehouse, portFacilityIndex)))
		{
			PlayerOfferData offerData = new PlayerOfferData();
			offerData.UUID = warehouse.Key;
			offerData.RefID = warehouse.Value;
			offerData.ItemType = ItemTypes.Unknown;
			rawPlayerOffer.Add(warehouse.Key, offerData);
		}

		startIndex = int.MaxValue - merchantPanel.playerTransactionList.Count;
		for (int j = 0; j < merchantPanel.playerTransactionList.Count; j++)
		{
			PlayerOfferData offerData = new PlayerOfferData();
			offerData.playerTransaction = merchantPanel.playerTransactionList[j];
			rawPlayerOffer.Add(startIndex, offerData);

			startIndex++;
		}

		currentWarehouseSpace = GetSortedItemsDataDict(rawPlayerOffer, merchantPanel.merchantTransactionList, out var warehouse2, false, true, MerchantPlayerOfferFilter.Warehouse).Count;
		//------------ End Warehouse Count ------//

		//------------- Hangar Count ------------//
		rawPlayerOffer = new Dictionary<int, PlayerOfferData>();

		startIndex = int.MaxValue - merchantPanel.playerTransactionList.Count;
		for (int j = 0; j < merchantPanel.playerTransactionList.Count; j++)
		{
			PlayerOfferData offerData = new PlayerOfferData();
			offerData.playerTransaction = merchantPanel.playerTransactionList[j];
			rawPlayerOffer.Add(startIndex, offerData);

			startIndex++;
		}

		List<ShipData> sortAllAvailableShip = new List<ShipData>(PlayerManager.Inst.Airship.AllAvailableShips());
		// Walks backwards so RemoveAt(j) never shifts an index still to be visited.
		for (int j = sortAllAvailableShip.Count - 1; j >= 0; j--)
		{
			int index = PlayerManager.Inst.Airship.AllShipsData().IndexOf(sortAllAvailableShip[j]);
			ShipDetailData shipDetail = PlayerManager.Inst.Airship.AllShipDetailData()[index];
			bool isTransactionSelected = false;
			// Only ships with a sellable origin prefix are checked against merchant transactions;
			// a match means the ship is already being traded and is not counted.
			if (sortAllAvailableShip[j].OriginId.StartsWith("Tship_") || sortAllAvailableShip[j].OriginId.StartsWith("Captured_") || sortAllAvailableShip[j].OriginId.StartsWith("Quest_") || sortAllAvailableShip[j].OriginId.StartsWith("default"))
			{
				foreach (MerchantTransaction transaction in merchantPanel.merchantTransactionList)
				{
					if (transaction.UUIDS.Contains(index))
					{
						isTransactionSelected = true;
					}
				}
			}

			// A ship is dropped if it is being traded, not located at this port, not Availiable,
			// or a fleet member. Since ships outside the port are already gone, the transfer check
			// below only drops a docked-location ship whose transfer points elsewhere.
			if (isTransactionSelected ||
				shipDetail.Location.LocationId != portFacilityIndex ||
				!(shipDetail.Status == ShipDetailData.ShipStatus.Availiable) ||
				(PlayerManager.Inst.Profile.ActiveShip == index || PlayerManager.Inst.Profile.FirstEscortShipIndex == index || PlayerManager.Inst.Profile.SecondEscortShipIndex == index))
			{
				sortAllAvailableShip.RemoveAt(j);
			}
			else
			{
				if (shipDetail.TimeTransferred > 0)
				{
					if (shipDetail.ToLocation.LocationId != portFacilityIndex)
					{
						sortAllAvailableShip.RemoveAt(j);
					}
				}
				else
				{
					if (shipDetail.Location.LocationId != portFacilityIndex)
					{
						sortAllAvailableShip.RemoveAt(j);
					};
				}
			}
		}

		currentHangarSpace = sortAllAvailableShip.Count + GetSortedItemsDataDict(rawPlayerOffer, merchantPanel.merchantTransactionList, out var hangar, false, true, MerchantPlayerOfferFilter.Hangar).Count;

		//------------- End Hangar Count ------//
	}

	/// <summary>
	/// For a stackable RefID, returns the free room in the first pending transaction of that RefID
	/// whose stack isn't full. For example, a stack size of 10 with 7 held returns 3. Non-stackable
	/// or unknown items, or transactions that are all full, return 0.
	/// </summary>
	public int CheckStackSpaceFromPlayerTransactionList(string refID)
	{
		//--------- Find item data ---------//
		ItemData itemData = GameItemManager.Inst.GetItemData(refID);
		if (itemData != null)
		{
			if (itemData.StackSize > 1)
			{
				//---------- Check player and merchant transaction list ---------//
				List<PlayerTransaction> resultPlayerTransactions = merchantPanel.playerTransactionList.FindAll(x => x.RefID == refID);
				foreach (var transaction in resultPlayerTransactions)
				{
					if (transaction.RefIDStack.Count < itemData.StackSize)
					{
						return itemData.StackSize - transaction.RefIDStack.Count;
					}
				}
			}
		}

		return 0;
	}

	/// <summary>
	/// For a stackable owned item, returns StackSize minus the matching raw offers not already in a
	/// merchant transaction. For example, a stack size of 20 with 5 owned gives 15, and 25 owned
	/// gives -5. Non-stackable or unknown RefIDs return 0.
	/// </summary>
	public int FindRemainingStackSpaceFromSameRefID(string refID)
	{
		//--------- Find item data ---------//
		ItemData itemData = GameItemManager.Inst.GetItemData(refID);
		if (itemData != null)	//Player Offer
		{
			if (itemData.StackSize > 1)
			{
				//---------- Check player and merchant transaction list ---------//
				List<PlayerOfferData> resultPlayerOffers = GetPlayerOffersFromTargetRef(tmpRawPlayerOffer, refID);
				return itemData.StackSize - resultPlayerOffers.Count;
			}
		}
	
		return 0;	//Player TransactionL, (like mission)
	}

	public bool IsSpaceAvailable()
	{
		// Compares used slots with capacity for the current tab; Treasury has no limit and any
		// other filter reports no space.
		if (currentFilter == MerchantPlayerOfferFilter.Cargo)
		{
			return currentCargoSpace < maxCargoSpace;
		}
		else if (currentFilter == MerchantPlayerOfferFilter.Treasury)
		{
			return true;
		}
		else if (currentFilter == MerchantPlayerOfferFilter.Warehouse)
		{
			return currentWarehouseSpace < maxWarehouseSpace;
		}
		else if (currentFilter == MerchantPlayerOfferFilter.Hangar)
		{
			// In local mode the hangar gets one extra slot per empty escort position and one per
			// merchant airframe transaction whose first UUID is an escort. For example, max 4 with
			// no first escort and the second escort being sold gives a bonus of 2, so space exists
			// while the count is under 6. Each airframe transaction needs at least one UUID.
			int bonus = 0;

            if (isRemoteAccessMode == false)
			{
				foreach (var transaction in merchantPanel.merchantTransactionList)
				{
                    if (transaction.ItemType == ItemTypes.Airframe && (transaction.UUIDS[0] == PlayerManager.Inst.Profile.FirstEscortShipIndex || transaction.UUIDS[0] == PlayerManager.Inst.Profile.SecondEscortShipIndex))
					{
						bonus++;
					}
				}

				if (PlayerManager.Inst.Profile.FirstEscortShipIndex == -1)
				{
					bonus += 1;
				}

				if (PlayerManager.Inst.Profile.SecondEscortShipIndex == -1)
				{
					bonus += 1;
				}
			}

			return currentHangarSpace < maxHangarSpace + bonus;
		}

		return false;
	}

	/// <summary>
	/// Uses the same rules as IsSpaceAvailable but returns the slot difference, which can be
	/// negative when over capacity. Treasury reports a fixed 1000000.
	/// </summary>
	public int GetAvailableSpace()
	{
		if (currentFilter == MerchantPlayerOfferFilter.Cargo)
		{
			return maxCargoSpace - currentCargoSpace;
		}
		else if (currentFilter == MerchantPlayerOfferFilter.Treasury)
		{
			return 1000000;
		}
		else if (currentFilter == MerchantPlayerOfferFilter.Warehouse)
		{
			return maxWarehouseSpace - currentWarehouseSpace;
		}
		else if (currentFilter == MerchantPlayerOfferFilter.Hangar)
		{
			int bonus = 0;

            if (isRemoteAccessMode == false)
			{
				foreach (var transaction in merchantPanel.merchantTransactionList)
				{
					if (transaction.ItemType == ItemTypes.Airframe && (transaction.UUIDS[0] == PlayerManager.Inst.Profile.FirstEscortShipIndex || transaction.UUIDS[0] == PlayerManager.Inst.Profile.SecondEscortShipIndex))
					{
						bonus++;
					}
				}

				if (PlayerManager.Inst.Profile.FirstEscortShipIndex == -1)
				{
					bonus += 1;
				}

				if (PlayerManager.Inst.Profile.SecondEscortShipIndex == -1)
				{
					bonus += 1;
				}
			}

			return maxHangarSpace + bonus - currentHangarSpace;
		}

		return 0;
	}

	/// <summary>
	/// Recounts, then writes each label in one of three TextMeshPro styles: "gray2" below capacity,
	/// "strgrid" exactly full and "tomato" over. The hangar bonus here counts only empty escort
	/// positions, not escorts in merchant transactions, and is shown in a second bracket.
	/// </summary>
	private void UpdateSpaceText()
	{
		UpdateSpaceNumber();

		//--------- Update text---------//
		if (currentCargoSpace < maxCargoSpace)
		{
			cargoSpaceText.SetText("<style=\"gray2\">({0}/{1})</style>", currentCargoSpace, maxCargoSpace);
		}
		else if (currentCargoSpace == maxCargoSpace)
        {
			cargoSpaceText.SetText("<style=\"strgrid\">({0}/{1})</style>", currentCargoSpace, maxCargoSpace);
		}
		else
		{
			cargoSpaceText.SetText("<style=\"tomato\">({0}/{1})</style>", currentCargoSpace, maxCargoSpace);
		}

		if (currentWarehouseSpace < maxWarehouseSpace)
		{
			warehouseSpaceText.SetText("<style=\"gray2\">({0}/{1})</style>", currentWarehouseSpace, maxWarehouseSpace);
		}
		else if (currentWarehouseSpace == maxWarehouseSpace)
		{
			warehouseSpaceText.SetText("<style=\"strgrid\">({0}/{1})</style>", currentWarehouseSpace, maxWarehouseSpace);
		}
		else
		{
			warehouseSpaceText.SetText("<style=\"tomato\">({0}/{1})</style>", currentWarehouseSpace, maxWarehouseSpace);
		}

		int bonus = 0;
		if (isRemoteAccessMode == false)
		{
			if (PlayerManager.Inst.Profile.FirstEscortShipIndex == -1)
			{
				bonus += 1;
			}

			if (PlayerManager.Inst.Profile.SecondEscortShipIndex == -1)
			{
				bonus += 1;
			}
		}

		string styleDice = "";
		if (currentHangarSpace < maxHangarSpace + bonus)
		{
			styleDice = "gray2";
		}
		else if (currentHangarSpace == maxHangarSpace + bonus)
		{
			styleDice = "strgrid";
		}
		else
		{
			styleDice = "tomato";
		}

		if (bonus > 0)
		{
			hangarSpaceText.SetText("<style=\"" + styleDice + "\">({0}/{1}) ({2})</style>", currentHangarSpace, maxHangarSpace, bonus);
		}
		else
		{
			hangarSpaceText.SetText("<style=\"" + styleDice + "\">({0}/{1})</style>", currentHangarSpace, maxHangarSpace);
		}
	}

	/// <summary>
	/// Collects every UUID already in a merchant transaction with this RefID, then returns the
	/// offers with that RefID whose UUID is not among them, in dictionary order. Pending
	/// transaction entries have a null RefID, so they never match a RefID that is set.
	/// </summary>
	public List<PlayerOfferData> GetPlayerOffersFromTargetRef(Dictionary<int, PlayerOfferData> itemDataDict, string targetRef)
	{
		var itemDataValues = itemDataDict.Values.ToList();
		List<PlayerOfferData> itemDatas = new List<PlayerOfferData>();
		List<int> iscurrentTransactionSelectedItem = new List<int>();
		if (merchantPanel.merchantTransactionList.FindAll(x => x.RefID == targetRef) is List<MerchantTransaction> transactionList && transactionList.Count > 0)
		{
			for (int t = 0; t < transactionList.Count; t++)
			{
				for (int u = 0; u < transactionList[t].UUIDS.Count; u++)
				{
					iscurrentTransactionSelectedItem.Add(transactionList[t].UUIDS[u]);
				}
			}
		}
		//---------Find matching item data--------------//
		for (int i = 0; i < itemDataValues.Count; i++)
		{
			if (itemDataValues[i].RefID == targetRef && !iscurrentTransactionSelectedItem.Any<int>(x => x == itemDataValues[i].UUID))
			{
				itemDatas.Add(itemDataValues[i]);
			}
		}

		return itemDatas;
	}

	/// <summary>
	/// Working record for sorting: the source key and offer, the sort value, a display name for
	/// tie-breaks, and the keys stacked into this entry.
	/// </summary>
	private struct SortedPlayerOfferData 
	{
		public int key;
		public PlayerOfferData itemDataValue;
		public int sortedValue;
		public string name;
		public List<int> stackableList;

		public SortedPlayerOfferData(int key, PlayerOfferData itemDataValue, int sortedValue, string name)
		{
			this.key = key;
			this.itemDataValue = itemDataValue;
			this.sortedValue = sortedValue;
			this.name = name;
			this.stackableList = new List<int>();
		}

		/// <summary>
		/// Ignores keys already present. Because this is a struct, calling it on a list element
		/// works on a copy; the change survives only because stackableList is a shared reference,
		/// which the constructor always sets.
		/// </summary>
		public void addStackableList(int itemKey)
        {
			if (stackableList == null)
				this.stackableList = new List<int>();
			if (!stackableList.Contains(itemKey))
				stackableList.Add(itemKey);
		}
	}

	/// <summary>
	/// Turns raw offers into the visible grid order and stack groups. Entries whose UUID sits in a
	/// merchant transaction are skipped. Pending transactions are kept by location (and ship on the
	/// Cargo tab), and owned items by sub-filter. Stackable items merge by RefID and quality up to
	/// StackSize. The result is ordered by sort value, then name, and the stack dictionary comes
	/// back through itemStackList with matching keys.
	/// </summary>
	public Dictionary<int, PlayerOfferData> GetSortedItemsDataDict(
		Dictionary<int, PlayerOfferData> itemDataDict, 
		List<MerchantTransaction> merchantTransactionList, 
		out Dictionary<int, List<int>> itemStackList,
		bool isSubFilterOn = true,
		bool isForceFilterOn = false,
		MerchantPlayerOfferFilter forceFilter = MerchantPlayerOfferFilter.Cargo)
	{
		var tmpItemDataList = new List<SortedPlayerOfferData>();
		var itemDataKeys = itemDataDict.Keys.ToList();
		var itemDataValues = itemDataDict.Values.ToList();
		//---------Sort item data--------------//
		for (int i = 0; i < itemDataDict.Count; i++)
		{
			//---------Check item data not include in current transaction--------------//
			if (merchantTransactionList.FindAll(s => s.UUIDS.Contains(itemDataValues[i].UUID)).Count <= 0)
			{
				if (itemDataValues[i].RefID == null)    //This item data come from player transaction, try to sell something to the merchant
				{
					// Without force filtering, a pending transaction must belong to the open tab;
					// with it, it must belong to forceFilter. On the Cargo tab its ship must also
					// be the one shown.
					if (((isForceFilterOn == false && itemDataValues[i].playerTransaction.location == currentFilter) 
						|| isForceFilterOn == true && itemDataValues[i].playerTransaction.location == forceFilter)
						&& (currentFilter != MerchantPlayerOfferFilter.Cargo || itemDataValues[i].playerTransaction.shipID == currentShipID))
					{
						if (itemDataValues[i].playerTransaction.ItemType == ItemTypes.Officer)
						{
							// The text after the "Tofficer_" prefix is parsed as an index into
							// officersDataList. Pending entries use their synthetic key near
							// int.MaxValue as sort value, so they always sort after owned items.
							var officerRef = itemDataValues[i].playerTransaction.RefID.Substring("Tofficer_".Length);
							var officersData = OfficerDataManager.Inst.officersDataList[int.Parse(officerRef)];
							var tmpSortedItemData = new SortedPlayerOfferData(itemDataKeys[i], itemDataValues[i], itemDataKeys[i], officersData.Name);
							tmpSortedItemData.addStackableList(itemDataKeys[i]);
							tmpItemDataList.Add(tmpSortedItemData);
						}
						else if (itemDataValues[i].playerTransaction.ItemType == ItemTypes.Airframe)
						{
							// The text after "Tship_" is parsed as a ship ID. The frame size
							// decides the sub-filter and the frame name sorts the entry.
							var shipRef = itemDataValues[i].playerTransaction.RefID.Substring("Tship_".Length);
							ShipData data = AirshipManager.Inst.GetShipDataByShipId(int.Parse(shipRef));
							AirframeSize airframeSize = AirframesManager.Inst.GetAirframeSizeByID(data.FrameId);
							if (!isSubFilterOn || IsAirframeMatchSubFilter(airframeSize))
							{
								string name = AirframesManager.Inst.GetFramenameByID(data.FrameId);
								var tmpSortedItemData = new SortedPlayerOfferData(itemDataKeys[i], itemDataValues[i], itemDataKeys[i], name);
								tmpSortedItemData.addStackableList(itemDataKeys[i]);
								tmpItemDataList.Add(tmpSortedItemData);
							}
						}
						else
						{
							var refID = itemDataValues[i].playerTransaction.RefID;

							ItemData itemData = GameItemManager.Inst.GetItemData(refID);

							if (!isSubFilterOn || IsItemMatchSubFilter(itemData.Type))
							{
								if (itemData.StackSize > 1)
								{
									// Pending stackable transactions join existing entries with
									// the same transaction RefID that still have room; a new entry
									// is started only when none has room.
									var sameTypeList = tmpItemDataList.FindAll(c => c.itemDataValue.playerTransaction.RefID == itemDataValues[i].playerTransaction.RefID && c.itemDataValue.itemQuality == itemDataValues[i].itemQuality);
									bool isFound = false;
									foreach (var currentItem in sameTypeList)
									{
										if (currentItem.stackableList.Count < itemData.StackSize)
										{
											int index = tmpItemDataList.FindIndex(c => c.key == currentItem.key);
											tmpItemDataList[index].addStackableList(itemDataKeys[i]);
											isFound = true;
										}

									}

									if (!isFound)
									{
										var tmpSortedItemData = new SortedPlayerOfferData(itemDataKeys[i], itemDataValues[i], itemDataKeys[i], itemData.ShortName);
										tmpSortedItemData.addStackableList(itemDataKeys[i]);
										tmpItemDataList.Add(tmpSortedItemData);
									}
								}
								else
								{
									var tmpSortedItemData = new SortedPlayerOfferData(itemDataKeys[i], itemDataValues[i], itemDataKeys[i], itemData.ShortName);
									tmpSortedItemData.addStackableList(itemDataKeys[i]);
									tmpItemDataList.Add(tmpSortedItemData);

								}
							}
						}
					}
				}
				else if (itemDataValues[i].ItemType == ItemTypes.Officer)
				{
					// Owned officers use their RefID as an index into officersDataList and sort
					// value 0, placing them before goods, which start at 10000.
					OfficersData officersData = OfficerDataManager.Inst.officersDataList[int.Parse(itemDataValues[i].RefID)];
					var tmpSortedItemData = new SortedPlayerOfferData(itemDataKeys[i], itemDataValues[i], 0, officersData.Name);
					tmpSortedItemData.addStackableList(itemDataKeys[i]);
					tmpItemDataList.Add(tmpSortedItemData);
				}
				else if (itemDataValues[i].ItemType == ItemTypes.Airframe)
				{
					// An owned airframe's UUID is its ship index, so the frame size and the
					// localized ship name are read from AllShipsData.
					ShipData data = PlayerManager.Inst.Airship.AllShipsData()[itemDataValues[i].UUID];
					AirframeSize airframeSize = AirframesManager.Inst.GetAirframeSizeByID(data.FrameId);
					if (!isSubFilterOn || IsAirframeMatchSubFilter(airframeSize))
					{
						var tmpSortedItemData = new SortedPlayerOfferData(itemDataKeys[i], itemDataValues[i], 0, LocalizationManager.Inst.GetLocalizedValue(data.GetShipName()));
						tmpSortedItemData.addStackableList(itemDataKeys[i]);
						tmpItemDataList.Add(tmpSortedItemData);
					}
				}
				else
				{
					var refID = itemDataValues[i].RefID;

					ItemData itemData = GameItemManager.Inst.GetItemData(refID);

					// Hidden items are left out entirely, even with sub-filters off.
					if (!isSubFilterOn || IsItemMatchSubFilter(itemData.Type))
					{
						int sortedValue = -1;
						int sortedValue2 = -1;

						//---------Check valid item from the correct list--------------//
						if (itemData.Visibility != ItemVisibility.Hidden)
						{
							//---------Sort item data from itemTypes--------------//
							switch (itemData.Type)
							{
								//---------Treasury--------------//
								case ItemTypes.Permit:
								sortedValue = 1;
								break;
								// Treasury and cargo types reuse sort values 1 to 4, which is
								// harmless because they appear in different tabs. A type not
								// listed keeps -1.
								case ItemTypes.Currency:
								sortedValue = 2;
								break;
								case ItemTypes.Literature:
								sortedValue = 3;
								break;
								case ItemTypes.KeyItem:
								sortedValue = 4;
								break;

								//------------Cargohold-----------//
								//Part
								case ItemTypes.ShipPart:
								sortedValue = 1;
								break;
								//Consumable
								case ItemTypes.Consumable:
								sortedValue = 2;
								break;
								//Goods
								case ItemTypes.Goods:
								sortedValue = 3;
								break;
								//Component
								case ItemTypes.Component:
								sortedValue = 4;
								break;
								//Material
								case ItemTypes.Material:
								sortedValue = 5;
								break;
								//Resource
								case ItemTypes.Resource:
								sortedValue = 6;
								break;
								//Valuable
								case ItemTypes.Valuable:
								sortedValue = 7;
								break;
							}

							//---------Sort secondary item data--------------//
							if (itemData.Type == ItemTypes.ShipPart)
							{
								// Part types order the parts within the ShipPart group: Command,
								// Engine, PowerPlant, Weapon, RiderBay, Protection, Storage,
								// Utility. Non-parts all get 1.
								PartTypes partType = PartManager.Inst.GetPartData(refID).PartType;
								switch (partType)
								{
									case PartTypes.Weapon:
									sortedValue2 = 4;
									break;
									case PartTypes.PowerPlant:
									sortedValue2 = 3;
									break;
									case PartTypes.Storage:
									sortedValue2 = 7;
									break;
									case PartTypes.Command:
									sortedValue2 = 1;
									break;
									case PartTypes.Engine:
									sortedValue2 = 2;
									break;
									case PartTypes.Protection:
									sortedValue2 = 6;
									break;
									case PartTypes.Utility:
									sortedValue2 = 8;
									break;
									case PartTypes.RiderBay:
									sortedValue2 = 5;
									break;
								}
							}
							else
							{
								sortedValue2 = 1;
							}

							//---------Sort secondary item data by rarity - the rarer, the first in array---------//
							int sortedValue3 = -1;
							switch (itemData.Rarity)
							{
								case ItemRarities.Legendary:
								sortedValue3 = 1;
								break;
								case ItemRarities.Rare:
								sortedValue3 = 2;
								break;
								case ItemRarities.Outstanding:
								sortedValue3 = 3;
								break;
								case ItemRarities.Uncommon:
								sortedValue3 = 4;
								break;
								case ItemRarities.Common:
								sortedValue3 = 5;
								break;
							}

							//---------Calculate final sorted value from each sub-type--------------//
							int finalSortedValue = (sortedValue * 10000) + (sortedValue2 * 100) + sortedValue3;

							// With StackSize 3, four identical items A, B, C and D give [A], then
							// [A, B], then [A, B, C]; D finds no room and starts [D]. That makes
							// two buttons, showing 3 and 1.
							if (itemData.StackSize > 1)
							{
								if (tmpItemDataList.Exists(x => x.itemDataValue.RefID == itemDataValues[i].RefID && x.itemDataValue.itemQuality == itemDataValues[i].itemQuality))
								{

									var sameTypeList = tmpItemDataList.FindAll(c => c.itemDataValue.RefID == itemDataValues[i].RefID && c.itemDataValue.itemQuality == itemDataValues[i].itemQuality);
									bool isFound = false;
									foreach(var currentItem in sameTypeList)
                                    {
										if (currentItem.stackableList.Count < itemData.StackSize)
										{
											int index = tmpItemDataList.FindIndex(c => c.key == currentItem.key);
											tmpItemDataList[index].addStackableList(itemDataKeys[i]);
											isFound = true;
										}

									}

									if(!isFound)
                                    {
										var tmpSortedItemData = new SortedPlayerOfferData(itemDataKeys[i], itemDataValues[i], finalSortedValue, itemData.ShortName);
										tmpSortedItemData.addStackableList(itemDataKeys[i]);
										tmpItemDataList.Add(tmpSortedItemData);
									}
								}
								else
								{
									var tmpSortedItemData = new SortedPlayerOfferData(itemDataKeys[i], itemDataValues[i], finalSortedValue, itemData.ShortName);
									tmpSortedItemData.addStackableList(itemDataKeys[i]);
									tmpItemDataList.Add(tmpSortedItemData);
								}
							}
							else
							{
								var tmpSortedItemData = new SortedPlayerOfferData(itemDataKeys[i], itemDataValues[i], finalSortedValue, itemData.ShortName);
								tmpSortedItemData.addStackableList(itemDataKeys[i]);
								tmpItemDataList.Add(tmpSortedItemData);
							}
						}


					}
				}
			}
		}

		//---------Order by sorted value then by name--------------//
		var orderedTmpItemDataList =
			tmpItemDataList
			.OrderBy(i => i.sortedValue)
			.ThenBy(i => i.name)
			.ToList();

		// Both dictionaries are filled in sorted order, so the same position in each refers to the
		// same entry; the click handlers rely on this.
		Dictionary<int, PlayerOfferData> itemDictList = new Dictionary<int, PlayerOfferData>();
		Dictionary<int, List<int>> itemDictListStack = new Dictionary<int, List<int>>();
		for (int i = 0; i < orderedTmpItemDataList.Count; i++)
		{
			itemDictList.Add(orderedTmpItemDataList[i].key, orderedTmpItemDataList[i].itemDataValue);
			itemDictListStack.Add(orderedTmpItemDataList[i].key, orderedTmpItemDataList[i].stackableList);
		}

		itemStackList = itemDictListStack;

		return itemDictList;
	}

	/// <summary>
	/// Treasury and Cargo/Warehouse each have their own sub-filters. The Resource sub-filter groups
	/// Component, Material, Resource, Valuable and Goods. Any other tab, or a sub-filter from
	/// another tab, returns false and hides the item.
	/// </summary>
	private bool IsItemMatchSubFilter(ItemTypes itemTypes)
	{
		switch (currentFilter)
		{
			case MerchantPlayerOfferFilter.Cargo:
			switch (currentSubFilter)
			{
				case MerchantPlayerOfferSubFilter.Cargo_All:
				return true;
				case MerchantPlayerOfferSubFilter.Cargo_Resource:
				return
					itemTypes == ItemTypes.Component ||
					itemTypes == ItemTypes.Material ||
					itemTypes == ItemTypes.Resource ||
					itemTypes == ItemTypes.Valuable ||
					itemTypes == ItemTypes.Goods;
				case MerchantPlayerOfferSubFilter.Cargo_ShipPart:
				return itemTypes == ItemTypes.ShipPart;
				case MerchantPlayerOfferSubFilter.Cargo_Consumable:
				return itemTypes == ItemTypes.Consumable;
			}
			break;

			case MerchantPlayerOfferFilter.Warehouse:
			switch (currentSubFilter)
			{
				case MerchantPlayerOfferSubFilter.Warehouse_All:
				return true;
				case MerchantPlayerOfferSubFilter.Warehouse_Resource:
				return
					itemTypes == ItemTypes.Component ||
					itemTypes == ItemTypes.Material ||
					itemTypes == ItemTypes.Resource ||
					itemTypes == ItemTypes.Valuable ||
					itemTypes == ItemTypes.Goods;
				case MerchantPlayerOfferSubFilter.Warehouse_ShipPart:
				return itemTypes == ItemTypes.ShipPart;
				case MerchantPlayerOfferSubFilter.Warehouse_Consumable:
				return itemTypes == ItemTypes.Consumable;
			}
			break;

			case MerchantPlayerOfferFilter.Treasury:
			switch (currentSubFilter)
			{
				case MerchantPlayerOfferSubFilter.Treasury_All:
				return true;
				case MerchantPlayerOfferSubFilter.Treasury_Bounty:
				return itemTypes == ItemTypes.Currency;
				case MerchantPlayerOfferSubFilter.Treasury_Literature:
				return itemTypes == ItemTypes.Literature;
				case MerchantPlayerOfferSubFilter.Treasury_QuestItem:
				return itemTypes == ItemTypes.KeyItem;
				case MerchantPlayerOfferSubFilter.Treasury_Permit:
				return itemTypes == ItemTypes.Permit;
			}
			break;
		}

		return false;
	}

	/// <summary>
	/// Only the Hangar tab can accept an airframe, so airframes are dropped from any other tab
	/// while sub-filtering is on.
	/// </summary>
	private bool IsAirframeMatchSubFilter(AirframeSize airframeSize)
	{
		switch (currentFilter)
		{
			case MerchantPlayerOfferFilter.Hangar:
			switch (currentSubFilter)
			{
				case MerchantPlayerOfferSubFilter.Hangar_All:
				return true;
				case MerchantPlayerOfferSubFilter.Hangar_XL:
				return airframeSize == AirframeSize.XL;
				case MerchantPlayerOfferSubFilter.Hangar_L:
				return airframeSize == AirframeSize.L;
				case MerchantPlayerOfferSubFilter.Hangar_M:
				return airframeSize == AirframeSize.M;
				case MerchantPlayerOfferSubFilter.Hangar_S:
				return airframeSize == AirframeSize.S;
			}
			break;
		}

		return false;
	}

	/// <summary>
	/// Acts only on the toggle turning on, so switching tabs in a group doesn't also handle the one
	/// turning off.
	/// </summary>
	public void OnFilterToggle(MerchantPlayerOfferFilterToggle toggle)
	{
		if (toggle.Toggle.isOn)
		{
			OnFilterToggle(toggle.Filter);
		}
	}

	/// <summary>
	/// Sets the main filter and shows only its background and sub-filter group, by enum position.
	/// It then switches the default sub-filter toggle off and back on, so its value-change event
	/// fires even if it was already on.
	/// </summary>
	public void OnFilterToggle(MerchantPlayerOfferFilter filter)
	{
		currentFilter = filter;

		//-------- Button BG Activate --------//
		for (int i = 0; i < 4; i++)
		{
			filterBG[i].SetActive(false);
			subFilterTabGrp[i].SetActive(false);
		}
		filterBG[((int)filter)].SetActive(true);
		subFilterTabGrp[((int)filter)].SetActive(true);

        {
			//-------- Reset to default filter option --------//
			defaultSubFilterTab[((int)filter)].isOn = false;
			defaultSubFilterTab[((int)filter)].isOn = true;
		}
	}

	public void OnSubFilterToggle(MerchantPlayerOfferSubFilterToggle toggle)
	{
		if (toggle.Toggle.isOn)
		{
			OnSubFilterToggle(toggle.Filter);
		}
	}

	/// <summary>
	/// Sets the sub-filter, then reloads this panel before the merchant panel so both reflect the
	/// new list.
	/// </summary>
	public void OnSubFilterToggle(MerchantPlayerOfferSubFilter filter)
	{
		currentSubFilter = filter;

		ReloadPlayerOffer( string.Format("{0} OnSubFilterToggle", this.GetType()) );
		merchantPanel.ReloadMerchantPanel();
	}

	public void CheckAndSetDefaultToggle()
	{
		// Reads the currency of the current store. When the read returns -999, the currency is set
		// to 2500 and read again.
		startBudget = PlayerManager.Inst.Inventory.GetCurrency(StoreManager.Inst.GetCurrencyByID(merchantPanel.currentStoreID));
		if (startBudget == -999)
        {
			PlayerManager.Inst.Inventory.SetCurrency(StoreManager.Inst.GetCurrencyByID(merchantPanel.currentStoreID), 2500);
			startBudget = PlayerManager.Inst.Inventory.GetCurrency(StoreManager.Inst.GetCurrencyByID(merchantPanel.currentStoreID));
		}
		// Start and target are set equal, so opening the panel shows the budget without a count
		// animation.
		currentAnimationBudget = GetBudget();
		targetAnimationBudget = GetBudget();
		// Off then on forces the focus tab's change event, which runs the filter setup even when
		// that tab was already selected.
		locationFilterTab[(int)merchantPanel.focusFilterTab].isOn = false;
		locationFilterTab[(int)merchantPanel.focusFilterTab].isOn = true;
	}


	/// <summary>
	/// Switches to the tab that can hold a given item type: Airframe to Hangar, Officer and Permit
	/// to Cargo and Treasury, and anything else to Cargo unless Cargo or Warehouse is already open.
	/// It only switches when the tab differs, so the sub-filter isn't reset needlessly.
	/// </summary>
	public void SetFilterByTradingItemType(ItemTypes type)
	{
		if (type == ItemTypes.Airframe)
		{
			if (currentFilter != MerchantPlayerOfferFilter.Hangar)
				OnFilterToggle(MerchantPlayerOfferFilter.Hangar);
		}
		else if (type == ItemTypes.Officer)	//Change from officer ship type as cargo
		{
			if (currentFilter != MerchantPlayerOfferFilter.Cargo)
				OnFilterToggle(MerchantPlayerOfferFilter.Cargo);
		}
		else if (type == ItemTypes.Permit)
		{
			if (currentFilter != MerchantPlayerOfferFilter.Treasury)
				OnFilterToggle(MerchantPlayerOfferFilter.Treasury);
		}
		else
		{
			if (currentFilter != MerchantPlayerOfferFilter.Cargo && currentFilter != MerchantPlayerOfferFilter.Warehouse)
				OnFilterToggle(MerchantPlayerOfferFilter.Cargo);
		}
	}


	public void OpenShipPopup()
	{
		// The popup is opened with the shown ship and port. Picking a different valid ship reloads
		// the ship data and this panel only; picking -1 or the same ship changes nothing.
		shipsSelectionPopup.OpenPopup(currentShipID, delegate (int selectedIndex)
		{
			//------- Set ship ---------//
			if (selectedIndex != -1 && selectedIndex != currentShipID)
			{
				ReloadShipData(selectedIndex);
				ReloadPlayerOffer("Select ship from popup");
			}
		}, portID);
	}
}
