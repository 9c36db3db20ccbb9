/// <summary>
/// Regions AK 1, NVR 2, TC 3; an unset value is 0, which matches no member.
/// </summary>
public enum WorldRegion
{
    AK = 1, NVR, TC
}
