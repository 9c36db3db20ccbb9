using System;
using UnityEngine;
using Databox;
#if UNITY_EDITOR
using UnityEditor;
#endif

[DataboxType(Name = "Quest Proceed Enum Type")]
[System.Serializable]
public class QuestProceedEnumType : DataboxType
{
    [SerializeField]
    QuestProceedType questProceedType;

    public QuestProceedType QuestProceedType
    {
        get { return questProceedType; }
        set
        {
            if (value == questProceedType)
                return;

            questProceedType = value;
        }
    }

    public QuestProceedEnumType()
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
        QuestProceedType type;
        Enum.TryParse(_value, out type);
        questProceedType = type;
    }
}
