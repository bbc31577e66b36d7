// Stand-in for UnityEngine (Unity engine), headless: Input (touches and keys fed by the host), Screen, TouchScreenKeyboard.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
        public float pressure { get; set; }
        public Touch(int fingerId, Vector2 position, TouchPhase phase) : this()
        {
            this.fingerId = fingerId; this.position = position; rawPosition = position; this.phase = phase; tapCount = 1; pressure = 1f;
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Menu = 319,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }

    public enum DeviceOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, FaceUp = 5, FaceDown = 6 }
    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

    public static class Input
    {
        sealed class Frame { public Touch[] touches = new Touch[0]; public HashSet<KeyCode> keys = new HashSet<KeyCode>(); }
        static readonly Queue<Frame> queue = new Queue<Frame>();
        static Frame now = new Frame(), last = new Frame();
        static Vector3 mouse;

        public static bool multiTouchEnabled { get; set; } = true;
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static bool compensateSensors { get; set; } = true;
        public static Vector3 acceleration { get; set; } = new Vector3(0, 0, -1f);
        public static DeviceOrientation deviceOrientation { get; set; } = DeviceOrientation.Portrait;
        public static bool touchSupported => true;

        public static Touch[] touches => (Touch[])now.touches.Clone();
        public static int touchCount => now.touches.Length;
        public static Touch GetTouch(int index) => now.touches[index];

        // Mouse button 0 follows the first touch, as on a device.
        public static Vector3 mousePosition => mouse;
        public static bool GetMouseButton(int button) => button == 0 && now.touches.Any(t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled) || now.keys.Contains(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => button == 0 && now.touches.Length > 0 && now.touches[0].phase == TouchPhase.Began;
        public static bool GetMouseButtonUp(int button) => button == 0 && now.touches.Length > 0 && now.touches[0].phase == TouchPhase.Ended;

        public static bool GetKey(KeyCode key) => now.keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => now.keys.Contains(key) && !last.keys.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !now.keys.Contains(key) && last.keys.Contains(key);
        public static bool GetKey(string name) => Enum.TryParse(name, true, out KeyCode k) && GetKey(k);
        public static bool GetKeyDown(string name) => Enum.TryParse(name, true, out KeyCode k) && GetKeyDown(k);
        public static bool GetKeyUp(string name) => Enum.TryParse(name, true, out KeyCode k) && GetKeyUp(k);
        public static bool anyKey => now.keys.Count > 0 || now.touches.Length > 0;
        public static bool anyKeyDown => now.keys.Any(k => !last.keys.Contains(k)) || GetMouseButtonDown(0);
        public static string inputString => "";

        // No joystick or virtual axes headless.
        public static float GetAxis(string axisName) => 0f;
        public static float GetAxisRaw(string axisName) => 0f;
        public static bool GetButton(string buttonName) => false;
        public static bool GetButtonDown(string buttonName) => false;
        public static bool GetButtonUp(string buttonName) => false;
        public static string[] GetJoystickNames() => new string[0];

        internal static void Tap(float x, float y)
        {
            Vector2 p = new Vector2(x, y);
            Queue(new[] { new Touch(0, p, TouchPhase.Began) });
            Queue(new[] { new Touch(0, p, TouchPhase.Ended) });
        }
        internal static void Queue(Touch[] touches) => queue.Enqueue(new Frame { touches = touches });
        internal static void QueueKey(KeyCode key) { queue.Enqueue(new Frame { keys = { key } }); queue.Enqueue(new Frame()); }
        internal static void BeginFrame()
        {
            last = now;
            now = queue.Count > 0 ? queue.Dequeue() : new Frame();
            for (int i = 0; i < now.touches.Length; i++)
            {
                Touch t = now.touches[i];
                Touch prev = last.touches.FirstOrDefault(p => p.fingerId == t.fingerId);
                if (t.deltaTime == 0) t.deltaTime = Time.deltaTime;
                if (t.phase != TouchPhase.Began && t.deltaPosition == Vector2.zero && last.touches.Any(p => p.fingerId == t.fingerId)) t.deltaPosition = t.position - prev.position;
                now.touches[i] = t;
            }
            if (now.touches.Length > 0) mouse = now.touches[0].position;
        }
        internal static void Reset() { queue.Clear(); now = new Frame(); last = new Frame(); mouse = Vector3.zero; acceleration = new Vector3(0, 0, -1f); }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }

    public static class Screen
    {
        internal static int w = 960, h = 640;
        public static int width => w;
        public static int height => h;
        public static float dpi { get; set; } = 160f;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static bool lockCursor { get; set; }
        public static bool showCursor { get; set; } = true;
        public static bool fullScreen { get; set; } = true;
        public static Resolution currentResolution => new Resolution { width = w, height = h, refreshRate = 60 };
        public static Resolution[] resolutions => new[] { currentResolution };
        public static void SetResolution(int width, int height, bool fullscreen) { w = width; h = height; fullScreen = fullscreen; }
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) => SetResolution(width, height, fullscreen);
        internal static void Reset() { w = 960; h = 640; dpi = 160f; orientation = ScreenOrientation.LandscapeLeft; lockCursor = false; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public enum TouchScreenKeyboardType { Default = 0, ASCIICapable = 1, NumbersAndPunctuation = 2, URL = 3, NumberPad = 4, PhonePad = 5, NamePhonePad = 6, EmailAddress = 7 }

    // The on-screen keyboard: the host (a user) types into `text` and sets `done` (or `wasCanceled`).
    public class TouchScreenKeyboard
    {
        public static bool hideInput { get; set; }
        public static bool isSupported => true;
        public static bool visible => open != null && open.active;
        public static Rect area => new Rect(0, 0, 0, 0);
        /// <summary>The keyboard last opened (host side).</summary>
        public static TouchScreenKeyboard open { get; private set; }

        public string text { get; set; }
        public bool active { get; set; }
        public bool done { get; set; }
        public bool wasCanceled { get; set; }
        public TouchScreenKeyboardType type { get; private set; }

        public TouchScreenKeyboard(string text, TouchScreenKeyboardType keyboardType) { this.text = text ?? ""; type = keyboardType; active = true; }

        public static TouchScreenKeyboard Open(string text) => Open(text, TouchScreenKeyboardType.Default);
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection = true, bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "")
            => open = new TouchScreenKeyboard(text, keyboardType);
        internal static void Close() => open = null;
    }
}
