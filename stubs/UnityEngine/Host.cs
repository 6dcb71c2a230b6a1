// Part of the stand-in for Unity's engine API (not Unity's code): the player loop, lifecycle messages, coroutines, Destroy and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

#pragma warning disable SYSLIB0050 // the serialization flags are read only to copy fields the way Unity does

namespace UnityEngine
{
    /// <summary>
    /// The host's side of the engine (not a Unity type): runs frames of the player loop and resets
    /// the engine between tests.
    /// </summary>
    public static class Host
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> pendingDestroys = new List<Object>();
        static readonly List<Task> requests = new List<Task>();
        static string pendingLevel;

        /// <summary>Real seconds a frame waits, at its start, for in-flight web requests.</summary>
        const float networkWait = 0.05f;

        /// <summary>True while Frame runs.</summary>
        public static bool inFrame { get; private set; }

        internal static List<GameObject> AllObjects() => objects;
        internal static void Register(GameObject go) => objects.Add(go);

        // ---------------------------------------------------------------- player loop

        /// <summary>
        /// One frame: wait for web requests (up to networkWait), advance Time, input transitions,
        /// pending Starts, FixedUpdate + physics (if deltaTime &gt; 0), Update, coroutines, LateUpdate,
        /// OnGUI, end-of-frame coroutines, pending destroys, a pending LoadLevel.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            if (inFrame) throw new InvalidOperationException("Host.Frame called from inside a frame.");
            WaitForRequests();
            inFrame = true;
            try
            {
                Time.Advance(deltaTime);
                Input.BeginFrame();
                RunStarts();
                if (Time.deltaTime > 0f)
                {
                    // FixedUpdate runs once per frame here, only when deltaTime is above zero, and
                    // physics steps by that whole deltaTime; Unity instead runs FixedUpdate on its
                    // fixed timestep, zero, one or several times in a frame.
                    CallAll("FixedUpdate");
                    Physics.Step(Time.deltaTime);
                }
                CallAll("Update");
                ResumeCoroutines(false);
                CallAll("LateUpdate");
                GUI.BeginFrame();
                // OnGUI is called once per frame here, whereas Unity calls it one or more times
                // each frame, for layout, repaint and each input event.
                CallAll("OnGUI");
                ResumeCoroutines(true);
                ProcessDestroys();
                if (pendingLevel != null)
                {
                    string level = pendingLevel;
                    pendingLevel = null;
                    LoadLevelNow(level);
                }
                coroutines.RemoveAll(c => c.done);
            }
            finally
            {
                Input.EndFrame();
                inFrame = false;
            }
        }

        /// <summary>Runs frames until that many seconds of frame time (the unscaled deltaTime passed to Frame) have passed.</summary>
        public static void Run(float seconds, float deltaTime = 1f / 30f)
        {
            double elapsed = 0;
            while (elapsed < seconds - 1e-6)
            {
                Frame(deltaTime);
                elapsed += deltaTime;
            }
        }

        /// <summary>Runs frames until the condition holds (checked before each frame) or maxSeconds of frame time passed.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds, float deltaTime = 1f / 30f)
        {
            double elapsed = 0;
            while (true)
            {
                if (condition()) return true;
                if (elapsed >= maxSeconds - 1e-6) return false;
                Frame(deltaTime);
                elapsed += deltaTime;
            }
        }

        /// <summary>Sends OnApplicationPause(paused) to every enabled behaviour on an active object.</summary>
        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.live && !b.destroyed) CallMessage(b, "OnApplicationPause", paused);
        }

        /// <summary>
        /// Models quitting and starting a fresh process: saves PlayerPrefs and drops their cache,
        /// destroys every object (kept ones too, with OnDisable/OnDestroy), and resets Time, Input,
        /// Screen, GUI, the physics contacts, the Resources cache, Application's loader and quit
        /// state, Debug logs and request tracking.
        /// </summary>
        public static void Reset()
        {
            try { PlayerPrefs.SaveAndDrop(); } catch (Exception e) { Debug.LogException(e); }
            inFrame = false;
            foreach (GameObject go in objects.ToArray())
                if (go.transform.m_Parent == null) DestroyNow(go);
            foreach (GameObject go in objects.ToArray()) DestroyNow(go);
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            pendingDestroys.Clear();
            pendingLevel = null;
            lock (requests) requests.Clear();
            Time.ResetState();
            Input.ResetState();
            Screen.ResetState();
            GUI.ResetState();
            Physics.ResetState();
            Resources.ResetState();
            Application.ResetState();
            Debug.Clear();
        }

        /// <summary>Registers an in-flight request so that Frame waits for it (up to networkWait).</summary>
        public static void TrackRequest(Task t)
        {
            if (t == null) return;
            lock (requests) requests.Add(t);
        }

        static void WaitForRequests()
        {
            Task[] pending;
            lock (requests)
            {
                requests.RemoveAll(t => t.IsCompleted);
                pending = requests.ToArray();
            }
            if (pending.Length == 0) return;
            try { Task.WaitAll(pending, TimeSpan.FromSeconds(networkWait)); }
            catch (Exception) { }
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (b.started || !b.live || b.destroyed) continue;
                b.started = true;
                CallMessage(b, "Start");
            }
        }

        static void CallAll(string message)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (!b.started || !b.live || b.destroyed) continue;
                MethodInfo m = FindMessage(b.GetType(), message, 0);
                if (m != null) Invoke(b, m, null);
            }
        }

        // ---------------------------------------------------------------- messages

        static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();
        static readonly Dictionary<Type, PropertyInfo> isDoneCache = new Dictionary<Type, PropertyInfo>();

        /// <summary>Instance methods of that name on the type and its bases below MonoBehaviour, most derived first, overrides once.</summary>
        static MethodInfo[] Methods(Type type, string name)
        {
            lock (methodCache)
            {
                if (methodCache.TryGetValue((type, name), out MethodInfo[] found)) return found;
                var list = new List<MethodInfo>();
                var seen = new HashSet<MethodInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name != name || m.IsGenericMethodDefinition || m.IsAbstract) continue;
                        if (!seen.Add(m.GetBaseDefinition())) continue;
                        list.Add(m);
                    }
                }
                found = list.ToArray();
                methodCache[(type, name)] = found;
                return found;
            }
        }

        static readonly Dictionary<(Type, string, int), MethodInfo> messageCache = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>The message of that name taking that many parameters, looked up once per type.</summary>
        static MethodInfo FindMessage(Type type, string name, int parameterCount)
        {
            lock (messageCache)
            {
                if (messageCache.TryGetValue((type, name, parameterCount), out MethodInfo found)) return found;
                found = Array.Find(Methods(type, name), m => m.GetParameters().Length == parameterCount);
                messageCache[(type, name, parameterCount)] = found;
                return found;
            }
        }

        /// <summary>Calls a message with its arguments, or with none when the receiver takes none. Errors are logged.</summary>
        internal static void CallMessage(MonoBehaviour b, string name, params object[] args)
        {
            MethodInfo m = FindMessage(b.GetType(), name, args.Length);
            if (m == null && args.Length > 0) { m = FindMessage(b.GetType(), name, 0); args = null; }
            if (m != null) Invoke(b, m, args != null && args.Length == 0 ? null : args);
        }

        static void Invoke(MonoBehaviour target, MethodInfo m, object[] args)
        {
            object result = null;
            try { result = m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            // Any message that returns an IEnumerator is run as a coroutine here, Awake and Update
            // included; Unity does not run Awake, Update, LateUpdate or FixedUpdate as coroutines.
            if (result is IEnumerator routine && typeof(IEnumerator).IsAssignableFrom(m.ReturnType) && !target.destroyed)
                StartCoroutine(target, routine, null);
        }

        /// <summary>Calls the method on every MonoBehaviour of an active object, enabled or not.</summary>
        internal static void SendMessage(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
        {
            bool received = false;
            if (!Object.IsNull(go) && go.activeInHierarchy)
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (!(c is MonoBehaviour b) || b.destroyed) continue;
                    MethodInfo[] ms = Methods(b.GetType(), name);
                    MethodInfo withArg = null, noArg = null;
                    foreach (MethodInfo m in ms)
                    {
                        ParameterInfo[] ps = m.GetParameters();
                        if (ps.Length == 0 && noArg == null) noArg = m;
                        else if (ps.Length == 1 && withArg == null && Accepts(ps[0].ParameterType, value)) withArg = m;
                    }
                    if (hasValue && withArg != null) { Invoke(b, withArg, new[] { value }); received = true; }
                    else if (noArg != null) { Invoke(b, noArg, null); received = true; }
                    else if (withArg != null) { Invoke(b, withArg, new[] { DefaultOf(withArg.GetParameters()[0].ParameterType) }); received = true; }
                    else if (ms.Length > 0) { Debug.LogError("SendMessage " + name + ": the receiver on " + go.name + " does not take that argument"); received = true; }
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        static bool Accepts(Type t, object value) =>
            value == null ? !t.IsValueType || Nullable.GetUnderlyingType(t) != null : t.IsInstanceOfType(value);

        static object DefaultOf(Type t) => t.IsValueType ? Activator.CreateInstance(t) : null;

        // ---------------------------------------------------------------- components and activation

        internal static Component AddComponent(GameObject go, Type type, bool activate)
        {
            if (Object.IsNull(go)) throw new NullReferenceException("AddComponent on a destroyed GameObject.");
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type == typeof(Transform))
            {
                Debug.LogError("AddComponent: '" + type + "' is not a component type that can be added.");
                return null;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (rc.m_Type0 != null && go.GetComponent(rc.m_Type0) == null) AddComponent(go, rc.m_Type0, activate);
            Component c = CreateComponent(go, type);
            if (c is MonoBehaviour b && activate && go.activeNotified && go.activeInHierarchy) ActivateOne(b);
            return c;
        }

        static Component CreateComponent(GameObject go, Type type)
        {
            Component c;
            try { c = (Component)Activator.CreateInstance(type, nonPublic: true); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
            if (!IsEngineType(type)) FillSerializedDefaults(c, 0);
            c.m_GameObject = go;
            go.components.Add(c);
            if (c is MonoBehaviour b) behaviours.Add(b);
            return c;
        }

        static void ActivateOne(MonoBehaviour b)
        {
            GameObject go = b.m_GameObject;
            if (!b.awoken)
            {
                b.awoken = true;
                CallMessage(b, "Awake");
            }
            if (b.m_Enabled && !b.live && !b.destroyed && !b.destroying && go.activeInHierarchy)
            {
                b.live = true;
                CallMessage(b, "OnEnable");
            }
        }

        internal static void EnabledChanged(MonoBehaviour b)
        {
            GameObject go = b.m_GameObject;
            if (go == null || b.destroyed) return;
            if (b.m_Enabled && !b.live && b.awoken && go.activeNotified && go.activeInHierarchy)
            {
                b.live = true;
                CallMessage(b, "OnEnable");
            }
            else if (!b.m_Enabled && b.live)
            {
                b.live = false;
                CallMessage(b, "OnDisable");
            }
        }

        /// <summary>Stops the behaviour's coroutines and, if it was live, tells it OnDisable.</summary>
        static void Deactivate(MonoBehaviour b)
        {
            StopCoroutines(b, co => true);
            if (b.live)
            {
                b.live = false;
                CallMessage(b, "OnDisable");
            }
        }

        /// <summary>Pre-order list of the object and its descendants (active ones only unless includeInactive).</summary>
        internal static List<GameObject> Subtree(GameObject root, bool includeInactive)
        {
            var list = new List<GameObject>();
            if (!Object.IsNull(root) && (includeInactive || root.activeInHierarchy)) Collect(root, includeInactive, list);
            return list;
        }

        static void Collect(GameObject go, bool includeInactive, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform child in go.transform.children)
                if (includeInactive || child.m_GameObject.m_ActiveSelf) Collect(child.m_GameObject, includeInactive, list);
        }

        /// <summary>Tells every object of the subtree whose active-in-hierarchy state changed: Awake/OnEnable or OnDisable.</summary>
        internal static void RefreshActivation(GameObject root)
        {
            foreach (GameObject go in Subtree(root, true))
            {
                if (go.destroyed || go.destroying) continue;
                bool now = go.activeInHierarchy;
                if (now == go.activeNotified) continue;
                go.activeNotified = now;
                foreach (Component c in go.components.ToArray())
                {
                    if (!(c is MonoBehaviour b) || b.destroyed) continue;
                    if (now)
                    {
                        if (!go.activeInHierarchy || !go.activeNotified) break;
                        ActivateOne(b);
                    }
                    else Deactivate(b);
                }
            }
        }

        // ---------------------------------------------------------------- destroy

        internal static void QueueDestroy(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (obj is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                return;
            }
            pendingDestroys.Add(obj);
        }

        /// <summary>Destroys what is queued, and then what those destructions queued (up to 16 rounds).</summary>
        static void ProcessDestroys()
        {
            for (int pass = 0; pass < 16 && pendingDestroys.Count > 0; pass++)
            {
                Object[] due = pendingDestroys.ToArray();
                pendingDestroys.Clear();
                foreach (Object o in due) DestroyNow(o);
            }
        }

        /// <summary>Destroys at once: OnDisable and OnDestroy to the components (children too), then marks them destroyed.</summary>
        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj) || obj.destroying) return;
            if (obj is GameObject go) DestroyGameObject(go);
            else if (obj is Transform t) QueueDestroy(t);
            else if (obj is Component c)
            {
                c.destroying = true;
                if (c is MonoBehaviour b)
                {
                    Deactivate(b);
                    if (b.awoken) CallMessage(b, "OnDestroy");
                    behaviours.Remove(b);
                }
                c.m_GameObject?.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        static void DestroyGameObject(GameObject root)
        {
            List<GameObject> all = Subtree(root, true);
            all.RemoveAll(g => g.destroying || g.destroyed);
            foreach (GameObject g in all) g.destroying = true;
            foreach (GameObject g in all)
                foreach (Component c in g.components.ToArray())
                {
                    c.destroying = true;
                    if (c is MonoBehaviour b) Deactivate(b);
                }
            foreach (GameObject g in all)
                foreach (Component c in g.components.ToArray())
                    if (c is MonoBehaviour b && b.awoken && !b.destroyed) CallMessage(b, "OnDestroy");
            foreach (GameObject g in all)
            {
                foreach (Component c in g.components)
                {
                    c.destroyed = true;
                    if (c is MonoBehaviour b) { StopCoroutines(b, co => true); behaviours.Remove(b); }
                }
                g.destroyed = true;
                g.activeNotified = false;
                objects.Remove(g);
            }
            Transform rt = root.transform;
            rt.m_Parent?.children.Remove(rt);
            rt.m_Parent = null;
        }

        // ---------------------------------------------------------------- levels

        internal static void LoadLevel(string name)
        {
            if (inFrame) pendingLevel = name;
            else LoadLevelNow(name);
        }

        static void LoadLevelNow(string name)
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.m_Parent == null && !go.keepOnLoad) DestroyNow(go);
            Application.loadedLevelName = name;
            if (Application.levelLoader == null)
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            try { Application.levelLoader(name); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // ---------------------------------------------------------------- coroutines

        const int WaitNextFrame = 0, WaitSeconds = 1, WaitEndOfFrame = 2, WaitCondition = 3;

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (owner.m_GameObject == null || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, methodName = methodName };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, string methodName, object value, bool hasValue)
        {
            MethodInfo chosen = null;
            foreach (MethodInfo m in Methods(owner.GetType(), methodName))
            {
                int n = m.GetParameters().Length;
                if (!typeof(IEnumerator).IsAssignableFrom(m.ReturnType) || n > 1) continue;
                if (chosen == null || (hasValue && n == 1) || (!hasValue && n == 0)) chosen = m;
            }
            if (chosen == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            ParameterInfo[] ps = chosen.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { hasValue ? value : DefaultOf(ps[0].ParameterType) };
            IEnumerator routine;
            try { routine = (IEnumerator)chosen.Invoke(owner, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
            return routine == null ? null : StartCoroutine(owner, routine, methodName);
        }

        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.done = true; return; }
                if (co.done) return;
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { co.done = true; return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is Coroutine)) { co.stack.Push(nested); continue; }
                co.yieldFrame = Time.frameCount;
                co.waitOn = null;
                switch (y)
                {
                    case null: co.waitKind = WaitNextFrame; break;
                    case WaitForSeconds w: co.waitKind = WaitSeconds; co.resumeAt = Time.timeD + w.seconds; break;
                    case WaitForEndOfFrame _: co.waitKind = WaitEndOfFrame; break;
                    case Coroutine other: co.waitKind = WaitCondition; co.waitOn = other; break;
                    default:
                        // Any yielded object with a public bool isDone is waited on until it turns
                        // true here; Unity waits that way only for its own types such as WWW and
                        // AsyncOperation, and resumes after one frame for other objects.
                        co.waitKind = IsDoneProperty(y.GetType()) != null ? WaitCondition : WaitNextFrame;
                        co.waitOn = y;
                        break;
                }
                return;
            }
        }

        static PropertyInfo IsDoneProperty(Type t)
        {
            lock (isDoneCache)
            {
                if (!isDoneCache.TryGetValue(t, out PropertyInfo p))
                {
                    p = t.GetProperty("isDone", BindingFlags.Instance | BindingFlags.Public);
                    if (p != null && p.PropertyType != typeof(bool)) p = null;
                    isDoneCache[t] = p;
                }
                return p;
            }
        }

        static bool Ready(Coroutine co)
        {
            switch (co.waitKind)
            {
                case WaitSeconds: return Time.timeD + 1e-5 >= co.resumeAt;
                case WaitCondition:
                    if (co.waitOn is Coroutine other) return other.done;
                    try { return (bool)IsDoneProperty(co.waitOn.GetType()).GetValue(co.waitOn); }
                    catch (Exception e) { Debug.LogException(e); return true; }
                default: return true;
            }
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (endOfFrame)
                {
                    if (co.waitKind == WaitEndOfFrame) Step(co);
                }
                else if (co.waitKind != WaitEndOfFrame && co.yieldFrame < Time.frameCount && Ready(co)) Step(co);
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (Coroutine co in coroutines)
                if (!co.done && ReferenceEquals(co.owner, owner) && match(co)) co.done = true;
        }

        // ---------------------------------------------------------------- instantiate

        internal static Object Instantiate(Object original)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return CloneHierarchy(go, null);
            if (original is Component c)
            {
                var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
                CloneHierarchy(c.gameObject, map);
                return map[c];
            }
            return original.CloneAsset();
        }

        static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            map = map ?? new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CloneObject(source, null, map, pairs);
            root.name = source.name + "(Clone)";
            foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
            RefreshActivation(root);
            return root;
        }

        static GameObject CloneObject(GameObject s, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var g = new GameObject(s.name, false) { tag = s.tag, layer = s.layer };
            g.m_ActiveSelf = s.m_ActiveSelf;
            map[s] = g;
            map[s.transform] = g.transform;
            Transform st = s.transform, gt = g.transform;
            gt.localPosition = st.localPosition;
            gt.localRotation = st.localRotation;
            gt.localScale = st.localScale;
            if (parent != null) { gt.m_Parent = parent; parent.children.Add(gt); }
            foreach (Component c in s.components)
            {
                if (c is Transform) continue;
                Component nc = CreateComponent(g, c.GetType());
                if (nc == null) continue;
                map[c] = nc;
                pairs.Add(new KeyValuePair<Component, Component>(c, nc));
            }
            foreach (Transform child in st.children) CloneObject(child.m_GameObject, gt, map, pairs);
            return g;
        }

        static readonly object Skip = new object();
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        /// <summary>A new object through its parameterless constructor, or uninitialized when it has none.</summary>
        static object NewInstance(Type t)
        {
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
        }

        /// <summary>
        /// The fields Unity would serialize: for the game's types public or [SerializeField] ones of
        /// serializable types; for the stand-in's own types every field not marked [NonSerialized].
        /// </summary>
        internal static FieldInfo[] SerializedFields(Type type)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(type, out FieldInfo[] found)) return found;
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    bool own = IsEngineType(t);
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsInitOnly || f.IsLiteral) continue;
                        if (!own && !((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType))) continue;
                        list.Add(f);
                    }
                }
                found = list.ToArray();
                fieldCache[type] = found;
                return found;
            }
        }

        internal static bool IsEngineType(Type t) => t.Assembly == typeof(Object).Assembly && t.Namespace == "UnityEngine";

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            // Nested arrays and lists count as serializable here, since the element check
            // recurses; Unity does not serialize an array or list whose element is itself an array
            // or list.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && IsSerializable(t.GetGenericArguments()[0]);
            if (IsEngineType(t)) return t.IsValueType;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t == typeof(object)) return false;
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            return (t.Attributes & TypeAttributes.Serializable) != 0;
        }

        /// <summary>As a scene would hold them: null serialized strings, arrays, lists and [Serializable] objects are made empty.</summary>
        static void FillSerializedDefaults(object o, int depth)
        {
            foreach (FieldInfo f in SerializedFields(o.GetType()))
            {
                if (f.FieldType.IsValueType || f.GetValue(o) != null) continue;
                Type t = f.FieldType;
                object v = null;
                if (t == typeof(string)) v = "";
                else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                else if (t.IsGenericType) v = Activator.CreateInstance(t);
                else if (!typeof(Object).IsAssignableFrom(t) && depth < 7)
                {
                    try { v = NewInstance(t); }
                    catch (Exception) { continue; }
                    FillSerializedDefaults(v, depth + 1);
                }
                if (v != null) f.SetValue(o, v);
            }
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            if (src is Behaviour sb && dst is Behaviour db) db.m_Enabled = sb.m_Enabled;
            CopyFieldValues(src, dst, map, 0);
        }

        static void CopyFieldValues(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(src.GetType()))
            {
                object v = CopyValue(f.GetValue(src), map, depth);
                if (!ReferenceEquals(v, Skip)) f.SetValue(dst, v);
            }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out Object clone) ? clone : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
            if (depth > 7) return Skip;
            if (v is Array a && t.GetArrayRank() == 1)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    object e = CopyValue(a.GetValue(i), map, depth + 1);
                    if (!ReferenceEquals(e, Skip)) copy.SetValue(e, i);
                }
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(t), source = (IList)v;
                foreach (object item in source)
                {
                    object e = CopyValue(item, map, depth + 1);
                    list.Add(ReferenceEquals(e, Skip) ? null : e);
                }
                return list;
            }
            bool deep = IsEngineType(t) ? !t.IsValueType : IsSerializable(t);
            if (!deep) return v;
            object target;
            try
            {
                if (t.IsValueType) target = RuntimeHelpers.GetObjectValue(v);
                else target = NewInstance(t);
            }
            catch (Exception) { return v; }
            CopyFieldValues(v, target, map, depth + 1);
            return target;
        }
    }
}
