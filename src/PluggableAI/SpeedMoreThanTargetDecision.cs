/*
 * Decision that returns true only for an enemy-AI-controlled airship while a game manager exists
 * and the game is not in the conversation state.
 */
using UnityEngine;
namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/EnemyCombatAI/Decisions/SpeedMoreThanTargetDecision")]
    public class SpeedMoreThanTargetDecision : Decision
    {
        public override bool Decide(Airship airship)
        {
            // Any other control mode gives false.
            if (airship.controlMode != AirshipControlMode.EnemyAI) return false;
            if (GameManager.inst == null) return false;
            if (GameManager.inst.GetCurrentGameState() == GAME_STATE.Conversation)
            {
                return false;
            }
            return true;
        }
    }
}
