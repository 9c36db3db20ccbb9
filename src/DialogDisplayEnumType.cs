/*
 * Wraps one Narrative.DialogueTypes value as a Databox type. Convert sets it from text on import,
 * and the property setter stores the value without raising OnValueChanged.
 */
using UnityEngine;
using System;
using Databox;

[Serializable]
[Databox.DataboxType(Name = "DialogDisplay Enum Type")]
public class DialogDisplayEnumType : DataboxType
{
    [SerializeField]
    private Narrative.DialogueTypes dialogueType;
    public Narrative.DialogueTypes DialogueType
    {
        get
        {
            return dialogueType;
        }
        set
        {
            if (value == dialogueType)
                return;
            dialogueType = value;
        }
    }

    public DialogDisplayEnumType() { }

    public override void DrawEditor()
    {
        using (new GUILayout.VerticalScope())
        {
        }
    }

    public override void Convert(string _value)
    {
        Narrative.DialogueTypes _type;
        // When the text is not a DialogueTypes name, TryParse fails and _type is the enum default,
        // which replaces the current value.
        Enum.TryParse(_value, out _type);
        dialogueType = _type;
    }
}
