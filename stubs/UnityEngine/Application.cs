// Stand-in for UnityEngine (Unity engine), headless: Application, Debug, Resources/TextAsset, PlayerPrefs, Android bridge.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    using Type = System.Type;

    public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }

    public static class Application
    {
        /// <summary>URLs the game asked the OS to open (headless: recorded and logged only).</summary>
        public static readonly List<string> openedURLs = new List<string>();
        public static void OpenURL(string url) { openedURLs.Add(url); Debug.Log("OpenURL: " + url); }
        public static void Quit() { PlayerPrefs.Save(); Engine.Quit(); }
    }

    public static class Debug
    {
        /// <summary>Where logs go (default: standard error, so standard output stays the host's).</summary>
        public static TextWriter Writer { get; set; } = Console.Error;
        public static bool isDebugBuild { get; set; }

        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Writer?.WriteLine(type == LogType.Log ? text : type + ": " + text);
        }
        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this(new byte[0]) { }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text => Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
        public override string ToString() => text;
    }

    public static class Resources
    {
        static string root;
        static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();

        /// <summary>Folder that holds the Resources files; default: "Resources" next to the assembly, else src/Resources found upward from the working folder.</summary>
        static string Root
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
                if (o is GameObject g) Engine.Prefab(g);   // a prefab asset is not in the scene
            }
            return loaded[key] = o;
        }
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

        public static void SetString(string key, string value) => Prefs[key] = value ?? "";
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue;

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

    // Android bridge headless: the Java side is there but every call gives nothing (default values / null).
    public class AndroidJavaObject : IDisposable
    {
        internal AndroidJavaObject() { }
        public T Call<T>(string methodName, params object[] args) => default;
        // A static field names an existing Java object (e.g. the current activity); other types read as defaults.
        public T GetStatic<T>(string fieldName) => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject() : default;
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { }
    }
}
