// Stand-in for the Unity player loop: EngineHost runs frames, lifecycle messages, destroys and scene loads for a host program (no engine here).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class Physics
    {
        static partial void StepTriggers();
        /// <summary>
        /// The fixed step only runs StepTriggers, a partial method that compiles to nothing when no
        /// part implements it; Unity's fixed step also simulates rigidbodies and collisions.
        /// </summary>
        internal static void FixedStep() { StepTriggers(); }
    }

    public static class EngineHost
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();   // live scene objects, creation order
        static readonly List<Component> awake = new List<Component>();               // awoken components, Awake order
        static readonly List<Component> startQueue = new List<Component>();
        static readonly List<(Object obj, double due)> destroyQueue = new List<(Object, double)>();
        static readonly List<GameObject> prefabs = new List<GameObject>();
        internal static readonly List<string> sceneNames = new List<string>();
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static string pendingScene;
        static int loading;   // >0 while a scene builder runs: Awake/OnEnable wait until it returns

        public static bool QuitRequested { get; set; }

        public static void Reset()
        {
            // The last run's live objects are destroyed as at the end of play (OnDisable, OnDestroy);
            // all its objects compare equal to null from now on.
            foreach (var root in RootObjects) Object.Destroy(root);
            RunDestroys();
            foreach (var root in objects.Concat(prefabs).ToList())
                foreach (var t in root.GetComponentsInChildren<Transform>(true))
                {
                    foreach (var c in t.gameObject.components) c.destroyed = true;
                    t.gameObject.destroyed = true;
                }
            objects.Clear(); prefabs.Clear(); awake.Clear(); startQueue.Clear(); destroyQueue.Clear();
            sceneNames.Clear(); builders.Clear();
            pendingScene = null; loading = 0; QuitRequested = false;
            SceneManager.active = default;
            Time.Reset(); Input.Reset(); Resources.Reset(); PlayerPrefs.Reset();
            MonoBehaviour.ResetScheduler();
        }

        public static void RegisterScene(string name, Action build)
        {
            if (!sceneNames.Contains(name)) sceneNames.Add(name);
            builders[name] = build;
        }

        public static void LoadScene(string name) => LoadSceneNow(name);

        public static IEnumerable<GameObject> RootObjects => objects.Where(g => g.live && g.transform.parent == null).ToList();

        // A prefab: lives outside every scene, gets no lifecycle calls, is not found by Find; Instantiate makes live copies.
        public static GameObject CreatePrefab(string name, Transform parent = null)
        {
            var go = new GameObject(name, true);
            prefabs.Add(go);
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        public static void RunFrame(float deltaTime)
        {
            Time.BeginFrame(deltaTime);
            RunStarts();   // Start comes before a component's first FixedUpdate too
            while (Time.fixedNow + Time.fixedDeltaTime <= Time.now + 1e-6)
            {
                Time.fixedNow += Time.fixedDeltaTime;
                Time.inFixedStep = true;
                try { Dispatch(m => m.FixedUpdate); Physics.FixedStep(); }
                catch (Exception e) { Debug.LogException(e); }
                finally { Time.inFixedStep = false; }
                MonoBehaviour.Resume(MonoBehaviour.Phase.Fixed);
            }
            RunStarts();
            Dispatch(m => m.Update);
            MonoBehaviour.Resume(MonoBehaviour.Phase.Update);
            foreach (var c in awake.ToArray())
                if (c is Animator a && !a.destroyed && a.isOn && a.gameObject.activeInHierarchy) a.Step(Time.deltaTime);
            Dispatch(m => m.LateUpdate);
            MonoBehaviour.Resume(MonoBehaviour.Phase.EndOfFrame);
            RunDestroys();
            if (pendingScene != null) { var s = pendingScene; pendingScene = null; LoadSceneNow(s); }
            Input.EndFrame();
        }

        // ---- messages, found by reflection (private too) and cached per type ----
        internal sealed class Messages { public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy; }
        static readonly Dictionary<Type, Messages> cache = new Dictionary<Type, Messages>();
        static Messages Msg(Type t)
        {
            if (cache.TryGetValue(t, out var m)) return m;
            MethodInfo F(string n) => FindMethod(t, n, 0);
            return cache[t] = new Messages
            {
                Awake = F("Awake"), OnEnable = F("OnEnable"), Start = F("Start"), Update = F("Update"),
                LateUpdate = F("LateUpdate"), FixedUpdate = F("FixedUpdate"), OnDisable = F("OnDisable"), OnDestroy = F("OnDestroy"),
            };
        }

        internal static MethodInfo FindMethod(Type t, string name, int args = -1)
        {
            const BindingFlags f = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (; t != null && t != typeof(Object); t = t.BaseType)
                foreach (var mi in t.GetMethods(f))
                    if (mi.Name == name && !mi.IsGenericMethodDefinition && (args < 0 || mi.GetParameters().Length == args)) return mi;
            return null;
        }

        // Calls a method; an exception is logged and does not stop the frame.
        internal static object Call(object target, MethodInfo m, params object[] args)
        {
            if (m == null) return null;
            try { return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null); }
            catch (Exception e) { Debug.LogException(e); return null; }
        }
        internal static object Call(object target, string name) => Call(target, FindMethod(target.GetType(), name, 0));

        // Sends a message to every MonoBehaviour on the object (for the physics/render stand-ins: OnTriggerEnter etc.).
        internal static void Send(GameObject go, string name, object arg)
        {
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour && !c.destroyed)
                {
                    var m = arg == null ? null : FindMethod(c.GetType(), name, 1);
                    if (m != null) Call(c, m, arg); else Call(c, FindMethod(c.GetType(), name, 0));
                }
        }

        static void Dispatch(Func<Messages, MethodInfo> pick)
        {
            foreach (var c in awake.ToArray())
            {
                var m = pick(Msg(c.GetType()));
                if (m != null && !c.destroyed && c.started && c.isOn && c.gameObject.activeInHierarchy) Call(c, m);
            }
        }

        static void RunStarts()
        {
            while (startQueue.Count > 0)
            {
                var batch = startQueue.ToArray();
                startQueue.Clear();
                foreach (var c in batch)
                {
                    c.startQueued = false;
                    if (c.destroyed || c.started || !c.isOn || !c.gameObject.activeInHierarchy) continue;
                    c.started = true;
                    if (Call(c, Msg(c.GetType()).Start) is System.Collections.IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
                }
            }
        }

        // ---- activation ----
        internal static void Wake(Component c)
        {
            if (loading > 0 || c.awoken || c.destroyed) return;
            c.awoken = true;
            awake.Add(c);
            Call(c, Msg(c.GetType()).Awake);
            if (!c.destroyed && c.isOn && c.gameObject.activeInHierarchy) Enable(c);
        }
        internal static void Enable(Component c)
        {
            Call(c, Msg(c.GetType()).OnEnable);
            if (!c.started && !c.startQueued) { c.startQueued = true; startQueue.Add(c); }
        }
        internal static void Disable(Component c) => Call(c, Msg(c.GetType()).OnDisable);

        // The object went from inactive to active in the hierarchy: Awake the new, OnEnable the enabled.
        internal static void Activate(GameObject go) => Walk(go, c => { if (!c.awoken) Wake(c); else if (c.isOn) Enable(c); });
        static void WakeTree(GameObject go) => Walk(go, Wake);
        static void Walk(GameObject go, Action<Component> f)
        {
            if (loading > 0) return;
            foreach (var c in go.components.ToArray())
                if (!c.destroyed && go.live && go.activeInHierarchy) f(c);
            foreach (var ch in go.transform.children.ToArray())
                if (go.live && go.activeInHierarchy) Walk(ch.gameObject, f);
        }

        // The object went from active to inactive: OnDisable, and its coroutines stop.
        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c.awoken && c.isOn && !c.destroyed) Disable(c);
                if (c is MonoBehaviour mb) mb.StopAllCoroutines();
            }
            foreach (var ch in go.transform.children.ToArray())
                if (ch.gameObject.activeSelf) Deactivate(ch.gameObject);
        }

        // SetParent moved an object: it takes its new parent's scene/asset state, and its active state may change.
        internal static void Reparented(GameObject go, bool wasActive)
        {
            var p = go.transform.parent;
            bool asset = p != null ? p.gameObject.asset : go.asset;
            if (asset != go.asset)
            {
                if (wasActive) Deactivate(go);
                foreach (var t in go.GetComponentsInChildren<Transform>(true))
                {
                    t.gameObject.asset = asset;
                    if (asset) objects.Remove(t.gameObject); else objects.Add(t.gameObject);
                }
                wasActive = false;
            }
            bool now = go.live && go.activeInHierarchy;
            if (now && !wasActive) Activate(go);
            else if (!now && wasActive) Deactivate(go);
        }

        // ---- destroy ----
        internal static void QueueDestroy(Object o, float t) => destroyQueue.Add((o, Time.now + t));

        static void RunDestroys()
        {
            for (bool any = true; any;)
            {
                any = false;
                foreach (var d in destroyQueue.ToArray())
                    if (d.due <= Time.now) { destroyQueue.Remove(d); DestroyNow(d.obj); any = true; }
            }
            objects.RemoveAll(g => g.destroyed);
            awake.RemoveAll(c => c.destroyed);
        }

        internal static void DestroyNow(Object o)
        {
            if (o == null) return;
            if (o is GameObject go)
            {
                if (go.live && go.activeInHierarchy) Deactivate(go);
                foreach (var t in go.GetComponentsInChildren<Transform>(true))
                    foreach (var c in t.gameObject.components.ToArray())
                    {
                        if (c.awoken) Call(c, Msg(c.GetType()).OnDestroy);
                        c.destroyed = true;
                        if (c is MonoBehaviour mb) mb.CancelAll();
                    }
                foreach (var t in go.GetComponentsInChildren<Transform>(true)) t.gameObject.destroyed = true;
                go.transform.parent?.children.Remove(go.transform);
            }
            else if (o is Transform) Debug.LogError("Can't destroy Transform component of '" + o.name + "'.");
            else if (o is Component c)
            {
                var g = c.gameObject;
                if (c.awoken && c.isOn && g.live && g.activeInHierarchy) Disable(c);
                if (c.awoken) Call(c, Msg(c.GetType()).OnDestroy);
                if (c is MonoBehaviour mb) mb.CancelAll();
                g.components.Remove(c);
                c.destroyed = true;
            }
            else o.destroyed = true;
        }

        internal static IEnumerable<Component> LiveComponents(Type type)
        {
            foreach (var g in objects.ToArray())
                if (g.live && g.activeInHierarchy)
                    foreach (var c in g.components)
                        if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
        }

        // ---- scenes ----
        internal static void LoadSceneNow(string name)
        {
            foreach (var r in RootObjects) if (!r.keep) DestroyNow(r);
            objects.RemoveAll(g => g.destroyed);
            awake.RemoveAll(c => c.destroyed);
            SceneManager.active = new Scene(name, sceneNames.IndexOf(name));
            Time.LevelLoaded();
            // A name with no builder still unloads the old scene and becomes the active, empty
            // scene, where Unity refuses to load a scene it does not know.
            if (!builders.TryGetValue(name, out var build))
            {
                Debug.LogWarning("Scene '" + name + "' has no builder: loaded empty");
                return;
            }
            loading++;
            try { build(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { loading--; }
            foreach (var r in RootObjects) WakeTree(r);
        }
    }
}
