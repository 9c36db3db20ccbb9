/// <summary>
/// Twenty-seven skill tags, Offense 0 to Observe 26; Default is 22, not the zero value.
/// </summary>
public enum SkillTags
{
    Offense,
    Defense,
    Recovery,
    Suicide,
    Retreat,
    Shield,
    Weapon,
    Generation,
    Engine,
    Repair,
    Storage,
    Avoidance,
    Positioning,
    Sniping,
    Diving,
    Skimming,
    Balanced,
    Conserve,
    Debug,
    Disable,
    Recharge,
    Resupply,
    Default,
    Command,
    Surrender,
    Approach,
    Observe
}
