// Stand-in for the engine's Transform: the parent/child tree, with positions kept as plain values
// (nothing is rendered, so nothing is composed into world space).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform _parent;

        public Vector3 position;
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion rotation = Quaternion.identity;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 eulerAngles;
        public Vector3 localEulerAngles;

        public Transform parent { get { return _parent; } set { SetParent(value); } }
        public Transform root { get { return _parent == null ? this : _parent.root; } }
        public int childCount { get { return children.Count; } }

        public void SetParent(Transform p) { SetParent(p, true); }
        /// <summary>
        /// worldPositionStays is ignored and no position value changes; Unity recomputes the local
        /// values to keep the world pose when it is true.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (_parent == p) return;
            bool wasActive = gameObject.activeInHierarchy;
            _parent?.children.Remove(this);
            _parent = p;
            p?.children.Add(this);
            if (wasActive != gameObject.activeInHierarchy && gameObject.activeSelf) gameObject.HierarchyActiveChanged(!wasActive);
        }

        internal void Detach() { _parent?.children.Remove(this); _parent = null; }

        public Transform GetChild(int index) { return children[index]; }
        public Transform Find(string n)
        {
            var parts = n.Split('/');
            Transform t = this;
            foreach (var part in parts)
            {
                t = t.children.Find(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }
        public bool IsChildOf(Transform p)
        {
            for (var t = this; t != null; t = t._parent) if (t == p) return true;
            return false;
        }
        public int GetSiblingIndex() { return _parent == null ? 0 : _parent.children.IndexOf(this); }
        public void SetAsLastSibling() { if (_parent != null) { _parent.children.Remove(this); _parent.children.Add(this); } }
        public void SetAsFirstSibling() { if (_parent != null) { _parent.children.Remove(this); _parent.children.Insert(0, this); } }
        public void DetachChildren() { foreach (var c in children.ToArray()) c.SetParent(null); }
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        internal void CopyValuesTo(Transform t)
        {
            t.position = position; t.localPosition = localPosition; t.localScale = localScale;
            t.rotation = rotation; t.localRotation = localRotation; t.eulerAngles = eulerAngles; t.localEulerAngles = localEulerAngles;
        }
    }
}
