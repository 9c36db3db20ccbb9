/// <summary>
/// Firepower level of a ship section; a section potency above Neutral means it has working guns.
/// </summary>
public enum OrientationPotencyLevel
{
    Neutral
}
