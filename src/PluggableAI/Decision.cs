/*
 * Abstract true-or-false check on an airship; Transition uses its result to pick a state.
 */
using UnityEngine;

namespace PluggableAI
{
    public abstract class Decision : ScriptableObject
    {
        public abstract bool Decide(Airship airship);

    }
}
