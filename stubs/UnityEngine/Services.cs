// Part of the stand-in for Unity's engine API (not Unity's code): Time, Debug, PlayerPrefs, Resources and Application.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16
    }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    /// <summary>Advanced only by Host.Frame: realtimeSinceStartup is the sum of the unscaled frame times.</summary>
    public static class Time
    {
        internal static double timeD, unscaledD, levelLoadedAt;

        public static float time => (float)timeD;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float unscaledTime => (float)unscaledD;
        public static float realtimeSinceStartup => (float)unscaledD;
        public static float timeSinceLevelLoad => (float)(timeD - levelLoadedAt);
        public static float smoothDeltaTime => deltaTime;
        public static float fixedTime => (float)timeD;
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static int frameCount { get; private set; }
        public static int captureFramerate { get; set; }

        internal static void Advance(float dt)
        {
            if (dt < 0f || float.IsNaN(dt)) dt = 0f;
            unscaledDeltaTime = dt;
            deltaTime = dt * Math.Max(0f, timeScale);
            timeD += deltaTime;
            unscaledD += dt;
            frameCount++;
        }

        internal static void LevelLoaded() => levelLoadedAt = timeD;

        internal static void ResetState()
        {
            timeD = unscaledD = levelLoadedAt = 0;
            deltaTime = unscaledDeltaTime = 0f;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }

    /// <summary>Every message goes to <see cref="logs"/>; errors and exceptions also to <see cref="errors"/>.</summary>
    public static class Debug
    {
        public static readonly List<string> logs = new List<string>();
        public static readonly List<string> errors = new List<string>();
        public static readonly List<string> warnings = new List<string>();
        /// <summary>When true, messages are also written to the console.</summary>
        public static bool echo;
        public static bool isDebugBuild => true;
        public static bool developerConsoleVisible { get; set; }

        static void Add(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            lock (logs)
            {
                logs.Add(text);
                if (type == LogType.Error || type == LogType.Exception) errors.Add(text);
                if (type == LogType.Warning) warnings.Add(text);
            }
            if (echo)
            {
                if (type == LogType.Log) Console.WriteLine(text);
                else Console.WriteLine("[" + type + "] " + text);
            }
        }

        public static void Log(object message) => Add(LogType.Log, message);
        public static void Log(object message, Object context) => Add(LogType.Log, message);
        public static void LogWarning(object message) => Add(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Add(LogType.Warning, message);
        public static void LogError(object message) => Add(LogType.Error, message);
        public static void LogError(object message, Object context) => Add(LogType.Error, message);
        /// <summary>Logged as an error: "Type: message" and the stack trace.</summary>
        public static void LogException(Exception exception) => Add(LogType.Exception, exception == null ? null : exception.GetType().FullName + ": " + exception.Message + "\n" + exception.StackTrace);
        public static void LogException(Exception exception, Object context) => LogException(exception);

        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
        public static void Break() { }

        public static void Clear()
        {
            lock (logs) { logs.Clear(); errors.Clear(); warnings.Clear(); }
        }
    }

    /// <summary>
    /// Kept in memory and written to PlayerPrefs.json under Application.persistentDataPath by Save()
    /// (and Host.Reset); read from that file on first use after the path was set or changed.
    /// </summary>
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static readonly object gate = new object();
        static readonly JsonSerializerOptions json = new JsonSerializerOptions { WriteIndented = true, NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals };
        static Store cache;
        static string cacheDir;

        /// <summary>The file the prefs are saved to.</summary>
        public static string filePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Store Data
        {
            get
            {
                string dir = Application.persistentDataPath;
                if (cache != null && cacheDir == dir) return cache;
                cacheDir = dir;
                cache = new Store();
                string file = Path.Combine(dir, "PlayerPrefs.json");
                try
                {
                    if (File.Exists(file)) cache = JsonSerializer.Deserialize<Store>(File.ReadAllText(file), json) ?? new Store();
                }
                catch (Exception e) { Debug.LogWarning("PlayerPrefs: could not read " + file + ": " + e.Message); }
                cache.ints = cache.ints ?? new Dictionary<string, int>();
                cache.floats = cache.floats ?? new Dictionary<string, float>();
                cache.strings = cache.strings ?? new Dictionary<string, string>();
                return cache;
            }
        }

        static void Remove(Store s, string key) { s.ints.Remove(key); s.floats.Remove(key); s.strings.Remove(key); }

        public static void SetInt(string key, int value) { lock (gate) { Store s = Data; Remove(s, key); s.ints[key] = value; } }
        public static void SetFloat(string key, float value) { lock (gate) { Store s = Data; Remove(s, key); s.floats[key] = value; } }
        public static void SetString(string key, string value) { lock (gate) { Store s = Data; Remove(s, key); s.strings[key] = value ?? ""; } }
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) { lock (gate) return Data.ints.TryGetValue(key, out int v) ? v : defaultValue; }
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) { lock (gate) return Data.floats.TryGetValue(key, out float v) ? v : defaultValue; }
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) { lock (gate) return Data.strings.TryGetValue(key, out string v) ? v : defaultValue; }
        public static bool HasKey(string key) { lock (gate) { Store s = Data; return s.ints.ContainsKey(key) || s.floats.ContainsKey(key) || s.strings.ContainsKey(key); } }
        public static void DeleteKey(string key) { lock (gate) Remove(Data, key); }
        public static void DeleteAll() { lock (gate) { Store s = Data; s.ints.Clear(); s.floats.Clear(); s.strings.Clear(); } }

        public static void Save()
        {
            lock (gate) Write(Data, cacheDir);
        }

        static void Write(Store s, string dir)
        {
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, "PlayerPrefs.json"), tmp = file + ".tmp";
            File.WriteAllText(tmp, JsonSerializer.Serialize(s, json));
            File.Move(tmp, file, true);
        }

        /// <summary>Writes the cached prefs to the folder they were read from, then forgets them.</summary>
        internal static void SaveAndDrop()
        {
            lock (gate)
            {
                try { if (cache != null) Write(cache, cacheDir); }
                finally { cache = null; cacheDir = null; }
            }
        }
    }

    /// <summary>
    /// Loads from files under <see cref="root"/>: text files (.txt .json .bytes .xml .csv ...) as
    /// TextAsset, .asset as a Mesh (the stand-in's mesh asset form: JSON with "vertices", "uv" and
    /// "triangles"), images as a Texture2D;
    /// null when nothing is there, as Unity. The same path gives the same object until Host.Reset.
    /// </summary>
    public static class Resources
    {
        static readonly string[] textExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml" };
        static readonly string[] meshExtensions = { ".asset" };
        static readonly string[] imageExtensions = { ".png", ".jpg", ".jpeg" };
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static string root { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        internal static void ResetState() { lock (loaded) loaded.Clear(); }

        public static Object Load(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            string full = Path.Combine(root, path.Replace('\\', '/').Trim('/'));
            string dir = Path.GetDirectoryName(full), baseName = Path.GetFileName(full);
            if (string.IsNullOrEmpty(baseName) || !Directory.Exists(dir)) return null;
            string file = null;
            foreach (StringComparison cmp in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
            {
                foreach (string f in Directory.GetFiles(dir))
                    if (string.Equals(Path.GetFileNameWithoutExtension(f), baseName, cmp) && Kind(f) != null) { file = f; break; }
                if (file != null) break;
            }
            if (file == null) return null;
            lock (loaded)
            {
                if (loaded.TryGetValue(file, out Object cached) && cached != null) return cached;
                Object asset = Read(file);
                loaded[file] = asset;
                return asset;
            }
        }

        static string Kind(string file)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            if (Array.IndexOf(textExtensions, ext) >= 0) return "text";
            if (Array.IndexOf(meshExtensions, ext) >= 0) return "mesh";
            if (Array.IndexOf(imageExtensions, ext) >= 0) return "image";
            return null;
        }

        static Object Read(string file)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            switch (Kind(file))
            {
                case "text":
                    byte[] bytes = File.ReadAllBytes(file);
                    string text = new UTF8Encoding(false).GetString(bytes);
                    if (text.Length > 0 && text[0] == '\uFEFF') text = text.Substring(1);
                    return new TextAsset(text, bytes) { name = name };
                case "mesh":
                    using (System.Text.Json.JsonDocument doc = System.Text.Json.JsonDocument.Parse(File.ReadAllText(file)))
                    {
                        var data = doc.RootElement;
                        var vertices = new List<Vector3>();
                        var uv = new List<Vector2>();
                        var triangles = new List<int>();
                        foreach (var v in data.GetProperty("vertices").EnumerateArray()) vertices.Add(new Vector3(v[0].GetSingle(), v[1].GetSingle(), v[2].GetSingle()));
                        foreach (var v in data.GetProperty("uv").EnumerateArray()) uv.Add(new Vector2(v[0].GetSingle(), v[1].GetSingle()));
                        foreach (var t in data.GetProperty("triangles").EnumerateArray()) triangles.Add(t.GetInt32());
                        return new Mesh { name = name, vertices = vertices.ToArray(), uv = uv.ToArray(), triangles = triangles.ToArray() };
                    }
                default:
                    var tex = new Texture2D { name = name };
                    tex.LoadImage(File.ReadAllBytes(file));
                    return tex;
            }
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object o = Load(path);
            return o != null && (systemTypeInstance == null || systemTypeInstance.IsInstanceOfType(o)) ? o : null;
        }
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            string dir = Path.Combine(root, (path ?? "").Replace('\\', '/').Trim('/'));
            var result = new List<Object>();
            if (!Directory.Exists(dir)) return result.ToArray();
            string rel = (path ?? "").Trim('/');
            foreach (string f in Directory.GetFiles(dir))
            {
                if (Kind(f) == null) continue;
                Object o = Load(Path.Combine(rel, Path.GetFileNameWithoutExtension(f)), systemTypeInstance);
                if (o != null && !result.Contains(o)) result.Add(o);
            }
            return result.ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
        public static void UnloadAsset(Object assetToUnload) { }
    }

    /// <summary>
    /// LoadLevel is deferred to the end of the frame (at once outside a frame): every root object not
    /// kept by DontDestroyOnLoad is destroyed, then the host's levelLoader builds the level.
    /// </summary>
    public static class Application
    {
        static readonly string defaultDataPath = Path.Combine(Path.GetTempPath(), "UnityStandIn", "PersistentData");

        public static string persistentDataPath { get; set; } = defaultDataPath;
        public static string temporaryCachePath { get; set; } = Path.Combine(Path.GetTempPath(), "UnityStandIn", "Cache");
        public static string dataPath { get; set; } = AppContext.BaseDirectory;
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");

        /// <summary>The host's callback that builds a level by name (not a Unity member).</summary>
        public static Action<string> levelLoader;
        public static string loadedLevelName { get; set; } = "";
        public static int loadedLevel { get; set; }
        public static int levelCount { get; set; } = 1;
        public static bool isLoadingLevel => false;

        /// <summary>URLs passed to OpenURL, in order (not a Unity member).</summary>
        public static readonly List<string> openedURLs = new List<string>();
        /// <summary>Set by Quit() (not a Unity member).</summary>
        public static bool quitRequested { get; private set; }

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static string unityVersion => "4.6.9f1";
        public static string version { get; set; } = "1.0";
        public static string bundleIdentifier { get; set; } = "com.example.game";

        public static void LoadLevel(string name) => Host.LoadLevel(name);
        public static void LoadLevel(int index) => Host.LoadLevel(index.ToString());
        public static AsyncOperation LoadLevelAsync(string name) { Host.LoadLevel(name); return new AsyncOperation(); }

        public static void OpenURL(string url) { lock (openedURLs) openedURLs.Add(url); }
        public static void Quit() { quitRequested = true; }

        internal static void ResetState()
        {
            levelLoader = null;
            loadedLevelName = "";
            loadedLevel = 0;
            lock (openedURLs) openedURLs.Clear();
            quitRequested = false;
            targetFrameRate = -1;
            runInBackground = false;
        }
    }
}
