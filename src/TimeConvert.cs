using System.Globalization;

public static class TimeConvert
{
    /// <summary>
    /// Groups thousands with commas whatever the culture, e.g. 1234567 gives "1,234,567".
    /// </summary>
    public static string GetStringWithGroupComma(int value)
    {
        return value.ToString("#,0", CultureInfo.InvariantCulture);
    }
}
