// Stand-in for UnityEngine.Object, GameObject, Component, Behaviour, MonoBehaviour (Unity engine):
// objects with a life cycle run by Stubs.Engine; == null once destroyed.
using System;
using System.Collections;
using System.Collections.Generic;
using E = Stubs.Engine;

namespace UnityEngine
{
    public class Object
    {
        internal string _name = "";
        internal bool destroyed;
        public string name
        {
            get => this is Component c && c.go != null ? c.go._name : _name;
            set { if (this is Component c && c.go != null) c.go._name = value; else _name = value; }
        }
        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o == null);
        public override bool Equals(object o) => o is Object x ? this == x : o == null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => $"{name} ({GetType().Name})";

        public static void Destroy(Object o) => E.Destroy(o);
        public static void DontDestroyOnLoad(Object o)
        {
            var go = o is Component c ? c.go : o as GameObject;
            // On a child object this keeps its whole root hierarchy, whereas Unity applies
            // DontDestroyOnLoad only to root objects and logs a warning for a child.
            if (go != null) go.transform.Root().go.kept = true;
        }
        public static T Instantiate<T>(T original) where T : Object => (T)E.Clone(original);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool active_self = true, kept, prefab;
        public int layer;
        public Transform transform { get; }
        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            _name = name;
            prefab = E.making_prefab;
            if (!prefab) E.objects.Add(this);
            // Every new object gets a RectTransform as its transform here, whereas Unity gives a
            // plain GameObject an ordinary Transform.
            transform = (Transform)E.Add(this, typeof(RectTransform), false, null);
        }
        public GameObject gameObject => this;
        public bool activeSelf => active_self;
        public bool activeInHierarchy => active_self && (transform.parent is null || transform.parent.go.activeInHierarchy);
        internal bool Live => !prefab && !destroyed && activeInHierarchy;
        public void SetActive(bool value)
        {
            if (active_self == value) return;
            active_self = value;
            E.Sync(this);
        }
        public Component AddComponent(Type t) => E.Add(this, t, true, null);
        public T AddComponent<T>() where T : Component => (T)E.Add(this, typeof(T), true, null);
        public T GetComponent<T>()
        {
            foreach (var c in comps) if (c is T t && !c.destroyed) return t;
            return default;
        }
        public Component GetComponent(Type t)
        {
            foreach (var c in comps) if (t.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            var l = new List<T>();
            foreach (var c in comps) if (c is T t && !c.destroyed) l.Add(t);
            return l.ToArray();
        }
        public T GetComponentInChildren<T>() => transform.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => transform.GetComponentsInChildren<T>();
        // By name among active objects.
        public static GameObject Find(string name)
        {
            foreach (var go in E.objects.ToArray())
                if (go.Live && go._name == name) return go;
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, on, started;
        protected Component() { go = E.adding; }
        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type t) => go.GetComponent(t);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>()
        {
            var l = new List<T>();
            void Walk(Transform t) { l.AddRange(t.go.GetComponents<T>()); foreach (var k in t.kids) if (k.go.active_self) Walk(k); }
            if (go.activeInHierarchy || go.prefab) Walk(transform);
            return l.ToArray();
        }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set { if (_enabled == value) return; _enabled = value; E.Sync_Comp(this); }
        }
        public bool isActiveAndEnabled => _enabled && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => E.Start_Routine(this, routine);
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal double until;
        internal bool done;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.All)]
    public sealed class HideInInspector : Attribute { }
}
