// Part of the stand-in for Unity's engine API (not Unity's code): Camera, Screen, Input and the immediate-mode GUI.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, KeypadEnter = 271,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Menu = 319, Mouse0 = 323, Mouse1, Mouse2
    }

    /// <summary>Looks along its transform's forward; orthographic by default (perspective maths kept simple).</summary>
    public class Camera : Behaviour
    {
        float? m_Aspect;

        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        /// <summary>Normalized viewport rectangle (0,0,1,1 by default).</summary>
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);

        public Rect pixelRect
        {
            get { Rect r = rect; return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height); }
            set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
        }
        public float pixelWidth => pixelRect.width;
        public float pixelHeight => pixelRect.height;
        public float aspect
        {
            get { return m_Aspect ?? (pixelHeight == 0 ? 1f : pixelWidth / pixelHeight); }
            set { m_Aspect = value; }
        }
        public void ResetAspect() { m_Aspect = null; }

        public static Camera main
        {
            get
            {
                foreach (GameObject go in Host.AllObjects())
                    if (go.tag == "MainCamera" && go.activeInHierarchy)
                    {
                        Camera c = go.GetComponent<Camera>();
                        if (c != null && c.enabled) return c;
                    }
                return null;
            }
        }
        public static Camera current => main;
        public static Camera[] allCameras
        {
            get
            {
                var list = new List<Camera>();
                foreach (GameObject go in Host.AllObjects())
                    if (go.activeInHierarchy) foreach (Component c in go.components) if (c is Camera cam && cam.enabled) list.Add(cam);
                return list.ToArray();
            }
        }

        float HalfHeightAt(float distance) => orthographic ? orthographicSize : distance * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float h = HalfHeightAt(v.z);
            Vector3 local = new Vector3((v.x * 2f - 1f) * h * aspect, (v.y * 2f - 1f) * h, v.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = HalfHeightAt(local.z);
            if (h == 0f) return new Vector3(0.5f, 0.5f, local.z);
            return new Vector3(local.x / (h * aspect) * 0.5f + 0.5f, local.y / h * 0.5f + 0.5f, local.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 p)
        {
            Rect r = pixelRect;
            return new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 v)
        {
            Rect r = pixelRect;
            return new Vector3(v.x * r.width + r.x, v.y * r.height + r.y, v.z);
        }

        /// <summary>Screen x, y in pixels; z is the distance along the camera's forward.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));
        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));

        /// <summary>Origin on the near plane; direction the camera's forward (orthographic) or from the eye (perspective).</summary>
        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewportPoint(position));
        public Ray ViewportPointToRay(Vector3 v)
        {
            Vector3 origin = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
            Vector3 dir = orthographic ? transform.forward : origin - transform.position;
            return new Ray(origin, dir);
        }
    }

    /// <summary>Screen size in pixels, set by the host (640 x 960 by default).</summary>
    public static class Screen
    {
        public static int width { get; set; } = 640;
        public static int height { get; set; } = 960;
        public static float dpi { get; set; } = 326f;
        public static bool fullScreen { get; set; } = true;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static bool autorotateToPortrait { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; } = true;
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static int sleepTimeout { get; set; }
        public static bool showCursor { get; set; } = true;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }

        internal static void ResetState()
        {
            width = 640; height = 960; dpi = 326f; fullScreen = true;
            orientation = ScreenOrientation.Portrait; sleepTimeout = 0; showCursor = true;
        }
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>
    /// Host-set mouse and keyboard state. Down/Up are true during the one frame after the host
    /// changed the state (a press and release between two frames gives both in that frame).
    /// </summary>
    public static class Input
    {
        static readonly bool[] held = new bool[3], pendingDown = new bool[3], pendingUp = new bool[3], down = new bool[3], up = new bool[3];
        static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>(), keysPendingDown = new HashSet<KeyCode>(), keysPendingUp = new HashSet<KeyCode>(),
            keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; set; }
        /// <summary>Characters typed this frame ('\b' for backspace); cleared after each frame.</summary>
        public static string inputString { get; set; } = "";
        public static Vector3 acceleration { get; set; }
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static int touchCount => 0;
        public static Touch[] touches => new Touch[0];
        public static Touch GetTouch(int index) => throw new ArgumentOutOfRangeException(nameof(index), "Index out of bounds.");
        public static bool anyKey { get { foreach (bool b in held) if (b) return true; return keysHeld.Count > 0; } }
        public static bool anyKeyDown { get { foreach (bool b in down) if (b) return true; return keysDown.Count > 0; } }

        public static void SetMouseButton(int button, bool isDown)
        {
            if (button < 0 || button > 2 || held[button] == isDown) return;
            held[button] = isDown;
            if (isDown) pendingDown[button] = true; else pendingUp[button] = true;
        }

        public static bool GetMouseButton(int button) => button >= 0 && button < 3 && held[button];
        public static bool GetMouseButtonDown(int button) => button >= 0 && button < 3 && down[button];
        public static bool GetMouseButtonUp(int button) => button >= 0 && button < 3 && up[button];

        public static void SetKey(KeyCode key, bool isDown)
        {
            if (isDown ? !keysHeld.Add(key) : !keysHeld.Remove(key)) return;
            if (isDown) keysPendingDown.Add(key); else keysPendingUp.Add(key);
        }

        public static bool GetKey(KeyCode key) => keysHeld.Contains(key);
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        public static bool GetKeyUp(KeyCode key) => keysUp.Contains(key);
        public static bool GetKey(string name) => Enum.TryParse(name, true, out KeyCode k) && GetKey(k);
        public static bool GetKeyDown(string name) => Enum.TryParse(name, true, out KeyCode k) && GetKeyDown(k);
        public static bool GetKeyUp(string name) => Enum.TryParse(name, true, out KeyCode k) && GetKeyUp(k);
        public static float GetAxis(string axisName) => 0f;
        public static float GetAxisRaw(string axisName) => 0f;
        public static bool GetButton(string buttonName) => false;
        public static bool GetButtonDown(string buttonName) => false;
        public static bool GetButtonUp(string buttonName) => false;

        internal static void BeginFrame()
        {
            for (int i = 0; i < 3; i++)
            {
                down[i] = pendingDown[i]; up[i] = pendingUp[i];
                pendingDown[i] = pendingUp[i] = false;
            }
            keysDown.Clear(); keysDown.UnionWith(keysPendingDown); keysPendingDown.Clear();
            keysUp.Clear(); keysUp.UnionWith(keysPendingUp); keysPendingUp.Clear();
        }

        internal static void EndFrame() { inputString = ""; }

        internal static void ResetState()
        {
            for (int i = 0; i < 3; i++) held[i] = pendingDown[i] = pendingUp[i] = down[i] = up[i] = false;
            keysHeld.Clear(); keysPendingDown.Clear(); keysPendingUp.Clear(); keysDown.Clear(); keysUp.Clear();
            mousePosition = Vector3.zero;
            inputString = "";
            acceleration = Vector3.zero;
        }
    }

    /// <summary>A control drawn by GUI during the last OnGUI phase (for tests; not a Unity type).</summary>
    public sealed class GUIControl
    {
        public string kind;
        public Rect rect;
        public string text;
        public Color color;
        public override string ToString() => kind + " " + rect + " \"" + text + "\"";
    }

    /// <summary>
    /// Immediate-mode GUI in GUI coordinates (y down from the top of the screen). A Button is
    /// clicked in the frame mouse button 0 is released inside it; a mouse-down inside a TextField
    /// gives it the keyboard focus, and while focused it takes Input.inputString.
    /// </summary>
    public static class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;
        public static int depth { get; set; }
        public static bool changed { get; set; }

        /// <summary>The controls drawn in the current or last frame, in drawing order.</summary>
        public static readonly List<GUIControl> controls = new List<GUIControl>();
        /// <summary>Index (drawing order in a frame) of the control with the keyboard focus, or -1.</summary>
        public static int focusedControl { get; set; } = -1;

        internal static void BeginFrame() { controls.Clear(); }

        internal static void ResetState()
        {
            controls.Clear();
            focusedControl = -1;
            color = backgroundColor = contentColor = Color.white;
            enabled = true;
            depth = 0;
            changed = false;
        }

        static Vector2 MouseInGui => new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);

        static int Record(string kind, Rect rect, string text)
        {
            controls.Add(new GUIControl { kind = kind, rect = rect, text = text, color = color });
            return controls.Count - 1;
        }

        public static void Label(Rect position, string text) => Record("Label", position, text);
        public static void Label(Rect position, Texture image) => Record("Label", position, image?.name);
        public static void Box(Rect position, string text) => Record("Box", position, text);
        public static void DrawTexture(Rect position, Texture image) => Record("Texture", position, image?.name);

        public static bool Button(Rect position, string text)
        {
            Record("Button", position, text);
            return enabled && Input.GetMouseButtonUp(0) && position.Contains(MouseInGui);
        }
        public static bool Button(Rect position, Texture image) => Button(position, image?.name);

        public static bool Toggle(Rect position, bool value, string text)
        {
            Record("Toggle", position, text);
            return enabled && Input.GetMouseButtonUp(0) && position.Contains(MouseInGui) ? !value : value;
        }

        public static string TextField(Rect position, string text) => TextField(position, text, -1);
        public static string TextField(Rect position, string text, int maxLength)
        {
            text = text ?? "";
            int id = Record("TextField", position, text);
            if (Input.GetMouseButtonDown(0))
            {
                if (position.Contains(MouseInGui)) focusedControl = id;
                else if (focusedControl == id) focusedControl = -1;
            }
            if (focusedControl != id || !enabled || string.IsNullOrEmpty(Input.inputString)) return text;
            var sb = new StringBuilder(text);
            foreach (char ch in Input.inputString)
            {
                if (ch == '\b') { if (sb.Length > 0) sb.Length--; }
                else if (ch != '\n' && ch != '\r' && (maxLength < 0 || sb.Length < maxLength)) sb.Append(ch);
            }
            string result = sb.ToString();
            controls[id].text = result;
            if (result != text) changed = true;
            return result;
        }
    }
}
