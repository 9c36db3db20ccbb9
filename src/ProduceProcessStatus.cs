/// <summary>
/// Production process states, InProgress 0 through Finished 4.
/// </summary>
public enum ProduceProcessStatus
{
    InProgress,
    Waiting,
    OnHold,
    NotSufficientMat,
    Finished
}
