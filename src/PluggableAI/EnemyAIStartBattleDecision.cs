/*
 * True only for ships under EnemyAI control, and only when a GameManager exists and the game is
 * not in the Conversation state.
 */
using UnityEngine;
using PluggableAI;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Decisions/EnemyAIStartBattle")]
    public class EnemyAIStartBattleDecision : Decision
    {
        public override bool Decide(Airship airship)
        {
            return airship.controlMode == AirshipControlMode.EnemyAI &&
                    GameManager.inst != null &&
                    GameManager.inst.GetCurrentGameState() != GAME_STATE.Conversation;
        }
    }
}
