/// <summary>
/// Session type picked before play. None, the default, is the single player game.
/// </summary>
public enum GameModeTypes
{
    None,
    FactionCoop,
    FactionVS,
}
