/*
 * Stores a Unity Color as four public floats that serializers can handle, converting through
 * GetColor and SetColor; the parameterless constructor yields opaque white.
 */
using System;
using UnityEngine;

[Serializable]
public class SerializableColor
{
    public float _r;
    public float _g;
    public float _b;
    public float _a;

    public Color GetColor()
    {
        return new Color(this._r, this._g, this._b, this._a);
    }
    public void SetColor(Color color)
    {
        this._r = color.r;
        this._g = color.g;
        this._b = color.b;
        this._a = color.a;
    }
    public SerializableColor()
    {
        this._r = this._g = this._b = this._a = 1.0f;
    }
    public SerializableColor(Color color) : this(color.r, color.g, color.b, color.a)
    {
    }
    /// <summary>
    /// Alpha defaults to 0 here, so new SerializableColor(r, g, b) is fully transparent, unlike the
    /// parameterless constructor.
    /// </summary>
    public SerializableColor(float r, float g, float b, float a = 0.0f)
    {
        this._r = r;
        this._g = g;
        this._b = b;
        this._a = a;
    }

    public override string ToString()
    {
        return string.Format("RGBA({0}, {1}, {2}, {3})", this._r.ToString(), this._g, this._b, this._a);
    }
}
