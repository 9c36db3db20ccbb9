/*
 * Lists speaker selectors grouped by side (player, Allie, enemy), each naming a specific role, a
 * random officer or an any-officer/VIP/non-VIP pick, plus a standalone VIP and OfficerID. Values
 * are implicit from zero, so inserting an entry renumbers later ones.
 */
namespace Narrative
{

    public enum WhoSpeakTypes
    {
        VIP,
        PlayerCaptain,
        PlayerNavigator,
        PlayerGunner,
        PlayerQuartermaster,
        PlayerEngineer,
        PlayerOfficerRandom,
        PlayerAnyOfficer,
        PlayerAnyVIP,
        PlayerAnyNonVIP,
        AllieOfficerRandom,
        AllieCaptain,
        AllieGunner,
        AllieQuartermaster,
        AllieEngineer,
        AllieNavigator,
        EnemyVIP,
        EnemyCaptain,
        EnemyNavigator,
        EnemyGunner,
        EnemyQuartermaster,
        EnemyEngineer,
        EnemyOfficerRandom,
        EnemyAnyOfficer,
        EnemyAnyVIP,
        EnemyAnyNonVIP,
        OfficerID,

    }
}
