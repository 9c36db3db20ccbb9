/*
 * Shows one quest line's current quest as a panel with its name, its description, the demanded
 * items (each marked by whether the player holds it) and the rewards, then runs the delivery that
 * spends the demands and grants the rewards. The public SetupQuest reads the saved quest index
 * and, while that index lies inside the list, builds the view through the private overload. That
 * overload also records which inventory entries and currencies a delivery would spend, and decides
 * whether the proceed button is enabled, locked by a countdown or blocked for lack of space. A
 * click checks space again through IsSpaceAvailable, which also stores the free cargo count that
 * the delivery coroutine uses up while placing rewards. The coroutine plays a stamp animation and
 * an optional dialog, then calls RefreshQuestPanel, which rebuilds the panel from fresh save data
 * inside a UI transition.
 */
using Narrative;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Unity component that owns the quest view and the delivery flow; SetupRootNotification must run
/// before any quest setup, because every cloned demand or reward badge is registered under the root
/// it stores.
/// </summary>
public class QuestPanel : MonoBehaviour
{
    [Header("Quest GUI")]
    [SerializeField] private GameObject currentQuestTxt;
    [SerializeField] GameObject mask;
    [SerializeField] RectTransform questContiner;
    [SerializeField] Canvas parentCanvas;
    [SerializeField] Canvas questItemCanvas;
    [SerializeField] TextMeshProUGUI officerNameText;
    [SerializeField] TextMeshProUGUI questNameText;
    [SerializeField] TextMeshProUGUI questDesText;
    [SerializeField] TextTypingComponent questDesTextTyping;
    [SerializeField] InventoryItemToggle questDemandItemTemplate;
    [SerializeField] InventoryItemToggle questRewarditemTemplate;
    [SerializeField] Button deliveryButton;
    [SerializeField] TextMeshProUGUI deliveryButtonText;
    [SerializeField] GameObject deliveryButtonGlowObject;
    [SerializeField] UiTransitionComponent uiTransition;
    [SerializeField] Image questClearImg;
    /// <summary>
    /// Maps normalized stamp time in 0..1 to the blend factor used for both scale and alpha in
    /// PlayQuestClearStampCoroutine.
    /// </summary>
    [SerializeField] AnimationCurve questClearAnimCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
    /// <summary>
    /// Seconds, measured in unscaled time, for the stamp animation; the delivery coroutine also
    /// waits this long plus one second before any dialog.
    /// </summary>
    [SerializeField] float questClearStampDuration = 0.5f;
    /// <summary>
    /// Quest line being shown; RefreshQuestPanel and the delivery coroutine look up fresh save data
    /// through its QuestLineID, and a null here makes a refresh end immediately.
    /// </summary>
    private QuestSystem.QuestList currentQuestList = null;
    private QuestSystem.QuestList.Quest currentQuest;
    /// <summary>
    /// Inventory entry key to item id for every entry a delivery would remove; rebuilt on each
    /// quest setup and read only when the quest deducts its demands.
    /// </summary>
    private Dictionary<int, string> demandItemsRemoving = null;
    /// <summary>
    /// Currency id to amount for each currency demand the player can already cover; a currency that
    /// falls short is left out.
    /// </summary>
    private Dictionary<string, int> demandCurrenciesRemoving = null;

    private ParentNotifyableUI currentRootNotifyable = null;
    /// <summary>
    /// Badge components of the current clones, collected so the delivery can clear the clearable
    /// ones once the quest is handed in.
    /// </summary>
    private List<AbstractNotifyableUI> currentNotifyUIs = null;
    /// <summary>
    /// Invoked with the refreshed save on every panel refresh, just before the panel is rebuilt.
    /// </summary>
    private UnityEngine.Events.UnityAction<QuestSystem.QuestSaveData> notifyNewQuestDelegate = null;

    /// <summary>
    /// While true, Update rewrites the button text each frame with the time remaining until
    /// countdownFinishTime.
    /// </summary>
    private bool isCountdown = false;
    private DateTime countdownFinishTime;

    /// <summary>
    /// Free cargo slots computed by IsSpaceAvailable; the delivery coroutine lowers it as reward
    /// stacks fill the cargo, so it must be refreshed right before a delivery starts.
    /// </summary>
    private int cargoAvailableSpace = 0;
    private int warehouseAvailableSpace = 0;

    /// <summary>
    /// True from the start of the delivery coroutine until the transition-in of the following
    /// refresh completes, or at once when a refresh finds no quest list.
    /// </summary>
    [field: SerializeField]
    public bool IsPlayingDeliverySequence { get; private set; }

    #region MonoBehavior
    /// <summary>
    /// Clears listeners added at runtime before adding the delivery handler, so a repeated Start
    /// cannot make one click fire the handler twice.
    /// </summary>
    void Start()
    {
        deliveryButton.onClick.RemoveAllListeners();
        deliveryButton.onClick.AddListener(() => { OnClickDeliveryQuest(); });
    }
    #endregion

    #region Other Method

    /// <summary>
    /// Restarts the typing effect on the description; the component is optional, so nothing happens
    /// when it is not assigned.
    /// </summary>
    public void PlayTypingDesText()
    {
        if (questDesTextTyping != null)
        {
            questDesTextTyping.StartTextTyping();
        }
    }

    /// <summary>
    /// Shows or hides the quest container, the current-quest label and the name and description
    /// groups together; the item canvas and button state are left to SetupQuest.
    /// </summary>
    public void SetPanelActive(bool active)
    {
        questContiner.gameObject.SetActive(active);
        currentQuestTxt.SetActive(active);
        questDesGrp.SetActive(active);
        questNameGrp.SetActive(active);
    }

    public void SetOfficerName(string name) { officerNameText.SetText(name); }

    /// <summary>
    /// Stores the root used for every badge added during quest setup and places the delivery
    /// button's own badge under it when the button has one.
    /// </summary>
    public void SetupRootNotification(ParentNotifyableUI rootNotifyable)
    {
        currentRootNotifyable = rootNotifyable;

        AbstractNotifyableUI broadcastNotify = deliveryButton.GetComponent<AbstractNotifyableUI>();
        if (broadcastNotify != null)
            rootNotifyable.AddChildNotifyUI(broadcastNotify);
    }

    /// <summary>
    /// Replaces any previous delegate; only one listener is kept.
    /// </summary>
    public void SetNotifyUIDelegate(UnityEngine.Events.UnityAction<QuestSystem.QuestSaveData> action)
    {
        this.notifyNewQuestDelegate = action;
    }

    #endregion
    /// <summary>
    /// Entry point for showing a quest line; isCountdown is cleared first, so a countdown from the
    /// previously shown quest stops unless the new quest starts its own.
    /// </summary>
    public void SetupQuest(QuestSystem.QuestList questList, QuestSystem.QuestSaveData questSave)
    {
        currentQuestList = questList;
        isCountdown = false;
        // An index at or past QuestCount means every quest in the line is finished, so the
        // localized empty text is shown instead and the item canvas and delivery button are
        // switched off.
        if (questSave.CurrentQuest < questList.QuestCount())
        {
            QuestSystem.QuestList.Quest newQuest = questList.GetQuest(questSave.CurrentQuest);

            SetupQuest(newQuest, questSave.CountdownTimeStamp);

            questItemCanvas.enabled = true;
        }
        else
        {

            // The empty-state text key comes from the quest manager for this quest line, so each
            // line can show its own finished message.
            questDesText.SetText(LocalizationManager.Inst.GetLocalizedValue(QuestSystem.QuestManager.Inst.GetQuestEmpty(currentQuestList.QuestLineID)));
            questNameText.SetText("");
            questItemCanvas.enabled = false;
            deliveryButton.interactable = false;
            deliveryButtonGlowObject.SetActive(false);
        }
    }

    /// <summary>
    /// Builds demand and reward clones, fills demandItemsRemoving and demandCurrenciesRemoving, and
    /// sets the button; countdownTimestamp is in DateTime ticks, and zero or less means no lock.
    /// </summary>
    void SetupQuest(QuestSystem.QuestList.Quest quest, long countdownTimestamp)
    {
        // Fresh collections on every setup, so entries from a previous quest are never spent or
        // cleared by a later delivery.
        currentNotifyUIs = new List<AbstractNotifyableUI>();
        this.currentQuest = quest;
        demandItemsRemoving = new Dictionary<int, string>();
        demandCurrenciesRemoving = new Dictionary<string, int>();

        questNameText.SetText(LocalizationManager.Inst.GetLocalizedValue(currentQuest.Name));
        questDesText.SetText(LocalizationManager.Inst.GetLocalizedValue(currentQuest.Description));

        // Removes the clones from an earlier setup before new demand clones are added beside the
        // template.
        ClearChildren(questDemandItemTemplate.transform.parent);

        // Items in treasury location 0, keyed by inventory entry with the item id as value; each
        // entry counts as one unit of its item.
        Dictionary<int, string> shipCargoItems = PlayerManager.Inst.Inventory.GetItemInLocationAsDict(new PlayerData.Inventory.ItemLocation(PlayerData.Inventory.LOCATION_TYPES.Treasury, 0));
        // Fleet cargo and warehouse holdings in the same key-to-id form, searched only when the
        // treasury holds none of a demanded item.
        Dictionary<int, string> wareHouseItems = PlayerManager.Inst.Inventory.GetFleetCargoAndWarehouseItems();

        // Becomes false as soon as any demand falls short; the button is enabled only if every
        // demand is met.
        bool canDelivery = true;
        foreach (KeyValuePair<string, int> demand in currentQuest.Demands)
        {
            GameData.Item.ItemData item = GameItemManager.Inst.GetItemData(demand.Key);
            InventoryItemToggle clone = null;

            // Hidden items get no clone, yet they are still checked against inventory below, so a
            // hidden demand can block delivery without being shown; clone stays null in that case,
            // hence the null-conditional calls.
            if (item.Visibility != GameData.Item.ItemVisibility.Hidden)
            {
                clone = CloneItemButton(questDemandItemTemplate);

                clone.name = "Demans_" + demand.Key;

                clone.ItemId = demand.Key;
                clone.SetSprite();
                clone.SetItemStackCount(demand.Value);
                var notify = clone.GetComponent<AbstractNotifyableUI>();
                if (notify != null)
                {
                    notify.SetNotifyKey(demand.Key);
                    currentNotifyUIs.Add(notify);
                }
                currentRootNotifyable.AddChildNotifyUI(notify);

                clone.SetAllowItemTrackerOpenPopupLink(true);
            }

            // Currencies are compared against the balance instead of inventory entries, and only a
            // fully covered amount is queued for removal.
            if (item.Type == GameData.Item.ItemTypes.Currency)
            {
                // Example: a demand of 500 against a balance of 480 marks the clone incomplete,
                // greys its border and blocks delivery.
                bool isEnoughCurrency = demand.Value <= PlayerManager.Inst.Inventory.GetCurrency(demand.Key);
                if (isEnoughCurrency)
                {
                    demandCurrenciesRemoving.Add(demand.Key, demand.Value);
                }
                clone?.SetDemandQuestItemCompleted(isEnoughCurrency);
                if (!isEnoughCurrency)
                {
                    canDelivery = false;
                    if (clone != null)
                    {
                        clone.EnableExclamationMark(true);
                        clone.SetBorderLineColor(Color.grey);
                    }
                }
            }
            else if (shipCargoItems.ContainsValue(demand.Key))
            {
                // Counts matching treasury entries up to the demanded amount, recording each one
                // for removal; once amount reaches demand.Value the loop stops, so surplus entries
                // stay untouched. Only this source is counted when the treasury has any copy, so
                // fleet or warehouse copies are not added to it.
                int amount = 0;
                foreach (var itemSave in shipCargoItems)
                {
                    if (amount >= demand.Value)
                    {
                        break;
                    }

                    if (itemSave.Value == demand.Key)
                    {
                        demandItemsRemoving.Add(itemSave.Key, itemSave.Value);
                        amount += 1;
                    }
                }

                clone?.SetDemandQuestItemCompleted(amount >= demand.Value);
                if (amount < demand.Value)
                {
                    canDelivery = false;
                    if (clone != null)
                    {
                        clone.EnableExclamationMark(true);
                        clone.SetBorderLineColor(Color.grey);
                    }
                }
                clone?.SetAllowItemTrackerOpenPopupLink(true);
            }
            else if (wareHouseItems.ContainsValue(demand.Key))
            {
                // Same counting as the treasury branch, but over the fleet cargo and warehouse
                // holdings.
                int amount = 0;
                foreach (var itemSave in wareHouseItems)
                {
                    if (amount >= demand.Value)
                    {
                        break;
                    }

                    if (itemSave.Value == demand.Key)
                    {
                        demandItemsRemoving.Add(itemSave.Key, itemSave.Value);
                        amount += 1;
                    }
                }

                clone?.SetDemandQuestItemCompleted(amount >= demand.Value);
                if (amount < demand.Value)
                {
                    canDelivery = false;
                    if (clone != null)
                    {
                        clone.EnableExclamationMark(true);
                        clone.SetBorderLineColor(Color.grey);
                    }
                }
                clone?.SetAllowItemTrackerOpenPopupLink(true);
            }
            else
            {
                // The item is held nowhere, so its clone, if shown, is marked incomplete with the
                // exclamation mark and grey border.
                canDelivery = false;

                if (clone != null)
                {
                    clone.SetDemandQuestItemCompleted(false);
                    clone.EnableExclamationMark(true);
                    clone.SetBorderLineColor(Color.grey);
                }
            }
        }

        //Current time is greater than the countdown time, the button can unlock again
        if (countdownTimestamp > 0 && ServerTime.Inst.GetEraDateTime().Ticks < countdownTimestamp)
        {
            // Still before the finish time: the button stays locked regardless of canDelivery, and
            // UpdateCountdown writes the remaining time into its label each frame.
            isCountdown = true;
            countdownFinishTime = new DateTime(countdownTimestamp);

            deliveryButton.interactable = false;
            deliveryButtonGlowObject.SetActive(false);
        }
        else
        {
            // No countdown: the button follows canDelivery and gets the plain proceed label, which
            // the space check below may extend.
            deliveryButton.interactable = canDelivery;
            deliveryButtonGlowObject.SetActive(canDelivery);
            deliveryButtonText.text = LocalizationManager.Inst.GetLocalizedValue("button_proceed");
            if (canDelivery)
            {
                // Space is only checked once every demand is met; failing it disables the button
                // and shows used(+required)/total capacity in the tomato style, e.g. "Proceed |
                // 38(+4) / 40".
                if (!IsSpaceAvailable(out int oc, out int total, out int req))
                {
                    deliveryButton.interactable = false;
                    deliveryButtonGlowObject.SetActive(false);
                    deliveryButtonText.SetText(string.Format("{0} | <size=80%><sprite name=supplywarehouse><style=tomato>{1}(+{2}) / {3}</style></size>", LocalizationManager.Inst.GetLocalizedValue("button_proceed"), oc, req, total));
                }
                else
                {
                    // When space suffices, the capacity figures are still shown in green for
                    // rewards needing five or more slots; smaller rewards keep the plain label.
                    if (req >= 5)
                    {
                        deliveryButtonText.SetText(string.Format("{0} | <size=80%><sprite name=supplywarehouse><style=lawngreen>{1}(+{2}) / {3}</style></size>", LocalizationManager.Inst.GetLocalizedValue("button_proceed"), oc, req, total));
                    }
                    else
                    {
                        deliveryButtonText.SetText(string.Format("{0}", LocalizationManager.Inst.GetLocalizedValue("button_proceed")));
                    }

                }
            }
        }

        // Reward clones share one parent with the reward template, so it is cleared once before
        // item, officer and airship rewards are all added.
        ClearChildren(questRewarditemTemplate.transform.parent);

        // Item rewards show their stack count; hidden reward items get no clone, but they still
        // count toward space in IsSpaceAvailable and are still granted on delivery.
        foreach (KeyValuePair<string, int> rewardItem in currentQuest.ItemRewards)
        {
            if (GameItemManager.Inst.GetItemData(rewardItem.Key).Visibility != GameData.Item.ItemVisibility.Hidden)
            {
                InventoryItemToggle rewardClone = CloneItemButton(questRewarditemTemplate);
                rewardClone.name = "ItemReward_" + rewardItem.Key;

                rewardClone.ItemId = rewardItem.Key;
                rewardClone.SetSprite();
                rewardClone.SetItemStackCount(rewardItem.Value);
                var notify = rewardClone.GetComponent<AbstractNotifyableUI>();
                if (notify != null)
                {
                    notify.SetNotifyKey(rewardItem.Key);
                    currentNotifyUIs.Add(notify);
                }
                currentRootNotifyable.AddChildNotifyUI(notify);
            }


        }

        // Officer rewards reuse the item template, with the officer data assigned so the clone
        // shows that officer, and the officer id as text for the badge key.
        foreach (int officerReward in currentQuest.OfficerRewards)
        {
            InventoryItemToggle rewardClone = CloneItemButton(questRewarditemTemplate);
            rewardClone.name = "OfficerReward_" + officerReward.ToString();
            OfficersData recruitOfficerData = OfficersManager.Inst.GetOfficerData(officerReward);

            rewardClone.Officer = recruitOfficerData;
            rewardClone.SetSprite();
           
            var notify = rewardClone.GetComponent<AbstractNotifyableUI>();
            if (notify != null)
            {
                notify.SetNotifyKey(officerReward.ToString());
                currentNotifyUIs.Add(notify);
            }
            currentRootNotifyable.AddChildNotifyUI(notify);
        }

        //Each Airship Reward
        foreach (string aship in currentQuest.AirshipRewards)
        {
            InventoryItemToggle rewardClone = CloneItemButton(questRewarditemTemplate);
            rewardClone.name = "AirshipReward_" + aship;
            // The reward string carries a fixed "Tship_" prefix before the numeric ship id; for
            // "Tship_12" the substring is "12" and shipId becomes 12. Text after the prefix that
            // is not an integer makes int.Parse throw.
            int shipId = int.Parse(aship.Substring("Tship_".Length));
            ShipData shipAddToPlayer = AirshipManager.Inst.GetShipDataByShipId(shipId);

            rewardClone.AirshipData = shipAddToPlayer;
            rewardClone.shipId = shipId.ToString();
            rewardClone.SetSprite();
            var notify = rewardClone.GetComponent<AbstractNotifyableUI>();
            if (notify != null)
            {
                notify.SetNotifyKey(aship);
                currentNotifyUIs.Add(notify);
            }
            currentRootNotifyable.AddChildNotifyUI(notify);
        }

        // Runs once after all clones have been registered so the root refreshes badges for the
        // whole new set.
        currentRootNotifyable.TriggerNotifyChild();
    }

    public void Update()
    {
        UpdateCountdown();
    }

    /// <summary>
    /// Shows the largest nonzero unit: 1 day 3 hours 20 minutes uses the day format with all three
    /// values, 45 minutes 10 seconds uses the minute format.
    /// </summary>
    void UpdateCountdown()
    {
        // Runs every frame while locked. Once the finish time has passed, isCountdown is cleared
        // and the panel reloads.
        if (!isCountdown) { return; }

        // Compared against server era time, the same clock SetupQuest uses to decide whether the
        // lock applies.
        TimeSpan remaining = countdownFinishTime.Subtract(ServerTime.Inst.GetEraDateTime());
        if (remaining.Days >= 1)
        {
            deliveryButtonText.text = string.Format(LocalizationManager.Inst.GetLocalizedValue("quest_panel_avaliableinday"), remaining.Days, remaining.Hours, remaining.Minutes);
        }
        else if (remaining.Hours >= 1)
        {
            deliveryButtonText.text = string.Format(LocalizationManager.Inst.GetLocalizedValue("quest_panel_avaliableinhour"), remaining.Hours, remaining.Minutes);
        }
        else if (remaining.Minutes >= 1)
        {
            deliveryButtonText.text = string.Format(LocalizationManager.Inst.GetLocalizedValue("quest_panel_avaliableinminute"), remaining.Minutes);
        }
        else
        {
            deliveryButtonText.text = string.Format(LocalizationManager.Inst.GetLocalizedValue("quest_panel_avaliableinsecond"), remaining.Seconds);

            // The unlock check only runs in the seconds branch, which is the branch reached once
            // remaining time drops under a minute, including negative spans.
            if (remaining.Ticks <= 0)
            {
                isCountdown = false;
                RefreshQuestPanel();
            }
        }
    }

    /// <summary>
    /// Delivery starts only when IsSpaceAvailable passes at click time; all three out values go to
    /// one discarded variable, and the call matters also because it refreshes cargoAvailableSpace
    /// for the coroutine.
    /// </summary>
    public void OnClickDeliveryQuest()
    {
        if (IsSpaceAvailable(out int notneed, out notneed, out notneed))
            StartCoroutine(OnClickDeliveryQuestCoroutine());
    }

    /// <summary>
    /// Rebuilds the panel behind a transition; it is called both when a countdown ends and at the
    /// end of a delivery.
    /// </summary>
    public void RefreshQuestPanel()
    {
        // Without a quest list there is nothing to rebuild, so the delivery flag is released at
        // once and the mask and input are left as they are.
        if (currentQuestList == null)
        {
            IsPlayingDeliverySequence = false;
            return;
        }

        // The id is captured before the transition, so the callback reloads the same line even if
        // the field changes meanwhile.
        string questLineId = currentQuestList.QuestLineID;
        uiTransition.PlayTransitionOut(() =>
        {
            // Makes the stamp image fully transparent before the panel comes back, so the stamp
            // from the last delivery is not visible on the next quest.
            questClearImg.color = new Color(1,1,1,0);
            // The transition-in is started before the rebuild below; its completion releases the
            // delivery flag, hides the mask and restores global input that the delivery coroutine
            // turned off.
            uiTransition.PlayTransitionIn(() => {
                IsPlayingDeliverySequence = false;
                mask.gameObject.SetActive(false);
                InputSystemManager.Inst.SetGlobalInputControl(true);
            }, false);

            QuestSystem.QuestList newQuestList = QuestSystem.QuestManager.Inst.GetQuestListByID(questLineId);
            QuestSystem.QuestSaveData questSave = PlayerManager.Inst.Quests.GetQuestSaveByID(questLineId);

            // With no save for the line the rebuild is skipped; the transition-in already started
            // still releases input when it finishes.
            if (questSave == null)
            {
                Debug.LogError("No quest save data");
                return;
            }

            // The delegate sees the new save before SetupQuest rebuilds the view from it.
            notifyNewQuestDelegate?.Invoke(questSave);
            SetupQuest(newQuestList, questSave);

            PlayerManager.Inst.Notification.SetDataChanged();

            PlayTypingDesText();
        }, false);
    }

    /// <summary>
    /// Returns true when reward items fit into free cargo, or, in the PORT scene, when whatever
    /// does not fit in cargo fits in the warehouse, and when airship rewards fit the hangar. The
    /// out values feed the button label; as a side effect cargoAvailableSpace and
    /// warehouseAvailableSpace are updated for the delivery.
    /// </summary>
    bool IsSpaceAvailable(out int occupyInventorySpace, out int totalInventorySpace, out int requiredInventorySpace)
    {
        bool enoughSpace = true;
        // Counted in inventory slots; currencies, key items and ship parts take no slots, because
        // the delivery sends them to balance, treasury or ship parts instead.
        int requiredSpace = 0;
        // Calculate reward quest space
        foreach (KeyValuePair<string, int> rewardItem in currentQuest.ItemRewards)
        {
            GameData.Item.ItemData item = GameItemManager.Inst.GetItemData(rewardItem.Key);
            {
                GameData.Item.ItemTypes type = item.Type;
                if (type != GameData.Item.ItemTypes.Currency && type != GameData.Item.ItemTypes.KeyItem &&
                    type != GameData.Item.ItemTypes.ShipPart)
                {
                    // A stack size of 1 or less means one slot per unit; otherwise units are
                    // rounded up to whole stacks.
                    int divider = item.StackSize;
                    if (divider <= 1)
                    {
                        requiredSpace += rewardItem.Value;
                    }
                    else
                    {
                        // Ceiling division: 25 units with stack size 10 give 2 full stacks plus 1
                        // partial, so 3 slots.
                        requiredSpace += rewardItem.Value / divider;
                        if (rewardItem.Value % divider >= 1)
                        {
                            requiredSpace += 1;
                        }
                    }
                }
            }


        }

        // Calculate ship cargo space quest space
        int totalCargoSpace = PlayerManager.Inst.Airship.GetPlayerShip().PerformanceSystem.GetTotalCargoSpace();
        // Total cargo is the player ship's own space plus, for each assigned escort (index -1
        // means none), the frame's cargo plus the cargo space of its storage and protection parts.
        if (PlayerManager.Inst.Profile.FirstEscortShipIndex != -1)
        {
            List<GameData.ShipParts.PartSaveData> parts = PlayerManager.Inst.Airship.GetShipPart(PlayerManager.Inst.Profile.FirstEscortShipIndex, false);
            int escortCapacity = AirframesManager.Inst.GetCargoByID(PlayerManager.Inst.Airship.AllShipsData()[PlayerManager.Inst.Profile.FirstEscortShipIndex].FrameId);
            foreach (GameData.ShipParts.PartSaveData part in parts)
            {
                BasePartData partData = PartManager.Inst.GetPartData(part.Type, part.PartID);
                if (part.Type == PartTypes.Storage)
                {
                    // Only storage and protection parts add cargo; every other part type is
                    // skipped.
                    escortCapacity += ((StoragePartData)partData).CargoSpace;
                }
                else if (part.Type == PartTypes.Protection)
                {
                    escortCapacity += ((ProtectionPartData)partData).CargoSpace;
                }
            }
            totalCargoSpace += escortCapacity;
        }
        if (PlayerManager.Inst.Profile.SecondEscortShipIndex != -1)
        {
            List<GameData.ShipParts.PartSaveData> parts = PlayerManager.Inst.Airship.GetShipPart(PlayerManager.Inst.Profile.SecondEscortShipIndex, false);
            int escortCapacity = AirframesManager.Inst.GetCargoByID(PlayerManager.Inst.Airship.AllShipsData()[PlayerManager.Inst.Profile.SecondEscortShipIndex].FrameId);
            foreach (GameData.ShipParts.PartSaveData part in parts)
            {
                BasePartData partData = PartManager.Inst.GetPartData(part.Type, part.PartID);
                if (part.Type == PartTypes.Storage)
                {
                    escortCapacity += ((StoragePartData)partData).CargoSpace;
                }
                else if (part.Type == PartTypes.Protection)
                {
                    escortCapacity += ((ProtectionPartData)partData).CargoSpace;
                }
            }
            totalCargoSpace += escortCapacity;
        }

        // Merges the active ship's and escorts' cargo into one dictionary keyed by entry, so an
        // entry present in more than one source is counted once.
        Dictionary<int, string> globalItemDict = PlayerManager.Inst.Inventory.GetShipCargoItems(PlayerManager.Inst.Profile.ActiveShip);
        if (PlayerManager.Inst.Profile.FirstEscortShipIndex != -1)
        {
            foreach (KeyValuePair<int, string> item in PlayerManager.Inst.Inventory.GetShipCargoItems(PlayerManager.Inst.Profile.FirstEscortShipIndex))
            {
                globalItemDict[item.Key] = item.Value;
            }
        }
        if (PlayerManager.Inst.Profile.SecondEscortShipIndex != -1)
        {
            foreach (KeyValuePair<int, string> item in PlayerManager.Inst.Inventory.GetShipCargoItems(PlayerManager.Inst.Profile.SecondEscortShipIndex))
            {
                globalItemDict[item.Key] = item.Value;
            }
        }
        // Occupied slots as the inventory extension counts them, which is then subtracted from
        // total cargo.
        int inventorySize = globalItemDict.GetSortedItemsDataDictSize(false);
        cargoAvailableSpace = totalCargoSpace - inventorySize;
        // Outside the PORT scene this is the final item-space result, since warehouse capacity
        // stays zero.
        enoughSpace = requiredSpace <= cargoAvailableSpace;

        int warehouseTotalCapacity = 0;
        int warehouseInventorySize = 0;
        // The warehouse is only reachable in the scene named PORT, at the port the player is
        // currently in.
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "PORT")
        {
            PortController port = SceneController.Inst.GetGameController<PortController>();
            string portName = PortsTravelDataManager.Inst.GetStreamAssetsNameByID(port.CurrentPortLocation.PortID);
            int level = PlayerManager.Inst.PortFacilities.GetWarehouseStorageUpgradeLevel(portName);
            // A stored level below the facility's start level is raised to it and saved before
            // capacity is read, so a port never reports less than its starting storage.
            if (level < port.PortFacilities.warehouseData.StartLevel)
            {
                PlayerManager.Inst.PortFacilities.SetWarehouseStorageUpgradeTime(portName, port.PortFacilities.warehouseData.StartLevel);
                level = port.PortFacilities.warehouseData.StartLevel;
            }

            warehouseTotalCapacity = 0;
            // UpgradedValue is indexed by level minus one; level 0 gives no warehouse capacity.
            if (level > 0) { warehouseTotalCapacity = port.PortFacilities.warehouseData.UpgradedValue[level - 1]; }
            warehouseInventorySize = PlayerManager.Inst.Inventory.GetItemInLocationAsDict(new PlayerData.Inventory.ItemLocation(PlayerData.Inventory.LOCATION_TYPES.Warehouse, port.CurrentPortLocation.PortID))
                .GetSortedItemsDataDictSize(false);
            warehouseAvailableSpace = warehouseTotalCapacity - warehouseInventorySize;
            // Replaces the cargo-only result: the slots cargo cannot take must fit in the free
            // warehouse slots. Example: 6 required, 2 free in cargo, 5 free in the warehouse gives
            // 4 <= 5, so true.
            enoughSpace = (requiredSpace - cargoAvailableSpace) <= warehouseAvailableSpace;
        }

        bool enoughHangarSpace = true;
        // Airship rewards need a hangar, which exists only in the PORT scene, so any airship
        // reward fails the check elsewhere.
        if (currentQuest.AirshipRewards.Count > 0)
        {
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "PORT")
            {
                enoughHangarSpace = false;
            }
            else
            {
                PortController port = SceneController.Inst.GetGameController<PortController>();
                int hangarUsedSpace = FacilitiesExtension.GetHangarSpace(PortsTravelDataManager.Inst.GetStreamAssetsNameByID(port.CurrentPortLocation.PortID), PlayerManager.Inst.Airship.Location.LocationPoint.BaseId, port.PortFacilities, out int hangarTotalCapacity);
                // Each empty escort slot (index -1) counts as one extra place; with 4 used,
                // capacity 5 and both slots empty, two new ships pass since 6 <= 7.
                int count = 0;
                if (PlayerManager.Inst.Profile.FirstEscortShipIndex == -1)
                {
                    count++;
                }
                if (PlayerManager.Inst.Profile.SecondEscortShipIndex == -1)
                {
                    count++;
                }

                enoughHangarSpace = (hangarUsedSpace + currentQuest.AirshipRewards.Count) <= (hangarTotalCapacity + count);
            }
        }



        // Out values add cargo and warehouse figures; outside a port the warehouse parts stay
        // zero.
        occupyInventorySpace = inventorySize + warehouseInventorySize;
        totalInventorySpace = totalCargoSpace + warehouseTotalCapacity;
        requiredInventorySpace = requiredSpace;

        return enoughSpace && enoughHangarSpace;
    }

    /// <summary>
    /// Runs one delivery: spends demands, grants rewards, records completion, plays the stamp and
    /// any dialog, then refreshes; global input stays off and the mask stays up until the following
    /// refresh finishes its transition-in.
    /// </summary>
    IEnumerator OnClickDeliveryQuestCoroutine()
    {
        // Set before any change, so other code can tell a delivery is under way during the stamp,
        // the dialog and the refresh.
        IsPlayingDeliverySequence = true;
        deliveryButton.interactable = false;
        deliveryButtonGlowObject.SetActive(false);

        InputSystemManager.Inst.SetGlobalInputControl(false);
        mask.gameObject.SetActive(true);

        TravelController travelController = SceneController.Inst.GetGameController<TravelController>();
        QuestSystem.QuestSaveData questSave = PlayerManager.Inst.Quests.GetQuestSaveByID(currentQuestList.QuestLineID);
        // This local shadows the field of the same name and is re-read from the saved index, so
        // the rest of the coroutine uses the quest the save currently points to.
        QuestSystem.QuestList.Quest currentQuest = currentQuestList.GetQuest(questSave.CurrentQuest);

        // Deduct all quest item
        if (currentQuest.IsDeduct)
        {
            // Demands are removed only when the quest deducts them; the entries are the exact ones
            // recorded at setup, each removed by its key with its item notification dropped.
            foreach (var itemSave in demandItemsRemoving)
            {
                PlayerManager.Inst.Inventory.RemoveItemByUUID(itemSave.Key);
                GUINotificationManager.Inst.RemoveItemNotify(itemSave.Value);
            }

            // Only currencies that were fully covered at setup were queued, so each removal here
            // matches an amount checked then.
            foreach (var currencySave in demandCurrenciesRemoving)
            {
                PlayerManager.Inst.Inventory.RemoveCurrency(currencySave.Key, currencySave.Value);
            }
        }

        // Add
        foreach (KeyValuePair<string, int> itemReward in currentQuest.ItemRewards)
        {
            GameData.Item.ItemData item = GameItemManager.Inst.GetItemData(itemReward.Key);

            // Routes each reward by type: currency goes to the balance, key items to the treasury,
            // ship parts to the active ship, and the rest fills cargo before spilling into the
            // port warehouse.
            switch (item.Type)
            {
                case GameData.Item.ItemTypes.Currency:
                    PlayerManager.Inst.Inventory.AddCurrency(item.Id, itemReward.Value);
                    break;

                case GameData.Item.ItemTypes.KeyItem:
                    // Notifications are raised only for the first receipt of a visible item; a key
                    // item is added once, whatever the reward amount.
                    if (!PlayerManager.Inst.Inventory.IsItemRecieved(item.Id) && item.Visibility != GameData.Item.ItemVisibility.Hidden)
                    {
                        GUINotificationManager.Inst.AddTeasuryNotify(item.Id,$"{GetType()} OnClickDeliveryQuestCoroutine itemReward");
                    }
                    PlayerManager.Inst.Inventory.Add(item, PlayerData.Inventory.LOCATION_TYPES.Treasury);
                    PlayerManager.Inst.Quests.UpdateProgressQuestItem(item.Id, 1);
                    break;

                case GameData.Item.ItemTypes.ShipPart:
                    if (!PlayerManager.Inst.Inventory.IsItemRecieved(item.Id) && item.Visibility != GameData.Item.ItemVisibility.Hidden)
                    {
                        Enum.TryParse<PartTypes>(item.SubType, out PartTypes input);
                        GUINotificationManager.Inst.AddPartInventory(input, item.Id);
                    }
                    // Ship parts are added one per unit to the active ship, without touching
                    // cargoAvailableSpace.
                    for (int i = 0; i < itemReward.Value; i++)
                    {
                        PlayerManager.Inst.Inventory.Add(item, PlayerData.Inventory.LOCATION_TYPES.Ship, PlayerManager.Inst.Profile.ActiveShip);
                    }
                    break;

                default:
                    if (!PlayerManager.Inst.Inventory.IsItemRecieved(item.Id) && item.Visibility != GameData.Item.ItemVisibility.Hidden)
                    {
                        GUINotificationManager.Inst.AddInventoryNotify(item.Id);
                    }
                    // stackCount tracks the stack being filled in cargo; each full stack uses one
                    // cargo slot. Example: stack size 10, 25 units, 2 free slots: the first 20
                    // fill two stacks and use both slots, and the last 5 go to the warehouse.
                    int stackCount = 0;
                    PortController port = SceneController.Inst.GetGameController<PortController>();
                    for (int i = 0; i < itemReward.Value; i++)
                    {
                        // When cargo has no free slot left, each remaining unit is added to the
                        // warehouse of the current port.
                        if (cargoAvailableSpace > 0 && stackCount < item.StackSize)
                        {
                            PlayerManager.Inst.Inventory.Add(item, PlayerData.Inventory.LOCATION_TYPES.Ship, PlayerManager.Inst.Profile.ActiveShip);
                            stackCount += 1;
                            if (stackCount >= item.StackSize)
                            {
                                cargoAvailableSpace -= 1;
                                stackCount = 0;
                            }
                        }
                        else
                        {
                            PlayerManager.Inst.Inventory.Add(item, PlayerData.Inventory.LOCATION_TYPES.Warehouse, port.CurrentPortLocation.PortID);
                        }
                    }

                    // A partly filled last stack still occupies a slot, which lowers the free
                    // cargo seen by the next reward in this loop.
                    if (stackCount > 0)
                    {
                        cargoAvailableSpace -= 1;
                    }
                    break;
            }
        }

        foreach (int officerRewardId in currentQuest.OfficerRewards)
        {
            OfficersData recruitOfficerData = OfficersManager.Inst.GetOfficerData(officerRewardId);
            GameData.Officers.OfficerSaveData officerSaveData;
            // VIP officers join the active ship and are assigned to it right away, refreshing the
            // officer tabs and the narrative crew; other officers go to the warehouse at the saved
            // port.
            if (recruitOfficerData.OFFICERTYPES == OfficerTypes.VIP)
            {
                officerSaveData = PlayerManager.Inst.Officers.Add(recruitOfficerData, PlayerData.Inventory.LOCATION_TYPES.Ship, PlayerManager.Inst.Profile.ActiveShip, false);
                Airship airShip = PlayerManager.Inst.Airship.GetPlayerShip();
                airShip.OfficerSkillSystem.AssignShipOfficer(officerSaveData);
                PersistencePanel.Inst.OfficerTabsPanel.Init();

                Narrative.NarrativeManager.Inst.SetupPlayerShip(airShip.OfficerSkillSystem.Officers);
            }
            else
            {
                officerSaveData = PlayerManager.Inst.Officers.Add(recruitOfficerData, PlayerData.Inventory.LOCATION_TYPES.Warehouse, PlayerManager.Inst.Profile.SavePortID, false);
            }

            // An officer with a quest line of its own starts that line at quest index 0.
            if (!string.IsNullOrEmpty(recruitOfficerData.QuestLineID))
            {
                var officerQuestList = QuestSystem.QuestManager.Inst.GetQuestListByID(recruitOfficerData.QuestLineID);
                var newQuestSaveData = PlayerManager.Inst.Quests.AddNewQuestLineData(officerQuestList, 0);

                // Whether the badge is raised depends on the importance of the quest line being
                // delivered, not of the officer's new line.
                if (QuestSystem.QuestManager.Inst.IsQuestImportant(currentQuestList.QuestLineID))
                {
                    PlayerManager.Inst.Quests.SetQuestNotificationKey(officerQuestList.QuestLineID, new List<string>(){officerSaveData.UUID});
                    GUINotificationManager.Inst.AddOfficerQuestNotify(officerSaveData.UUID, newQuestSaveData.QuestLineID, newQuestSaveData.CurrentQuest);
                }


                PlayerManager.Inst.Quests.SetDataChanged();
            }
            PlayerManager.Inst.Officers.SetDataChanged();
        }

        // Add New Ship
        foreach (string aship in currentQuest.AirshipRewards)
        {
            // One new ship is added per reward string, marking airship and inventory data changed
            // each time.
            PlayerManager.Inst.Airship.AddNewShipFromQuestToPlayer(aship);
            PlayerManager.Inst.Airship.SetDataChanged();
            PlayerManager.Inst.Inventory.SetDataChanged();
        }

        //Clear current Notification in Quest Panel
        foreach (var notify in currentNotifyUIs)
        {
            // Only clearable badges are cleared; other badge types are left as they are.
            if (notify is ClearAbleNotifyUI)
            {
                ((ClearAbleNotifyUI)notify).ClearNotify();
            }
        }

        // Runs after all deductions and grants, using the index read at the start;
        // RefreshQuestPanel later reads the save again to show whatever quest it now points to.
        PlayerManager.Inst.Quests.MarkNewQuestComplete(currentQuestList, questSave.CurrentQuest);

        PlayerManager.Inst.Inventory.SetDataChanged();
        PlayerManager.Inst.Quests.SetDataChanged();
        // Pushes the new balance of this one currency to the persistent panel, since rewards or
        // deductions may have changed it.
        PersistencePanel.Inst.SetCurrencyAmount(PlayerManager.Inst.Inventory.GetCurrency("currency1"));
        // One sound per proceed type; any other type plays none.
        if (currentQuest.ProceedType == QuestProceedType.Accept)
        {
            AkSoundEngine.PostEvent("Play_GUI_Quest_Accept", CameraManager.Inst.MainCamera.gameObject);
        }
        else if (currentQuest.ProceedType == QuestProceedType.Transit)
        {
            AkSoundEngine.PostEvent("Play_GUI_Quest_Transit", CameraManager.Inst.MainCamera.gameObject);
        }
        else if (currentQuest.ProceedType == QuestProceedType.Complete)
        {
            AkSoundEngine.PostEvent("Play_GUI_Quest_Complete", CameraManager.Inst.MainCamera.gameObject);
        }
        // Started without waiting; the realtime wait below covers its duration plus one second.
        StartCoroutine(PlayQuestClearStampCoroutine());

        // Realtime, so the wait still ends while the game's time scale is zero.
        yield return new WaitForSecondsRealtime(questClearStampDuration + 1);
        // The parent canvas is hidden only when a completion dialog is shown, so it does not draw
        // over the conversation.
        if (currentQuest.CompleteDialog != string.Empty)
        {
            parentCanvas.enabled = false;
            Narrative.NarrativeManager.Inst.DisplayConversation(Narrative.DialogSituationTypes.Quest, currentQuest.CompleteDialog);
        }

        // Waits for the conversation to end before the canvas is restored and the panel refreshed.
        yield return Narrative.NarrativeManager.Inst.WaitUntilConversationDone();
        parentCanvas.enabled = true;
        RefreshQuestPanel();
        // After a delivery in travel mode, the world map's encounters, quest guide and officer
        // badges are refreshed to match the new quest state.
        if (SceneController.Inst.GetCurrentGameMode() == AbstractGameModeController.GameMode.TRAVEL)
        {
            travelController.RefreshEncounterLocation();
            travelController.ProcessQuestGuideInWorldMap();
            travelController.RefreshOfficerNotification();
        }
        // In port mode the port refreshes its buildings and officer badges, and the travel
        // controller fetched at the start is also asked to refresh encounters and the quest guide.
        if (SceneController.Inst.GetCurrentGameMode() == AbstractGameModeController.GameMode.PORT)
        {
            PortController port = SceneController.Inst.GetGameController<PortController>();
            port.RefreshFacilityBuilding();
            port.RefreshOfficerNotification();

            travelController.RefreshEncounterLocation();
            travelController.ProcessQuestGuideInWorldMap();
        }
    }

    /// <summary>
    /// Clones sit beside their template under the same parent, so ClearChildren on that parent
    /// removes them on the next setup.
    /// </summary>
    InventoryItemToggle CloneItemButton(InventoryItemToggle template)
    {
        InventoryItemToggle clone = Instantiate(template);
        // Passing false keeps the template's local layout values instead of preserving world
        // position.
        clone.transform.SetParent(template.transform.parent, false);
        clone.gameObject.SetActive(true);
        return clone;
    }

    /// <summary>
    /// Children whose names start with '*' are kept; every other child, including earlier clones,
    /// is destroyed. Destroy takes effect after the frame, so childCount does not shrink while the
    /// loop runs.
    /// </summary>
    void ClearChildren(Transform tf)
    {
        Transform child = null;
        for (int i = 0; i < tf.childCount; i++)
        {
            child = tf.GetChild(i);

            if (!child.name.StartsWith("*"))
                Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Groups toggled by SetPanelActive along with the container and the current-quest label.
    /// </summary>
    [SerializeField] private GameObject questNameGrp;
    [SerializeField] private GameObject questDesGrp;

    /// <summary>
    /// Shrinks the stamp from three times its size to normal while fading it in, in unscaled time
    /// so a paused time scale does not stop it.
    /// </summary>
    IEnumerator PlayQuestClearStampCoroutine()
    {
        float normalizedTime = 0;
        Vector3 initScale = Vector3.one * 3;
        Vector3 targetScale = Vector3.one;
        Color  initColor = new Color(1, 1, 1 ,0);
        Color targetColor = new Color(1,1,1, 1);

        questClearImg.gameObject.SetActive(true);
        questClearImg.transform.localScale = initScale;
        questClearImg.color = initColor; 
        // Waits one frame after placing the image at its start state before animating.
        yield return null;

        while (normalizedTime <= 1)
        {
            // Example: duration 0.5 and frames of 0.1 seconds advance the time by 0.2 per frame,
            // so the loop ends after about six frames.
            normalizedTime += Time.unscaledDeltaTime / questClearStampDuration;
            float curve = questClearAnimCurve.Evaluate(normalizedTime);
            questClearImg.transform.localScale = Vector3.Lerp(initScale, targetScale, curve);
            questClearImg.color = Color.Lerp(initColor, targetColor, curve);
            yield return null;
        }

        // Snaps to the exact end state, since the last loop step can evaluate the curve past 1.
        questClearImg.transform.localScale = targetScale;
        questClearImg.color = targetColor;
    }
}
