/// <summary>
/// Slot toggle states; four BattleResult entries follow Normal through Undo.
/// </summary>
public enum ShipSlotToggleState
{
    Normal,
    ViewOnly,
    CurrentInUse,
    Empty,
    Undo,
    BattleResult_Capsized,
    BattleResult_Captured,
    BattleResult_Surrendered,
    BattleResult_Escaped
}
