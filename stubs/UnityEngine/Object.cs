// Stand-in for the Unity engine: objects, components, the scene and the frame loop.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { None = 0, DontSave = 52 }

    public class Object
    {
        string m_Name;
        internal bool m_Destroyed;

        public virtual string name { get => m_Name; set => m_Name = value; }
        public HideFlags hideFlags { get; set; }

        // As in the engine, a destroyed object compares equal to null.
        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_Destroyed;

        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name;

        public static void Destroy(Object obj) => Engine.Destroy(obj);

        public static GameObject Instantiate(GameObject original) => Engine.Instantiate(original, null, null);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) => Engine.Instantiate(original, position, rotation);

        public static T[] FindObjectsOfType<T>() where T : Component
        {
            var found = new List<T>();
            foreach (GameObject go in Engine.s_Objects)
                if (go.activeInHierarchy)
                    foreach (Component c in go.m_Components)
                        if (c is T t) found.Add(t);
            return found.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_Prefab;
        internal bool m_Active = true;

        public Transform transform { get; }
        /// <summary>
        /// Any tag string is accepted here; Unity throws when a tag is not defined in its tag
        /// manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public GameObject gameObject => this;
        public bool activeSelf => m_Active;
        public bool activeInHierarchy => m_Active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { m_GameObject = this };
            m_Components.Add(transform);
            Engine.s_Objects.Add(this);
        }

        public void SetActive(bool value)
        {
            m_Active = value;
            Engine.Refresh(this);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
                if (c is T t) return t;
            return default;
        }

        public T AddComponent<T>() where T : Component
        {
            var c = (T)Activator.CreateInstance(typeof(T), true);
            c.m_GameObject = this;
            m_Components.Add(c);
            Engine.Added(c);
            return c;
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awake, m_Enabled, m_Started;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject.transform;
        public override string name { get => m_GameObject.name; set => m_GameObject.name = value; }

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        public void Invoke(string methodName, float time) => Engine.s_Invokes.Add((this, methodName, Time.time + time));
    }

    /// <summary>
    /// The loop the engine runs. Step and MakePrefab are for the host; the rest serves the classes
    /// above.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<(MonoBehaviour target, string method, float time)> s_Invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<Component> s_ToWake = new List<Component>();
        static readonly List<Object> s_ToDestroy = new List<Object>();
        static bool s_Building;

        /// <summary>Runs one frame: Start where due, Update, due Invoke calls, then destruction.</summary>
        public static void Step(float deltaTime)
        {
            DestroyPending();
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            // Each frame sends only Start, Update and due Invoke calls; Unity also sends
            // FixedUpdate, LateUpdate and other messages.
            var behaviours = new List<MonoBehaviour>();
            foreach (GameObject go in s_Objects.ToArray())
                foreach (Component c in go.m_Components)
                    if (c is MonoBehaviour b) behaviours.Add(b);
            foreach (MonoBehaviour b in behaviours)
                if (b && b.m_Enabled && !b.m_Started)
                {
                    b.m_Started = true;
                    Call(b, "Start");
                }
            foreach (MonoBehaviour b in behaviours)
                if (b && b.m_Enabled && b.m_Started) Call(b, "Update");
            foreach (var due in s_Invokes.FindAll(i => i.time <= Time.time))
            {
                s_Invokes.Remove(due);
                if (due.target) Call(due.target, due.method);
            }
            DestroyPending();
        }

        /// <summary>Keeps an object and its children out of the scene: never woken, updated or found.</summary>
        public static void MakePrefab(GameObject go)
        {
            go.m_Prefab = true;
            s_Objects.Remove(go);
            s_ToWake.RemoveAll(c => c.m_GameObject == go);
            foreach (Transform child in go.transform) MakePrefab(child.gameObject);
        }

        internal static void Load(Action build)
        {
            foreach (GameObject go in s_Objects.ToArray())
                if (go.transform.parent == null) DestroyNow(go);
            s_ToDestroy.Clear();
            s_Invokes.Clear();
            s_Building = true;
            build();
            s_Building = false;
            var woken = s_ToWake.ToArray();
            s_ToWake.Clear();
            foreach (Component c in woken)
                if (c && c.m_GameObject.activeInHierarchy && !c.m_Enabled) Wake(c);
        }

        internal static void Added(Component c)
        {
            if (c.m_GameObject.m_Prefab) return;
            if (s_Building) s_ToWake.Add(c);
            else if (c.m_GameObject.activeInHierarchy) Wake(c);
        }

        internal static void Refresh(GameObject go)
        {
            if (s_Building || go.m_Prefab) return;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (go.activeInHierarchy && !c.m_Enabled) Wake(c);
                else if (!go.activeInHierarchy && c.m_Enabled)
                {
                    c.m_Enabled = false;
                    Call(c, "OnDisable");
                }
            }
            foreach (Transform child in go.transform) Refresh(child.gameObject);
        }

        static void Wake(Component c)
        {
            if (!c.m_Awake)
            {
                c.m_Awake = true;
                Call(c, "Awake");
            }
            c.m_Enabled = true;
            Call(c, "OnEnable");
        }

        internal static GameObject Instantiate(GameObject original, Vector3? position, Quaternion? rotation)
        {
            var map = new Dictionary<Object, Object>();
            var made = new List<Component>();
            GameObject copy = Copy(original, null, map, made);
            if (position.HasValue) copy.transform.position = position.Value;
            if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            foreach (var pair in map)
                if (pair.Key is Component source && !(source is Transform)) CopyFields(source, pair.Value, map);
            foreach (Component c in made) Added(c);
            return copy;
        }

        // Copies the fields a component class declares, pointing references into the copied
        // hierarchy at the copies.
        static void CopyFields(Component source, Object target, Dictionary<Object, Object> map)
        {
            // Every declared field is copied, private and non-serialized ones too, and lists or
            // arrays only by reference, so a clone shares them with its prefab; Unity copies only
            // serialized fields and gives the clone its own collections.
            for (Type t = source.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(source);
                    if (value is Object o && map.TryGetValue(o, out Object mapped)) value = mapped;
                    f.SetValue(target, value);
                }
        }

        static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> map, List<Component> made)
        {
            // The clone keeps the source's name; Unity appends (Clone) to the root clone's name.
            var go = new GameObject(source.name) { tag = source.tag };
            go.m_Active = source.m_Active;
            go.transform.CopyLocal(source.transform, parent);
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.m_Components)
            {
                if (c is Transform) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.m_GameObject = go;
                go.m_Components.Add(n);
                map[c] = n;
                made.Add(n);
            }
            foreach (Transform child in source.transform) Copy(child.gameObject, go.transform, map, made);
            return go;
        }

        internal static void Destroy(Object obj)
        {
            if (obj && !s_ToDestroy.Contains(obj)) s_ToDestroy.Add(obj);
        }

        static void DestroyPending()
        {
            while (s_ToDestroy.Count > 0)
            {
                Object obj = s_ToDestroy[0];
                s_ToDestroy.RemoveAt(0);
                if (obj is GameObject go) DestroyNow(go);
                else if (obj is Component c) DestroyComponent(c);
                else obj.m_Destroyed = true;
            }
        }

        static void DestroyNow(GameObject go)
        {
            if (!go) return;
            go.transform.parent?.m_Children.Remove(go.transform);
            foreach (Transform child in go.transform) DestroyNow(child.gameObject);
            foreach (Component c in go.m_Components.ToArray()) DestroyComponent(c);
            go.m_Destroyed = true;
            s_Objects.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            if (!c) return;
            if (c.m_Enabled) Call(c, "OnDisable");
            if (c.m_Awake) Call(c, "OnDestroy");
            c.m_Enabled = false;
            c.m_Destroyed = true;
            c.m_GameObject.m_Components.Remove(c);
        }

        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();

        // Calls a message such as "Update" by name, private ones included; as in the engine, an
        // exception is logged and the frame goes on.
        static void Call(Component c, string method)
        {
            Type type = c.GetType();
            if (!s_Methods.TryGetValue((type, method), out MethodInfo m))
            {
                for (Type t = type; m == null && t != typeof(Component); t = t.BaseType)
                    m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                s_Methods[(type, method)] = m;
            }
            try
            {
                m?.Invoke(c, null);
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(type.Name + "." + method + ": " + e.InnerException);
            }
        }
    }
}
