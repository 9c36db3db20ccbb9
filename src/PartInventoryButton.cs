/*
 * Drives one inventory grid button that shows an item or an officer, or sits as an empty or hidden
 * slot, and shows hover details for it. Callers set ItemId or Officer, which switches the mode and
 * clears the other's data, or they call SetToEmptySlot or SetToHidden. SetSprite then redraws the
 * icon, border and tint from the current mode. Stack count, escort badges and officer assignment
 * are drawn by separate calls that SetSprite partly resets, so they must come after it. Pointer
 * enter and exit show and hide the shared hover panels held by PersistencePanel, using the mode,
 * data and UUID set beforehand.
 */
using System.Collections.Generic;
using System.Linq;
using GameData.Item;
using PlayerData;
using Inventory = PlayerData.Inventory;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PartInventoryButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// Selects which branch SetSprite and OnPointerEnter take; Part has no branch of its own in
    /// either, so in that mode the button keeps whatever it last showed.
    /// </summary>
    private enum ButtonMode
    {
        Item,
        Part,
        Officer,
        EmptySlot,
        Hidden,
    }

    [SerializeField] private Toggle toggle;
    [SerializeField] private Image selectingHighlightImage;
    [SerializeField] private Image iconContainer;
    [SerializeField] private TextMeshProUGUI stackableCountText;
    [SerializeField] private TextMeshProUGUI qualityText;

    /// <summary>
    /// Optional notification badge; the empty and hidden setters reset it only when it is assigned.
    /// </summary>
    [SerializeField] private ClearAbleNotifyUI clearAbleNotify;

    [SerializeField] private Sprite borderSprite;
    [SerializeField] private Sprite borderEmptySlotSprite;

    /// <summary>
    /// Optional badge set by SetFisrtEscort or SetSecondEscort; SetSprite and SetFlagShip hide it,
    /// and every use null-checks it.
    /// </summary>
    [SerializeField] private Image escortIcon;
    [SerializeField] private Sprite escort1IconSprite;
    [SerializeField] private Sprite escort2IconSprite;

    /// <summary>
    /// Group holding the officer assignment icon, ship badge and text; SetSprite hides it in every
    /// mode that has a branch, and only SetOfficerAssignment shows it.
    /// </summary>
    [SerializeField]
    [Header("Officer Element")]
    private GameObject assignmentGrp;
    [SerializeField] private Image assignmentIcon;
    [SerializeField] private Image shipSelectionIcon;
    [SerializeField] private TextMeshProUGUI assignmentText;

    [SerializeField] private Sprite onboardIconSprite;
    [SerializeField] private Sprite flagshipIconSprite;
    [SerializeField] private Sprite firstEscortIconSprite;
    [SerializeField] private Sprite secondEscortIconSprite;

    /// <summary>
    /// Single callback run at the start of each pointer enter; AddOnEnterListener replaces it
    /// rather than adding to it.
    /// </summary>
    private UnityEngine.Events.UnityAction onEnterAction = null;

    private ButtonMode mode;

    private OfficersData officerData;
    /// <summary>
    /// Setting an officer switches to Officer mode and drops any item id and item data, so the
    /// button never holds both; nothing is redrawn until SetSprite runs.
    /// </summary>
    public OfficersData Officer
    {
        get => officerData;
        set
        {
            officerData = value;
            mode = ButtonMode.Officer;
            itemId = string.Empty;
            itemData = null;
        }
    }

    private GameData.Item.ItemData itemData;
    /// <summary>
    /// Instance id passed to the hover panels; -1 means no instance, which skips the debug id
    /// display and the officer save lookup.
    /// </summary>
    private int uuid;
    private List<int> transferUUIDS;
    private string itemId;

    /// <summary>
    /// Setting an id looks up its item data at once, switches to Item mode and drops the officer;
    /// if the lookup yields null, SetSprite and OnPointerEnter treat the button as having nothing
    /// to show.
    /// </summary>
    public string ItemId
    {
        get => itemId;
        set
        {
            itemId = value;
            itemData = GameItemManager.Inst.GetItemData(ItemId);
            mode = ButtonMode.Item;
            officerData = null;
        }
    }

    public GameData.Item.ItemData ItemData
    {
        get => itemData;
    }

    public int UUID
    {
        get => uuid;
        set => uuid = value;
    }

    public List<int> TransferUUIDS
    {
        get => transferUUIDS;
        set => transferUUIDS = value;
    }

    public Toggle Toggle => toggle;

    public ClearAbleNotifyUI ClearAbleNotify => clearAbleNotify;

    /// <summary>
    /// Redraws the button from the current mode. It first clears the escort badge, the quality text
    /// and any tint, so red or gray tints from earlier calls do not carry over. Item mode does not
    /// touch the stack count, so callers set it with SetItemStackCount. Item and Officer modes
    /// leave the toggle and images as they were when their data is null.
    /// </summary>
    public void SetSprite()
    {
        if (escortIcon != null)
        {
            escortIcon.gameObject.SetActive(false);
        }
        qualityText.SetText("");
        if (iconContainer.color != Color.white)
        {
            iconContainer.color = Color.white;
        }

        switch (mode)
        {
            case ButtonMode.Item:
                assignmentGrp.SetActive(false);
                if (itemData!=null)
                {
                    Toggle.interactable = true;
                    iconContainer.gameObject.SetActive(true);
                    // Ship parts take their icon from the part's type via PartManager; every other
                    // item type uses its item type icon and is tinted red.
                    if (itemData.Type == ItemTypes.ShipPart)
                    {
                        BasePartData partBase = PartManager.Inst.GetPartData(itemId);
                        iconContainer.sprite = IconSpriteManager.Inst.GetPartIcon(partBase.PartType, itemData.Sprite);
                    }
                    else
                    {
                        iconContainer.sprite = IconSpriteManager.Inst.GetItemIcon(itemData.Type, itemData.Sprite);
                        iconContainer.color = Color.red;
                    }
                    selectingHighlightImage.gameObject.SetActive(true);
                    selectingHighlightImage.sprite = borderSprite;
                    selectingHighlightImage.color = GlobalData.GetColorFromRarity(ItemData.Rarity);
                }
                return;
            case ButtonMode.Officer:
                assignmentGrp.SetActive(false);
                // Officers never show a stack count.
                SetItemStackCount(0);
                if (officerData!=null)
                {
                    Toggle.interactable = true;
                    iconContainer.gameObject.SetActive(true);
                    iconContainer.sprite = OfficersManager.Inst.GetOfficerBadgeSprite(officerData);
                    selectingHighlightImage.gameObject.SetActive(true);
                    selectingHighlightImage.sprite = borderSprite;
                    // Officers always get the Legendary rarity border colour.
                    selectingHighlightImage.color =
                        GlobalData.GetColorFromRarity(ItemRarities.Legendary);
                }

                return;

            // An empty slot keeps a white empty-slot border but hides the icon and cannot be
            // toggled; Hidden below also hides the border.
            case ButtonMode.EmptySlot:
                Toggle.interactable = false;
                iconContainer.gameObject.SetActive(false);
                selectingHighlightImage.gameObject.SetActive(true);
                selectingHighlightImage.sprite = borderEmptySlotSprite;
                selectingHighlightImage.color = Color.white;
                SetItemStackCount(0);
                assignmentGrp.SetActive(false);
                return;
            case ButtonMode.Hidden:
                Toggle.interactable = false;
                iconContainer.gameObject.SetActive(false);
                selectingHighlightImage.gameObject.SetActive(false);
                SetItemStackCount(0);
                assignmentGrp.SetActive(false);
                return;
            case ButtonMode.Part:
            default:
                return;

        }

    }

    /// <summary>
    /// Switches to an empty slot, redraws, then sets the notify badge key to "none" before asking
    /// it to display, replacing any key left from the previous content.
    /// </summary>
    public void SetToEmptySlot()
    {
        mode = ButtonMode.EmptySlot;
        SetSprite();
        if (ClearAbleNotify != null)
        {
            ClearAbleNotify.SetNotifyKey("none");   
            ClearAbleNotify.TriggerDisplayNotify();   
        }   
    }

    /// <summary>
    /// Works like SetToEmptySlot but applies the Hidden look.
    /// </summary>
    public void SetToHidden()
    {
        mode = ButtonMode.Hidden;
        SetSprite();
        if (ClearAbleNotify != null)
        {
            ClearAbleNotify.SetNotifyKey("none");   
            ClearAbleNotify.TriggerDisplayNotify();   
        }   
    }

    /// <summary>
    /// Shows the first-escort badge; call it after SetSprite, which hides the badge again.
    /// </summary>
    public void SetFisrtEscort()
    {
        if (escortIcon != null)
        {
            escortIcon.gameObject.SetActive(true);
            escortIcon.sprite = escort1IconSprite;
        }
    }
    
    public void SetSecondEscort()
    {
        if (escortIcon != null)
        {
            escortIcon.gameObject.SetActive(true);
            escortIcon.sprite = escort2IconSprite;
        }
    }

    /// <summary>
    /// Hides the escort badge; the flagship has no badge of its own on this button.
    /// </summary>
    public void SetFlagShip()
    {
        if (escortIcon != null&&escortIcon.gameObject.activeInHierarchy)
            escortIcon.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows where an officer is assigned. For a ship, LocationId indexes AllShipsData, and the
    /// badge is chosen by checking the active ship first, then the first and second escort; when
    /// none match, the badge is hidden. Any other location type leaves the group shown with its
    /// previous icon and text.
    /// </summary>
    public void SetOfficerAssignment(Inventory.ItemLocation location)
    {
        assignmentGrp.SetActive(true);
        if (location.LocationType == Inventory.LOCATION_TYPES.Ship)
        {
            shipSelectionIcon.gameObject.SetActive(true);
            assignmentIcon.sprite = onboardIconSprite;
            ShipData shipData = PlayerManager.Inst.Airship.AllShipsData()[location.LocationId];
            assignmentText.text = LocalizationManager.Inst.GetLocalizedValue(shipData.GetShipName());
            if (location.LocationId == PlayerManager.Inst.Profile.ActiveShip)
            {
                shipSelectionIcon.sprite = flagshipIconSprite;
            }
            else if (location.LocationId == PlayerManager.Inst.Profile.FirstEscortShipIndex)
            {
                shipSelectionIcon.sprite = firstEscortIconSprite;
            }
            else if (location.LocationId == PlayerManager.Inst.Profile.SecondEscortShipIndex)
            {
                shipSelectionIcon.sprite = secondEscortIconSprite;
            }
            else
            {
                shipSelectionIcon.gameObject.SetActive(false);
            }
        }
        else if (location.LocationType == Inventory.LOCATION_TYPES.Facility)
        {
            // An officer posted at a facility cannot be selected, and its icon is grayed below;
            // SetSprite removes the gray tint on the next redraw.
            Toggle.interactable = false;
            shipSelectionIcon.gameObject.SetActive(false);

            // A facility LocationId packs the port id in the hundreds and the facility index in
            // the last two digits: 1203 gives port 12 and facility index 3.
            int portId = location.LocationId / 100;
            assignmentText.text = LocalizationManager.Inst.GetLocalizedValue(PortsTravelDataManager.Inst.GetShortNameByID(portId));
            
            
            Facilities.PortFacilities portFacilities = Facilities.PortFacilities.GetPortFacilitie(PortsTravelDataManager.Inst.GetStreamAssetsNameByID(portId));
            
            int index = location.LocationId % 100;
            FacilityData fd = portFacilities.GetFacilityDataByIndex(index);

            // Arrivalconnectiontypes and Arrivalconnectionids are read as parallel lists: the id
            // at the Factory entry's index names the factory whose type picks the icon. Without a
            // Factory connection, the assignment icon keeps its previous sprite.
            if(fd.Arrivalconnectiontypes.Contains(Facilities.FacilityConnectionTypes.Factory))
            {
                string rocId = fd.Arrivalconnectionids[fd.Arrivalconnectiontypes.IndexOf(Facilities.FacilityConnectionTypes.Factory)];
                FactoryType ft = ProductionFacilityDataManager.Inst.GetFactoryTypeByID(rocId);

                assignmentIcon.sprite = ProductionFacilityDataManager.Inst.GetFactoryTypeIconSpriteByID(ft);
            }

            iconContainer.color = Color.gray;
        }
    }
    
    
    
    /// <summary>
    /// Hides both hover panels whatever the mode, since pointer enter may have shown either one.
    /// </summary>
    public void OnPointerExit(PointerEventData eventData)
    {
        PersistencePanel.Inst.PartHoverDetailPanel.SetRenderPanel(false);
        PersistencePanel.Inst.OfficerHoverDetailPanel.SetRenderPanel(false);
    }
    public void AddOnEnterListener(UnityEngine.Events.UnityAction call) 
    {   
        onEnterAction = call;
    }
    /// <summary>
    /// Runs the enter listener, then fills and shows the hover panel for the current mode; empty,
    /// hidden and part buttons only run the listener.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        onEnterAction?.Invoke();
        
        switch (mode)
        {
            case ButtonMode.Item:
                if (itemData!=null)
                {
                    // Ship parts use the part layout, and the listed other types use the key item
                    // layout. An item type outside both lists still shows the panel with whatever
                    // it held before.
                    switch (itemData.Type)
                    {
                        case ItemTypes.ShipPart:
                            PersistencePanel.Inst.PartHoverDetailPanel.SetLayoutToDisplayKeyItem(false);
                            PersistencePanel.Inst.PartHoverDetailPanel.DisplayPartDetail(itemData, UUID);
                            break;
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
                            PersistencePanel.Inst.PartHoverDetailPanel.SetLayoutToDisplayKeyItem(true);
                            PersistencePanel.Inst.PartHoverDetailPanel.DisplayKeyItemDetail(itemData, UUID);
                            break;
                    }
                    
                    // With the debug object id display on, the panel title is replaced by the
                    // instance UUID.
                    if (DebugConsoleManager.Inst != null && DebugConsoleManager.Inst.ObjectIDDisplay && uuid !=-1)
                    {
                        PersistencePanel.Inst.PartHoverDetailPanel.SetTextName(uuid.ToString());  
                    }
                    PersistencePanel.Inst.PartHoverDetailPanel.SetRenderPanel(true);
                }
                return;
                
            case ButtonMode.Officer:
                if (officerData!=null)
                {
                    // With no player manager or a UUID of -1, no save is looked up.
                    GameData.Officers.OfficerSaveData officerSaveData = null;

                    if (PlayerManager.Inst != null && uuid != -1)
                    {
                        officerSaveData = PlayerManager.Inst.Officers.GetOfficerSaveByUUID(uuid.ToString());
                    }

                    // Without a save, a fresh level 1 save with no experience or victory points is
                    // built from the officer's base id, so the detail panel always receives a
                    // save.
                    if (officerSaveData == null)
                    {
                        officerSaveData = new GameData.Officers.OfficerSaveData()
                        {
                            BaseID = officerData.ID,
                            CurrentEXP = 0,
                            VictoryPoint = 0,
                            CurrentLevel = 1,
                            UUID = string.Empty,
                        };
                    }
                    PersistencePanel.Inst.OfficerHoverDetailPanel.DisplayOfficerDetail(officerSaveData, officerData);
                    PersistencePanel.Inst.OfficerHoverDetailPanel.SetRenderPanel(true);
                }
                return;
        }
    }

    /// <summary>
    /// Shows the count only above one: 5 shows "5", while 1, 0 or a negative count blank the text,
    /// which is how SetSprite clears it.
    /// </summary>
    public void SetItemStackCount(int stackCount)
    {
        if (stackCount > 1)
        {
            stackableCountText.text = stackCount.ToString();
        }
        else
        {
            stackableCountText.text = "";
        }
    }
}
