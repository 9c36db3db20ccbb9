/*
 * Gives every tutorial action a designer-set text and empty lifecycle hooks, which steps call in
 * this order: OnActivate, UpdateAction on each update, then OnDeactivate.
 */
using UnityEngine;

namespace Tutorials
{
    /// <summary>
    /// Base action to process actions within a tutorial step.
    /// </summary>
    public abstract class TutorialAction : ScriptableObject
    {
        [SerializeField]
        string actionText;

        public string ActionText
        {
            get { return actionText; }
        }

        public virtual void OnActivate(AbstractGameModeController controller)
        {
        }

        public virtual void UpdateAction(AbstractGameModeController controller)
        {
        }

        public virtual void OnDeactivate(AbstractGameModeController controller)
        {
        }

        /// <summary>
        /// Returns true by default, so an action with no completion condition never blocks an
        /// AllActionsPassed step.
        /// </summary>
        public virtual bool IsPassed()
        {
            return true;
        }
    }
}
