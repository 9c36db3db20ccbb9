using UnityEngine;
using System;
using System.Collections.Generic;
using Databox;

/// <summary>
/// A list of AbstractLocationPoint.LocationType with no starting list or Reset.
/// </summary>
[Serializable]
[Databox.DataboxType(Name = "Location Point Enum List Type")]
public class LocationPointEnumListType : DataboxType
{
    [SerializeField]
    private List<AbstractLocationPoint.LocationType> locationTypeList;
    public List<AbstractLocationPoint.LocationType> LocationTypeList
    {
        get
        {
            return locationTypeList;
        }
        set
        {
            if (value == locationTypeList)
                return;
            locationTypeList = value;
        }
    }

    /// <summary>
    /// The list stays null until Convert runs or the property is set.
    /// </summary>
    public LocationPointEnumListType() { }

    public override void DrawEditor()
    {
        using (new GUILayout.VerticalScope())
        {
        }
    }

    /// <summary>
    /// Each comma-separated piece that names a location type becomes one entry; unknown names and
    /// empty pieces are skipped. The whole list is replaced on import.
    /// </summary>
    public override void Convert(string _value)
    {
        string[] temp = _value.Split(char.Parse(","));
        locationTypeList = new List<AbstractLocationPoint.LocationType>();
        for (int i = 0; i < temp.Length; i++)
        {
            AbstractLocationPoint.LocationType _type;
            if (Enum.TryParse(temp[i], out _type))
                locationTypeList.Add(_type);
        }
    }
}
