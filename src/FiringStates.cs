/// <summary>
/// Three weapon states, Idle being the zero default.
/// </summary>
public enum FiringStates
{
    Idle,
    Firing,
    Reloading
}
