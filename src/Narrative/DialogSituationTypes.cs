/*
 * Dialogue situation kinds, grouped by their source comments into scripted encounters, random
 * encounters, port dialogue, conditions, and others.
 */
namespace Narrative
{
    /// <summary>
    /// The scripted and random groups list the same six outcomes, so each random entry is its
    /// scripted twin plus 6; for example, RandomEncounterEnd is 7 and ScriptedEncounterEnd is 1.
    /// </summary>
    public enum DialogSituationTypes
    {
        //Scripted Encounter
        ScriptedEncounterStart,
        ScriptedEncounterEnd,
        ScriptedEncounterSpot,
        ScriptedEncounterRetreated,
        ScriptedEncounterDefeatSurrender,
        ScriptedEncounterVictorySurrender,

        //Random Encounter
        RandomEncounterStart,
        RandomEncounterEnd,
        RandomEncounterSpot,
        RandomEncounterRetreated,
        RandomEncounterDefeatSurrender,
        RandomEncounterVictorySurrender,

        //Port Dialog
        PortSpot,
        PortApproach,
        PortArrival,
        PortDeparture,
        Facilities,

        /// <summary>
        /// These four condition entries take values 17 to 20.
        /// </summary>
        HostileLoseCondition,
        HostileOpenFireCondition,
        HostileIntegrityCondition,
        PlayerIntegrityCondition,

        //Other
        Quest,
        Other,
        /// <summary>
        /// BattleStart is last at 23, so appending after it leaves every existing value unchanged.
        /// </summary>
        BattleStart

    }
}
