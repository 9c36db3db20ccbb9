/*
 * Surrenders the ship. Activation clears the captain, navigator and gunner flags and sets
 * IsSurrender; deactivation clears IsSurrender but leaves those officer flags unset.
 */
using UnityEngine;
using PluggableAI;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/Talents/VIP/ParlayAction")]
    public class ParlayAction : BaseTalentAction
    {
        public override void OnActivate(Airship airship)
        {
            airship.StateController.UnsetFlag(BattleOfficerActiveStates.Captain);
            airship.StateController.UnsetFlag(BattleOfficerActiveStates.Navigator);
            airship.StateController.UnsetFlag(BattleOfficerActiveStates.Gunner);
            airship.StateController.IsSurrender = true;
        }

        public override void OnDeactivate(Airship airship)
        {
            airship.StateController.IsSurrender = false;
        }
    }
}
