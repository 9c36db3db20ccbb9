using System.Collections;

namespace CielaSpike
{
    /// <summary>
    /// These markers are matched by reference, so a routine must yield these exact instances. A
    /// fresh object would not switch threads.
    /// </summary>
    public static class Ninja
    {
        /// <summary>
        /// Yielded from ThreadNinja enabled coroutines in order to jump back onto main thread. Behavior is similar to yield return null.
        /// </summary>
        public static readonly object JumpToUnity = new object();
        /// <summary>
        /// Yielded from ThreadNinja enabled coroutines in order to jump back from main thread to coroutine's original thread.
        /// </summary>
        public static readonly object JumpBack = new object();
    }
}

namespace CielaSpike
{
    using UnityEngine;
    using System.Collections;
    using CielaSpike;

    public static class  ThreadNinjaMonoBehaviourExtensions
    {
        
        /// <summary>
        /// Starts coroutine in a special mode which allows to jump arbitrarily between
        /// unity thread and other threads. Please note that this does not make Unity APIs thread safe.
        /// While coroutine starts on original thread, it does not <b>need</b> to finish on the same thread it started.
        /// </summary>
        /// <returns>Coroutine object.</returns>
        /// <param name="behaviour">Behaviour to start on.</param>
        /// <param name="routine">Routine to start.</param>
        public static Coroutine StartCoroutineAsync(this MonoBehaviour behaviour, IEnumerator routine)
        {
            // The task is discarded. Use the overload with out Task to observe or cancel it.
            Task t;
            return behaviour.StartCoroutineAsync(routine, out t);
        }
        
        /// <summary>
        /// Starts coroutine in a special mode which allows to jump arbitrarily between
        /// unity thread and other threads. Please note that this does not make Unity APIs thread safe.
        /// While coroutine starts on original thread, it does not <b>need</b> to finish on the same thread it started.
        /// </summary>
        /// <returns>Coroutine object which can be used to get task from.</returns>
        /// <param name="behaviour">Behaviour to start on.</param>
        /// <param name="routine">Routine to start.</param>
        /// <param name="task">Task object which will be created for this coroutine.</param>
        public static Coroutine StartCoroutineAsync(this MonoBehaviour behaviour, IEnumerator routine, out Task task)
        {
            // The Task wraps the routine and is itself handed to Unity's StartCoroutine, so Unity
            // drives it while it handles the yielded markers.
            task = new Task(routine);
            return behaviour.StartCoroutine(task);
        }
    }
    
}
