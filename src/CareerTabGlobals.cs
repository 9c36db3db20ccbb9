/// <summary>
/// String keys for skill slots; SkillTrayIndex stores the shorter text "TrayIndex".
/// </summary>
public static class CareerTabGlobals
{
    public const string SkillID = "SkillID";
    public const string SlotIndex = "SlotIndex";
    public const string SkillTrayIndex = "TrayIndex";
    public const string LineObj = "LineObj";
}
