/// <summary>
/// UI transition states: None 0, In 1, Out 2.
/// </summary>
public enum UiTransitionState
{
    None, In, Out
}
