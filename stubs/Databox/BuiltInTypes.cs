// Stand-in for Databox's built-in value types: each holds Value and its starting InitValue.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Databox
{
    [Serializable]
    public abstract class DataboxValueType<T> : DataboxType
    {
        [SerializeField] T _value;
        public T InitValue;

        public T Value
        {
            get { return _value; }
            set
            {
                if (EqualityComparer<T>.Default.Equals(value, _value)) return;
                _value = value;
                OnValueChanged?.Invoke(this);
            }
        }

        public override void Reset() { Value = InitValue; }
    }

    [Serializable, DataboxType(Name = "Int")] public class IntType : DataboxValueType<int> { }
    [Serializable, DataboxType(Name = "Float")] public class FloatType : DataboxValueType<float> { }
    [Serializable, DataboxType(Name = "String")] public class StringType : DataboxValueType<string> { }
    [Serializable, DataboxType(Name = "Bool")] public class BoolType : DataboxValueType<bool> { }
    [Serializable, DataboxType(Name = "Color")] public class ColorType : DataboxValueType<Color> { }
    [Serializable, DataboxType(Name = "List<int>")] public class IntListType : DataboxValueType<List<int>> { }
    [Serializable, DataboxType(Name = "List<string>")] public class StringListType : DataboxValueType<List<string>> { }
    [Serializable, DataboxType(Name = "Dictionary<string,string>")] public class DictionaryStringType : DataboxValueType<Dictionary<string, string>> { }
}
