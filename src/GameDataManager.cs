/// <summary>
/// Plain lazy singleton holding the session type picked before play.
/// </summary>
public class GameDataManager
{
    private static GameDataManager instance;

    public static GameDataManager Inst
    {
        get
        {
            if (instance == null)
            {
                instance = new GameDataManager();
            }
            return instance;
        }
    }

    public GameModeTypes SelectedGameMode { get; set; }
}
