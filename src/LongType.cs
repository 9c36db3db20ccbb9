/*
 * Holds a 64-bit integer and an InitValue that Reset copies back into Value. Both are shown as
 * text fields. Convert imports both from text, and Equal reports a difference as text.
 */
using UnityEngine;
using System;
using Databox;

[Serializable]
[Databox.DataboxType(Name = "Long")]
public class LongType : DataboxType
{
    [SerializeField]
    private long _long;
    [SerializeField]
    public long InitValue;
    public long Value
    {
        get
        {
            return _long;
        }
        set
        {
            if (value == _long)
                return;
            _long = value;
            if (OnValueChanged != null)
                OnValueChanged(this);
        }
    }

    public LongType()
    {
        // _long is left at its default of 0, so a new instance starts with Value and InitValue
        // both 0.
        InitValue = 0;
    }

    public LongType(long _l)
    {
        // InitValue is not set here and stays 0, so Reset on such an instance sets Value to 0.
        _long = _l;
    }

    public override void DrawEditor()
    {
        // Empty or non-numeric text, such as a field cleared while typing, keeps the current value.
        long _parsed;
        // The parsed number goes straight into _long, skipping the Value setter, so typing raises
        // no OnValueChanged.
        if (long.TryParse(GUILayout.TextField(_long.ToString()), out _parsed))
            _long = _parsed;
    }

    public override void DrawInitValueEditor()
    {
        GUI.color = Color.yellow;
        GUILayout.Label("Init Value:");
        GUI.color = Color.white;
        long _parsedInit;
        if (long.TryParse(GUILayout.TextField(InitValue.ToString()), out _parsedInit))
            InitValue = _parsedInit;
    }

    public override void Reset()
    {
        // Goes through the setter, so OnValueChanged fires only when InitValue differs from the
        // current value.
        Value = InitValue;
    }

    public override string Equal(DataboxType _changedValue)
    {
        // The argument must be a LongType; any other type makes cv null. For example, 5 against 7
        // returns "5 : 7", and equal values return an empty string.
        LongType cv = (_changedValue as LongType);
        if (Value != cv.Value)
            return Value.ToString() + " : " + cv.Value.ToString();
        return "";
    }

    public override void Convert(string _value)
    {
        // long.Parse throws on empty or non-numeric text, leaving both values unchanged.
        Value = long.Parse(_value);
        // Set after Value, so the imported number is also the reset point.
        InitValue = Value;
    }
}
