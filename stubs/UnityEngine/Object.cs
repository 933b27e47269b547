// Stand-in for UnityEngine's Object, GameObject, Component, Behaviour and ScriptableObject: a live object tree kept in memory (no engine here).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        readonly int id = ++nextId;
        internal bool destroyed;

        string objName = "";
        public virtual string name { get => objName; set => objName = value; }
        public int GetInstanceID() => id;
        public override string ToString() => name + " (" + GetType().Name + ")";

        // A destroyed object compares equal to null and converts to false, as in Unity.
        static bool IsNull(Object o) => o is null || o.destroyed;
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object u ? this == u : o is null && IsNull(this);
        public override int GetHashCode() => id;

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => (T)Cloner.Clone(original, position, rotation);
        public static Object Instantiate(Object original) => Cloner.Clone(original, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
            => Cloner.Clone(original, position, rotation);

        // Takes effect at the end of the frame (or t seconds of scaled time later).
        public static void Destroy(Object obj, float t = 0f) { if (obj) EngineHost.QueueDestroy(obj, t); }
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go) go.transform.root.gameObject.keep = true;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => EngineHost.LiveComponents(type).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => EngineHost.LiveComponents(typeof(T)).Cast<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool asset;   // a prefab: outside every scene, no lifecycle
        internal bool keep;    // DontDestroyOnLoad
        internal bool active = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            this.asset = asset;
            components.Add(new Transform { gameObject = this });
            if (!asset) EngineHost.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted as a tag here, whereas Unity throws when the tag is not defined
        /// in its tag manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is kept here, whereas Unity accepts only layers 0 to 31 and logs an error for
        /// other values.
        /// </summary>
        public int layer { get; set; }
        public bool CompareTag(string t) => tag == t;
        internal bool live => !asset && !destroyed;

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value)
        {
            if (value == active) return;
            bool was = activeInHierarchy;
            active = value;
            if (!live || was == activeInHierarchy) return;
            if (value) EngineHost.Activate(this); else EngineHost.Deactivate(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        /// <summary>
        /// Only RequireComponent is checked here, so a second component whose type carries
        /// DisallowMultipleComponent is still added; Unity refuses to add it.
        /// </summary>
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (t != null && GetComponent(t) == null && !(t == typeof(RectTransform) && transform is RectTransform)) AddComponent(t);
            if (type == typeof(RectTransform) || type == typeof(Transform))
                return type == typeof(RectTransform) && !(transform is RectTransform) ? transform.ToRect() : transform;
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (live && activeInHierarchy) EngineHost.Wake(c);
            return c;
        }

        public T GetComponent<T>() { foreach (var c in components) if (c is T t) return t; return default; }
        public Component GetComponent(Type type) { foreach (var c in components) if (type.IsInstanceOfType(c)) return c; return null; }
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
            => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var list = new List<Component>();
            void Walk(GameObject g)
            {
                if (!includeInactive && !g.activeInHierarchy) return;
                foreach (var c in g.components) if (type.IsInstanceOfType(c)) list.Add(c);
                foreach (var ch in g.transform.children) Walk(ch.gameObject);
            }
            Walk(this);
            return list.ToArray();
        }
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy) { var c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
            return default;
        }

        // Finds a live active object by name, or by path "A/B/C" from a root ("/A/B" anchors at a root).
        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                var parts = name.TrimStart('/').Split('/', 2);
                foreach (var r in name.StartsWith("/") ? EngineHost.RootObjects : EngineHost.objects.Where(g => g.live))
                    if (r.name == parts[0] && r.activeInHierarchy)
                    {
                        var t = r.transform.Find(parts[1]);
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                if (name.StartsWith("/")) return null;
            }
            return EngineHost.objects.FirstOrDefault(g => g.live && g.name == name && g.activeInHierarchy);
        }
        /// <summary>
        /// An undefined tag gives an empty array here, unlike Unity, which throws for a tag that is
        /// not defined.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
            => EngineHost.objects.Where(g => g.live && g.tag == tag && g.activeInHierarchy).ToArray();
    }

    public class Component : Object
    {
        GameObject go;
        internal bool awoken, started, startQueued;
        public GameObject gameObject { get => go; internal set => go = value; }
        public override string name { get => go?.name; set => go.name = value; }
        public Transform transform => go.transform;
        public string tag { get => go.tag; set => go.tag = value; }
        public bool CompareTag(string t) => go.tag == t;
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => go.GetComponentsInChildren(type, includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
        internal virtual bool isOn => true;
    }

    public class Behaviour : Component
    {
        internal bool on = true;
        public bool enabled
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                if (!awoken || !gameObject.live || !gameObject.activeInHierarchy) return;
                if (value) EngineHost.Enable(this); else EngineHost.Disable(this);
            }
        }
        public bool isActiveAndEnabled => on && gameObject.activeInHierarchy;
        internal override bool isOn => on;
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var s = (ScriptableObject)Activator.CreateInstance(type, true);
            EngineHost.Call(s, "Awake");
            EngineHost.Call(s, "OnEnable");
            return s;
        }
    }

    // Instantiate: copies an object with its children and components. Fields are copied by reflection;
    // references into the copied hierarchy are pointed at the copy, others stay.
    static class Cloner
    {
        static readonly HashSet<Type> engineTypes = new HashSet<Type>
            { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(object) };
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>();
            var src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                var o = (Object)New(original.GetType());
                CopyFields(original, o, map, 0);
                o.name = original.name + "(Clone)";
                return o;
            }
            var copy = CopyTree(src, null, map);
            foreach (var kv in map)
                if (kv.Key is Component c) CopyFields(c, kv.Value, map, 0);
            copy.name = src.name + "(Clone)";
            copy.transform.lp = position ?? src.transform.position;
            copy.transform.lr = rotation ?? src.transform.rotation;
            if (copy.activeInHierarchy) EngineHost.Activate(copy);
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.name, false) { tag = src.tag, layer = src.layer, active = src.active };
            map[src] = g;
            var st = src.transform;
            var t = st is RectTransform ? g.transform.ToRect() : g.transform;
            t.lp = st.lp; t.lr = st.lr; t.ls = st.ls;
            if (parent != null) { t.par = parent; parent.children.Add(t); }
            map[st] = t;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var n = (Component)New(c.GetType());
                n.gameObject = g;
                if (c is Behaviour b) ((Behaviour)n).on = b.on;
                g.components.Add(n);
                map[c] = n;
            }
            foreach (var ch in st.children) CopyTree(ch.gameObject, t, map);
            return g;
        }

        static object New(Type t) => t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
            ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            // Every instance field not marked NonSerialized is copied, including private fields
            // without SerializeField, readonly fields and auto-property backing fields. Unity's
            // Instantiate carries only serialized fields, so in Unity those other fields keep the
            // values the new object starts with.
            for (var t = src.GetType(); t != null && !engineTypes.Contains(t); t = t.BaseType)
                foreach (var f in t.GetFields(Fields))
                    if (!f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsLiteral && TryCopy(f.GetValue(src), map, depth, out var v)) f.SetValue(dst, v);
        }

        // Values a Unity copy would carry: engine objects (remapped), plain values, arrays, lists and
        // [Serializable] or engine classes (copied deep). Other references (dictionaries, delegates on
        // scripts, runtime helpers) keep what the copy's constructor gave them.
        static bool TryCopy(object v, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = v;
            // A null field stays null in the copy here. Unity's serializer does not keep null for
            // a field of a plain serializable class and gives the copy a new instance instead.
            if (v == null) return true;
            if (v is Object o) { result = o is null || !map.TryGetValue(o, out var m) ? o : m; return true; }
            var type = v.GetType();
            if (type.IsValueType || v is string || v is Type) return true;
            if (v is YieldInstruction || v is CustomYieldInstruction) return false;
            // A delegate nested in a copied array, list or class is shared with the copy here,
            // while Unity's serializer carries no plain delegate field at any depth.
            if (v is Delegate) return depth > 0;
            if (depth > 8) return false;
            if (v is Array a)
            {
                var na = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) if (TryCopy(a.GetValue(i), map, depth + 1, out var e)) na.SetValue(e, i);
                result = na;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (System.Collections.IList)Activator.CreateInstance(type);
                foreach (var item in (System.Collections.IList)v) nl.Add(TryCopy(item, map, depth + 1, out var e) ? e : null);
                result = nl;
                return true;
            }
            var ns = type.Namespace ?? "";
            if (ns.StartsWith("System") || !(type.IsDefined(typeof(SerializableAttribute), false) || ns.StartsWith("UnityEngine"))) return false;
            var n = New(type);
            CopyFields(v, n, map, depth + 1);
            result = n;
            return true;
        }
    }
}
