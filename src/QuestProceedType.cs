/// <summary>
/// Quest progress steps: Transit 0, Accept 1, Complete 2.
/// </summary>
public enum QuestProceedType
{
    Transit,
    Accept,
    Complete
}
