using System;
using UnityEngine;
using Databox;

using QuestSystem;
#if UNITY_EDITOR
using UnityEditor;
#endif

[DataboxType(Name = "Turn In Location Enum Type")]
[System.Serializable]
public class TurnInLocationEnumType : DataboxType
{
    [SerializeField]
    QuestList.TurnInLocationTypes turnInLocationType;

    public QuestList.TurnInLocationTypes TurnInLocation
    {
        get { return turnInLocationType; }
        set
        {
            if (value == turnInLocationType)
                return;

            turnInLocationType = value;
        }
    }

    public TurnInLocationEnumType()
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
        QuestList.TurnInLocationTypes type;
        Enum.TryParse(_value, out type);
        turnInLocationType = type;
    }
}
