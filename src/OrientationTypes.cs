/// <summary>
/// Orientations Bow 0, Starboard 1, Stern 2, Port 3; Bow is the default.
/// </summary>
public enum OrientationTypes
{
    Bow,
    Starboard,
    Stern,
    Port,
}
