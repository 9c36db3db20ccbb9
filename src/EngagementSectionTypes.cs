/// <summary>
/// Two section roles, Offensive as the default 0 and Defensive as 1.
/// </summary>
public enum EngagementSectionTypes
{
    Offensive,
    Defensive
}
