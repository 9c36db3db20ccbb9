/// <summary>
/// String keys for press, release and cached mouse position input values.
/// </summary>
public static class InputSystemGlobals
{
    public const string IsPressed = "isPressed";
    public const string IsReleased = "isReleased";
    public const string OnClickMousePos = "cacheMousePos";
}
