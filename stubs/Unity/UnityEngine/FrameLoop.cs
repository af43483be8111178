// Stand-in for Unity's player loop (engine not available here): the player or a test steps frames; messages are found by reflection, like Unity.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class FrameLoop
    {
        internal sealed class Invocation
        {
            internal readonly MonoBehaviour owner;
            internal readonly string method;
            internal readonly float rate;
            internal double due;

            internal Invocation(MonoBehaviour owner, string method, double due, float rate)
            {
                this.owner = owner;
                this.method = method;
                this.due = due;
                this.rate = rate;
            }
        }

        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> starts = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<(Object obj, double due)> destroys = new List<(Object, double)>();
        /// <summary>Set by DOTween.Init; runs after coroutines and invokes with the scaled delta time.</summary>
        internal static Action<float> tweenUpdate;

        /// <summary>
        /// One frame: time, scene loads, Starts, Updates, coroutines, invokes, tweens, then the
        /// destroys due this frame.
        /// </summary>
        public static void Step(float deltaTime)
        {
            Time.Advance(deltaTime);
            Input.BeginFrame();
            SceneManager.ProcessPending();
            for (int s = 0; s < starts.Count; s++)
            {
                var b = starts[s];
                b.m_StartQueued = false;
                if (b.m_On && !b.m_Started && !b.m_Destroyed)
                {
                    b.m_Started = true;
                    Send(b, "Start");
                }
            }
            starts.Clear();
            behaviours.RemoveAll(b => b.m_Destroyed);
            foreach (var b in behaviours.ToArray())
                if (b.m_On && b.m_Started && !b.m_Destroyed)
                    Send(b, "Update");
            foreach (var c in coroutines.ToArray())
            {
                if (c.owner == null)
                    c.done = true;
                else if (!c.done && c.Ready)
                    c.Step();
            }
            coroutines.RemoveAll(c => c.done);
            RunInvokes();
            tweenUpdate?.Invoke(Time.deltaTime);
            int i;
            while ((i = destroys.FindIndex(d => Reached(d.due))) >= 0)
            {
                var obj = destroys[i].obj;
                destroys.RemoveAt(i);
                DestroyNow(obj);
            }
            Input.EndFrame();
        }

        // Sums of float frame times drift; a microsecond of slack keeps "1 s after 50 frames of 0.02" on time.
        internal static bool Reached(double due) => Time.now + 1e-6 >= due;

        static void RunInvokes()
        {
            foreach (var invocation in invokes.ToArray())
            {
                if (invocation.owner == null)
                    invokes.Remove(invocation);
                if (!invokes.Contains(invocation) || !Reached(invocation.due))
                    continue;
                if (invocation.rate > 0)
                    invocation.due += invocation.rate;
                else
                    invokes.Remove(invocation);
                var method = FindMethod(invocation.owner.GetType(), invocation.method);
                if (method == null)
                    Debug.LogError($"Trying to Invoke method: {invocation.owner.GetType().Name}.{invocation.method} couldn't be called.");
                else
                    Call(method, invocation.owner);
            }
        }

        internal static void StopCoroutines(Predicate<Coroutine> match)
        {
            foreach (var c in coroutines)
                if (match(c))
                    c.done = true;
        }

        /// <summary>Awake/OnEnable for go and its live descendants, in hierarchy order, re-checked at each step.</summary>
        internal static void Activate(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
            {
                if (!go.IsLive)
                    return;
                if (c is MonoBehaviour b && !b.m_Destroyed)
                    b.Wake();
            }
            foreach (var child in go.transform.m_Children.ToArray())
                if (child.gameObject.IsLive)
                    Activate(child.gameObject);
        }

        /// <summary>OnDisable for go and its descendants, and their coroutines stop.</summary>
        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
                if (c is MonoBehaviour b)
                {
                    b.Sleep();
                    StopCoroutines(x => x.owner == b);
                }
            foreach (var child in go.transform.m_Children.ToArray())
                Deactivate(child.gameObject);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null)
                return;
            if (obj is GameObject go)
            {
                Deactivate(go);
                go.transform.Detach();
                Kill(go, true);
            }
            else if (obj is Component component)
            {
                if (component is MonoBehaviour b)
                {
                    b.Sleep();
                    if (b.m_Awoken)
                        Send(b, "OnDestroy");
                }
                // Any component is removed here, a Transform included; Unity refuses to destroy a
                // Transform, logs an error and leaves it in place.
                component.gameObject.m_Components.Remove(component);
                component.m_Destroyed = true;
            }
            else
                obj.m_Destroyed = true;
        }

        /// <summary>Marks go's hierarchy destroyed, with OnDestroy for the behaviours that woke if messages.</summary>
        internal static void Kill(GameObject go, bool messages)
        {
            foreach (var c in go.m_Components.ToArray())
            {
                if (messages && c is MonoBehaviour b && b.m_Awoken)
                    Send(b, "OnDestroy");
                c.m_Destroyed = true;
            }
            go.m_Destroyed = true;
            foreach (var child in go.transform.m_Children.ToArray())
                Kill(child.gameObject, messages);
        }

        internal static void Clear()
        {
            behaviours.Clear();
            starts.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroys.Clear();
            DG.Tweening.DOTween.tweens.Clear();
            Time.Reset();
            Input.Reset();
        }

        internal static void Send(MonoBehaviour behaviour, string message)
        {
            var method = FindMethod(behaviour.GetType(), message);
            if (method != null)
                Call(method, behaviour);
        }

        static void Call(MethodInfo method, object target)
        {
            try
            {
                // A message's return value is dropped, so an IEnumerator Start only builds its
                // iterator and its body never runs; Unity runs such a Start as a coroutine.
                method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>A parameterless instance method, public or private, declared on the type or a script base class.</summary>
        static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var method))
                return method;
            for (var t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return methods[(type, name)] = method;
        }
    }
}
