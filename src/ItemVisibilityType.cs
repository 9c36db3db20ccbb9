/*
 * Stores one GameData.Item.ItemVisibility value as a Databox type. Changes through Visibility
 * raise OnValueChanged, while Convert sets the field from imported text.
 */
using UnityEngine;
using System;
using Databox;

[Serializable]
[Databox.DataboxType(Name = "Item Visibility Type")]
public class ItemVisibilityType : DataboxType
{
    [SerializeField]
    private GameData.Item.ItemVisibility visibility;
    public GameData.Item.ItemVisibility Visibility
    {
        get
        {
            return visibility;
        }
        set
        {
            if (value == visibility)
                return;
            visibility = value;
            if (OnValueChanged != null)
                OnValueChanged(this);
        }
    }

    public ItemVisibilityType() { }

    public override void DrawEditor()
    {
        using (new GUILayout.VerticalScope())
        {
        }
    }

    public override void Convert(string _value)
    {
        GameData.Item.ItemVisibility _type;
        Enum.TryParse(_value, out _type);
        // Writing the field bypasses the setter, so no OnValueChanged fires on import. Text naming
        // no ItemVisibility stores the enum default.
        visibility = _type;
    }
}
