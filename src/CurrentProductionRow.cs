/*
 * Shows one production order as a list row. Setup passes the order to the hover icon, picks the
 * item icon and border color by item type, fills the amount, queue position and status text, and
 * keeps the owning section for later. Update then runs every frame: it rewrites the time text and
 * fill bar from the order and, when the order's reload flag is set, asks the section to rebuild
 * its list. Status text is written only in Setup, so a later status change appears only once the
 * row is set up again.
 */
using System.Collections.Generic;

using GameData.Item;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

public class CurrentProductionRow : MonoBehaviour {
    [SerializeField] private CurrentProductionIcon currentProductionIcon = null;

    [SerializeField] private Image itemSprite = null;
    [SerializeField] private Image borderSprite = null;

    [SerializeField] private GameObject shipBG = null;
    [SerializeField] private List<GameObject> shipColorBG = null;

    [SerializeField] private Image durationSprite = null;

    [SerializeField] private TextMeshProUGUI amountText = null;
    [SerializeField] private TextMeshProUGUI qualityText = null;
    [SerializeField] private TextMeshProUGUI durationText = null;

    [SerializeField] private GameObject orderGrp = null;
    [SerializeField] private TextMeshProUGUI orderText = null;
    [SerializeField] private TextMeshProUGUI destinationText = null;
    [SerializeField] private TextMeshProUGUI statusText = null;

    [SerializeField] public Button productionButton;
    [SerializeField] public Button orderButton;
    [SerializeField] public Image orderButtonImage;
    [SerializeField] public Button cancelButton;
    [SerializeField] public Sprite orderUpSprite;
    [SerializeField] public Sprite orderDownSprite;

    [SerializeField] public Image processingIcon;

    private string refID;
    private ItemTypes refType;

    /// <summary>
    /// Owning section, called from Update when the order asks for a reload.
    /// </summary>
    private CurrentProductionSection tmpCurrentProductionSection;

    private IndustryProductOrder order;

    public void Setup(IndustryProductOrder orderIn, int progressIndex, CurrentProductionSection currentProductionSectionIn) {
        // The hover icon gets the same order, so hovering it shows this row's item.
        currentProductionIcon.Setup(orderIn);
        
        tmpCurrentProductionSection = currentProductionSectionIn;
        
        order = orderIn;

        ItemData itemData = GameItemManager.Inst.GetItemData(order.itemID);
        refID = order.itemID;
        refType = itemData.Type;

        // Hides the ship backgrounds first so that only the airframe case below turns one back on.
        shipBG.SetActive(false);

        foreach (GameObject colorBG in shipColorBG) {
            colorBG.SetActive(false);
        }

        switch (refType) {

            case ItemTypes.KeyItem:
            case ItemTypes.Literature:
            case ItemTypes.Consumable:
            case ItemTypes.ShipPart:
            case ItemTypes.Component:
            case ItemTypes.Material:
            case ItemTypes.Resource:
            case ItemTypes.Goods:
            case ItemTypes.Permit:
            case ItemTypes.Valuable:
            if (itemData.Type == ItemTypes.ShipPart) {
                var partData = PartManager.Inst.GetPartData(refID);
                itemSprite.sprite = IconSpriteManager.Inst.GetPartIcon(partData.PartType, itemData.Sprite);
            } else {
                itemSprite.sprite = IconSpriteManager.Inst.GetItemIcon(itemData.Type, itemData.Sprite);
            }
            borderSprite.color = GlobalData.GetColorFromRarity(itemData.Rarity);
            break;

            case ItemTypes.Officer:
            // The text after the prefix is parsed as an int index into the officer data list.
            string spliceOfficerDataJsonString = refID.Substring("Tofficer_".Length);
            var officeData = OfficerDataManager.Inst.officersDataList[int.Parse(spliceOfficerDataJsonString)];

            itemSprite.sprite = OfficersManager.Inst.GetOfficerBadgeSprite(officeData);
            borderSprite.color = GlobalData.GetColorFromRarity(ItemRarities.Legendary);
            break;

            case ItemTypes.Airframe:
            string shipID = refID.Substring("Tship_".Length);
            var shipData = AirshipManager.Inst.GetShipDataByShipId(int.Parse(shipID));

            itemSprite.sprite = AirframesManager.Inst.GetFrameBadgeSprite(shipData.FrameId);
            borderSprite.color = GlobalData.GetColorFromRarity(ItemRarities.Common);
            shipBG.SetActive(true);
            int frameType = (int)AirframesManager.Inst.GetAirframeclassByID(shipData.FrameId);
            // Indexed by the airframe class's integer value, with one entry per class.
            shipColorBG[frameType].SetActive(true);
            break;
        }

        amountText.text = order.amount.ToString("N0");
        qualityText.text = "";

        // The queue number and processing icon appear only for the order in progress; every other
        // status hides both.
        if (order.status == ProduceProcessStatus.InProgress) {
            orderGrp.SetActive(true);
            processingIcon.gameObject.SetActive(true);
            orderText.text = progressIndex.ToString();
        } else {
            processingIcon.gameObject.SetActive(false);
            orderGrp.SetActive(false);
        }

        UpdateStatusText();
    }

    public void Update() {
        // Shows the two largest units. 90000 seconds gives 1 day 1 hour, 5400 seconds gives 1 hour
        // 30 minutes, 300 seconds gives 5 minutes, and anything under a minute shows the
        // less-than-one-minute text.
        System.TimeSpan time = System.TimeSpan.FromSeconds(order.produceTime);
        if (time.Days >= 1) {
            durationText.text = time.Days + LocalizationManager.Inst.GetLocalizedValue("metric_shortday") + " " + time.Hours + LocalizationManager.Inst.GetLocalizedValue("metric_shorthour");
        } else if (time.Hours >= 1) {
            durationText.text = time.Hours + LocalizationManager.Inst.GetLocalizedValue("metric_shorthour") + " " + time.Minutes + LocalizationManager.Inst.GetLocalizedValue("metric_shortminute");
        } else if (time.Minutes >= 1) {
            durationText.text = time.Minutes + LocalizationManager.Inst.GetLocalizedValue("metric_mins");
        } else {
            durationText.text = "<" + LocalizationManager.Inst.GetLocalizedValue("metric_1min");
        }
        // The fill is the ratio of the order's produceTime to its maxProduceTime.
        durationSprite.fillAmount = order.produceTime / order.maxProduceTime;

        // we need extra message to update "executed amount text" in CurrentProductionRow.
        if (order.isNeedReload) {
            // The flag is cleared before reloading, so the section reloads once per set flag.
            order.isNeedReload = false;
            tmpCurrentProductionSection.ReloadList();
        }
    }

    /// <summary>
    /// Waiting changes only the text and keeps whatever color the label already had.
    /// NotSufficientMat shares the on-hold text and gains a second line further down.
    /// </summary>
    private void UpdateStatusText() {
        if (order.status == ProduceProcessStatus.InProgress) {
            statusText.text = LocalizationManager.Inst.GetLocalizedValue("production_status_inprogress");
            statusText.color = Color.green;
        } else if (order.status == ProduceProcessStatus.Waiting) {
            statusText.text = LocalizationManager.Inst.GetLocalizedValue("production_status_waiting");
        } else if (order.status == ProduceProcessStatus.OnHold || order.status == ProduceProcessStatus.NotSufficientMat) {
            statusText.text = LocalizationManager.Inst.GetLocalizedValue("production_status_onhold");
            statusText.color = Color.red;
        } else if (order.status == ProduceProcessStatus.Finished) {
            statusText.text = LocalizationManager.Inst.GetLocalizedValue("production_status_pendingforspace");
            statusText.color = Color.yellow;
        }

        // Repeating orders show the repeat note instead of a batch count. Otherwise, with more
        // than one batch, maxBatch 5 and currentBatch 2 give (4/5).
        if (order.isRepeat) statusText.text += " (" + LocalizationManager.Inst.GetLocalizedValue("production_status_repeat") + ")";
        else if (order.maxBatch > 1)
            statusText.text += " (" + (order.maxBatch - order.currentBatch + 1) + "/" + order.maxBatch + ")";

        if (order.status == ProduceProcessStatus.NotSufficientMat) {
            statusText.text += "\n" + LocalizationManager.Inst.GetLocalizedValue("production_status_cantaffordrecipe");
        }
    }
}
