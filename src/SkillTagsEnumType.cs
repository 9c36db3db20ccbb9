using System;
using UnityEngine;
using Databox;
#if UNITY_EDITOR
using UnityEditor;
#endif

[DataboxType(Name = "SkillTags Enum Type")]
[System.Serializable]
public class SkillTagsEnumType : DataboxType
{
    [SerializeField]
    SkillTags skillTags;

    public SkillTags SkillTags
    {
        get { return skillTags; }
        set
        {
            if (value == skillTags)
                return;

            skillTags = value;
        }
    }

    public SkillTagsEnumType()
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
        SkillTags type;
        Enum.TryParse(_value, out type);
        skillTags = type;
    }
}
