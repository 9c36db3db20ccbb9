/// <summary>
/// Level conditions: EXPPoint 0, Quest 1, VictoryPoint 2.
/// </summary>
public enum NextLevelConditions
{
    EXPPoint, Quest, VictoryPoint
}
