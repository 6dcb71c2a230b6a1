// Part of the stand-in for Unity's engine API (not Unity's code): Time, Debug, PlayerPrefs, Resources and Application.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>Advanced only by Host.Frame: realtimeSinceStartup is the sum of the unscaled frame times.</summary>
    public static class Time
    {
        internal static double timeD, unscaledD;

        public static float time => (float)timeD;
        public static float deltaTime { get; private set; }
        public static float realtimeSinceStartup => (float)unscaledD;
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; } = 0.02f;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            if (dt < 0f || float.IsNaN(dt)) dt = 0f;
            deltaTime = dt * Math.Max(0f, timeScale);
            timeD += deltaTime;
            unscaledD += dt;
            frameCount++;
        }

        internal static void ResetState()
        {
            timeD = unscaledD = 0;
            deltaTime = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    /// <summary>Every message goes to <see cref="logs"/>; errors and exceptions also to <see cref="errors"/>.</summary>
    public static class Debug
    {
        public static readonly List<string> logs = new List<string>();
        public static readonly List<string> errors = new List<string>();

        static void Add(object message, bool error)
        {
            string text = message == null ? "Null" : message.ToString();
            lock (logs)
            {
                logs.Add(text);
                if (error) errors.Add(text);
            }
        }

        public static void Log(object message) => Add(message, false);
        public static void LogWarning(object message) => Add(message, false);
        public static void LogError(object message) => Add(message, true);
        /// <summary>Logged as an error: "Type: message" and the stack trace.</summary>
        public static void LogException(Exception exception) => Add(exception == null ? null : exception.GetType().FullName + ": " + exception.Message + "\n" + exception.StackTrace, true);

        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }

        public static void Clear()
        {
            lock (logs) { logs.Clear(); errors.Clear(); }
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
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static readonly object gate = new object();
        static readonly JsonSerializerOptions json = new JsonSerializerOptions { WriteIndented = true };
        static Store cache;
        static string cacheDir;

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
                cache.strings = cache.strings ?? new Dictionary<string, string>();
                return cache;
            }
        }

        static void Remove(Store s, string key) { s.ints.Remove(key); s.strings.Remove(key); }

        public static void SetInt(string key, int value) { lock (gate) { Store s = Data; Remove(s, key); s.ints[key] = value; } }
        public static void SetString(string key, string value) { lock (gate) { Store s = Data; Remove(s, key); s.strings[key] = value ?? ""; } }
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) { lock (gate) return Data.ints.TryGetValue(key, out int v) ? v : defaultValue; }
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) { lock (gate) return Data.strings.TryGetValue(key, out string v) ? v : defaultValue; }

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
    /// "triangles"), .prefab as an inactive GameObject template (see Prefab), images as a Texture2D;
    /// null when nothing is there, as Unity. The same path gives the same object until Host.Reset.
    /// </summary>
    public static class Resources
    {
        static readonly string[] textExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml" };
        static readonly string[] meshExtensions = { ".asset" };
        static readonly string[] imageExtensions = { ".png", ".jpg", ".jpeg" };
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static string root { get; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        internal static void ResetState() { lock (loaded) loaded.Clear(); }

        public static Object Load(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            string full = Path.Combine(root, path.Replace('\\', '/').Trim('/'));
            lock (loaded)
            {
                if (loaded.TryGetValue(full, out Object known) && known != null) return known;
            }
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
                if (!loaded.TryGetValue(file, out Object asset) || asset == null) asset = Read(file);
                loaded[file] = asset;
                loaded[full] = asset;
                return asset;
            }
        }

        static string Kind(string file)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            if (Array.IndexOf(textExtensions, ext) >= 0) return "text";
            if (Array.IndexOf(meshExtensions, ext) >= 0) return "mesh";
            if (ext == ".prefab") return "prefab";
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
                    return new TextAsset(text) { name = name };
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
                case "prefab":
                    return Prefab.Read(file);
                default:
                    var tex = new Texture2D { name = name };
                    tex.LoadImage(File.ReadAllBytes(file));
                    return tex;
            }
        }

        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }

    /// <summary>
    /// LoadLevel is deferred to the end of the frame (at once outside a frame): every root object not
    /// kept by DontDestroyOnLoad is destroyed, then the host's levelLoader builds the level.
    /// </summary>
    public static class Application
    {
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "UnityStandIn", "PersistentData");

        /// <summary>The host's callback that builds a level by name (not a Unity member).</summary>
        public static Action<string> levelLoader;
        public static string loadedLevelName { get; set; } = "";

        public static void LoadLevel(string name) => Host.LoadLevel(name);
        public static void OpenURL(string url) { }
        /// <summary>Set when the game asks to quit; the host ends its loop.</summary>
        public static bool quitRequested { get; private set; }
        public static void Quit() { quitRequested = true; }

        internal static void ResetState()
        {
            levelLoader = null;
            loadedLevelName = "";
            quitRequested = false;
        }
    }
}
