/// <summary>
/// Part states from Perfect 0 to Destroyed 3, then Rebooting 4.
/// </summary>
public enum PartStates
{
    Perfect,
    Damaged,
    Critical,
    Destroyed,
    Rebooting
}
