/*
 * Builds and stacks short notification entries on two UI panels, one for the player side and one
 * for the enemy side. Each Broadcast method either creates a message right away or stores pending
 * data that LateUpdate turns into messages once per frame. A created message comes from a
 * template, goes to the head of its side's list, and the list is then laid out again. Messages
 * call RemoveMessageFromList when their own timer ends, which keeps the lists and the panel layout
 * in step. Other code reaches the component through the static inst field set in Awake.
 */
using System.Collections.Generic;
using GameData.Item;
using UnityEngine;

public class KillFeedManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; later instances leave it pointing at the first one.
    /// </summary>
    public static KillFeedManager inst;
    [SerializeField] Transform playerKillfeedPanel;
    [SerializeField] KillFeedMessage playerMessageTemplate;
    [SerializeField] Transform enemyKillfeedPanel;
    [SerializeField] KillFeedMessage enemyMessageTemplate;

    [SerializeField] Sprite deathIconSprite;

    /// <summary>
    /// The newest message sits at index 0, and a message's index times 100 is its target anchored
    /// Y.
    /// </summary>
    List<KillFeedMessage> playerMessageList = new List<KillFeedMessage>();
    List<KillFeedMessage> enemyMessageList = new List<KillFeedMessage>();

    /// <summary>
    /// Queued data for one part-destroyed entry. A count above 1 adds an "N x " prefix. A
    /// vitalPartRemaining of -1 selects the plain part-destroyed text; any other value selects the
    /// vital-part text, which also shows that number.
    /// </summary>
    public class KillFeedCombineMessageData
    {
        public string key;
        public GenericPart part;
        public int count;

        public int vitalPartRemaining;

        public KillFeedCombineMessageData(GenericPart part, int count, int vitalPartRemaining)
        {
            this.key = part.ID; //Use ID as the key, for ease of comparison 
            this.part = part;
            this.count = count;
            this.vitalPartRemaining = vitalPartRemaining;
        }
    }

    /// <summary>
    /// Entries added here are drained by LateUpdate into one message each, and the list is then
    /// cleared.
    /// </summary>
    List<KillFeedCombineMessageData> pendingPlayerPartDestroyedList = new List<KillFeedCombineMessageData>();
    List<KillFeedCombineMessageData> pendingEnemyPartDestroyedList = new List<KillFeedCombineMessageData>();

    /// <summary>
    /// An empty string means nothing is pending; LateUpdate posts any non-empty value and resets it
    /// to "".
    /// </summary>
    string pendingPlayerShipSinkReasonMessage = "";
    string pendingEnemyShipSinkReasonMessage = "";

    bool alreadyReportedShipSinkReason;

    void Awake()
    {
        if (inst == null)
            inst = this;
    }

    /// <summary>
    /// Clears the flag that BroadcastShipSinkReasonMessage sets.
    /// </summary>
    public void ResetAlreadyReportedShipSinkReason()
    {
        alreadyReportedShipSinkReason = false;
    }

    public void BroadcastKeyItemObtainMessage(string itemId)
    {
        var itemData = GameItemManager.Inst.GetItemData(itemId);
        // Hidden items produce no message at all.
        if (itemData.Visibility == ItemVisibility.Hidden)
            return;

        var msg = Instantiate(playerMessageTemplate, playerKillfeedPanel.transform);
        var thisRect = msg.GetComponent<RectTransform>();
        // Y is zeroed so the new entry starts at the head slot before RearrangeMessages animates
        // the older ones to their new offsets.
        thisRect.anchoredPosition = new Vector2(thisRect.anchoredPosition.x, 0);

        Sprite spr = IconSpriteManager.Inst.GetItemIcon(itemData.Type, itemData.Sprite);

        msg.InitMessage(spr,
            string.Format(
                LocalizationManager.Inst.GetLocalizedValue("killfeed_keyitem_obtain"),
                LocalizationManager.Inst.GetLocalizedValue(itemData.ShortName)),
            new Color(.7f, .4f, .0f),
            Side.Player);
        // Only the obtain message flashes, fading its background from white back to the orange
        // tint.
        msg.Flash();

        // Inserting at 0 pushes every existing entry one slot further; with two older messages
        // they move from 0 and 100 to 100 and 200.
        playerMessageList.Insert(0, msg);
        RearrangeMessages(Side.Player);
    }

    public void BroadcastKeyItemRemoveMessage(string itemId)
    {
        var itemData = GameItemManager.Inst.GetItemData(itemId);
        if (itemData.Visibility == ItemVisibility.Hidden)
            return;

        var msg = Instantiate(playerMessageTemplate, playerKillfeedPanel.transform);
        var thisRect = msg.GetComponent<RectTransform>();
        thisRect.anchoredPosition = new Vector2(thisRect.anchoredPosition.x, 0);

        Sprite spr = IconSpriteManager.Inst.GetItemIcon(itemData.Type, itemData.Sprite);

        msg.InitMessage(spr,
            string.Format(
                LocalizationManager.Inst.GetLocalizedValue("killfeed_keyitem_remove"),
                LocalizationManager.Inst.GetLocalizedValue(itemData.ShortName)),
            new Color(.3f, .3f, .3f),
            Side.Player);

        playerMessageList.Insert(0, msg);
        RearrangeMessages(Side.Player);
    }

    public void BroadcastShipSinkReasonMessage(string message, Side faction)
    {
        // Reasons are accepted only in battle mode while gameplay is running; otherwise the call
        // is ignored and the flag keeps its previous value.
        if (SceneController.Inst.GetCurrentGameMode() != AbstractGameModeController.GameMode.BATTLE ||
            GameManager.inst.GetCurrentGameState() != GAME_STATE.GamePlay)
            return;

        alreadyReportedShipSinkReason = true;

        // The message is stored rather than posted, so several calls for the same side within one
        // frame collapse to the last message.
        if (faction == Side.Player)
            pendingPlayerShipSinkReasonMessage = message;
        else
            pendingEnemyShipSinkReasonMessage = message;
    }

    /// <summary>
    /// Posts at once with no mode or visibility check, using the caller's sprite and text.
    /// </summary>
    public void BroadcastShipTransferredMessage(Sprite spr, string msgStr)
    {
        var msg = Instantiate(playerMessageTemplate, playerKillfeedPanel.transform);
        var thisRect = msg.GetComponent<RectTransform>();
        thisRect.anchoredPosition = new Vector2(thisRect.anchoredPosition.x, 0);

        msg.InitMessage(spr, msgStr, new Color(.3f, .3f, .3f), Side.Player);

        playerMessageList.Insert(0, msg);
        RearrangeMessages(Side.Player);
    }

    public void BroadcastProductionFinishMessage(ItemData itemData, string msgStr, string itemId)
    {
        // Production notices show only in port or travel mode.
        if (SceneController.Inst.GetCurrentGameMode() != AbstractGameModeController.GameMode.PORT &&
            SceneController.Inst.GetCurrentGameMode() != AbstractGameModeController.GameMode.TRAVEL)
            return;

        if (itemData.Visibility == ItemVisibility.Hidden)
            return;

        var msg = Instantiate(playerMessageTemplate, playerKillfeedPanel.transform);
        var thisRect = msg.GetComponent<RectTransform>();
        thisRect.anchoredPosition = new Vector2(thisRect.anchoredPosition.x, 0);

        Sprite spr = IconSpriteManager.Inst.GetSpriteFromItemId(itemId);

        msg.InitMessage(spr, msgStr, new Color(.3f, .3f, .3f), Side.Player);

        playerMessageList.Insert(0, msg);
        RearrangeMessages(Side.Player);
    }

    public void BroadcastProductionStartMessage(ItemData itemData, string msgStr)
    {
        if (SceneController.Inst.GetCurrentGameMode() != AbstractGameModeController.GameMode.PORT &&
            SceneController.Inst.GetCurrentGameMode() != AbstractGameModeController.GameMode.TRAVEL)
            return;

        if (itemData.Visibility == ItemVisibility.Hidden)
            return;

        var msg = Instantiate(playerMessageTemplate, playerKillfeedPanel.transform);
        var thisRect = msg.GetComponent<RectTransform>();
        thisRect.anchoredPosition = new Vector2(thisRect.anchoredPosition.x, 0);

        Sprite spr = ProductionFacilityDataManager.Inst.GetNotifyFactoryTypeIconSprite();

        msg.InitMessage(spr, msgStr, new Color(.3f, .3f, .3f), Side.Player);

        playerMessageList.Insert(0, msg);

        RearrangeMessages(Side.Player);
    }

    public void BroadcastProductionNotEnoughMaterialMessage(ItemData itemData, string msgStr)
    {
        if (SceneController.Inst.GetCurrentGameMode() != AbstractGameModeController.GameMode.PORT &&
            SceneController.Inst.GetCurrentGameMode() != AbstractGameModeController.GameMode.TRAVEL)
            return;

        if (itemData.Visibility == ItemVisibility.Hidden)
            return;

        var msg = Instantiate(playerMessageTemplate, playerKillfeedPanel.transform);
        var thisRect = msg.GetComponent<RectTransform>();
        thisRect.anchoredPosition = new Vector2(thisRect.anchoredPosition.x, 0);

        Sprite spr = ProductionFacilityDataManager.Inst.GetNotifyFactoryTypeIconSprite();

        // This overload also tints the icon red to mark the shortage.
        msg.InitMessage(spr, msgStr, new Color(.3f, .3f, .3f), Side.Player, Color.red);

        playerMessageList.Insert(0, msg);

        RearrangeMessages(Side.Player);
    }

    /// <summary>
    /// Runs after every Update, so parts destroyed and sinks reported during the frame are posted
    /// together here.
    /// </summary>
    private void LateUpdate()
    {
        if (pendingPlayerPartDestroyedList.Count > 0)
        {
            // Each entry becomes its own message; with entries A then B, B ends up above A at
            // index 0 because every entry is inserted at the head.
            for (int i = 0; i < pendingPlayerPartDestroyedList.Count; i++)
            {
                var infoData = pendingPlayerPartDestroyedList[i];
                var msg = Instantiate(playerMessageTemplate, playerKillfeedPanel.transform);
                var thisRect = msg.GetComponent<RectTransform>();
                thisRect.anchoredPosition = new Vector2(thisRect.anchoredPosition.x, 0);

                // Item data is looked up by the part's ID, and the icon by the part type plus that
                // item's sprite name.
                var itemData = GameItemManager.Inst.GetItemData(infoData.part.ID);
                var spr = IconSpriteManager.Inst.GetPartIcon(infoData.part.PartType, itemData.Sprite);
                System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();

                if (infoData.count > 1)
                {
                    stringBuilder.Append(infoData.count.ToString() + " x ");
                }

                // With count 3 and vitalPartRemaining 2 the text is "3 x " followed by the
                // vital-part text formatted with the part name and 2.
                if (infoData.vitalPartRemaining != (-1))
                {
                    stringBuilder.Append(string.Format(
                        LocalizationManager.Inst.GetLocalizedValue("killfeed_vitalpart_destroyed"),
                        LocalizationManager.Inst.GetLocalizedValue(itemData.ShortName),
                        infoData.vitalPartRemaining));
                    msg.InitMessage(spr, stringBuilder.ToString(), Color.black, Side.Player);
                }
                else
                {
                    stringBuilder.Append(string.Format(
                        LocalizationManager.Inst.GetLocalizedValue("killfeed_part_destroyed"),
                        LocalizationManager.Inst.GetLocalizedValue(itemData.ShortName)));
                    msg.InitMessage(spr, stringBuilder.ToString(), Color.black, Side.Player);
                }
                playerMessageList.Insert(0, msg);
            }

            // Layout runs once after the whole batch rather than once per entry.
            RearrangeMessages(Side.Player);

            pendingPlayerPartDestroyedList.Clear();
        }

        // The player's sink reason is shown with the death icon on the tomato palette color.
        if (!string.IsNullOrEmpty(pendingPlayerShipSinkReasonMessage))
        {
            var msg = Instantiate(playerMessageTemplate, playerKillfeedPanel.transform);
            var thisRect = msg.GetComponent<RectTransform>();
            thisRect.anchoredPosition = new Vector2(thisRect.anchoredPosition.x, 0);

            var spr = deathIconSprite;
            msg.InitMessage(spr, $"{pendingPlayerShipSinkReasonMessage}",
                GlobalData.GetColorPalette(EColorPalette.tomato),
                Side.Player);

            playerMessageList.Insert(0, msg);

            RearrangeMessages(Side.Player);

            pendingPlayerShipSinkReasonMessage = "";
        }

        // The enemy's reason uses the enemy template, panel and list, and is otherwise handled
        // like the player's.
        if (!string.IsNullOrEmpty(pendingEnemyShipSinkReasonMessage))
        {
            var msg = Instantiate(enemyMessageTemplate, enemyKillfeedPanel.transform);
            var thisRect = msg.GetComponent<RectTransform>();
            thisRect.anchoredPosition = new Vector2(thisRect.anchoredPosition.x, 0);

            var spr = deathIconSprite;
            msg.InitMessage(spr, $"{pendingEnemyShipSinkReasonMessage}",
                GlobalData.GetColorPalette(EColorPalette.tomato),
                Side.Enemy);

            enemyMessageList.Insert(0, msg);

            RearrangeMessages(Side.Enemy);

            pendingEnemyShipSinkReasonMessage = "";
        }
    }

    /// <summary>
    /// Called by a message when its display time ends. Dropping it and laying out again moves each
    /// later entry up one slot; removing index 1 of three sends the old index 2 from 200 to 100.
    /// </summary>
    public void RemoveMessageFromList(KillFeedMessage msg, Side faction)
    {
        if (faction == Side.Player)
            playerMessageList.Remove(msg);
        else
            enemyMessageList.Remove(msg);
        RearrangeMessages(faction);
    }

    void RearrangeMessages(Side faction)
    {
        if (faction == Side.Player)
        {
            for (int i = 0; i < playerMessageList.Count; i++)
            {
                // Unity's null check skips entries whose objects have already been destroyed.
                if (playerMessageList[i] != null)
                {
                    playerMessageList[i].MoveTo(i * 100);
                }
            }
        }
        else
        {
            for (int i = 0; i < enemyMessageList.Count; i++)
            {
                if (enemyMessageList[i] != null)
                {
                    enemyMessageList[i].MoveTo(i * 100);
                }
            }
        }
    }

    /// <summary>
    /// Player routes to the player panel and list; any other value is treated as the enemy side.
    /// </summary>
    public enum Side
    {
        Player,
        Enemy,
    }
}
