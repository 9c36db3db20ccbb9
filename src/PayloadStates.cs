/// <summary>
/// Payload states: Sufficient is 0 and the default, Insufficient is 1.
/// </summary>
public enum PayloadStates
{
    Sufficient,
    Insufficient
}
