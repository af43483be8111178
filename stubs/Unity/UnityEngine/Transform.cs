// Stand-in for Unity's Transform and RectTransform (engine not available here): a plain hierarchy; world position = parent's plus local scaled, no rotation math.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Transform : Component
    {
        [SerializeField] Vector3 m_LocalPosition;
        [SerializeField] Vector3 m_LocalScale = Vector3.one;
        [SerializeField] Vector3 m_LocalEulerAngles;
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal SceneData m_Scene; // set on roots only

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
        public Vector3 localEulerAngles { get => m_LocalEulerAngles; set => m_LocalEulerAngles = value; }

        public Vector3 position
        {
            get => m_Parent == null ? m_LocalPosition : m_Parent.position + Vector3.Scale(m_Parent.LossyScale, m_LocalPosition);
            set => m_LocalPosition = m_Parent == null ? value : Vector3.Divide(value - m_Parent.position, m_Parent.LossyScale);
        }

        /// <summary>The x axis; only a rotation about z (the UI plane) is kept.</summary>
        public Vector3 right
        {
            get => new Vector3(MathF.Cos(m_LocalEulerAngles.z * MathF.PI / 180), MathF.Sin(m_LocalEulerAngles.z * MathF.PI / 180));
            set => m_LocalEulerAngles = new Vector3(0, 0, MathF.Atan2(value.y, value.x) * 180 / MathF.PI);
        }

        Vector3 LossyScale => m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.LossyScale, m_LocalScale);

        /// <summary>Setting it keeps the world position, as Unity does.</summary>
        public Transform parent { get => m_Parent; set => SetParent(value); }

        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            if (parent == m_Parent)
                return;
            bool was = gameObject.IsLive;
            var worldPosition = position;
            var worldScale = LossyScale;
            var scene = Scene;
            Detach();
            Attach(parent, scene);
            if (worldPositionStays)
            {
                position = worldPosition;
                m_LocalScale = parent == null ? worldScale : Vector3.Divide(worldScale, parent.LossyScale);
            }
            gameObject.Refresh(was);
        }

        public int childCount => m_Children.Count;
        public Transform GetChild(int index) => m_Children[index];
        public void SetAsFirstSibling() => SetSiblingIndex(0);

        public void SetSiblingIndex(int index)
        {
            var siblings = Siblings;
            siblings.Remove(this);
            siblings.Insert(Math.Clamp(index, 0, siblings.Count), this);
        }

        internal SceneData Scene => m_Parent != null ? m_Parent.Scene : m_Scene;
        List<Transform> Siblings => m_Parent != null ? m_Parent.m_Children : m_Scene?.roots;

        internal void Detach()
        {
            Siblings?.Remove(this);
            m_Parent = null;
            m_Scene = null;
        }

        /// <summary>Last child of parent, or last root of scene (default: the one being built, else the active one).</summary>
        internal void Attach(Transform parent, SceneData scene)
        {
            m_Parent = parent;
            if (parent == null)
                m_Scene = scene ?? SceneManager.Target;
            Siblings.Add(this);
        }
    }

    /// <summary>anchoredPosition is read here as the local x and y (no anchors or layout).</summary>
    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }
}
