// Stand-in for the Unity engine (not Unity's API): the small frame loop that a host program drives,
// and the script messages (Awake, OnEnable, Start, Update, ...) it calls by reflection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        static bool loading;

        // The scene's objects, in the order they were made.
        public static IReadOnlyList<GameObject> Objects => objects;
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        // Between BeginLoad and EndLoad objects are built and wired as a scene file holds them;
        // EndLoad then wakes the active ones, as loading a scene does.
        public static void BeginLoad() => loading = true;

        public static void EndLoad()
        {
            loading = false;
            foreach (var go in objects.Where(o => o.transform.parent == null).ToList())
                if (go.activeInHierarchy) Walk(go, true);
        }

        // One frame of the given length: Start, Update, coroutines, then the destroys.
        public static void RunFrame(float seconds)
        {
            Time.deltaTime = seconds * Time.timeScale;
            foreach (var b in LiveBehaviours())
                if (!b.started && Live(b)) { b.started = true; Send(b, "Start"); }
            foreach (var b in LiveBehaviours())
                if (b.started && Live(b)) Send(b, "Update");
            foreach (var mb in LiveBehaviours().OfType<MonoBehaviour>())
                if (mb.gameObject.activeInHierarchy) mb.RunCoroutines();
            DestroyPending();
        }

        public static void DestroyPending()
        {
            while (pendingDestroy.Count > 0)
            {
                var batch = pendingDestroy.ToList();
                pendingDestroy.Clear();
                foreach (var obj in batch) DestroyNow(obj);
            }
        }

        // Every script gets OnApplicationQuit, as at the end of the program.
        public static void Quit()
        {
            foreach (var go in objects.ToList())
                foreach (var c in go.components.ToList()) Send(c, "OnApplicationQuit");
        }

        // Destroys the whole scene, for a host that loads a new one.
        public static void Reset()
        {
            foreach (var go in objects.Where(o => o.transform.parent == null).ToList()) DestroyNow(go);
            objects.Clear();
            pendingDestroy.Clear();
            Time.timeScale = 1;
        }

        // Calls the named message on the component, private ones included, when it has one.
        internal static void Send(Component c, string message, params object[] args)
        {
            var key = (c.GetType(), message, args.Length);
            if (!methods.TryGetValue(key, out var method))
            {
                for (var t = c.GetType(); t != null && method == null; t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
                methods[key] = method;
            }
            try
            {
                method?.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        internal static void Activate(Component c)
        {
            if (loading) return;
            if (!c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake");
            }
            if (c is Behaviour b && b.enabled && c) Send(c, "OnEnable");
        }

        static void Deactivate(Component c)
        {
            if (!c.awoken) return;
            if (c is Behaviour b && b.enabled) Send(c, "OnDisable");
            if (c is MonoBehaviour mb) mb.StopAllCoroutines();
        }

        internal static void HierarchyChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now != wasActive) Walk(go, now);
        }

        // OnEnable or OnDisable on the object's components and on its active children.
        static void Walk(GameObject go, bool enable)
        {
            foreach (var c in go.components.ToList())
                if (enable) Activate(c); else Deactivate(c);
            foreach (var child in go.transform.children.ToList())
                if (child.gameObject.activeSelf) Walk(child.gameObject, enable);
        }

        // A destroyed GameObject takes its children.
        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Walk(go, false);
                var all = new List<GameObject>();
                Collect(go, all);
                foreach (var o in all)
                {
                    foreach (var c in o.components.ToList())
                    {
                        if (c.awoken) Send(c, "OnDestroy");
                        c.destroyed = true;
                    }
                    o.destroyed = true;
                    objects.Remove(o);
                }
                go.transform.parent?.children.Remove(go.transform);
            }
            else if (obj is Component c)
            {
                if (c.gameObject.activeInHierarchy) Deactivate(c);
                if (c.awoken) Send(c, "OnDestroy");
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
        }

        static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (var child in go.transform.children) Collect(child.gameObject, all);
        }

        static bool Live(Behaviour b) => b && b.enabled && b.gameObject.activeInHierarchy;

        static List<Behaviour> LiveBehaviours() =>
            objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<Behaviour>().Where(Live).ToList();
    }
}
