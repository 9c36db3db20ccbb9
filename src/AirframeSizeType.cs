/*
 * Holds one AirframeSize value for Databox. Convert sets it from imported text, and DrawEditor
 * opens an empty vertical group, so nothing is editable in the window.
 */
using UnityEngine;
using System;
using Databox;

[Serializable]
[Databox.DataboxType(Name = "Airframe Size Type")]
public class AirframeSizeType : DataboxType
{
    [SerializeField]
    private AirframeSize airframeSize;
    public AirframeSize AirframeSize
    {
        get
        {
            return airframeSize;
        }
        set
        {
            if (value == airframeSize)
                return;
            airframeSize = value;
        }
    }

    public AirframeSizeType() { }

    public override void DrawEditor()
    {
        using (new GUILayout.VerticalScope())
        {
        }
    }

    public override void Convert(string _value)
    {
        AirframeSize _type;
        // If the text matches no AirframeSize, _type holds the enum default and that value
        // overwrites the stored size.
        Enum.TryParse(_value, out _type);
        airframeSize = _type;
    }
}
