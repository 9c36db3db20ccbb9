/*
 * Keeps an editable list of floats and a separate InitValue list that Reset restores. Both are
 * shown as text fields, and Convert imports them from comma-separated numbers. Changing Value
 * through its setter, Reset or Convert raises OnValueChanged. Text-field edits write into the
 * lists directly and raise nothing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Databox;

[Serializable]
[Databox.DataboxType(Name = "List<float>")]
public class FloatListType : DataboxType
{
    [SerializeField]
    private List<float> _lsfloat;
    [SerializeField]
    public List<float> InitValue;
    public List<float> Value
    {
        get
        {
            return _lsfloat;
        }
        set
        {
            if (value == _lsfloat)
                return;
            _lsfloat = value;
            if (OnValueChanged != null)
                OnValueChanged(this);
        }
    }

    public FloatListType()
    {
        _lsfloat = new List<float>();
        InitValue = new List<float>();
        // The setter sees the same list and returns, so no OnValueChanged is raised here.
        Value = _lsfloat;
    }

    /// <summary>
    /// The list is copied, and InitValue starts as a separate copy of the same list.
    /// </summary>
    public FloatListType(List<float> _ls)
    {
        _lsfloat = new List<float>(_ls);
        InitValue = new List<float>(_ls);
    }

    public override void DrawEditor()
    {
        using (new GUILayout.VerticalScope())
        {
            if (GUILayout.Button("add entry"))
                _lsfloat.Add(0);
            for (int i = 0; i < _lsfloat.Count; i++)
            {
                using (new GUILayout.HorizontalScope())
                {
                    // The text field is rebuilt from the stored number on every GUI pass, so only
                    // text that parses survives between passes.
                    string temp = GUILayout.TextField(_lsfloat[i].ToString());
                    float temp_val = 0;
                    // TryParse sets temp_val to 0 on failure. So clearing the field or typing
                    // letters turns the entry into 0 immediately.
                    float.TryParse(temp, out temp_val);
                    // Written straight into the list, which bypasses the Value setter and raises
                    // no OnValueChanged.
                    _lsfloat[i] = (temp_val);
                    if (GUILayout.Button("-", GUILayout.Width(20)))
                        _lsfloat.RemoveAt(i);
                }
            }
        }
    }

    public override void DrawInitValueEditor()
    {
        using (new GUILayout.VerticalScope())
        {
            GUI.color = Color.yellow;
            GUILayout.Label("Init Value:");
            GUI.color = Color.white;
            if (GUILayout.Button("add init entry"))
                InitValue.Add(0);
            for (int i = 0; i < InitValue.Count; i++)
            {
                using (new GUILayout.HorizontalScope())
                {
                    string temp = GUILayout.TextField(InitValue[i].ToString());
                    float temp_val = 0;
                    // The same rule as in DrawEditor applies: unparseable text becomes 0 in the
                    // init list.
                    float.TryParse(temp, out temp_val);
                    InitValue[i] = temp_val;
                    if (GUILayout.Button("-", GUILayout.Width(20)))
                        InitValue.RemoveAt(i);
                }
            }
        }
    }

    public override void Reset()
    {
        // Copying keeps InitValue independent of later edits to Value, and the new reference lets
        // the setter raise OnValueChanged.
        Value = new List<float>(InitValue);
    }

    public override void Convert(string _value)
    {
        // The split is on commas, so each piece must be a whole number string under the current
        // culture. For example, "3,4" gives [3, 4].
        string[] temp = _value.Split(char.Parse(","));
        List<float> parsed = new List<float>();
        for (int i = 0; i < temp.Length; i++)
        {
            // float.Parse throws on an empty or non-numeric piece, so a bad import leaves both
            // Value and InitValue as they were.
            parsed.Add(float.Parse(temp[i]));
        }
        Value = parsed;

        // Taken after Value is set, so the imported numbers become the reset point in a separate
        // list.
        InitValue = new List<float>(Value);
    }
}
