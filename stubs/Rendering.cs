// Stand-in for Unity's rendering, physics and audio components: materials, meshes, cameras, textures, animators, particles, rigidbodies, colliders, audio.
using System;
using System.Collections.Generic;
using System.IO;
using BigGustave;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public Material() { }
        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
        }

        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : default;
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out var f) ? f : 0f;
    }

    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material m_Material;
        private Material instance;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public Material sharedMaterial { get => m_Material; set => m_Material = value; }
        public Material material
        {
            get
            {
                if (instance == null || m_Material != instance)
                {
                    instance = m_Material != null ? new Material(m_Material) { name = m_Material.name + " (Instance)" } : new Material();
                    m_Material = instance;
                }
                return instance;
            }
            set => m_Material = value;
        }
    }

    public class MeshRenderer : Renderer { }

    public class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];
        private Vector2[] m_Uv = new Vector2[0];
        private int[] m_Triangles = new int[0];
        private Bounds m_Bounds;

        public Vector3[] vertices { get => (Vector3[])m_Vertices.Clone(); set => m_Vertices = (Vector3[])value.Clone(); }
        public Vector2[] uv { get => (Vector2[])m_Uv.Clone(); set => m_Uv = (Vector2[])value.Clone(); }
        public int[] triangles { get => (int[])m_Triangles.Clone(); set => m_Triangles = (int[])value.Clone(); }
        public Bounds bounds { get => m_Bounds; set => m_Bounds = value; }

        /// <summary>
        /// The submesh index is ignored and the whole triangle list comes back, unlike Unity, which
        /// returns only the triangles of that submesh.
        /// </summary>
        public int[] GetTriangles(int submesh) => triangles;
        public void SetVertices(List<Vector3> inVertices) => m_Vertices = inVertices.ToArray();
        /// <summary>
        /// Setting triangles leaves the bounds as they were until RecalculateBounds, unlike Unity,
        /// which by default recalculates them when triangles are set.
        /// </summary>
        public void SetTriangles(int[] triangles, int submesh) => this.triangles = triangles;
        /// <summary>
        /// UVs for any channel but 0 are dropped in this stub, while Unity keeps each channel.
        /// </summary>
        public void SetUVs(int channel, List<Vector2> uvs) { if (channel == 0) m_Uv = uvs.ToArray(); }
        /// <summary>
        /// Normals are neither computed nor stored in this stub, unlike Unity.
        /// </summary>
        public void RecalculateNormals() { }
        public void MarkDynamic() { }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { m_Bounds = default; return; }
            Vector3 min = m_Vertices[0], max = m_Vertices[0];
            foreach (var v in m_Vertices)
            {
                min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
                max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
            }
            m_Bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        internal Mesh Clone() => new Mesh
        {
            name = name + " Instance",
            m_Vertices = m_Vertices,
            m_Uv = m_Uv,
            m_Triangles = m_Triangles,
            m_Bounds = m_Bounds,
        };
    }

    public class MeshFilter : Component
    {
        [SerializeField] private Mesh m_Mesh;
        private Mesh instance;

        public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }
        public Mesh mesh
        {
            get
            {
                if (instance == null || m_Mesh != instance)
                {
                    instance = m_Mesh != null ? m_Mesh.Clone() : new Mesh();
                    m_Mesh = instance;
                }
                return instance;
            }
            set { m_Mesh = value; instance = value; }
        }
    }

    public class Camera : Behaviour
    {
        [SerializeField] private float m_OrthographicSize = 5f;
        [SerializeField] private RenderTexture m_TargetTexture;

        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }
        public RenderTexture targetTexture { get => m_TargetTexture; set => m_TargetTexture = value; }

        /// <summary>
        /// Nothing is drawn: the target texture is only cleared to opaque black, while Unity
        /// renders the scene into it.
        /// </summary>
        public void Render()
        {
            if (m_TargetTexture == null) return;
            var p = m_TargetTexture.Pixels;
            Array.Clear(p);
            for (int i = 3; i < p.Length; i += 4) p[i] = 255;
        }
    }

    public class RenderTexture : Object
    {
        public static RenderTexture active;
        private byte[] pixels;

        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }

        public int width { get; set; }
        public int height { get; set; }

        // RGBA bytes, row 0 at the bottom as in Unity; reallocated (blank) when the size changes.
        internal byte[] Pixels
        {
            get
            {
                if (pixels == null || pixels.Length != width * height * 4) pixels = new byte[width * height * 4];
                return pixels;
            }
        }
    }

    public enum TextureFormat { RGB24 = 3, ARGB32 = 5 }

    public class Texture2D : Object
    {
        private readonly byte[] pixels;
        private readonly TextureFormat format;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
            pixels = new byte[width * height * 4];
        }

        public int width { get; }
        public int height { get; }

        public void ReadPixels(Rect source, int destX, int destY)
        {
            var rt = RenderTexture.active;
            // With no active render texture, every pixel becomes opaque black, whereas Unity then
            // reads from the screen.
            byte[] from = rt != null ? rt.Pixels : null;
            int sx0 = (int)source.x, sy0 = (int)source.y, w = (int)source.width, h = (int)source.height;
            for (int j = 0; j < h; j++)
                for (int i = 0; i < w; i++)
                {
                    int sx = sx0 + i, sy = sy0 + j, dx = destX + i, dy = destY + j;
                    if (dx < 0 || dy < 0 || dx >= width || dy >= height) continue;
                    int d = (dy * width + dx) * 4;
                    bool inside = from != null && sx >= 0 && sy >= 0 && sx < rt.width && sy < rt.height;
                    for (int k = 0; k < 4; k++)
                        pixels[d + k] = inside ? from[(sy * rt.width + sx) * 4 + k] : (byte)(k == 3 ? 255 : 0);
                }
        }

        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            bool alpha = format == TextureFormat.ARGB32;
            var builder = PngBuilder.Create(width, height, alpha);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int i = (y * width + x) * 4;
                    builder.SetPixel(new Pixel(pixels[i], pixels[i + 1], pixels[i + 2], alpha ? pixels[i + 3] : (byte)255, false), x, height - 1 - y);
                }
            using (var memory = new MemoryStream())
            {
                builder.Save(memory);
                return memory.ToArray();
            }
        }
    }

    public static class RenderSettings
    {
        public static Color fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
    }

    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public class Canvas : Behaviour { }

    public class Animator : Behaviour
    {
        public string CurrentState { get; private set; }

        /// <summary>
        /// Only the state name is recorded. No animation is evaluated, unlike Unity.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
        {
            if (enabled && gameObject.activeInHierarchy) CurrentState = stateName;
        }
    }

    public class ParticleSystem : Component
    {
        [SerializeField] private float m_Rate = 10f;
        private bool playing;

        public bool isPlaying => playing;
        public EmissionModule emission => new EmissionModule(this);

        /// <summary>
        /// Play only sets the flag. No particles are emitted, and the system never stops by itself
        /// as a non-looping Unity system does.
        /// </summary>
        public void Play() { playing = true; }
        public void Stop() { playing = false; }

        public struct EmissionModule
        {
            private readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system) { this.system = system; }

            public float rate { get => system.m_Rate; set => system.m_Rate = value; }
        }
    }

    public class Rigidbody : Component
    {
        [SerializeField] private bool m_IsKinematic;
        private Vector3 m_Velocity;

        public Vector3 velocity { get => m_Velocity; set => m_Velocity = value; }
        public bool isKinematic { get => m_IsKinematic; set => m_IsKinematic = value; }

        // ForceMode.Force on a body of mass 1, over one fixed step of 0.02 s.
        public void AddForce(Vector3 force)
        {
            if (!m_IsKinematic) m_Velocity += force * 0.02f;
        }

        /// <summary>
        /// Only gravity and velocity apply here, with no collisions, drag, mass or useGravity
        /// switch as in Unity.
        /// </summary>
        internal override void EngineUpdate(float deltaTime)
        {
            if (m_IsKinematic) return;
            m_Velocity.y += -9.81f * deltaTime;
            transform.position += m_Velocity * deltaTime;
        }
    }

    public class Collider : Component
    {
        [SerializeField] private bool m_Enabled = true;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
    }

    public class BoxCollider : Collider { }

    public class AudioSource : Behaviour
    {
        /// <summary>
        /// This is false even right after Play, unlike Unity, where it is true while a clip plays.
        /// </summary>
        public bool isPlaying => false;

        // Like Unity, a disabled or inactive source does not play.
        public void Play()
        {
            if (AudioListener.volume == 0f || !enabled || !gameObject.activeInHierarchy) return;
            Host.Print("sound: " + gameObject.name);
        }

        public void Stop() { }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
    }
}
