// Stand-in for the engine's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform). It is not the engine: it keeps plain objects in memory and runs their
// lifecycle methods the way the engine does, driven by EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string _name;
        public virtual string name { get { return _name; } set { _name = value; } }

        /// <summary>
        /// Uses the short type name, as in "Cube (GameObject)", unlike Unity, which writes the
        /// namespace-qualified type name.
        /// </summary>
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed, bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        public override bool Equals(object other) { return other is Object o ? this == o : (other == null && this == null); }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent); }
        /// <summary>
        /// worldPositionStays is ignored and the copy keeps the source's local values under the new
        /// parent, unlike Unity, where true keeps the source's world position and rotation.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Clone(original, parent); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent = null) where T : Object
        {
            var clone = (T)Clone(original, parent);
            var t = clone is GameObject g ? g.transform : (clone as Component)?.transform;
            if (t != null) { t.position = position; t.rotation = rotation; }
            return clone;
        }
        public static Object Instantiate(Object original) { return Clone(original, null); }

        static Object Clone(Object original, Transform parent)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is Component c)
            {
                var go = (GameObject)Clone(c.gameObject, parent);
                return go.GetComponent(c.GetType());
            }
            if (original is GameObject source)
            {
                var map = new Dictionary<object, object>();
                var copy = source.CloneTree(map);
                foreach (var comp in map.Values.OfType<Component>()) comp.RemapReferences(map);
                if (parent != null) copy.transform.SetParent(parent, false);
                copy.name = source.name + "(Clone)";
                copy.RunCloneLifecycle();
                return copy;
            }
            // Any other object is copied field by field with its reference fields shared, unlike
            // Unity, which copies serialized data so lists and nested serializable objects are not
            // shared.
            var o = (Object)original.MemberwiseClone();
            o.name = original.name + "(Clone)";
            return o;
        }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            EngineLoop.ScheduleDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (obj == null) return;
            // allowDestroyingAssets is ignored and assets are destroyed too, unlike Unity, which
            // refuses to destroy an asset unless it is true.
            obj.DestroyNow();
        }
        internal virtual void DestroyNow() { destroyed = true; }

        /// <summary>
        /// Does nothing here, unlike Unity, which moves the object's root to a scene that survives
        /// scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfType(Type type)
        {
            var list = new List<Object>();
            foreach (var go in GameObject.all.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) list.Add(go);
                foreach (var comp in go.components) if (type.IsInstanceOfType(comp) && !comp.destroyed) list.Add(comp);
            }
            return list.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        bool _active = true;
        /// <summary>
        /// Any string is accepted, unlike Unity, where setting a tag not defined in the project
        /// throws.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            all.Add(this);
            _transform = new Transform();
            _transform.gameObject = this;
            components.Add(_transform);
        }
        public GameObject(string name, params Type[] types) : this(name)
        {
            foreach (var type in types) AddComponent(type);
        }

        readonly Transform _transform;
        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return _active; } }
        public bool activeInHierarchy
        {
            get { return !destroyed && !isAsset && _active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var needed in req.types)
                    if (GetComponent(needed) == null) AddComponent(needed);
            var comp = (Component)Activator.CreateInstance(type, true);
            comp.gameObject = this;
            comp.name = name;
            components.Add(comp);
            if (comp is MonoBehaviour mb) mb.OnAdded();
            return comp;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)); }
        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.GetComponents<T>());
            foreach (var child in go.transform.children) Collect(child.gameObject, includeInactive, list);
        }
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public void SetActive(bool value)
        {
            if (_active == value) return;
            bool wasActive = activeInHierarchy;
            _active = value;
            if (wasActive != activeInHierarchy) HierarchyActiveChanged(activeInHierarchy);
        }

        internal void HierarchyActiveChanged(bool nowActive)
        {
            foreach (var mb in components.OfType<MonoBehaviour>().ToArray())
            {
                if (nowActive) mb.OnBecameActive(); else mb.OnBecameInactive();
            }
            foreach (var child in transform.children.ToArray())
                if (child.gameObject._active) child.gameObject.HierarchyActiveChanged(nowActive);
        }

        // A prefab: an asset, never part of the scene; its instances are.
        internal bool isAsset;
        internal static GameObject CreateAsset(string name)
        {
            var go = new GameObject(name) { isAsset = true };
            all.Remove(go);
            return go;
        }

        public static GameObject Find(string name)
        {
            // Compares the whole name only, unlike Unity, where a name containing '/' is followed
            // as a path through the hierarchy.
            return all.FirstOrDefault(g => !g.destroyed && g.activeInHierarchy && g.name == name);
        }

        public void SendMessage(string methodName, object value = null)
        {
            // The message goes to behaviours on inactive objects too, and a method no behaviour
            // has is skipped silently, unlike Unity, which sends nothing to inactive objects and
            // by default logs an error when there is no receiver.
            foreach (var mb in components.OfType<MonoBehaviour>().ToArray()) mb.CallByName(methodName, value);
        }

        internal GameObject CloneTree(Dictionary<object, object> map)
        {
            var copy = new GameObject(name);
            copy._active = _active;
            copy.tag = tag;
            copy.layer = layer;
            map[this] = copy;
            map[transform] = copy.transform;
            transform.CopyValuesTo(copy.transform);
            foreach (var comp in components.Skip(1))
            {
                var c = comp.CloneFor(copy);
                copy.components.Add(c);
                map[comp] = c;
            }
            foreach (var child in transform.children)
            {
                var childCopy = child.gameObject.CloneTree(map);
                childCopy.transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        internal void RunCloneLifecycle()
        {
            foreach (var mb in components.OfType<MonoBehaviour>().ToArray()) mb.OnCloned();
            foreach (var child in transform.children.ToArray()) child.gameObject.RunCloneLifecycle();
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            // Every behaviour is disabled before any leaves, so OnDisable still finds its siblings.
            foreach (var mb in components.OfType<MonoBehaviour>().ToArray()) mb.OnBecameInactive();
            foreach (var child in transform.children.ToArray()) child.gameObject.DestroyNow();
            // Every behaviour hears OnDestroy before any leaves, so OnDestroy still finds its siblings.
            foreach (var mb in components.OfType<MonoBehaviour>().ToArray()) mb.CallDestroy();
            foreach (var comp in components.ToArray()) comp.DestroyNow();
            transform.Detach();
            destroyed = true;
            all.Remove(this);
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get { return go; } internal set { go = value; } }
        public Transform transform { get { return go?.transform; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public override string name { get { return go != null ? go.name : base.name; } set { if (go != null) go.name = value; else base.name = value; } }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
        public void SendMessage(string methodName, object value = null) { go.SendMessage(methodName, value); }

        // The copy gets the serialized fields' values; every field the engine does not serialize
        // (private without SerializeField, NonSerialized, readonly) starts as a new instance's does.
        internal virtual Component CloneFor(GameObject owner)
        {
            // MemberwiseClone shares serialized lists, arrays of plain values and nested
            // serializable objects with the source, since RemapReferences only copies collections
            // of engine objects, unlike Unity, which gives the copy its own.
            var c = (Component)MemberwiseClone();
            c.go = owner;
            c.destroyed = false;
            var fresh = GetType().Assembly == typeof(Component).Assembly ? null : Activator.CreateInstance(GetType(), true);
            for (var type = GetType(); fresh != null && type.Assembly != typeof(Component).Assembly; type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsNotSerialized || f.IsInitOnly) f.SetValue(c, f.GetValue(fresh));
            return c;
        }

        // After a clone, fields that pointed inside the source tree point at the matching copies.
        internal void RemapReferences(Dictionary<object, object> map)
        {
            for (var type = GetType(); type != null && type != typeof(Component); type = type.BaseType)
            {
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.FieldType.IsValueType) continue;
                    var v = f.GetValue(this);
                    if (v != null && map.TryGetValue(v, out var mapped)) f.SetValue(this, mapped);
                    else if (v is IList list && !(v is Array && f.FieldType.GetElementType().IsValueType) && typeof(Object).IsAssignableFrom(ElementType(f.FieldType)))
                    {
                        var copy = v is Array arr ? (IList)arr.Clone() : (IList)Activator.CreateInstance(v.GetType(), v);
                        for (int i = 0; i < copy.Count; i++)
                            if (copy[i] != null && map.TryGetValue(copy[i], out var m)) copy[i] = m;
                        f.SetValue(this, copy);
                    }
                }
            }
        }
        static Type ElementType(Type t)
        {
            if (t.IsArray) return t.GetElementType();
            return t.IsGenericType ? t.GetGenericArguments()[0] : typeof(object);
        }

        internal override void DestroyNow()
        {
            destroyed = true;
            go?.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                OnEnabledChanged(value);
            }
        }
        public bool isActiveAndEnabled { get { return _enabled && go != null && go.activeInHierarchy; } }
        internal virtual void OnEnabledChanged(bool value) { }
    }
}
