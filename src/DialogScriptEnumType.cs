/*
 * Stores a single Narrative.DialogueScriptTypes choice for Databox. Convert reads it from imported
 * text, and the editor's vertical group is empty, so the value cannot be changed there.
 */
using UnityEngine;
using System;
using Databox;

[Serializable]
[Databox.DataboxType(Name = "Dialog Script Enum Type")]
public class DialogScriptEnumType : DataboxType
{
    [SerializeField]
    private Narrative.DialogueScriptTypes dialogueScriptType;
    public Narrative.DialogueScriptTypes DialogueScriptType
    {
        get
        {
            return dialogueScriptType;
        }
        set
        {
            if (value == dialogueScriptType)
                return;
            dialogueScriptType = value;
        }
    }

    public DialogScriptEnumType() { }

    public override void DrawEditor()
    {
        using (new GUILayout.VerticalScope())
        {
        }
    }

    public override void Convert(string _value)
    {
        Narrative.DialogueScriptTypes _type;
        // A failed parse is not checked. _type then holds the default DialogueScriptTypes value,
        // and that is what gets stored.
        Enum.TryParse(_value, out _type);
        dialogueScriptType = _type;
    }
}
