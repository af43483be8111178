// Stand-in for Unity's UnityEngine.GameObject (engine not available here): active state, components and the activation messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal bool m_IsActive = true;
        internal readonly List<Component> m_Components = new List<Component>();

        /// <summary>Goes to the scene being built, else to the active scene.</summary>
        public GameObject(string name = "New Game Object") : this(name, true) { }

        internal GameObject(string name, bool attach)
        {
            this.name = name;
            // Every object gets a RectTransform (this game is all UI), so GetComponent<RectTransform>() always finds one.
            transform = new RectTransform { m_GameObject = this };
            m_Components.Add(transform);
            if (attach)
                transform.Attach(null, null);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf => m_IsActive;
        public bool activeInHierarchy => m_IsActive && !m_Destroyed && (transform.m_Parent == null || transform.m_Parent.gameObject.activeInHierarchy);

        /// <summary>Active in a loaded scene: only then do lifecycle messages run.</summary>
        internal bool IsLive => activeInHierarchy && transform.Scene?.loaded == true;

        public void SetActive(bool value)
        {
            if (value == m_IsActive)
                return;
            bool was = IsLive;
            m_IsActive = value;
            Refresh(was);
        }

        /// <summary>Sends the activation or deactivation messages when IsLive changed from was.</summary>
        internal void Refresh(bool was)
        {
            if (IsLive == was)
                return;
            if (was)
                FrameLoop.Deactivate(this);
            else
                FrameLoop.Activate(this);
        }

        public T GetComponent<T>() => m_Components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => m_Components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        /// <summary>This object always, then children depth-first, entering a child only if activeSelf (or includeInactive).</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(found, includeInactive);
            return found.ToArray();
        }

        void Collect<T>(List<T> found, bool includeInactive)
        {
            found.AddRange(m_Components.OfType<T>());
            foreach (var child in transform.m_Children)
                if (includeInactive || child.gameObject.m_IsActive)
                    child.gameObject.Collect(found, includeInactive);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T), true);

        /// <summary>live: add [RequireComponent] types and run Awake/OnEnable now if the object is live (false while cloning).</summary>
        internal Component AddComponent(Type type, bool live)
        {
            if (typeof(Transform).IsAssignableFrom(type))
                return transform; // already a RectTransform, as Unity's conversion would leave it
            if (live)
                foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
                    foreach (var t in required.types)
                        if (!m_Components.Any(t.IsInstanceOfType))
                            AddComponent(t, true);
            var component = (Component)Activator.CreateInstance(type, true);
            component.m_GameObject = this;
            m_Components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                FrameLoop.behaviours.Add(behaviour);
                if (live && IsLive)
                    behaviour.Wake();
            }
            return component;
        }
    }
}
