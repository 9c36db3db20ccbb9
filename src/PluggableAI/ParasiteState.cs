/*
 * A parasite fighter state made of actions and transitions. UpdateState runs each action's Act,
 * then evaluates the transitions through the caller's callback. ActionsFixedUpdate, DoActivate and
 * DoDeactivate forward the remaining hooks to every action in list order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace PluggableAI
{
    [CreateAssetMenu(menuName = "PluggableAI/ParasiteState")]
    public class ParasiteState : ScriptableObject
    {
        public List<ParasiteAction> actionList = new List<ParasiteAction>();

        public ParasiteTransition[] transitions = new ParasiteTransition[] {};

        public void UpdateState(ParasiteFighter fighter, UnityAction<ParasiteState> onTransitionState)
        {
            DoActions(fighter);
            CheckTransitions(fighter, onTransitionState);
        }

        
        #region action do

        private void DoActions(ParasiteFighter fighter)
        {
            for (int i = 0; i < actionList.Count; i++)
            {
                actionList[i].Act(fighter);
            }
        }

        public void ActionsFixedUpdate(ParasiteFighter fighter)
        {
            for (int i = 0; i < actionList.Count; i++)
            {
                actionList[i].ActFixedUpdate(fighter);
            }
        }

        public void DoActivate(ParasiteFighter fighter)
        {
            for (int i = 0; i < actionList.Count; i++)
            {
                actionList[i].OnActivate(fighter);

            }
        }

        public void DoDeactivate(ParasiteFighter fighter)
        {
            for (int i = 0; i < actionList.Count; i++)
            {
                actionList[i].OnDeactivate(fighter);
            }
        }
        #endregion

        /// <summary>
        /// Every transition reports one state through the callback: trueState when its decision
        /// holds and falseState otherwise. Two transitions therefore mean two callbacks per update.
        /// </summary>
        private void CheckTransitions(ParasiteFighter fighter, UnityAction<ParasiteState> onTransitionState)
        {
            for (int i = 0; i < transitions.Length; i++)
            {
                if (transitions[i].decision.Decide(fighter))
                {
                    onTransitionState.Invoke(transitions[i].trueState);
                }
                else
                {
                    onTransitionState.Invoke(transitions[i].falseState);

                }
            }
        }

        #region action change
        /// <summary>
        /// The action is activated before it joins the list.
        /// </summary>
        public void AddAction(ParasiteAction action, ParasiteFighter fighter)
        {
            action.OnActivate(fighter);

            actionList.Add(action);
        }

        /// <summary>
        /// An action not in the list is ignored; otherwise it is removed first and then
        /// deactivated.
        /// </summary>
        public void RemoveAction(ParasiteAction action, ParasiteFighter fighter)
        {
            if (actionList.Contains(action))
            {
                actionList.Remove(action);
                action.OnDeactivate(fighter);
            }
        }

        /// <summary>
        /// Empties the list without calling OnDeactivate on the removed actions.
        /// </summary>
        public void ClearAction() => actionList.Clear();
        #endregion
    }
}
