/*
 * Editor panel for the list of starting inventory entries, each an item id plus a location type,
 * loaded from and saved to a JSON file through StartingInventoryData. The Main state rebuilds one
 * toggle slot per entry; selecting a slot records its index, which OnEdit and RemoveItem use. The
 * editor states show a catalog of all game items, built by GenerateItemSlot and filtered by
 * SearchItemSlot, and a location-type picker. These choices are held in itemName and locationType
 * until Save copies them into the selected entry. Save, ResetSetting and Back branch on
 * currentState, so the state last set by ChangeState decides what each button does.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;   
using PlayerData;
using Inventory = PlayerData.Inventory;
using Fusion;


public class StartingInventoryPanel : MonoBehaviour
{
    /// <summary>
    /// Main lists the entries; the other three are views of the entry editor, with ItemSelection
    /// and LocationTypeSelection toggling their own pickers.
    /// </summary>
    public enum InventoryState
    {
        Main,
        ItemEditor,
        ItemSelection,
        LocationTypeSelection
    }
    /// <summary>
    /// Working copies of the entries, rebuilt in the same order as startingInventoryData.items so
    /// one slot index addresses both lists.
    /// </summary>
    List<StartingItemData> startingitems = new List<StartingItemData>();
    /// <summary>
    /// Catalog slot objects in creation order; SearchItemSlot shows or hides these.
    /// </summary>
    List<RectTransform> itemSlotList = new List<RectTransform>();
    InventoryState currentState;

    private string[] itemList;

    /// <summary>
    /// Set to the last instance whose Awake ran.
    /// </summary>
    public static StartingInventoryPanel Inst;

    [Header("SoltSelection")]
    int selectingSlot;
    [SerializeField] RectTransform slotTemplate;
    [SerializeField] RectTransform slotParent;
    [SerializeField] GraphicRaycaster slotSelectionCanvas;
    [SerializeField] GameObject AddRemoveButton;

    [Header("ItemSelection")]
    [SerializeField] GameObject ItemSelectionPanel;
    int selectingItem;
    [SerializeField] RectTransform itemSlotTemplate;
    [SerializeField] RectTransform itemSlotParent;
    [SerializeField] GameObject itemSlotSelection;
    [SerializeField] GameObject locationTypeSlotSelection;
    [SerializeField, Header("ItemInfo")] Image itemInfoImage;
    [SerializeField] TMP_Text itemInfoName;
    [SerializeField] TMP_Text itemInfoShotName;
    [SerializeField] TMP_Text itemInfoLocationType;

    [SerializeField,Header("Search")] TMP_InputField searchInput;
    [SerializeField] Toggle itemNameToggle;
    [SerializeField] Toggle itemShotnameToggle;
    [SerializeField] Toggle itemTypeToggle;

    Sprite itemImage;
    string itemName;
    string itemShotName;
    Inventory.LOCATION_TYPES locationType;

    public StartingInventoryData startingInventoryData;

    void Awake()
    {
        Inst = this;
        // The result of LoadData replaces the freshly created object, so the panel starts from the
        // saved file.
        startingInventoryData = new StartingInventoryData();
        startingInventoryData = StartingInventoryData.LoadData();
    }

    public void ChangeState(InventoryState state)
    {
        currentState = state;
        switch (state)
        {
            case InventoryState.Main:
                ItemSelectionPanel.SetActive(false);
                slotSelectionCanvas.enabled = true;
                AddRemoveButton.SetActive(true);
                // Entering Main always rebuilds the entry slots, which also clears the selection.
                GenerateStartingItemSlot();
                break;
            case InventoryState.ItemEditor:
                ItemSelectionPanel.SetActive(true);
                itemSlotSelection.SetActive(false);
                locationTypeSlotSelection.SetActive(false);
                AddRemoveButton.SetActive(false);
                slotSelectionCanvas.enabled = false;
                break;
            case InventoryState.ItemSelection:
                // Pressing the item button a second time hides the catalog again, while the state
                // still reads ItemSelection.
                if (!itemSlotSelection.activeInHierarchy)
                {
                    itemSlotSelection.SetActive(true);
                }
                else
                {
                    itemSlotSelection.SetActive(false);
                }
                
                locationTypeSlotSelection.SetActive(false);
                AddRemoveButton.SetActive(false);
                break;
            case InventoryState.LocationTypeSelection:
                itemSlotSelection.SetActive(false);
                AddRemoveButton.SetActive(false);
                // As with the catalog, a second press hides the location picker without leaving
                // this state.
                if (!locationTypeSlotSelection.activeInHierarchy)
                {
                    locationTypeSlotSelection.SetActive(true);
                }
                else
                {
                    locationTypeSlotSelection.SetActive(false);
                }
                break;
        }
    }

    public void GenerateStartingItemSlot()
    {
        // ClearChildren keeps objects whose names start with "*", which leaves the template in
        // place; clones have the "*" removed below so the next rebuild destroys them.
        ClearChildren(slotParent);
        startingitems?.Clear();
        slotTemplate.gameObject.SetActive(false);
        selectingSlot = -1;

        for (int i = 0; i < startingInventoryData.items.Count; i++)
        {
            StartingItemData tempItem = new StartingItemData();
            tempItem.itemId = startingInventoryData.items[i].itemId;
            tempItem.locationType = startingInventoryData.items[i].locationType;
            RectTransform itemSlot = Instantiate(slotTemplate);
            itemSlot.SetParent(slotParent, false);
            itemSlot.gameObject.SetActive(true);
            itemSlot.name = itemSlot.name.Replace("*", "");
            // A fresh local per iteration gives each toggle listener its own index; a for-loop
            // variable is shared across iterations, so capturing i directly would leave every
            // listener with its final value.
            int itemId = i;
            itemSlot.GetComponent<Toggle>().onValueChanged.AddListener((bool b) =>
            {
                if (b)
                {
                    selectingSlot = itemId;
                }
            });
            // The slot takes its icon and short name from the game item catalog, but its id and
            // location come from the saved entry.
            var item = GameItemManager.Inst.GetItemData(tempItem.itemId);
            itemSlot.Find("Image").GetComponent<Image>().sprite = GetItemIcon(item);
            itemSlot.Find("ItemName").GetComponent<TMP_Text>().text = tempItem.itemId;
            itemSlot.Find("ItemShotName").GetComponent<TMP_Text>().text = item.ShortName;
            itemSlot.Find("LocationType").GetComponent<TMP_Text>().text = "LOCATION_TYPES." + tempItem.locationType.ToString();

            startingitems.Add(tempItem);
        }
    }
    public void GenerateItemSlot()
    {
        // The catalog is read again on each call, so slot index i matches itemList[i] only for
        // this build.
        itemList = GameItemManager.Inst.GetItemList().ToArray();

        ClearChildren(itemSlotParent);
        // 기존 목록이 있으면 리스트 리셋
        itemSlotList?.Clear();

        slotTemplate.gameObject.SetActive(false);
        selectingItem = -1;

        for (int i = 0; i < itemList.Length; i++)
        {
            RectTransform itemSlot = Instantiate(itemSlotTemplate);
            itemSlot.SetParent(itemSlotParent, false);
            itemSlot.gameObject.SetActive(true);
            itemSlot.name = itemSlot.name.Replace("*", "");
            int itemId = i;

            GameData.Item.ItemData item = GameItemManager.Inst.GetItemData(itemList[i]);
            Image Image = itemSlot.Find("Image").GetComponent<Image>();
            Image.sprite = GetItemIcon(item);
            TMP_Text ItemName = itemSlot.Find("ItemName").GetComponent<TMP_Text>();
            ItemName.text = item.Id;
            TMP_Text ShotName = itemSlot.Find("ItemShotName").GetComponent<TMP_Text>();
            ShotName.text = item.ShortName;
            itemSlot.Find("Type").GetComponent<TMP_Text>().text = item.Type.ToString();
            // Choosing a catalog item copies its sprite, id and short name into the pending edit
            // and the info panel; the saved entry is not touched until Save.
            itemSlot.GetComponent<Toggle>().onValueChanged.AddListener((bool b) =>
            {
                if (b)
                {
                    selectingItem = itemId;
                    itemImage = Image.sprite;
                    itemName = ItemName.text;
                    itemShotName = ShotName.text;
                    itemInfoImage.sprite = itemImage;
                    itemInfoName.text = itemName;
                    itemInfoShotName.text = itemShotName;
                }
                
            });
            itemSlotList.Add(itemSlot);
        }
    }
    /// <summary>
    /// Maps the picker's index to a location: 0 Treasury, 1 Warehouse, 2 Ship, 3 WorldMap. For 2,
    /// locationType becomes Ship and the label reads "LOCATION_TYPES.Ship"; any other number keeps
    /// the previous type but still rewrites the label.
    /// </summary>
    public void ChangeLocationType(int _locationType)
    {
        switch (_locationType)
        {
            case 0:
                locationType = Inventory.LOCATION_TYPES.Treasury;
            break;
            case 1:
                locationType = Inventory.LOCATION_TYPES.Warehouse;
            break;
            case 2:
                locationType = Inventory.LOCATION_TYPES.Ship;
            break;
            case 3:
                locationType = Inventory.LOCATION_TYPES.WorldMap;
                break;
        }
        itemInfoLocationType.text = "LOCATION_TYPES." + locationType.ToString();
    }

    public void OnEdit()
    {
        // Without a toggled slot, such as right after a rebuild when selectingSlot is -1, editing
        // does nothing.
        if (selectingSlot < 0 || selectingSlot >= startingInventoryData.items.Count)
        {
            return;
        }
        ChangeState(InventoryState.ItemEditor);
        // Seeding the pending values from the entry means Save writes back the same item and
        // location if the user changes nothing.
        itemName = startingInventoryData.items[selectingSlot].itemId;
        locationType = startingInventoryData.items[selectingSlot].locationType;
        GameData.Item.ItemData item = GameItemManager.Inst.GetItemData(startingitems[selectingSlot].itemId);
        itemInfoName.text = startingitems[selectingSlot].itemId;
        itemInfoImage.sprite = GetItemIcon(item);
        itemInfoShotName.text = item.ShortName;
        itemInfoLocationType.text = "LOCATION_TYPES." + startingitems[selectingSlot].locationType.ToString();
    }
    /// <summary>
    /// Ship parts look up their part type through PartManager to choose the icon; every other
    /// listed type uses the item type. A type not in the switch gets a null sprite, leaving the
    /// Image blank.
    /// </summary>
    Sprite GetItemIcon(GameData.Item.ItemData item)
    {
        Sprite sprite;
        switch (item.Type)
        {
            case GameData.Item.ItemTypes.Currency:
                sprite = IconSpriteManager.Inst.GetItemIcon(item.Type, item.Sprite);
                break;
            case GameData.Item.ItemTypes.KeyItem:
                sprite = IconSpriteManager.Inst.GetItemIcon(item.Type, item.Sprite);
                break;
            case GameData.Item.ItemTypes.Literature:
                sprite = IconSpriteManager.Inst.GetItemIcon(item.Type, item.Sprite);
                break;
            case GameData.Item.ItemTypes.Consumable:
                sprite = IconSpriteManager.Inst.GetItemIcon(item.Type, item.Sprite);
                break;
            case GameData.Item.ItemTypes.ShipPart:
                sprite = IconSpriteManager.Inst.GetPartIcon(PartManager.Inst.GetPartData(item.Id).PartType, item.Sprite);
                break;
            case GameData.Item.ItemTypes.Component:
                sprite = IconSpriteManager.Inst.GetItemIcon(item.Type, item.Sprite);
                break;
            case GameData.Item.ItemTypes.Material:
                sprite = IconSpriteManager.Inst.GetItemIcon(item.Type, item.Sprite);
                break;
            case GameData.Item.ItemTypes.Resource:
                sprite = IconSpriteManager.Inst.GetItemIcon(item.Type, item.Sprite);
                break;
            case GameData.Item.ItemTypes.Goods:
                sprite = IconSpriteManager.Inst.GetItemIcon(item.Type, item.Sprite);
                break;
            case GameData.Item.ItemTypes.Permit:
                sprite = IconSpriteManager.Inst.GetItemIcon(item.Type, item.Sprite);
                break;
            case GameData.Item.ItemTypes.Valuable:
                sprite = IconSpriteManager.Inst.GetItemIcon(item.Type, item.Sprite);
                break;
            default:
                sprite = null;
                break;
        }

        return sprite;
    }

    public void OnClickChangeItem()
    {
        ChangeState(InventoryState.ItemSelection);
    }
    public void OnClickChangeLocationType()
    {
        ChangeState(InventoryState.LocationTypeSelection);
    }

    void ClearChildren(Transform _parent)
    {
        Transform child = null;
        // Destroy takes effect at the end of the frame, so the child count and indices stay stable
        // during this loop.
        for (int i = 0; i < _parent.transform.childCount; i++)
        {
            child = _parent.transform.GetChild(i);
            if (!child.name.StartsWith("*"))
            {
                Destroy(child.gameObject);
            }

        }

    }

    #region 버튼
    public void Save()
    {
        switch (currentState)
        {
            case InventoryState.Main:
                // Only this branch hands the working copies to AddTtem and writes the JSON file;
                // the editor branches change the in-memory entries and return to Main, so edits
                // need a Save from Main to reach disk.
                startingInventoryData.AddTtem(startingitems);
                startingInventoryData.SaveJSON("ContentCreationData/ManagePlayer/StartingInventoryData.json", true);
                break;
            case InventoryState.ItemEditor:
                // Uses the selection kept since OnEdit; it is still set here because entering the
                // editor states does not rebuild the entry slots.
                startingInventoryData.items[selectingSlot].itemId = itemName;
                startingInventoryData.items[selectingSlot].locationType = locationType;
                GenerateStartingItemSlot();
                ChangeState(InventoryState.Main);
                break;
            case InventoryState.ItemSelection:
                startingInventoryData.items[selectingSlot].itemId = itemName;
                startingInventoryData.items[selectingSlot].locationType = locationType;
                GenerateStartingItemSlot();
                ChangeState(InventoryState.Main);
                break;
            case InventoryState.LocationTypeSelection:
                startingInventoryData.items[selectingSlot].itemId = itemName;
                startingInventoryData.items[selectingSlot].locationType = locationType;
                GenerateStartingItemSlot();
                ChangeState(InventoryState.Main);
                break;
        }
    }
    public void ResetSetting()
    {
        switch (currentState)
        {
            case InventoryState.Main:
                // Discards unsaved changes by reloading the file and rebuilding the slots.
                startingInventoryData = StartingInventoryData.LoadData();
                GenerateStartingItemSlot();
                break;
            // In any editor state, reset and back both drop the pending values and return to Main.
            case InventoryState.ItemEditor:
                ChangeState(InventoryState.Main);
                break;
            case InventoryState.ItemSelection:
                ChangeState(InventoryState.Main);
                break;
            case InventoryState.LocationTypeSelection:
                ChangeState(InventoryState.Main);
                break;
        }
    }
    public void Back()
    {
        switch (currentState)
        {
            case InventoryState.Main:
                // From Main, Back leaves this panel through the tool's own state change.
                ManagePlayerTool.inst.ChangeState(ManagePlayerTool.State.ManagePlayerSelection);
                break;
            case InventoryState.ItemEditor:
                ChangeState(InventoryState.Main);
                break;
            case InventoryState.ItemSelection:
                ChangeState(InventoryState.Main);
                break;
            case InventoryState.LocationTypeSelection:
                ChangeState(InventoryState.Main);
                break;
        }
    }
    public void AddItem()
    {
        StartingItemData startingItem = new StartingItemData();
        startingItem.itemId = "storage0";
        startingItem.locationType = Inventory.LOCATION_TYPES.Ship;
        // The list is capped at 10 entries; at the cap the new entry is dropped, but the slots are
        // still rebuilt, which clears the selection.
        if (startingInventoryData.items.Count < 10)
        {
            startingInventoryData.items.Add(startingItem);
        }
        
        GenerateStartingItemSlot();
    }
    public void RemoveItem()
    {
        // Same guard as OnEdit; after removal the rebuild renumbers the remaining slots and clears
        // the selection.
        if (selectingSlot < 0 || selectingSlot >= startingInventoryData.items.Count)
        {
            return;
        }
        startingInventoryData.items.RemoveAt(selectingSlot);
        GenerateStartingItemSlot();
    }
    public void SearchItemSlot()
    {
        // An empty search box shows the whole catalog.
        if (string.IsNullOrEmpty(searchInput.text))
        {
            foreach (RectTransform slot in itemSlotList)
            {
                slot.gameObject.SetActive(true);
            }
        }
        else
        {
            // Every slot is hidden first, then shown again if any enabled field contains the
            // search text. Contains is case-sensitive, so "ore" does not match "Ore"; with all
            // three toggles off, every slot stays hidden.
            foreach (RectTransform slot in itemSlotList)
            {
                slot.gameObject.SetActive(false);
            }
            foreach (RectTransform slot in itemSlotList)
            {
                if (itemNameToggle.isOn && slot.Find("ItemName").GetComponent<TMP_Text>().text.Contains(searchInput.text))
                {
                    slot.gameObject.SetActive(true);
                }
                if (itemShotnameToggle.isOn && slot.Find("ItemShotName").GetComponent<TMP_Text>().text.Contains(searchInput.text))
                {
                    slot.gameObject.SetActive(true);
                }
                if (itemTypeToggle.isOn && slot.Find("Type").GetComponent<TMP_Text>().text.Contains(searchInput.text))
                {
                    slot.gameObject.SetActive(true);
                }
            }
        }
    }
    #endregion



}
