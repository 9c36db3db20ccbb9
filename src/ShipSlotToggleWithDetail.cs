/*
 * Shows one ship as a selectable slot with its name, fleet role or travel state, and cargo load.
 * Setup fills every field from the ship data, the player profile and the ship's detail record,
 * which Update then reads while a transfer is running. For a ship in transfer, Update counts down
 * the remaining time each frame and stops once it reaches zero. Hovering shows the shared ship
 * hover panel and a magnify button that opens the ship information popup, and switching the toggle
 * on or off shows or hides a highlight.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;

public class ShipSlotToggleWithDetail : ShipSlot, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] protected Toggle toggle;
    [SerializeField] protected TextMeshProUGUI shipNameText;
    [SerializeField] protected TextMeshProUGUI cargoSizeText;
    [SerializeField] protected TextMeshProUGUI statusText;
    [SerializeField] protected TextMeshProUGUI transferTimeText;
    [SerializeField] protected Image cargoSizeIcon;
    [SerializeField] protected GameObject currentInUseObj;
    [SerializeField] protected Image shipStatusIcon;
    [SerializeField] protected Sprite flagshipIconSprite;
    [SerializeField] protected Sprite firstEscortIconSprite;
    [SerializeField] protected Sprite secondEscortIconSprite;
    [SerializeField] protected Button magnifyButton;
    [SerializeField] protected GameObject detailHighlight;
    [SerializeField] protected GameObject disableSprite;

    protected ShipData shipData;
    /// <summary>
    /// Set only by Setup; Update reads it each frame while isSending is true, so isSending must not
    /// be switched on through IsSending before Setup has run.
    /// </summary>
    protected ShipDetailData currentShipDetailData;
    /// <summary>
    /// Index into AllShipDetailData, also compared with the profile's active and escort ship
    /// indexes; Setup updates it only when given non-null data.
    /// </summary>
    protected int shipIndex;
    /// <summary>
    /// Set by Setup for a ship outside the fleet roles whose TimeTransferred is above zero, and
    /// cleared by Update once the countdown ends.
    /// </summary>
    protected bool isSending;

    public Toggle Toggle
    {
        get
        {
            return toggle;
        }
        set
        {
            toggle = value;
        }
    }

    public ShipData ShipData
    {
        get
        {
            return shipData;
        }
        set
        {
            shipData = value;
        }
    }

    /// <summary>
    /// Filled by Setup; null before the first call.
    /// </summary>
    public ShipDetailData ShipDetailData
    {
        get
        {
            return currentShipDetailData;
        }
    }

    public bool IsSending
    {
        get
        {
            return isSending;
        }
        set
        {
            isSending = value;
        }
    }

    public int ShipIndex
    {
        get
        {
            return shipIndex;
        }
    }

    private void Awake()
    {
        // The highlight follows the toggle; AddToggleListener adds further listeners next to this
        // one rather than replacing it.
        toggle.onValueChanged.AddListener(OnToggle);
    }

    private void OnToggle(bool isOn)
    {
        detailHighlight.SetActive(isOn);
    }

    /// <summary>
    /// Runs the toggle's listeners, including the highlight, only if it was off.
    /// </summary>
    public void Select()
    {
        toggle.isOn = true;
    }

    /// <summary>
    /// Listeners added here stay for the slot's lifetime; nothing in this class removes them.
    /// </summary>
    public void AddToggleListener(UnityAction<bool> callback)
    {
        toggle.onValueChanged.AddListener(callback);
    }

    /// <summary>
    /// Runs every frame but does work only while isSending is true.
    /// </summary>
    public void Update()
    {
        // TimeTransferred is compared as a tick count with the server era time, so the remainder
        // is TimeTransferred minus now: 90 seconds left is 900,000,000 ticks and shows minutes and
        // seconds.
        if (isSending)
        {
            TimeSpan timeSpan = new TimeSpan(currentShipDetailData.TimeTransferred - ServerTime.Inst.GetEraDateTime().Ticks);
            if (timeSpan.Ticks > 0)
            {
                transferTimeText.text = GetETAString(timeSpan);
            }
            else
            {
                // At zero or below, the text is cleared and isSending stops further countdown work
                // until Setup sets it again.
                transferTimeText.text = "";
                isSending = false;
            }
        }
    }

    /// <summary>
    /// Can be called again on a reused slot: the magnify listeners are removed first so handlers
    /// never stack, and the button stays hidden until the pointer enters.
    /// </summary>
    public void Setup(ShipData shipDataIn, int shipIndexIn, bool isCurrentInUse)
    {
        // With null data shipIndex keeps its earlier value, and the name text further down is
        // left empty.
        if (shipDataIn == null)
        {
            shipData = null;
            SetAirshipIcon(-1);
        }
        else
        {
            shipData = shipDataIn;
            shipIndex = shipIndexIn;
            SetAirshipIcon(shipData.FrameId);
        }

        magnifyButton.gameObject.SetActive(false);

        magnifyButton.onClick.RemoveAllListeners();
        if (shipIndex > -1)
        {
            if (shipData != null)
            {
                magnifyButton.onClick.AddListener(delegate
                {
                    PersistencePanel.Inst.OpenShipInformationPopup(shipIndex, shipData);
                });
            }
        }

        // Only the PORT scene counts here: fleet ships then show their current location's short
        // name in the palegreen2 style, elsewhere a traversing-the-sky text.
        bool depart = SceneManager.GetActiveScene().name == "PORT";
        transferTimeText.text = "";

        shipNameText.text = shipData != null ? LocalizationManager.Inst.GetLocalizedValue(shipData.GetShipName()) : "";

        // Read even with null data, so shipIndex must still index AllShipDetailData.
        currentShipDetailData = PlayerManager.Inst.Airship.AllShipDetailData()[shipIndex];

        // Roles are checked in order active ship, first escort, second escort, so a ship matching
        // more than one gets the first.
        if (PlayerManager.Inst.Profile.ActiveShip == shipIndex)
        {
            shipStatusIcon.sprite = flagshipIconSprite;
            if (depart)
            {
                statusText.text = LocalizationManager.Inst.GetLocalizedValue("fleet_flagship") + " - " + "<style=\"palegreen2\">" + LocalizationManager.Inst.GetLocalizedValue(PortsTravelDataManager.Inst.GetShortNameByID(currentShipDetailData.Location.LocationId)) + "</style>";
            }
            else
            {
                statusText.text = LocalizationManager.Inst.GetLocalizedValue("fleet_flagship") + " - " + LocalizationManager.Inst.GetLocalizedValue("travel_traversingthesky");
            }
            int capacity;
            // Each role block sets the same kind of cargo counter: with remain 12 and capacity 10
            // the text is "(12/10)", tinted tomato, and the over-capacity image is shown; 10/10 is
            // tinted strgrid and 8/10 white.
            int remain = InventoryExtension.GetCargoItemsCount(shipIndex, out capacity);
            cargoSizeText.text = "(" + remain.ToString() + "/" + capacity.ToString() + ")";
            cargoSizeIcon.gameObject.SetActive(true);
            cargoSizeIcon.sprite = IconSpriteManager.Inst.GetFloatingTextGenericIcon("StorageFleet");
            if (remain < capacity)
            {
                cargoSizeIcon.color = Color.white;
                cargoSizeText.color = Color.white;
            }
            else if (remain == capacity)
            {
                cargoSizeIcon.color = GlobalData.GetColorPalette(EColorPalette.strgrid);
                cargoSizeText.color = GlobalData.GetColorPalette(EColorPalette.strgrid);
            }
            else
            {
                cargoSizeIcon.color = GlobalData.GetColorPalette(EColorPalette.tomato);
                cargoSizeText.color = GlobalData.GetColorPalette(EColorPalette.tomato);
            }
            // The second argument is true for the three fleet roles and false for other ships.
            ShowOverCapacityImage(remain > capacity, true);
        }
        else if (PlayerManager.Inst.Profile.FirstEscortShipIndex == shipIndex)
        {
            shipStatusIcon.sprite = firstEscortIconSprite;
            if (depart)
            {
                statusText.text = LocalizationManager.Inst.GetLocalizedValue("fleet_escort1") + " - " + "<style=\"palegreen2\">" + LocalizationManager.Inst.GetLocalizedValue(PortsTravelDataManager.Inst.GetShortNameByID(currentShipDetailData.Location.LocationId)) + "</style>";
            }
            else
            {
                statusText.text = LocalizationManager.Inst.GetLocalizedValue("fleet_escort1") + " - " + LocalizationManager.Inst.GetLocalizedValue("travel_traversingthesky");
            }
            int capacity;
            int remain = InventoryExtension.GetCargoItemsCount(shipIndex, out capacity);
            cargoSizeText.text = "(" + remain.ToString() + "/" + capacity.ToString() + ")";
            cargoSizeIcon.gameObject.SetActive(true);
            cargoSizeIcon.sprite = IconSpriteManager.Inst.GetFloatingTextGenericIcon("StorageFleet");
            if (remain < capacity)
            {
                cargoSizeIcon.color = Color.white;
                cargoSizeText.color = Color.white;
            }
            else if (remain == capacity)
            {
                cargoSizeIcon.color = GlobalData.GetColorPalette(EColorPalette.strgrid);
                cargoSizeText.color = GlobalData.GetColorPalette(EColorPalette.strgrid);
            }
            else
            {
                cargoSizeIcon.color = GlobalData.GetColorPalette(EColorPalette.tomato);
                cargoSizeText.color = GlobalData.GetColorPalette(EColorPalette.tomato);
            }
            ShowOverCapacityImage(remain > capacity, true);
        }
        else if (PlayerManager.Inst.Profile.SecondEscortShipIndex == shipIndex)
        {
            shipStatusIcon.sprite = secondEscortIconSprite;
            if (depart)
            {
                statusText.text = LocalizationManager.Inst.GetLocalizedValue("fleet_escort2") + " - " + "<style=\"palegreen2\">" + LocalizationManager.Inst.GetLocalizedValue(PortsTravelDataManager.Inst.GetShortNameByID(currentShipDetailData.Location.LocationId)) + "</style>";
            }
            else
            {
                statusText.text = LocalizationManager.Inst.GetLocalizedValue("fleet_escort2") + " - " + LocalizationManager.Inst.GetLocalizedValue("travel_traversingthesky");
            }
            int capacity;
            int remain = InventoryExtension.GetCargoItemsCount(shipIndex, out capacity);
            cargoSizeText.text = "(" + remain.ToString() + "/" + capacity.ToString() + ")";
            cargoSizeIcon.gameObject.SetActive(true);
            cargoSizeIcon.sprite = IconSpriteManager.Inst.GetFloatingTextGenericIcon("StorageFleet");
            if (remain < capacity)
            {
                cargoSizeIcon.color = Color.white;
                cargoSizeText.color = Color.white;
            }
            else if (remain == capacity)
            {
                cargoSizeIcon.color = GlobalData.GetColorPalette(EColorPalette.strgrid);
                cargoSizeText.color = GlobalData.GetColorPalette(EColorPalette.strgrid);
            }
            else
            {
                cargoSizeIcon.color = GlobalData.GetColorPalette(EColorPalette.tomato);
                cargoSizeText.color = GlobalData.GetColorPalette(EColorPalette.tomato);
            }
            ShowOverCapacityImage(remain > capacity, true);
        }
        else
        {
            // Ships outside the fleet are either in transfer, shown with the second escort sprite
            // and the destination's short name, or on standby, shown with their port's icon and
            // current location name.
            isSending = (currentShipDetailData.TimeTransferred > 0);
            if (isSending)
            {
                shipStatusIcon.sprite = secondEscortIconSprite;
                statusText.text = LocalizationManager.Inst.GetLocalizedValue("ship_status_en_route") + " - " + LocalizationManager.Inst.GetLocalizedValue(PortsTravelDataManager.Inst.GetShortNameByID(currentShipDetailData.ToLocation.LocationId));
            }
            else
            {
                shipStatusIcon.sprite = IconSpriteManager.Inst.GetPortIconByID(currentShipDetailData.Location.LocationId);
                statusText.text = LocalizationManager.Inst.GetLocalizedValue("ship_status_standby") + " - " + LocalizationManager.Inst.GetLocalizedValue(PortsTravelDataManager.Inst.GetShortNameByID(currentShipDetailData.Location.LocationId));

            }
            int capacity;
            int remain = InventoryExtension.GetCargoItemsCount(shipIndex, out capacity);
            cargoSizeText.text = "(" + remain.ToString() + "/" + capacity.ToString() + ")";
            cargoSizeIcon.gameObject.SetActive(true);
            // Ships outside the fleet use the "Storage" icon instead of "StorageFleet".
            cargoSizeIcon.sprite = IconSpriteManager.Inst.GetFloatingTextGenericIcon("Storage");
            if (remain < capacity)
            {
                cargoSizeIcon.color = Color.white;
                cargoSizeText.color = Color.white;
            }
            else if (remain == capacity)
            {
                cargoSizeIcon.color = GlobalData.GetColorPalette(EColorPalette.strgrid);
                cargoSizeText.color = GlobalData.GetColorPalette(EColorPalette.strgrid);
            }
            else
            {
                cargoSizeIcon.color = GlobalData.GetColorPalette(EColorPalette.tomato);
                cargoSizeText.color = GlobalData.GetColorPalette(EColorPalette.tomato);
            }
            ShowOverCapacityImage(remain > capacity, false);
        }

        // A slot for the ship currently in use is marked and cannot be toggled; the disable sprite
        // is shown through EnableToggle.
        if (isCurrentInUse)
        {
            currentInUseObj.SetActive(true);
            toggle.interactable = false;
            EnableToggle(false);
        }
        else
        {
            currentInUseObj.SetActive(false);
            toggle.interactable = true;
            EnableToggle(true);
        }
    }

    /// <summary>
    /// Hides the shared hover panel kept on PersistencePanel.
    /// </summary>
    public void ClosePartHoverPanel()
    {
        PersistencePanel.Inst.ShipHoverDetailPanel.SetRenderPanel(false, false);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        ClosePartHoverPanel();
        magnifyButton.gameObject.SetActive(false);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // The hover detail appears only for a slot with data, but the magnify button appears on
        // any enter; OnPointerExit hides both.
        if (shipData != null)
        {
            PersistencePanel.Inst.ShipHoverDetailPanel.DisplayDetail(shipIndex, false);
            PersistencePanel.Inst.ShipHoverDetailPanel.SetRenderPanel(true, false);
        }
        magnifyButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Starts at the largest nonzero unit and includes every smaller unit even when zero, each
    /// followed by its localized short suffix: 1 day, 0 hours, 5 minutes, 3 seconds shows as 1, 0,
    /// 5, 3 with day, hour, minute and second suffixes, while 45 seconds alone shows just 45 and
    /// the second suffix.
    /// </summary>
    private string GetETAString(TimeSpan t)
    {
        if (t.Days > 0)
            return string.Format("{0}" + LocalizationManager.Inst.GetLocalizedValue("metric_shortday") + " {1}" + LocalizationManager.Inst.GetLocalizedValue("metric_shorthour") + " {2}" + LocalizationManager.Inst.GetLocalizedValue("metric_shortminute") + " {3}" + LocalizationManager.Inst.GetLocalizedValue("metric_shortsec"), t.Days, t.Hours, t.Minutes, t.Seconds);
        if (t.Hours > 0)
            return string.Format("{0}" + LocalizationManager.Inst.GetLocalizedValue("metric_shorthour") + " {1}" + LocalizationManager.Inst.GetLocalizedValue("metric_shortminute") + " {2}" + LocalizationManager.Inst.GetLocalizedValue("metric_shortsec"), t.Hours, t.Minutes, t.Seconds);
        if (t.Minutes > 0)
            return string.Format("{0}" + LocalizationManager.Inst.GetLocalizedValue("metric_shortminute") + " {1}" + LocalizationManager.Inst.GetLocalizedValue("metric_shortsec"), t.Minutes, t.Seconds);
        return string.Format("{0}" + LocalizationManager.Inst.GetLocalizedValue("metric_shortsec"), t.Seconds);
    }

    /// <summary>
    /// Shows the disable sprite whenever the toggle is not interactable.
    /// </summary>
    public void EnableToggle(bool toEnable)
    {
        toggle.interactable = toEnable;
        disableSprite.SetActive(!toEnable);
    }
}
