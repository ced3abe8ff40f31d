// Stand-in for UnityEngine's rendering types: Renderer (MeshRenderer, SpriteRenderer), Material,
// Shader, Texture, Texture2D, Sprite, Mesh, MeshFilter, Light and ParticleSystem. Nothing is
// drawn; they keep the values set on them. Renderer.material gives each renderer its own copy
// of its shared material; Texture2D keeps pixels so they can be sampled.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        static readonly List<Renderer> all = new List<Renderer>();
        static Renderer() { Engine.Resetting += () => all.Clear(); }
        public Renderer() { all.Add(this); }

        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get; set; }

        // The renderer's own material: on first use a copy of the shared one, which it replaces.
        public Material material {
            get {
                if (sharedMaterial == null || !ReferenceEquals(sharedMaterial.owner, this)) {
                    Material m = sharedMaterial != null ? new Material(sharedMaterial) : new Material((Shader)null);
                    m.name = (sharedMaterial != null ? sharedMaterial.name : "Default-Material") + " (Instance)";
                    m.owner = this;
                    sharedMaterial = m;
                }
                return sharedMaterial;
            }
            set { sharedMaterial = value; }
        }

        // Enabled renderers on active objects (what RenderFrame draws).
        internal static List<Renderer> Visible()
        {
            all.RemoveAll(r => r == null);
            return all.FindAll(r => r.enabled && r.gameObject.activeInHierarchy);
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

        /// <summary>
        /// A name with no shader behind it gets a new Shader that is cached and returned again;
        /// Unity's Shader.Find returns null when no shader of that name exists.
        /// </summary>
        public static Shader Find(string name)
        {
            Shader s;
            if (!found.TryGetValue(name, out s) || s == null)
                found[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        readonly HashSet<string> keywords = new HashSet<string>();
        internal Renderer owner;

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : "Material"; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            values = new Dictionary<string, object>(source.values);
            keywords = new HashSet<string>(source.keywords);
        }

        public Shader shader { get; set; }

        T Get<T>(string name) { object v; return values.TryGetValue(name, out v) && v is T t ? t : default(T); }

        public void SetColor(string name, Color value) { values[name] = value; }
        public Color GetColor(string name) { return Get<Color>(name); }
        public void SetFloat(string name, float value) { values[name] = value; }
        public float GetFloat(string name) { return Get<float>(name); }
        public void SetVector(string name, Vector4 value) { values[name] = value; }
        public void SetTexture(string name, Texture value) { values[name] = value; }
        public void EnableKeyword(string keyword) { keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { keywords.Remove(keyword); }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    // Pixels are kept row by row from the bottom; samples wrap around (repeat).
    public sealed class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = Math.Max(1, width);
            this.height = Math.Max(1, height);
            pixels = new Color[this.width * this.height];
        }

        /// <summary>
        /// Out-of-range coordinates always repeat here; Unity's GetPixel clamps or repeats them
        /// according to the texture's wrapMode.
        /// </summary>
        int Wrap(int v, int n) { return ((v % n) + n) % n; }

        public Color GetPixel(int x, int y) { return pixels[Wrap(y, height) * width + Wrap(x, width)]; }
        public void SetPixel(int x, int y, Color color) { pixels[Wrap(y, height) * width + Wrap(x, width)] = color; }
        /// <summary>
        /// Does nothing here, since SetPixel already changes what GetPixel returns; Unity's Apply
        /// uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }

        // Bilinear sample at normalized coordinates (0..1 spans the texture).
        public Color GetPixelBilinear(float u, float v)
        {
            float x = u * width - 0.5f, y = v * height - 0.5f;
            int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
            float fx = x - x0, fy = y - y0;
            Color a = Color.LerpUnclamped(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx);
            Color b = Color.LerpUnclamped(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
            return Color.LerpUnclamped(a, b, fy);
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // The rect and pivot are ignored and the sprite covers the whole texture; Unity uses
            // them to cut out the sprite's area and place its origin.
            return new Sprite { texture = texture, name = texture != null ? texture.name : "Sprite" };
        }
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector2[] uv2 { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public int[] triangles { get; set; } = new int[0];
        public Bounds bounds { get; set; }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public sealed class Light : Behaviour
    {
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
        public float intensity { get; set; } = 1f;
    }

    public enum ParticleSystemSimulationSpace { Local = 0, World = 1 }

    // Plays, pauses and stops as told and keeps its settings and the particles given to it.
    public sealed class ParticleSystem : Component
    {
        bool playing = true, paused; // play on awake
        float duration = 5f;
        int maxParticles = 1000;
        ParticleSystemSimulationSpace space;
        MinMaxCurve lifetime = 5f, rate = 10f;
        MinMaxGradient colour = new Color(1f, 1f, 1f, 1f);
        bool emitting = true, colouring;
        Particle[] particles = new Particle[0];

        public bool isPlaying { get { return playing && !paused; } }
        public bool isPaused { get { return paused; } }
        public void Play() { playing = true; paused = false; }
        public void Pause() { if (playing) paused = true; }
        public void Stop() { playing = false; paused = false; }

        /// <summary>
        /// Only particles given to SetParticles are returned, and playing never emits or ages any,
        /// unlike Unity, where a playing system spawns particles over time and removes them at the
        /// end of their lifetime.
        /// </summary>
        public int GetParticles(Particle[] buffer)
        {
            int n = Math.Min(buffer.Length, particles.Length);
            Array.Copy(particles, buffer, n);
            return n;
        }

        public void SetParticles(Particle[] buffer, int size)
        {
            particles = new Particle[Math.Min(size, buffer.Length)];
            Array.Copy(buffer, particles, particles.Length);
        }

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public ColorOverLifetimeModule colorOverLifetime { get { return new ColorOverLifetimeModule(this); } }

        // Modules are handles: setting a property on a copy changes the system.
        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float duration { get { return ps.duration; } set { ps.duration = value; } }
            public int maxParticles { get { return ps.maxParticles; } set { ps.maxParticles = value; } }
            public ParticleSystemSimulationSpace simulationSpace { get { return ps.space; } set { ps.space = value; } }
            public MinMaxCurve startLifetime { get { return ps.lifetime; } set { ps.lifetime = value; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get { return ps.emitting; } set { ps.emitting = value; } }
            public MinMaxCurve rateOverTime { get { return ps.rate; } set { ps.rate = value; } }
        }

        public struct ColorOverLifetimeModule
        {
            readonly ParticleSystem ps;
            internal ColorOverLifetimeModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get { return ps.colouring; } set { ps.colouring = value; } }
            public MinMaxGradient color { get { return ps.colour; } set { ps.colour = value; } }
        }

        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant) { this.constant = constant; }
            public float constant { get; set; }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        public struct MinMaxGradient
        {
            public MinMaxGradient(Gradient gradient) { this.gradient = gradient; color = new Color(1f, 1f, 1f, 1f); }
            public MinMaxGradient(Color color) { gradient = null; this.color = color; }
            public Gradient gradient { get; set; }
            public Color color { get; set; }
            public static implicit operator MinMaxGradient(Gradient gradient) { return new MinMaxGradient(gradient); }
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }

        public struct Particle
        {
            public Vector3 position { get; set; }
        }
    }
}
