/*
 * Builds and pages the two location lists of an item tracking popup: ports whose merchants sell
 * the shown item and ports whose merchants buy it. ProcessTrackingPortMerchant adds one entry per
 * merchant found in a visited port's facilities. OnOpenPopup then refreshes location stats, trait
 * bonuses, price offsets and open state for the chosen item. ClearOldDictDataAndReAddindData keeps
 * one open entry per port name on each side, and OnSortDistance or OnSortProfit orders those
 * lists. The Populate methods then fill the fixed set of tabs for the current page, and the paging
 * rows call them again whenever the page changes.
 */
using Facilities;
using GameData.Item;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ItemTrackingLocationSorting : MonoBehaviour
{
    /// <summary>
    /// Fixed pool of display tabs per side; its count is the page size and must be non-zero, since
    /// the page count divides by it.
    /// </summary>
    [SerializeField] private List<ItemTrackingLocationTab> sellLocations = new List<ItemTrackingLocationTab>();
    [SerializeField] private List<ItemTrackingLocationTab> buyLocations = new List<ItemTrackingLocationTab>();
    /// <summary>
    /// Every merchant entry gathered from visited ports, open or not; the dictionaries and lists
    /// below are rebuilt from it.
    /// </summary>
    [SerializeField] private List<ItemTrackingData> trackingDataList = new List<ItemTrackingData>();

    // Save merchant data into dict
    private Dictionary<string, ItemTrackingData> currentSellingDict = new Dictionary<string, ItemTrackingData>();
    /// <summary>
    /// Both dictionaries are keyed by PortName, so a port with several merchants appears once per
    /// side; ClearOldDictDataAndReAddindData decides which merchant is kept.
    /// </summary>
    private Dictionary<string, ItemTrackingData> currentBuyingDict = new Dictionary<string, ItemTrackingData>();

    /// <summary>
    /// Ordered copies of the dictionaries; the Populate methods read them by position, so sorting
    /// these sets the display order.
    /// </summary>
    [SerializeField] private List<KeyValuePair<string, ItemTrackingData>> currentSellerList = new List<KeyValuePair<string, ItemTrackingData>>();
    [SerializeField] private List<KeyValuePair<string, ItemTrackingData>> currentBuyerList = new List<KeyValuePair<string, ItemTrackingData>>();
    /// <summary>
    /// True after OnSortProfit and false after OnSortDistance, recording which order the lists are
    /// in.
    /// </summary>
    public bool alreadySortingProfit { get; private set; }

    private ItemData showingItem = null;
    [Header("Seller components")]
    [SerializeField] private PagingRow sellerPagingRow;
    [Header("Buyer components")]
    [SerializeField] private PagingRow buyerPagingRow;

    /// <summary>
    /// Registering the populate methods here lets each paging row redraw its own side whenever the
    /// page changes.
    /// </summary>
    private void Start()
    {
        // Setup the page update
        sellerPagingRow.SetupOnUpdatePage(PopulateSellerContent);
        buyerPagingRow.SetupOnUpdatePage(PopulateBuyerContent);
    }

    // Update merchant data
    public void OnOpenPopup(bool sortingProfit, int uuid, global::GameData.Item.ItemData item)
    {
        // Both sides restart at their first page for each newly opened item.
        sellerPagingRow.ResetCurrentPage();
        buyerPagingRow.ResetCurrentPage();

        this.showingItem = item;

        // Distance and storage counts are refreshed before prices, so the displayed stats match
        // the player's current position.
        UpdateTrackDataListOnOpenPopup();

        // Null when the UUID matches no saved item; the sell offset then uses a default quality
        // and condition below.
        PlayerData.Inventory.ItemSaveData selectingItemData = PlayerManager.Inst.Inventory.GetItemSaveDataByUUID(uuid.ToString());

        foreach (ItemTrackingData data in trackingDataList)
        {
            List<MerchantPanel.MerchantOfferData> inventoryDataSet = new List<MerchantPanel.MerchantOfferData>();
            float buyOffset;
            float sellOffset;
            // Trait bonuses are recomputed on every open from the current officer bonus lists,
            // instead of being kept from when the port was recorded.
            buyOffset = GetTraitSellBuyOffsetBonus(data, out sellOffset);
            data.TraitBuyOffsetBonus = buyOffset;
            data.TraitSellOffsetBonus = sellOffset;

            // Only the first matching slot in StoreOffer is used. AmountOffer, OfferConditions,
            // OfferQualities and PriceOfferOffset are read at the same index, so all five lists
            // must stay parallel.
            if (data.MerchantOffer.StoreOffer.Contains(showingItem.Id))
            {
                int index = data.MerchantOffer.StoreOffer.IndexOf(showingItem.Id);
                MerchantPanel.MerchantOfferData inventoryData = new MerchantPanel.MerchantOfferData();
                inventoryData.RefID = data.MerchantOffer.StoreOffer[index];

                if (showingItem != null)
                {
                    inventoryData.ItemType = showingItem.Type;
                }
                else
                {
                    inventoryData.ItemType = ItemTypes.Unknown;
                }

                inventoryData.AvailableAmount = data.MerchantOffer.AmountOffer[index];
                inventoryData.offerCondition = data.MerchantOffer.OfferConditions[index];
                inventoryData.offerQuality = data.MerchantOffer.OfferQualities[index];
                inventoryData.offerPriceOffset = data.MerchantOffer.PriceOfferOffset[index];
                inventoryDataSet.Add(inventoryData);

                // This offset, not a price, drives seller sorting and the seller colour and
                // percent text.
                data.MerchantOffer.MerchantSellingItemOffset = MerchantExtension.GetBuyOffsetPrice(data.MerchantOffer.OfferQualities[index],
                            data.MerchantOffer.OfferConditions[index],
                            data.MerchantOffer.PriceOfferOffset[index],
                            data.TraitBuyOffsetBonus);
            }
            else
            {
                // Zeroing clears values left from a previously shown item on merchants that do not
                // offer this one.
                data.MerchantOffer.MerchantSellingItemPrice = 0;
                data.MerchantOffer.MerchantSellingItemOffset = 0;
            }

            // The need test uses -1 as its last argument, the same call
            // ClearOldDictDataAndReAddindData uses to pick buyers, so both agree on who is a
            // buyer.
            if (MerchantExtension.IsMerchantNeed(data.StoreID, showingItem.Id, showingItem.Type, -1))
            {
                data.PurchaseInterest.MerchantBuyingPrice = item.MedianPrice;
                if (selectingItemData != null)
                {
                    data.PurchaseInterest.MerchantBuyingPriceOffset = MerchantExtension.GetSellOffsetPrice(data.StoreID,
                            showingItem.Id,
                            showingItem.Type,
                            selectingItemData.CurrentQuality,
                            selectingItemData.CurrentCondition,
                            MerchantExtension.GetPlayerOfferOffsetPrice(showingItem),
                            data.TraitSellOffsetBonus,
                            selectingItemData.UUID);
                }
                else
                {
                    // With no saved item, the sell offset is computed for quality I, Pristine
                    // condition and UUID -1.
                    data.PurchaseInterest.MerchantBuyingPriceOffset = MerchantExtension.GetSellOffsetPrice(data.StoreID,
                            showingItem.Id,
                            showingItem.Type,
                            ItemQuality.I,
                            ItemCondition.Pristine,
                            MerchantExtension.GetPlayerOfferOffsetPrice(showingItem),
                            data.TraitSellOffsetBonus,
                            -1);
                }
            }
            else
            {
                data.PurchaseInterest.MerchantBuyingPrice = 0;
                data.PurchaseInterest.MerchantBuyingPriceOffset = 0;
            }

            // Condition entries for the whole merchant, used below to recompute IsStoreOpened by
            // the same rules ProcessTrackingPortMerchant applied when the entry was created.
            List<string> arrivalAndDepartureConditions = MerchantManager.Inst.GetStoreConditionByID(data.MerchantID);
            data.IsStoreOpened = false;
            // A facility with no arrival and no departure conditions is always open; otherwise
            // the arrival condition at the facility index must exist and be met.
            if (data.Arrivalitemconditions.Count == 0 && data.Departureitemconditions.Count == 0)
            {
                data.IsStoreOpened = true;
            }
            // Condition store will always display store in arrival condition instead
            else if (arrivalAndDepartureConditions.Count > 1)
            {
                // Scanning from the last entry down, the first empty condition opens the store at
                // once. A non-empty one opens it only if the player meets it and also meets this
                // facility's own arrival condition. For example, with entries ["", "A"], "A" is
                // tested first, and if it is not met the empty entry at index 0 still opens the
                // store.
                for (int i = arrivalAndDepartureConditions.Count - 1; i >= 0; i--)
                {
                    if (string.IsNullOrEmpty(arrivalAndDepartureConditions[i]))
                    {
                        data.IsStoreOpened = true;
                        break;
                    }
                    else if (PlayerManager.Inst.Inventory.IsPlayerHasItemsInCondition(arrivalAndDepartureConditions[i]) && data.FacilityIndex < data.Arrivalitemconditions.Count && PlayerManager.Inst.Inventory.IsPlayerHasItemsInCondition(data.Arrivalitemconditions[data.FacilityIndex]))
                    {
                        data.IsStoreOpened = true;
                        break;
                    }
                }
            }
            else if (data.FacilityIndex < data.Arrivalitemconditions.Count && PlayerManager.Inst.Inventory.IsPlayerHasItemsInCondition(data.Arrivalitemconditions[data.FacilityIndex]))
            {
                data.IsStoreOpened = true;
            }
        }
        // Rebuilt here so that OnSortProfit, which sorts without rebuilding, sees this item's
        // lists; OnSortDistance rebuilds again on its own.
        ClearOldDictDataAndReAddindData();


        if (sortingProfit)
        {
            OnSortProfit();
        }
        else
        {
            OnSortDistance();
        }
    }

    /// <summary>
    /// Hides every tab on both sides, and each tab also clears its port registration through its
    /// own OnClosePopup.
    /// </summary>
    public void OnClosePopup()
    {
        foreach (ItemTrackingLocationTab sellObj in sellLocations)
        {
            sellObj.OnClosePopup();
        }
        foreach (ItemTrackingLocationTab buyObj in buyLocations)
        {
            buyObj.OnClosePopup();
        }
    }

    private void SetupPageNumOnOpenPopup()
    {
        sellerPagingRow.ResetCurrentPage();
        buyerPagingRow.ResetCurrentPage();
        // Passes the integer quotient of entries over tabs, so 7 sellers on 3 tabs gives 2; how
        // ReloadMaxpage uses that value is up to PagingRow.
        sellerPagingRow.ReloadMaxpage(currentSellingDict.Count / sellLocations.Count, true);
        buyerPagingRow.ReloadMaxpage(currentBuyingDict.Count / buyLocations.Count, true);
    }

    /// <summary>
    /// Rebuilds the lists from trackingDataList first, which discards any earlier ordering, then
    /// sorts both sides by ascending distance, nearest port first.
    /// </summary>
    public void OnSortDistance()
    {
        alreadySortingProfit = false;
        ClearOldDictDataAndReAddindData();

        currentSellerList.Sort(delegate (KeyValuePair<string, ItemTrackingData> p1,
         KeyValuePair<string, ItemTrackingData> p2)
        {
            return p1.Value.Distance.CompareTo(p2.Value.Distance);
        });

        currentBuyerList.Sort(delegate (KeyValuePair<string, ItemTrackingData> p1,
         KeyValuePair<string, ItemTrackingData> p2)
        {
            return p1.Value.Distance.CompareTo(p2.Value.Distance);
        });
        SetupPageNumOnOpenPopup();
        PopulateSellerContent();
        PopulateBuyerContent();
    }

    /// <summary>
    /// Only open entries are listed. Each port name keeps one seller, the one with the lowest
    /// MerchantSellingItemOffset, and one buyer, the one with the highest
    /// MerchantBuyingPriceOffset. On equal offsets the entry met first stays. For example, two
    /// sellers at one port with offsets 5 and -3 leave the -3 merchant.
    /// </summary>
    private void ClearOldDictDataAndReAddindData()
    {
        currentSellingDict.Clear();
        currentBuyingDict.Clear();
        currentSellerList.Clear();
        currentBuyerList.Clear();

        foreach (ItemTrackingData data in trackingDataList)
        {
            // Already Review above
            if (data.IsStoreOpened)
            {
                if (data.MerchantOffer.StoreOffer.Contains(showingItem.Id))
                {
                    if (!currentSellingDict.ContainsKey(data.PortName))
                    {
                        currentSellingDict.Add(data.PortName, data);
                    }
                    else if (currentSellingDict[data.PortName].MerchantOffer.MerchantSellingItemOffset > data.MerchantOffer.MerchantSellingItemOffset)
                    {
                        currentSellingDict[data.PortName] = data;
                    }
                }

                // Same need test as OnOpenPopup, so the buyer offset compared below is the one set
                // there for this item.
                if (MerchantExtension.IsMerchantNeed(data.StoreID, showingItem.Id, showingItem.Type, -1))
                {
                    if (!currentBuyingDict.ContainsKey(data.PortName))
                    {
                        currentBuyingDict.Add(data.PortName, data);
                    }
                    else if (currentBuyingDict[data.PortName].PurchaseInterest.MerchantBuyingPriceOffset < data.PurchaseInterest.MerchantBuyingPriceOffset)
                    {
                        currentBuyingDict[data.PortName] = data;
                    }
                }
            }
        }
        // Refresh Item in sorted List
        currentSellerList = currentSellingDict.ToList();
        // ToList copies in dictionary enumeration order, so both lists are unordered until
        // OnSortDistance or OnSortProfit sorts them.
        currentBuyerList = currentBuyingDict.ToList();
    }

    /// <summary>
    /// Sorts whatever the lists currently hold without rebuilding them, so it depends on an earlier
    /// ClearOldDictDataAndReAddindData for the current item. Sellers are sorted ascending by
    /// MerchantSellingItemOffset, lowest offset first; buyers are sorted descending by
    /// MerchantBuyingPriceOffset, highest offset first.
    /// </summary>
    public void OnSortProfit()
    {
        alreadySortingProfit = true;
        currentSellerList.Sort(delegate (KeyValuePair<string, ItemTrackingData> p1,
     KeyValuePair<string, ItemTrackingData> p2)
        {
            return p1.Value.MerchantOffer.MerchantSellingItemOffset.CompareTo(p2.Value.MerchantOffer.MerchantSellingItemOffset);
        });

        currentBuyerList.Sort(delegate (KeyValuePair<string, ItemTrackingData> p1,
     KeyValuePair<string, ItemTrackingData> p2)
        {
            // The arguments are swapped relative to the seller comparison to give descending
            // order.
            return p2.Value.PurchaseInterest.MerchantBuyingPriceOffset.CompareTo(p1.Value.PurchaseInterest.MerchantBuyingPriceOffset);
        });

        SetupPageNumOnOpenPopup();
        PopulateSellerContent();
        PopulateBuyerContent();
    }

    // Populate the data with the dictionary
    private void PopulateBuyerContent()
    {
        int index = 0;
        index += buyerPagingRow.CurrentPage * buyLocations.Count;// Which location index will be displayed on the page
        for (int i = 0; i < buyLocations.Count; i++)
        {
            buyLocations[i].OnClosePopup();
        }

        for (int i = 0; i < buyLocations.Count; i++)
        {
            if (index > currentBuyerList.Count - 1 || currentBuyerList[index].Value == null) // if the item is not available
            {
                buyLocations[i].OnClosePopup();
            }
            else
            {
                Color displayColor = Color.green;
                string profitPercent = "-";
                // Storage and distance text come from the values refreshed in
                // UpdateTrackDataListOnOpenPopup.
                string warehouseSpace = currentBuyerList[index].Value.GetWarehouseSpaceTextFormat();
                string hangarSpace = currentBuyerList[index].Value.GetHangarSpaceTextFormat();
                string distance = currentBuyerList[index].Value.GetDistanceTextFormat();

                // A negative buyer offset shows red and carries its own minus sign; whole numbers
                // print as they are and fractions to one decimal, so -2.5 reads "-2.5%".
                if (currentBuyerList[index].Value.PurchaseInterest.MerchantBuyingPriceOffset < 0)
                {
                    displayColor = Color.red;
                    if (currentBuyerList[index].Value.PurchaseInterest.MerchantBuyingPriceOffset % 1 == 0)
                    {
                        profitPercent = currentBuyerList[index].Value.PurchaseInterest.MerchantBuyingPriceOffset.ToString() + "%";
                    }
                    else
                    {
                        profitPercent = currentBuyerList[index].Value.PurchaseInterest.MerchantBuyingPriceOffset.ToString("0.#") + "%";
                    }
                }
                if (currentBuyerList[index].Value.PurchaseInterest.MerchantBuyingPriceOffset > 0)
                {
                    // Offsets above 0.1 keep green and get a plus sign. A positive offset of 0.1
                    // or less is written back as 0 in the stored entry, which also affects any
                    // later profit sort, and it is shown yellow with the "-" text.
                    if (currentBuyerList[index].Value.PurchaseInterest.MerchantBuyingPriceOffset > 0.1f)
                    {
                        if (currentBuyerList[index].Value.PurchaseInterest.MerchantBuyingPriceOffset % 1 == 0)
                        {
                            profitPercent = "+" + currentBuyerList[index].Value.PurchaseInterest.MerchantBuyingPriceOffset.ToString() + "%";
                        }
                        else
                        {
                            profitPercent = "+" + currentBuyerList[index].Value.PurchaseInterest.MerchantBuyingPriceOffset.ToString("0.#") + "%";
                        }
                    }
                    else
                    {
                        currentBuyerList[index].Value.PurchaseInterest.MerchantBuyingPriceOffset = 0;
                        displayColor = Color.yellow;
                    }
                }
                // Zero, including an offset just zeroed above, shows yellow with the default "-"
                // text.
                if (currentBuyerList[index].Value.PurchaseInterest.MerchantBuyingPriceOffset == 0)
                {
                    displayColor = Color.yellow;
                }

                buyLocations[i].SetupLocationDisplay(currentBuyerList[index].Value.PortID,
                    currentBuyerList[index].Value.PortName,
                    currentBuyerList[index].Value.PortIconSprite,
                    warehouseSpace,
                    hangarSpace,
                    distance,
                    currentBuyerList[index].Value.GetDistanceUnit(),
                    profitPercent,
                    displayColor);
                // index advances only when a tab is filled, so the filled tabs show consecutive
                // entries.
                index++;
            }
        }
    }

    /// <summary>
    /// Same paging and tab filling as PopulateBuyerContent, but the colours follow the seller
    /// offset the other way round: a negative offset keeps green and a positive one turns red.
    /// </summary>
    private void PopulateSellerContent()
    {
        int index = 0;
        index += sellerPagingRow.CurrentPage * sellLocations.Count;

        for (int i = 0; i < sellLocations.Count; i++)
        {
            sellLocations[i].OnClosePopup();
        }
        for (int i = 0; i < sellLocations.Count; i++)
        {
            if (index > currentSellerList.Count - 1 || currentSellerList[index].Value == null) // if the item is not available
            {
                sellLocations[i].OnClosePopup();
            }
            else
            {
                Color displayColor = Color.green;
                string profitPercent = "-";
                string warehouseSpace = currentSellerList[index].Value.GetWarehouseSpaceTextFormat();
                string hangarSpace = currentSellerList[index].Value.GetHangarSpaceTextFormat();
                string distance = currentSellerList[index].Value.GetDistanceTextFormat();

                if (currentSellerList[index].Value.MerchantOffer.MerchantSellingItemOffset < 0)
                {
                    // Negative offsets keep the default green and carry their own minus sign.
                    if (currentSellerList[index].Value.MerchantOffer.MerchantSellingItemOffset % 1 == 0)
                    {
                        profitPercent = currentSellerList[index].Value.MerchantOffer.MerchantSellingItemOffset.ToString() + "%";
                    }
                    else
                    {
                        profitPercent = currentSellerList[index].Value.MerchantOffer.MerchantSellingItemOffset.ToString("0.#") + "%";
                    }
                }
                if (currentSellerList[index].Value.MerchantOffer.MerchantSellingItemOffset > 0)
                {
                    displayColor = Color.red;
                    // A whole positive offset such as 3 reads "+3%" before the 0.1 threshold is
                    // checked. A fractional one above 0.1, such as 2.5, reads "+2.5%". One at or
                    // below 0.1, such as 0.05, is zeroed in the stored entry and shown yellow with
                    // "-".
                    if (currentSellerList[index].Value.MerchantOffer.MerchantSellingItemOffset % 1 == 0)
                    {
                        profitPercent = "+" + currentSellerList[index].Value.MerchantOffer.MerchantSellingItemOffset.ToString() + "%";
                    }
                    else if (currentSellerList[index].Value.MerchantOffer.MerchantSellingItemOffset > 0.1f)
                    {
                        profitPercent = "+" + currentSellerList[index].Value.MerchantOffer.MerchantSellingItemOffset.ToString("0.#") + "%";
                    }
                    else
                    {
                        currentSellerList[index].Value.MerchantOffer.MerchantSellingItemOffset = 0;
                        displayColor = Color.yellow;
                    }
                }
                if (currentSellerList[index].Value.MerchantOffer.MerchantSellingItemOffset == 0)
                {
                    displayColor = Color.yellow;
                }
                sellLocations[i].SetupLocationDisplay(currentSellerList[index].Value.PortID,
                    currentSellerList[index].Value.PortName,
                    currentSellerList[index].Value.PortIconSprite,
                    warehouseSpace,
                    hangarSpace,
                    distance,
                    currentSellerList[index].Value.GetDistanceUnit(),
                    profitPercent,
                    displayColor);
                index++;
            }
        }
    }

    /// <summary>
    /// Adds one tracking entry for each merchant found among the port's facilities.
    /// </summary>
    public void AddVisitedPortToTracking(PortLocationPoint port)
    {
        ProcessTrackingPortMerchant(port);
    }

    // Refresh the data everytime you open the popup
    private void UpdateTrackDataListOnOpenPopup()
    {
        // Only ports still in the visited dictionary are refreshed; entries for other ports keep
        // their last distance and storage values.
        foreach (ItemTrackingData data in trackingDataList)
        {
            if (ItemTrackingManager.Inst.GetVisitedLocationDict().ContainsKey(data.PortID))
            {
                PortLocationPoint port = ItemTrackingManager.Inst.GetVisitedLocationDict()[data.PortID];
                PortFacilities portFacilities = PortFacilities.GetPortFacilitie(PortsTravelDataManager.Inst.GetStreamAssetsNameByID(port.BaseId));

                // Only distance and storage counts change here; offers, tags and the chosen store
                // keep the values stored when the entry was created.
                data.Distance = port.PlayerDistance;
                data.HangarSpace = GetHangarSpace(port, portFacilities, out int hangarMax);
                data.HangarMax = hangarMax;
                data.WarehouseSpace = GetWarehouseOccupiedSlot(port, portFacilities, out int warehouseMax);
                data.WarehouseMax = warehouseMax;
            }
        }
    }

    // Gather data from visited port and store in merchant tacking class here
    private void ProcessTrackingPortMerchant(PortLocationPoint port)
    {
        // When this is null the port adds no entries.
        PortFacilities portFacilities = PortFacilities.GetPortFacilitie(PortsTravelDataManager.Inst.GetStreamAssetsNameByID(port.BaseId));

        if (portFacilities != null)
        {
            // Get All Port Facilities List (port trade, industry, comfort, base, futures)
            foreach (FacilityTypes facilityType in Enum.GetValues(typeof(FacilityTypes)))
            {
                // Each FacilityTypes name is used as the table name looked up in the port
                // facilities.
                string table = facilityType.ToString();  // Convert to string table

                if (portFacilities.IsHasBuildingTable(table))
                {
                    // Get Each Port Facilities List (Market Standard, Extra Trade, etc)
                    foreach (int facilityIndex in portFacilities.GetFacilitiesList(table))
                    {
                        FacilityData arrivalData = portFacilities.GetFacilityDataByIndex(facilityIndex);

                        // Only facilities with a Merchant arrival connection produce an entry.
                        if (arrivalData != null && arrivalData.Arrivalconnectiontypes.Contains(FacilityConnectionTypes.Merchant))
                        {
                            bool isStoreOpened = false;
                            // The position of the Merchant connection indexes the parallel
                            // Arrivalconnectionids list and the arrival condition list below, and
                            // it is saved as FacilityIndex for OnOpenPopup's open check.
                            int getMerchantIdIndex = arrivalData.Arrivalconnectiontypes.IndexOf(FacilityConnectionTypes.Merchant);

                            if (getMerchantIdIndex >= 0)
                            {
                                string merchantID = arrivalData.Arrivalconnectionids[getMerchantIdIndex];
                                // Selects which of the merchant's store IDs is tracked; it stays
                                // at the first store unless the condition scan picks the entry it
                                // matched.
                                int storeIndex = 0;
                                List<string> storeIDList = MerchantManager.Inst.GetStoreIDByID(merchantID);
                                List<string> arrivalAndDepartureConditions = MerchantManager.Inst.GetStoreConditionByID(merchantID);
                                
                                if (arrivalData.Arrivalitemconditions.Count == 0 && arrivalData.Departureitemconditions.Count == 0)
                                {
                                    isStoreOpened = true;
                                }
                                // Condition store will always display store in arrival condition instead
                                else if (arrivalAndDepartureConditions.Count > 1)
                                {
                                    // Same scan as in OnOpenPopup, except that the matched
                                    // condition's position also selects the store ID, so store IDs
                                    // and condition entries are read as parallel lists.
                                    for (int i = arrivalAndDepartureConditions.Count - 1; i >= 0; i--)
                                    {
                                        if (string.IsNullOrEmpty(arrivalAndDepartureConditions[i]))
                                        {
                                            storeIndex = i;
                                            isStoreOpened = true;
                                            break;
                                        }
                                        else if (PlayerManager.Inst.Inventory.IsPlayerHasItemsInCondition(arrivalAndDepartureConditions[i])
                                            && getMerchantIdIndex < arrivalData.Arrivalitemconditions.Count && PlayerManager.Inst.Inventory.IsPlayerHasItemsInCondition(arrivalData.Arrivalitemconditions[getMerchantIdIndex]))
                                        {
                                            storeIndex = i;
                                            isStoreOpened = true;
                                            break;
                                        }
                                    }
                                }
                                else if (getMerchantIdIndex < arrivalData.Arrivalitemconditions.Count && PlayerManager.Inst.Inventory.IsPlayerHasItemsInCondition(arrivalData.Arrivalitemconditions[getMerchantIdIndex]))
                                {
                                    isStoreOpened = true;
                                }

                                // Ignore cheat store
                                if (!storeIDList[storeIndex].Contains("Cheat"))
                                {
                                    ItemTrackingData data = new ItemTrackingData();
                                    // The localized short name is the key that merges merchants of
                                    // one port in ClearOldDictDataAndReAddindData.
                                    data.PortName = LocalizationManager.Inst.GetLocalizedValue(PortsTravelDataManager.Inst.GetShortNameByID(port.BaseId));
                                    data.PortID = port.BaseId;
                                    data.FacilityIndex = getMerchantIdIndex;
                                    data.MerchantID = merchantID;
                                    data.IsStoreOpened = isStoreOpened;
                                    data.MerchantTags = MerchantManager.Inst.GetTagsByID(merchantID);
                                    data.StoreID = storeIDList[storeIndex];
                                    data.WarehouseSpace = GetWarehouseOccupiedSlot(port, portFacilities, out int warehouseMax);
                                    data.WarehouseMax = warehouseMax;

                                    data.HangarSpace = GetHangarSpace(port, portFacilities, out int hangarMax);
                                    data.HangarMax = hangarMax;
                                    data.Distance = port.PlayerDistance;
                                    data.PortIconSprite = IconSpriteManager.Inst.GetMapIcon(port);

                                    data.Arrivalitemconditions = arrivalData.Arrivalitemconditions;
                                    data.Departureitemconditions = arrivalData.Departureitemconditions;

                                    // Five parallel lists describing the store's offer, read
                                    // together at one index in OnOpenPopup.
                                    List<string> offerTable = StoreManager.Inst.GetOfferTableByID(data.StoreID);
                                    List<float> offerOffsetList = StoreManager.Inst.GetOfferPriceOffsetListByID(data.StoreID);
                                    List<int> offerAmountList = StoreManager.Inst.GetAmountOfferListByID(data.StoreID);
                                    List<ItemCondition> offerConditionList = StoreManager.Inst.GetOfferConditionListByID(data.StoreID);
                                    List<ItemQuality> offerQualityList = StoreManager.Inst.GetOfferQualityListByID(data.StoreID);

                                    data.MerchantOffer.StoreOffer = offerTable;
                                    data.MerchantOffer.AmountOffer = offerAmountList;
                                    data.MerchantOffer.PriceOfferOffset = offerOffsetList;
                                    data.MerchantOffer.OfferConditions = offerConditionList;
                                    data.MerchantOffer.OfferQualities = offerQualityList;

                                    float buyOffset;
                                    float sellOffset;
                                    // Computed at creation as well, so a new entry carries bonuses
                                    // before the popup first opens.
                                    buyOffset = GetTraitSellBuyOffsetBonus(data, out sellOffset);
                                    data.TraitBuyOffsetBonus = buyOffset;
                                    data.TraitSellOffsetBonus = sellOffset;


                                    List<string> purchaseTable = StoreManager.Inst.GetPurchaseIDTableByID(data.StoreID);
                                    List<string> purchaseTypeAndSubType = StoreManager.Inst.GetPurchaseTypeAndSubTypeTableByID(data.StoreID);
                                    List<float> purchaseTypeOffsetOffsetList = StoreManager.Inst.GetPurchaseTypeOffsetByID(data.StoreID);

                                    data.PurchaseInterest.StorePurchase = purchaseTable;
                                    data.PurchaseInterest.PurchaseTypeAndSubTypeTable = purchaseTypeAndSubType;
                                    data.PurchaseInterest.PurchaseTypeOffset = purchaseTypeOffsetOffsetList;


                                    // update existing visited port data if necessary
                                    if (trackingDataList.Contains(data))
                                    {
                                        trackingDataList[trackingDataList.IndexOf(data)] = data;
                                    }
                                    // else insert the new visited port data
                                    else
                                    {
                                        trackingDataList.Add(data);
                                    }
                                }

                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Walks the merchant's tags and sums the player's officer trait percentages. Each matching
    /// discount is subtracted from the buy offset, while part overcharge, smuggler and black market
    /// bonuses are added to the sell offset returned through traitSellOffset. Tags stack, so a
    /// Supply and Part merchant with discounts of 5 and 3 gets a buy offset of -8. Both offsets are
    /// 0 when no tag matches.
    /// </summary>
    private float GetTraitSellBuyOffsetBonus(ItemTrackingData trackingData, out float traitSellOffset)
    {
        float traitBuyOffset = 0;
        traitSellOffset = 0;

        if (trackingData.IsContainTag(MerchantTag.Supply))
        {
            List<float> bonusRates = PlayerManager.Inst.Officers.GetGlobalTraitBonusList(PerformanceTypes.SupplyStoreDiscount, ModTypes.Percent);
            foreach (float bonus in bonusRates)
            {
                traitBuyOffset -= bonus;
            }
        }

        if (trackingData.IsContainTag(MerchantTag.AKShip))
        {
            List<float> bonusRates = PlayerManager.Inst.Officers.GetGlobalTraitBonusList(PerformanceTypes.AKShipStoreDiscount, ModTypes.Percent);
            foreach (float bonus in bonusRates)
            {
                traitBuyOffset -= bonus;
            }
        }

        if (trackingData.IsContainTag(MerchantTag.Material))
        {
            List<float> bonusRates = PlayerManager.Inst.Officers.GetGlobalTraitBonusList(PerformanceTypes.MaterialStoreDiscount, ModTypes.Percent);
            foreach (float bonus in bonusRates)
            {
                traitBuyOffset -= bonus;
            }
        }

        if (trackingData.IsContainTag(MerchantTag.Part))
        {
            List<float> bonusRates = PlayerManager.Inst.Officers.GetGlobalTraitBonusList(PerformanceTypes.PartStoreDiscount, ModTypes.Percent);
            foreach (float bonus in bonusRates)
            {
                traitBuyOffset -= bonus;
            }

            List<float> sellBonusRates = PlayerManager.Inst.Officers.GetGlobalTraitBonusList(PerformanceTypes.PartOvercharge, ModTypes.Percent);
            foreach (float bonus in sellBonusRates)
            {
                traitSellOffset += bonus;
            }
        }

        if (trackingData.IsContainTag(MerchantTag.Tool))
        {
            List<float> bonusRates = PlayerManager.Inst.Officers.GetGlobalTraitBonusList(PerformanceTypes.ToolStoreDiscount, ModTypes.Percent);
            foreach (float bonus in bonusRates)
            {
                traitBuyOffset -= bonus;
            }
        }

        if (trackingData.IsContainTag(MerchantTag.Smuggler))
        {
            List<float> bonusRates = PlayerManager.Inst.Officers.GetGlobalTraitBonusList(PerformanceTypes.SmugglerShopOfferPrice, ModTypes.Percent);
            foreach (float bonus in bonusRates)
            {
                traitBuyOffset -= bonus;
                traitSellOffset += bonus;
            }
        }

        if (trackingData.IsContainTag(MerchantTag.Blackmarket))
        {
            List<float> bonusRates = PlayerManager.Inst.Officers.GetGlobalTraitBonusList(PerformanceTypes.BlackmarketShopOfferPrice, ModTypes.Percent);
            foreach (float bonus in bonusRates)
            {
                traitBuyOffset -= bonus;
                traitSellOffset += bonus;
            }
        }
        return traitBuyOffset;
    }

    /// <summary>
    /// Empties the tracked entries; the display dictionaries and lists keep their contents until
    /// the next rebuild.
    /// </summary>
    public void ClearDataOnNewListing()
    {
        if (trackingDataList != null)
        {
            trackingDataList.Clear();
        }
    }

    // Hangar Count and base on condition
    private int GetHangarSpace(PortLocationPoint port, PortFacilities portFacilities, out int maxSpace)
    {
        int hangarLevelIndex = portFacilities.hangarData.StartLevel;
        maxSpace = 0;
        if (hangarLevelIndex > 0)
        {
            maxSpace = portFacilities.hangarData.UpgradedValue[hangarLevelIndex - 1];
            List<ShipData> currentStorageList = new List<ShipData>(PlayerManager.Inst.Airship.AllShipsData());
            // Walking backward lets RemoveAt drop entries without shifting the indices still to be
            // checked. Index i is also used on AllShipDetailData and compared with the profile's
            // ship indices, so those must share one order.
            for (int i = currentStorageList.Count - 1; i >= 0; i--)
            {
                if (PlayerManager.Inst.Airship.AllShipDetailData()[i].Location.LocationId != port.BaseId
                    || PlayerManager.Inst.Profile.ActiveShip == i
                    || PlayerManager.Inst.Profile.FirstEscortShipIndex == i
                    || PlayerManager.Inst.Profile.SecondEscortShipIndex == i)
                {
                    currentStorageList.RemoveAt(i);
                }
            }

            return currentStorageList.Count;
        }
        return 0;
    }

    // Warehouse SaveData Count and Max Space
    private int GetWarehouseOccupiedSlot(PortLocationPoint port, PortFacilities portFacilities, out int maxSpace)
    {
        int warehouseLevelIndex = portFacilities.warehouseData.StartLevel;
        maxSpace = 0;
        if (warehouseLevelIndex > 0)
        {
            maxSpace = portFacilities.warehouseData.UpgradedValue[warehouseLevelIndex - 1];
            return InventoryExtension.GetSortedItemsDataDictSize(PlayerManager.Inst.Inventory.GetItemInLocationAsDict(new PlayerData.Inventory.ItemLocation(PlayerData.Inventory.LOCATION_TYPES.Warehouse, port.BaseId)), false);
        }
        return 0;
    }
}
