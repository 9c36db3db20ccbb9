/// <summary>
/// Folder prefixes of the assets under Resources.
/// </summary>
public static class BundlePath
{
    public const string Officers = "Officers/";
}
