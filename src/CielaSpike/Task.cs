// Stand-in for ThreadNinja's Task, kept beside the rest of CielaSpike that the game ships (TaskState, Ninja).
using System;
using System.Collections;
using System.Threading;
using UnityEngine;

namespace CielaSpike
{
    /// <summary>
    /// A coroutine that hops between threads. The routine starts on a background thread;
    /// Ninja.JumpToUnity moves it onto Unity's thread for its next step and Ninja.JumpBack moves
    /// it back. Unity drives it through StartCoroutine, one MoveNext per frame.
    /// </summary>
    public class Task : IEnumerator
    {
        private readonly IEnumerator routine;
        private volatile bool onBackground = true;
        private volatile bool backgroundBusy;
        private object current;

        public TaskState State { get; private set; }

        public Task(IEnumerator routine)
        {
            this.routine = routine;
            State = TaskState.Init;
        }

        public object Current => current;

        public void Cancel()
        {
            if (State == TaskState.Init || State == TaskState.Running)
            {
                State = TaskState.Cancelled;
            }
        }

        public bool MoveNext()
        {
            current = null;
            if (State == TaskState.Init)
            {
                State = TaskState.Running;
            }
            // While the background part runs, Unity's side just waits a frame.
            if (backgroundBusy)
            {
                return true;
            }
            if (State != TaskState.Running)
            {
                return false;
            }
            if (onBackground)
            {
                RunOnBackground();
                return true;
            }
            if (!Step())
            {
                return false;
            }
            object yielded = routine.Current;
            if (yielded == Ninja.JumpBack)
            {
                onBackground = true;
                RunOnBackground();
            }
            else if (yielded != Ninja.JumpToUnity)
            {
                current = yielded;
            }
            return true;
        }

        public void Reset()
        {
            throw new NotSupportedException("Task cannot be reset.");
        }

        private void RunOnBackground()
        {
            backgroundBusy = true;
            ThreadPool.QueueUserWorkItem(_ =>
            {
                // Other yields on the background thread do not wait; only JumpToUnity hands over.
                while (State == TaskState.Running && Step())
                {
                    if (routine.Current == Ninja.JumpToUnity)
                    {
                        onBackground = false;
                        break;
                    }
                }
                backgroundBusy = false;
            });
        }

        private bool Step()
        {
            try
            {
                if (routine.MoveNext())
                {
                    return true;
                }
                State = TaskState.Done;
            }
            catch (Exception e)
            {
                State = TaskState.Error;
                Debug.LogException(e);
            }
            return false;
        }
    }
}
