// Part of the stand-in for Unity's engine API (not Unity's code): meshes, materials, textures, renderers, text, audio, animation and particles as plain state.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum PlayMode { StopSameLayer = 0 }
    public enum WrapMode { Once = 1 }

    public struct BoneWeight
    {
        public float weight0 { get; set; }
        public int boneIndex0 { get; set; }
    }

    /// <summary>Arrays are copied in and out, as Unity's mesh accessors do.</summary>
    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0], m_Normals = new Vector3[0];
        Vector2[] m_Uv = new Vector2[0];
        int[] m_Triangles = new int[0];

        static T[] Copy<T>(T[] a) => a == null ? new T[0] : (T[])a.Clone();

        public Vector3[] vertices { get { return Copy(m_Vertices); } set { m_Vertices = Copy(value); } }
        public Vector3[] normals { get { return Copy(m_Normals); } set { m_Normals = Copy(value); } }
        public Vector2[] uv { get { return Copy(m_Uv); } set { m_Uv = Copy(value); } }
        public int[] triangles { get { return Copy(m_Triangles); } set { m_Triangles = Copy(value); } }
        public BoneWeight[] boneWeights { get; set; }
        public Matrix4x4[] bindposes { get; set; }

        internal override Object CloneAsset()
        {
            Mesh m = (Mesh)base.CloneAsset();
            m.m_Vertices = Copy(m_Vertices); m.m_Normals = Copy(m_Normals); m.m_Uv = Copy(m_Uv); m.m_Triangles = Copy(m_Triangles);
            return m;
        }
    }

    public class MeshFilter : Component
    {
        Mesh m_Mesh;
        [NonSerialized] bool m_Owned;

        public Mesh sharedMesh => m_Mesh;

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

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }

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
    }

    public class LineRenderer : Renderer { }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        public float characterSize { get; set; } = 1f;
    }

    public class GUIElement : Behaviour { }

    public class GUIText : GUIElement { }

    public class Shader : Object { }

    /// <summary>Colours kept in a table (an unset colour reads white); SetFloat keeps nothing, as nothing reads floats back.</summary>
    public class Material : Object
    {
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        [NonSerialized] internal Renderer owner;

        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }
        public Vector2 mainTextureOffset { get; set; }
        public Vector2 mainTextureScale { get; set; } = Vector2.one;

        public Material() { }
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            mainTexture = source.mainTexture;
            mainTextureOffset = source.mainTextureOffset;
            mainTextureScale = source.mainTextureScale;
            colors = new Dictionary<string, Color>(source.colors);
        }

        internal override Object CloneAsset() => new Material(this) { name = name + "(Clone)" };

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public void SetColor(string propertyName, Color value) => colors[propertyName] = value;
        public Color GetColor(string propertyName) => colors.TryGetValue(propertyName, out Color c) ? c : Color.white;
        public void SetFloat(string propertyName, float value) { }
    }

    public class Texture : Object
    {
        public int width { get; set; } = 2;
        public int height { get; set; } = 2;
    }

    /// <summary>A placeholder 2x2 texture unless sized; image data is not decoded (PNG size is read).</summary>
    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        /// <summary>Takes the size from a PNG header when the bytes are a PNG; true for any non-empty data.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length == 0) return false;
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
            {
                width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            }
            return true;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text ?? ""; }

        public string text { get; }
    }

    public class AudioClip : Object
    {
        public float length { get; } = 1f;
    }

    /// <summary>isPlaying from Play until the clip's length of game time passed (looping: until Stop).</summary>
    public class AudioSource : Behaviour
    {
        [NonSerialized] bool playing;
        [NonSerialized] double startedAt;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool mute { get; }
        public bool loop { get; set; }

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
        public void Stop() { playing = false; }
        public void Pause() { playing = false; }
    }

    public class AnimationClip : Object
    {
        public float length { get; } = 1f;
    }

    /// <summary>
    /// Time runs with game time from Play at speed; the clip plays once: it stops (and rewinds to 0)
    /// at its end. wrapMode is kept but not applied (the game sets only Once).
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

        internal bool playing { get { Sync(); return m_Playing; } }

        float Current() => m_BaseTime + (float)(Time.timeD - m_Stamp) * m_Speed;

        void Sync()
        {
            if (!m_Playing) return;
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
    /// 1); Play records the clip name in lastPlayed and isPlaying lasts the clip's length.
    /// </summary>
    public class Animation : Behaviour, IEnumerable
    {
        List<AnimationState> states = new List<AnimationState>();

        public AnimationClip clip { get; set; }
        [field: NonSerialized] public string lastPlayed { get; private set; }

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

        public bool Play() => clip != null && Play(clip.name);
        public bool Play(string animation, PlayMode mode) => Play(animation);
        /// <summary>Stops the other states (they are all on one layer) and starts this one.</summary>
        public bool Play(string animation)
        {
            AnimationState target = GetState(animation);
            foreach (AnimationState s in states)
                if (!ReferenceEquals(s, target)) s.Stop();
            target.Start();
            lastPlayed = animation;
            return true;
        }

        public void Stop() { foreach (AnimationState s in states) s.Stop(); }

        public bool isPlaying { get { foreach (AnimationState s in states) if (s.playing) return true; return false; } }
        public bool IsPlaying(string name) { AnimationState s = Find(name); return s != null && s.playing; }

        public IEnumerator GetEnumerator() => states.ToArray().GetEnumerator();
    }

    /// <summary>Nothing is emitted or simulated.</summary>
    public class ParticleEmitter : Component
    {
        public float angularVelocity { get; set; }
        public bool rndRotation { get; set; }

        public void Emit() { }
        public void ClearParticles() { }
    }

    public class ParticleSystem : Component
    {
        public bool enableEmission { get; set; } = true;
    }

    /// <summary>Placeholder for the Android bridge: no Java here.</summary>
    public class AndroidJavaClass { }
}
