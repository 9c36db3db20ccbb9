/*
 * Runs a list of tutorial steps in order, with one step active at a time. StartTutorial activates
 * the first step, and TutorialSessionUpdate is then called each frame. When the active step's
 * transitions pass, the lesson advances at once or after a fixed delay. Each activation is
 * followed by resetting input mappings to that step's whitelist.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace Tutorials
{
    [CreateAssetMenu(menuName = "Tutorials/Lesson")]
    public class TutorialLesson : ScriptableObject
    {
        //****************************
        // state related members
        static float DELAY_TIMER = 2.0f;
        //****************************
        public TutorialTypes TutorialType;
        public string lessonName;
        public List<TutorialStep> stepList;

        [Header("For Debug")]
        [SerializeField]
        private TutorialStep currentState;
        private int stateIndex;

        private float delayTime;

        public void StartTutorial(AbstractGameModeController controller)
        {
            // stepList must hold at least one step, because index 0 is read without a check.
            stateIndex = 0;
            currentState = stepList[stateIndex];
            currentState.DoActivate( controller );

            ProcessKeyWhitelist();
        }

        private void NextStepTutorial(AbstractGameModeController controller)
        {
            currentState.DoDeactivate(controller);

            stateIndex++;
            if (stateIndex < stepList.Count)
            {
                currentState = stepList[stateIndex];
                currentState.DoActivate(controller);

                ProcessKeyWhitelist();
            }
            else
            {
                // A null current step makes TutorialSessionUpdate return at once from now on.
                currentState = null;
            }
        }

        public void TutorialSessionUpdate(AbstractGameModeController controller)
        {
            if (currentState == null)
            {
                return;
            }

            //Delay between steps
            if (delayTime > 0f)
            {
                // With 2.0 seconds pending and frames of 0.5 seconds, the value goes 1.5, 1.0,
                // 0.5, 0.0, then -0.5, so the step advances on the fifth frame. Until then the
                // step is neither updated nor checked.
                delayTime -= Time.unscaledDeltaTime;
                if (delayTime < 0f)
                {
                    NextStepTutorial(controller);
                }
                return;
            }

            currentState.UpdateStep(controller);

            if (currentState.CheckTransitions(controller))
            {
                if (currentState.isStepDelay)
                {
                    delayTime = DELAY_TIMER;
                }
                else
                {
                    NextStepTutorial(controller);
                }
            }
        }

        public bool IsTutorialIsDone()
        {
            return stateIndex >= stepList.Count;
        }

        public void ResetData()
        {
            stateIndex = 0;
            currentState = null;
        }

        public void ProcessKeyWhitelist()
        {
            // Turns every mapping off first, so that only the current step's whitelisted input
            // actions stay usable.
            InputSystemManager.Inst.SetAllMapping( false );

            foreach (var wl in currentState.whiteListAction)
            {
                wl.action.Enable();
            }
        }

        public TutorialStep GetTutorialStep()
        {
            return stepList[stateIndex];
        }

    }
}
