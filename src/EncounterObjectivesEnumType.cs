/*
 * Wraps one EncounterObjectives value as a Databox type. It is filled from imported text by
 * Convert, and the editor shows no control for it.
 */
using UnityEngine;
using System;
using Databox;

[Serializable]
[Databox.DataboxType(Name = "EncounterObjectives Enum Type")]
public class EncounterObjectivesEnumType : DataboxType
{
    [SerializeField]
    private EncounterObjectives encounterObjectives;
    public EncounterObjectives EncounterObjectives
    {
        get
        {
            return encounterObjectives;
        }
        set
        {
            if (value == encounterObjectives)
                return;
            encounterObjectives = value;
        }
    }

    public EncounterObjectivesEnumType() { }

    public override void DrawEditor()
    {
        using (new GUILayout.VerticalScope())
        {
        }
    }

    public override void Convert(string _value)
    {
        EncounterObjectives _type;
        // When the text matches no EncounterObjectives name, the ignored TryParse result leaves
        // the enum default in _type, and that is stored.
        Enum.TryParse(_value, out _type);
        encounterObjectives = _type;
    }
}
