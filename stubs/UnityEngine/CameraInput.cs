// Part of the stand-in for Unity's engine API (not Unity's code): Camera, Screen, Input and the immediate-mode GUI.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public enum KeyCode { Escape = 27, Q = 113, W = 119 }

    /// <summary>Orthographic (the game makes no perspective camera), looking along its transform's forward.</summary>
    public class Camera : Behaviour
    {
        /// <summary>Half the view height in world units, at every distance.</summary>
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; } = 0.3f;
        /// <summary>Normalized viewport rectangle (0,0,1,1 by default).</summary>
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);

        public Rect pixelRect
        {
            get { Rect r = rect; return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height); }
        }
        public float pixelWidth => pixelRect.width;
        public float pixelHeight => pixelRect.height;
        public float aspect => pixelHeight == 0 ? 1f : pixelWidth / pixelHeight;

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float h = orthographicSize;
            Vector3 local = new Vector3((v.x * 2f - 1f) * h * aspect, (v.y * 2f - 1f) * h, v.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = orthographicSize;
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

        /// <summary>Origin on the near plane; direction the camera's forward.</summary>
        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewportPoint(position));
        public Ray ViewportPointToRay(Vector3 v) => new Ray(ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane)), transform.forward);
    }

    /// <summary>Screen size in pixels, set by the host (640 x 960 by default).</summary>
    public static class Screen
    {
        public static int width { get; set; } = 640;
        public static int height { get; set; } = 960;

        internal static void ResetState()
        {
            width = 640; height = 960;
        }
    }

    /// <summary>
    /// Host-set mouse and key state. Down/Up are true during the one frame after the host changed the
    /// state (a press and release between two frames gives both in that frame).
    /// </summary>
    public static class Input
    {
        static readonly bool[] held = new bool[3], pendingDown = new bool[3], pendingUp = new bool[3], down = new bool[3], up = new bool[3];

        public static Vector3 mousePosition { get; set; }
        /// <summary>Characters typed this frame ('\b' for backspace); cleared after each frame.</summary>
        public static string inputString { get; set; } = "";

        public static void SetMouseButton(int button, bool isDown)
        {
            if (button < 0 || button > 2 || held[button] == isDown) return;
            held[button] = isDown;
            if (isDown) pendingDown[button] = true; else pendingUp[button] = true;
        }

        public static bool GetMouseButton(int button) => button >= 0 && button < 3 && held[button];
        public static bool GetMouseButtonDown(int button) => button >= 0 && button < 3 && down[button];
        public static bool GetMouseButtonUp(int button) => button >= 0 && button < 3 && up[button];

        static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>(), keysPendingDown = new HashSet<KeyCode>(), keysPendingUp = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();

        public static void SetKey(KeyCode key, bool isDown)
        {
            if (isDown ? !keysHeld.Add(key) : !keysHeld.Remove(key)) return;
            (isDown ? keysPendingDown : keysPendingUp).Add(key);
        }

        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        public static bool GetKeyUp(KeyCode key) => keysUp.Contains(key);

        internal static void BeginFrame()
        {
            for (int i = 0; i < 3; i++)
            {
                down[i] = pendingDown[i]; up[i] = pendingUp[i];
                pendingDown[i] = pendingUp[i] = false;
            }
            keysDown.Clear();
            keysDown.UnionWith(keysPendingDown);
            keysUp.Clear();
            keysUp.UnionWith(keysPendingUp);
            keysPendingDown.Clear();
            keysPendingUp.Clear();
        }

        internal static void EndFrame() { inputString = ""; }

        internal static void ResetState()
        {
            for (int i = 0; i < 3; i++) held[i] = pendingDown[i] = pendingUp[i] = down[i] = up[i] = false;
            keysHeld.Clear(); keysPendingDown.Clear(); keysPendingUp.Clear(); keysDown.Clear(); keysUp.Clear();
            mousePosition = Vector3.zero;
            inputString = "";
        }
    }

    /// <summary>A control drawn by GUI during the last OnGUI phase (for tests; not a Unity type).</summary>
    public sealed class GUIControl
    {
        public Rect rect;
        public string text;
        public Color color;
    }

    /// <summary>
    /// Immediate-mode GUI in GUI coordinates (y down from the top of the screen). A Button is
    /// clicked in the frame mouse button 0 is released inside it; a mouse-down inside a TextField
    /// gives it the keyboard focus, and while focused it takes Input.inputString.
    /// </summary>
    public static class GUI
    {
        public static Color color { get; set; } = Color.white;

        /// <summary>The controls drawn in the current or last frame, in drawing order.</summary>
        public static readonly List<GUIControl> controls = new List<GUIControl>();
        /// <summary>Index (drawing order in a frame) of the control with the keyboard focus, or -1.</summary>
        public static int focusedControl { get; private set; } = -1;

        internal static void BeginFrame() { controls.Clear(); }

        internal static void ResetState()
        {
            controls.Clear();
            focusedControl = -1;
            color = Color.white;
        }

        static Vector2 MouseInGui => new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);

        static int Record(Rect rect, string text)
        {
            controls.Add(new GUIControl { rect = rect, text = text, color = color });
            return controls.Count - 1;
        }

        public static bool Button(Rect position, string text)
        {
            Record(position, text);
            return Input.GetMouseButtonUp(0) && position.Contains(MouseInGui);
        }

        public static string TextField(Rect position, string text) => TextField(position, text, -1);
        public static string TextField(Rect position, string text, int maxLength)
        {
            text = text ?? "";
            int id = Record(position, text);
            if (Input.GetMouseButtonDown(0))
            {
                if (position.Contains(MouseInGui)) focusedControl = id;
                else if (focusedControl == id) focusedControl = -1;
            }
            if (focusedControl != id || string.IsNullOrEmpty(Input.inputString)) return text;
            var sb = new StringBuilder(text);
            foreach (char ch in Input.inputString)
            {
                if (ch == '\b') { if (sb.Length > 0) sb.Length--; }
                else if (ch != '\n' && ch != '\r' && (maxLength < 0 || sb.Length < maxLength)) sb.Append(ch);
            }
            string result = sb.ToString();
            controls[id].text = result;
            return result;
        }
    }
}
