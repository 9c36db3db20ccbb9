/// <summary>
/// Six game phases; None is last at 5, so a defaulted field holds Initialize rather than None.
/// </summary>
public enum GAME_STATE
{
    Initialize,
    Conversation,
    GamePlay,
    GameResult,
    TryLoadOut,
    None
}
