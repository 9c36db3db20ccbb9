/*
 * On activation, notifies the GameManager that intimidation is active, but only when one exists
 * and the game is in the GamePlay state.
 */
using UnityEngine;
using PluggableAI;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Talents/VIP/IntimidateAction")]
    public class IntimidateAction : BaseTalentAction
    {
        public override void OnActivate(Airship airship)
        {
            if (GameManager.inst != null && GameManager.inst.GetCurrentGameState() == GAME_STATE.GamePlay)
            {
                GameManager.inst.OnIntimidateActionActive();
            }
        }
    }
}
