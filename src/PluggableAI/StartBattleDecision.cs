/*
 * Ignores control mode and is true whenever a GameManager exists and the game is outside the
 * Conversation state.
 */
using UnityEngine;
using PluggableAI;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Decisions/StartBattle")]
    public class StartBattleDecision : Decision
    {
        public override bool Decide(Airship airship)
        {
    		return GameManager.inst != null &&  
                    GameManager.inst.GetCurrentGameState() != GAME_STATE.Conversation;
        }
    }
}
