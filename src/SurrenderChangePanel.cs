/*
 * Runs the surrender payment screen, where the player pays a surrender charge. Officer trait
 * bonuses adjust the charge, and the player covers it partly with cargo items moved into a loot
 * pile and the rest in currency1. OpenPanel computes the charge, resets state and caches the
 * merged cargo of the active ship and up to two escorts. Clicking a cell moves one item between
 * the cargo and loot dictionaries through MoveTo; UpdatePage then rebuilds both grids, and
 * UpdateButtonTextAndState recomputes the currency part and the pay button. The methods shown
 * change the real inventory only in ClosePanel, which removes the loot UUIDs and the currency part
 * and then runs the callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameData.ShipParts;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SurrenderChangePanel : MonoBehaviour
{
    private bool panelActive = false;

    [Header("Setup")]
    [SerializeField] private UiTransitionComponent uiTransitionComponent;

    [Header("Config")]
    private int playerCargoCountPerPage = 30;
    /// <summary>
    /// Cells per page in the loot grid; 33 loot stacks give ceil(33/32) = 2 pages.
    /// </summary>
    private int lootCountPerPage = 32;


    [SerializeField] private TextMeshProUGUI cargoSpaceText;

    [SerializeField] private TextMeshProUGUI  playerCargoPageText;
    [SerializeField] private TextMeshProUGUI  lootPageText;

    [SerializeField] private Button transferAllButton;
    [SerializeField] private Button payAndLeaveButton;

    /// <summary>
    /// Page numbers are 1-based; ChangePlayerPage and ChangeLootPage clamp them to 1..last page,
    /// and forced updates raise them to at least 1.
    /// </summary>
    private int playerCargoCurrentPage = 0;
    private int lootCurrentPage = 0;

    private int playerCargoLastPage = 0;
    private int lootLastPage = 0;

    /// <summary>
    /// UpdatePage enables index 0 only when an earlier page exists and index 1 only when a later
    /// page exists, so each array needs at least two entries.
    /// </summary>
    [SerializeField] private Button[] playerCargoPageNavObjects;
    [SerializeField] private Button[] lootPageNavObjects;

    [SerializeField] private InventoryItemToggle GridPrefab;



    /// <summary>
    /// Each map goes from a stack's key UUID to its item ID. The matching StackList map below sends
    /// the same key to the UUIDs in that stack. Each pair must keep the same key set, because
    /// paging and pricing look one up with keys taken from the other.
    /// </summary>
    Dictionary<int, string> playerShipInventory = new Dictionary<int, string>();
    Dictionary<int, string> lootDict = new Dictionary<int, string>();

    Dictionary<int, List<int>> playerItemStackList = new Dictionary<int, List<int>>();
    Dictionary<int, List<int>> lootDictStackList = new Dictionary<int, List<int>>();

    [SerializeField] private Transform playerCargoGridContentGrp;

    [SerializeField] private Transform lootGridContentGrp;


    [SerializeField] private TextMeshProUGUI currentPlayerEagleValueText;
    [SerializeField] private TextMeshProUGUI lootValueText;
    [SerializeField] private TextMeshProUGUI currentEagleValueText;
    [SerializeField] private TextMeshProUGUI totalValueText;

    UnityAction closePopupCallback;

    /// <summary>
    /// The charge after OpenPanel's officer trait adjustments; it is compared against loot value
    /// plus eagleValue.
    /// </summary>
    private int surrenderValueRequired = 0;

    /// <summary>
    /// eagleValue is the currency1 part still owed after loot, clamped by UpdateButtonTextAndState
    /// to 0..playerEagle. playerEagle is the balance read when the panel opens.
    /// </summary>
    private int eagleValue;
    private int playerEagle;


    /// <summary>
    /// Set by ClickPayAndLeave so that a second click cannot run ClosePanel and deduct again; Reset
    /// clears it on the next opening.
    /// </summary>
    bool isAlreadyPay = false;
    /// <summary>
    /// Percent bonuses are summed and applied first, then flat bonuses are added, and each int cast
    /// truncates toward zero. Example: 1000 with percent bonuses -10 and -5 gives 1000 * -15 / 100
    /// = -150, so 850, and a flat bonus of 20 makes 870. Reset runs afterwards and clears the
    /// callback, so SetClosePopupCallback must be called after OpenPanel.
    /// </summary>
    public void OpenPanel(int surrenderValueRequiredIn)
    {
        surrenderValueRequired = surrenderValueRequiredIn;

        float percntOffset = 0;

        List<float> percentBonusList = PlayerManager.Inst.Officers.GetGlobalTraitBonusList(PerformanceTypes.SurrenderPenalty, ModTypes.Percent);
        for (int i = 0; i < percentBonusList.Count; ++i)
        {
            percntOffset += percentBonusList[i];
        }
        float percentValue = ((float)surrenderValueRequired) * percntOffset / 100;
        surrenderValueRequired += (int)percentValue;

        float amountOffset = 0;

        List<float> amountBonusList = PlayerManager.Inst.Officers.GetGlobalTraitBonusList(PerformanceTypes.SurrenderPenalty, ModTypes.Amount);
        for (int i = 0;i < amountBonusList.Count;++i)
        {
            amountOffset += amountBonusList[i];
        }

        surrenderValueRequired += (int)amountOffset;


        panelActive = true;
        Reset();

        CachingPlayerInventory();
        // Forced updates put the cargo grid on the page holding the last stack and the loot grid
        // on its last page.
        UpdatePage(SurrenderChargeUiGrp.PlayerCargo, true);
        UpdatePage(SurrenderChargeUiGrp.Loot, true);

        // eagleValue and the button states are first computed when the transition-in finishes;
        // until then eagleValue is the 0 set by Reset.
        uiTransitionComponent.PlayTransitionIn(
            () => 
            {
            UpdateButtonTextAndState();
            },
        false);
    }

    /// <summary>
    /// Merges the cargo of the active ship and each assigned escort into one dictionary, where
    /// index -1 means no escort. An escort entry whose key is already present replaces the earlier
    /// one. The sorted stacks and their UUID lists both come from GetSortedItemsDataDict.
    /// </summary>
    private void CachingPlayerInventory()
    {
        playerShipInventory.Clear();
        playerItemStackList.Clear();

        Dictionary<int, string> playerShipItems = PlayerManager.Inst.Inventory.GetShipCargoItems(PlayerManager.Inst.Profile.ActiveShip);
        if (PlayerManager.Inst.Profile.FirstEscortShipIndex != -1)
        {
            Dictionary<int, string> escortShipItems = PlayerManager.Inst.Inventory.GetShipCargoItems(PlayerManager.Inst.Profile.FirstEscortShipIndex);

            foreach (var kvp in escortShipItems)
            {
                playerShipItems[kvp.Key] = kvp.Value;
            }
        }

        if (PlayerManager.Inst.Profile.SecondEscortShipIndex != -1)
        {
            Dictionary<int, string> escortShipItems = PlayerManager.Inst.Inventory.GetShipCargoItems(PlayerManager.Inst.Profile.SecondEscortShipIndex);

            foreach (var kvp in escortShipItems)
            {
                playerShipItems[kvp.Key] = kvp.Value;
            }
        }


        playerShipInventory = playerShipItems.GetSortedItemsDataDict(out playerItemStackList);
    }

    /// <summary>
    /// Total slots are the active ship's total cargo space plus, for each assigned escort, its
    /// airframe cargo and the CargoSpace of its Storage and Protection parts. Example: 20 on the
    /// main ship plus an escort frame of 6 with a Storage part of 4 gives 30.
    /// </summary>
    private int GetCargoTotalSlot()
    {
        int slot = PlayerManager.Inst.Airship.GetPlayerShip().PerformanceSystem.GetTotalCargoSpace();

        int firstShipCargo = 0;
        if (PlayerManager.Inst.Profile.FirstEscortShipIndex != -1)
        {
            List<PartSaveData> firstEscortPart = PlayerManager.Inst.Airship.GetShipPart(PlayerManager.Inst.Profile.FirstEscortShipIndex);
            firstShipCargo += AirframesManager.Inst.GetCargoByID(PlayerManager.Inst.Airship.AllShipsData()[PlayerManager.Inst.Profile.FirstEscortShipIndex].FrameId);

            foreach (PartSaveData partSaveData in firstEscortPart)
            {
                BasePartData baseData = PartManager.Inst.GetPartData(partSaveData.Type, partSaveData.PartID);
                if (partSaveData.Type == PartTypes.Storage)
                {
                    firstShipCargo += (baseData as StoragePartData).CargoSpace;
                }
                else if (partSaveData.Type == PartTypes.Protection)
                {
                    firstShipCargo += (baseData as ProtectionPartData).CargoSpace;
                }
            }

            slot += firstShipCargo;
        }

        int secondShipCargo = 0;
        if (PlayerManager.Inst.Profile.SecondEscortShipIndex != -1)
        {
            List<PartSaveData> firstEscortPart = PlayerManager.Inst.Airship.GetShipPart(PlayerManager.Inst.Profile.SecondEscortShipIndex);

            secondShipCargo += AirframesManager.Inst.GetCargoByID(PlayerManager.Inst.Airship.AllShipsData()[PlayerManager.Inst.Profile.SecondEscortShipIndex].FrameId);

            foreach (PartSaveData partSaveData in firstEscortPart)
            {
                BasePartData baseData = PartManager.Inst.GetPartData(partSaveData.Type, partSaveData.PartID);
                if (partSaveData.Type == PartTypes.Storage)
                {
                    secondShipCargo += (baseData as StoragePartData).CargoSpace;
                }
                else if (partSaveData.Type == PartTypes.Protection)
                {
                    secondShipCargo += (baseData as ProtectionPartData).CargoSpace;
                }
            }

            slot += secondShipCargo;
        }

        return slot;
    }

    /// <summary>
    /// Clears the notifications for the loot item IDs and removes every UUID in the loot stacks
    /// from the inventory. It then deducts eagleValue of currency1, marks the inventory changed,
    /// refreshes the shown balance and runs the callback. Items moved back to cargo stay in the
    /// inventory, because only loot stacks are removed.
    /// </summary>
    public void ClosePanel()
    {
        panelActive = false;

        uiTransitionComponent.PlayTransitionOut();

        foreach (KeyValuePair<int, string> idx in lootDict)
        {
            GUINotificationManager.Inst.RemoveItemNotify(idx.Value);
        }


        foreach (KeyValuePair<int, List<int>> kvp in lootDictStackList)
        {
            foreach (int UUID in kvp.Value)
            {
                PlayerManager.Inst.Inventory.RemoveItemByUUID(UUID);
            }
        }

        PlayerManager.Inst.Inventory.RemoveCurrency("currency1", eagleValue);

        PlayerManager.Inst.Inventory.SetDataChanged();
        PersistencePanel.Inst.SetCurrencyAmount(PlayerManager.Inst.Inventory.GetCurrency("currency1"));

        closePopupCallback?.Invoke();
    }

    public void SetClosePopupCallback(UnityAction callback)
    {
        closePopupCallback = callback;
    }

    /// <summary>
    /// Clears per-opening state; playerItemStackList is left to CachingPlayerInventory, which
    /// OpenPanel calls right after.
    /// </summary>
    private void Reset()
    {
        closePopupCallback = null;

        playerShipInventory.Clear();
        lootDict.Clear();
        lootDictStackList.Clear();

        eagleValue = 0;
        playerEagle = PlayerManager.Inst.Inventory.GetCurrency("currency1");
        currentPlayerEagleValueText.text = playerEagle.ToString("N0");

        isAlreadyPay = false;
    }
    /// <summary>
    /// Rebuilds one grid from scratch. It destroys the old cells, recomputes the page count and nav
    /// buttons, then spawns a cell for each stack on the current page and wires its click to
    /// OnGridClick.
    /// </summary>
    void UpdatePage(SurrenderChargeUiGrp uiGrp, bool forceUpdateCurrentPage = false)
    {
        if(uiGrp == SurrenderChargeUiGrp.PlayerCargo)
        {
            // Cargo cells are marked by escort according to their position. The escort capacities
            // are recomputed here the same way as in GetCargoTotalSlot, and the first escort's
            // range starts right after the main ship's cargo space.
            int FirstEscortStart = 0;
            int SecondEscortStart = 0;

            int firstShipCargo = 0;
            int secondShipCargo = 0;

            FirstEscortStart = PlayerManager.Inst.Airship.GetPlayerShip().PerformanceSystem.GetTotalCargoSpace();

            if (PlayerManager.Inst.Profile.FirstEscortShipIndex != -1)
            {
                List<PartSaveData> firstEscortPart = PlayerManager.Inst.Airship.GetShipPart(PlayerManager.Inst.Profile.FirstEscortShipIndex);

                firstShipCargo = AirframesManager.Inst.GetCargoByID(PlayerManager.Inst.Airship.AllShipsData()[PlayerManager.Inst.Profile.FirstEscortShipIndex].FrameId);

                foreach (PartSaveData partSaveData in firstEscortPart)
                {
                    BasePartData baseData = PartManager.Inst.GetPartData(partSaveData.Type, partSaveData.PartID);
                    if (partSaveData.Type == PartTypes.Storage)
                    {
                        firstShipCargo += (baseData as StoragePartData).CargoSpace;
                    }
                    else if(partSaveData.Type == PartTypes.Protection)
                    {
                        firstShipCargo += (baseData as ProtectionPartData).CargoSpace;
                    }
                }
            }

            if (PlayerManager.Inst.Profile.SecondEscortShipIndex != -1)
            {
                List<PartSaveData> firstEscortPart = PlayerManager.Inst.Airship.GetShipPart(PlayerManager.Inst.Profile.SecondEscortShipIndex);

                secondShipCargo = AirframesManager.Inst.GetCargoByID(PlayerManager.Inst.Airship.AllShipsData()[PlayerManager.Inst.Profile.SecondEscortShipIndex].FrameId);

                foreach (PartSaveData partSaveData in firstEscortPart)
                {
                    BasePartData baseData = PartManager.Inst.GetPartData(partSaveData.Type, partSaveData.PartID);
                    if (partSaveData.Type == PartTypes.Storage)
                    {
                        secondShipCargo += (baseData as StoragePartData).CargoSpace;
                    }
                    else if (partSaveData.Type == PartTypes.Protection)
                    {
                        secondShipCargo += (baseData as ProtectionPartData).CargoSpace;
                    }
                }
            }


            int numOccupySlot = 0;
            int numCargoTotalSlot = 0;
            FetchCargoSpaceInfo(out numOccupySlot, out numCargoTotalSlot);

            // A forced update shows the page that holds the last occupied stack. Example: 45
            // stacks at 30 per page gives ceil(1.5) = 2; 0 stacks gives 0, which is raised to 1.
            if(forceUpdateCurrentPage)
            {
                playerCargoCurrentPage = Mathf.CeilToInt((float)numOccupySlot / (float)playerCargoCountPerPage);
                playerCargoCurrentPage = Mathf.Max(1, playerCargoCurrentPage);
            }

            // The page count follows total slots, not occupied ones, so empty pages can follow the
            // last stack.
            playerCargoLastPage = Mathf.CeilToInt((float)numCargoTotalSlot / (float)playerCargoCountPerPage);
            playerCargoLastPage = Mathf.Max(1, playerCargoLastPage);

            for (int i = playerCargoGridContentGrp.childCount - 1; i >= 0; i--)
            {
                Destroy(playerCargoGridContentGrp.GetChild(i).gameObject);
            }

            playerCargoPageNavObjects[0].interactable = playerCargoCurrentPage > 1;
            playerCargoPageNavObjects[1].interactable = playerCargoCurrentPage < playerCargoLastPage;

            // The count turns red once occupied stacks reach or pass the slot total.
            if (numOccupySlot < numCargoTotalSlot)
            {
                cargoSpaceText.SetText(
                    "<style=\"darkgray2\">( {0}/{1} )</style>",
                    numOccupySlot,
                    numCargoTotalSlot);
            }
            else
            {
                cargoSpaceText.SetText(
                    "<style=\"red2\">( {0}/{1} )</style>",
                    numOccupySlot,
                    numCargoTotalSlot);
            }

            playerCargoPageText.SetText("<style=\"darkgray2\">{0}/{1}</style>",
                playerCargoCurrentPage,
                playerCargoLastPage
                );

            // Page 2 at 30 per page covers indices 30..59, cut short at the last stack; if there
            // are fewer stacks than begin, no cells are spawned.
            int begin = (playerCargoCurrentPage - 1) * playerCargoCountPerPage;

            int end = Mathf.Min(playerCargoCurrentPage * playerCargoCountPerPage - 1, playerShipInventory.Count - 1);
            
            for (int i = begin; i <= end; i++)
            {
                // ElementAt walks the dictionary's enumeration order, and the escort ranges below
                // are judged by that position.
                int key = playerShipInventory.ElementAt(i).Key;

                InventoryItemToggle spawnedItem = SpawnInventoryItemToggle(key, playerShipInventory[key], playerItemStackList[key].Count, playerCargoGridContentGrp);

                // The lambda reads spawnedItem.UUID at click time. It equals key because
                // SpawnInventoryItemToggle sets it for non-empty items, and each loop pass
                // captures its own cell.
                spawnedItem.NormalButton.onClick.AddListener(() =>
                {
                    OnGridClick(spawnedItem.UUID, SurrenderChargeUiGrp.PlayerCargo);
                });

                spawnedItem.SetButtonState(InventoryItemToggle.ButtonState.Normal);

                // Example: main ship space 20, first escort 10, second 8. Indices 20..29 get the
                // first escort mark, 30..37 the second, and indices below 20 stay unmarked.
                if (firstShipCargo > 0 || secondShipCargo > 0)
                {
                    if(i >= FirstEscortStart && i < FirstEscortStart + firstShipCargo)
                    {
                        spawnedItem.SetFisrtEscort();
                    }
                    else if (i >= FirstEscortStart + firstShipCargo && i < FirstEscortStart + firstShipCargo + secondShipCargo)
                    {
                        spawnedItem.SetSecondEscort();
                    }
                }
            }
        }
        else if(uiGrp == SurrenderChargeUiGrp.Loot)
        {
            // Loot has no slot limit, so its page count follows the stack count, and a forced
            // update jumps to the last page.
            lootLastPage = Mathf.CeilToInt((float)lootDict.Count / (float)lootCountPerPage);
            lootLastPage = Mathf.Max(1, lootLastPage);

            if (forceUpdateCurrentPage)
            {
                lootCurrentPage = lootLastPage;
            }

            for (int i = lootGridContentGrp.childCount - 1; i >= 0; i--)
            {
                Destroy(lootGridContentGrp.GetChild(i).gameObject);
            }

            lootPageNavObjects[0].interactable = lootCurrentPage > 1;
            lootPageNavObjects[1].interactable = lootCurrentPage < lootLastPage;

            lootPageText.SetText("<style=\"darkgray2\">{0}/{1}</style>",
                lootCurrentPage,
                lootLastPage
                );

            int begin = (lootCurrentPage - 1) * lootCountPerPage;

            int end = Mathf.Min(lootCurrentPage * lootCountPerPage - 1, lootDict.Count - 1);

            for (int i = begin; i <= end; i++)
            {
                int key = lootDict.ElementAt(i).Key;

                InventoryItemToggle spawnedToggle = SpawnInventoryItemToggle(key, lootDict[key], lootDictStackList[key].Count, lootGridContentGrp);
                spawnedToggle.NormalButton.onClick.AddListener(() =>
                {
                    OnGridClick(spawnedToggle.UUID, SurrenderChargeUiGrp.Loot);
                });
            }
        }
    }

    /// <summary>
    /// Activates the clone so it shows even if the prefab is inactive. A null or empty item ID
    /// gives an empty-slot cell with no UUID set.
    /// </summary>
    InventoryItemToggle SpawnInventoryItemToggle(int UUID, string itemID, int stackCount, Transform targetParent)
    {
        InventoryItemToggle spawnedItem = Instantiate(GridPrefab, targetParent);
        spawnedItem.gameObject.SetActive(true);

        if (string.IsNullOrEmpty(itemID))
        {
            spawnedItem.ReloadForEmptySlot();
        }
        else
        {
            spawnedItem.ItemId = itemID;
            spawnedItem.UUID = UUID;
            spawnedItem.SetSprite();
            spawnedItem.ClearAbleNotify.SetNotifyKey("none");
            spawnedItem.SetItemStackCount(stackCount);
        }

        return spawnedItem;
    }

    /// <summary>
    /// The occupied count is the number of stacks, not single items, so a stack of 5 fills one
    /// slot.
    /// </summary>
    void FetchCargoSpaceInfo(out int numOccupySlot, out int numCargoTotalSlot)
    {
        numCargoTotalSlot = GetCargoTotalSlot();
        numOccupySlot = playerShipInventory.Count;
    }

    /// <summary>
    /// Clamped to 1..last page, so stepping past either end keeps the current page.
    /// </summary>
    public void ChangePlayerPage(int pageShift)
    {
        playerCargoCurrentPage = Mathf.Clamp(playerCargoCurrentPage + pageShift, 1, playerCargoLastPage);
        UpdatePage(SurrenderChargeUiGrp.PlayerCargo);
    }

    public void ChangeLootPage(int pageShift)
    {
        lootCurrentPage = Mathf.Clamp(lootCurrentPage + pageShift, 1, lootLastPage);
        UpdatePage(SurrenderChargeUiGrp.Loot);
    }

    /// <summary>
    /// idx is the clicked cell's stack key; any group other than PlayerCargo is treated as loot.
    /// After the move, the part hover detail panel is hidden.
    /// </summary>
    public void OnGridClick(int idx, SurrenderChargeUiGrp grp)
    {
        if(grp == SurrenderChargeUiGrp.PlayerCargo)
        {
            MoveToLoot(idx);
        }
        else
        {
            MoveToCargo(idx);
        }

        PersistencePanel.Inst.PartHoverDetailPanel.SetRenderPanel(false);
    }

    /// <summary>
    /// Sums MedianPrice times stack size over the loot stacks; a stack of 3 items priced 50 adds
    /// 150.
    /// </summary>
    int GetCurrentLootValue()
    {
        int currentValue = 0;

        for(int i = 0; i < lootDict.Keys.Count; ++i)
        {
            int key = lootDict.ElementAt(i).Key;

            string itemID = lootDict[key];
            int itemPrice = GameItemManager.Inst.GetItemData(itemID).MedianPrice;

            currentValue += itemPrice * lootDictStackList[key].Count;
        }

        return currentValue;
    }

    /// <summary>
    /// Adds the current loot value to the eagleValue stored by the last UpdateButtonTextAndState;
    /// it does not recompute that value.
    /// </summary>
    int GetCurrentTotalValue()
    {
        int currentValue = eagleValue;

        int lootValue = 0;
        for (int i = 0; i < lootDict.Keys.Count; ++i)
        {
            int key = lootDict.ElementAt(i).Key;

            string itemID = lootDict[key];
            int itemPrice = GameItemManager.Inst.GetItemData(itemID).MedianPrice;

            lootValue += itemPrice * lootDictStackList[key].Count;
        }
        currentValue += lootValue;

        return currentValue;
    }

    /// <summary>
    /// eagleValue is the charge minus the loot value, clamped to 0..playerEagle. Example: charge
    /// 870, loot 600 and balance 100 give 270, which is clamped to 100. The total of 700 then falls
    /// short and is shown in tomato style.
    /// </summary>
    void UpdateButtonTextAndState()
    {
        eagleValue = surrenderValueRequired - GetCurrentLootValue();

        if(eagleValue > playerEagle)
        {
            eagleValue = playerEagle;
        }
        else if(eagleValue < 0)
        {
            eagleValue = 0;
        }

        currentEagleValueText.text = eagleValue.ToString("N0");

        transferAllButton.interactable = playerShipInventory.Count > 0;

        int currentValue = eagleValue;

        int lootValue = 0;
        for (int i = 0; i < lootDict.Keys.Count; ++i)
        {
            int key = lootDict.ElementAt(i).Key;

            string itemID = lootDict[key];
            int itemPrice = GameItemManager.Inst.GetItemData(itemID).MedianPrice;

            lootValue += itemPrice * lootDictStackList[key].Count;
        }
        currentValue += lootValue;

        lootValueText.text = lootValue.ToString("N0") + "/" + surrenderValueRequired.ToString("N0");

        // Paying is also allowed when the cargo is empty and the whole balance is committed, so a
        // player who hands over everything can leave short of the charge.
        if (currentValue >= surrenderValueRequired || (playerShipInventory.Count <= 0 && eagleValue >= playerEagle))
        {
            payAndLeaveButton.interactable = true;

            totalValueText.text = currentValue.ToString("N0") + "/" + surrenderValueRequired.ToString("N0");
        }
        else 
        {
            payAndLeaveButton.interactable = false;

            totalValueText.text = "<style=\"tomato\">" + currentValue.ToString("N0") + "</style>" + "/" + surrenderValueRequired.ToString("N0");
        }
    }

    /// <summary>
    /// Moves one item, the last UUID of the clicked stack, into loot. The move is refused once loot
    /// plus the stored eagleValue already exceeds the charge; at exact equality one more move is
    /// still accepted.
    /// </summary>
    public void MoveToLoot(int idx)
    {
        if (GetCurrentTotalValue() > surrenderValueRequired)
            return;

        int uuidToMove = playerItemStackList[idx][playerItemStackList[idx].Count - 1];

        string itemID = playerShipInventory[idx];

        playerItemStackList[idx].Remove(uuidToMove);

        // An emptied stack is dropped from both dictionaries so that they keep the same keys.
        if (playerItemStackList[idx].Count <= 0)
        {
            playerShipInventory.Remove(idx);
            playerItemStackList.Remove(idx);
        }

        MoveTo(uuidToMove, itemID, lootDict, lootDictStackList);

        UpdatePage(SurrenderChargeUiGrp.PlayerCargo, true);
        UpdatePage(SurrenderChargeUiGrp.Loot, true);

        UpdateButtonTextAndState();
    }
    /// <summary>
    /// The mirror of MoveToLoot with no value check, so moving an item back to cargo is never
    /// refused.
    /// </summary>
    public void MoveToCargo(int idx)
    {
        int uuidToMove = lootDictStackList[idx][lootDictStackList[idx].Count - 1];

        string itemID = lootDict[idx];

        lootDictStackList[idx].Remove(uuidToMove);

        if (lootDictStackList[idx].Count <= 0)
        {
            lootDict.Remove(idx);
            lootDictStackList.Remove(idx);
        }

        MoveTo(uuidToMove, itemID, playerShipInventory, playerItemStackList);

        UpdatePage(SurrenderChargeUiGrp.PlayerCargo, true);
        UpdatePage(SurrenderChargeUiGrp.Loot, true);

        UpdateButtonTextAndState();
    }

    /// <summary>
    /// Places one UUID into the target dictionaries; an item with StackSize 1 gets its own stack
    /// keyed by its UUID. Otherwise the UUID joins the first non-full same-item, same-quality stack
    /// among all but the last. Failing that, it joins the last such stack if not full, or else
    /// opens a new one. Example with StackSize 5: stacks of 5 and 3 become 5 and 4; stacks of 5 and
    /// 5 get a new stack of 1.
    /// </summary>
    void MoveTo(int uuidToMove, string itemID, Dictionary<int, string> moveToDict, Dictionary<int, List<int>> moveToStackDict)
    {
        int moveAbleCount = GameItemManager.Inst.GetItemData(itemID).StackSize;

        if (moveAbleCount == 1)
        {
            moveToDict.Add(uuidToMove, itemID);

            moveToStackDict.Add(uuidToMove, new List<int> { uuidToMove });
        }
        else
        {
            ItemQuality quality = PlayerManager.Inst.Inventory.GetItemQualityByUUID(uuidToMove.ToString());

            // Quality is read through each stack's key UUID, so a stack matches by its key item's
            // quality.
            List<int> uuidList = moveToDict.Where(x => x.Value == itemID && PlayerManager.Inst.Inventory.GetItemQualityByUUID(x.Key.ToString()) == quality).Select(n => n.Key).ToList();

            if (uuidList.Count > 0)
            {
                for (int i = 0; i < uuidList.Count; ++i)
                {
                    if (i != uuidList.Count - 1)
                    {
                        if (moveToStackDict[uuidList[i]].Count < moveAbleCount)
                        {
                            moveToStackDict[uuidList[i]].Add(uuidToMove);
                            return;
                        }
                    }
                    else
                    {
                        if (moveToStackDict[uuidList[i]].Count >= moveAbleCount)
                        {
                            moveToDict.Add(uuidToMove, itemID);
                            moveToStackDict.Add(uuidToMove, new List<int> { uuidToMove });
                        }
                        else
                        {
                            moveToStackDict[uuidList[i]].Add(uuidToMove);
                        }
                    }
                }
            }
            else
            {
                moveToDict.Add(uuidToMove, itemID);
                moveToStackDict.Add(uuidToMove, new List<int>() { uuidToMove });
            }
        }
    }

    /// <summary>
    /// Walks the cargo stacks from the last key backwards and calls MoveToLoot once per item. Each
    /// call rebuilds both grids and refreshes eagleValue. Once the value check in MoveToLoot trips,
    /// every later call returns without moving anything.
    /// </summary>
    public void ClickTransferAll()
    {
        for(int i = playerItemStackList.Keys.Count - 1; i >= 0; --i)
        {
            var kvp = playerItemStackList.ElementAt(i);

            int stackCount = kvp.Value.Count;
            for(int j = 0;j < stackCount;++j)
            {
                MoveToLoot(kvp.Key);
            }
        }

        UpdatePage(SurrenderChargeUiGrp.PlayerCargo, true);
        UpdatePage(SurrenderChargeUiGrp.Loot, true);

        UpdateButtonTextAndState();
    }
    /// <summary>
    /// Plays the balance-change sound on the main camera and commits through ClosePanel, at most
    /// once per opening.
    /// </summary>
    public void ClickPayAndLeave()
    {
        if(isAlreadyPay)
        {
            return;
        }

        isAlreadyPay = true;

        AkSoundEngine.PostEvent("Play_GUI_Eagle_Balance_Change", CameraManager.Inst.MainCamera.gameObject);

        ClosePanel();
    }
}
