/*
 * Keeps an editable list of booleans plus a second list, InitValue, that Reset copies back into
 * Value. Convert imports both from comma-separated text. The editor draws toggles for each list.
 * Changes made through the Value setter, Reset or Convert raise OnValueChanged. Toggle edits in
 * the editor change the lists in place and raise nothing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Databox;

[Serializable]
[Databox.DataboxType(Name = "List<bool>")]
public class BoolListType : DataboxType
{
    [SerializeField]
    private List<bool> _lsbool;
    /// <summary>
    /// Reset restores from this list. The constructors and Convert always give it its own list
    /// object, separate from Value's.
    /// </summary>
    [SerializeField]
    public List<bool> InitValue;
    public List<bool> Value
    {
        get
        {
            return _lsbool;
        }
        set
        {
            if (value == _lsbool)
                return;
            _lsbool = value;
            if (OnValueChanged != null)
                OnValueChanged(this);
        }
    }

    public BoolListType()
    {
        _lsbool = new List<bool>();
        InitValue = new List<bool>();
        // The setter sees the same reference and returns early, so construction raises no
        // OnValueChanged.
        Value = _lsbool;
    }

    /// <summary>
    /// The list is copied so later edits to the caller's list do not leak in. InitValue starts as
    /// a separate copy of the same list.
    /// </summary>
    public BoolListType(List<bool> _ls)
    {
        _lsbool = new List<bool>(_ls);
        InitValue = new List<bool>(_ls);
    }

    public override void DrawEditor()
    {
        using (new GUILayout.VerticalScope())
        {
            if (GUILayout.Button("add entry"))
                _lsbool.Add(false);
            for (int i = 0; i < _lsbool.Count; i++)
            {
                using (new GUILayout.HorizontalScope())
                {
                    // Writing into _lsbool directly skips the Value setter, so editor toggles
                    // never raise OnValueChanged.
                    _lsbool[i] = GUILayout.Toggle(_lsbool[i], "");
                    if (GUILayout.Button("-", GUILayout.Width(20)))
                        _lsbool.RemoveAt(i);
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
                InitValue.Add(false);
            for (int i = 0; i < InitValue.Count; i++)
            {
                using (new GUILayout.HorizontalScope())
                {
                    InitValue[i] = GUILayout.Toggle(InitValue[i], "");
                    if (GUILayout.Button("-", GUILayout.Width(20)))
                        InitValue.RemoveAt(i);
                }
            }
        }
    }

    public override void Reset()
    {
        // A copy is needed. Assigning InitValue itself would make later edits to Value change the
        // init list as well. The new reference also passes the setter's check and raises
        // OnValueChanged.
        Value = new List<bool>(InitValue);
    }

    public override void Convert(string _value)
    {
        // Each comma-separated piece is parsed. For example, "True,false" gives [true, false]. Any
        // piece that is not a boolean, including empty input, makes bool.Parse throw before Value
        // or InitValue is touched.
        string[] temp = _value.Split(char.Parse(","));
        List<bool> parsed = new List<bool>();
        for (int i = 0; i < temp.Length; i++)
        {
            string temp_lower = temp[i].ToLower();
            parsed.Add(bool.Parse(temp_lower));
        }
        // The finished list is assigned once, so OnValueChanged fires a single time. InitValue
        // then takes its own copy, so the imported values become the reset point.
        Value = parsed;

        InitValue = new List<bool>(Value);
    }
}
