using System;
using UnityEngine;
using Databox;
#if UNITY_EDITOR
using UnityEditor;
#endif

[DataboxType(Name = "Part Enum Type")]
[System.Serializable]
public class PartEnumType : DataboxType
{
    [SerializeField]
    PartTypes partType;

    public PartTypes PartType
    {
        get { return partType; }
        set
        {
            if (value == partType)
                return;

            partType = value;
        }
    }

    public PartEnumType()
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
        PartTypes type;
        Enum.TryParse(_value, out type);
        partType = type;
    }
}
