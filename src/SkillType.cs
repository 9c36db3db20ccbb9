/// <summary>
/// Skill categories, VIP 0 through Logistic 6.
/// </summary>
public enum SkillType
{
    VIP, VIP2, Captain, Tactic, Gunnery, Engineer, Logistic
}
