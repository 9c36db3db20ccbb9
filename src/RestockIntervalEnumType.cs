using System;
using UnityEngine;
using Databox;
#if UNITY_EDITOR
using UnityEditor;
#endif

[DataboxType(Name = "Restock Interval Enum Type")]
[System.Serializable]
public class RestockIntervalEnumType : DataboxType
{
    [SerializeField]
    RestockInterval restockInterval;

    public RestockInterval RestockInterval
    {
        get { return restockInterval; }
        set
        {
            if (value == restockInterval)
                return;

            restockInterval = value;
        }
    }

    public RestockIntervalEnumType()
    {
    }
    public override void DrawEditor()
    {
        using (new GUILayout.VerticalScope())
        {

        }
    }
    public override void Convert(string _value)
    {
        RestockInterval type;
        Enum.TryParse(_value, out type);
        restockInterval = type;
    }
}
