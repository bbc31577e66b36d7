// Stand-in for UnityEngine (Unity engine), headless: Input (touches fed by the host), Screen, TouchScreenKeyboard.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        /// <summary>
        /// Nothing here fills deltaPosition, so it stays zero in this stub, while Unity gives the
        /// touch's movement since the last frame.
        /// </summary>
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public TouchPhase phase { get; set; }
        public Touch(int fingerId, Vector2 position, TouchPhase phase) : this()
        {
            this.fingerId = fingerId; this.position = position; this.phase = phase;
        }
    }

    public enum KeyCode { Escape = 27, Space = 32 }

    public static class Input
    {
        static readonly Queue<Touch[]> queue = new Queue<Touch[]>();
        static Touch[] now = new Touch[0];
        static Vector3 mouse;

        public static Touch[] touches => (Touch[])now.Clone();
        public static int touchCount => now.Length;
        public static Touch GetTouch(int index) => now[index];

        // Mouse button 0 follows the first touch, as on a device.
        public static Vector3 mousePosition => mouse;
        public static bool GetMouseButton(int button) => button == 0 && now.Any(t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled);
        public static bool GetMouseButtonDown(int button) => button == 0 && now.Length > 0 && now[0].phase == TouchPhase.Began;
        public static bool GetMouseButtonUp(int button) => button == 0 && now.Length > 0 && now[0].phase == TouchPhase.Ended;
        public static bool anyKey => now.Length > 0;
        public static bool anyKeyDown => GetMouseButtonDown(0);

        // No keyboard, joystick or virtual axes headless.
        public static bool GetKeyDown(KeyCode key) => false;
        public static float GetAxis(string axisName) => 0f;
        public static bool GetButton(string buttonName) => false;
        public static bool GetButtonDown(string buttonName) => false;
        public static bool GetButtonUp(string buttonName) => false;
        public static string[] GetJoystickNames() => new string[0];

        internal static void Tap(float x, float y)
        {
            Vector2 p = new Vector2(x, y);
            queue.Enqueue(new[] { new Touch(0, p, TouchPhase.Began) });
            queue.Enqueue(new[] { new Touch(0, p, TouchPhase.Ended) });
        }
        internal static void BeginFrame()
        {
            now = queue.Count > 0 ? queue.Dequeue() : new Touch[0];
            for (int i = 0; i < now.Length; i++) now[i].deltaTime = Time.deltaTime;
            if (now.Length > 0) mouse = now[0].position;
        }
        internal static void Reset() { queue.Clear(); now = new Touch[0]; mouse = Vector3.zero; }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is a fixed 960 by 640 pixels unless the host changes these fields, whereas
        /// Unity reports the real window or display size.
        /// </summary>
        internal static int w = 960, h = 640;
        public static int width => w;
        public static int height => h;
        public static bool lockCursor { get; set; }
        internal static void Reset() { w = 960; h = 640; lockCursor = false; }
    }

    public enum TouchScreenKeyboardType { Default = 0 }

    // The on-screen keyboard: the host (a user) types into `text` and sets `done` (or `wasCanceled`).
    public class TouchScreenKeyboard
    {
        public static bool hideInput { get; set; }

        public string text { get; set; }
        public bool active { get; set; }
        public bool done { get; set; }
        public bool wasCanceled { get; set; }

        public TouchScreenKeyboard(string text, TouchScreenKeyboardType keyboardType) { this.text = text ?? ""; active = true; }

        /// <summary>
        /// Every option after keyboardType is ignored and no keyboard appears, while Unity shows
        /// the platform's on-screen keyboard.
        /// </summary>
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection = true, bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "")
            => new TouchScreenKeyboard(text, keyboardType);
    }
}
