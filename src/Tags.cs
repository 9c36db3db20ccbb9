/// <summary>
/// Unity tags the scripts set on objects.
/// </summary>
public static class Tags
{
    public const string WhiteFaction = "WhiteFaction";
}
