// Stand-in for UnityEngine (Unity engine), headless: Application, SystemInfo, Debug, Resources/TextAsset, PlayerPrefs, Handheld, Android bridge.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    using Type = System.Type;

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, WSAPlayerARM = 20 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }
    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8, Dutch = 9, English = 10,
        Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17, Hungarian = 18, Icelandic = 19, Indonesian = 20,
        Italian = 21, Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30,
        SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39,
        ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void RaiseLog(string msg, string stack, LogType type) => logMessageReceived?.Invoke(msg, stack, type);

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static bool isEditor => false;
        public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
        public static bool isPlaying => true;
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static string version { get; set; } = "1.0";
        public static string unityVersion => "5.6.0f3";
        public static string bundleIdentifier { get; set; } = "";
        public static string identifier => bundleIdentifier;
        public static string productName { get; set; } = "Game";
        public static string companyName { get; set; } = "";
        public static string persistentDataPath => Directory.GetCurrentDirectory();
        public static string temporaryCachePath => Path.GetTempPath();
        public static string dataPath => AppContext.BaseDirectory;
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static NetworkReachability internetReachability =>
            string.IsNullOrEmpty(Engine.GameServer) ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string loadedLevelName { get; private set; } = "Main";
        public static int loadedLevel { get; private set; }
        public static bool isLoadingLevel => false;

        /// <summary>URLs the game asked the OS to open (headless: recorded and logged only).</summary>
        public static readonly List<string> openedURLs = new List<string>();
        public static void OpenURL(string url) { openedURLs.Add(url); Debug.Log("OpenURL: " + url); }
        public static void Quit() { PlayerPrefs.Save(); Engine.Quit(); }
        public static void LoadLevel(string name) { loadedLevelName = name; Debug.Log("LoadLevel: " + name); }
        public static void LoadLevel(int index) { loadedLevel = index; Debug.Log("LoadLevel: " + index); }
        public static void ExternalCall(string functionName, params object[] args) { }
    }

    public static class SystemInfo
    {
        static string id;
        public static string deviceUniqueIdentifier => id ??= Environment.GetEnvironmentVariable("DEVICE_ID") ?? Guid.NewGuid().ToString("N");
        public static string deviceModel => "Headless";
        public static string deviceName => Environment.MachineName;
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static int systemMemorySize => 2048;
        public static int graphicsMemorySize => 512;
        public static int processorCount => Environment.ProcessorCount;
        public static string graphicsDeviceName => "Null";
        public static bool supportsAccelerometer => false;
        public static bool supportsVibration => false;
    }

    public static class Debug
    {
        /// <summary>Where logs go (default: standard error, so standard output stays the host's).</summary>
        public static TextWriter Writer { get; set; } = Console.Error;
        public static bool isDebugBuild { get; set; }
        public static bool developerConsoleVisible { get; set; }
        public static int errorCount { get; private set; }

        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            if (type == LogType.Error || type == LogType.Exception) errorCount++;
            Writer?.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.RaiseLog(text, "", type);
        }
        public static void Log(object message) => Write(LogType.Log, message);
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);
        public static void LogException(Exception exception, Object context) => Write(LogType.Exception, exception);
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void Break() { }
        internal static void ResetCount() => errorCount = 0;
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text => Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
        public byte[] bytes => data;
        public override string ToString() => text;
    }

    public static class Resources
    {
        static string root;
        static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();

        /// <summary>Folder that holds the Resources files; default: "Resources" next to the assembly, else src/Resources found upward from the working folder.</summary>
        public static string Root
        {
            get
            {
                if (root != null) return root;
                string near = Path.Combine(AppContext.BaseDirectory, "Resources");
                if (Directory.Exists(near)) return root = near;
                for (DirectoryInfo d = new DirectoryInfo(Directory.GetCurrentDirectory()); d != null; d = d.Parent)
                    if (Directory.Exists(Path.Combine(d.FullName, "src", "Resources"))) return root = Path.Combine(d.FullName, "src", "Resources");
                return root = near;
            }
            set => root = value;
        }

        static string FileFor(string path)
        {
            string full = Path.Combine(Root, path.Replace('\\', '/'));
            string dir = Path.GetDirectoryName(full), name = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return null;
            return Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == name).OrderBy(f => f.EndsWith(".meta") ? 1 : 0).FirstOrDefault(f => !f.EndsWith(".meta"));
        }

        // A file under Root: a TextAsset (its text) when that type fits; a missing text: null; other types: a blank placeholder (art is not shipped).
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type systemTypeInstance)
        {
            var key = (path, systemTypeInstance);
            if (loaded.TryGetValue(key, out Object o) && o) return o;
            string file = FileFor(path);
            if (file != null && systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
                o = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
            else if (systemTypeInstance == typeof(TextAsset))
                o = null;   // no such data file
            else if (systemTypeInstance == typeof(Object))
                o = new Texture2D(0, 0) { name = Path.GetFileName(path) };   // untyped loads are the art's images: a blank one
            else
            {
                o = Engine.BlankObject(systemTypeInstance, Path.GetFileName(path));
                if (o is GameObject g) Engine.Unregister(g);   // a prefab asset is not in the scene
            }
            return loaded[key] = o;
        }
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object[] LoadAll(string path, Type systemTypeInstance) => new Object[0];
        public static void UnloadUnusedAssets() { }
        internal static void Reset() => loaded.Clear();
    }

    // Persisted to a text file: path from PlayerPrefs.FilePath, else the PLAYERPREFS environment variable, else ./PlayerPrefs.prefs.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs;
        static string path;

        public static string FilePath
        {
            get => path ?? Environment.GetEnvironmentVariable("PLAYERPREFS") ?? Path.Combine(Directory.GetCurrentDirectory(), "PlayerPrefs.prefs");
            set { path = value; prefs = null; }
        }

        static Dictionary<string, object> Prefs
        {
            get
            {
                if (prefs != null) return prefs;
                prefs = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        string[] p = line.Split('\t');
                        if (p.Length != 3) continue;
                        string k = Unescape(p[0]), v = Unescape(p[2]);
                        prefs[k] = p[1] == "i" ? int.Parse(v, CultureInfo.InvariantCulture) : p[1] == "f" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
                    }
                return prefs;
            }
        }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        static string Unescape(string s)
        {
            var b = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length) { char c = s[++i]; b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c); }
                else b.Append(s[i]);
            }
            return b.ToString();
        }

        public static void SetInt(string key, int value) => Prefs[key] = value;
        public static void SetFloat(string key, float value) => Prefs[key] = value;
        public static void SetString(string key, string value) => Prefs[key] = value ?? "";
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Prefs.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static void DeleteKey(string key) => Prefs.Remove(key);
        public static void DeleteAll() => Prefs.Clear();

        public static void Save()
        {
            var b = new StringBuilder();
            foreach (var kv in Prefs)
            {
                string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string val = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                b.Append(Escape(kv.Key)).Append('\t').Append(type).Append('\t').Append(Escape(val)).Append('\n');
            }
            string dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
            if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
            File.WriteAllText(FilePath, b.ToString());
        }

        /// <summary>Drops the in-memory values; the next access reads the file again.</summary>
        public static void Reload() => prefs = null;
    }

    public static class Handheld
    {
        public static void Vibrate() { }
        public static void SetActivityIndicatorStyle(int style) { }
        public static void StartActivityIndicator() { }
        public static void StopActivityIndicator() { }
        public static bool PlayFullScreenMovie(string path) => false;
    }

    // Android bridge headless: the Java side is there but every call gives nothing (default values / null).
    public class AndroidJavaObject : IDisposable
    {
        public string className { get; }
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }
        public void Call(string methodName, params object[] args) { }
        public T Call<T>(string methodName, params object[] args) => default;
        public void CallStatic(string methodName, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args) => default;
        // A static field names an existing Java object (e.g. the current activity); other types read as defaults.
        public T GetStatic<T>(string fieldName) => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(fieldName) : default;
        public void SetStatic<T>(string fieldName, T val) { }
        public T Get<T>(string fieldName) => default;
        public void Set<T>(string fieldName, T val) { }
        public IntPtr GetRawObject() => IntPtr.Zero;
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
