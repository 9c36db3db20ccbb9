/*
 * Protected toggles shared by observe talents: one pair shows or hides enemy fleet firing arcs,
 * the other turns interaction with enemy ship info in the battle UI on or off.
 */
namespace PluggableAI
{
    public class BaseObserveAction : BaseTalentAction
    {
        protected void EnableObserveEnemyArcs()
        {
            FiringArcManager.inst.ShowEnemyFleetFiringArc();
        }

        protected void EnableObserveEnemyParts()
        {
            GameManager.inst.BattleUi.EnableEnemyShipsInfoInteractable(true);
        }

        protected void DisableObserveEnemyArcs()
        {
            FiringArcManager.inst.DisableEnemyFleetFiringArc();
        }

        protected void DisableObserveEnemyParts()
        {
            GameManager.inst.BattleUi.EnableEnemyShipsInfoInteractable(false);
        }
    }
}
