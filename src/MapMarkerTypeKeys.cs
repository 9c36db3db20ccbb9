/// <summary>
/// Constant string keys for map and minimap marker types, collected in one static class.
/// </summary>
public static class MapMarkerTypeKeys
{
    /// <summary>
    /// In the names, an underscore stands where the value holds a decimal point, so 0_5km holds
    /// "0.5km".
    /// </summary>
    public const string MiniMapPlayerRange0_5km = "MinimapPlayerRange0.5km";
    public const string MinimapPlayerRange1km = "MinimapPlayerRange1km";
    public const string MinimapPlayerRange2_5km = "MinimapPlayerRange2.5km";
    public const string MinimapPlayerRangeText0_5km = "MinimapPlayerRangeText0.5km";
    public const string MinimapPlayerRangeText1km = "MinimapPlayerRangeText1km";
    public const string MinimapPlayerRangeText2_5km = "MinimapPlayerRangeText2.5km";
    public const string MinimapFacingCamera = "MinimapFacingCamera";
    public const string ShipIndicator = "ShipIndicator";
    public const string PreviewLine = "PreviewLine";
    public const string Pin = "Pin";
    public const string TravelLine = "TravelLine";
    public const string LocationButton_Port = "LocationButton_Port";
    public const string LocationButton_Battle = "LocationButton_Battle";
    /// <summary>
    /// This constant's value is "QuestGuide", not the field name.
    /// </summary>
    public const string LocationButton_Quest = "QuestGuide";
}
