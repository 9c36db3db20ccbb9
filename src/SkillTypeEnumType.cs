using System;
using UnityEngine;
using Databox;
#if UNITY_EDITOR
using UnityEditor;
#endif

[DataboxType(Name = "SkillType Enum Type")]
[System.Serializable]
public class SkillTypeEnumType : DataboxType
{
    [SerializeField]
    SkillType skillType;

    public SkillType SkillType
    {
        get { return skillType; }
        set
        {
            if (value == skillType)
                return;

            skillType = value;
        }
    }

    public SkillTypeEnumType()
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
        SkillType type;
        Enum.TryParse(_value, out type);
        skillType = type;
    }
}
