/*
 * Wraps one AbstractLocationPoint.LocationType as a Databox field. Convert sets it from imported
 * text, and the Location setter stores the value without raising OnValueChanged.
 */
using UnityEngine;
using System;
using Databox;

[Serializable]
[Databox.DataboxType(Name = "Location Point Enum Type")]
public class LocationPointEnumType : DataboxType
{
    [SerializeField]
    private AbstractLocationPoint.LocationType locationType;
    public AbstractLocationPoint.LocationType Location
    {
        get
        {
            return locationType;
        }
        set
        {
            if (value == locationType)
                return;
            locationType = value;
        }
    }

    public LocationPointEnumType() { }

    public override void DrawEditor()
    {
        using (new GUILayout.VerticalScope())
        {
        }
    }

    public override void Convert(string _value)
    {
        AbstractLocationPoint.LocationType _type;
        // The ignored TryParse result means unmatched text stores the default LocationType over
        // the previous value.
        Enum.TryParse(_value, out _type);
        locationType = _type;
    }
}
