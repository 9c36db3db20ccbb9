/*
 * Holds one FactoryType value as a Databox field type. Convert sets it from imported text, and the
 * editor draws nothing for it.
 */
using UnityEngine;
using System;
using Databox;

[Serializable]
[Databox.DataboxType(Name = "Factory Enum Type")]
public class FactoryEnumType : DataboxType
{
    [SerializeField]
    private FactoryType factoryType;
    public FactoryType FactoryType
    {
        get
        {
            return factoryType;
        }
        set
        {
            if (value == factoryType)
                return;
            factoryType = value;
        }
    }

    public FactoryEnumType() { }

    public override void DrawEditor()
    {
        using (new GUILayout.VerticalScope())
        {
        }
    }

    public override void Convert(string _value)
    {
        FactoryType _type;
        // Text matching no FactoryType name leaves _type at the default FactoryType, which is
        // stored regardless.
        Enum.TryParse(_value, out _type);
        factoryType = _type;
    }
}
