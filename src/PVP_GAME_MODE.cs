/// <summary>
/// PvP game modes: DeathMatch 0, Classic 1, FlagBattle 2.
/// </summary>
public enum PVP_GAME_MODE
{

	DeathMatch,
	Classic,
	FlagBattle
}
