/*
 * Shows one airship as a selectable UI slot in fleet and hangar lists. One of three Setup
 * overloads stores the ship data and index, sets the airframe icon, rebinds the magnifier button
 * to a ship-information popup and refreshes the over-capacity marker. SetLocationBG then fills the
 * status overlay from the slot state and the player's profile. Pointer enter and exit open and
 * close the shared hover detail panel and show or hide the magnifier. The Normal state may load
 * the ship's detail record and sending flag, which UpdateTransferTime, ShipDetailData and
 * IsSending read afterwards, so that path must run before them.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Extends ShipSlot, whose members SetAirshipIcon, colorBG and airframeSprite this class drives for
/// the icon and background art.
/// </summary>
public class ShipSlotToggle : ShipSlot, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    protected Toggle toggle;
    /// <summary>
    /// When false, the pointer events leave the shared hover panel alone, but the magnifier still
    /// follows pointer enter and exit.
    /// </summary>
    [SerializeField]
    private bool isShowHover = true;
    /// <summary>
    /// Shown only while the Normal state finds the ship's TimeTransferred above zero, and toggled
    /// in SetLocationBG.
    /// </summary>
    [SerializeField]
    protected GameObject sendingIconGroup;
    [SerializeField]
    protected Image locationBG;
    [SerializeField]
    protected TextMeshProUGUI locationText;
    [SerializeField]
    protected TextMeshProUGUI slotMsgTxt;
    [SerializeField]
    protected TextMeshProUGUI shipCostTxt;
    [SerializeField]
    protected Image shipSelectionIcon;
    [SerializeField]
    protected Sprite flagshipIconSprite;
    [SerializeField]
    protected Sprite firstEscortIconSprite;
    [SerializeField]
    protected Sprite secondEscortIconSprite;
    /// <summary>
    /// The four battle-result sprites replace the base class's colorBG sprite in the matching
    /// BattleResult states of SetLocationBG.
    /// </summary>
    [SerializeField]
    protected Sprite capsizedBGSprite;
    [SerializeField]
    protected Sprite capturedBGSprite;
    [SerializeField]
    protected Sprite surrenderedBGSprite;
    [SerializeField]
    protected Sprite escapedBGSprite;
    [SerializeField]
    private Button magnifyButton;

    protected ShipData shipData;

    /// <summary>
    /// Assigned only in the Normal branch of SetLocationBG for ships that are neither flagship nor
    /// escort, and left null or from an earlier call otherwise.
    /// </summary>
    protected ShipDetailData currentShipDetailData;
    
    /// <summary>
    /// Only the first Setup overload writes this, and only its magnifier popup reads it, converted
    /// to a string.
    /// </summary>
    protected int shipID = -1;
    /// <summary>
    /// Compared against the profile's flagship and escort indices and used to index
    /// AllShipDetailData. A value below zero disables the second overload's magnifier and every
    /// overload's over-capacity check.
    /// </summary>
    protected int shipIndex;
    protected bool isNPC;
    /// <summary>
    /// Set true only inside a magnifyButton null check, so when true the button exists and has a
    /// click listener.
    /// </summary>
    protected bool isBindingMagnifyButton;

    protected bool isSending;

    /// <summary>
    /// Replacing the toggle through this setter does not move the OnToggle listener that Awake
    /// added to the serialized toggle.
    /// </summary>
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

    /// <summary>
    /// Runs once per instance, so the toggle must already be assigned in the inspector when the
    /// object wakes.
    /// </summary>
    private void Awake()
    {
        toggle.onValueChanged.AddListener(OnToggle);
    }

    private void OnToggle(bool isOn)
    {
    }

    /// <summary>
    /// Setting isOn raises onValueChanged only when the toggle was off, and that runs any listeners
    /// added with AddToggleListener.
    /// </summary>
    public void Select()
    {
        toggle.isOn = true;
    }

    /// <summary>
    /// Nothing here removes these listeners, so each call adds one more callback per value change.
    /// </summary>
    public void AddToggleListener(UnityEngine.Events.UnityAction<bool> callback)
    {
        toggle.onValueChanged.AddListener(callback);
    }

    /// <summary>
    /// Overload keyed by a separate ship ID for the popup. It resets isNPC and never touches the
    /// location overlay, and with null data shipIndex keeps its previous value while the icon is
    /// set with -1.
    /// </summary>
    public void Setup(ShipData shipDataIn , int shipIDIn , int shipIndexIn = -1)
    {
        isNPC = false;
        shipID = shipIDIn;
        isBindingMagnifyButton = false;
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
        if (magnifyButton != null)
        {
            magnifyButton.gameObject.SetActive(false);
            // Old listeners are cleared before rebinding, and the button stays hidden until
            // OnPointerEnter shows it.
            magnifyButton.onClick.RemoveAllListeners();
   
            if (shipData != null)
            {
                isBindingMagnifyButton = true;
                // The lambda reads the shipID and shipData fields at click time, so a later Setup
                // changes what the existing listener opens.
                magnifyButton.onClick.AddListener(() => { PersistencePanel.Inst.OpenShipInformationPopup(shipID.ToString(), shipData); });
            }
        }
        // The marker is computed only outside PVP and the PVP menu, with ship data and a
        // non-negative index. For example, 12 cargo items against a max of 10 makes count > max
        // true.
        if (!(SceneController.Inst.GetCurrentGameMode() == AbstractGameModeController.GameMode.PVP || SceneController.Inst.GetCurrentGameMode() == AbstractGameModeController.GameMode.PVPMenu) && shipData != null && shipIndex > -1)
        {
            int count, max;
            count = shipIndex.GetCargoItemsCount(out max);
            ShowOverCapacityImage(count > max , shipIndex);
        }
        else
            ShowOverCapacityImage(false , false);
    }

    /// <summary>
    /// Main overload for fleet and hangar lists. It sets isNPC, keeps the previous airframe icon
    /// when ShowAirShipIcon is false, binds the magnifier unless it is hidden, then applies the
    /// overlay for the given state.
    /// </summary>
    public void Setup(ShipData shipDataIn , int shipIndexIn , bool isInPort , ShipSlotToggleState state = ShipSlotToggleState.Normal , bool isNPCIn = false , bool ShowAirShipIcon = true , bool isHideMagnifyButton = false , bool showFleetPower = false)
    {
        isNPC = isNPCIn;
        isBindingMagnifyButton = false;

        if (shipDataIn == null)
        {
            shipData = null;
            SetAirshipIcon(-1);
        }
        else
        {
            shipData = shipDataIn;
            shipIndex = shipIndexIn;
            if (ShowAirShipIcon)
                SetAirshipIcon(shipData.FrameId);
        }
        if (magnifyButton != null)
        {
            magnifyButton.gameObject.SetActive(false);
            magnifyButton.onClick.RemoveAllListeners();

            if (!isHideMagnifyButton)
            {
                if (shipIndex > -1 && shipData != null)
                {
                    isBindingMagnifyButton = true;
                    // NPC ships pass their index as a string and player ships pass it as an int,
                    // which selects different popup overloads.
                    if (isNPC)
                    {
                        magnifyButton.onClick.AddListener(() => { PersistencePanel.Inst.OpenShipInformationPopup(shipIndex.ToString(), shipData); });
                    }
                    else
                    {
                        magnifyButton.onClick.AddListener(() => { PersistencePanel.Inst.OpenShipInformationPopup(shipIndex, shipData); });
                    }
                }
            }
        }
        
        SetLocationBG(state, isInPort);

        // The roster shows each airframe's fleet power in the number text; an empty slot clears it.
        if (showFleetPower && shipCostTxt != null)
        {
            // N0 gives thousands separators and no decimals, so 15234 shows as 15,234 under an
            // English culture.
            shipCostTxt.text = shipData != null ? AirframesManager.Inst.GetFleetPowerByID(shipData.FrameId).ToString("N0") : string.Empty;
        }
        
        // Same rule as the first overload, except that NPC slots also skip the count.
        if (!(SceneController.Inst.GetCurrentGameMode() == AbstractGameModeController.GameMode.PVP || SceneController.Inst.GetCurrentGameMode() == AbstractGameModeController.GameMode.PVPMenu) && !isNPC && shipData != null && shipIndex > -1)
        {
            int count, max;
            count = shipIndex.GetCargoItemsCount(out max);
            ShowOverCapacityImage(count > max , shipIndex);
        }
        else
            ShowOverCapacityImage(false , false);
    }

    /// <summary>
    /// Shows an airframe icon by ID only. shipData is left as it was, so the over-capacity check
    /// below and the hover panel still use whatever ship data an earlier Setup stored.
    /// </summary>
    public void Setup(int frameId , int shipIndexIn , bool isInPort , ShipSlotToggleState state = ShipSlotToggleState.Normal , bool isNPCIn = false)
    {
        isNPC = isNPCIn;

        shipIndex = shipIndexIn;
        isBindingMagnifyButton = false;

        
        SetAirshipIcon(frameId);

        if (magnifyButton != null)
        {
            magnifyButton.gameObject.SetActive(false);
            magnifyButton.onClick.RemoveAllListeners();
        }
        
        SetLocationBG(state, isInPort);
        if (!(SceneController.Inst.GetCurrentGameMode() == AbstractGameModeController.GameMode.PVP || SceneController.Inst.GetCurrentGameMode() == AbstractGameModeController.GameMode.PVPMenu) && !isNPC && shipData != null && shipIndex > -1)
        {
            int count, max;
            count = shipIndex.GetCargoItemsCount(out max);
            ShowOverCapacityImage(count > max , shipIndex);
        }
        else
            ShowOverCapacityImage(false , false);
    }

    /// <summary>
    /// Leaves ship data, index and magnifier untouched. The battle-result states ignore isInPort,
    /// so false is passed.
    /// </summary>
    public void SetupForBattleResult(Airship airship, ShipSlotToggleState state)
    {
        SetAirshipIcon(airship.FrameId);
        SetLocationBG(state, false);
    }

    /// <summary>
    /// Builds the overlay under the slot icon: a 0.8-alpha dark backing with text, a transparent
    /// backing with gray text, or nothing. If either image is unassigned, it changes nothing at
    /// all.
    /// </summary>
    public void SetLocationBG(ShipSlotToggleState state , bool isInPort)
    {
        if (locationBG == null || shipSelectionIcon == null)
        {
            return;
        }

        switch (state)
        {
            case ShipSlotToggleState.ViewOnly:
                {
                    locationBG.gameObject.SetActive(false);
                    shipSelectionIcon.gameObject.SetActive(false);
                }
                break;

            case ShipSlotToggleState.Undo:
                {
                    locationBG.gameObject.SetActive(true);
                    // Alpha 0 keeps the backing object active so its text shows, but without the
                    // dark fill.
                    locationBG.color = new Color(0,0,0,0);
                    shipSelectionIcon.gameObject.SetActive(false);
                    locationText.text = "<style=gray2>" + LocalizationManager.Inst.GetLocalizedValue("hangar_remove") + "</style>";
                }
                break;

            case ShipSlotToggleState.Empty:
                {
                    locationBG.gameObject.SetActive(true);
                    locationBG.color = new Color(0,0,0,0);
                    shipSelectionIcon.gameObject.SetActive(false);
                    locationText.text = "<style=gray2>" + LocalizationManager.Inst.GetLocalizedValue("hangar_empty") + "</style>";
                }
                break;

            case ShipSlotToggleState.Normal:
                {
                    // The checks run in order, so an index matching several profile roles shows
                    // only the first: flagship, then first escort, then second escort.
                    if (PlayerManager.Inst.Profile.ActiveShip == shipIndex)
                    {
                        locationBG.gameObject.SetActive(true);
                        locationBG.color = new Color(0, 0, 0, 0.8f);
                        shipSelectionIcon.gameObject.SetActive(true);
                        shipSelectionIcon.sprite = flagshipIconSprite;
                        locationText.text = "<style=white>" + LocalizationManager.Inst.GetLocalizedValue("fleet_flagship") + "</style>";
                    }
                    else if (PlayerManager.Inst.Profile.FirstEscortShipIndex == shipIndex)
                    {
                        locationBG.gameObject.SetActive(true);
                        locationBG.color = new Color(0, 0, 0, 0.8f);
                        shipSelectionIcon.gameObject.SetActive(true);
                        shipSelectionIcon.sprite = firstEscortIconSprite;
                        locationText.text = "<style=white>" + LocalizationManager.Inst.GetLocalizedValue("fleet_escort1") + " </style>";
                    }
                    else if (PlayerManager.Inst.Profile.SecondEscortShipIndex == shipIndex)
                    {
                        locationBG.gameObject.SetActive(true);
                        locationBG.color = new Color(0, 0, 0, 0.8f);
                        shipSelectionIcon.gameObject.SetActive(true);
                        shipSelectionIcon.sprite = secondEscortIconSprite;
                        locationText.text = "<style=white>" + LocalizationManager.Inst.GetLocalizedValue("fleet_escort2") + "</style>";
                    }
                    else
                    {
                        // Indexes the detail list directly, so shipIndex must be a valid position
                        // in it; a negative or out-of-range index throws here.
                        currentShipDetailData = PlayerManager.Inst.Airship.AllShipDetailData()[shipIndex];

                        // A positive TimeTransferred marks the ship as in transit, and the
                        // activeSelf comparison avoids calling SetActive when nothing changes.
                        isSending = currentShipDetailData.TimeTransferred > 0;
                        if (sendingIconGroup.gameObject.activeSelf != isSending)
                            sendingIconGroup.gameObject.SetActive(isSending);

                        // While sending, this branch sets neither text nor color, leaving
                        // UpdateTransferTime to fill in the destination and ETA.
                        if (isSending)
                        {
                            locationBG.gameObject.SetActive(true);
                            shipSelectionIcon.gameObject.SetActive(false);
                        }
                        else
                        {
                            if (!isInPort)
                            {
                                locationBG.gameObject.SetActive(true);
                                locationBG.color = new Color(0, 0, 0, 0.8f);
                                shipSelectionIcon.gameObject.SetActive(false);
                                locationText.text =
                                    "<style=gray2>" + LocalizationManager.Inst.GetLocalizedValue("fleet_location") +
                                    ":</style>" + "\n<style=palegold2>"
                                    + LocalizationManager.Inst.GetLocalizedValue(
                                        PortsTravelDataManager.Inst.GetShortNameByID(currentShipDetailData.Location.LocationId) )+
                                    "</style>";
                            }
                            else
                            {
                                // In port, a ship at the player's current base shows no overlay,
                                // while ships elsewhere show their location's short name.
                                if (currentShipDetailData.Location.LocationId != PlayerManager.Inst.Airship.Location.LocationPoint.BaseId)
                                {
                                    locationBG.gameObject.SetActive(true);
                                    locationBG.color = new Color(0, 0, 0, 0.8f);
                                    shipSelectionIcon.gameObject.SetActive(false);
                                    locationText.text =
                                        "<style=gray2>" + LocalizationManager.Inst.GetLocalizedValue("fleet_location") +
                                        ":</style>" + "\n<style=palegold2>"
                                        + LocalizationManager.Inst.GetLocalizedValue(
                                            PortsTravelDataManager.Inst.GetShortNameByID(currentShipDetailData.Location.LocationId) )+
                                        "</style>";
                                }
                                else
                                {
                                    locationBG.gameObject.SetActive(false);
                                    shipSelectionIcon.gameObject.SetActive(false);
                                }
                            }
                        }
                    }
                }
                break;

            case ShipSlotToggleState.CurrentInUse:
                {
                    locationBG.gameObject.SetActive(true);
                    locationBG.color = new Color(0, 0, 0, 0.8f);
                    shipSelectionIcon.gameObject.SetActive(false);
                    locationText.text = "<style=gray2>" + LocalizationManager.Inst.GetLocalizedValue("fleet_currentlyinuse") + "</style>";
                }
                break;

            case ShipSlotToggleState.BattleResult_Capsized:
                {
                    locationBG.gameObject.SetActive(true);
                    locationBG.color = new Color(0, 0, 0, 0.8f);
                    shipSelectionIcon.gameObject.SetActive(false);
                    locationText.text = "<style=tomato>" + LocalizationManager.Inst.GetLocalizedValue("fleet_capsized") + "</style>";
                    // Battle-result states also swap the base class's colorBG sprite for the
                    // matching result art.
                    colorBG.sprite = capsizedBGSprite;
                }
                break;

            case ShipSlotToggleState.BattleResult_Captured:
                {
                    locationBG.gameObject.SetActive(true);
                    locationBG.color = new Color(0, 0, 0, 0.8f);
                    shipSelectionIcon.gameObject.SetActive(false);
                    locationText.text = "<style=palegold2>" + LocalizationManager.Inst.GetLocalizedValue("fleet_captured") + "</style>";
                    colorBG.sprite = capturedBGSprite;
                }
                break;

            case ShipSlotToggleState.BattleResult_Surrendered:
                {
                    locationBG.gameObject.SetActive(true);
                    locationBG.color = new Color(0, 0, 0, 0.8f);
                    shipSelectionIcon.gameObject.SetActive(false);
                    locationText.text = "<style=gray2>" + LocalizationManager.Inst.GetLocalizedValue("fleet_surrendered") + "</style>";
                    colorBG.sprite = surrenderedBGSprite;
                }
                break;
            case ShipSlotToggleState.BattleResult_Escaped:
                {
                    locationBG.gameObject.SetActive(true);
                    locationBG.color = new Color(0, 0, 0, 0.8f);
                    shipSelectionIcon.gameObject.SetActive(false);
                    locationText.text = "<style=gray2>" + LocalizationManager.Inst.GetLocalizedValue("fleet_escaped") + "</style>";
                    colorBG.sprite = escapedBGSprite;
                }
                break;
        }
    }

    /// <summary>
    /// Only slots with hover enabled close the shared panel, so a slot with hover off never hides a
    /// panel another slot opened.
    /// </summary>
    public void ClosePartHoverPanel()
    {
        if (isShowHover)
        {
            PersistencePanel.Inst.ShipHoverDetailPanel.SetRenderPanel(false);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        ClosePartHoverPanel();
        // The flag is only true when magnifyButton exists, which covers the access below.
        if (isBindingMagnifyButton)
        {
            magnifyButton.gameObject.SetActive(false);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (isShowHover && shipData != null)
        {
            // Fills the shared panel from shipIndex and isNPC before showing it, and slots without
            // ship data open nothing.
            PersistencePanel.Inst.ShipHoverDetailPanel.DisplayDetail(shipIndex, isNPC);
            PersistencePanel.Inst.ShipHoverDetailPanel.SetRenderPanel(true);
        }
        if (isBindingMagnifyButton)
        {
            magnifyButton.gameObject.SetActive(true);
        }
    }

    public void EnableFrameSprite(bool enable)
    {
        // Toggles the airframe image's parent object, which also hides any siblings under that
        // parent.
        airframeSprite.transform.parent.gameObject.SetActive(enable);
    }

    #region Slot Msg

    public void EnableSlotMsg(bool enable)
    {
        // The bool test uses Unity's object check, so a destroyed text component also counts as
        // missing.
        if (!slotMsgTxt) { return; }
        slotMsgTxt.gameObject.SetActive(enable);
    }

    public void SetSlotMsg(string msg)
    {
        if (!slotMsgTxt) { return; }

        slotMsgTxt.SetText(msg, true);
    }

    #endregion

    /// <summary>
    /// Shows empty text for missing data or a cost of zero or less. For example, 2500 shows as
    /// 2,500 under an English culture.
    /// </summary>
    public void UpdateShipCostText()
    {
        if (shipCostTxt == null) 
        {
            return;
        }
        
        if (shipData != null && shipData.ShipCost > 0) 
        {
            shipCostTxt.text = shipData.ShipCost.ToString("N0");
        } 
        else 
        {
            shipCostTxt.text = string.Empty;
        }
    }

    /// <summary>
    /// Reads currentShipDetailData.ToLocation, so SetLocationBG must already have run the Normal
    /// branch for a ship that is neither flagship nor escort. The leading line break leaves the
    /// first text line empty, with the destination and ETA below it.
    /// </summary>
    public void UpdateTransferTime(string etaTime)
    {
        locationBG.gameObject.SetActive(true);
        shipSelectionIcon.gameObject.SetActive(false);
        locationText.text = "\n<style=palegold2>" + LocalizationManager.Inst.GetLocalizedValue(PortsTravelDataManager.Inst.GetShortNameByID(currentShipDetailData.ToLocation.LocationId)) + "</style>" + "\n<style=palegreen2>" + etaTime + "</style>";
    }
}
