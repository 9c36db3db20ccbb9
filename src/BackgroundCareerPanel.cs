/*
 * Edits the starting items of three careers, numbered 0 to 2, held in a BackgroundCareerData that
 * Awake loads and Save writes to a JSON file. Choosing a career with OnClickCreer copies that
 * career's data entries into a matching working list and builds one toggle slot per entry. Turning
 * a slot on sets selectingSlot, which OnEdit, ApplyItem and RemoveItem read. OnEdit loads the
 * slot's item and location into the edit fields, a click in the slots built by GenerateItemSlot
 * overwrites the item fields, and ApplyItem writes the fields back into the data and rebuilds the
 * slots. ChangeState decides which panels and buttons are visible, and Save, Back and Reset act
 * according to the current state.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ItemData = GameData.Item.ItemData;
using ItemTypes = GameData.Item.ItemTypes;
using Inventory = PlayerData.Inventory;

public class BackgroundCareerPanel : MonoBehaviour
{
    /// <summary>
    /// Current step of the editor; it is set only through ChangeState and read by Save, Reset and
    /// Back to decide what their button does.
    /// </summary>
    private CareerState currentState;

    //각종 데이터와 오브젝트
    public enum CareerState
    {
        /// <summary>
        /// Career overview: the edit panels are hidden and the per-career item toggles are
        /// refreshed from the in-memory data.
        /// </summary>
        Main = 0,
        /// <summary>
        /// Slot list of one career, with the edit, save and reset buttons shown.
        /// </summary>
        StarterItemSelection = 1,
        /// <summary>
        /// Details of the selected slot shown for editing; Save applies them to the data.
        /// </summary>
        ItemSelection = 2,
        /// <summary>
        /// Sub-panel listing all game items; ChangeState opens it, or closes it if it is already
        /// open.
        /// </summary>
        ChangeItem = 3,
        /// <summary>
        /// Sub-panel for the location type; opening it hides the item list, and the item list hides
        /// it.
        /// </summary>
        ChangeLocation = 4,
       
    }

    /// <summary>
    /// Static handle to this panel, assigned in Awake.
    /// </summary>
    public static BackgroundCareerPanel Inst = null;
    /// <summary>
    /// Holds the three careers' item lists; edits land here in memory and reach the file only when
    /// Save runs in StarterItemSelection.
    /// </summary>
    public BackgroundCareerData backgroundCareerData;

    [SerializeField, Header("ItemSettingPanel")] private GameObject itemSettingPanel;
    [SerializeField] private GameObject ChangeItemPanel;

    //SoltSelecion
    [Header("SoltSelection")]
    [SerializeField] private RectTransform slotTemplate;
    [SerializeField] private RectTransform slotParent;
    [SerializeField] private GraphicRaycaster slotSelectionCanvas;

    //ItemSelection
    [Header("ItemSelection")]
    [SerializeField] private RectTransform itemSlotTemplate;
    [SerializeField] private RectTransform itemSlotParent;
    [SerializeField] private GameObject itemSlotSelection;
    [SerializeField] private GameObject locationTypeSlotSelection;
    /// <summary>
    /// Every slot built by GenerateItemSlot, kept so SearchItemSlot can show and hide them by their
    /// text.
    /// </summary>
    private List<RectTransform> itemSlotList = new List<RectTransform>();
    private int selectingItem;
    /// <summary>
    /// Item ids from GameItemManager; position i matches the slot built in iteration i and the
    /// selectingItem value its toggle sets.
    /// </summary>
    private string[] itemList;
    [Header("Search")]
    [SerializeField] private TMP_InputField searchInput;
    [SerializeField] private Toggle itemNameToggle;
    [SerializeField] private Toggle itemShotnameToggle;
    [SerializeField] private Toggle itemTypeToggle;

    //ItemInfo
    [Header("ItemInfo")]
    [SerializeField] private Image itemInfoImage;
    [SerializeField] private TMP_Text itemInfoName;
    [SerializeField] private TMP_Text itemInfoShotName;
    [SerializeField] private TMP_Text itemInfoLocationType;

    //btn
    [Header("Button")]
    [SerializeField] private GameObject SaveButton;
    [SerializeField] private GameObject ResetButton;
    [SerializeField] private GameObject editButton;


    //value
    private int selectingSlot;
    private int selectedCareer; //0 : Combatant , 1 : Logisticinan , 2 : Industrialist

    /// <summary>
    /// Working copies of each career's entries, rebuilt from backgroundCareerData in the same
    /// order, so index i here and in the data name the same slot; OnEdit reads these, while
    /// ApplyItem, AddItem and RemoveItem change the data and then rebuild.
    /// </summary>
    private List<StartingItemData> item_Combatant = new List<StartingItemData>();
    private List<StartingItemData> item_Logistician = new List<StartingItemData>();
    private List<StartingItemData> item_Industrialist = new List<StartingItemData>();

    /// <summary>
    /// Summary toggles filled by ShowItemToggle, one per entry a career holds.
    /// </summary>
    [SerializeField, Header("InventoryItemToggle")] private List<InventoryItemToggle> itemToggles_Combatant = new List<InventoryItemToggle>(); 
    [SerializeField] private List<InventoryItemToggle> itemToggles_Logistician = new List<InventoryItemToggle>();
    [SerializeField] private List<InventoryItemToggle> itemToggles_Industrialist= new List<InventoryItemToggle>();

    //Edit data
    private Sprite itemImage;
    /// <summary>
    /// Pending item id: OnEdit fills it from the selected slot, a click in the item list replaces
    /// it, and ApplyItem writes it into the data.
    /// </summary>
    private string itemName;
    private string itemShotName;
    /// <summary>
    /// Pending location type, loaded by OnEdit; the item list leaves it as is, so changing only the
    /// item keeps the slot's old location.
    /// </summary>
    private Inventory.LOCATION_TYPES locationType;

    private void Awake()
    {
        Inst = this;
        backgroundCareerData = new BackgroundCareerData();
        // The result of LoadData replaces the freshly constructed object, so the panel starts from
        // the stored data.
        backgroundCareerData = BackgroundCareerData.LoadData();
    }

    //state

    public void ChangeState(CareerState state)
    {
        this.currentState = state;
        switch (currentState)
        {
            case CareerState.Main:
                this.itemSettingPanel.SetActive(false);
                this.ChangeItemPanel.SetActive(false);
                this.editButton.SetActive(false);
                SaveButton.SetActive(false);
                this.ResetButton.SetActive(false);


                // Returning to the overview refreshes the toggles, so entries added, removed or
                // changed in memory appear there even before a save.
                ShowItemToggle();
               

                break;
            case CareerState.StarterItemSelection:
                this.itemSettingPanel.SetActive(true);
                this.ChangeItemPanel.SetActive(false);
                this.editButton.SetActive(true);
                SaveButton.SetActive(true);
                this.ResetButton.SetActive(true);
                break;
            case CareerState.ItemSelection:
                this.itemSettingPanel.SetActive(true);
                this.ChangeItemPanel.SetActive(true);
                this.editButton.SetActive(false);
                SaveButton.SetActive(true);
                this.ResetButton.SetActive(false);
                break;
            case CareerState.ChangeItem:
                // Only one of the item list and the location list is open at a time; this state
                // leaves itemSettingPanel and ChangeItemPanel as ItemSelection set them.
                this.locationTypeSlotSelection.SetActive(false);
                this.editButton.SetActive(false);
                SaveButton.SetActive(true);
                this.ResetButton.SetActive(false);

                // Entering this state again while the list is visible hides it, so the same button
                // opens and closes it; currentState stays ChangeItem either way.
                if (!this.itemSlotSelection.activeInHierarchy)
                    this.itemSlotSelection.SetActive(true);
                else
                    this.itemSlotSelection.SetActive(false);
                break;
            case CareerState.ChangeLocation:
                this.itemSlotSelection.SetActive(false);
                this.SaveButton.SetActive(true);
                this.ResetButton.SetActive(false);
                this.editButton.SetActive(false);

                // The same open-or-close toggle as the item list, here for the location panel.
                if (!this.locationTypeSlotSelection.activeInHierarchy)
                    this.locationTypeSlotSelection.SetActive(true);
                else
                    this.locationTypeSlotSelection.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Rebuilds one career's slot list: items is the panel's working list, emptied and refilled
    /// with new StartingItemData objects holding CareerItem's ids and locations, and each gets a
    /// toggle slot showing icon, id, short name and location. Changes therefore go through the data
    /// list followed by a rebuild.
    /// </summary>
    public void GenerateStartingItemSlot(List<StartingItemData> items, List<StartingItemData> CareerItem)
    {
        // Removes the clones from the previous build; ClearChildren keeps any child whose name
        // starts with an asterisk.
        ClearChildren(slotParent);

        if (items != null)
        {
            items.Clear();
        }

        // The template stays hidden so that only the clones are visible.
        slotTemplate.gameObject.SetActive(false);
        // Set to -1 so no stale index survives a rebuild; OnEdit and RemoveItem do nothing and
        // ApplyItem throws if called before a slot toggle is turned on.
        selectingSlot = -1;

        for (int i = 0; i < CareerItem.Count; i++)
        {
            StartingItemData newItem = new StartingItemData();
            newItem.itemId = CareerItem[i].itemId;
            newItem.locationType = CareerItem[i].locationType;

            //slot
            RectTransform slot = Instantiate(slotTemplate);
            slot.SetParent(slotParent, false);
            slot.gameObject.SetActive(true);
            // Instantiate copies the template's name, so a template named "*Slot" gives
            // "*Slot(Clone)"; dropping the asterisk gives "Slot(Clone)", which the next
            // ClearChildren destroys while the template survives.
            slot.name = slot.name.Replace("*", "");

            // A per-iteration copy of i; the lambda would otherwise capture the single loop
            // variable, and with 3 entries every toggle would set selectingSlot to 3.
            int itemId = i;
            slot.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool isOn) {
                // Only turning a toggle on records it; turning one off leaves selectingSlot
                // unchanged.
                if (isOn)
                {
                    selectingSlot = itemId;
                }
            });

            ItemData item = GameItemManager.Inst.GetItemData(newItem.itemId);
            slot.Find("Image").GetComponent<Image>().sprite = GetItemIcon(item);
            slot.Find("ItemName").GetComponent<TMP_Text>().text = newItem.itemId;
            slot.Find("ItemShotName").GetComponent<TMP_Text>().text = item.ShortName;
            // Shown as the enum name with a prefix, for example LOCATION_TYPES.Ship.
            slot.Find("LocationType").GetComponent<TMP_Text>().text = $"LOCATION_TYPES.{newItem.locationType.ToString()}";
            items.Add(newItem);
        }
    }

    /// <summary>
    /// Lists every item known to GameItemManager as a selectable slot; turning one on copies its
    /// icon, id and short name into the edit fields and the info panel, and ApplyItem later writes
    /// the id into the data.
    /// </summary>
    public void GenerateItemSlot()
    {
        // Fetched on every call, so the list follows GameItemManager's current items.
        itemList = GameItemManager.Inst.GetItemList().ToArray();
        ClearChildren(itemSlotParent);

        //itemlist까지 없어지지 않도록 담아야함
        if (itemSlotList != null)
        {
            // The old slots are destroyed by ClearChildren, so their references are dropped before
            // the new ones are added.
            itemSlotList.Clear();
        }
        slotTemplate.gameObject.SetActive(false);
        selectingItem = -1;

        for (int i = 0; i < itemList.Length; i++)
        {
            RectTransform slot = Instantiate(itemSlotTemplate);
            slot.SetParent(itemSlotParent, false);
            slot.gameObject.SetActive(true);
            slot.name = slot.name.Replace("*", "");

            // The same per-iteration copy as in GenerateStartingItemSlot, so each toggle sets its
            // own index.
            int itemId = i;

            ItemData item = GameItemManager.Inst.GetItemData(itemList[i]);

            var Image = slot.Find("Image").GetComponent<Image>();            
            Image.sprite = GetItemIcon(item);


            var ItemName = slot.Find("ItemName").GetComponent<TMP_Text>();
            ItemName.text = item.Id;
            var ShotName = slot.Find("ItemShotName").GetComponent<TMP_Text>();
            ShotName.text = item.ShortName;

            slot.Find("Type").GetComponent<TMP_Text>().text = item.Type.ToString();

            slot.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool isOn) {
                if (isOn)
                {
                    selectingItem = itemId;

                    // The values are read back from this slot's own text fields captured by the
                    // lambda, so itemName receives item.Id.
                    itemImage = Image.sprite;
                    itemName = ItemName.text;
                    itemShotName = ShotName.text;

                    itemInfoImage.sprite = itemImage;
                    itemInfoName.text = itemName;
                    itemInfoShotName.text = itemShotName;

                }
            });
            itemSlotList.Add(slot);
        }
    }



    /// <summary>
    /// Maps the career button's string to index 0, 1 or 2 and builds that career's slots; an
    /// unmatched string leaves the previous career and slots in place but still switches to
    /// StarterItemSelection.
    /// </summary>
    public void OnClickCreer(string career)
    {
        switch (career)
        {
            case "Combatant":
                this.selectedCareer = 0;
                GenerateStartingItemSlot(item_Combatant, this.backgroundCareerData.item_Combatant);
                break;
            case "Logistician":
                this.selectedCareer = 1;
                GenerateStartingItemSlot(item_Logistician, this.backgroundCareerData.item_Logistician);
                break;
            case "Industrialist":
                this.selectedCareer = 2;
                GenerateStartingItemSlot(item_Industrialist, this.backgroundCareerData.item_Industrialist);
                break;
        }
        ChangeState(CareerState.StarterItemSelection);
    }

    //아이템 선택
    public void OnEdit()
    {
        // Nothing is shown until a slot has been selected.
        if (selectingSlot < 0)
            return;
        // Both the edit fields and the info panel take the slot's current values, so a Save with
        // no change writes the same id and location back.
        ChangeState(CareerState.ItemSelection);

        // Reads the selected career's working list; its index matches backgroundCareerData's
        // because both are built in the same order.
        switch (this.selectedCareer)
        {
            case 0: //Combater
                itemName = item_Combatant[selectingSlot].itemId;
                locationType = item_Combatant[selectingSlot].locationType;
                ItemData combat_item = GameItemManager.Inst.GetItemData(item_Combatant[selectingSlot].itemId);
                 this.itemInfoName.text = item_Combatant[selectingSlot].itemId;
                this.itemInfoImage.sprite = GetItemIcon(combat_item); ;
                this.itemInfoShotName.text = combat_item.ShortName;
                this.itemInfoLocationType.text = $"LOCATION_TYPES.{item_Combatant[selectingSlot].locationType.ToString()}";
                break;
            case 1: ///Logitincian
                itemName = item_Logistician[selectingSlot].itemId;
                locationType = item_Logistician[selectingSlot].locationType;
                ItemData logis_item = GameItemManager.Inst.GetItemData(item_Logistician[selectingSlot].itemId);
                this.itemInfoName.text = item_Logistician[selectingSlot].itemId;
                this.itemInfoImage.sprite = GetItemIcon(logis_item);
                this.itemInfoShotName.text = logis_item.ShortName;
                this.itemInfoLocationType.text = $"LOCATION_TYPES.{item_Logistician[selectingSlot].locationType.ToString()}";
                break;
            case 2: //Indus
                itemName = item_Industrialist[selectingSlot].itemId;
                locationType = item_Industrialist[selectingSlot].locationType;
                ItemData indus_item = GameItemManager.Inst.GetItemData(item_Industrialist[selectingSlot].itemId);
                this.itemInfoName.text = item_Industrialist[selectingSlot].itemId;
                this.itemInfoImage.sprite = GetItemIcon(indus_item);
                this.itemInfoShotName.text = indus_item.ShortName;
                this.itemInfoLocationType.text = $"LOCATION_TYPES.{item_Industrialist[selectingSlot].locationType.ToString()}";
                break;
        }
    }

    public void OnClickChangeItem()
    {
        // Opens the item list, or closes it if it is already open.
        ChangeState(CareerState.ChangeItem);

    }

    public void OnClickChangeLocationType()
    {
        // Opens the location panel, or closes it if it is already open.
        ChangeState(CareerState.ChangeLocation);
    }


    //자식 오브젝트 다 삭제
    private void ClearChildren(Transform _parent)
    {

        // Destroys every child whose name does not start with an asterisk, which keeps a template
        // placed under the same parent. Destroy takes effect at the end of the frame, so
        // childCount and the indexes stay stable while this loop runs.
        Transform child = null;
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
    /// Picks the icon source by item type: the listed ordinary types look up by type and sprite
    /// name in IconSpriteManager, ship parts first ask PartManager for the part type by item id,
    /// and any other type returns a null sprite.
    /// </summary>
    private Sprite GetItemIcon(ItemData item)
    {
        Sprite icon;
        switch (item.Type)
        {
            case ItemTypes.Currency:
            case ItemTypes.KeyItem:
            case ItemTypes.Literature:
            case ItemTypes.Consumable:
            case ItemTypes.Component:
            case ItemTypes.Material:
            case ItemTypes.Resource:
            case ItemTypes.Goods:
            case ItemTypes.Permit:
            case ItemTypes.Valuable:
                icon = IconSpriteManager.Inst.GetItemIcon(item.Type, item.Sprite);
                break;
            case ItemTypes.ShipPart:
                icon = IconSpriteManager.Inst.GetPartIcon(PartManager.Inst.GetPartData
                    (item.Id).PartType, item.Sprite);
                break;
            default:
                icon = null;
                break;
        }

        return icon;
    }

  


    //btn

    public void Save()
    {
        // In StarterItemSelection the whole career data is written to the JSON file and the view
        // returns to Main; in the three edit states the pending values go into memory only and the
        // view returns to the slot list. Main has no case, so Save does nothing there.
        switch (currentState)
        {
            case CareerState.StarterItemSelection:
                this.backgroundCareerData.SaveJSON("ContentCreationData/ManagePlayer/BackgroundCareerData.json", true);
                ChangeState(CareerState.Main);
                break;
            case CareerState.ItemSelection:
                ApplyItem();
                ChangeState(CareerState.StarterItemSelection);
                break;
            case CareerState.ChangeItem:
                ApplyItem();
                ChangeState(CareerState.StarterItemSelection);
                break;
            case CareerState.ChangeLocation:
                ApplyItem();
                ChangeState(CareerState.StarterItemSelection);
                break;
        }
    }


    /// <summary>
    /// Hides all toggles, then shows one per data entry with that item's id and sprite. The first
    /// loop indexes all three toggle lists by the combatant toggle count, and each later loop by
    /// the data count, so every toggle list must be at least that long.
    /// </summary>
    private void ShowItemToggle()
    {
        for (int i = 0; i < itemToggles_Combatant.Count; i++)
        {
            this.itemToggles_Combatant[i].gameObject.SetActive(false);
            this.itemToggles_Logistician[i].gameObject.SetActive(false);
            this.itemToggles_Industrialist[i].gameObject.SetActive(false);
        }

        //각 커리어의 콤바터 아이템을 받아와 셋업
        for (int i = 0; i < this.backgroundCareerData.item_Combatant.Count; i++)
        {
            this.itemToggles_Combatant[i].gameObject.SetActive(true);
            this.itemToggles_Combatant[i].ItemId = this.backgroundCareerData.item_Combatant[i].itemId;
            this.itemToggles_Combatant[i].SetSprite();
        }
        for (int i = 0; i < this.backgroundCareerData.item_Logistician.Count; i++)
        {
            this.itemToggles_Logistician[i].gameObject.SetActive(true);
            this.itemToggles_Logistician[i].ItemId = this.backgroundCareerData.item_Logistician[i].itemId;
            this.itemToggles_Logistician[i].SetSprite();
        }
        for (int i = 0; i < this.backgroundCareerData.item_Industrialist.Count; i++)
        {
            this.itemToggles_Industrialist[i].gameObject.SetActive(true);
            this.itemToggles_Industrialist[i].ItemId = this.backgroundCareerData.item_Industrialist[i].itemId;
            this.itemToggles_Industrialist[i].SetSprite();
        }
    }


    /// <summary>
    /// Writes itemName and locationType into the data entry at selectingSlot for the selected
    /// career, then rebuilds its slots, which also sets selectingSlot back to -1.
    /// </summary>
    private void ApplyItem()
    {
        switch (selectedCareer)
        {
            case 0:
                this.backgroundCareerData.item_Combatant[selectingSlot].itemId = itemName;
                this.backgroundCareerData.item_Combatant[selectingSlot].locationType = locationType;
                GenerateStartingItemSlot(item_Combatant, this.backgroundCareerData.item_Combatant);
                break;
            case 1:
                this.backgroundCareerData.item_Logistician[selectingSlot].itemId = itemName;
                this.backgroundCareerData.item_Logistician[selectingSlot].locationType = locationType;
                GenerateStartingItemSlot(item_Logistician, this.backgroundCareerData.item_Logistician);
                break;
            case 2:
                this.backgroundCareerData.item_Industrialist[selectingSlot].itemId = itemName;
                this.backgroundCareerData.item_Industrialist[selectingSlot].locationType = locationType;
                GenerateStartingItemSlot(item_Industrialist, this.backgroundCareerData.item_Industrialist);
                break;
        }
    }


    public void Reset()
    {
        // Acts only in the slot list and item detail states; in any other state Reset does
        // nothing.
        switch (currentState)
        {
            case CareerState.StarterItemSelection:
                ResetItem();
                break;
            case CareerState.ItemSelection:
                ResetItem();
                break;
        }
    }

    /// <summary>
    /// Reloads the stored data, dropping every change not yet saved for all three careers,
    /// including values ApplyItem wrote, then rebuilds the current career's slots; the state is not
    /// changed.
    /// </summary>
    private void ResetItem()
    {
        this.backgroundCareerData = BackgroundCareerData.LoadData();

        switch (selectedCareer)
        {
            case 0:
                GenerateStartingItemSlot(item_Combatant, this.backgroundCareerData.item_Combatant);
                break;
            case 1:
                GenerateStartingItemSlot(item_Logistician, this.backgroundCareerData.item_Logistician);
                break;
            case 2:
                GenerateStartingItemSlot(item_Industrialist, this.backgroundCareerData.item_Industrialist);
                break;
        }
    }


    //Back
    public void Back()
    {
        // Main hands control back to ManagePlayerTool's selection screen; each edit state returns
        // to the slot list without applying the pending values.
        switch (currentState)
        {
            case CareerState.Main:
                ManagePlayerTool.inst.ChangeState(ManagePlayerTool.State.ManagePlayerSelection);
                break;
            case CareerState.StarterItemSelection:
                ChangeState(CareerState.Main);
                break;
            case CareerState.ItemSelection:
                ChangeState(CareerState.StarterItemSelection);
                break;
            case CareerState.ChangeItem:
                ChangeState(CareerState.StarterItemSelection);
                break;
            case CareerState.ChangeLocation:
                ChangeState(CareerState.StarterItemSelection);
                break;
        }
    }
    //AddCareerItem
    public void AddItem()
    {
        // New entries start as the item id storage0 in the Ship location and are then edited like
        // any other slot.
        StartingItemData addItem = new StartingItemData();
        addItem.itemId = "storage0";
        addItem.locationType = Inventory.LOCATION_TYPES.Ship;

        switch (this.selectedCareer)
        {
            case 0:
                // Each career holds at most 4 entries: with 3 the item is added, with 4 it is
                // skipped, and the slots are rebuilt either way, which clears the selection.
                if (this.backgroundCareerData.item_Combatant.Count < 4)
                {
                    this.backgroundCareerData.item_Combatant.Add(addItem);
                }
                GenerateStartingItemSlot(item_Combatant, this.backgroundCareerData.item_Combatant);
                break;
            case 1:
                if (this.backgroundCareerData.item_Logistician.Count < 4)
                {
                    this.backgroundCareerData.item_Logistician.Add(addItem);
                }
                GenerateStartingItemSlot(item_Logistician, this.backgroundCareerData.item_Logistician);
                break;
            case 2:
                if (this.backgroundCareerData.item_Industrialist.Count < 4)
                {
                   this.backgroundCareerData.item_Industrialist.Add(addItem);
                }
                GenerateStartingItemSlot(item_Industrialist, this.backgroundCareerData.item_Industrialist);
                break;
        }
    }

    /// <summary>
    /// Uses the slot last selected; with -1 from a fresh rebuild, nothing is removed.
    /// </summary>
    public void RemoveItem()
    {
        // RemoveAt moves later entries down, so removing index 1 of 3 puts the old index 2 at 1;
        // the rebuild gives the slots their new indexes.
        if (selectingSlot < 0)
            return;


        switch (selectedCareer)
        {
            case 0:
                this.backgroundCareerData.item_Combatant.RemoveAt(selectingSlot);
                GenerateStartingItemSlot(item_Combatant, this.backgroundCareerData.item_Combatant);
                break;
            case 1:
                this.backgroundCareerData.item_Logistician.RemoveAt(selectingSlot);
                GenerateStartingItemSlot(item_Logistician, this.backgroundCareerData.item_Logistician);
                break;
            case 2:
                this.backgroundCareerData.item_Industrialist.RemoveAt(selectingSlot);
                GenerateStartingItemSlot(item_Industrialist, this.backgroundCareerData.item_Industrialist);
                break;
        }
    }


    //Search


    public void SearchItemSlot()
    {
        // An empty query shows every item slot.
        if (string.IsNullOrEmpty(searchInput.text))
        {
            foreach (RectTransform _slot in itemSlotList)
            {
                _slot.gameObject.SetActive(true);
            }
        }
        else
        {
            // Hides every slot first, then shows a slot if any enabled field contains the query; a
            // slot matched by several fields is simply shown once.
            foreach (RectTransform _slot in itemSlotList)
            {
                _slot.gameObject.SetActive(false);
            }

            foreach (RectTransform _slot in itemSlotList)
            {
                // Contains here is ordinal and case-sensitive, so "gun" matches an id "gun01" but
                // not "Gun01"; with no field toggle on, every slot stays hidden.
                if (itemNameToggle.isOn)
                {
                    if (_slot.Find("ItemName").GetComponent<TMP_Text>().text.Contains(searchInput.text))
                    {
                        _slot.gameObject.SetActive(true);
                    }
                }
                if (itemShotnameToggle.isOn)
                {
                    if (_slot.Find("ItemShotName").GetComponent<TMP_Text>().text.Contains(searchInput.text))
                    {
                        _slot.gameObject.SetActive(true);
                    }
                }
                if (itemTypeToggle.isOn)
                {
                    // The Type text is the enum name set in GenerateItemSlot, so a type search
                    // matches part of a name such as ShipPart.
                    if (_slot.Find("Type").GetComponent<TMP_Text>().text.Contains(searchInput.text))
                    {
                        _slot.gameObject.SetActive(true);
                    }
                }
            }
        }
    }

}
