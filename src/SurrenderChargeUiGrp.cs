/// <summary>
/// Surrender charge UI groups: PlayerCargo is 0, Loot is 1.
/// </summary>
public enum SurrenderChargeUiGrp
{
    PlayerCargo,
    Loot
}
