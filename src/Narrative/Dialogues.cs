/*
 * Holds an ordered list of Dialog records for one conversation and a cursor, conversationIndex,
 * that marks the current record. The list is either fetched from NarrativeDataManager by directory
 * and id or passed in directly. Every reader of the current line goes through GetDialog. Callers
 * move the cursor forward with Next until IsFinished reports that the last record is reached.
 * DialogScriptObject attaches a script type and two string attributes to a Dialog.
 */
using System.Collections.Generic;
using PlayerData.Officers;
using UnityEngine;

namespace Narrative
{
    public class DialogScriptObject
    {
        public DialogScriptObject(DialogueScriptTypes scripted, string attr1, string attr2)
        {
            ScriptType = scripted;
            Attr1 = attr1;
            Attr2 = attr2;
        }

        public DialogueScriptTypes ScriptType { get; set; }
        public string Attr1 { get; set; }
        public string Attr2 { get; set; }
    }

    public class Dialogues
    {
        DialogueTypes dialogueType;
        string dialogueId;
        /// <summary>
        /// Zero-based index into dialogueList. It starts at the first record and only changes
        /// through Next.
        /// </summary>
        int conversationIndex = 0;

        List<Dialog> dialogueList = new();

        public Dialogues(DialogueTypes type, string directory, string id)
        {
            dialogueId = id;
            dialogueType = type;
            dialogueList = NarrativeDataManager.Inst.GetDialogueRuntimes(directory, id);
        }

        /// <summary>
        /// With this constructor dialogueId stays null, so DialogueID returns null.
        /// </summary>
        public Dialogues(DialogueTypes type, List<Dialog> dialogs)
        {
            dialogueType = type;
            dialogueList = dialogs;
        }

        /// <summary>
        /// Dialog is a struct, so GetDialog returns a copy of the list element. Setting a property
        /// on that copy does not change the record stored in dialogueList.
        /// </summary>
        public struct Dialog
        {
            string id;
            string speakerName;
            string speakerFullName;
            string speechBubbleKey;
            int speakerOfficerVisualid;
            WhoSpeakTypes whoSpeakTypes;
            string speechLocID;
            DialogScriptObject scriptedObject;
            string color;

            public Dialog(string id, string speakerName, string speakerFullName, string speechBubbleKey, int speakerOfficerVisualid, WhoSpeakTypes whoSpeakType, string speechLine, DialogScriptObject scriptedObject, string color)
            {
                this.id = id;
                this.speakerName = speakerName;
                this.speakerFullName = speakerFullName;
                this.speechBubbleKey = speechBubbleKey;
                this.speakerOfficerVisualid = speakerOfficerVisualid;
                this.whoSpeakTypes = whoSpeakType;
                this.speechLocID = speechLine;
                this.scriptedObject = scriptedObject;
                this.color = color;
            }

            public string Id { get => id; set => id = value; }
            public string SpeakerName { get => speakerName; set => speakerName = value; }
            public string SpeakerFullName { get => speakerFullName; set => speakerFullName = value; }

            public string SpeechBubbleKey { get => speechBubbleKey; set => speechBubbleKey = value; }
            public int SpeakerOfficerVisualid { get => speakerOfficerVisualid; set => speakerOfficerVisualid = value; }
            public string SpeechLocID { get => speechLocID; set => speechLocID = value; }
            public WhoSpeakTypes WhoSpeakType { get => whoSpeakTypes; set => whoSpeakTypes = value; }
            public DialogScriptObject Scripted { get => scriptedObject; set => scriptedObject = value; }

            public string Color { get => color; set => color = value; }
        }

        public bool IsDialogListEmpty()
        {
            return dialogueList.Count == 0;
        }

        bool HasRemainingConversation()
        {
            // True while a record exists after the current one. For three records it holds at
            // index 0 and 1 and fails at index 2.
            return conversationIndex + 1 < dialogueList.Count;
        }

        void NextConversation()
        {
            // Reached only from Next after HasRemainingConversation passed, so the incremented
            // index is always below Count and the modulo does not wrap on that path.
            conversationIndex = (conversationIndex + 1) % dialogueList.Count;
        }

        public bool Next() // false if there is no remaining conversation
        {
            bool result = false;
            // Example with three records: Next moves the index 0 to 1 to 2 and returns true twice,
            // then returns false and leaves the index at 2.
            if (HasRemainingConversation())
            {
                NextConversation();
                result = true;
            }

            return result;
        }

        public bool IsFinished()
        {
            // Finished means the cursor sits on the last record, which can still be read. A list
            // with one record counts as finished from the start.
            if (this.HasRemainingConversation())
            {
                return false;
            }

            // Else, conversation has ended
            return true;
        }

        public bool IsHasMessage()
        {
            // True only when the current record's localization id is neither null nor the empty
            // string.
            return (SpeechLocID() != null && SpeechLocID() != "");
        }

        public string SpeechMessage()
        {
            return this.SpeechLocID();
        }

        public string SpeakerName()
        {
            return this.GetDialog().SpeakerName;
        }
        public string SpeakerFullName()
        {
            return this.GetDialog().SpeakerFullName;
        }

        public string BubbleKey()
        {
            return this.GetDialog().SpeechBubbleKey;
        }

        public Color DisplayColor()
        {
            Color _color;
            // An empty or unparsable color string falls back to white here, while HtmlColor falls
            // back to black.
            if(ColorUtility.TryParseHtmlString(GetDialog().Color, out _color))
            {
                return _color;
            }
            else
            {
                return Color.white;
            }
        }

        public string HtmlColor()
        {
            // Only the empty string is replaced with black. Any other value, including one that is
            // not a valid color, is returned as it is.
            if(GetDialog().Color != "")
            {
                return GetDialog().Color;
            }
            else
            {
                return "#000000";
            }
        }
        

        public int SpeakerVisualId()
        {
            return GetDialog().SpeakerOfficerVisualid;
        }

        public WhoSpeakTypes WhoSpeakType()
        {

            return GetDialog().WhoSpeakType;
        }

        public DialogScriptObject DialogueScriptType()
        {
            return GetDialog().Scripted;
        }

        public string SpeechLocID()
        {
            return this.GetDialog().SpeechLocID;
        }

        public int ConversationIndex()
        {
            return conversationIndex;
        }

        public DialogueTypes DialogueType()
        {
            return this.dialogueType;
        }

        public string DialogueID()
        {
            return this.dialogueId;
        }

        Dialog GetDialog()
        {
            // Indexing an empty list throws, so every accessor that reads the current record needs
            // IsDialogListEmpty to be false first.
            return this.dialogueList[conversationIndex];
        }
    }
}
