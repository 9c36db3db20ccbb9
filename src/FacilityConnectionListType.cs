/*
 * Keeps a list of Facilities.FacilityConnectionTypes values and an InitValue list that Reset
 * copies back into Value. Convert parses both from comma-separated names. Setting Value to a
 * different list raises OnValueChanged. Neither list has editing controls in the Databox window,
 * because both draw methods open empty groups.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Databox;

[Serializable]
[Databox.DataboxType(Name = "List<FacilityConnectionTypes>")]
public class FacilityConnectionListType : DataboxType
{
    [SerializeField]
    private List<Facilities.FacilityConnectionTypes> _lsFacilityConnection;
    [SerializeField]
    public List<Facilities.FacilityConnectionTypes> InitValue;

    public List<Facilities.FacilityConnectionTypes> Value
    {
        get
        {
            return _lsFacilityConnection;
        }
        set
        {
            if (value == _lsFacilityConnection)
                return;
            _lsFacilityConnection = value;
            if (OnValueChanged != null)
                OnValueChanged(this);
        }
    }

    public FacilityConnectionListType()
    {
        _lsFacilityConnection = new List<Facilities.FacilityConnectionTypes>();
        InitValue = new List<Facilities.FacilityConnectionTypes>();
        // The same reference is passed back, so the setter returns early and no OnValueChanged
        // fires during construction.
        Value = _lsFacilityConnection;
    }

    /// <summary>
    /// The list is copied so the caller's list stays separate. InitValue gets its own copy.
    /// </summary>
    public FacilityConnectionListType(List<Facilities.FacilityConnectionTypes> _ls)
    {
        _lsFacilityConnection = new List<Facilities.FacilityConnectionTypes>(_ls);
        InitValue = new List<Facilities.FacilityConnectionTypes>(_ls);
    }

    public override void DrawEditor()
    {
        using (new GUILayout.VerticalScope())
        {
        }
    }

    public override void DrawInitValueEditor()
    {
        using (new GUILayout.VerticalScope())
        {
        }
    }

    public override void Reset()
    {
        // A fresh copy keeps InitValue unaffected by later edits to Value. The new reference also
        // makes the setter raise OnValueChanged.
        Value = new List<Facilities.FacilityConnectionTypes>(InitValue);
    }

    public override void Convert(string _value)
    {
        string[] temp = _value.Split(char.Parse(","));
        List<Facilities.FacilityConnectionTypes> parsed = new List<Facilities.FacilityConnectionTypes>();
        for (int i = 0; i < temp.Length; i++)
        {
            Facilities.FacilityConnectionTypes _type;
            // Unknown or empty pieces are not skipped, unlike in LocationPointEnumListType. Each
            // one adds the enum default, so "A,,B" always yields three entries.
            Enum.TryParse(temp[i], out _type);
            parsed.Add(_type);
        }
        // The list is built completely before it is assigned, so listeners of OnValueChanged see
        // the whole imported list in one event.
        Value = parsed;

        // The copy after the assignment makes the imported values the reset point without sharing
        // the list object.
        InitValue = new List<Facilities.FacilityConnectionTypes>(Value);
    }
}
