// Stand-in for UnityEngine.MonoBehaviour: coroutines, Invoke timers, print; its messages are driven by Engine.
using System;
using System.Collections;
using System.Linq;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (go == null || !go.activeInHierarchy || destroyed)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            Engine.coroutines.Add(co);
            co.Step();
            return co;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null && ReferenceEquals(routine.owner, this)) routine.Stop(); }
        public void StopCoroutine(IEnumerator routine) { foreach (var c in Engine.coroutines.Where(c => ReferenceEquals(c.owner, this) && c.root == routine).ToArray()) c.Stop(); }
        public void StopAllCoroutines() { foreach (var c in Engine.coroutines.Where(c => ReferenceEquals(c.owner, this)).ToArray()) c.Stop(); }

        public void Invoke(string methodName, float time) => Engine.invokes.Add(new Engine.Invocation { owner = this, method = methodName, at = Time.time + time, repeat = -1f });
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.invokes.Add(new Engine.Invocation { owner = this, method = methodName, at = Time.time + time, repeat = repeatRate });
        public void CancelInvoke(string methodName) => Engine.invokes.RemoveAll(i => ReferenceEquals(i.owner, this) && i.method == methodName);

        public static void print(object message) => Debug.Log(message);
    }
}
