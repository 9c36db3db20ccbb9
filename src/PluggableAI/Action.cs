/*
 * Base ScriptableObject for pluggable AI actions, with empty virtual hooks for activation,
 * per-frame update, physics step and deactivation.
 */
using UnityEngine;

namespace PluggableAI
{
    public abstract class Action : ScriptableObject  // supertype
    {
        public virtual void OnActivate(Airship airship) { }
        public virtual void Act(Airship airship) { }
        public virtual void ActFixedUpdate(Airship airship) { }
        public virtual void OnDeactivate(Airship airship) { }
    }
}
