/*
 * Wraps one GenericProjectile.ImpactSoundTypes value for Databox. Convert sets it from imported
 * text, and the property setter stores without raising OnValueChanged.
 */
using UnityEngine;
using System;
using Databox;

[Serializable]
[Databox.DataboxType(Name = "Impact Sound Enum Type")]
public class ImpactSoundEnumType : DataboxType
{
    [SerializeField]
    private GenericProjectile.ImpactSoundTypes impactSoundTypes;
    public GenericProjectile.ImpactSoundTypes ImpactSoundTypes
    {
        get
        {
            return impactSoundTypes;
        }
        set
        {
            if (value == impactSoundTypes)
                return;
            impactSoundTypes = value;
        }
    }

    public ImpactSoundEnumType() { }

    public override void DrawEditor()
    {
        using (new GUILayout.VerticalScope())
        {
        }
    }

    public override void Convert(string _value)
    {
        GenericProjectile.ImpactSoundTypes _type;
        // The TryParse result is ignored. Unrecognised text therefore stores the default
        // ImpactSoundTypes value over the current one.
        Enum.TryParse(_value, out _type);
        impactSoundTypes = _type;
    }
}
