// Stand-in for Unity's UnityEngine.Events (engine not available here): persistent calls (a scene's wiring) and runtime listeners.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        readonly List<UnityAction> m_Calls = new List<UnityAction>();

        public void AddListener(UnityAction call) => m_Calls.Add(call);

        /// <summary>Removes the runtime listeners only; persistent calls stay, as in Unity.</summary>
        public void RemoveAllListeners() => m_Calls.Clear();

        /// <summary>Stub-only: the wiring a scene file would hold. Invoke calls target's public method by name, with argument if given. Instantiate copies it and retargets it.</summary>
        public void AddPersistentListener(Object target, string methodName, object argument = null) =>
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });

        /// <summary>Persistent calls first, then runtime listeners in the order added.</summary>
        public void Invoke()
        {
            foreach (var call in m_PersistentCalls.ToArray())
                call.Invoke();
            foreach (var call in m_Calls.ToArray())
                call();
        }
    }

    [Serializable]
    internal class PersistentCall
    {
        public Object target;
        public string methodName;
        public object argument;

        /// <summary>Skipped when the target is destroyed.</summary>
        internal void Invoke()
        {
            if (target == null)
                return;
            var args = argument == null ? null : new[] { argument };
            var method = target.GetType().GetMethods().First(m => m.Name == methodName && m.GetParameters().Length == (args?.Length ?? 0));
            method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
    }
}
