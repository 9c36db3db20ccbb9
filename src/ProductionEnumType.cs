using System;
using UnityEngine;
using Databox;
#if UNITY_EDITOR
using UnityEditor;
#endif

[DataboxType(Name = "Production Enum Type")]
[System.Serializable]
public class ProductionEnumType : DataboxType
{
    [SerializeField]
    ProductionType productionType;

    public ProductionType ProductionType
    {
        get { return productionType; }
        set
        {
            if (value == productionType)
                return;

            productionType = value;
        }
    }

    public ProductionEnumType()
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
        ProductionType type;
        Enum.TryParse(_value, out type);
        productionType = type;
    }
}
