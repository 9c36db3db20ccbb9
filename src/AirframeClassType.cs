/*
 * Holds one AirframeClass value as a Databox field type. Convert fills it from imported text, and
 * the editor draws no control for it.
 */
using UnityEngine;
using System;
using Databox;

[Serializable]
[Databox.DataboxType(Name = "Airframe Class Type")]
public class AirframeClassType : DataboxType
{
    [SerializeField]
    private AirframeClass airframeClass;
    public AirframeClass AirframeClass
    {
        get
        {
            return airframeClass;
        }
        set
        {
            if (value == airframeClass)
                return;
            airframeClass = value;
        }
    }

    public AirframeClassType() { }

    public override void DrawEditor()
    {
        using (new GUILayout.VerticalScope())
        {
        }
    }

    public override void Convert(string _value)
    {
        AirframeClass _type;
        // Text that names no AirframeClass makes TryParse return false and leaves _type at the
        // enum's default value, which is still stored below.
        Enum.TryParse(_value, out _type);
        airframeClass = _type;
    }
}
