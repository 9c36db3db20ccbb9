using System;
using UnityEngine;
using Databox;
#if UNITY_EDITOR
using UnityEditor;
#endif

[DataboxType(Name = "officer Enum Type")]
[System.Serializable]
public class OfficerEnumType : DataboxType
{
    [SerializeField]
    OfficerTypes officerTypes;

    public OfficerTypes OfficerTypes
    {
        get { return officerTypes; }
        set
        {
            if (value == officerTypes)
                return;

            officerTypes = value;
        }
    }

    public OfficerEnumType()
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
        OfficerTypes type;
        Enum.TryParse(_value, out type);
        officerTypes = type;
    }
}
