/// <summary>
/// Eleven guide map icon kinds, None at 0 and GAQ at 10.
/// </summary>
public enum GuideMapIconType
{
    None,
    MSQ,
    AQ,
    OQ,
    SQ,
    SAQ,
    HTQP,
    HTQ,
    LOQ,
    GQ,
    GAQ,
}
