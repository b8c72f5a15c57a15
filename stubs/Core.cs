// Stand-in for the Unity engine's object model and frame loop: Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform, messages, coroutines, Invoke, Time, Input, Debug, Application, Cursor and the attributes src/ uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideAndDontSave = 61 }

    public class Object
    {
        string _name = "";
        internal bool destroyed;
        public HideFlags hideFlags;
        public virtual string name { get => _name; set => _name = value; }

        static bool Dead(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => Dead(a) ? Dead(b) : !Dead(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && Dead(this);
        public override int GetHashCode() => base.GetHashCode();
        /// <summary>
        /// The short type name is printed here; Unity includes the namespace, as in "Cube
        /// (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => $"{name} ({GetType().Name})";

        public static void Destroy(Object obj) { if (obj) Runtime.pendingDestroy.Add(obj); }
        public static void DestroyImmediate(Object obj) { if (obj) Runtime.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object target) => Runtime.MoveToScene((target as Component)?.gameObject ?? target as GameObject, Runtime.dontDestroy);

        public static T Instantiate<T>(T original) where T : Object => Runtime.Copy(original, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Runtime.Copy(original, position, rotation);

        public static Object FindObjectOfType(Type type) => Runtime.Find(type).FirstOrDefault();
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static T[] FindObjectsOfType<T>() where T : Object => Runtime.Find(typeof(T)).Cast<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal SceneData sceneData;
        bool activeSelfValue = true;
        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; }
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            transform = types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            components.Add(transform);
            Runtime.Register(this);
            foreach (Type t in types.Where(t => t != typeof(RectTransform))) AddComponent(t);
        }

        public bool activeSelf => activeSelfValue;
        internal bool inWorld => transform.root.gameObject.sceneData != null;
        public bool activeInHierarchy => activeSelfValue && (transform.parent == null ? sceneData != null : transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (value == activeSelfValue) return;
            activeSelfValue = value;
            Runtime.Refresh(this, true);
        }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            Runtime.InitSerialized(c);
            Runtime.Refresh(this, false);
            return c;
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal IEnumerable<Component> Live => components.Where(c => !c.destroyed);
        public T GetComponent<T>() => Live.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => Live.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            Runtime.Tree(this, !includeInactive).Where(g => includeInactive || g == this || g.activeInHierarchy).SelectMany(g => g.Live.OfType<T>()).ToArray();
        public bool CompareTag(string t) => tag == t;

        /// <summary>
        /// A tag that no object carries gives null here and an empty array below; Unity throws a
        /// UnityException for a tag not defined in its tag list.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string t) => FindGameObjectsWithTag(t).FirstOrDefault();
        public static GameObject[] FindGameObjectsWithTag(string t) => Runtime.AllObjects().Where(g => g.activeInHierarchy && g.tag == t).ToArray();
    }

    public class Component : Object
    {
        internal bool enabledValue = true;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public bool CompareTag(string t) => gameObject.CompareTag(t);
    }

    public class Behaviour : Component
    {
        public bool enabled { get => enabledValue; set { enabledValue = value; Runtime.Refresh(gameObject, false); } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, live;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { owner = this, routine = routine, frame = Time.frameCount };
            if (Runtime.Step(c)) Runtime.coroutines.Add(c);
            return c;
        }
        public void StopCoroutine(IEnumerator routine) => Runtime.coroutines.RemoveAll(c => c.owner == this && c.routine == routine);
        public void Invoke(string method, float time) => InvokeRepeating(method, time, -1);
        public void InvokeRepeating(string method, float time, float rate) =>
            Runtime.invokes.Add(new Runtime.Invocation { owner = this, method = method, at = Time.time + time, rate = rate });
        public void CancelInvoke(string method) => Runtime.invokes.RemoveAll(i => i.owner == this && i.method == method);
        public static void print(object message) => Debug.Log(message);
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float until;
        internal int frame;
    }

    public class Transform : Component, IEnumerable
    {
        Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => parentValue; set => SetParent(value); }
        public Transform root => parentValue == null ? this : parentValue.root;
        public int childCount => children.Count;
        public Transform GetChild(int i) => children[i];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        /// <summary>
        /// Only world position and rotation are restored; Unity's worldPositionStays also adjusts
        /// localScale to keep the world scale, which this stub leaves as it is.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            Vector3 pos = position; Quaternion rot = rotation;
            Runtime.Detach(gameObject);
            parentValue = p;
            if (p != null) p.children.Add(this); else Runtime.Register(gameObject);
            if (worldPositionStays) { position = pos; rotation = rot; }
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => !c.destroyed && c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public Vector3 lossyScale => parentValue == null ? localScale : Vector3.Scale(parentValue.lossyScale, localScale);
        public Vector3 position
        {
            get => parentValue == null ? localPosition : parentValue.position + parentValue.rotation * Vector3.Scale(parentValue.lossyScale, localPosition);
            set
            {
                if (parentValue == null) { localPosition = value; return; }
                Vector3 l = Quaternion.Inverse(parentValue.rotation) * (value - parentValue.position), s = parentValue.lossyScale;
                localPosition = new Vector3(l.x / s.x, l.y / s.y, l.z / s.z);
            }
        }
        public Quaternion rotation
        {
            get => parentValue == null ? localRotation : parentValue.rotation * localRotation;
            set => localRotation = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * Vector3.right;
        public Matrix4x4 localToWorldMatrix => Matrix4x4.TRS(position, rotation, lossyScale);

        public void Translate(Vector3 t) => position += rotation * t;
        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 30);

        // bottom-left, top-left, top-right, bottom-right
        public void GetWorldCorners(Vector3[] corners)
        {
            // Corners lie around position as the centre and ignore rotation; Unity places them
            // from the pivot and rotates them with the transform.
            Vector3 p = position, s = lossyScale;
            float w = sizeDelta.x * s.x / 2, h = sizeDelta.y * s.y / 2;
            corners[0] = p + new Vector3(-w, -h, 0);
            corners[1] = p + new Vector3(-w, h, 0);
            corners[2] = p + new Vector3(w, h, 0);
            corners[3] = p + new Vector3(w, -h, 0);
        }
    }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        /// <summary>
        /// Equal to time here, and fixedDeltaTime is a fixed 1/60 with no setter; in Unity
        /// fixedTime advances in fixed steps and fixedDeltaTime defaults to 0.02 and can be set.
        /// </summary>
        public static float fixedTime => time;
        /// <summary>One fixed step a frame.</summary>
        public static float fixedDeltaTime => 1f / 60;
        public static int frameCount { get; internal set; }
    }

    /// <summary>
    /// Unity's numbers differ, with Space at 32, Escape at 27 and Return at 13, so casting a
    /// KeyCode to int gives other values.
    /// </summary>
    public enum KeyCode { None, Space, Escape, Return, T, F, E }

    public static class Input
    {
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        public static float GetAxisRaw(string axis) => axes.TryGetValue(axis, out float v) ? v : 0f;
        /// <summary>
        /// No smoothing here, where Unity's GetAxis ramps keyboard axes by sensitivity and gravity;
        /// an axis never set gives 0, where Unity throws for an axis missing from its input
        /// settings.
        /// </summary>
        public static float GetAxis(string axis) => GetAxisRaw(axis);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        /// <summary>Host side: an axis keeps its value until set again.</summary>
        public static void SetAxis(string axis, float value) => axes[axis] = value;
        /// <summary>Host side: the key counts as pressed during the next frame only.</summary>
        public static void PressKey(KeyCode key) => down.Add(key);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception e) => Console.WriteLine($"Exception: {e.GetType().Name}: {e.Message} {e.StackTrace?.Split('\n').FirstOrDefault()?.Trim()}");
        // Draws in the editor's scene view only; nothing to record in a game build.
        public static void DrawLine(Vector3 start, Vector3 end) { }
    }

    public static class Application
    {
        public static string streamingAssetsPath => System.IO.Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        /// <summary>Set by Quit: the frame loop ends, and the host sends OnApplicationQuit with Runtime.Shutdown.</summary>
        public static bool isQuitting { get; private set; }
        /// <summary>
        /// Only the flag is raised; Unity ends the player.
        /// </summary>
        public static void Quit() => isQuitting = true;
    }

    public enum CursorMode { Auto, ForceSoftware }
    public enum CursorLockMode { None, Locked, Confined }
    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
        public static Texture2D texture;
        /// <summary>
        /// Hotspot and mode are ignored; only the texture is kept.
        /// </summary>
        public static void SetCursor(Texture2D tex, Vector2 hotspot, CursorMode mode) => texture = tex;
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public abstract class PropertyAttribute : Attribute { }
    public sealed class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
    public sealed class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    public sealed class HideInInspector : Attribute { }
    public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute { public Type m_Type0; public RequireComponent(Type t) { m_Type0 = t; } }
    public sealed class ExecuteInEditMode : Attribute { }
    public sealed class ImageEffectAllowedInSceneView : Attribute { }
    public sealed class DefaultExecutionOrder : Attribute { public int order { get; } public DefaultExecutionOrder(int order) { this.order = order; } }

    public static class JsonUtility
    {
        /// <summary>
        /// Unity's JsonUtility writes public fields and [SerializeField] private fields but no
        /// properties; these options write public fields and public properties and skip private
        /// fields.
        /// </summary>
        static readonly System.Text.Json.JsonSerializerOptions options = new System.Text.Json.JsonSerializerOptions { IncludeFields = true };
        public static string ToJson(object obj) => System.Text.Json.JsonSerializer.Serialize(obj, obj.GetType(), options);
        public static T FromJson<T>(string json) => System.Text.Json.JsonSerializer.Deserialize<T>(json, options);
    }

    public class AssetBundle : Object
    {
        static readonly Dictionary<string, AssetBundle> registered = new Dictionary<string, AssetBundle>();
        readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        /// <summary>Host side: makes a bundle of these assets, found by LoadFromFile under the path's last name.</summary>
        public static void Register(string bundleName, params Object[] objects)
        {
            var b = new AssetBundle { name = bundleName };
            foreach (var o in objects) b.assets[o.name] = o;
            registered[bundleName] = b;
        }
        /// <summary>
        /// Nothing is read from disk: the path's last name is looked up among bundles given to
        /// Register, with null when none matches.
        /// </summary>
        public static AssetBundle LoadFromFile(string path) =>
            registered.TryGetValue(path.Split('/', '\\').Last(), out var b) ? b : null;
        public Object LoadAsset(string name) => assets.TryGetValue(name, out var o) ? o : null;
    }
}
