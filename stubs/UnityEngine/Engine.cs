// Stand-in for the Unity player loop: the one static world of objects, scene loading, script messages
// (Awake, Start, FixedUpdate, Update, OnDestroy, OnTriggerEnter2D), coroutines, Destroy and Instantiate.
// The host (example/) drives it with Step() and builds the scenes registered in Scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Engine
    {
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>(StringComparer.OrdinalIgnoreCase);
        public static readonly List<string> SceneOrder = new List<string>();
        public static readonly Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>();
        public static event Action FrameStarted;
        public static string PendingScene, LoadedScene;
        public static bool QuitRequested;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float at)> delayed = new List<(Object, float)>();
        static readonly List<Object> pending = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        static bool building;
        internal static bool unloading;
        static float fixedTime;

        static bool InScene(GameObject g) => !g.destroyed && !g.transform.root.gameObject.isPrefab;
        internal static IEnumerable<GameObject> Live() => objects.Where(InScene).ToList();

        public static GameObject Prefab(GameObject go)
        {
            go.isPrefab = true;
            Prefabs[go.name] = go;
            return go;
        }

        public static void Reset()
        {
            foreach (GameObject g in objects) { g.destroyed = true; g.components.ForEach(c => c.destroyed = true); }
            objects.Clear(); coroutines.Clear(); delayed.Clear(); pending.Clear(); touching.Clear(); Prefabs.Clear();
            PendingScene = LoadedScene = null;
            QuitRequested = false;
            Time.Reset();
            fixedTime = 0;
            Input.Reset();
            CnControls.CnInputManager.SetAxis(0, 0);
            AudioListener.volume = 1;
            PlayerPrefs.Load();
        }

        // Runs a script message by name if the script has it; an exception is printed and the frame goes on.
        internal static void Call(Component target, string message, params object[] args)
        {
            Type type = target.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo m))
            {
                for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                        null, args.Select(a => a.GetType()).ToArray(), null);
                messages[(type, message)] = m;
            }
            if (m == null) return;
            try
            {
                if (m.Invoke(target, args) is IEnumerator routine) StartCoroutine((MonoBehaviour)target, routine);
            }
            catch (TargetInvocationException e) { Console.WriteLine("ERROR " + e.InnerException.Message); }
        }

        // Awake for every script of go's active hierarchy that hasn't had it, unless a scene is being built.
        internal static void Awaken(GameObject go)
        {
            if (building || !InScene(go) || !go.activeInHierarchy) return;
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList())
                if (!b.awoken && !b.destroyed) { b.awoken = true; Call(b, "Awake"); }
            foreach (Transform c in go.transform.children.ToList()) Awaken(c.gameObject);
        }

        internal static void StopCoroutines()
        {
            coroutines.RemoveAll(c => !c.owner.gameObject.activeInHierarchy);
        }

        internal static void Keep(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.keep = true;
        }

        public static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            Resume(c);
            if (!c.done) coroutines.Add(c);
            return c;
        }

        static void Resume(Coroutine c)
        {
            c.frame = Time.frameCount;
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Console.WriteLine("ERROR " + e.Message); more = false; }
            if (!more) { c.done = true; return; }
            object y = c.routine.Current;
            if (y is IEnumerator inner) y = StartCoroutine(c.owner, inner);
            c.waitingFor = y;
            if (y is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
        }

        static bool Ready(Coroutine c) => c.frame < Time.frameCount && c.waitingFor switch
        {
            WaitForSeconds _ => Time.time >= c.resumeAt - 1e-5f,
            WWW w => w.isDone,
            Coroutine other => other.done,
            _ => true
        };

        public static void Destroy(Object obj, float t)
        {
            if (obj is null || obj.destroyed) return;
            if (t > 0) delayed.Add((obj, Time.time + t));
            else if (!pending.Contains(obj)) pending.Add(obj);
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                go.destroyed = true;
                foreach (Component c in go.components.ToList()) DestroyNow(c);
                go.transform.parentT?.children.Remove(go.transform);
                objects.Remove(go);
            }
            else if (obj is Component c)
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                coroutines.RemoveAll(r => r.owner == c);
                if (c is MonoBehaviour b && b.awoken) Call(b, "OnDestroy");
            }
        }

        static void FlushDestroys()
        {
            foreach (var d in delayed.Where(d => d.at <= Time.time + 1e-5f).ToList()) { delayed.Remove(d); Destroy(d.obj, 0); }
            while (pending.Count > 0)
            {
                Object o = pending[0];
                pending.RemoveAt(0);
                DestroyNow(o);
            }
        }

        public static void LoadScene(string name)
        {
            PendingScene = null;
            if (!Scenes.TryGetValue(name, out Action build)) { Console.WriteLine("ERROR no scene " + name); return; }
            unloading = true;
            for (int pass = 0; pass < 3; pass++)
                foreach (GameObject g in Live().Where(g => g.transform.parent is null && !g.keep)) DestroyNow(g);
            unloading = false;
            pending.Clear();
            delayed.RemoveAll(d => d.obj.destroyed);
            touching.Clear();
            LoadedScene = SceneOrder.FirstOrDefault(s => string.Equals(s, name, StringComparison.OrdinalIgnoreCase)) ?? name;
            int first = objects.Count;
            building = true;
            try { build(); } finally { building = false; }
            foreach (GameObject g in objects.Skip(first).ToList()) Awaken(g);
            FlushDestroys();
            Console.WriteLine("[scene] " + LoadedScene);
        }

        public static T Instantiate<T>(T original, Vector3? position, Quaternion? rotation) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = Clone(source, null, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            if (position.HasValue) copy.transform.position = position.Value;
            if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            Awaken(copy);
            return (T)map[original];
        }

        static GameObject Clone(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            // The copy keeps the source's name, whereas Unity's Instantiate appends (Clone) to it.
            var copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0])
            { tag = source.tag, layer = source.layer };
            copy.SetActiveQuiet(source.activeSelf);
            Transform t = copy.transform, s = source.transform;
            if (parent != null) { t.parentT = parent; parent.children.Add(t); }
            t.localPosition = s.localPosition; t.localRotation = s.localRotation; t.localScale = s.localScale;
            map[source] = copy; map[s] = t;
            foreach (Component c in source.components.Where(c => !(c is Transform)))
            {
                var n = (Component)Activator.CreateInstance(c.GetType());
                copy.Attach(n);
                map[c] = n;
            }
            foreach (Transform child in s.children) Clone(child.gameObject, t, map);
            return copy;
        }

        // Copies what Unity serialises: every field of engine types, public and [SerializeField] fields of scripts,
        // remapping references into the copied hierarchy (arrays included).
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
            {
                bool engineType = t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Fields of generic reference types, such as List<T>, are skipped, so the copy
                    // keeps whatever its constructor gave it, whereas Unity serialises List<T>
                    // fields of serialisable types and copies their contents.
                    if (f.IsNotSerialized || f.IsInitOnly || (f.FieldType.IsGenericType && !f.FieldType.IsValueType)) continue;
                    if (!engineType && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    object v = f.GetValue(from);
                    if (v is Object o && map.TryGetValue(o, out Object mapped)) v = mapped;
                    else if (v is Array a && !(v is string))
                    {
                        var arr = (Array)a.Clone();
                        for (int i = 0; i < arr.Length; i++)
                            if (arr.GetValue(i) is Object e && map.TryGetValue(e, out Object m)) arr.SetValue(m, i);
                        v = arr;
                    }
                    // A field holding an instance of a plain serialisable class gets that same
                    // instance in both original and copy, whereas Unity serialises such a field
                    // and gives the copy its own instance.
                    f.SetValue(to, v);
                }
            }
        }

        static List<MonoBehaviour> Running() => Live().Where(g => g.activeInHierarchy)
            .SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.enabled && b.awoken).ToList();

        static void Each(string message)
        {
            foreach (MonoBehaviour b in Running())
                if (b.started && !b.destroyed && b.enabled && b.gameObject.activeInHierarchy) Call(b, message);
        }

        // One frame: 0.02 s of unscaled time.
        public static void Step()
        {
            Time.Advance();
            // As in Unity, pending Starts run before the frame's first Update, where TNManager reads its packets.
            foreach (MonoBehaviour b in Running().Where(b => !b.started)) { b.started = true; Call(b, "Start"); }
            try { FrameStarted?.Invoke(); } catch (Exception e) { Console.WriteLine("ERROR " + e.Message); }
            fixedTime += Time.deltaTime;
            while (fixedTime >= Time.fixedDeltaTime - 1e-6f)
            {
                fixedTime -= Time.fixedDeltaTime;
                float dt = Time.deltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Each("FixedUpdate");
                Physics2D.Simulate(Time.fixedDeltaTime);
                Triggers();
                Time.deltaTime = dt;
            }
            // Step itself sends running scripts only FixedUpdate and Update, whereas Unity also
            // sends LateUpdate after Update every frame.
            Each("Update");
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.done || !coroutines.Contains(c)) continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { coroutines.Remove(c); continue; }
                if (!Ready(c)) continue;
                Resume(c);
                if (c.done) coroutines.Remove(c);
            }
            FlushDestroys();
            Input.EndFrame();
            if (PendingScene != null) LoadScene(PendingScene);
        }

        static void Triggers()
        {
            var cols = Live().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider2D>())
                .Where(c => c.enabled).Select(c => (c, body: c.attachedRigidbody)).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider2D a = cols[i].c, b = cols[j].c;
                    // Colliders of one body, or both without a body, never trigger.
                    if (a.gameObject == b.gameObject || cols[i].body == cols[j].body || !a.Overlaps(b)) continue;
                    now.Add((a, b));
                    if (touching.Contains((a, b))) continue;
                    foreach (MonoBehaviour s in a.gameObject.components.OfType<MonoBehaviour>().ToList()) Call(s, "OnTriggerEnter2D", b);
                    foreach (MonoBehaviour s in b.gameObject.components.OfType<MonoBehaviour>().ToList()) Call(s, "OnTriggerEnter2D", a);
                }
            touching = now;
        }
    }

    public sealed partial class GameObject
    {
        internal void SetActiveQuiet(bool value) => active = value;
    }
}

namespace UnityEngine
{
    public static partial class Engine
    {
        // For the host: the scene object with this name, active ones first, inactive ones too.
        public static GameObject Named(string name) => Live().Where(g => g.name == name).OrderBy(g => !g.activeInHierarchy).FirstOrDefault();
    }
}
