// Stand-in for Unity's UnityEngine.Object (engine not available here): names, Instantiate, Destroy and the "fake null" of destroyed objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string m_Name;
        internal bool m_Destroyed;

        public virtual string name { get => m_Name; set => m_Name = value; }

        /// <summary>
        /// Clones the whole hierarchy of a GameObject (or of a component's GameObject) and returns the
        /// clone of original. Serialized fields are copied as Unity does; references into the copied
        /// hierarchy point at the copies. Awake/OnEnable run here when the clone is active in a loaded scene.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent = null, bool worldPositionStays = false) where T : Object
        {
            var source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var clone = CloneTree(source, map);
            clone.name = source.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component)
                    CopyFields(pair.Key, pair.Value, map);
            clone.transform.Attach(parent, null);
            // Only the world position is carried over; Unity's world-space instantiation keeps
            // world rotation and scale as well.
            if (worldPositionStays)
                clone.transform.position = source.transform.position;
            clone.Refresh(false);
            return (T)map[original];
        }

        /// <summary>Takes effect at the end of the frame, or t seconds (scaled) later.</summary>
        public static void Destroy(Object obj, float t = 0)
        {
            if (obj != null)
                FrameLoop.destroys.Add((obj, Time.now + t));
        }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_Destroyed;

        public static bool operator ==(Object x, Object y) => IsNull(x) || IsNull(y) ? IsNull(x) && IsNull(y) : ReferenceEquals(x, y);
        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && m_Destroyed;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => m_Destroyed ? "null" : $"{name} ({GetType().FullName})";

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name, false) { m_IsActive = source.m_IsActive };
            map[source] = clone;
            map[source.transform] = clone.transform;
            foreach (var c in source.m_Components.Skip(1))
                map[c] = clone.AddComponent(c.GetType(), false);
            foreach (var child in source.transform.m_Children)
                CloneTree(child.gameObject, map).transform.Attach(clone.transform, null);
            return clone;
        }

        static readonly Dictionary<Type, FieldInfo[]> serializedFields = new Dictionary<Type, FieldInfo[]>();

        static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            foreach (var field in SerializedFields(source.GetType()))
                field.SetValue(target, Copy(field.GetValue(source), map));
        }

        /// <summary>What Unity serializes: public or [SerializeField] instance fields of serializable types.</summary>
        static FieldInfo[] SerializedFields(Type type)
        {
            if (serializedFields.TryGetValue(type, out var fields))
                return fields;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && Serializable(f.FieldType)));
            return serializedFields[type] = list.ToArray();
        }

        /// <summary>
        /// A field typed object passes this check and is copied by Instantiate, as does a list or
        /// array nested in another; Unity serializes neither, so its clone would not copy them.
        /// </summary>
        static bool Serializable(Type t) =>
            t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(object) || typeof(Object).IsAssignableFrom(t)
            || (t.IsArray ? Serializable(t.GetElementType())
                : t.IsGenericType ? t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0])
                : t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t));

        static object Copy(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                // A null stays null here; Unity's serializer fills a null field of a serializable
                // class type with a new instance, so its clone does not hold null there.
                case null:
                case string:
                    return value;
                case Object o:
                    return map.TryGetValue(o, out var copy) ? copy : o;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                        newArray.SetValue(Copy(array.GetValue(i), map), i);
                    return newArray;
                case IList list:
                    var newList = (IList)Activator.CreateInstance(list.GetType());
                    foreach (var item in list)
                        newList.Add(Copy(item, map));
                    return newList;
            }
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum)
                return value;
            // A boxed struct from GetValue is already a private copy; a class gets a fresh instance.
            var clone = type.IsValueType ? value : Activator.CreateInstance(type, true);
            CopyFields(value, clone, map);
            return clone;
        }
    }
}
