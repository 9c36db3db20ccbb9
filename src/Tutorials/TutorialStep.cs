/*
 * Describes one tutorial step: its header text, its actions, the input actions to whitelist, and
 * optional UI actions that run alongside it. DoActivate opens an optional how-to-play page, shows
 * the header and each action's localized text, and activates the actions. UpdateStep updates the
 * actions each frame and reports which have passed, and DoDeactivate undoes the activation.
 * CheckTransitions tells the lesson whether it may move on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Tutorials
{
    [CreateAssetMenu(menuName = "Tutorials/Step")]
    public class TutorialStep : ScriptableObject
    {
        public string headerText;
        public List<TutorialAction> actionList;
        /// <summary>
        /// Enabled by TutorialLesson.ProcessKeyWhitelist just after it disables all mappings.
        /// </summary>
        public List<InputActionReference> whiteListAction;
        /// <summary>
        /// Enabled only while the first of exactly two actions is passed, and disabled otherwise
        /// and on deactivation.
        /// </summary>
        public List<InputActionReference> chainWhiteListAction;
        public TutorialAction whiteListUI;
        public TutorialAction chainWhiteListUI;

        public TransitionTypes transitionType;
        public bool isStepDelay;

        /// <summary>
        /// Page index for the how-to-play panel; any negative value, such as the default, skips
        /// opening it.
        /// </summary>
        public int howToPlayPage = -1;

        public enum TransitionTypes
        {
            None,
            AllActionsPassed
        }

        public void UpdateStep(AbstractGameModeController controller)
        {
            DoActions(controller);
        }

        private void DoActions(AbstractGameModeController controller)
        {
            BaseTutorialController tutorialController = controller as BaseTutorialController;
            if (tutorialController != null)
            {
                for (int i = 0; i < actionList.Count; i++)
                {
                    actionList[i].UpdateAction( controller );
                    // Each pass state is sent to the UI under the action's list index, the same
                    // index its text was set under in DoActivate.
                    tutorialController.SetupTutorialActionPassed( i, actionList[i].IsPassed() );
                }

                // Chaining applies only to steps with exactly two actions. SetupTutorialStyle at
                // index 1 and the chained inputs and UI follow whether the first action is passed.
                // This runs on every update, so the chained parts are re-enabled or re-disabled
                // each frame, not only when the state changes.
                if (actionList.Count == 2)
                {
                    tutorialController.SetupTutorialStyle( 1, actionList[0].IsPassed() );

                    if (actionList[0].IsPassed())
                    {
                        foreach (var wl in chainWhiteListAction)
                        {
                            wl.action.Enable();
                        }
                        if (chainWhiteListUI != null)
                        {
                            chainWhiteListUI.OnActivate(controller);
                        }
                    }
                    else
                    {
                        foreach (var wl in chainWhiteListAction)
                        {
                            wl.action.Disable();
                        }
                        if (chainWhiteListUI != null)
                        {
                            chainWhiteListUI.OnDeactivate(controller);
                        }
                    }
                }

            }
        }

        public void DoActivate(AbstractGameModeController controller)
        {
            BaseTutorialController tutorialController = controller as BaseTutorialController;
            if (tutorialController != null)
            {
                if (howToPlayPage >= 0)
                {
                    tutorialController.OpenHowToPlayPanel( this.headerText, howToPlayPage );
                }


                tutorialController.SetupTutorialHeaderText( headerText );
                for (int i = 0; i < actionList.Count; i++)
                {
                    actionList[i].OnActivate(controller);
                    // ActionText is used as a localization key and resolved here before display.
                    tutorialController.SetupTutorialActionText( i, LocalizationManager.Inst.GetLocalizedValue( actionList[i].ActionText ) );
                }

                if (whiteListUI != null)
                {
                    whiteListUI.OnActivate( controller );
                }
            }
        }

        public void DoDeactivate(AbstractGameModeController controller)
        {
            for (int i = 0; i < actionList.Count; i++)
            {
                actionList[i].OnDeactivate(controller);

                BaseTutorialController tutorialController = controller as BaseTutorialController;
                if (tutorialController != null)
                {
                    // Clears the text and pass state for each index this step used.
                    tutorialController.SetupTutorialActionText( i, "" );
                    tutorialController.SetupTutorialActionPassed( i, false );
                }
            }

            if (whiteListUI != null)
            {
                whiteListUI.OnDeactivate( controller );
            }

            // Disabled without checking state, since UpdateStep may have left them enabled.
            foreach( var wl in chainWhiteListAction )
            {
                wl.action.Disable();
            }
            if (chainWhiteListUI != null)
            {
                chainWhiteListUI.OnDeactivate( controller );
            }
        }

        public bool CheckTransitions(AbstractGameModeController controller)
        {
            switch (transitionType)
            {
                // None always allows the transition, so the step ends on its first update.
                case TransitionTypes.None:
                    break;

                case TransitionTypes.AllActionsPassed:
                    // Returns false at the first action not passed; an empty actionList passes.
                    for (int i = 0; i < actionList.Count; i++)
                    {
                        if (!actionList[i].IsPassed())
                        {
                            return false;
                        }
                    }
                    break;
            }

            return true;
        }
    }
}
