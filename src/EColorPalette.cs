/// <summary>
/// Twenty-one palette entries with lowercase names; ToString returns the name as written, so
/// skyblue yields "skyblue".
/// </summary>
public enum EColorPalette
{
    gold,
    lawngreen,
    tomato,
    grey,
    skyblue,
    violet,
    indianred,
    cornflowerblue,
    mediumpurple,
    mediumseagreen,
    darkorange,
    red_wip,
    rarity_common,
    rarity_uncommon,
    rarity_outstanding,
    rarity_rare,
    rarity_legendary,
    white,
    darkgrey,
    medalliongold,
    strgrid
}
