using System;
using UnityEngine;
using Databox;
#if UNITY_EDITOR
using UnityEditor;
#endif

[DataboxType(Name = "Projectile Enum Type")]
[System.Serializable]
public class ProjectileEnumType : DataboxType
{
    [SerializeField]
    ProjectileTypes projectileType;

    public ProjectileTypes ProjectileType
    {
        get { return projectileType; }
        set
        {
            if (value == projectileType)
                return;

            projectileType = value;
        }
    }

    public ProjectileEnumType()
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
        ProjectileTypes type;
        Enum.TryParse(_value, out type);
        projectileType = type;
    }
}
