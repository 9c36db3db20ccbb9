///<summary>
/// <para>Describes the enemy characteristic if the targeting system is being employed.</para>
/// <para>Default is None.</para><para>Helps to steer long-term goals.</para>
/// </summary>
public enum TargetPriority
{
    /// <summary>
    /// None is the default, as the summary above states.
    /// </summary>
    None,
    Center,
    Closest
}
