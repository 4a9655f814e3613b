// Stand-in for UnityEngine's object model (Unity is not on this machine): Object (with Unity's "destroyed
// equals null" comparison), GameObject, Component, Behaviour, MonoBehaviour and Coroutine. The lifecycle
// (Awake, OnEnable, Start, OnDisable, OnDestroy) is driven by Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal string _name;
        internal bool destroyed;

        public virtual string name { get => _name; set => _name = value; }

        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original);
        public static void DontDestroyOnLoad(Object target) => Engine.KeepOnLoad(target);
        // A GameObject goes with its children at once (Unity waits for the frame's end); another object is only marked.
        public static void Destroy(Object obj) { if (obj is GameObject go) Engine.DestroyNow(go); else obj.destroyed = true; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => $"{name} ({GetType().FullName})";
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true, keepOnLoad;
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name)
        {
            _name = name;
            AddTransform(new Transform());
            Engine.AddRoot(this);
        }

        internal void AddTransform(Transform t)
        {
            t.gameObject = this;
            if (components.Count == 0) components.Add(t); else components[0] = t;
            transform = t;
        }

        public Transform transform { get; private set; }
        public GameObject gameObject => this;

        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy => activeSelfFlag && (transform.parentT == null || transform.parentT.gameObject.activeInHierarchy);
        // Unity's obsolete `active`: read as activeSelf, written as SetActive.
        public bool active { get => activeSelfFlag; set => SetActive(value); }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            bool was = activeInHierarchy;
            activeSelfFlag = value;
            Engine.HierarchyActiveChanged(this, was);
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t && !c.destroyed) return t;
            return default;
        }

        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();

        public T AddComponent<T>() where T : Component => (T)Engine.AddComponent(this, typeof(T));

        // The first active object with that name, in hierarchy order.
        public static GameObject Find(string name)
        {
            foreach (var go in Engine.AllObjects())
                if (go.activeInHierarchy && go.name == name) return go;
            return null;
        }

        // Active objects with that tag, in hierarchy order.
        public static GameObject[] FindGameObjectsWithTag(string tag)
            => Engine.AllObjects().Where(go => go.tag == tag && go.activeInHierarchy).ToArray();
    }

    public class Component : Object
    {
        // Set before the constructor body runs, when the engine creates the component.
        protected Component() { gameObject = Engine.constructing; }

        // Engine bookkeeping: Awake called, OnEnable called (and no OnDisable since), Start called.
        internal bool awakened, engineEnabled, started;

        // Called by the engine alongside OnEnable / OnDisable (physics registers its bodies and colliders here).
        internal virtual void OnEngineEnable() { }
        internal virtual void OnEngineDisable() { }

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag => gameObject.tag;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        bool enabledFlag = true;
        public bool enabled
        {
            get => enabledFlag;
            set { if (enabledFlag == value) return; enabledFlag = value; Engine.EnabledChanged(this); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int frame;
        internal bool done;
    }
}
