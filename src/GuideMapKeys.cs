/// <summary>
/// String keys for guide map location, icon, world coordinate and radius data.
/// </summary>
public static class GuideMapKeys
{
    public const string GuideLocation = "GuideLocation";
    public const string GuideLocationID = "GuideLocationID";
    public const string GuideMapIconID = "GuideMapIconID";
    public const string GuideMapWorldCoord = "GuideMapWorldCoord";
    public const string GuideMapRadius = "GuideMapRadius";
    /// <summary>
    /// The stored text is "OfficerVisualID", shorter than the field name.
    /// </summary>
    public const string OfficerQuestIconVisualID = "OfficerVisualID";
}
