/// <summary>
/// Active skill ids of the default AI skills, used as indexes into the active skill table.
/// </summary>
public enum SkillList
{
    StormRunner = 201,
    PartRepair = 241,
    RefillAmmo = 261
}
