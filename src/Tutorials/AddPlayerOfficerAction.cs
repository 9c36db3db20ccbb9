/*
 * Tutorial step that gives the combat tutorial's player an officer of the configured id and level
 * on activation, and on deactivation re-initialises the officer skill buttons of the persistent
 * panel.
 */
using UnityEngine;

namespace Tutorials
{
    [CreateAssetMenu(menuName = "Tutorials/Actions/Combat/AddPlayerOfficerAction")]
    public class AddPlayerOfficerAction : TutorialAction
    {
        [SerializeField]
        private int officerID;
        [SerializeField]
        private int level;
        
        public override void OnActivate(AbstractGameModeController controller)
        {
            if (controller is TutorialCombatController combatController)
            {
                combatController.AddPlayerOfficer(officerID, level);
            }
        }

        public override void UpdateAction(AbstractGameModeController controller)
        {
            //Empty
        }

        public override void OnDeactivate(AbstractGameModeController controller)
        {
            // Runs whatever the controller type, unlike the officer grant, which needs a
            // TutorialCombatController.
            PersistencePanel.Inst.OfficerTabsPanel.InitSkillButtons(true, false);
        }
    }
}
