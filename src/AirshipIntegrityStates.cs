/// <summary>
/// Three small enums for ship integrity and battle outcomes; each starts at 0, so the default
/// values are Perfect, Normal and Victory.
/// </summary>
public enum AirshipIntegrityStates
{
    Perfect,
    Damaged,
    Critical
}
public enum BattleResultShipState
{
    Normal,
    Captured,
    Capsized,
    Surrendered,
    Escaped
}
public enum BattleResultState
{
    Victory,
    PlayerEscape,
    PlayerSurrender,
    EnemyEscape
}
