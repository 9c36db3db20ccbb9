/*
 * Resets a ship to default behaviour by control mode. Player ships hand control back to the
 * input's default action. Enemy and escort AI ships switch to a new state named EnemySkillsStates
 * and activate the part repair, ammo refill and storm runner skills. Other control modes are left
 * untouched.
 */
using UnityEngine;
using PluggableAI;

namespace PluggableAI
{
    [CreateAssetMenu (menuName = "PluggableAI/Actions/SetDefaultSkillAction")]
    public class SetDefaultSkillAction : BaseTalentAction
    {
        public override void Act(Airship airship)
        {
            switch (airship.controlMode)
            {
                case AirshipControlMode.Player:
                    PlayerManager.Inst.Input.SetDefaultAction();
                    break;
                case AirshipControlMode.EnemyAI:
                case AirshipControlMode.PlayerEscortAI:
                    State state = new State();
                    state.name = "EnemySkillsStates";
                    airship.StateController.SetCurrentState(state);
                    airship.OfficerSkillSystem.ActivateSkill(OfficerSkillManager.Inst.GetActiveSkill((int)SkillList.PartRepair));
                    airship.OfficerSkillSystem.ActivateSkill(OfficerSkillManager.Inst.GetActiveSkill((int)SkillList.RefillAmmo));
                    airship.OfficerSkillSystem.ActivateSkill(OfficerSkillManager.Inst.GetActiveSkill((int)SkillList.StormRunner));
                    break;
            }
        }
    }
}
