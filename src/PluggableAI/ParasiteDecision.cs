/*
 * Abstract check on a parasite fighter; ParasiteTransition uses its result to choose a state.
 */
using UnityEngine;

namespace PluggableAI
{
    public abstract class ParasiteDecision : ScriptableObject
    {
        public abstract bool Decide(ParasiteFighter fighter);

    }
}
