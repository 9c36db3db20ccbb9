/*
 * Holds one EncounterConditions value in a Databox field. Convert parses it from text, and the
 * setter only stores the value when it differs, raising no change event.
 */
using UnityEngine;
using System;
using Databox;

[Serializable]
[Databox.DataboxType(Name = "EncounterConditions Enum Type")]
public class EncounterConditionsEnumType : DataboxType
{
    [SerializeField]
    private EncounterConditions encounterConditions;
    public EncounterConditions EncounterConditions
    {
        get
        {
            return encounterConditions;
        }
        set
        {
            if (value == encounterConditions)
                return;
            encounterConditions = value;
        }
    }

    public EncounterConditionsEnumType() { }

    public override void DrawEditor()
    {
        using (new GUILayout.VerticalScope())
        {
        }
    }

    public override void Convert(string _value)
    {
        EncounterConditions _type;
        // Unmatched text yields the default EncounterConditions value, which is written over the
        // previous one because the TryParse result is ignored.
        Enum.TryParse(_value, out _type);
        encounterConditions = _type;
    }
}
