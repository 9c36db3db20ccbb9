/*
 * Stores one EncounterOptions value for Databox. Convert sets it from import text, and the
 * property setter assigns without raising OnValueChanged.
 */
using UnityEngine;
using System;
using Databox;

[Serializable]
[Databox.DataboxType(Name = "EncounterOptions Enum Type")]
public class EncounterOptionsEnumType : DataboxType
{
    [SerializeField]
    private EncounterOptions encounterOptions;
    public EncounterOptions EncounterOptions
    {
        get
        {
            return encounterOptions;
        }
        set
        {
            if (value == encounterOptions)
                return;
            encounterOptions = value;
        }
    }

    public EncounterOptionsEnumType() { }

    public override void DrawEditor()
    {
        using (new GUILayout.VerticalScope())
        {
        }
    }

    public override void Convert(string _value)
    {
        EncounterOptions _type;
        // Text that is not an EncounterOptions name leaves _type at the enum default, and that
        // default replaces the stored option.
        Enum.TryParse(_value, out _type);
        encounterOptions = _type;
    }
}
