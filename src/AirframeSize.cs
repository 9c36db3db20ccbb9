/// <summary>
/// Four size steps with ordinals from S = 0 through XL = 3, so ordering comparisons follow that
/// sequence.
/// </summary>
public enum AirframeSize
{
    S,
    M,
    L,
    XL,
}
