// Stand-in for Databox's value base class, its [DataboxType] attribute and the GUI float field helper.
using System;
using UnityEngine;

namespace Databox
{
    [Serializable]
    public abstract class DataboxType
    {
        [NonSerialized] public Action<DataboxType> OnValueChanged;

        public virtual void DrawEditor() { }
        public virtual void DrawEditor(DataboxObject _databox) { DrawEditor(); }
        public virtual void DrawInitValueEditor() { }
        public virtual void Convert(string _value) { }
        public virtual void Reset() { }
        public virtual string Equal(DataboxType _changedValue) { return ""; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class DataboxTypeAttribute : Attribute
    {
        public string Name { get; set; }
    }

    public static class GUIFloatField
    {
        public static float FloatField(float _value)
        {
            return float.TryParse(GUILayout.TextField(_value.ToString()), out float v) ? v : _value;
        }
    }
}
