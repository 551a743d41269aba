// Stand-in for the Unity engine's object model (Object, GameObject, Component, Transform):
// a headless scene tree with Unity's lifecycle, run by Player; called members only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] internal bool destroyQueued;
        static readonly List<Object> destroyQueue = new List<Object>();

        [field: SerializeField] public virtual string name { get; set; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }
        /// <summary>
        /// Returns the bare name, unlike Unity, which appends the type in parentheses.
        /// </summary>
        public override string ToString() { return name; }

        public static Object Instantiate(Object original) { return Prefab.Clone(original, null); }
        public static Object Instantiate(Object original, Transform parent) { return Prefab.Clone(original, parent); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Prefab.Clone(original, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Prefab.Clone(original, parent); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T copy = (T)Prefab.Clone(original, null);
            GameObject go = copy as GameObject ?? (copy as Component)?.gameObject;
            // The rotation argument is ignored here, unlike Unity, which applies it to the copy.
            if (go != null) go.transform.position = position;
            return copy;
        }

        /// <summary>Destroys the object at the end of the frame, as Unity does.</summary>
        public static void Destroy(Object obj)
        {
            if (obj == null || obj.destroyQueued) return;
            obj.destroyQueued = true;
            destroyQueue.Add(obj);
        }

        internal static void FlushDestroyed()
        {
            while (destroyQueue.Count > 0)
            {
                Object[] batch = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object o in batch) o.DestroyNow();
            }
        }

        internal virtual void DestroyNow() { destroyed = true; }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool live = !Prefab.Building;
        bool activeSelfValue = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            // Every object gets a RectTransform here, unlike Unity, where a new GameObject has a
            // plain Transform.
            AddComponent<RectTransform>();
            if (live) roots.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeSelfValue; } }

        public bool activeInHierarchy
        {
            get { return activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            activeSelfValue = value;
            Lifecycle.Refresh(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            Lifecycle.Refresh(this);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        }

        public T[] GetComponents<T>() { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }

        /// <summary>The component on this object or, depth first, on an active descendant.</summary>
        public T GetComponentInChildren<T>()
        {
            T c = GetComponent<T>();
            if (c != null) return c;
            foreach (Transform child in transform.children)
            {
                if (!child.gameObject.activeSelf) continue;
                c = child.gameObject.GetComponentInChildren<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        /// <summary>Finds an active object by its path from a scene root ("a/b") or by name.</summary>
        public static GameObject Find(string path)
        {
            foreach (GameObject root in roots.ToArray())
            {
                if (!root.activeSelf) continue;
                if (path == root.name) return root;
                if (path.StartsWith(root.name + "/"))
                {
                    Transform t = root.transform.Find(path.Substring(root.name.Length + 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
            }
            if (path.Contains("/")) return null;
            foreach (GameObject root in roots.ToArray())
            {
                Transform t = FindDeep(root.transform, path);
                if (t != null) return t.gameObject;
            }
            return null;
        }

        static Transform FindDeep(Transform t, string name)
        {
            if (!t.gameObject.activeSelf) return null;
            if (t.name == name) return t;
            foreach (Transform c in t.children)
            {
                Transform f = FindDeep(c, name);
                if (f != null) return f;
            }
            return null;
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            transform.SetParent(null);
            roots.Remove(this);
            DestroyTree(this);
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform c in go.transform.children.ToArray()) DestroyTree(c.gameObject);
            Lifecycle.Disable(go);
            // OnDestroy goes to every component here, awoken or not, unlike Unity, which sends it
            // only to behaviours that were awoken.
            foreach (Component c in go.components) { Lifecycle.Call(c, "OnDestroy"); c.destroyed = true; }
            go.destroyed = true;
        }
    }

    public class Component : Object
    {
        [field: NonSerialized] public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            // Sends OnDisable and OnDestroy even to a behaviour never enabled or awoken, unlike
            // Unity, which sends OnDisable only to enabled behaviours and OnDestroy only to awoken
            // ones.
            Lifecycle.Call(this, "OnDisable");
            Lifecycle.Call(this, "OnDestroy");
            destroyed = true;
            gameObject.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool enabledValue = true;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue == value) return;
                enabledValue = value;
                if (gameObject != null) Lifecycle.Refresh(gameObject);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool enabledState;
        [NonSerialized] internal bool started;
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentValue;

        [field: SerializeField] public Vector3 localPosition { get; set; }
        [field: SerializeField] public Vector3 localScale { get; set; } = Vector3.one;
        [field: SerializeField] public Vector3 localEulerAngles { get; set; }

        public Vector3 position
        {
            // Only offsets are added up here; Unity also applies each parent's rotation and scale.
            get { return parentValue == null ? localPosition : parentValue.position + localPosition; }
            set { localPosition = parentValue == null ? value : value - parentValue.position; }
        }

        public Transform parent
        {
            get { return parentValue; }
            set { SetParent(value); }
        }

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        public void SetParent(Transform newParent)
        {
            if (parentValue == newParent) return;
            if (parentValue != null) parentValue.children.Remove(this);
            else GameObject.roots.Remove(gameObject);
            parentValue = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
                if (newParent.gameObject.live && !gameObject.live) Prefab.MakeLive(gameObject);
            }
            else if (gameObject.live) GameObject.roots.Add(gameObject);
            Lifecycle.Refresh(gameObject);
        }

        /// <summary>
        /// worldPositionStays is ignored and the local position is kept here, unlike Unity, where
        /// the one-argument SetParent and a true argument keep the world position.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays) { SetParent(newParent); }

        /// <summary>Finds a descendant by path ("a/b").</summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
        public int GetSiblingIndex() { return parentValue == null ? GameObject.roots.IndexOf(gameObject) : parentValue.children.IndexOf(this); }

        public void SetSiblingIndex(int index)
        {
            // Does nothing on a root object here, unlike Unity, which also reorders scene roots.
            if (parentValue == null) return;
            parentValue.children.Remove(this);
            parentValue.children.Insert(Math.Max(0, Math.Min(index, parentValue.children.Count)), this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        [field: SerializeField] public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Rect rect { get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }
    }

    /// <summary>Unity's messages (Awake, OnEnable, Start, Update, OnDisable, OnDestroy), found by name.</summary>
    internal static class Lifecycle
    {
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();

        internal static void Call(Component c, string message)
        {
            MethodInfo m = Find(c.GetType(), message);
            if (m == null) return;
            try
            {
                m.Invoke(c, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        static MethodInfo Find(Type type, string message)
        {
            if (methods.TryGetValue((type, message), out MethodInfo m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            }
            methods[(type, message)] = m;
            return m;
        }

        /// <summary>Brings every behaviour under go to the state its object's activity asks for.</summary>
        internal static void Refresh(GameObject go)
        {
            if (!go.live || go.destroyed) return;
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b == null || b.destroyed) continue;
                bool active = go.activeInHierarchy;
                if (active && !b.awoken)
                {
                    b.awoken = true;
                    behaviours.Add(b);
                    Call(b, "Awake");
                }
                bool want = go.activeInHierarchy && b.enabled && !b.destroyed;
                if (want != b.enabledState)
                {
                    b.enabledState = want;
                    Call(b, want ? "OnEnable" : "OnDisable");
                }
            }
            foreach (Transform child in go.transform.children.ToArray()) Refresh(child.gameObject);
        }

        internal static void Disable(GameObject go)
        {
            foreach (Component c in go.components)
            {
                if (c is MonoBehaviour b && b.enabledState)
                {
                    b.enabledState = false;
                    Call(b, "OnDisable");
                }
            }
        }

        /// <summary>Start for each live behaviour not started yet, as Unity does before a frame's input and Update.</summary>
        internal static void StartPending()
        {
            behaviours.RemoveAll(b => b.destroyed);
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (b.destroyed || !b.enabledState || b.started) continue;
                b.started = true;
                Call(b, "Start");
            }
        }

        /// <summary>One frame: Start where due, then Update, then the destroys asked for.</summary>
        internal static void Frame()
        {
            StartPending();
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (!b.destroyed && b.enabledState && b.started) Call(b, "Update");
            }
            Object.FlushDestroyed();
        }
    }
}
