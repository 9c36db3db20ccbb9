/// <summary>
/// Two factions, with WhiteFaction as the zero default value.
/// </summary>
public enum Faction
{
    WhiteFaction,
    BlackFaction
}
