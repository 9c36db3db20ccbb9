/*
 * Runs a post-battle loot screen with two paged grids: one for the player's combined cargo (the
 * active ship plus up to two escorts) and one for the enemy's dropped items. OpenPanel loads both
 * sides into SpoilOfWarItem lists, fills the player list with empty entries up to total cargo
 * capacity, and draws both grids through UpdatePage. Transfers and drops only change these lists
 * in memory and record pending work in listToAdd and dictToRemove. ClosePanel then applies that
 * work to the real inventory, restores voyage state and fires the close callback, so it must
 * follow an Open call.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;


namespace SpoilOfWar
{
    public class SpoilOfWarPanel : MonoBehaviour
    {
        #region --- ATTRIBUTES & VARIABLES ---
        [Header("Setup")]
        [SerializeField]
        private TextMeshProUGUI enemyShipNameText;
        [SerializeField]
        private TextMeshProUGUI cargoSpaceText;
        [SerializeField]
        private TextMeshProUGUI remainingLootText;
        [SerializeField]
        private TextMeshProUGUI playerShipPageText;
        [SerializeField]
        private TextMeshProUGUI enemyShipPageText;
        [SerializeField]
        private Toggle playerShipDropItemToggle;
        [SerializeField]
        private Button enemyShipTransferAllButton;

        [SerializeField]
        private Button[] playerShipPageNavObjects;
        [SerializeField]
        private Button[] enemyShipPageNavObjects;

        [Header("Config")]
        private int itemCountPerPage = 30;
        /// <summary>
        /// Enemy grid page size, used the same way over enemyShipInventory.
        /// </summary>
        private int enemyItemCountPerPage = 48;

        /// <summary>
        /// Indices into playerShipInventory that wait for ClickDropSelection; it clears this list
        /// after each run.
        /// </summary>
        private List<int> playerShipCurrentSelection = new();
        /// <summary>
        /// Indices into enemyShipInventory that wait for ClickTransferSelection; it clears this
        /// list after each run.
        /// </summary>
        private List<int> enemyShipCurrentSelection = new();

        /// <summary>
        /// One entry per cargo slot. Occupied entries sit at the front and empty entries (null
        /// itemID) at the back, and the list length always equals total cargo slots after an open.
        /// </summary>
        private List<SpoilOfWarItem> playerShipInventory = new();
        private List<SpoilOfWarItem> enemyShipInventory = new();

        /// <summary>
        /// One item ID per single unit taken from the loot; ClosePanel adds each one to the active
        /// ship's cargo.
        /// </summary>
        private List<string> listToAdd = new();
        /// <summary>
        /// Maps the UUID of an owned item dropped by the player to its item ID; ClosePanel removes
        /// each UUID from the inventory.
        /// </summary>
        private Dictionary<int, string> dictToRemove = new();

        /// <summary>
        /// Filled by GetSortedItemsDataDict: for each grouped entry, the keys of all units merged
        /// into it.
        /// </summary>
        private Dictionary<int, List<int>> playerItemStackList = new();
        private Dictionary<int, List<int>> enemyDropItemStackList = new();

        /// <summary>
        /// Toggles on the player page now shown, so OnClickDumpItems can switch their mode without
        /// rebuilding the grid.
        /// </summary>
        private List<InventoryItemToggle> playerGridButtons = new();

        private bool panelActive;

        /// <summary>
        /// Page numbers here start at 1; UpdatePage and the Change*Page methods keep them between 1
        /// and the matching last page.
        /// </summary>
        private int playerShipCurrentPage;
        private int enemyShipCurrentPage;
        private int playerShipLastPage;
        private int enemyShipLastPage;


        /// <summary>
        /// Invoked as the final step of ClosePanel, after the inventory has been updated.
        /// </summary>
        private UnityEngine.Events.UnityAction closePopupCallback;

        [Header("Debug Setup")]
        [SerializeField]
        private bool debugMode = false;
        [SerializeField]
        private string debugPlayerShipName = "Holy Ship";
        [SerializeField]
        private string debugEnemyShipName = "AK 478";
        /// <summary>
        /// The generator loop runs to this count, but only indices below debugOccupySlot produce
        /// items.
        /// </summary>
        [SerializeField]
        private int debugCargoTotalSlot = 72;
        [SerializeField]
        private int debugOccupySlot = 55;
        [SerializeField]
        private int debugDropAmount = 26;

        [SerializeField]
        private UiTransitionComponent[] uiTransitionComponents;
        /// <summary>
        /// Spawned once for every visible slot in either grid by SpawnInventoryItemToggle.
        /// </summary>
        [SerializeField]
        private InventoryItemToggle GridPrefab;
        /// <summary>
        /// All children are destroyed and spawned again on every UpdatePage for the player side.
        /// </summary>
        [SerializeField]
        private Transform playerShipGridContentGrp;
        [SerializeField]
        private Transform enemyShipGridContentGrp;
        #endregion

        #region --- OPEN & CLOSE ---
        public void OpenPanel(string in_playerShipName, string in_enemyShipName, List<string> in_enemyDropItem)
        {
            // Reset must run before caching, because the pending add and remove lists from an
            // earlier session would otherwise be applied again on close.
            panelActive = true;

            Reset();

            enemyShipNameText.SetText(string.Format("<style=\"red2\">{0}</style>", LocalizationManager.Inst.GetLocalizedValue(in_enemyShipName)));

            CachingPlayerInventory();
            CachingEnemyInventory(in_enemyDropItem);

            // The padding makes the list length equal capacity. Example: 72 total slots with 55
            // grouped entries appends 17 empty entries with uuid -1 and no item.
            int emptySlotCount = GetCargoTotalSlot() - playerShipInventory.Count;
            for (int i = 0; i < emptySlotCount; i++)
                playerShipInventory.Add(new SpoilOfWarItem(-1, null));

            // Setting this may fire OnClickDumpItems(false) on the old buttons; the UpdatePage
            // calls that follow rebuild both grids in normal mode.
            playerShipDropItemToggle.isOn = false;
            // The forced refresh shows the player page that holds the last occupied slot and the
            // last enemy page.
            UpdatePage(SpoilOfWarUiGrp.PlayerShip, true);
            UpdatePage(SpoilOfWarUiGrp.EnemyShip, true);
            UpdateButtonTextAndState();
            PlayTransitionIn();
        }

        /// <summary>
        /// Same flow as OpenPanel, but the player items come from the argument instead of the saved
        /// cargo.
        /// </summary>
        public void OpenDebugPanel(string in_playerShipName, string in_enemyShipName, Dictionary<int, string> in_playerShipInventory, List<string> in_enemyDropItem)
        {
            panelActive = true;

            Reset();

            enemyShipNameText.SetText(string.Format("<style=\"red2\">{0}</style>", LocalizationManager.Inst.GetLocalizedValue(in_enemyShipName)));

            CachingDebugPlayerInventory(in_playerShipInventory);
            CachingEnemyInventory(in_enemyDropItem);

            // Only the active ship's cargo space counts here; escort capacity from
            // GetCargoTotalSlot is not added.
            int slotNum = PlayerManager.Inst.Airship.GetPlayerShip().PerformanceSystem.GetTotalCargoSpace();
            int emptySlotCount = slotNum - playerShipInventory.Count;
            for (int i = 0; i < emptySlotCount; i++)
                playerShipInventory.Add(new SpoilOfWarItem(-1, null));

            playerShipDropItemToggle.isOn = false;
            UpdatePage(SpoilOfWarUiGrp.PlayerShip, true);
            UpdatePage(SpoilOfWarUiGrp.EnemyShip, true);
            UpdateButtonTextAndState();
            PlayTransitionIn();
        }

        private void CachingPlayerInventory()
        {
            playerShipInventory.Clear();
            playerItemStackList.Clear();

            // Starts from the active ship's cargo, keyed by item UUID.
            Dictionary<int, string> playerShipItemDict = PlayerManager.Inst.Inventory.GetShipCargoItems(PlayerManager.Inst.Profile.ActiveShip);

            if (PlayerManager.Inst.Profile.FirstEscortShipIndex != -1)
            {
                Dictionary<int, string> firstEscortShipComts = PlayerManager.Inst.Inventory.GetShipCargoItems(PlayerManager.Inst.Profile.FirstEscortShipIndex);

                // Escort cargo is merged into the same dictionary, so a UUID that appears again
                // replaces the earlier value.
                foreach (KeyValuePair<int, string> kvp in firstEscortShipComts)
                    playerShipItemDict[kvp.Key] = kvp.Value;
            }

            if (PlayerManager.Inst.Profile.SecondEscortShipIndex != -1)
            {
                Dictionary<int, string> secondEscortShipComts = PlayerManager.Inst.Inventory.GetShipCargoItems(PlayerManager.Inst.Profile.SecondEscortShipIndex);

                foreach (KeyValuePair<int, string> kvp in secondEscortShipComts)
                    playerShipItemDict[kvp.Key] = kvp.Value;
            }
            // Groups the merged items into stacks; the returned dictionary holds one key per group
            // and playerItemStackList holds every key in that group.
            playerShipItemDict = InventoryExtension.GetSortedItemsDataDict(playerShipItemDict, out playerItemStackList);

            foreach (KeyValuePair<int, string> item in playerShipItemDict)
            {
                // Quality is looked up per group from its own UUID and is later used to keep
                // transfers from merging different qualities.
                ItemQuality quality = PlayerManager.Inst.Inventory.GetItemQualityByUUID(item.Key.ToString());
                playerShipInventory.Add(new SpoilOfWarItem(item.Key, item.Value, playerItemStackList[item.Key], quality));
            }
        }

        private void CachingDebugPlayerInventory(Dictionary<int, string> in_playerShipInventory)
        {
            playerShipInventory.Clear();
            playerItemStackList.Clear();

            // Groups the given debug items in the same way as CachingPlayerInventory.
            in_playerShipInventory = InventoryExtension.GetSortedItemsDataDict(in_playerShipInventory, out playerItemStackList);

            foreach (KeyValuePair<int, string> item in in_playerShipInventory)
            {
                ItemQuality quality = PlayerManager.Inst.Inventory.GetItemQualityByUUID(item.Key.ToString());
                playerShipInventory.Add(new SpoilOfWarItem(item.Key, item.Value, playerItemStackList[item.Key], quality));
            }
        }



        /// <summary>
        /// Enemy drops have no inventory UUIDs. Each one gets the key -(i + 1) (-1, -2, -3, ...), so
        /// these keys end up in stackableList. ClickDropSelection treats a negative entry as loot
        /// added in this session and a non-negative entry as an item the player already owned.
        /// </summary>
        private void CachingEnemyInventory(List<string> in_enemyDropItem)
        {
            enemyShipInventory.Clear();
            enemyDropItemStackList.Clear();

            Dictionary<int, string> enemyDropItem = new();

            // Example: three drops get keys -1, -2 and -3, which never clash with real inventory
            // UUIDs used as non-negative keys.
            for (int i = 0; i < in_enemyDropItem.Count; i++)
                enemyDropItem.Add(-(i + 1), in_enemyDropItem[i]);
            enemyDropItem = InventoryExtension.GetSortedItemsDataDict(enemyDropItem, out enemyDropItemStackList);

            foreach (KeyValuePair<int, string> item in enemyDropItem)
            {
                // Every loot entry gets uuid -1 and keeps its group's negative keys as its stack
                // list.
                enemyShipInventory.Add(new SpoilOfWarItem(-1, item.Value, enemyDropItemStackList[item.Key]));
            }
        }



        /// <summary>
        /// Adds escort capacity to the active ship's own cargo space. For each escort whose index
        /// is not -1, capacity is the frame's cargo value plus the CargoSpace of each Storage and
        /// Protection part. Example: frame 10, one storage part of 6 and one protection part of 2
        /// make 18 extra slots.
        /// </summary>
        private int GetCargoTotalSlot()
        {
            int totalCargoSlot = PlayerManager.Inst.Airship.GetPlayerShip().PerformanceSystem.GetTotalCargoSpace();

            if (PlayerManager.Inst.Profile.FirstEscortShipIndex != -1)
            {
                List<GameData.ShipParts.PartSaveData> firstEscortShipParts = PlayerManager.Inst.Airship.GetShipPart(PlayerManager.Inst.Profile.FirstEscortShipIndex);
                int firstEscortShipCargoSpace = AirframesManager.Inst.GetCargoByID(PlayerManager.Inst.Airship.AllShipsData()[PlayerManager.Inst.Profile.FirstEscortShipIndex].FrameId);
                foreach (var part in firstEscortShipParts)
                {
                    BasePartData data = PartManager.Inst.GetPartData(part.Type, part.PartID);
                    // Only Storage and Protection parts are cast and counted; other part types add
                    // nothing.
                    if (part.Type == PartTypes.Storage)
                    {
                        firstEscortShipCargoSpace += ((StoragePartData)data).CargoSpace;
                    }
                    else if (part.Type == PartTypes.Protection)
                    {
                        firstEscortShipCargoSpace += ((ProtectionPartData)data).CargoSpace;
                    }
                }
                totalCargoSlot += firstEscortShipCargoSpace;
            }

            if (PlayerManager.Inst.Profile.SecondEscortShipIndex != -1)
            {
                List<GameData.ShipParts.PartSaveData> secondEscortShipParts = PlayerManager.Inst.Airship.GetShipPart(PlayerManager.Inst.Profile.SecondEscortShipIndex);
                int secondEscortShipCargoSpace = AirframesManager.Inst.GetCargoByID(PlayerManager.Inst.Airship.AllShipsData()[PlayerManager.Inst.Profile.SecondEscortShipIndex].FrameId);
                foreach (var part in secondEscortShipParts)
                {
                    BasePartData data = PartManager.Inst.GetPartData(part.Type, part.PartID);
                    if (part.Type == PartTypes.Storage)
                    {
                        secondEscortShipCargoSpace += ((StoragePartData)data).CargoSpace;
                    }
                    else if (part.Type == PartTypes.Protection)
                    {
                        secondEscortShipCargoSpace += ((ProtectionPartData)data).CargoSpace;
                    }
                }
                totalCargoSlot += secondEscortShipCargoSpace;
            }
            return totalCargoSlot;
        }


        public void ClosePanel()
        {
            // The grids are not touched here; the pending lists built while the panel was open are
            // applied below.
            panelActive = false;
            PlayTransitionOut();

            {
                // listToAdd holds one entry per unit, so a stack of five taken loot units adds
                // five items and posts five messages.
                foreach (string itemID in listToAdd)
                {
                    string itemName = LocalizationManager.Inst.GetLocalizedValue(GameItemManager.Inst.GetShortnameByID(itemID));
                    if (GameItemManager.Inst.GetTypeByID(itemID) == GameData.Item.ItemTypes.ShipPart)
                    {
                        BasePartData partData = PartManager.Inst.GetPartData(itemID);
                        // The received and visibility checks run before the Add call below, so a
                        // notification is only raised for an item that was not yet received.
                        if (!PlayerManager.Inst.Inventory.IsItemRecieved(itemID)
                            && GameItemManager.Inst.GetItemData(itemID).Visibility != GameData.Item.ItemVisibility.Hidden)
                        {
                            GUINotificationManager.Inst.AddPartInventory(partData.PartType, itemID);
                        }
                    }
                    else
                    {
                        if (!PlayerManager.Inst.Inventory.IsItemRecieved(itemID)
                            && GameItemManager.Inst.GetItemData(itemID).Visibility != GameData.Item.ItemVisibility.Hidden)
                        {
                            GUINotificationManager.Inst.AddInventoryNotify(itemID);
                        }
                    }
                    // All loot goes to the active ship's cargo, whatever the slot position or
                    // escort tint it had in the grid.
                    PlayerManager.Inst.Inventory.Add(itemID, PlayerData.Inventory.LOCATION_TYPES.Ship, PlayerManager.Inst.Profile.ActiveShip);

                    string popupText = string.Format("{0} : <style=lawngreen>{1}</style>", LocalizationManager.Inst.GetLocalizedValue("dialogue_yourecieveditem"), itemName);
                    MessageSystem.GetInstance().AddMessage(MessageSystem.MessageType.System, popupText);
                }

                // Drops run after additions and remove by UUID, so only items that existed before
                // the panel opened are affected.
                foreach (var item in dictToRemove)
                {
                    PlayerManager.Inst.Inventory.RemoveItemByUUID(item.Key);
                    GUINotificationManager.Inst.RemoveItemNotify(item.Value);
                }
            }

            // Marks the inventory as changed once, after both loops.
            PlayerManager.Inst.Inventory.SetDataChanged();

            // Clears a cruise interrupt caused by a location point so travel can continue.
            if (PlayerManager.Inst.Airship.CruisingProcesser.IsInterrupted && PlayerManager.Inst.Airship.CruisingProcesser.IsInterruptByLocationPoint)
            {
                PlayerManager.Inst.Airship.CruisingProcesser.ResetInterruptByLocationPoint();
            }

            if (WorldMap.IsPauseOnHarvesting)
            {
                // When the voyage was paused and manual countdown is not allowed, travel restarts
                // only if a destination exists, and the exterior travel info is turned back on
                // either way.
                if (WorldMap.IsPauseOrCancelVoyage && !AINavManager.Inst.AllowManualCruisingCountdown)
                {
                    if (PlayerManager.Inst.Airship.GetPlayerShip().StateController.GetDestinationPos().HasValue
                        || PlayerManager.Inst.Profile.DestinationCoords.HasValue)
                    {
                        PersistencePanel.Inst.worldmap.ResumeVoyage();
                    }
                    // Sets travelController on first use before it is read on the next line.
                    GetTravelController();
                    travelController.ExteriorTravelInfoPanel.EnableExteriorTravelInfo(true);
                }
                // Clears the harvesting pause flag whenever it was set, whichever branch ran.
                PersistencePanel.Inst.worldmap.SetPauseVoyageOnHarvesting(false);
            }

            closePopupCallback?.Invoke();
        }


        /// <summary>
        /// Replaces any earlier callback; only one is kept.
        /// </summary>
        public void SetClosePopupCallback(UnityEngine.Events.UnityAction callback)
        {
            closePopupCallback = callback;
        }
        #endregion

        #region --- UNITY & AWAKE ---



        private void Start()
        {
            if (debugMode)
            {
                Dictionary<int, string> debugPlayerShipInventory = new();
                List<string> debugEnemyShipInventory = new();
                GenerateDebugInventoryList(ref debugPlayerShipInventory, ref debugEnemyShipInventory);
                // The generator fills both collections in place before the debug open.
                OpenDebugPanel(debugPlayerShipName, debugEnemyShipName, debugPlayerShipInventory, debugEnemyShipInventory);
            }
        }
        private void Awake()
        {
            // Registered in Awake so dump-mode changes are handled before any open.
            playerShipDropItemToggle.onValueChanged.AddListener(OnClickDumpItems);
        }



        #endregion

        #region --- LOGIC ---
        /// <summary>
        /// Clears the item lists and the pending add and remove lists; the stack dictionaries are
        /// cleared by the caching methods.
        /// </summary>
        private void Reset()
        {
            playerShipInventory.Clear();
            enemyShipInventory.Clear();

            listToAdd.Clear();
            dictToRemove.Clear();
        }

        private void PlayTransitionIn()
        {
            foreach (UiTransitionComponent uiTransition in uiTransitionComponents)
                uiTransition.PlayTransitionIn();
        }

        private void PlayTransitionOut()
        {
            foreach (UiTransitionComponent uiTransition in uiTransitionComponents)
                uiTransition.PlayTransitionOut();
        }

        /// <summary>
        /// Rebuilds one grid from its cached list. forceUpdateCurrentPage moves the view: the
        /// player grid jumps to the page holding the last occupied slot, and the enemy grid to its
        /// last page. Without it the current page is kept.
        /// </summary>
        private void UpdatePage(SpoilOfWarUiGrp uiGrp, bool forceUpdateCurrentPage = false)
        {
            switch (uiGrp)
            {
                case SpoilOfWarUiGrp.PlayerShip:    // Upadte Player Item
                    {
                        // These sizes only decide which slot indices get escort tints below; they
                        // do not change the slot count.
                        int nativeCargoSize = 0;
                        int firstEscortCargoSize = 0;
                        int secondEscortCargoSize = 0;

                        nativeCargoSize = PlayerManager.Inst.Airship.GetPlayerShip().PerformanceSystem.GetTotalCargoSpace();
                        if (PlayerManager.Inst.Profile.FirstEscortShipIndex != -1)
                        {
                            List<GameData.ShipParts.PartSaveData> firstEscortShipParts = PlayerManager.Inst.Airship.GetShipPart(PlayerManager.Inst.Profile.FirstEscortShipIndex);
                            firstEscortCargoSize = AirframesManager.Inst.GetCargoByID(PlayerManager.Inst.Airship.AllShipsData()[PlayerManager.Inst.Profile.FirstEscortShipIndex].FrameId);
                            foreach (var part in firstEscortShipParts)
                            {
                                BasePartData data = PartManager.Inst.GetPartData(part.Type, part.PartID);
                                if (part.Type == PartTypes.Storage)
                                {
                                    firstEscortCargoSize += ((StoragePartData)data).CargoSpace;
                                }
                                else if (part.Type == PartTypes.Protection)
                                {
                                    firstEscortCargoSize += ((ProtectionPartData)data).CargoSpace;
                                }
                            }
                        }
                        if (PlayerManager.Inst.Profile.SecondEscortShipIndex != -1)
                        {
                            List<GameData.ShipParts.PartSaveData> secondEscortShipParts = PlayerManager.Inst.Airship.GetShipPart(PlayerManager.Inst.Profile.SecondEscortShipIndex);
                            secondEscortCargoSize = AirframesManager.Inst.GetCargoByID(PlayerManager.Inst.Airship.AllShipsData()[PlayerManager.Inst.Profile.SecondEscortShipIndex].FrameId);
                            foreach (var part in secondEscortShipParts)
                            {
                                BasePartData data = PartManager.Inst.GetPartData(part.Type, part.PartID);
                                if (part.Type == PartTypes.Storage)
                                {
                                    secondEscortCargoSize += ((StoragePartData)data).CargoSpace;
                                }
                                else if (part.Type == PartTypes.Protection)
                                {
                                    secondEscortCargoSize += ((ProtectionPartData)data).CargoSpace;
                                }
                            }
                        }

                        int slotOccupied = 0;
                        int slotNum = 0;
                        // Occupied and total come from the padded list, not from the ship data.
                        FetchCargoSpaceInfo(ref slotOccupied, ref slotNum);

                        if (forceUpdateCurrentPage)
                        {
                            // Example: 55 occupied slots over pages of 30 gives ceil(1.83) = 2.
                            // With no items the result is 0, and the next line raises it to 1.
                            playerShipCurrentPage = Mathf.CeilToInt((float)slotOccupied / (float)itemCountPerPage);
                            playerShipCurrentPage = Mathf.Max(1, playerShipCurrentPage);
                        }
                        // Example: 72 slots give ceil(2.4) = 3 pages.
                        playerShipLastPage = Mathf.CeilToInt((float)slotNum / (float)itemCountPerPage);
                        playerShipLastPage = Mathf.Max(1, playerShipLastPage);

                        for (int i = playerShipGridContentGrp.childCount - 1; i >= 0; i--)
                            Destroy(playerShipGridContentGrp.GetChild(i).gameObject);

                        playerShipPageNavObjects[0].interactable = playerShipCurrentPage > 1;
                        playerShipPageNavObjects[1].interactable = playerShipCurrentPage < playerShipLastPage;

                        if (slotOccupied < slotNum)
                            cargoSpaceText.SetText("<style=\"darkgray2\">( {0}/{1} )</style>", slotOccupied, slotNum);
                        else
                            cargoSpaceText.SetText("<style=\"red2\">( {0}/{1} )</style>", slotOccupied, slotNum);

                        playerGridButtons = new List<InventoryItemToggle>();
                        playerShipPageText.SetText("<style=\"darkgray2\">{0}/{1}</style>", playerShipCurrentPage, playerShipLastPage);
                        {
                            // Example: page 2 shows indices 30 to 59, cut down to Count - 1 on a
                            // short last page.
                            int startIdx = (playerShipCurrentPage - 1) * itemCountPerPage;
                            int endIdx = Mathf.Min(playerShipCurrentPage * itemCountPerPage - 1, playerShipInventory.Count - 1);
                            for (int i = startIdx; i <= endIdx; i++)
                            {
                                InventoryItemToggle inventoryItemToggle = SpawnInventoryItemToggle(playerShipInventory[i], playerShipGridContentGrp);
                                // The loop variable is copied so each listener keeps its own
                                // index; a lambda capturing i directly would see the final value.
                                int tmpIndex = i;
                                inventoryItemToggle.NormalButton.onClick.AddListener(() => OnGridClick(tmpIndex, SpoilOfWarUiGrp.PlayerShip));
                                inventoryItemToggle.DumpButton.onClick.AddListener(() => OnGridDumpClick(tmpIndex, SpoilOfWarUiGrp.PlayerShip));
                                playerGridButtons.Add(inventoryItemToggle);
                                // New buttons follow the dump toggle so a page change keeps the
                                // current mode.
                                if (playerShipDropItemToggle.isOn)
                                {
                                    inventoryItemToggle.SetButtonState(InventoryItemToggle.ButtonState.Dump, false);
                                }
                                else
                                {
                                    inventoryItemToggle.SetButtonState(InventoryItemToggle.ButtonState.Normal, false);
                                }

                                // Tints go by slot position. Example: native 40, first escort 18,
                                // second escort 14 tint indices 40-57 as first escort and 58-71 as
                                // second.
                                if (firstEscortCargoSize > 0 || secondEscortCargoSize > 0)
                                {
                                    if (i >= nativeCargoSize && i < nativeCargoSize + firstEscortCargoSize)
                                    {
                                        inventoryItemToggle.SetFisrtEscort();
                                    }
                                    else if (i >= nativeCargoSize + firstEscortCargoSize && i < nativeCargoSize + firstEscortCargoSize + secondEscortCargoSize)
                                    {
                                        inventoryItemToggle.SetSecondEscort();
                                    }
                                }
                                
                                
                            }
                        }
                        break;
                    }

                case SpoilOfWarUiGrp.EnemyShip:     // Update Enemy Item
                    {
                        // Example: 50 loot entries over pages of 48 give 2 pages; an empty list
                        // still gives 1.
                        enemyShipLastPage = Mathf.CeilToInt((float)enemyShipInventory.Count / (float)enemyItemCountPerPage);
                        enemyShipLastPage = Mathf.Max(1, enemyShipLastPage);

                        if (forceUpdateCurrentPage) { enemyShipCurrentPage = enemyShipLastPage; }

                        for (int i = enemyShipGridContentGrp.childCount - 1; i >= 0; i--)
                            Destroy(enemyShipGridContentGrp.GetChild(i).gameObject);

                        enemyShipPageNavObjects[0].interactable = enemyShipCurrentPage > 1;
                        enemyShipPageNavObjects[1].interactable = enemyShipCurrentPage < enemyShipLastPage;

                        // Counts loot entries that still hold an item, not single units.
                        remainingLootText.SetText("<style=\"darkgray2\">( {0} " + LocalizationManager.Inst.GetLocalizedValue("surrender_item_left") + " )</style>", GetRemainingLoot());
                        enemyShipPageText.SetText("<style=\"darkgray2\">{0}/{1}</style>", enemyShipCurrentPage, enemyShipLastPage);
                        {
                            int startIdx = (enemyShipCurrentPage - 1) * enemyItemCountPerPage;
                            int endIdx = Mathf.Min(enemyShipCurrentPage * enemyItemCountPerPage - 1, enemyShipInventory.Count - 1);
                            for (int i = startIdx; i <= endIdx; i++)
                            {
                                InventoryItemToggle inventoryItemToggle = SpawnInventoryItemToggle(enemyShipInventory[i], enemyShipGridContentGrp);
                                int tmpIndex = i;
                                // Enemy slots only get the normal click, which transfers that
                                // entry at once through OnGridClick.
                                inventoryItemToggle.NormalButton.onClick.AddListener(() => OnGridClick(tmpIndex, SpoilOfWarUiGrp.EnemyShip));
                            }
                        }
                        break;
                    }
            }
        }


        /// <summary>
        /// Builds one grid cell. An entry with a null or empty itemID is drawn as an empty slot;
        /// otherwise the ID, UUID, sprite and stack count are applied. Returns null when
        /// Instantiate gives nothing.
        /// </summary>
        private InventoryItemToggle SpawnInventoryItemToggle(SpoilOfWarItem sowItem, Transform targetParent)
        {
            InventoryItemToggle spawnedObject = Instantiate(GridPrefab, targetParent);
            if (spawnedObject != null)
            {
                if (string.IsNullOrEmpty(sowItem.itemID))
                {
                    spawnedObject.ReloadForEmptySlot();
                }
                else
                {
                    spawnedObject.ItemId = sowItem.itemID;
                    spawnedObject.UUID = sowItem.uuid;
                    spawnedObject.SetSprite();
                    spawnedObject.ClearAbleNotify.SetNotifyKey("none");

                    // The stack count shown is the number of unit keys in the entry's stack list.
                    if (sowItem.stackableList != null)
                    {
                        spawnedObject.SetItemStackCount(sowItem.stackableList.Count);
                    }
                    spawnedObject.SetAllowItemTrackerOpenPopupLink(true);
                }
                return spawnedObject;
            }
            return null;
        }


        /// <summary>
        /// Total is the padded list length and occupied is total minus empty entries. Example: 72
        /// entries with 17 null items give 55 occupied out of 72.
        /// </summary>
        private void FetchCargoSpaceInfo(ref int numOccupySlot, ref int numCargoTotalSlot)
        {
            int denominator = GetCargoFreeSlot();
            numCargoTotalSlot = playerShipInventory.Count;
            numOccupySlot = numCargoTotalSlot - denominator;
        }

        private int GetCargoFreeSlot()
        {
            // Only a null itemID counts as free here.
            return playerShipInventory.FindAll(sowItem => sowItem.itemID == null).Count;
        }

        private int GetRemainingLoot()
        {
            return enemyShipInventory.FindAll(sowItem => sowItem.itemID != null).Count;
        }

        /// <summary>
        /// Fills the player dictionary with debugOccupySlot random parts keyed 10000 + i, and the
        /// enemy list with debugDropAmount random part IDs. Each pick first draws a random
        /// PartTypes value by its int position, then a random ID of that type.
        /// </summary>
        private void GenerateDebugInventoryList(ref Dictionary<int, string> in_debugPlayerShipInventory, ref List<string> in_debugEnemyShipInventory)
        {
            for (int i = 0; i < debugCargoTotalSlot; i++)
            {
                if (i < debugOccupySlot)
                {
                    PartTypes partType = (PartTypes)UnityEngine.Random.Range(0, Enum.GetValues(typeof(PartTypes)).Length);
                    List<string> idList = PartManager.Inst.GetAllPartId(partType);
                    in_debugPlayerShipInventory.Add(10000 + i, idList[UnityEngine.Random.Range(0, idList.Count)]);
                }
            }
            for (int i = 0; i < debugDropAmount; i++)
            {
                PartTypes partType = (PartTypes)UnityEngine.Random.Range(0, Enum.GetValues(typeof(PartTypes)).Length);
                List<string> idList = PartManager.Inst.GetAllPartId(partType);
                in_debugEnemyShipInventory.Add(idList[UnityEngine.Random.Range(0, idList.Count)]);
            }
        }
        #endregion

        #region --- EVENT ---
        /// <summary>
        /// Called with a shift such as -1 or +1; the result is clamped to [1, last page] and the
        /// grid is rebuilt without jumping.
        /// </summary>
        public void ChangePlayerPage(int pageShift)
        {
            playerShipCurrentPage = Mathf.Clamp(playerShipCurrentPage + pageShift, 1, playerShipLastPage);
            UpdatePage(SpoilOfWarUiGrp.PlayerShip);
        }

        public void ChangeEnemyPage(int pageShift)
        {
            enemyShipCurrentPage = Mathf.Clamp(enemyShipCurrentPage + pageShift, 1, enemyShipLastPage);
            UpdatePage(SpoilOfWarUiGrp.EnemyShip);
        }

        /// <summary>
        /// Clears both selections first, so a click always acts on exactly one index. Player clicks
        /// do something only in dump mode; enemy clicks always transfer.
        /// </summary>
        public void OnGridClick(int idx, SpoilOfWarUiGrp grp)
        {
            playerShipCurrentSelection.Clear();
            enemyShipCurrentSelection.Clear();

            List<int> targetList = grp == SpoilOfWarUiGrp.PlayerShip ? playerShipCurrentSelection : enemyShipCurrentSelection;
            if (grp == SpoilOfWarUiGrp.PlayerShip)
            {
                if (playerShipDropItemToggle.isOn)
                {
                    targetList.Add(idx);
                    ClickDropSelection();
                    PersistencePanel.Inst.PartHoverDetailPanel.SetRenderPanel(false, false);
                }
            }
            else if (grp == SpoilOfWarUiGrp.EnemyShip)
            {
                targetList.Add(idx);
                ClickTransferSelection();
                PersistencePanel.Inst.PartHoverDetailPanel.SetRenderPanel(false, false);
            }
        }

        /// <summary>
        /// Unlike OnGridClick, this does not clear the selections first; it acts only when dump
        /// mode is on.
        /// </summary>
        public void OnGridDumpClick(int idx, SpoilOfWarUiGrp grp)
        {
            List<int> targetList = grp == SpoilOfWarUiGrp.PlayerShip ? playerShipCurrentSelection : enemyShipCurrentSelection;
            if (grp == SpoilOfWarUiGrp.PlayerShip)
            {
                if (playerShipDropItemToggle.isOn)
                {
                    targetList.Add(idx);
                    ClickDropSelection();
                    PersistencePanel.Inst.PartHoverDetailPanel.SetRenderPanel(false, false);
                }
            }
        }


        private void UpdateButtonTextAndState()
        {
            // Counts entries, so the button stays usable while a partly moved stack remains in the
            // enemy list.
            enemyShipTransferAllButton.interactable = enemyShipInventory.Count > 0;
        }

        public void ClickDropSelection()
        {
            // Sorted ascending and walked from the end, so removing a higher index never shifts a
            // lower index that is still waiting.
            playerShipCurrentSelection.Sort((a, b) => a.CompareTo(b));

            for (int i = playerShipCurrentSelection.Count - 1; i >= 0; i--)
            {
                SpoilOfWarItem item = playerShipInventory[playerShipCurrentSelection[i]];
                // Non-negative keys are UUIDs the player already owned and are scheduled for
                // removal; Dictionary.Add throws if the same UUID is scheduled twice. Negative
                // keys are loot taken during this session, so one pending copy of that item ID is
                // taken back from listToAdd instead.
                foreach (int stack in item.stackableList)
                {
                    if (stack >= 0)
                    {
                        dictToRemove.Add(stack, item.itemID);
                    }
                    else
                    {
                        if (listToAdd.Contains(item.itemID))
                        {
                            listToAdd.Remove(item.itemID);
                        }
                    }
                }
                // Removing the entry and appending an empty one keeps occupied entries packed in
                // front and the list length equal to capacity. Example: dropping index 3 of 72
                // shifts 4-71 down and puts the new empty entry at 71.
                playerShipInventory.Remove(item);
                playerShipInventory.Add(new SpoilOfWarItem(-1, null));
            }
            playerShipCurrentSelection.Clear();
            // Not forced, so the player stays on the same page after a drop.
            UpdatePage(SpoilOfWarUiGrp.PlayerShip);
            UpdateButtonTextAndState();
        }

        public void ClickTransferSelection()
        {
            // Processed from the highest index down, so removing an entry from enemyShipInventory
            // never shifts an index that is still waiting.
            enemyShipCurrentSelection.Sort((a, b) => a.CompareTo(b));

            int numOccupySlot = 0;
            int numCargoTotalSlot = 0;
            for (int i = enemyShipCurrentSelection.Count - 1; i >= 0; i--)
            {
                // The first out value is the occupied count. Because
                // items are packed in front, that count is also the index of the first empty slot.
                // Example: 55 occupied means slot 55 is the first free one.
                FetchCargoSpaceInfo(ref numOccupySlot, ref numCargoTotalSlot);

                SpoilOfWarItem sowItem = enemyShipInventory[enemyShipCurrentSelection[i]];

                // Valid only while occupied entries stay packed in front, which ClickDropSelection
                // keeps by appending empty entries.
                int firstEmptySlot = numOccupySlot;
                if (numOccupySlot < numCargoTotalSlot)   // perform transfer
                {
                    int stackSize = GameItemManager.Inst.GetItemData(sowItem.itemID).StackSize;
                    // Items that cannot stack take the first empty slot, and each unit key adds
                    // one pending item.
                    if (stackSize == 1)
                    {
                        playerShipInventory[firstEmptySlot] = sowItem;
                        foreach (int stack in sowItem.stackableList)
                        {
                            listToAdd.Add(sowItem.itemID);
                        }

                        enemyShipInventory.Remove(sowItem);
                    }
                    else
                    {
                        // Looks for a partial stack of the same item and quality. The && stops at
                        // the first false test, so empty slots with no item never get their stack
                        // list read.
                        List<SpoilOfWarItem> matchedItemIDList = playerShipInventory.FindAll(x => x.itemID == sowItem.itemID
                            && x.quality == sowItem.quality
                            && x.stackableList.Count < stackSize);
                        if (matchedItemIDList.Count > 0)
                        {
                            int countAfter = matchedItemIDList[0].stackableList.Count + sowItem.stackableList.Count;
                            if (countAfter <= stackSize)
                            {
                                foreach (int stack in sowItem.stackableList)
                                {
                                    matchedItemIDList[0].stackableList.Add(stack);
                                    listToAdd.Add(sowItem.itemID);
                                }
                            }
                            else
                            {
                                // Overflow case. Example: stack size 10, existing stack 7, loot 5
                                // give countAfter 12, so 2 units come off the end into a new entry
                                // in the first empty slot and the other 3 fill the existing stack
                                // to 10. All 5 units are added to listToAdd.
                                int remainInInitial = countAfter - stackSize;

                                List<int> extractedStackable = new();
                                for (int remain = remainInInitial; remain > 0; remain--)
                                {
                                    extractedStackable.Add(sowItem.stackableList[sowItem.stackableList.Count - 1]);
                                    sowItem.stackableList.RemoveAt(sowItem.stackableList.Count - 1);
                                    listToAdd.Add(sowItem.itemID);
                                }
                                // The new entry takes the loot's uuid and item ID but gets no
                                // quality argument.
                                SpoilOfWarItem extractedSowItem = new SpoilOfWarItem(sowItem.uuid, sowItem.itemID, extractedStackable);
                                foreach (int stack in sowItem.stackableList)
                                {
                                    matchedItemIDList[0].stackableList.Add(stack);
                                    listToAdd.Add(sowItem.itemID);
                                }
                                playerShipInventory[firstEmptySlot] = extractedSowItem;
                            }
                            enemyShipInventory.Remove(sowItem);
                        }
                        else
                        {
                            // No partial stack exists, so the whole loot stack takes a fresh slot.
                            playerShipInventory[firstEmptySlot] = sowItem;
                            foreach (int stack in sowItem.stackableList)
                            {
                                listToAdd.Add(sowItem.itemID);
                            }
                            enemyShipInventory.Remove(sowItem);
                        }
                    }
                }
                else
                {
                    // Cargo is full: only stackable loot can still merge into a partial stack, and
                    // anything else stays in the enemy list.
                    int stackSize = GameItemManager.Inst.GetItemData(sowItem.itemID).StackSize;
                    if (stackSize > 1)
                    {
                        List<SpoilOfWarItem> matchedItemIDList = playerShipInventory.FindAll(x => x.itemID == sowItem.itemID
                            && x.quality == sowItem.quality
                            && x.stackableList.Count < stackSize);
                        Debug.Log("matchedItemIDList.C : " + matchedItemIDList.Count);
                        if (matchedItemIDList.Count > 0)
                        {
                            int countAfter = matchedItemIDList[0].stackableList.Count + sowItem.stackableList.Count;
                            if (countAfter <= stackSize)
                            {
                                foreach (int stack in sowItem.stackableList)
                                {
                                    matchedItemIDList[0].stackableList.Add(stack);
                                    listToAdd.Add(sowItem.itemID);
                                }
                                enemyShipInventory.Remove(sowItem);
                            }
                            else
                            {
                                int remainInInitial = countAfter - stackSize;
                                // Moves only what fits. Example: stack size 10, existing 7, loot 5
                                // give remainInInitial 2, so the loop moves 5 - 2 = 3 units and
                                // the loot entry keeps 2 and stays listed.
                                for (int remain = sowItem.stackableList.Count - remainInInitial; remain > 0; remain--)
                                {
                                    matchedItemIDList[0].stackableList.Add(sowItem.stackableList[sowItem.stackableList.Count - 1]);
                                    sowItem.stackableList.RemoveAt(sowItem.stackableList.Count - 1);
                                    listToAdd.Add(sowItem.itemID);
                                }
                            }
                        }
                    }
                }
            }
            enemyShipCurrentSelection.Clear();
            // Both grids are forced, so the player view jumps to the page holding the last
            // occupied slot and the enemy view to its last page.
            UpdatePage(SpoilOfWarUiGrp.PlayerShip, true);
            UpdatePage(SpoilOfWarUiGrp.EnemyShip, true);
            UpdateButtonTextAndState();
        }

        /// <summary>
        /// Selects every enemy index and hands the work to ClickTransferSelection. Because that
        /// method goes from the highest index down, later entries take free slots first. Example: 3
        /// free slots and 5 non-stackable drops move entries 4, 3 and 2 and leave 1 and 0.
        /// </summary>
        public void ClickTransferAll()
        {
            playerShipCurrentSelection.Clear();
            enemyShipCurrentSelection.Clear();

            for (int i = 0; i < enemyShipInventory.Count; i++)
                enemyShipCurrentSelection.Add(i);

            ClickTransferSelection();
        }


        /// <summary>
        /// Only changes the buttons already spawned on the current page; pages drawn later pick up
        /// the mode in UpdatePage.
        /// </summary>
        public void OnClickDumpItems(bool isOn)
        {
            if (isOn)
            {
                foreach (var dropItem in playerGridButtons)
                {
                    dropItem.SetButtonState(InventoryItemToggle.ButtonState.Dump);
                }
            }
            else
            {
                foreach (var dropItem in playerGridButtons)
                {
                    dropItem.SetButtonState(InventoryItemToggle.ButtonState.Normal);
                }
            }

        }

        /// <summary>
        /// Looks up the travel controller on first use and caches it for later calls.
        /// </summary>
        private void GetTravelController()
        {
            if (travelController == null)
            {
                travelController = SceneController.Inst.GetGameController<TravelController>();
            }
        }

        #endregion
        /// <summary>
        /// Filled only by GetTravelController.
        /// </summary>
        TravelController travelController;
    }
}
