/// <summary>
/// Three enums for encounter setup; EncounterConditions has only None.
/// </summary>
public enum EncounterConditions
{
    None
}
public enum EncounterObjectives
{
    Elimination,
    Escape,
    Victory
}
public enum EncounterOptions
{
    None,
    Battle
}
