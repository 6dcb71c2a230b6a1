// Part of the stand-in for Unity's engine API (not Unity's code): meshes, materials, textures, renderers, text, audio, animation and particles as plain state.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum TextAlignment { Left, Center, Right }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7 }
    public enum LightType { Spot, Directional, Point, Area }

    public struct BoneWeight
    {
        public float weight0 { get; set; }
        public float weight1 { get; set; }
        public float weight2 { get; set; }
        public float weight3 { get; set; }
        public int boneIndex0 { get; set; }
        public int boneIndex1 { get; set; }
        public int boneIndex2 { get; set; }
        public int boneIndex3 { get; set; }
    }

    /// <summary>Arrays are copied in and out, as Unity's mesh accessors do.</summary>
    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0], m_Normals = new Vector3[0];
        Vector2[] m_Uv = new Vector2[0], m_Uv2 = new Vector2[0];
        Vector4[] m_Tangents = new Vector4[0];
        Color[] m_Colors = new Color[0];
        int[] m_Triangles = new int[0];
        BoneWeight[] m_BoneWeights = new BoneWeight[0];
        Matrix4x4[] m_Bindposes = new Matrix4x4[0];

        public Mesh() { }

        static T[] Copy<T>(T[] a) => a == null ? new T[0] : (T[])a.Clone();

        public Vector3[] vertices { get { return Copy(m_Vertices); } set { m_Vertices = Copy(value); RecalculateBounds(); } }
        public Vector3[] normals { get { return Copy(m_Normals); } set { m_Normals = Copy(value); } }
        public Vector2[] uv { get { return Copy(m_Uv); } set { m_Uv = Copy(value); } }
        public Vector2[] uv2 { get { return Copy(m_Uv2); } set { m_Uv2 = Copy(value); } }
        public Vector4[] tangents { get { return Copy(m_Tangents); } set { m_Tangents = Copy(value); } }
        public Color[] colors { get { return Copy(m_Colors); } set { m_Colors = Copy(value); } }
        public int[] triangles { get { return Copy(m_Triangles); } set { m_Triangles = Copy(value); } }
        public BoneWeight[] boneWeights { get { return Copy(m_BoneWeights); } set { m_BoneWeights = Copy(value); } }
        public Matrix4x4[] bindposes { get { return Copy(m_Bindposes); } set { m_Bindposes = Copy(value); } }
        public Bounds bounds { get; set; }
        public int vertexCount => m_Vertices.Length;
        public int subMeshCount { get { return 1; } set { } }

        public int[] GetTriangles(int submesh) => triangles;
        public void SetTriangles(int[] triangles, int submesh) => this.triangles = triangles;
        public void MarkDynamic() { }
        public void Optimize() { }

        public void Clear()
        {
            m_Vertices = new Vector3[0]; m_Normals = new Vector3[0]; m_Uv = new Vector2[0]; m_Uv2 = new Vector2[0];
            m_Tangents = new Vector4[0]; m_Colors = new Color[0]; m_Triangles = new int[0];
            m_BoneWeights = new BoneWeight[0]; m_Bindposes = new Matrix4x4[0];
            bounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = new Bounds(); return; }
            Vector3 lo = m_Vertices[0], hi = m_Vertices[0];
            foreach (Vector3 v in m_Vertices) { lo = Vector3.Min(lo, v); hi = Vector3.Max(hi, v); }
            Bounds b = new Bounds();
            b.SetMinMax(lo, hi);
            bounds = b;
        }

        public void RecalculateNormals()
        {
            var n = new Vector3[m_Vertices.Length];
            for (int i = 0; i + 2 < m_Triangles.Length; i += 3)
            {
                int a = m_Triangles[i], b = m_Triangles[i + 1], c = m_Triangles[i + 2];
                if (a >= n.Length || b >= n.Length || c >= n.Length) continue;
                Vector3 f = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                n[a] += f; n[b] += f; n[c] += f;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_Normals = n;
        }

        internal override Object CloneAsset()
        {
            Mesh m = (Mesh)base.CloneAsset();
            m.m_Vertices = Copy(m_Vertices); m.m_Normals = Copy(m_Normals); m.m_Uv = Copy(m_Uv); m.m_Uv2 = Copy(m_Uv2);
            m.m_Tangents = Copy(m_Tangents); m.m_Colors = Copy(m_Colors); m.m_Triangles = Copy(m_Triangles);
            m.m_BoneWeights = Copy(m_BoneWeights); m.m_Bindposes = Copy(m_Bindposes);
            return m;
        }
    }

    public class MeshFilter : Component
    {
        Mesh m_Mesh;
        [NonSerialized] bool m_Owned;

        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; m_Owned = false; } }

        /// <summary>On first access a copy of sharedMesh owned by this filter (an empty Mesh if none).</summary>
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null) m_Mesh = new Mesh();
                else if (!m_Owned)
                {
                    string n = m_Mesh.name;
                    m_Mesh = (Mesh)m_Mesh.CloneAsset();
                    m_Mesh.name = n + " Instance";
                }
                m_Owned = true;
                return m_Mesh;
            }
            set { m_Mesh = value; m_Owned = true; }
        }
    }

    public class Renderer : Component
    {
        Material[] m_Materials = new Material[0];

        public bool enabled { get; set; } = true;
        public bool castShadows { get; set; } = true;
        public bool receiveShadows { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int lightmapIndex { get; set; } = -1;
        public bool isVisible => enabled && gameObject != null && gameObject.activeInHierarchy;

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }

        public Material[] sharedMaterials { get { return (Material[])m_Materials.Clone(); } set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); } }

        /// <summary>
        /// A material owned by this renderer: on first access (or after a material it does not own
        /// was assigned) a copy of sharedMaterial named "X (Instance)"; a new blank Material if none.
        /// </summary>
        public Material material
        {
            get
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = Own(m_Materials[0]);
                return m_Materials[0];
            }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++) m_Materials[i] = Own(m_Materials[i]);
                return (Material[])m_Materials.Clone();
            }
            set { sharedMaterials = value; }
        }

        Material Own(Material m)
        {
            if (m == null) return new Material { name = "Default-Material (Instance)", owner = this };
            if (ReferenceEquals(m.owner, this)) return m;
            return new Material(m) { name = m.name + " (Instance)", owner = this };
        }

        /// <summary>World AABB of the mesh vertices through the transform, or of a unit cube scaled by lossyScale.</summary>
        public Bounds bounds
        {
            get
            {
                Mesh mesh = this is SkinnedMeshRenderer s ? s.sharedMesh : GetComponent<MeshFilter>()?.sharedMesh;
                Vector3[] verts = mesh != null ? mesh.vertices : null;
                if (verts == null || verts.Length == 0)
                {
                    Vector3 ls = transform.lossyScale;
                    return new Bounds(transform.position, new Vector3(Math.Abs(ls.x), Math.Abs(ls.y), Math.Abs(ls.z)));
                }
                Bounds b = new Bounds(transform.TransformPoint(verts[0]), Vector3.zero);
                foreach (Vector3 v in verts) b.Encapsulate(transform.TransformPoint(v));
                return b;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        public bool updateWhenOffscreen { get; set; }
    }

    /// <summary>Keeps the positions set on it (GetPosition / positionCount for tests).</summary>
    public class LineRenderer : Renderer
    {
        List<Vector3> positions = new List<Vector3>();

        public bool useWorldSpace { get; set; } = true;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public int positionCount { get { return positions.Count; } set { SetVertexCount(value); } }

        public void SetVertexCount(int count)
        {
            count = Math.Max(0, count);
            while (positions.Count < count) positions.Add(Vector3.zero);
            if (positions.Count > count) positions.RemoveRange(count, positions.Count - count);
        }
        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= positions.Count) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
            positions[index] = position;
        }
        public Vector3 GetPosition(int index) => positions[index];
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
    }

    public class Font : Object
    {
        public Material material { get; set; }
        public Font() { }
        public Font(string name) { this.name = name; }
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        public float characterSize { get; set; } = 1f;
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public TextAnchor anchor { get; set; } = TextAnchor.UpperLeft;
        public TextAlignment alignment { get; set; } = TextAlignment.Left;
        public float lineSpacing { get; set; } = 1f;
        public float tabSize { get; set; } = 4f;
        public float offsetZ { get; set; }
        public bool richText { get; set; } = true;
        public Font font { get; set; }
    }

    public class GUIElement : Behaviour { }

    public class GUIText : GUIElement
    {
        public string text { get; set; } = "";
        public Material material { get; set; }
        public Color color { get; set; } = Color.white;
        public Font font { get; set; }
        public int fontSize { get; set; }
        public TextAnchor anchor { get; set; }
        public TextAlignment alignment { get; set; }
        public Vector2 pixelOffset { get; set; }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

        public bool isSupported => true;
        public int renderQueue { get; set; } = 2000;

        public Shader() { }

        /// <summary>A placeholder shader of that name (the same instance for the same name).</summary>
        public static Shader Find(string name)
        {
            lock (found)
            {
                if (!found.TryGetValue(name ?? "", out Shader s) || s == null) found[name ?? ""] = s = new Shader { name = name };
                return s;
            }
        }
    }

    /// <summary>Properties kept in tables; an unset colour reads white, an unset float 0.</summary>
    public class Material : Object
    {
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();
        [NonSerialized] internal Renderer owner;

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = -1;
        public string[] shaderKeywords { get; set; } = new string[0];

        public Material() { }
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            name = source.name;
            CopyPropertiesFromMaterial(source);
        }

        public void CopyPropertiesFromMaterial(Material m)
        {
            shader = m.shader;
            renderQueue = m.renderQueue;
            shaderKeywords = (string[])m.shaderKeywords.Clone();
            colors = new Dictionary<string, Color>(m.colors);
            floats = new Dictionary<string, float>(m.floats);
            vectors = new Dictionary<string, Vector4>(m.vectors);
            textures = new Dictionary<string, Texture>(m.textures);
            offsets = new Dictionary<string, Vector2>(m.offsets);
            scales = new Dictionary<string, Vector2>(m.scales);
        }

        internal override Object CloneAsset() => new Material(this) { name = name + "(Clone)" };

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

        public void SetColor(string propertyName, Color value) => colors[propertyName] = value;
        public Color GetColor(string propertyName) => colors.TryGetValue(propertyName, out Color c) ? c : Color.white;
        public void SetFloat(string propertyName, float value) => floats[propertyName] = value;
        public float GetFloat(string propertyName) => floats.TryGetValue(propertyName, out float f) ? f : 0f;
        public void SetInt(string propertyName, int value) => SetFloat(propertyName, value);
        public int GetInt(string propertyName) => (int)GetFloat(propertyName);
        public void SetVector(string propertyName, Vector4 value) => vectors[propertyName] = value;
        public Vector4 GetVector(string propertyName) => vectors.TryGetValue(propertyName, out Vector4 v) ? v : Vector4.zero;
        public void SetTexture(string propertyName, Texture value) => textures[propertyName] = value;
        public Texture GetTexture(string propertyName) => textures.TryGetValue(propertyName, out Texture t) ? t : null;
        public void SetTextureOffset(string propertyName, Vector2 offset) => offsets[propertyName] = offset;
        public Vector2 GetTextureOffset(string propertyName) => offsets.TryGetValue(propertyName, out Vector2 v) ? v : Vector2.zero;
        public void SetTextureScale(string propertyName, Vector2 scale) => scales[propertyName] = scale;
        public Vector2 GetTextureScale(string propertyName) => scales.TryGetValue(propertyName, out Vector2 v) ? v : Vector2.one;
        public bool HasProperty(string propertyName) => true;
        public void EnableKeyword(string keyword) { }
        public void DisableKeyword(string keyword) { }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; } = 2;
        public virtual int height { get; set; } = 2;
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; } = 1;
        public float mipMapBias { get; set; }
    }

    /// <summary>A placeholder 2x2 texture unless sized; pixels are kept, image data is not decoded (PNG size is read).</summary>
    public class Texture2D : Texture
    {
        Color[] pixels;

        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
        public int mipmapCount => 1;

        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { this.format = format; }

        Color[] Pixels() => pixels != null && pixels.Length == width * height ? pixels : (pixels = new Color[Math.Max(0, width * height)]);

        public Color GetPixel(int x, int y)
        {
            if (width <= 0 || height <= 0) return Color.clear;
            x = Mathf.Clamp(x, 0, width - 1); y = Mathf.Clamp(y, 0, height - 1);
            return Pixels()[y * width + x];
        }
        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= width || y >= height) return;
            Pixels()[y * width + x] = color;
        }
        public Color[] GetPixels() => (Color[])Pixels().Clone();
        public void SetPixels(Color[] colors) { if (colors != null && colors.Length == width * height) pixels = (Color[])colors.Clone(); }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
        public bool Resize(int width, int height) { this.width = width; this.height = height; pixels = null; return true; }

        /// <summary>Takes the size from a PNG header when the bytes are a PNG; true for any non-empty data.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length == 0) return false;
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
            {
                width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
                pixels = null;
            }
            return true;
        }
        public byte[] EncodeToPNG() => new byte[0];
    }

    public class TextAsset : Object
    {
        string m_Text;
        byte[] m_Bytes;

        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Text = text ?? ""; m_Bytes = System.Text.Encoding.UTF8.GetBytes(m_Text); }
        internal TextAsset(string text, byte[] bytes) { m_Text = text; m_Bytes = bytes; }

        public string text => m_Text;
        public byte[] bytes => (byte[])m_Bytes.Clone();
        public override string ToString() => m_Text;
    }

    public class AudioClip : Object
    {
        public float length { get; set; } = 1f;
        public int frequency { get; set; } = 44100;
        public int channels { get; set; } = 1;
        public int samples => (int)(length * frequency);
        public bool isReadyToPlay => true;
    }

    /// <summary>isPlaying from Play until the clip's length of game time passed (looping: until Stop).</summary>
    public class AudioSource : Behaviour
    {
        [NonSerialized] bool playing;
        [NonSerialized] double startedAt;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool mute { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public int priority { get; set; } = 128;
        public float time { get { return isPlaying ? (float)(Time.timeD - startedAt) : 0f; } set { startedAt = Time.timeD - value; } }
        /// <summary>Clips passed to PlayOneShot, in order (for tests).</summary>
        public readonly List<AudioClip> oneShots = new List<AudioClip>();

        public bool isPlaying
        {
            get
            {
                if (!playing || clip == null) return false;
                if (!loop && Time.timeD - startedAt >= clip.length) playing = false;
                return playing;
            }
        }

        public void Play() { playing = true; startedAt = Time.timeD; }
        public void Play(ulong delay) => Play();
        public void PlayDelayed(float delay) { playing = true; startedAt = Time.timeD + delay; }
        public void Stop() { playing = false; }
        public void Pause() { playing = false; }
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip != null) oneShots.Add(clip); }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
    }

    public class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
        public float frameRate { get; set; } = 60f;
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; } = true;
        public AnimationClip() { }
        public void SetCurve(string relativePath, Type type, string propertyName, object curve) { }
        public void ClearCurves() { }
    }

    /// <summary>
    /// Time runs with game time from Play at speed; a Once clip stops (and rewinds to 0) at its end,
    /// Loop/PingPong/ClampForever play until stopped.
    /// </summary>
    public sealed class AnimationState
    {
        float m_BaseTime, m_Speed = 1f;
        double m_Stamp;
        bool m_Playing;

        public string name { get; set; }
        public AnimationClip clip { get; internal set; }
        public float length => clip != null ? clip.length : 0f;
        public WrapMode wrapMode { get; set; }
        public float weight { get; set; } = 1f;
        public int layer { get; set; }

        public float speed
        {
            get { return m_Speed; }
            set { m_BaseTime = time; m_Stamp = Time.timeD; m_Speed = value; }
        }

        public float time
        {
            get { Sync(); return m_Playing ? Current() : m_BaseTime; }
            set { m_BaseTime = value; m_Stamp = Time.timeD; }
        }

        public float normalizedTime { get { return length > 0 ? time / length : 0f; } set { time = value * length; } }
        public bool enabled { get { Sync(); return m_Playing; } set { if (value) Start(); else Stop(); } }

        internal bool playing { get { Sync(); return m_Playing; } }

        WrapMode Effective => wrapMode != WrapMode.Default ? wrapMode : clip != null && clip.wrapMode != WrapMode.Default ? clip.wrapMode : WrapMode.Once;

        float Current() => m_BaseTime + (float)(Time.timeD - m_Stamp) * m_Speed;

        void Sync()
        {
            if (!m_Playing || Effective != WrapMode.Once) return;
            float t = Current();
            if ((m_Speed > 0 && t >= length - 1e-5f) || (m_Speed < 0 && t <= 1e-5f)) { m_Playing = false; m_BaseTime = 0f; }
        }

        internal void Start()
        {
            if (m_Playing) return;
            m_Playing = true;
            m_Stamp = Time.timeD;
        }

        internal void Stop()
        {
            m_Playing = false;
            m_BaseTime = 0f;
        }
    }

    /// <summary>
    /// Legacy animation as state: states are made on demand for unknown names (blank clip of length
    /// 1); Play records the clip name in lastPlayed/playedClips and isPlaying lasts the clip's length.
    /// </summary>
    public class Animation : Behaviour, IEnumerable
    {
        List<AnimationState> states = new List<AnimationState>();

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public bool animatePhysics { get; set; }
        [field: NonSerialized] public string lastPlayed { get; private set; }
        /// <summary>Names of the clips played, in order (for tests).</summary>
        public readonly List<string> playedClips = new List<string>();

        AnimationState Find(string name)
        {
            foreach (AnimationState s in states) if (s.name == name) return s;
            return null;
        }

        AnimationState GetState(string name)
        {
            AnimationState s = Find(name);
            if (s != null) return s;
            AnimationClip c = clip != null && clip.name == name ? clip : new AnimationClip { name = name };
            s = new AnimationState { name = name, clip = c };
            states.Add(s);
            return s;
        }

        public AnimationState this[string name] => GetState(name);
        public AnimationClip GetClip(string name) => GetState(name).clip;
        public int GetClipCount() => states.Count;

        public void AddClip(AnimationClip clip, string newName)
        {
            AnimationState s = Find(newName);
            if (s == null) states.Add(new AnimationState { name = newName, clip = clip });
            else s.clip = clip;
        }
        public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame) => AddClip(clip, newName);
        public void RemoveClip(string clipName) => states.RemoveAll(s => s.name == clipName);
        public void RemoveClip(AnimationClip clip) => states.RemoveAll(s => ReferenceEquals(s.clip, clip));

        public bool Play() => Play(PlayMode.StopSameLayer);
        public bool Play(PlayMode mode) => clip != null && Play(clip.name, mode);
        public bool Play(string animation) => Play(animation, PlayMode.StopSameLayer);
        public bool Play(string animation, PlayMode mode)
        {
            AnimationState target = GetState(animation);
            foreach (AnimationState s in states)
                if (!ReferenceEquals(s, target) && (mode == PlayMode.StopAll || s.layer == target.layer)) s.Stop();
            target.Start();
            lastPlayed = animation;
            playedClips.Add(animation);
            return true;
        }
        public void CrossFade(string animation) => Play(animation);
        public void CrossFade(string animation, float fadeLength) => Play(animation);
        public void CrossFade(string animation, float fadeLength, PlayMode mode) => Play(animation, mode);
        public AnimationState PlayQueued(string animation) { Play(animation); return GetState(animation); }
        public AnimationState PlayQueued(string animation, QueueMode queue) => PlayQueued(animation);
        public AnimationState CrossFadeQueued(string animation) => PlayQueued(animation);
        public void Blend(string animation) { }
        public void Blend(string animation, float targetWeight) { }

        public void Stop() { foreach (AnimationState s in states) s.Stop(); }
        public void Stop(string name) => Find(name)?.Stop();
        public void Rewind() { foreach (AnimationState s in states) s.time = 0f; }
        public void Rewind(string name) { AnimationState s = Find(name); if (s != null) s.time = 0f; }
        public void Sample() { }

        public bool isPlaying { get { foreach (AnimationState s in states) if (s.playing) return true; return false; } }
        public bool IsPlaying(string name) { AnimationState s = Find(name); return s != null && s.playing; }

        public IEnumerator GetEnumerator() => states.ToArray().GetEnumerator();
    }

    /// <summary>Counts what is emitted (particleCount, emitCalls); nothing is simulated.</summary>
    public class ParticleEmitter : Component
    {
        public bool enabled { get; set; } = true;
        public bool emit { get; set; } = true;
        public float minSize { get; set; } = 0.1f;
        public float maxSize { get; set; } = 0.1f;
        public float minEnergy { get; set; } = 3f;
        public float maxEnergy { get; set; } = 3f;
        public float minEmission { get; set; } = 50f;
        public float maxEmission { get; set; } = 50f;
        public float angularVelocity { get; set; }
        public float rndAngularVelocity { get; set; }
        public bool rndRotation { get; set; }
        public bool useWorldSpace { get; set; } = true;
        public Vector3 worldVelocity { get; set; }
        public Vector3 localVelocity { get; set; }
        public Vector3 rndVelocity { get; set; }
        [field: NonSerialized] public int particleCount { get; private set; }
        [field: NonSerialized] public int emitCalls { get; private set; }

        public void Emit() { emitCalls++; particleCount += Math.Max(1, (int)((minEmission + maxEmission) / 2)); }
        public void Emit(int count) { emitCalls++; particleCount += Math.Max(0, count); }
        public void Emit(Vector3 pos, Vector3 velocity, float size, float energy, Color color) { emitCalls++; particleCount++; }
        public void ClearParticles() { particleCount = 0; }
    }

    public class ParticleSystem : Component
    {
        [NonSerialized] bool playing, paused;

        public bool enableEmission { get; set; } = true;
        public bool playOnAwake { get; set; } = true;
        public bool loop { get; set; } = true;
        public float duration { get; set; } = 5f;
        public float emissionRate { get; set; } = 10f;
        public float startLifetime { get; set; } = 5f;
        public float startSpeed { get; set; } = 5f;
        public float startSize { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public float playbackSpeed { get; set; } = 1f;
        public float time { get; set; }
        [field: NonSerialized] public int particleCount { get; private set; }

        public bool isPlaying => playing;
        public bool isPaused => paused;
        public bool isStopped => !playing && !paused;

        public void Play() { playing = true; paused = false; }
        public void Play(bool withChildren) => Play();
        public void Stop() { playing = false; paused = false; }
        public void Stop(bool withChildren) => Stop();
        public void Pause() { if (playing) { playing = false; paused = true; } }
        public void Pause(bool withChildren) => Pause();
        public void Clear() { particleCount = 0; }
        public void Clear(bool withChildren) => Clear();
        public void Emit(int count) { particleCount += Math.Max(0, count); }
    }

    /// <summary>Placeholder for the Android bridge: no Java here, calls return defaults.</summary>
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { ClassName = className; }
        public string ClassName { get; }
        public void Call(string methodName, params object[] args) { }
        public T Call<T>(string methodName, params object[] args) => default(T);
        public void CallStatic(string methodName, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args) => default(T);
        public T Get<T>(string fieldName) => default(T);
        public T GetStatic<T>(string fieldName) => default(T);
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
