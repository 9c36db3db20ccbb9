// Stand-in for UnityEngine's coroutine types: Coroutine (a stack of running iterators; one waiting on another goes on when that one ends, in the same frame), the yield instructions and AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal bool done;
        internal int lastFrame = -1;
        internal float resumeAt;
        internal object waiting;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; root = routine; stack.Push(routine); }

        internal void Stop() { done = true; stack.Clear(); Engine.coroutines.Remove(this); }

        internal bool Ready(Engine.Phase phase)
        {
            switch (waiting)
            {
                case WaitForEndOfFrame _: return phase == Engine.Phase.EndOfFrame;
                case WaitForFixedUpdate _: return phase == Engine.Phase.Fixed;
                default:
                    if (phase != Engine.Phase.Update || lastFrame == Time.frameCount) return false;
                    switch (waiting)
                    {
                        case WaitForSeconds _: return Time.time >= resumeAt;
                        case Coroutine c: return c.done;
                        case AsyncOperation a: return a.isDone;
                        default: return true;
                    }
            }
        }

        void ResumeWaiting()
        {
            foreach (var co in Engine.coroutines.ToArray())
                if (!co.done && co.waiting == this) co.Step();
        }

        internal void Step()
        {
            lastFrame = Time.frameCount;
            waiting = null;
            while (!done)
            {
                if (Object.IsNull(owner)) { Stop(); return; }
                var top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, owner); Stop(); return; }
                if (done) return;
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Stop(); ResumeWaiting(); return; }
                    continue;
                }
                var cur = top.Current;
                if (cur is IEnumerator nested) { stack.Push(nested); continue; }
                if (cur is Coroutine c && c.done) continue;
                if (cur is WaitForSeconds w) resumeAt = Time.time + w.seconds;
                waiting = cur;
                return;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float until = -1f;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (until < 0f) until = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < until) return true;
                until = -1f;
                return false;
            }
        }
        public override void Reset() { until = -1f; }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    /// <summary>
    /// Unlike Unity's AsyncOperation, this one has no completed event and no priority, so callers
    /// can only poll isDone and progress or yield the operation from a coroutine.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        internal Action onActivate;
        bool allow = true;
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get => allow; set { allow = value; if (value && progress >= 0.9f && !isDone) Engine.pendingOps.Add(this); } }

        internal void Finish()
        {
            if (isDone) return;
            onActivate?.Invoke();
            progress = 1f;
            isDone = true;
        }
    }
}
