/// <summary>
/// Lists 43 achievement identifiers as string constants whose values repeat their names exactly,
/// such as ACH_WHOOPS holding "ACH_WHOOPS"; the class holds no state and does nothing itself. As
/// const fields, the literals are copied into each caller at compile time, so a changed value only
/// reaches code in another assembly after that assembly is rebuilt.
/// </summary>
public static class CustomAchievementAPI
{
    public const string ACH_NOW_YOU_KNEW = "ACH_NOW_YOU_KNEW";
    public const string ACH_WISE_DECISION = "ACH_WISE_DECISION";
    public const string ACH_FLIGHT_CHECK = "ACH_FLIGHT_CHECK";
    public const string ACH_SHIPPING_SHIPS = "ACH_SHIPPING_SHIPS";
    public const string ACH_IT_S_COMMANDEERING = "ACH_IT_S_COMMANDEERING";
    public const string ACH_OUR_TINY_LITTLE = "ACH_OUR_TINY_LITTLE";
    public const string ACH_THE_MOTHER_OCEAN = "ACH_THE_MOTHER_OCEAN";
    public const string ACH_WHOOPS = "ACH_WHOOPS";
    public const string ACH_TUCK_THE_TAIL = "ACH_TUCK_THE_TAIL";
    public const string ACH_SMALL_BUSINESS = "ACH_SMALL_BUSINESS";
    public const string ACH_HOME_MADE = "ACH_HOME_MADE";
    public const string ACH_WE_NEED_SPACE = "ACH_WE_NEED_SPACE";
    /// <summary>
    /// The 26 ACH_GOOD_ entries run from here to ACH_GOOD_ARTIST; default string equality is
    /// ordinal and case-sensitive, so any lookup by text must match each value character for
    /// character.
    /// </summary>
    public const string ACH_GOOD_QUARRYMAN = "ACH_GOOD_QUARRYMAN";
    public const string ACH_GOOD_MINER = "ACH_GOOD_MINER";
    public const string ACH_GOOD_FORESTER = "ACH_GOOD_FORESTER";
    public const string ACH_GOOD_CAMPER = "ACH_GOOD_CAMPER";
    public const string ACH_GOOD_PASTURE = "ACH_GOOD_PASTURE";
    public const string ACH_GOOD_FISHERMAN = "ACH_GOOD_FISHERMAN";
    public const string ACH_GOOD_FARMER = "ACH_GOOD_FARMER";
    public const string ACH_GOOD_MASON = "ACH_GOOD_MASON";
    public const string ACH_GOOD_FOUNDER = "ACH_GOOD_FOUNDER";
    public const string ACH_GOOD_CARPENTER = "ACH_GOOD_CARPENTER";
    public const string ACH_GOOD_SMITH = "ACH_GOOD_SMITH";
    public const string ACH_GOOD_BUTCHER = "ACH_GOOD_BUTCHER";
    public const string ACH_GOOD_GROWER = "ACH_GOOD_GROWER";
    public const string ACH_GOOD_LEATHERMAN = "ACH_GOOD_LEATHERMAN";
    public const string ACH_GOOD_GRINDER = "ACH_GOOD_GRINDER";
    public const string ACH_GOOD_SMELTHER = "ACH_GOOD_SMELTHER";
    public const string ACH_GOOD_ENCHANTER = "ACH_GOOD_ENCHANTER";
    public const string ACH_GOOD_ENGINEER = "ACH_GOOD_ENGINEER";
    public const string ACH_GOOD_ALCHEMIST = "ACH_GOOD_ALCHEMIST";
    public const string ACH_GOOD_JEWELER = "ACH_GOOD_JEWELER";
    public const string ACH_GOOD_FABRICATOR = "ACH_GOOD_FABRICATOR";
    public const string ACH_GOOD_COOK = "ACH_GOOD_COOK";
    public const string ACH_GOOD_INDUSTRIALIST = "ACH_GOOD_INDUSTRIALIST";
    public const string ACH_GOOD_DRAUGHTMAN = "ACH_GOOD_DRAUGHTMAN";
    public const string ACH_GOOD_RETIALER = "ACH_GOOD_RETIALER";
    public const string ACH_GOOD_ARTIST = "ACH_GOOD_ARTIST";
    /// <summary>
    /// The last five identifiers sit outside the ACH_GOOD_ group and, like the rest, keep the value
    /// equal to the field name, so nameof on a field yields the same text as its value.
    /// </summary>
    public const string ACH_IN_HIS_MAJESTY_SERVICE = "ACH_IN_HIS_MAJESTY_SERVICE";
    public const string ACH_FOR_THE_REPUBLIC = "ACH_FOR_THE_REPUBLIC";
    public const string ACH_UNITED_WE_STAND = "ACH_UNITED_WE_STAND";
    public const string ACH_MAKING_IT_BIG = "ACH_MAKING_IT_BIG";
    public const string ACH_THAT_IS_SOME_FLEET = "ACH_THAT_IS_SOME_FLEET";
}
