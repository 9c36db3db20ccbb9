/// <summary>
/// Tag for parts and projectiles: None is 0, Mana is 1.
/// </summary>
public enum PartAndProjectileTag
{
    None,
    Mana
}
