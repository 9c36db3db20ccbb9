/*
 * Supplies dialogue data to the narrative system from several GameDataCenter databases:
 * "dialogues", loaded in Awake for per-dialogue display settings; a scratch "dialogues_runtime"
 * database, reloaded from a JSON file on each GetDialogueRuntimes call; and one
 * "speech:<speakerId>" database per speaker. GetDialogueRuntimes turns each entry of a dialogue
 * file into a Dialog, resolving the speaker and the speech localization ID through
 * NarrativeManager. LoadAndCheckSpeechData is the only method here that loads a speaker's speech
 * database, and GetSpeechKeyList and GetSpeech read it under the same ref name.
 */
using Narrative;
using static Narrative.Dialogues;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NarrativeDataManager : MonoBehaviour
{
    #region Singleton
    public static NarrativeDataManager Inst;

    private void Awake()
    {
        Inst = this;
        GameDataCenter.Inst.Load(dialoguesRefName);
    }
    #endregion

    private readonly string dialoguesRefName = "dialogues";
    private readonly string dialoguesRuntimeRefName = "dialogues_runtime";
    private readonly string speechRefNamePrefix = "speech";

    private readonly string dialoguesTableName = "Dialogues";
    private const string dialoguesRuntimeTableName = "Dialogue";
    private readonly string speechTableName = "Speech";

    private readonly string displayTypesValueName = "DisplayTypes";
    private readonly string isPauseGameValueName = "IsPauseGame";

    /// <summary>
    /// Builds the per-speaker ref name: speakerId "A7" gives "speech:A7". All three speech methods
    /// go through this, so they address the same database.
    /// </summary>
    public string GetSpeechRefName(string speakerId) => $"{speechRefNamePrefix}:{speakerId}";

    public DialogueTypes GetDisplayTypesByID(string dialogId)
    {
        return GameDataCenter.Inst.GetDialogueTypes(dialoguesRefName, dialogId, dialoguesTableName, displayTypesValueName);
    }

    public bool GetIsPauseGameByID(string dialogId)
    {
        return GameDataCenter.Inst.GetBool(dialoguesRefName, dialogId, dialoguesTableName, isPauseGameValueName);
    }

    /// <summary>
    /// A temporary function to load the dialogue file so that it could separate the speaker and speech
    /// </summary>
    /// <param name="directory">Directory of the file, ex. "Branch/mainQuestSideBranch/questStory/"</param>
    /// <param name="id">The ID of the dialog file</param>
    public List<Dialog> GetDialogueRuntimes(string directory, string id)
    {
        // The directory is joined to the id with no separator, so it needs its trailing slash.
        // "Branch/a/" and "q1" give "Dialogues/Branch/a/q1.json", while "Branch/a" would give
        // "Dialogues/Branch/aq1.json".
        string path = $"Dialogues/{directory}{id}.json";
        // The runtime database is cleared before each load because every call reuses the single
        // dialogues_runtime ref name for a different file.
        GameDataCenter.Inst.Clear(dialoguesRuntimeRefName);
        GameDataCenter.Inst.CustomLoad(dialoguesRuntimeRefName, path);
        List<Dialog> dialogs = new List<Dialog>();

        // A missing Dialogue table is treated as a missing file: the error is logged and an empty
        // list is returned.
        if (!GameDataCenter.Inst.IsDatabaseContainTable(dialoguesRuntimeRefName, dialoguesRuntimeTableName))
        {
            Debug.LogError($"Dialogue file path : {path} doesn't exists");
            return new List<Dialog>();
        }

        var dialogIds = GameDataCenter.Inst.GetEntryList(dialoguesRuntimeRefName, dialoguesRuntimeTableName);
        foreach (var dialogId in dialogIds)
        {
            Dialog entryDialog = new Dialog();

            entryDialog.Id = dialogId;

            // Get the Speaker and speech
            string strWhoSpeaks = GameDataCenter.Inst.GetString(dialoguesRuntimeRefName, dialogId, dialoguesRuntimeTableName, $"WhoSpeaks", "");

            if(!string.IsNullOrEmpty(strWhoSpeaks))
            {
                // Splits a value such as "{X}{2}" into ["X", "2"]. The first part names a
                // WhoSpeakTypes member, and the optional second part becomes the integer passed to
                // GetSpeakerOfficer, or -1 when it is absent. If the name does not parse, TryParse
                // leaves whoSpeakTypes at the enum's default value.
                string[] data = strWhoSpeaks.Split(new char[] { '{', '}' }, StringSplitOptions.RemoveEmptyEntries);
                Enum.TryParse(data[0], out WhoSpeakTypes whoSpeakTypes);
                OfficersData speakerOfficer = NarrativeManager.Inst.GetSpeakerOfficer(whoSpeakTypes, data.Length > 1 ? Convert.ToInt32(data[1]) : -1);

                // An entry whose speaker cannot be resolved is skipped and never added, so the
                // returned list can be shorter than the file. Entries with an empty WhoSpeaks are
                // kept, without any speaker fields.
                if (speakerOfficer == null)
                {
                    continue;
                }

                entryDialog.WhoSpeakType = whoSpeakTypes;
                entryDialog.SpeakerName = speakerOfficer.Name;
                entryDialog.SpeakerFullName = speakerOfficer.Fullname;
                entryDialog.SpeakerOfficerVisualid = speakerOfficer.Visualid;
                // Name and surname are joined with no separator, so "N" and "S" give "NS".
                entryDialog.SpeechBubbleKey = $"{speakerOfficer.Name}{speakerOfficer.Surname}";

                string strSpeech = GameDataCenter.Inst.GetString(dialoguesRuntimeRefName, dialogId, dialoguesRuntimeTableName, $"SpeechLines", "");

                if (!string.IsNullOrEmpty(strSpeech))
                {
                    entryDialog.SpeechLocID = NarrativeManager.Inst.GetSpeechLocID(speakerOfficer.Speakerid, strSpeech);
                }
            }

            string color = GameDataCenter.Inst.GetString(dialoguesRuntimeRefName, dialogId, dialoguesRuntimeTableName, $"Color", "");
            entryDialog.Color = color;

            DialogueScriptTypes dialogueScriptTypes = GameDataCenter.Inst.GetDialogueScriptTypes(dialoguesRuntimeRefName, dialogId, dialoguesRuntimeTableName, $"ScriptedEvent");

            // Attr1 and Attr2 are read only for scripted entries, and the ?? fallbacks keep a null
            // out of the DialogScriptObject.
            if (dialogueScriptTypes != DialogueScriptTypes.None)
            {
                string attr1 = GameDataCenter.Inst.GetString(dialoguesRuntimeRefName, dialogId, dialoguesRuntimeTableName, $"Attr1", "");
                string attr2 = GameDataCenter.Inst.GetString(dialoguesRuntimeRefName, dialogId, dialoguesRuntimeTableName, $"Attr2", "");

                DialogScriptObject dialogScriptObject = new DialogScriptObject(dialogueScriptTypes, attr1 ?? "", attr2 ?? "");
                entryDialog.Scripted = dialogScriptObject;
            }
           

            dialogs.Add(entryDialog);
        }

        return dialogs;
    }

    public bool LoadAndCheckSpeechData(string speakerId)
    {
        // Returns false without loading anything when the speaker has no speech database.
        // Otherwise it loads the database and reports whether it contains a Speech table.
        if (!GameDataCenter.Inst.IsDatabaseAvailable(GetSpeechRefName(speakerId)))
        {
            return false;
        }

        GameDataCenter.Inst.Load(GetSpeechRefName(speakerId));
        return GameDataCenter.Inst.IsDatabaseContainTable(GetSpeechRefName(speakerId), speechTableName);
    }

    public string[] GetSpeechKeyList(string speakerId, string speechId)
    {
        var keys = GameDataCenter.Inst.GetKeyListFromEntry(GetSpeechRefName(speakerId), speechId, speechTableName);

        return keys;
    }

    public string GetSpeech(string speakerId, string speechId, string key)
    {
        var localizedDialog = GameDataCenter.Inst.GetString(GetSpeechRefName(speakerId), speechId, speechTableName, key, "");

        // Falls back to the speech ID itself, so a missing or empty localized line shows its ID
        // instead of blank text.
        if (string.IsNullOrEmpty(localizedDialog))
        {
            return speechId;
        }
        else
        {
            return localizedDialog;
        }
    }

    public ICollection<string> GetDialoguesList()
    {
        return GameDataCenter.Inst.GetEntryList(dialoguesRefName, dialoguesTableName);
    }
}
