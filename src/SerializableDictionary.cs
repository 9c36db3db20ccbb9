using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Serialization;

#if UNITY_5_3_OR_NEWER
using UnityEngine.SceneManagement;
#endif

public abstract class SerializableDictionaryBase<TKey, TValue, TValueStorage> : Dictionary<TKey, TValue>, ISerializationCallbackReceiver
{
    [SerializeField] private TKey[] m_keys;
    [SerializeField] private TValueStorage[] m_values;

    abstract protected void SetValue(TValueStorage[] storage, int i, TValue value);
    abstract protected TValue GetValue(TValueStorage[] storage, int i);

    public SerializableDictionaryBase() { }
    public SerializableDictionaryBase(IDictionary<TKey, TValue> dict) : base(dict.Count)
    {
        foreach (var kvp in dict) this[kvp.Key] = kvp.Value;
    }

    protected SerializableDictionaryBase(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    public void CopyFrom(IDictionary<TKey, TValue> dict)
    {
        this.Clear();
        foreach (var kvp in dict) this[kvp.Key] = kvp.Value;
    }

    public void OnAfterDeserialize()
    {
        if (m_keys != null && m_values != null && m_keys.Length == m_values.Length)
        {
            this.Clear();
            var n = m_keys.Length;
            for (int i = 0; i < n; ++i)
                 this[m_keys[i]] = GetValue(m_values, i);

            m_keys = null;
            m_values = null;
        }
    }

    public void OnBeforeSerialize()
    {
        int n = this.Count;
        m_keys = new TKey[n];
        m_values = new TValueStorage[n];

        int i = 0;
        using (var e = this.GetEnumerator())
        {
            while(e.MoveNext())
            {
                var kvp = e.Current;
                m_keys[i]   = kvp.Key;
                SetValue( m_values, i, kvp.Value);
                i++;
            }
        }
    }
}

public class SerializableDictionary<TKey, TValue> : SerializableDictionaryBase<TKey, TValue, TValue>
{
    protected override void SetValue(TValue[] storage, int i, TValue value) { storage[i] = value; }
    protected override TValue GetValue(TValue[] storage, int i) { return storage[i]; }
}

public static class SerializableDictionary
{
    public class Storage<T>
    {
        public T data;
    }
}
