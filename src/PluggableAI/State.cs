/*
 * Airship counterpart of ParasiteState: a list of actions whose Act, ActFixedUpdate, OnActivate
 * and OnDeactivate hooks are forwarded in list order, plus transitions that each pair a decision
 * with two states.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/State")]
    public class State : ScriptableObject{
        public List<Action> actionList = new List<Action>();

        public Transition[] transitions = new Transition[] {};

        public void DoActions(Airship airship)
        {
            for (int i = 0; i < actionList.Count; i++)
            {
                actionList[i].Act(airship);
            }
        }

        public void ActionsFixedUpdate(Airship airship)
        {
            for (int i = 0; i < actionList.Count; i++)
            {
                actionList[i].ActFixedUpdate(airship);
            }
        }

        public void DoActivate(Airship airship)
        {
            for (int i = 0; i < actionList.Count; i++)
            {
                actionList[i].OnActivate(airship);

            }
        }

        public void DoDeactivate(Airship airship)
        {
            for (int i = 0; i < actionList.Count; i++)
            {
                actionList[i].OnDeactivate(airship);
            }
        }

        /// <summary>
        /// Each transition invokes the callback once, with trueState when its decision holds and
        /// falseState otherwise.
        /// </summary>
        private void CheckTransitions(Airship airship, UnityAction<State> onTransitionState)
        {
            for (int i = 0; i < transitions.Length; i++)
            {
                if (transitions[i].decision.Decide(airship))
                {
                    onTransitionState.Invoke(transitions[i].trueState);
                }
                else
                {
                    onTransitionState.Invoke(transitions[i].falseState);

                }
            }
        }

        /// <summary>
        /// Only BaseTalentAction instances can be added here, and the action is activated before it
        /// joins the list.
        /// </summary>
        public void AddAction(BaseTalentAction action, Airship airship)
        {
            action.OnActivate(airship);

            actionList.Add(action);
        }

        /// <summary>
        /// An action not in the list is ignored; a present one is removed first and then
        /// deactivated.
        /// </summary>
        public void RemoveAction(BaseTalentAction action, Airship airship)
        {
            if (actionList.Contains(action))
            {
                actionList.Remove(action);
                action.OnDeactivate(airship);
            }
        }

        /// <summary>
        /// Empties the list without deactivating its actions.
        /// </summary>
        public void ClearAction() => actionList.Clear();
    }
}
