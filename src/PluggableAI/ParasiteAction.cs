/*
 * Action hooks for parasite fighter states; every hook is empty, so subclasses override only the
 * ones they need.
 */
using UnityEngine;

namespace PluggableAI
{
    public abstract class ParasiteAction : ScriptableObject
    {
        public virtual void OnActivate(ParasiteFighter fighter) { }

        public virtual void Act(ParasiteFighter fighter) { }

        public virtual void ActFixedUpdate(ParasiteFighter fighter) { }

        public virtual void OnDeactivate(ParasiteFighter fighter) { }
    }
}
