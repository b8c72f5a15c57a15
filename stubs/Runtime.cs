// Stand-in for the Unity engine's player loop and scene management: scenes built by host-registered builders,
// the frame loop (FixedUpdate, physics, Update, coroutines, Invoke, LateUpdate, rendering, destroys), copying on Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal class SceneData
    {
        public string name;
        public int handle;
        public readonly List<GameObject> roots = new List<GameObject>();
    }

    /// <summary>The host's handle on the engine: scene builders, assets and the frame loop.</summary>
    public static class Runtime
    {
        internal static readonly List<SceneData> scenes = new List<SceneData>();
        internal static readonly SceneData dontDestroy = new SceneData { name = "DontDestroyOnLoad", handle = -1 };
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<(bool load, SceneData scene, LoadSceneMode mode)> sceneOps = new List<(bool, SceneData, LoadSceneMode)>();
        static SceneData building;
        static int assetDepth, handles;
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal class Invocation { public MonoBehaviour owner; public string method; public float at, rate; }

        public static void RegisterScene(string name, Action build) => builders[name] = build;
        public static GameObject[] PersistentRoots() => dontDestroy.roots.Where(r => !r.destroyed).ToArray();

        /// <summary>Builds objects that belong to no scene (prefabs, bundle assets): they get no messages.</summary>
        public static T Asset<T>(Func<T> build)
        {
            assetDepth++;
            try { return build(); } finally { assetDepth--; }
        }

        internal static void Register(GameObject go)
        {
            version++;
            go.sceneData = assetDepth > 0 ? null : building ?? scenes.FirstOrDefault() ?? dontDestroy;
            go.sceneData?.roots.Add(go);
        }

        internal static void Detach(GameObject go)
        {
            version++;
            go.sceneData?.roots.Remove(go);
            go.transform.parent?.children.Remove(go.transform);
        }

        internal static void MoveToScene(GameObject go, SceneData scene)
        {
            if (go == null || go.transform.parent != null) return;
            version++;
            go.sceneData?.roots.Remove(go);
            go.sceneData = scene;
            scene.roots.Add(go);
        }

        internal static AsyncOperation RequestLoad(string name, LoadSceneMode mode)
        {
            if (!builders.ContainsKey(name))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            if (mode == LoadSceneMode.Single) foreach (var s in scenes) sceneOps.Add((false, s, mode));
            var data = new SceneData { name = name, handle = ++handles };
            scenes.Add(data);
            version++;
            sceneOps.Add((true, data, mode));
            return new AsyncOperation();
        }

        internal static AsyncOperation RequestUnload(SceneData data)
        {
            sceneOps.Add((false, data, LoadSceneMode.Additive));
            return new AsyncOperation();
        }

        static void RunSceneOps()
        {
            var ops = sceneOps.ToList();
            sceneOps.Clear();
            foreach (var (load, data, mode) in ops)
            {
                if (load)
                {
                    building = data;
                    try { builders[data.name](); } finally { building = null; }
                    foreach (var root in data.roots.ToList()) Refresh(root, true);
                    SceneManager.OnLoaded(new Scene(data), mode);
                }
                else if (scenes.Contains(data))
                {
                    foreach (var root in data.roots.ToList()) DestroyNow(root);
                    scenes.Remove(data);
                    version++;
                    SceneManager.OnUnloaded(new Scene(data));
                }
            }
        }

        internal static List<GameObject> Tree(GameObject go, bool skipInactiveChildren = false, List<GameObject> into = null)
        {
            into ??= new List<GameObject>();
            into.Add(go);
            foreach (var c in go.transform.children)
                if (!c.destroyed && (!skipInactiveChildren || c.gameObject.activeSelf)) Tree(c.gameObject, skipInactiveChildren, into);
            return into;
        }

        /// <summary>Counts changes to what exists and what is active, so lists of objects are made again only after one.</summary>
        internal static int version;
        static int allVersion = -1;
        static List<GameObject> all;

        internal static List<GameObject> AllObjects()
        {
            if (allVersion == version) return all;
            all = new List<GameObject>();
            foreach (var scene in new[] { dontDestroy }.Concat(scenes))
                foreach (var root in scene.roots)
                    if (!root.destroyed) Tree(root, false, all);
            allVersion = version;
            return all;
        }

        internal static IEnumerable<Object> Find(Type type) => type == typeof(GameObject)
            ? AllObjects().Where(g => g.activeInHierarchy)
            : AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.Live).Where(type.IsInstanceOfType);

        static readonly Dictionary<Type, int> orders = new Dictionary<Type, int>();
        static int Order(Component c) => orders.TryGetValue(c.GetType(), out int o) ? o
            : orders[c.GetType()] = c.GetType().GetCustomAttribute<DefaultExecutionOrder>()?.order ?? 0;

        internal static List<MonoBehaviour> Behaviours() =>
            AllObjects().SelectMany(g => g.Live.OfType<MonoBehaviour>()).Where(m => m.live).OrderBy(Order).ToList();

        /// <summary>Brings Awake, OnEnable and OnDisable up to date with the objects' active and enabled state.</summary>
        internal static void Refresh(GameObject go, bool recursive)
        {
            version++;
            if (building != null || !go.inWorld) return;
            foreach (var g in recursive ? Tree(go) : new List<GameObject> { go })
                foreach (var mb in g.Live.OfType<MonoBehaviour>().OrderBy(Order).ToList())
                {
                    bool active = g.activeInHierarchy && !mb.destroyed;
                    if (active && !mb.awoken) { mb.awoken = true; Send(mb, "Awake"); }
                    bool shouldLive = active && mb.enabledValue && !mb.destroyed;
                    if (shouldLive && !mb.live) { mb.live = true; Send(mb, "OnEnable"); }
                    else if (!shouldLive && mb.live) { mb.live = false; Send(mb, "OnDisable"); }
                }
        }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>The message's method as Unity finds it: on the most derived class that declares it, private ones too.</summary>
        internal static MethodInfo Message(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var found)) return found;
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && !m.IsGenericMethodDefinition);
                if (found != null) break;
            }
            return methods[(type, name)] = found;
        }

        /// <summary>Calls a message; an exception is logged and the loop goes on.</summary>
        public static bool Send(MonoBehaviour mb, string name, params object[] args)
        {
            var m = Message(mb.GetType(), name);
            if (m == null) return false;
            var ps = m.GetParameters();
            try
            {
                m.Invoke(mb, ps.Length == 0 ? null : args.Concat(ps.Skip(args.Length).Select(p => p.DefaultValue)).Take(ps.Length).ToArray());
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return true;
        }

        internal static void SendAll(GameObject go, string name, params object[] args)
        {
            foreach (var mb in go.Live.OfType<MonoBehaviour>().ToList()) Send(mb, name, args);
        }

        internal static bool Step(Coroutine c)
        {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); return false; }
            // Only WaitForSeconds delays a coroutine; any other yielded value resumes it next
            // frame, a nested coroutine too, whereas Unity waits for a yielded coroutine to
            // finish.
            c.until = c.routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
            return more;
        }

        static void StartPending()
        {
            foreach (var mb in Behaviours().Where(m => !m.started))
            {
                mb.started = true;
                Send(mb, "Start");
            }
        }

        static void Each(string message)
        {
            foreach (var mb in Behaviours()) if (mb.live) Send(mb, message);
        }

        /// <summary>One frame of the player loop.</summary>
        public static void Frame()
        {
            RunSceneOps();
            Time.frameCount++;
            // Every frame lasts a fixed sixtieth of a second scaled by timeScale, and FixedUpdate
            // runs once per frame with that same step; Unity measures frame time and runs
            // FixedUpdate zero or more times at fixedDeltaTime.
            Time.deltaTime = Time.timeScale / 60f;
            Time.time += Time.deltaTime;
            StartPending();
            if (Time.timeScale > 0)
            {
                Each("FixedUpdate");
                Physics.Step(Time.deltaTime);
            }
            StartPending();
            Each("Update");
            UnityEngine.AI.NavMeshAgent.StepAll(Time.deltaTime);
            foreach (var c in coroutines.ToList())
            {
                if (!coroutines.Contains(c) || c.frame == Time.frameCount || Time.time < c.until) continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy || !Step(c)) coroutines.Remove(c);
            }
            foreach (var i in invokes.ToList())
            {
                if (!invokes.Contains(i) || Time.time < i.at) continue;
                if (i.owner.destroyed) { invokes.Remove(i); continue; }
                if (i.rate < 0) invokes.Remove(i); else i.at += i.rate;
                Send(i.owner, i.method);
            }
            Each("LateUpdate");
            Camera.RenderAll();
            // Destroyed objects go only after rendering, so this frame's cameras still see them;
            // Unity destroys them after the Update loop, before rendering.
            foreach (var o in pendingDestroy.ToList()) DestroyNow(o);
            pendingDestroy.Clear();
            Input.down.Clear();
        }

        /// <summary>The end of the program: every behaviour gets OnApplicationQuit.</summary>
        public static void Shutdown()
        {
            foreach (var mb in Behaviours()) Send(mb, "OnApplicationQuit");
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            version++;
            if (o is Component c)
            {
                if (c is MonoBehaviour mb) { if (mb.live) { mb.live = false; Send(mb, "OnDisable"); } if (mb.awoken) Send(mb, "OnDestroy"); }
                c.destroyed = true;
                return;
            }
            // A material or another asset is only marked destroyed.
            if (!(o is GameObject go)) { o.destroyed = true; return; }
            var tree = Tree(go);
            foreach (var mb in tree.SelectMany(g => g.Live.OfType<MonoBehaviour>()).ToList())
                if (mb.live) { mb.live = false; Send(mb, "OnDisable"); }
            foreach (var mb in tree.SelectMany(g => g.Live.OfType<MonoBehaviour>()).ToList())
                if (mb.awoken) Send(mb, "OnDestroy");
            foreach (var g in tree) { g.destroyed = true; foreach (var comp in g.components) comp.destroyed = true; }
            Detach(go);
        }

        /// <summary>Instantiate: copies the object and its children as Unity's serializer does.</summary>
        internal static T Copy<T>(T original, Vector3? position, Quaternion? rotation) where T : Object
        {
            var source = (original as Component)?.gameObject ?? original as GameObject;
            var map = new Dictionary<object, object>();
            void Clone(GameObject from, Transform parent)
            {
                var to = new GameObject(from.name) { tag = from.tag, layer = from.layer, hideFlags = from.hideFlags };
                if (parent != null) to.transform.SetParent(parent, false);
                map[from] = to;
                map[from.transform] = to.transform;
                foreach (var c in from.components.Skip(1).Where(c => !c.destroyed))
                {
                    var n = (Component)Activator.CreateInstance(c.GetType(), true);
                    n.gameObject = to;
                    n.enabledValue = c.enabledValue;
                    to.components.Add(n);
                    map[c] = n;
                }
                foreach (Transform child in from.transform) Clone(child.gameObject, to.transform);
                if (!from.activeSelf) to.SetActive(false);
            }
            int depth = assetDepth;
            assetDepth = 1;
            try { Clone(source, null); } finally { assetDepth = depth; }
            foreach (var pair in map.ToList())
            {
                if (pair.Key is Transform ft) { var tt = (Transform)pair.Value; tt.localPosition = ft.localPosition; tt.localRotation = ft.localRotation; tt.localScale = ft.localScale; if (tt is RectTransform r) r.sizeDelta = ((RectTransform)ft).sizeDelta; continue; }
                if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
            }
            var root = (GameObject)map[source];
            root.name += "(Clone)";
            if (position.HasValue) { root.transform.localPosition = position.Value; root.transform.localRotation = rotation.Value; }
            root.sceneData = assetDepth > 0 ? null : building ?? scenes.FirstOrDefault();
            root.sceneData?.roots.Add(root);
            Refresh(root, true);
            return original is Component ? (T)map[original] : (T)(Object)root;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (var t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool engine = t.Namespace?.StartsWith("UnityEngine") == true;
                    bool serialized = engine ? !f.IsDefined(typeof(NonSerializedAttribute)) && f.Name != "<gameObject>k__BackingField"
                        : (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && Serializable(f.FieldType);
                    if (t == typeof(MonoBehaviour) || t == typeof(Component) || !serialized) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
        }

        /// <summary>Unity's serializer leaves no serialized string, list or array null.</summary>
        internal static void InitSerialized(Component c)
        {
            for (var t = c.GetType(); t != null && t.Namespace?.StartsWith("UnityEngine") != true; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsDefined(typeof(NonSerializedAttribute)) || f.GetValue(c) != null) continue;
                    if (f.FieldType == typeof(string)) f.SetValue(c, "");
                    else if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                    else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(f.FieldType));
                }
        }

        static bool Serializable(Type t) =>
            t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t) || t.IsDefined(typeof(SerializableAttribute), false)
            || (t.IsArray && Serializable(t.GetElementType())) || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]));

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (v is Array a)
            {
                var n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map), i);
                return n;
            }
            if (v is IDictionary d)
            {
                var n = (IDictionary)Activator.CreateInstance(v.GetType());
                foreach (DictionaryEntry e in d) n[e.Key] = e.Value;
                return n;
            }
            if (v is IList l && v.GetType().IsGenericType)
            {
                var n = (IList)Activator.CreateInstance(v.GetType());
                foreach (var e in l) n.Add(CopyValue(e, map));
                return n;
            }
            // Instances of other [Serializable] classes end up shared by reference between
            // original and copy; Unity's serializer gives the copy its own instance.
            return v;
        }
    }

    public class AsyncOperation
    {
        /// <summary>
        /// Nothing in this stub sets isDone, so it stays false; Unity sets it to true once the
        /// operation completes.
        /// </summary>
        public bool isDone;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal SceneData data;
        internal Scene(SceneData data) { this.data = data; }
        public string name => data?.name;
        public int handle => data?.handle ?? 0;
        public bool isLoaded => data != null && Runtime.scenes.Contains(data);
        public GameObject[] GetRootGameObjects() => data.roots.Where(r => !r.destroyed).ToArray();
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        internal static void OnLoaded(Scene s, LoadSceneMode m) => sceneLoaded?.Invoke(s, m);
        internal static void OnUnloaded(Scene s) => sceneUnloaded?.Invoke(s);

        public static int sceneCount => Runtime.scenes.Count;
        public static Scene GetSceneAt(int index) => new Scene(Runtime.scenes[index]);
        public static Scene GetActiveScene() => new Scene(Runtime.scenes.FirstOrDefault());
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Runtime.RequestLoad(sceneName, mode);
        public static AsyncOperation UnloadSceneAsync(Scene scene) => Runtime.RequestUnload(scene.data);
    }
}
