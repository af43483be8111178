// Stand-in for Unity's Coroutine, WaitForSeconds and AsyncOperation (engine not available here): what a coroutine can wait on.
using System;
using System.Collections;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done;
        object wait;
        double until;
        int frame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        /// <summary>Never in the frame of the yield; then null/0 at once, a wait once its time, operation or coroutine is done.</summary>
        internal bool Ready => Time.frameCount > frame && wait switch
        {
            WaitForSeconds _ => FrameLoop.Reached(until),
            AsyncOperation operation => operation.isDone,
            Coroutine nested => nested.done,
            _ => true,
        };

        /// <summary>Runs to the next yield; an exception is logged and ends this coroutine only.</summary>
        internal void Step()
        {
            try
            {
                if (!routine.MoveNext())
                {
                    done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                done = true;
                Debug.LogException(e);
                return;
            }
            if (done)
                return;
            frame = Time.frameCount;
            wait = routine.Current is IEnumerator nested ? owner.StartCoroutine(nested) : routine.Current;
            if (wait is WaitForSeconds seconds)
                until = Time.now + seconds.seconds;
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    /// <summary>A scene load or unload, or a web request; its owner sets progress and done.</summary>
    public class AsyncOperation
    {
        internal volatile bool done;
        internal volatile float m_Progress;

        public bool isDone => done;
        public float progress => done ? 1 : m_Progress;
        /// <summary>A scene load waits at progress 0.9 while this is false.</summary>
        public bool allowSceneActivation { get; set; } = true;
    }
}
