/// <summary>
/// Maps each NotifyType member to its name through a switch on constant strings, so the listed
/// values skip the general enum formatting; any other value falls back to the enum's own ToString.
/// </summary>
internal static class FastEnumToStringExtensions
{
    internal static string ToStringFast(this GUINotificationManager.NotifyType value)
    {
        string result;
        switch (value)
        {
            case GUINotificationManager.NotifyType.Treasury:
                result = "Treasury";
                break;
            case GUINotificationManager.NotifyType.Inventory:
                result = "Inventory";
                break;
            case GUINotificationManager.NotifyType.Officer:
                result = "Officer";
                break;
            case GUINotificationManager.NotifyType.Location:
                result = "Location";
                break;
            case GUINotificationManager.NotifyType.Ship:
                result = "Ship";
                break;
            case GUINotificationManager.NotifyType.HowToPlay:
                result = "HowToPlay";
                break;
            // Reached for numeric values with no listed case; the result then matches plain
            // ToString, for example the digits of an undeclared value.
            default:
                result = value.ToString();
                break;
        }
        return result;
    }
}
