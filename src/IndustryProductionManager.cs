/*
 * Keeps one list of production orders for every factory, runs their timers and hands finished
 * output to the player. Orders are grouped by factoryID and ranked by their order field.
 * GetFactoryOrderList builds that ranked view, and adding, moving, stopping or removing an order
 * ends with Reorder, which shares the factory's slots out by rank and starts queued orders whose
 * inputs can be taken. UpdateProduceTime does nothing until Init has run; after that it stops
 * orders with no port, retries orders that lack materials, counts down running orders and delivers
 * finished ones. TryConsumeInputMaterial takes inputs and StopOrder refunds them, while
 * isPauseProduct and isProductPanelOpen together decide whether production may advance.
 */
using Databox;
using GameData.Item;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
public class IndustryProductionManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last instance to wake is the one other code reaches.
    /// </summary>
    public static IndustryProductionManager Inst;

    /// <summary>
    /// Holds the orders of all factories together; each order's factoryID and order fields give its
    /// factory and its rank inside it.
    /// </summary>
    public List<IndustryProductOrder> orderList;
    /// <summary>
    /// Guards UpdateProduceTime until Init has assigned orderList and finishedProductIndexList.
    /// </summary>
    private bool isInit = false;
    /// <summary>
    /// Indices into orderList gathered during one UpdateProduceTime pass and replaced with an empty
    /// list at the end of that pass.
    /// </summary>
    private List<int> finishedProductIndexList;
    /// <summary>
    /// When set, inputs are consumed and orders complete only while isProductPanelOpen is also
    /// true.
    /// </summary>
    public bool isPauseProduct = false;
    public bool isProductPanelOpen = false;
    private void Awake()
    {
        Inst = this;  
    }
    public void Init() 
    {
        // Init must run before ticks do anything, because isInit is only set here.
        orderList = IndustryWorldManager.Inst.GetOrderList();
        isInit = true;
        finishedProductIndexList = new List<int>();
    }
    /// <summary>
    /// Returns a new list of the same order objects, so changing an entry's order field changes the
    /// entry in orderList. Callers index this list by rank, which works when ranks run 0 to n-1
    /// without gaps.
    /// </summary>
    public List<IndustryProductOrder> GetFactoryOrderList(string factoryID) 
    {
        List<IndustryProductOrder> tmpOrderList = new List<IndustryProductOrder>();
        foreach (IndustryProductOrder tmpOrder in orderList)
        {
            if (tmpOrder.factoryID == factoryID)
            {
                tmpOrderList.Add(tmpOrder);
            }
        }

        tmpOrderList.Sort((IndustryProductOrder s1, IndustryProductOrder s2) => s1.order.CompareTo(s2.order));

        return tmpOrderList;
    }

    public void AddOrder(string factoryID,IndustryProductOrder order) 
    {
        List<IndustryProductOrder> tmpOrderList = GetFactoryOrderList(factoryID);
        // Gives the new order the next free rank, e.g. a factory with ranks 0, 1 and 2 gives it
        // rank 3, so it joins last.
        order.order = tmpOrderList.Count;
        orderList.Add(order);
        // Lets the new order start at once if a slot is free and its inputs can be taken.
        Reorder(factoryID);
    }

    /// <summary>
    /// Swaps two neighbours by adjusting their ranks. For order 2, the rank-1 entry becomes 2 and
    /// the rank-2 entry becomes 1. order must be at least 1.
    /// </summary>
    public void MoveOrderUP(string factoryID , int order) 
    {
        List<IndustryProductOrder> tmpOrderList = GetFactoryOrderList(factoryID);
        tmpOrderList[order - 1].order++;
        tmpOrderList[order].order--;
        Reorder(factoryID);
    }
    /// <summary>
    /// Mirror of MoveOrderUP: the entry at order moves down one rank. order must be below the last
    /// rank.
    /// </summary>
    public void MoveOrderDown(string factoryID, int order) 
    {
        List<IndustryProductOrder> tmpOrderList = GetFactoryOrderList(factoryID);
        tmpOrderList[order].order++;
        tmpOrderList[order + 1].order--;
        Reorder(factoryID);
    }
    public void StopOrder(string factoryID , int order , bool reorder = true)
    {
        List<IndustryProductOrder> tmpOrderList = GetFactoryOrderList(factoryID);
        IndustryProductOrder tmpOrder = tmpOrderList[order];
        // NotSufficientMat and Waiting orders have not taken inputs for their current run, so only
        // orders in other statuses get a refund.
        if (tmpOrder.status != ProduceProcessStatus.NotSufficientMat && tmpOrder.status != ProduceProcessStatus.Waiting)
        {
            if (tmpOrder.inputMaterialsID != null)
            {
                // The three inputMaterials lists are filled in parallel by
                // TryConsumeInputMaterial, one entry per consumed unit. Each unit goes back to the
                // input location with its recorded condition and quality.
                for (int i = 0; i < tmpOrder.inputMaterialsID.Count; i++)
                {
                    ItemData tmpItemData = GameItemManager.Inst.GetItemData(tmpOrder.inputMaterialsID[i]);
                    PlayerManager.Inst.Inventory.Add(tmpItemData, tmpOrder.inputLocation, tmpOrder.inputLocationId, null, tmpOrder.inputMaterialsCondition[i], tmpOrder.inputMaterialsQuality[i]);
                }
            }

            PlayerManager.Inst.Inventory.AddCurrency("currency1", tmpOrder.inputCost);
            PlayerManager.Inst.Inventory.SetDataChanged();
        }

        // reorder is passed through, so a caller can hold back slot reassignment.
        RemoveOrder(factoryID, order, reorder);
    }
    /// <summary>
    /// Walks the factory's orders by rank and counts used slots against a limit read from the
    /// rank-0 order's facility. With 2 slots and statuses InProgress, Finished, OnHold, Waiting,
    /// the first two fill both slots, and the OnHold and Waiting orders stay as they are.
    /// </summary>
    public void Reorder(string factoryID) 
    {
        List<IndustryProductOrder> tmpOrderList = GetFactoryOrderList(factoryID);
        if (tmpOrderList.Count <= 0)
            return;
        int slotNumber = GetProduceableSlot(tmpOrderList[0]);
        int currentUsingSlot = 0;
        for (int i = 0; i < tmpOrderList.Count; i++) 
        {
            switch (tmpOrderList[i].status) 
            {
                // Running orders keep their slots in rank order. A running order past the limit,
                // such as one pushed down by a move, becomes OnHold and keeps its remaining time.
                case ProduceProcessStatus.InProgress:
                    if (currentUsingSlot < slotNumber)
                        currentUsingSlot++;
                    else
                        tmpOrderList[i].status = ProduceProcessStatus.OnHold;
                    break;
                case ProduceProcessStatus.NotSufficientMat:
                    // Consumption is tried even when no slot is free. On success the order holds
                    // its inputs as OnHold. On failure with no free slot it becomes Waiting, which
                    // UpdateProduceTime does not retry every tick.
                    if (TryConsumeInputMaterial(tmpOrderList[i]))
                    {
                        if(currentUsingSlot < slotNumber)
                        {
                            tmpOrderList[i].status = ProduceProcessStatus.InProgress;
                            currentUsingSlot++;
                            BroadcastProductionStartMessage(tmpOrderList[i].itemID, tmpOrderList[i].amount, tmpOrderList[i].factoryID);
                        }
                        else
                            tmpOrderList[i].status = ProduceProcessStatus.OnHold;
                    }
                    else 
                    {
                        if (currentUsingSlot >= slotNumber)
                            tmpOrderList[i].status = ProduceProcessStatus.Waiting;
                    }
                    break;
                case ProduceProcessStatus.Waiting:
                    // A Waiting order only tries to take inputs when a slot is free. If that fails
                    // it becomes NotSufficientMat, which makes UpdateProduceTime retry it on each
                    // tick.
                    if (currentUsingSlot < slotNumber)
                    {
                        if (TryConsumeInputMaterial(tmpOrderList[i]))
                        {
                            tmpOrderList[i].status = ProduceProcessStatus.InProgress;
                            currentUsingSlot++;
                            BroadcastProductionStartMessage(tmpOrderList[i].itemID, tmpOrderList[i].amount, tmpOrderList[i].factoryID);
                        }
                        else
                        {
                            tmpOrderList[i].status = ProduceProcessStatus.NotSufficientMat;
                        }
                    }
                    break;
                case ProduceProcessStatus.OnHold:
                    // OnHold orders already hold their inputs, so they resume without consuming
                    // anything.
                    if (currentUsingSlot < slotNumber)
                    {
                        tmpOrderList[i].status = ProduceProcessStatus.InProgress;
                        currentUsingSlot++;
                    }
                    break;
                case ProduceProcessStatus.Finished:
                    // Finished orders that are still waiting for delivery keep using a slot.
                    if (currentUsingSlot < slotNumber)
                        currentUsingSlot++;
                    break;
            }
        }
    }

    public void UpdateProduceTime(float deltaTime)
    {
        if (!isInit)
            return;
        // Runs backwards because StopOrder removes entries, so indices not yet visited stay valid.
        // reorder is false, so stopping does not restart other orders in the middle of the loop.
        for (int i = orderList.Count - 1; i >= 0; i--) 
        {
            if (orderList[i].portName == null) 
            {
                StopOrder(orderList[i].factoryID, orderList[i].order, false);
            }
        }
        // Each NotSufficientMat order triggers Reorder for its whole factory, so one factory can
        // be reordered several times in a tick. Reorder removes no entries, so counting forwards
        // is fine.
        for (int i = 0; i <  orderList.Count; i++) 
        {
            if(orderList[i].status == ProduceProcessStatus.NotSufficientMat) 
            {
                Reorder(orderList[i].factoryID);
            }
        }
        // Only InProgress orders count down; OnHold and Waiting orders keep their time. Because
        // the loop runs backwards, indices are gathered from highest to lowest.
        for (int i = orderList.Count - 1; i >= 0; i--) 
        {
            if (orderList[i].status == ProduceProcessStatus.InProgress)
            {
                orderList[i].produceTime -= deltaTime;
                // While paused with the panel closed, produceTime keeps falling below zero but the
                // order stays InProgress until production may complete.
                if (orderList[i].produceTime <= 0 && ( ! isPauseProduct || (isPauseProduct && isProductPanelOpen)))
                {
                    orderList[i].status = ProduceProcessStatus.Finished;
                    orderList[i].produceTime = 0;
                    // Sets isNeedReload when the order finishes.
                    orderList[i].isNeedReload = true;
                    finishedProductIndexList.Add(i);
                }
            }
            else if(orderList[i].status == ProduceProcessStatus.Finished) 
            {
                // Finished orders left over from earlier ticks, whose target had no room, are
                // queued again on each tick that production may advance.
                if(! isPauseProduct || (isPauseProduct && isProductPanelOpen))
                    finishedProductIndexList.Add(i);
            }
        }
        if (finishedProductIndexList.Count > 0)
        {
            for (int i = 0; i < finishedProductIndexList.Count; i++)
            {
                // An order is delivered only if its whole amount fits at the destination;
                // otherwise it stays Finished and is tried again next tick.
                if (IsTargatLocationAvailable(orderList[finishedProductIndexList[i]]))
                {
                    string tmpItemID = orderList[finishedProductIndexList[i]].itemID;
                    ItemData tmpItemData = GameItemManager.Inst.GetItemData(orderList[finishedProductIndexList[i]].itemID);
                    // Each of the amount units goes through its own Add call, by the route its
                    // item type takes.
                    for (int tmpAmount = 0; tmpAmount < orderList[finishedProductIndexList[i]].amount; tmpAmount++)
                    {

                        switch (tmpItemData.Type)
                        {
                            case ItemTypes.Literature:
                            case ItemTypes.Consumable:
                            case ItemTypes.ShipPart:
                            case ItemTypes.Component:
                            case ItemTypes.Material:
                            case ItemTypes.Resource:
                            case ItemTypes.Goods:
                            case ItemTypes.Valuable:
                                PlayerManager.Inst.Inventory.Add(tmpItemData, orderList[finishedProductIndexList[i]].location, orderList[finishedProductIndexList[i]].locationId, null, orderList[finishedProductIndexList[i]].condition, orderList[finishedProductIndexList[i]].quality);
                                break;
                            case ItemTypes.Officer:
                                // The officer id is the item id with the prefix removed, e.g.
                                // "Tofficer_12" gives 12. int.Parse throws if what is left is not
                                // a number.
                                string id = tmpItemData.Id.Substring("Tofficer_".Length);
                                OfficersData officer = OfficersManager.Inst.GetOfficerData((int.Parse(id)));
                                PlayerManager.Inst.Officers.Add(officer, orderList[finishedProductIndexList[i]].location, orderList[finishedProductIndexList[i]].locationId, false);
                                break;
                            case ItemTypes.Airframe:
                                // Airframes go to the player's fleet at the order's location,
                                // chosen by item id.
                                PlayerManager.Inst.Airship.AddNewShipFromIndustryToPlayer(tmpItemData.Id, orderList[finishedProductIndexList[i]].location, orderList[finishedProductIndexList[i]].locationId);
                                break;
                            case ItemTypes.Currency:
                            case ItemTypes.KeyItem:
                            case ItemTypes.Permit:
                                // Currency, key items and permits go to the Treasury location with
                                // id 0, whatever location the order names.
                                PlayerManager.Inst.Inventory.Add(tmpItemData, PlayerData.Inventory.LOCATION_TYPES.Treasury, 0, null, orderList[finishedProductIndexList[i]].condition, orderList[finishedProductIndexList[i]].quality);
                                break;
                        }
                    }
                    PlayerManager.Inst.Inventory.SetDataChanged();

                    string productName = LocalizationManager.Inst.GetLocalizedValue(tmpItemData.ShortName);
                    string factoryName = LocalizationManager.Inst.GetLocalizedValue(ProductionFacilityDataManager.Inst.GetShortnameByID(orderList[finishedProductIndexList[i]].factoryID));
                    string targetPortName = LocalizationManager.Inst.GetLocalizedValue(PortsTravelDataManager.Inst.GetShortNameByID(orderList[finishedProductIndexList[i]].locationId));
                    // The localized template gets amount, product name, factory name and port name
                    // as arguments 0 to 3.
                    string finishText = string.Format(LocalizationManager.Inst.GetLocalizedValue("industry_product_complete_message"), orderList[finishedProductIndexList[i]].amount, productName, factoryName, targetPortName);
                    MessageSystem.GetInstance().AddMessage(MessageSystem.MessageType.Trading, finishText);

                    KillFeedManager.inst.BroadcastProductionFinishMessage(tmpItemData, finishText, tmpItemID);

                    // Triggered on every delivery.
                    PlayerManager.Inst.achievements.TriggerCustomAchievementOnAPIKey("ACH_HOME_MADE");

                    // After delivery, a repeat order restarts with no limit, a batch order counts
                    // down, and any other order is removed. The timer is reset before the inputs
                    // are checked, so an order that goes to NotSufficientMat later starts with a
                    // full timer.
                    if (orderList[finishedProductIndexList[i]].isRepeat) 
                    {
                        orderList[finishedProductIndexList[i]].produceTime = orderList[finishedProductIndexList[i]].maxProduceTime;
                        if (TryConsumeInputMaterial(orderList[finishedProductIndexList[i]]))
                        {
                            orderList[finishedProductIndexList[i]].status = ProduceProcessStatus.InProgress;
                            BroadcastProductionStartMessage(orderList[finishedProductIndexList[i]].itemID, orderList[finishedProductIndexList[i]].amount, orderList[finishedProductIndexList[i]].factoryID);
                        }
                        else
                            orderList[finishedProductIndexList[i]].status = ProduceProcessStatus.NotSufficientMat;
                    }
                    else if (orderList[finishedProductIndexList[i]].currentBatch > 1)
                    {
                        // A currentBatch of 3 gives three runs in all. The run that ends when it
                        // is 1 leads to removal.
                        orderList[finishedProductIndexList[i]].currentBatch--;
                        orderList[finishedProductIndexList[i]].produceTime = orderList[finishedProductIndexList[i]].maxProduceTime;
                        if (TryConsumeInputMaterial(orderList[finishedProductIndexList[i]]))
                        {
                            orderList[finishedProductIndexList[i]].status = ProduceProcessStatus.InProgress;
                            BroadcastProductionStartMessage(orderList[finishedProductIndexList[i]].itemID, orderList[finishedProductIndexList[i]].amount, orderList[finishedProductIndexList[i]].factoryID);
                        }
                        else
                            orderList[finishedProductIndexList[i]].status = ProduceProcessStatus.NotSufficientMat;
                    }
                    else 
                    {
                        // RemoveOrder closes the gap in the ranks and calls Reorder, which may
                        // start the next queued order.
                        RemoveOrder(orderList[finishedProductIndexList[i]].factoryID, orderList[finishedProductIndexList[i]].order);
                    }
                }
            }
            // Replaced with a new list so the next tick starts with no indices.
            finishedProductIndexList = new List<int>();
        }
    }
    /// <summary>
    /// When it succeeds it takes the inputs: it removes the chosen items
    /// from inventory, records them on the order so they can be refunded, sets the quality if it is
    /// still unknown, and charges inputCost. Callers must treat true as "inputs consumed".
    /// </summary>
    private bool TryConsumeInputMaterial(IndustryProductOrder order)
    {
        // This pause check is what stops Reorder and the restart code from starting orders.
        if (isPauseProduct && !isProductPanelOpen)
            return false;
        // If this order is marked at its location by an earlier failed scan, it is rejected
        // without scanning again; the mark is added on failure below.
        if (PlayerManager.Inst.PortFacilities.IsCacheMatCheckedOrder(order.locationId, order.uniqueID))
            return false;
        // Currency is checked before any items are picked, so nothing is removed when the player
        // can't pay.
        if (PlayerManager.Inst.Inventory.GetCurrency("currency1") < order.inputCost)
            return false;

        List<PlayerData.Inventory.ItemSaveData> portStorage = PlayerManager.Inst.Inventory.GetItemInLocation(new PlayerData.Inventory.ItemLocation(order.inputLocation, order.inputLocationId));
        List<int> finalItemUUIDList = new List<int>();
        List<bool> requestInputMaterialsIsCalculateQuality = new List<bool>();
        // Greedy match, one requirement at a time. A storage item, known by UUID, can count for
        // only one requirement, and it must match the id and one of the allowed qualities. For
        // example, a requirement of 2 takes the first two matching items found in storage.
        for (int i = 0; i < order.requestInputMaterialsID.Count; i++) 
        {
            int tmpAmount = order.requestInputMaterialsAmount[i];
            bool tmpIsMaterialEnoughFlag = false;
            foreach (PlayerData.Inventory.ItemSaveData storageItem in portStorage) 
            {
                if (!finalItemUUIDList.Contains(storageItem.UUID) && order.requestInputMaterialsID[i] == storageItem.Id && order.requestInputMaterialsQuality[i].Contains(storageItem.CurrentQuality))
                {
                    finalItemUUIDList.Add(storageItem.UUID);
                    // Kept parallel to finalItemUUIDList, so each picked item knows whether it
                    // counts toward the quality average.
                    requestInputMaterialsIsCalculateQuality.Add(order.requestInputMaterialsIsCalculateQuality[i]);
                    tmpAmount--;
                    if (tmpAmount <= 0) 
                    {
                        tmpIsMaterialEnoughFlag = true;
                        break;
                    }
                }
            }
            // One unmet requirement fails the whole check. Nothing has been removed from inventory
            // yet, so no rollback is needed.
            if( ! tmpIsMaterialEnoughFlag) 
            {
                PlayerManager.Inst.PortFacilities.AddCacheMatCheckedOrder(order.locationId, order.GetUniqueID());
                BroadcastProductionNotEnoughMaterialMessage(order.itemID, order.amount, order.factoryID);
                return false;
            }
        }
        // New lists replace the record of the previous run, so StopOrder refunds only what this
        // run took.
        order.inputMaterialsID = new List<string>();
        order.inputMaterialsCondition = new List<ItemCondition>();
        order.inputMaterialsQuality = new List<ItemQuality>();
        int totalQuality = 0;
        int itemCount = 0;
        for (int i = 0; i < finalItemUUIDList.Count; i++) 
        {
            PlayerData.Inventory.ItemSaveData tmpData = PlayerManager.Inst.Inventory.GetItemSaveDataByUUID(finalItemUUIDList[i].ToString());
            order.inputMaterialsID.Add(tmpData.Id);
            order.inputMaterialsCondition.Add(tmpData.CurrentCondition);
            order.inputMaterialsQuality.Add(tmpData.CurrentQuality);
            if (requestInputMaterialsIsCalculateQuality[i]) 
            {
                totalQuality += (int)tmpData.CurrentQuality;
                itemCount++;
            }

            PlayerManager.Inst.Inventory.RemoveItemByUUID(finalItemUUIDList[i]);
            GUINotificationManager.Inst.RemoveItemNotify(tmpData.Id);
        }
        // Quality is worked out only while unknown, so later repeat and batch runs keep the first
        // result. It is the rounded mean of the counted items, kept within 0 to 9; qualities 3, 4
        // and 4 give 11/3 = 3.67, which rounds to 4.
        if (order.quality == ItemQuality.unknow) 
        {
            int resultQuality = Mathf.Clamp(Mathf.RoundToInt((float)totalQuality / (float)itemCount), 0, 9);
            order.quality = (ItemQuality)resultQuality;
        }

        // Charges inputCost and shows the new currency total on the panel.
        PlayerManager.Inst.Inventory.RemoveCurrency("currency1", order.inputCost);
        PlayerManager.Inst.Inventory.SetDataChanged();
        PersistencePanel.Inst.SetCurrencyAmount(PlayerManager.Inst.Inventory.GetCurrency("currency1"));

        return true;
    }
    private bool IsTargatLocationAvailable(IndustryProductOrder order)
    {
        // Says whether the full amount of the order's output fits at its destination. Types with
        // no room limit pass straight away, and unlisted types never pass.
        ItemData tmpItemData = GameItemManager.Inst.GetItemData(order.itemID);
        switch (tmpItemData.Type)
        {
            case ItemTypes.Currency:
            case ItemTypes.KeyItem:
            case ItemTypes.Permit:
            case ItemTypes.Officer:
                return true;
            case ItemTypes.Literature:
            case ItemTypes.Consumable:
            case ItemTypes.ShipPart:
            case ItemTypes.Component:
            case ItemTypes.Material:
            case ItemTypes.Resource:
            case ItemTypes.Goods:
            case ItemTypes.Valuable:
                // Capacity comes from precomputed warehouse figures for the order's locationId.
                PlayerData.PortFacilities.WarehouseCalculationForFactory tmpWarehouseData = PlayerManager.Inst.PortFacilities.GetPreCalculateWarehouseData(order.locationId);

                // For stackable items, room is free slots times stack size plus what is left in
                // existing stacks of the same item. 2 free slots, stack size 50 and 10 left in a
                // partial stack allow 110 units. Non-stackable items need one free slot per unit.
                if(tmpItemData.StackSize > 1) 
                {
                    int tmpAmountSpace = (tmpWarehouseData.availabelSlot * tmpItemData.StackSize);
                    if (tmpWarehouseData.availbleStackByItemID.ContainsKey(order.itemID))
                    {
                        tmpAmountSpace += tmpWarehouseData.availbleStackByItemID[order.itemID];
                    }
                    return order.amount <= tmpAmountSpace;
                }
                else
                    return order.amount <= tmpWarehouseData.availabelSlot;

            case ItemTypes.Airframe:
                string tmpStreamingAssetsNameByID = PortsTravelDataManager.Inst.GetStreamAssetsNameByID(order.locationId);
                Facilities.PortFacilities tmpPortfacilities = Facilities.PortFacilities.GetPortFacilitie(tmpStreamingAssetsNameByID);
                int tmpBasicHanger = 0;
                // Passes only while the returned hangar figure is below the basic figure given
                // back through the out parameter; amount is not used here.
                int tmpCalculateHanger = FacilitiesExtension.GetHangarSpace(tmpStreamingAssetsNameByID, order.locationId, tmpPortfacilities, out tmpBasicHanger);
                return tmpCalculateHanger < tmpBasicHanger;

            default:
                return false;
        }

    }
    /// <summary>
    /// Closes the gap in the ranks. Removing rank 1 from ranks 0 to 3 turns ranks 2 and 3 into 1
    /// and 2. The loop walks the sorted copy, so removing the entry from orderList does not shift
    /// its indices.
    /// </summary>
    public void RemoveOrder(string factoryID, int order , bool reorder = true) 
    {
        List<IndustryProductOrder> tmpOrderList = GetFactoryOrderList(factoryID);
        for (int tmpRemoveIndex = tmpOrderList.Count - 1; tmpRemoveIndex >= 0; tmpRemoveIndex--)
        {
            if (tmpRemoveIndex > order)
                tmpOrderList[tmpRemoveIndex].order--;
            else if (tmpRemoveIndex == order)
                orderList.Remove(tmpOrderList[tmpRemoveIndex]);
        }
        if(reorder)
            Reorder(factoryID);
    }
    /// <summary>
    /// Scratch fields that GetProduceableSlot overwrites on each call.
    /// </summary>
    int tmpUpgradeTime = 0;
    Facilities.PortFacilities tmpPortFacilities;
    UpgradableFacilityData tmpUpgradeData;
    /// <summary>
    /// Get produceable slot for targat order
    /// </summary>
    /// <param name="orderData">target order data</param>
    /// <returns>slot amount</returns>
    public int GetProduceableSlot(IndustryProductOrder orderData)
    {
        // The upgrade count is used minus one as an index into UpgradedValue, so count 1 reads
        // element 0.
        tmpUpgradeTime = PlayerManager.Inst.PortFacilities.GetUpgradableFacilityUpgradeTimeByFacilityId(orderData.portName, orderData.facilityId);
        tmpPortFacilities = Facilities.PortFacilities.GetPortFacilitie(orderData.portName);
        tmpUpgradeData = tmpPortFacilities.GetUpgradableFacilityDataByIndex(orderData.facilityId);

        return tmpUpgradeData.UpgradedValue[tmpUpgradeTime - 1];
    }

    /// <summary>
    /// Sends a localized start message, with amount, product and factory as arguments 0 to 2, to
    /// the message log and the kill feed.
    /// </summary>
    private void BroadcastProductionStartMessage(string itemID, int amount , string factoryID) 
    {
        ItemData tmpItemData = GameItemManager.Inst.GetItemData(itemID);
        string productName = LocalizationManager.Inst.GetLocalizedValue(tmpItemData.ShortName);
        string factoryName = LocalizationManager.Inst.GetLocalizedValue(ProductionFacilityDataManager.Inst.GetShortnameByID(factoryID));
        string killText = string.Format(LocalizationManager.Inst.GetLocalizedValue("industry_product_start_message"), amount, productName, factoryName);
        MessageSystem.GetInstance().AddMessage(MessageSystem.MessageType.Trading, killText);

        KillFeedManager.inst.BroadcastProductionStartMessage(tmpItemData, killText);
    }
    /// <summary>
    /// Same path as the start message, for an order that could not find its inputs. It is sent only
    /// when a scan actually runs and fails, not when the cached mark skips the scan.
    /// </summary>
    private void BroadcastProductionNotEnoughMaterialMessage(string itemID, int amount, string factoryID)
    {
        ItemData tmpItemData = GameItemManager.Inst.GetItemData(itemID);
        string productName = LocalizationManager.Inst.GetLocalizedValue(tmpItemData.ShortName);
        string factoryName = LocalizationManager.Inst.GetLocalizedValue(ProductionFacilityDataManager.Inst.GetShortnameByID(factoryID));
        string killText = string.Format(LocalizationManager.Inst.GetLocalizedValue("industry_product_not_enough_mat_message"), amount, productName, factoryName);
        MessageSystem.GetInstance().AddMessage(MessageSystem.MessageType.Trading, killText);

        KillFeedManager.inst.BroadcastProductionNotEnoughMaterialMessage(tmpItemData, killText);
    }
}
/// <summary>
/// One production order, saved through Databox. The manager reads and changes its fields directly.
/// </summary>
[System.Serializable]
[DataboxType(Name = "IndustryProductOrder")]
public class IndustryProductOrder : DataboxType
{
    [SerializeField]
    public float produceTime = 0f;
    [SerializeField]
    public float maxProduceTime = 0f;
    [SerializeField]
    public string factoryID;
    [SerializeField]
    public string portName;
    [SerializeField]
    public int facilityId = 0;
    [SerializeField]
    public string itemID;
    [SerializeField]
    public int amount = 0;
    [SerializeField]
    public int currentBatch = 0;
    [SerializeField]
    public int maxBatch = 0;
    [SerializeField]
    public ItemQuality quality;
    [SerializeField]
    public ItemCondition condition;
    [SerializeField]
    public ProduceProcessStatus status;
    [SerializeField]
    public int order = 0;
    [SerializeField]
    public PlayerData.Inventory.LOCATION_TYPES location;
    [SerializeField]
    public int locationId = 0;

    [SerializeField]
    public int inputCost = 0;
    [SerializeField]
    public PlayerData.Inventory.LOCATION_TYPES inputLocation;
    [SerializeField]
    public int inputLocationId = 0;
    [SerializeField]
    public bool isIgnoreQualityControl = false;
    [SerializeField]
    public bool isRepeat = false;

    [SerializeField]
    public List<string> requestInputMaterialsID = new List<string>();
    [SerializeField]
    public List<List<ItemQuality>> requestInputMaterialsQuality = new List<List<ItemQuality>>();
    [SerializeField]
    public List<int> requestInputMaterialsAmount = new List<int>();
    [SerializeField]
    public List<bool> requestInputMaterialsIsCalculateQuality = new List<bool>();
    [SerializeField]
    public List<string> inputMaterialsID = new List<string>();
    [SerializeField]
    public List<ItemQuality> inputMaterialsQuality = new List<ItemQuality>();
    [SerializeField]
    public List<ItemCondition> inputMaterialsCondition = new List<ItemCondition>();
    public int tmpProcessOrder = 0;
    public bool isNeedReload = false;
    //----cache----

    public int uniqueID = 0;
    public override void DrawEditor(DataboxObject _databox)
    {
        // Shows the main fields as read-only labels.
        using (new GUILayout.VerticalScope())
        {
            GUILayout.Label("ProduceTime : " + produceTime.ToString());
            GUILayout.Label("MaxProduceTime : " + maxProduceTime.ToString());
            GUILayout.Label("FactoryID : " + factoryID);
            GUILayout.Label("ItemID : " + itemID);
            GUILayout.Label("Amount : " + amount.ToString());
            GUILayout.Label("Quality : " + quality.ToString());
            GUILayout.Label("Condition : " + condition.ToString());
            GUILayout.Label("Status : " + status.ToString());
            GUILayout.Label("Order : " + order.ToString());
            GUILayout.Label("Location : " + location.ToString());
            GUILayout.Label("LocationId : " + locationId.ToString());
            GUILayout.Label("Input Location : " + inputLocation.ToString());
            GUILayout.Label("Input LocationId : " + inputLocationId.ToString());
        }
    }

    public int GetUniqueID() 
    {
        // Hashes the joined input ids plus the item id once and caches the result. Later changes
        // to inputMaterialsID do not change it, and a hash of exactly 0 is worked out again on
        // every call.
        if (uniqueID == 0)
        {
            string tmpKey = "";
            foreach (string tmpID in inputMaterialsID)
            {
                tmpKey += tmpID;
            }
            tmpKey += itemID;
            uniqueID = tmpKey.GetHashCode();
        }
        return uniqueID;
    }
}
