/*
 * Two UI groups, PlayerShip (0) and EnemyShip (1).
 */
namespace SpoilOfWar
{
    public enum SpoilOfWarUiGrp
    {
        PlayerShip,
        EnemyShip
    }
}
