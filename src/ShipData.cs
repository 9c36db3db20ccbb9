/*
 * Describes one ship design as a serializable Databox value: origin and frame ids, a name, two
 * colors, a cost and an obsolete flag. It can be copied field by field, written out as JSON, and
 * shown as read-only labels in the Databox editor. Ships can be ordered by the airframe class of
 * their frame.
 */
using Databox;
using JsonFx.Json;
using System;
using UnityEngine;
using UnityEngine.Localization;

[Serializable]
[DataboxType(Name = "Ship Data")]
public class ShipData : DataboxType
{
    [SerializeField] public string OriginId ;
    [SerializeField] public int FrameId;
    [SerializeField] public string ShipName;
    [SerializeField] public Color ShipColor1;
    [SerializeField] public Color ShipColor2;
    [SerializeField] public int ShipCost;
    [SerializeField] public bool isObsolete;
    public ShipData() { }

    /// <summary>
    /// Copies every field from the source. Color is a struct and strings are immutable, so the copy
    /// shares nothing that can change.
    /// </summary>
    public ShipData(ShipData data)
    {
        OriginId = data.OriginId;
        FrameId = data.FrameId;
        ShipName = data.ShipName;
        ShipColor1 = data.ShipColor1;
        ShipColor2 = data.ShipColor2;
        ShipCost = data.ShipCost;
        isObsolete = data.isObsolete;
    }

    public override string ToString() => JsonWriter.Serialize(this);

    /// <summary>
    /// Each color prints as RGBA of its float components, e.g. RGBA(1, 0.5, 0, 1).
    /// </summary>
    public override void DrawEditor(DataboxObject _databox)
    {
        using (new GUILayout.VerticalScope())
        {
            GUILayout.Label($"OriginId : {OriginId}");
            GUILayout.Label($"FrameId : {FrameId}");
            GUILayout.Label($"ShipName : {ShipName}");
            GUILayout.Label($"ShipColor1 : {$"RGBA({ShipColor1.r.ToString()}, {ShipColor1.g.ToString()}, {ShipColor1.b.ToString()}, {ShipColor1.a.ToString()})"}");
            GUILayout.Label($"ShipColor2 : {$"RGBA({ShipColor2.r.ToString()}, {ShipColor2.g.ToString()}, {ShipColor2.b.ToString()}, {ShipColor2.a.ToString()})"}");
            GUILayout.Label($"ShipCost : {ShipCost}");
            GUILayout.Label($"isObsolete : {isObsolete}");
        }
    }

    public string GetShipName()
    {
        return ShipName;
    }

    /// <summary>
    /// Looks up each ship's frame class through AirframesManager by FrameId and compares the two,
    /// which gives a comparer for sorting ships by class.
    /// </summary>
    public static int CompareClass(ShipData shipData1, ShipData shipData2)
    {
        var airframe1 = AirframesManager.Inst.GetAirframeclassByID(shipData1.FrameId);
        var airframe2 = AirframesManager.Inst.GetAirframeclassByID(shipData2.FrameId);
        return CompareClass(airframe1, airframe2);
    }

    /// <summary>
    /// Returns -1, 0 or 1 from the class values' own == and &lt; operators. For example, a smaller
    /// first class gives -1, so it sorts earlier.
    /// </summary>
    public static int CompareClass(AirframeClass className1, AirframeClass className2)
    {
        if (className1 == className2)
            return 0;
        else if (className1 < className2)
            return -1;
        else
            return 1;
    }
}
