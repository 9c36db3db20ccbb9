using UnityEngine;

namespace PluggableAI
{
    /// <summary>
    /// Gives up all officer control; flags are not restored on deactivate.
    /// </summary>
    [CreateAssetMenu(menuName = "PluggableAI/Talents/Captain/SurrenderAction")]
    public class SurrenderAction : BaseTalentAction
    {
        public override void OnActivate(Airship airship)
        {
            // don't need to care all other talent status
            // because when ship surrender
            // it cannot do stuff anymore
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
