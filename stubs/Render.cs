// Stand-in for Unity's rendering, animation and UI types: they keep what they are given; cameras send
// OnRenderImage every frame, Graphics.Blit records what drew a texture, Renderer.isVisible tests the cameras' view cones.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>
        /// Always gives a new shader with that name; Unity returns null when no shader of that name
        /// exists.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Shader shader;
        readonly SortedDictionary<string, object> values = new SortedDictionary<string, object>();
        public Material(Shader shader) { this.shader = shader; name = shader?.name; }
        public void SetFloat(string property, float value) => values[property] = value;
        public void SetColor(string property, Color value) => values[property] = value;
        public void SetVector(string property, Vector4 value) => values[property] = value;
        public void SetTexture(string property, Texture value) => values[property] = value?.name;
        public object Get(string property) => values.TryGetValue(property, out var v) ? v : null;
        public override string ToString() => $"{name}({shader?.name}: {string.Join(", ", values.Select(v => $"{v.Key}={v.Value}"))})";
    }

    public class Texture : Object
    {
        public int width, height;
    }
    public class Texture2D : Texture { }

    public class RenderTexture : Texture
    {
        /// <summary>What the last Graphics.Blit into this texture drew with.</summary>
        public string blitSource;
        public Material blitMaterial;
        public int blitPass;
        public bool released;
        /// <summary>
        /// Every call makes a new texture, and release only marks it; Unity pools temporary
        /// textures and reuses them.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height) => new RenderTexture { width = width, height = height, name = "Temporary" };
        public static void ReleaseTemporary(RenderTexture temp) => temp.released = true;
        public override string ToString() => $"{name} {width}x{height}" + (blitMaterial == null ? "" : $" blit from {blitSource} with {blitMaterial} pass {blitPass}") + (released ? " released" : "");
    }

    public static class Graphics
    {
        /// <summary>
        /// Draws nothing: it only records the source's name, the material and the pass on dest.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1)
        {
            dest.blitSource = source?.name;
            dest.blitMaterial = mat;
            dest.blitPass = pass;
        }
    }

    public class Renderer : Component
    {
        public Material material;
        /// <summary>The emission colour DynamicGI.SetEmissive was given for this renderer.</summary>
        public Color emissive;
        public bool enabled { get => enabledValue; set => enabledValue = value; }
        /// <summary>
        /// Tests only the transform's position against a cone around each camera's forward axis;
        /// Unity tests the renderer's bounds against each camera's frustum, scene view included.
        /// </summary>
        public bool isVisible => enabledValue && gameObject.activeInHierarchy && Camera.Sees(transform.position);
    }
    public class MeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class Mesh : Object { }
    public class MeshFilter : Component
    {
        public Mesh mesh;
        public Mesh sharedMesh { get => mesh; set => mesh = value; }
    }

    public class TerrainData : Object { }
    public class Terrain : Behaviour
    {
        public TerrainData terrainData;
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float aspect = 16f / 9f;
        public float farClipPlane = 1000f;
        /// <summary>The frame this camera rendered, and the picture its image effects drew.</summary>
        public RenderTexture frame = new RenderTexture { name = "Frame", width = 1920, height = 1080 };
        public RenderTexture screen = new RenderTexture { name = "Screen", width = 1920, height = 1080 };

        static IEnumerable<Camera> Live() => Runtime.AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.Live.OfType<Camera>()).Where(c => c.enabled);

        /// <summary>Inside the view cone of an enabled camera on an active object.</summary>
        internal static bool Sees(Vector3 point) => Live().Any(c =>
        {
            Vector3 d = point - c.transform.position;
            return d.magnitude <= c.farClipPlane && Vector3.Angle(c.transform.forward, d) <= c.fieldOfView * c.aspect / 2;
        });

        internal static void RenderAll()
        {
            foreach (var cam in Live().ToList())
                Runtime.SendAll(cam.gameObject, "OnRenderImage", cam.frame, cam.screen);
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying = true;
        public void Play() => isPlaying = true;
        /// <summary>
        /// Stops only this system; in Unity, Stop() also stops children, since withChildren
        /// defaults to true.
        /// </summary>
        public void Stop() => isPlaying = false;
        public void Stop(bool withChildren)
        {
            isPlaying = false;
            if (withChildren) foreach (var p in GetComponentsInChildren<ParticleSystem>()) p.isPlaying = false;
        }
    }

    public static class DynamicGI
    {
        public static void SetEmissive(Renderer renderer, Color color) => renderer.emissive = color;
    }

    public static class Gizmos
    {
        public static Color color = Color.white;
        /// <summary>What was drawn, in order.</summary>
        public static readonly List<string> drawn = new List<string>();
        public static void DrawLine(Vector3 from, Vector3 to) => drawn.Add($"line {from} -> {to} {color}");
        public static void DrawWireSphere(Vector3 center, float radius) => drawn.Add($"wire sphere {center} r={radius:F2} {color}");
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;
        public readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public string state;
        public float normalizedTime;
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0f;
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
        /// <summary>
        /// Only stores the state and time; no state machine runs, so the parameters set here drive
        /// nothing.
        /// </summary>
        public void Play(string stateName, int layer, float time) { state = stateName; normalizedTime = time; }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
    }
    public class Button : Behaviour { }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
}

namespace UnityEngine.Rendering
{
    public struct SphericalHarmonicsL2 { }
}

// Named by `using` in src/ only: a namespace is only seen in another assembly through a type it holds.
namespace UnityEngine.Rendering.PostProcessing { internal static class Namespace { } }
namespace UnityEngine.Events { internal static class Namespace { } }
namespace Calratia.MonsterAI { internal static class Namespace { } }
