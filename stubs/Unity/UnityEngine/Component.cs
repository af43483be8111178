// Stand-in for Unity's Component, Behaviour and MonoBehaviour (engine not available here): lifecycle state, coroutines and Invoke.
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject.transform;
        public override string name { get => m_GameObject.name; set => m_GameObject.name = value; }

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value)
                    return;
                m_Enabled = value;
                if (this is MonoBehaviour behaviour && gameObject.IsLive)
                {
                    if (value)
                        behaviour.Wake();
                    else
                        behaviour.Sleep();
                }
            }
        }

        public bool isActiveAndEnabled => m_Enabled && gameObject.activeInHierarchy;
    }

    /// <summary>
    /// Coroutines can be started and stopped only through an IEnumerator or a Coroutine here.
    /// Unity's overloads that start or stop a coroutine by method name are not present.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        // m_On: OnEnable has run and OnDisable not yet.
        internal bool m_Awoken, m_On, m_Started, m_StartQueued;

        /// <summary>Awake once, then OnEnable if enabled; queues Start for the next frame step.</summary>
        internal void Wake()
        {
            if (!m_Awoken)
            {
                m_Awoken = true;
                FrameLoop.Send(this, "Awake");
            }
            if (enabled && !m_On && gameObject.IsLive)
            {
                m_On = true;
                FrameLoop.Send(this, "OnEnable");
                if (!m_Started && !m_StartQueued)
                {
                    m_StartQueued = true;
                    FrameLoop.starts.Add(this);
                }
            }
        }

        internal void Sleep()
        {
            if (!m_On)
                return;
            m_On = false;
            FrameLoop.Send(this, "OnDisable");
        }

        /// <summary>Runs the routine at once up to its first yield; refused (logged) on an inactive object.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(this, routine);
            FrameLoop.coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(IEnumerator routine) => FrameLoop.StopCoroutines(c => c.owner == this && c.routine == routine);
        public void StopCoroutine(Coroutine routine) => FrameLoop.StopCoroutines(c => c == routine);
        public void StopAllCoroutines() => FrameLoop.StopCoroutines(c => c.owner == this);

        /// <summary>Calls the method (private too) after time seconds of scaled time, even while inactive.</summary>
        public void Invoke(string methodName, float time) => FrameLoop.invokes.Add(new FrameLoop.Invocation(this, methodName, Time.now + time, 0));
        public void InvokeRepeating(string methodName, float time, float repeatRate) => FrameLoop.invokes.Add(new FrameLoop.Invocation(this, methodName, Time.now + time, repeatRate));
        public void CancelInvoke() => FrameLoop.invokes.RemoveAll(i => i.owner == this);
        public void CancelInvoke(string methodName) => FrameLoop.invokes.RemoveAll(i => i.owner == this && i.method == methodName);
    }
}
