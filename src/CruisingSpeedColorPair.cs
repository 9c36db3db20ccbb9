/*
 * Serializable pair of colours tagged by a test mode name, so Unity can serialize it inside other
 * objects.
 */
using UnityEngine;

[System.Serializable]
public struct CruisingSpeedColorPair
{
    public string TestModeName;
    public Color BaseColor;
    public Color TopColor;
}
