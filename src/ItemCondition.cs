/// <summary>
/// Item conditions, Pristine 0 through Broken 6, then Initial 7.
/// </summary>
public enum ItemCondition
{
    Pristine,
    Excellent,
    New,
    Regula,
    Used,
    Worn,
    Broken,
    Initial
}
