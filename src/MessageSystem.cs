/*
 * Runs a lazily created singleton that keeps a chat-style message log for a TextMeshPro panel and
 * a registry of speech bubbles. AddMessage stores the text in a per-type list and appends a log
 * entry with its type, its index in that list, and the line count the bound text field gives it.
 * GetLastMessagesLog walks that log backwards to fit a line budget and rebuilds the text.
 * BindRefTextField and AddTextUpdatCallback must be called before AddMessage, because it uses
 * both. Speech bubbles sit in two string-keyed dictionaries, one for each speaker side.
 */
using System.Collections.Generic;
using System.Text;
using TMPro;
using Unity.VisualScripting;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class MessageSystem
{
    #region MessageType
    public enum MessageType
    {
        All,
        Trading,
        Battle,
        General,
        System,
        PVPLoading
    }
    /// <summary>
    /// The index points into the list for the entry's type, and the line count is measured once,
    /// when the message is added.
    /// </summary>
    private struct MessageObject
    {
        public MessageType type;
        public int index;
        public int lineCount;
    }
    #endregion MessageType

    private static MessageSystem instance = null;
    private List<MessageObject> messagesLog;
    private List<string> tradingMessages;
    private List<string> battleMessages;
    private List<string> generalMessages;
    private List<string> systemMessages;
    private List<string> pvpMessages;

    private TextMeshProUGUI refTextField;
    private List<MessageObject> tempMsgObj;
    private UnityAction addTextCallback;
    private StringBuilder sb;

    /// <summary>
    /// Creates the instance on the first call; because the constructor is public, separate
    /// instances can also exist.
    /// </summary>
    public static MessageSystem GetInstance()
    {
        if (instance == null)
        {
            instance = new MessageSystem();
        }
        return instance;
    }

    public MessageSystem()
    {
        messagesLog = new List<MessageObject>();
        tradingMessages = new List<string>();
        battleMessages = new List<string>();
        generalMessages = new List<string>();
        systemMessages = new List<string>();
        pvpMessages = new List<string>();

        tempMsgObj = new List<MessageObject>();

        // Starts with room for 65535 characters, so typical rebuilds do not have to grow the
        // buffer.
        sb = new StringBuilder(65535);
    }
    public void BindRefTextField(TextMeshProUGUI textField)
    {
        refTextField = textField;
    }

    // TESTING:
    public void TestDummyText()
    {
        AddMessage(MessageType.System, LocalizationManager.Inst.GetLocalizedValue("howto_subject_welcometoairshipkingdomsadrift"));
        AddMessage(MessageType.System, LocalizationManager.Inst.GetLocalizedValue("menu_version") + " " + Application.version);
    }

    public void AddTextUpdatCallback(UnityAction callback) { addTextCallback += callback; }
    public void AddMessage(MessageType type, string message)
    {
        // Empty strings are ignored; a null message throws on Length.
        if (message.Length == 0)
            return;

        MessageObject msgObj = new MessageObject()
        {
            type = type,
            lineCount = refTextField.GetTextInfo(message).lineCount
        };

        // MessageType.All has no list. Its entry keeps index 0 and is skipped at output, because
        // its lookup returns an empty list.
        switch (type)
        {
            case MessageType.Trading:
                tradingMessages.Add(message);
                msgObj.index = tradingMessages.Count - 1;
                break;
            case MessageType.Battle:
                battleMessages.Add(message);
                msgObj.index = battleMessages.Count - 1;
                break;
            case MessageType.General:
                generalMessages.Add(message);
                msgObj.index = generalMessages.Count - 1;
                break;
            case MessageType.System:
                systemMessages.Add(message);
                msgObj.index = systemMessages.Count - 1;
                break;
            case MessageType.PVPLoading:
                pvpMessages.Add(message);
                msgObj.index = pvpMessages.Count - 1;
                break;
        }
        messagesLog.Add(msgObj);
        // Invoked without a null check, so at least one callback must have been added beforehand.
        addTextCallback.Invoke();
    }
    public void ClearMessage()
    {
        pvpMessages.Clear();
        systemMessages.Clear();
        generalMessages.Clear();
        battleMessages.Clear();
        tradingMessages.Clear();
        messagesLog.Clear();
        PersistencePanel.Inst?.MessagePanel.UpdateText();
    }
    /// <summary>
    /// Takes matching entries from newest to oldest until the next one would overrun lineNum. The
    /// first match is always taken, even if it alone is longer. With lineNum 5 and newest entries
    /// of 2, 2 and 3 lines, it keeps two messages (leaving 1 line) and stops at the third. The All
    /// filter leaves out PVPLoading.
    /// </summary>
    public string GetLastMessagesLog(int lineNum, MessageType filteredMessageType = MessageType.All, bool isLineFade = false)
    {
        bool first = true;
        int remainingLine = lineNum;
        tempMsgObj.Clear();
        MessageObject msgObj;
        // select from log
        for (int i = messagesLog.Count - 1; i >= 0; i--)
        {
            msgObj = messagesLog[i];
            if (filteredMessageType == MessageType.All || filteredMessageType == msgObj.type)
            {
                if (filteredMessageType == MessageType.All && msgObj.type == MessageType.PVPLoading)
                    continue;

                // check line
                if (!first && remainingLine - msgObj.lineCount < 0)
                    break;

                // reduce line
                remainingLine -= msgObj.lineCount;

                tempMsgObj.Add(msgObj);
                first = false;
            }
        }

        // reverse
        tempMsgObj.Reverse();

        // get strings
        sb.Clear();
        Color color = new Color(1, 1, 1, 0.25f);
        // Alpha starts at 0.25 for the oldest line and rises by 0.75 divided by the count. With
        // three lines the alphas are 0.25, 0.5 and 0.75. A count of 0 gives infinity, but the loop
        // then never runs.
        float deltaAlpha = 0.75f / tempMsgObj.Count;
        foreach (MessageObject obj in tempMsgObj)
        {
            List<string> list = GetMessageListByType(obj.type);
            // Entries whose index no longer falls inside their type's list are left out.
            if (obj.index >= list.Count)
                continue;

            if (isLineFade)
            {
                // Wraps each line in a TextMeshPro color tag when fading is on.
                sb.Append("<color=#" + color.ToHexString() + ">");
                color.a += deltaAlpha;
            }
            sb.Append(list[obj.index]);
            if (isLineFade)
            {
                sb.Append("</color>");
            }
            sb.Append("\n");
        }

        return sb.ToString();
    }

    private List<string> GetMessageListByType(MessageType type)
    {
        switch (type)
        {
            case MessageType.Trading: return tradingMessages;
            case MessageType.Battle: return battleMessages;
            case MessageType.General: return generalMessages;
            case MessageType.System: return systemMessages;
            case MessageType.PVPLoading: return pvpMessages;
        }
        // All, and any type not listed above, gets a fresh empty list.
        return new List<string>();
    }

    // Note : Speech Bubble
    #region SpeechBubble
    public enum EMessageSpeakerSide
    {
        Player,
        Enemy,
    }

    private Dictionary<string, SpeechBubbleComponent> playerSpeechBubble = new Dictionary<string, SpeechBubbleComponent>();
    private Dictionary<string, SpeechBubbleComponent> enemySpeechBubble = new Dictionary<string, SpeechBubbleComponent>();

    public void ClearSpeechBubbleDictionary(EMessageSpeakerSide speakerSide)
    {
        (speakerSide == EMessageSpeakerSide.Player ? playerSpeechBubble : enemySpeechBubble).Clear();
    }
    /// <summary>
    /// The first component bound for a key is kept, and later bindings for that key are ignored.
    /// </summary>
    public void BindSpeechBubbleComponent(EMessageSpeakerSide speakerSide, string key, SpeechBubbleComponent component)
    {
        if (speakerSide == EMessageSpeakerSide.Player)
        {
            if (!playerSpeechBubble.ContainsKey(key))
            {
                playerSpeechBubble.Add(key, component);
            }
        }
        else
        {
            if (!enemySpeechBubble.ContainsKey(key))
            {
                enemySpeechBubble.Add(key, component);
            }
        }
    }
    /// <summary>
    /// Returns null without setting any speech when neither side has the key. The -1 defaults are
    /// passed through to SetSpeech unchanged.
    /// </summary>
    public SpeechBubbleComponent AddSpeechBubbleMessage(EMessageSpeakerSide speakerSide, string key, string msg,
        float showDuration = -1f, float timeWaitBetweenChar = -1f, float startDelay = -1f)
    {
        SpeechBubbleComponent speechBubble = GetSpeechBubbleMessage(speakerSide, key);
        if (speechBubble == null)
            return null;

        speechBubble.SetSpeech(msg, showDuration, timeWaitBetweenChar, startDelay);
        return speechBubble;
    }
    /// <summary>
    /// Waits until the bubble reports state None. Because this class is not a MonoBehaviour, the
    /// caller has to start it as a coroutine.
    /// </summary>
    public IEnumerator WaitUntilSpeechBubbleIsNotBusy(SpeechBubbleComponent bubble)
    {
        yield return new WaitUntil(() => bubble.GetState() == SpeechBubbleComponent.ESpeechBubbleState.None);
    }
    /// <summary>
    /// Looks on the requested side first and falls back to the other side, so a key bound only for
    /// the enemy still resolves for the player.
    /// </summary>
    public SpeechBubbleComponent GetSpeechBubbleMessage(EMessageSpeakerSide speakerSide, string key)
    {
        Dictionary<string, SpeechBubbleComponent> dic = speakerSide == EMessageSpeakerSide.Player ? playerSpeechBubble : enemySpeechBubble;
        if (!dic.ContainsKey(key))
        {
            dic = speakerSide != EMessageSpeakerSide.Player ? playerSpeechBubble : enemySpeechBubble;
        }

        if (dic.ContainsKey(key))
            return dic.FirstOrDefault(pair => pair.Key == key).Value;
        return null;
    }
    #endregion
}
