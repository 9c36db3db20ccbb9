/// <summary>
/// Officer roles, VIP 0 through NPC 6; VIP is the default.
/// </summary>
public enum OfficerTypes
{
    VIP,
    Captain,
    Gunner,
    Navigator,
    Engineer,
    Quartermaster,
    NPC
}
