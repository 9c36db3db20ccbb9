/*
 * Pairs a Decision with the states chosen on true and on false.
 */
using System;
using UnityEngine.Events;

namespace PluggableAI
{
    [Serializable]
    public class Transition
    {
        public Decision decision;
        public State trueState;
        public State falseState;
    }
}
