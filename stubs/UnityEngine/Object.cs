// Part of the stand-in for Unity's engine API (not Unity's code): Object, Component, Behaviour, MonoBehaviour, GameObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    /// <summary>Base of everything the engine owns. A destroyed Object compares equal to null, as in Unity.</summary>
    public class Object
    {
        static int lastInstanceId;
        [NonSerialized] internal int instanceId = Interlocked.Increment(ref lastInstanceId);
        [NonSerialized] internal bool destroyed, destroying;
        [NonSerialized] string m_Name = "";

        public string name { get { return GetName(); } set { SetName(value); } }
        internal virtual string GetName() => m_Name;
        internal virtual void SetName(string value) { m_Name = value; }

        public override int GetHashCode() => instanceId;
        public override bool Equals(object other)
        {
            if (other != null && !(other is Object)) return false;
            return this == (Object)other;
        }

        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object exists) => !IsNull(exists);

        /// <summary>Deferred to the end of the current frame (or of the next Host.Frame when called outside one).</summary>
        public static void Destroy(Object obj) => Host.QueueDestroy(obj);

        /// <summary>Marks the root GameObject of obj as kept across Application.LoadLevel.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (IsNull(go)) return;
            go.transform.root.gameObject.keepOnLoad = true;
        }

        public static Object Instantiate(Object original) => Host.Instantiate(original);

        /// <summary>Memberwise copy for assets, named "name(Clone)"; overridden where arrays or tables must not be shared.</summary>
        internal virtual Object CloneAsset()
        {
            Object o = (Object)MemberwiseClone();
            o.instanceId = Interlocked.Increment(ref lastInstanceId);
            o.destroyed = false;
            o.m_Name = m_Name + "(Clone)";
            return o;
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.transform;
        public Renderer renderer => GetComponent<Renderer>();
        public Animation animation => GetComponent<Animation>();
        public AudioSource audio => GetComponent<AudioSource>();
        public Camera camera => GetComponent<Camera>();
        public Collider collider => GetComponent<Collider>();
        public Rigidbody rigidbody => GetComponent<Rigidbody>();
        public ParticleEmitter particleEmitter => GetComponent<ParticleEmitter>();
        public GUIText guiText => GetComponent<GUIText>();

        internal override string GetName() => m_GameObject != null ? m_GameObject.name : base.GetName();
        internal override void SetName(string value) { if (m_GameObject != null) m_GameObject.name = value; else base.SetName(value); }

        public string tag { get { return m_GameObject?.tag; } set { m_GameObject.tag = value; } }

        public T GetComponent<T>() => m_GameObject == null ? default(T) : m_GameObject.GetComponent<T>();
        public Component GetComponent(Type type) => m_GameObject?.GetComponent(type);
        public T GetComponentInChildren<T>() => m_GameObject == null ? default(T) : m_GameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => m_GameObject?.GetComponentsInChildren<T>() ?? new T[0];
        public Component[] GetComponentsInChildren(Type type) => m_GameObject?.GetComponentsInChildren(type) ?? new Component[0];

        public void SendMessage(string methodName, object value) => m_GameObject.SendMessage(methodName, value);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => m_GameObject.SendMessage(methodName, value, options);
        public void SendMessage(string methodName, SendMessageOptions options) => m_GameObject.SendMessage(methodName, options);
    }

    public class Behaviour : Component
    {
        [NonSerialized] internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set { if (m_Enabled != value) { m_Enabled = value; OnEnabledChanged(); } }
        }

        internal virtual void OnEnabledChanged() { }
    }

    /// <summary>Base of the game's scripts. Lifecycle messages are found by name, whatever their access.</summary>
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started, live;

        public bool useGUILayout { get; set; } = true;

        internal override void OnEnabledChanged() => Host.EnabledChanged(this);

        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => Host.StartCoroutine(this, methodName, null, false);
        public Coroutine StartCoroutine(string methodName, object value) => Host.StartCoroutine(this, methodName, value, true);
        public void StopCoroutine(string methodName) => Host.StopCoroutines(this, c => c.methodName == methodName);
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal Transform m_Transform;
        [NonSerialized] internal bool m_ActiveSelf = true;
        /// <summary>The active state the components were last told of (Awake/OnEnable or OnDisable).</summary>
        [NonSerialized] internal bool activeNotified;
        [NonSerialized] internal bool keepOnLoad;
        string m_Tag = "Untagged";

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool notified)
        {
            this.name = name;
            m_Transform = new Transform { m_GameObject = this };
            components.Add(m_Transform);
            activeNotified = notified;
            Host.Register(this);
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        public Renderer renderer => GetComponent<Renderer>();
        public Animation animation => GetComponent<Animation>();
        public AudioSource audio => GetComponent<AudioSource>();
        public Camera camera => GetComponent<Camera>();
        public Collider collider => GetComponent<Collider>();
        public ParticleEmitter particleEmitter => GetComponent<ParticleEmitter>();

        /// <summary>
        /// Any string is accepted as a tag in this stub, and null becomes "Untagged"; Unity throws
        /// when the tag is not defined in the project's tag list.
        /// </summary>
        public string tag { get { return m_Tag; } set { m_Tag = value ?? "Untagged"; } }
        public int layer { get; set; }

        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return !destroyed;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || destroyed) return;
            m_ActiveSelf = value;
            Host.RefreshActivation(this);
        }

        public T AddComponent<T>() where T : Component => (T)Host.AddComponent(this, typeof(T), true);
        public Component AddComponent(Type componentType) => Host.AddComponent(this, componentType, true);

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T t) return t;
            return default(T);
        }
        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (Component c in components)
                for (Type t = c.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                    if (t.Name == type || t.FullName == type) return c;
            return null;
        }
        /// <summary>The components of this object, then of its children depth first; inactive objects are skipped.</summary>
        IEnumerable<Component> ComponentsInChildren() => Host.Subtree(this, false).SelectMany(go => go.components);
        public T GetComponentInChildren<T>() => ComponentsInChildren().OfType<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => ComponentsInChildren().OfType<T>().ToArray();
        public Component[] GetComponentsInChildren(Type type) => ComponentsInChildren().Where(type.IsInstanceOfType).ToArray();

        public void SendMessage(string methodName, object value) => Host.SendMessage(this, methodName, value, true, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => Host.SendMessage(this, methodName, value, true, options);
        public void SendMessage(string methodName, SendMessageOptions options) => Host.SendMessage(this, methodName, null, false, options);
        /// <summary>
        /// Does nothing in this stub; Unity poses the object to match the clip's animated
        /// properties at the given time.
        /// </summary>
        public void SampleAnimation(AnimationClip clip, float time) { }

        /// <summary>Finds an active object by name, or by a path "A/B/C" (leading "/" = A must be a root).</summary>
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool rooted = name.StartsWith("/");
            string[] parts = name.Trim('/').Split('/');
            GameObject found = FindPath(parts, rooted || parts.Length > 1);
            if (found == null && !rooted && parts.Length > 1) found = FindPath(parts, false);
            return found;
        }

        static GameObject FindPath(string[] parts, bool firstIsRoot)
        {
            foreach (GameObject go in Host.AllObjects())
            {
                if (go.name != parts[parts.Length - 1] || !go.activeInHierarchy) continue;
                Transform t = go.m_Transform;
                bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; i--)
                {
                    t = t.m_Parent;
                    ok = t != null && t.m_GameObject.name == parts[i];
                }
                if (ok && (!firstIsRoot || t.m_Parent == null)) return go;
            }
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            // A tag that is not defined just matches nothing in this stub, whereas Unity throws
            // for a tag not defined in the project.
            foreach (GameObject go in Host.AllObjects()) if (go.m_Tag == tag && go.activeInHierarchy) list.Add(go);
            return list.ToArray();
        }
    }

    public class YieldInstruction { }

    /// <summary>Resumes after Update once scaled game time has advanced by the given seconds.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>Resumes at the end of the frame, after LateUpdate and OnGUI.</summary>
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal int waitKind;
        internal object waitOn;
        internal double resumeAt;
        internal int yieldFrame;
        internal Coroutine() { }
    }

    /// <summary>Already done: a coroutine that yields it resumes in the next frame (Host reads isDone).</summary>
    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Always true in this stub, so there is never any loading to wait for; in Unity isDone
        /// stays false until the operation has finished.
        /// </summary>
        public bool isDone => true;
    }
}
