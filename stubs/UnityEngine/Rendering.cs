// Stand-in for UnityEngine's cameras, lights, renderers, materials and textures: values are kept, nothing is drawn (no engine here).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        static readonly List<Camera> cameras = new List<Camera>();

        public Camera() { cameras.Add(this); }

        // The first enabled camera on an active object tagged MainCamera.
        public static Camera main
        {
            get
            {
                cameras.RemoveAll(c => c == null);
                foreach (Camera c in cameras)
                    if (c.enabled && c.gameObject != null && c.gameObject.live && c.gameObject.activeInHierarchy && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        // The camera rendering right now: none, as nothing renders here.
        public static Camera current => null;

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        public int pixelWidth => (int)(Screen.width * rect.width);
        public int pixelHeight => (int)(Screen.height * rect.height);
        float Aspect => pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f;
        float TanHalfFov => Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        // Pinhole projection: camera space looks down +z; screen z is the depth along forward.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfH = orthographic ? orthographicSize : p.z * TanHalfFov;
            float nx = p.x / (halfH * Aspect), ny = p.y / halfH;
            return new Vector3(rect.x * Screen.width + (nx + 1f) * 0.5f * pixelWidth,
                               rect.y * Screen.height + (ny + 1f) * 0.5f * pixelHeight, p.z);
        }

        // The ray from the near plane through a screen point.
        public Ray ScreenPointToRay(Vector3 position)
        {
            float nx = (position.x - rect.x * Screen.width) / pixelWidth * 2f - 1f;
            float ny = (position.y - rect.y * Screen.height) / pixelHeight * 2f - 1f;
            Quaternion rot = transform.rotation;
            if (orthographic)
            {
                Vector3 local = new Vector3(nx * orthographicSize * Aspect, ny * orthographicSize, nearClipPlane);
                return new Ray(transform.position + rot * local, rot * Vector3.forward);
            }
            Vector3 dir = new Vector3(nx * TanHalfFov * Aspect, ny * TanHalfFov, 1f);
            return new Ray(transform.position + rot * (dir * nearClipPlane), rot * dir);
        }
    }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }

    public class Projector : Behaviour { }

    public class Renderer : Component
    {
        // Unity hands out a renderer-owned copy the first time .material(s) is read after an assignment.
        Material[] mats = new Material[0];
        [System.NonSerialized] bool owned;

        public bool enabled { get; set; } = true;
        /// <summary>
        /// Here this is true whenever the renderer is enabled and its object is active, whereas in
        /// Unity isVisible is true only while some camera actually renders the object.
        /// </summary>
        public bool isVisible => enabled && gameObject.activeInHierarchy;

        public Material material
        {
            get { Own(); return mats.Length > 0 ? mats[0] : null; }
            set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; owned = false; }
        }

        public Material sharedMaterial => mats.Length > 0 ? mats[0] : null;

        public Material[] materials
        {
            get { Own(); return (Material[])mats.Clone(); }
            set { mats = value != null ? (Material[])value.Clone() : new Material[0]; owned = false; }
        }

        void Own()
        {
            if (owned) return;
            for (int i = 0; i < mats.Length; i++) if (mats[i] != null) mats[i] = new Material(mats[i]);
            owned = true;
        }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer
    {
        readonly Dictionary<int, float> blendShapeWeights = new Dictionary<int, float>();
        public void SetBlendShapeWeight(int index, float value) => blendShapeWeights[index] = value;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        // No shader assets here: each name stands for one shader object.
        public static Shader Find(string name)
        {
            // Every name gets a shader here, even one that no shader has, whereas Unity's
            // Shader.Find returns null when no shader of that name is found.
            if (!shaders.TryGetValue(name, out Shader s)) shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        // Properties are whatever was set (no shader source here to declare them).
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        Material() { }
        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            mainTextureOffset = source.mainTextureOffset;
            foreach (var kv in source.colors) colors[kv.Key] = kv.Value;
            foreach (var kv in source.floats) floats[kv.Key] = kv.Value;
            foreach (var kv in source.textures) textures[kv.Key] = kv.Value;
        }

        public Shader shader { get; set; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Vector2 mainTextureOffset { get; set; }

        public bool HasProperty(string name) => colors.ContainsKey(name) || floats.ContainsKey(name) || textures.ContainsKey(name);
        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out Color c) ? c : default(Color);
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float f) ? f : 0f;
        public void SetTexture(string name, Texture value) => textures[name] = value;
        public Texture GetTexture(string name) => textures.TryGetValue(name, out Texture t) ? t : null;
    }

    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        readonly Color[] pixels;

        Texture2D() : this(0, 0) { }
        public Texture2D(int width, int height)
        {
            this.width = width; this.height = height;
            pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color)
        {
            // Coordinates outside the texture are ignored here and nothing is written, whereas
            // Unity clamps or repeats them according to the texture's wrap mode.
            if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color;
        }

        // Uploads to the GPU in Unity; the pixels are already held here.
        public void Apply() { }
    }

    public class Sprite : Object
    {
        // Cuts the rect out of the texture in Unity; nothing is drawn here, so the sprite holds none.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite();
    }

    public class Font : Object { }

    public sealed class LightmapData { }

    public sealed class LightProbes : Object { }

    public static class LightmapSettings
    {
        public static LightmapData[] lightmaps { get; set; } = new LightmapData[0];
        public static LightProbes lightProbes { get; set; }
    }

    public static class RenderSettings
    {
        public static float ambientIntensity { get; set; } = 1f;
        public static Color ambientLight { get; set; } = new Color(0.212f, 0.227f, 0.259f, 1f);
    }
}
