// Stand-in for UnityEngine (Unity engine), headless: the player loop and scene registry (host API: UnityEngine.Engine), Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    using Type = System.Type;

    public static class Time
    {
        internal static float frameTime = 1f / 30f;   // length of one frame: Engine.FrameTime
        public static float time { get; internal set; }
        /// <summary>
        /// Time.deltaTime returns this fixed frame length, 1/30 s unless the host sets
        /// Engine.FrameTime. In Unity, deltaTime is the measured length of the previous frame and
        /// varies from frame to frame. Here Time.time grows by exactly this amount at the end of
        /// each RunFrame.
        /// </summary>
        public static float deltaTime => frameTime;
        public static int frameCount { get; internal set; }
        internal static void Reset() { time = 0; frameCount = 0; frameTime = 1f / 30f; }
    }

    /// <summary>Host API of the headless engine: builds the scene, runs frames, feeds input, resets.</summary>
    public static class Engine
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        /// <summary>Exceptions thrown by game code during frames (also logged, as Unity does).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        static bool quitting;
        /// <summary>Base of every WWW URL (scheme, host, port); default from the GAME_SERVER environment variable. Empty: no network.</summary>
        public static string GameServer { get; set; } = Environment.GetEnvironmentVariable("GAME_SERVER");

        // ---------- scene ----------

        /// <summary>A root object of the scene the host builds: Awake of what is added waits for AddToScene.</summary>
        public static GameObject CreateSceneObject(string name) => new GameObject(name) { deferAwake = true };

        /// <summary>Loads the object as Unity loads a scene: every unassigned serialized reference of its scripts gets a blank
        /// placeholder (arrays the host sized get their empty slots filled), then Awake and OnEnable run.</summary>
        public static void AddToScene(GameObject root)
        {
            List<Transform> tree = root.transform.Descendants().ToList();
            foreach (Transform t in tree)
                foreach (MonoBehaviour mb in t.gameObject.comps.OfType<MonoBehaviour>().ToList()) FillBlanks(mb, root, 0);
            foreach (Transform t in tree) t.gameObject.deferAwake = false;
            foreach (Transform t in tree)
                if (t.gameObject.activeInHierarchy)
                    foreach (MonoBehaviour mb in t.gameObject.comps.OfType<MonoBehaviour>().ToList()) if (!mb.awoken) Awaken(mb);
        }

        /// <summary>A prefab the scene refers to (an asset, not in the scene): taken out of the scene with its children, so it gets no
        /// Update, no ray hit and is not found; Instantiate copies it into the scene.</summary>
        public static void Prefab(GameObject prefab)
        {
            foreach (Transform t in prefab.transform.Descendants().ToList())
            {
                objects.Remove(t.gameObject);
                behaviours.RemoveAll(mb => mb.go == t.gameObject);
            }
        }

        /// <summary>One frame: Start, Update, coroutines, LateUpdate, deferred Destroy; then time advances.</summary>
        public static void RunFrame()
        {
            WWW.Pace();
            Time.frameCount++;
            Input.BeginFrame();
            foreach (MonoBehaviour mb in Live())
                if (!mb.started && mb.awoken)
                {
                    mb.started = true;
                    Message(mb, "Start");
                }
            foreach (MonoBehaviour mb in Live()) if (mb.started) Message(mb, "Update");
            StepCoroutines();
            foreach (MonoBehaviour mb in Live()) if (mb.started) Message(mb, "LateUpdate");
            foreach (Object d in pendingDestroy.ToList()) { pendingDestroy.Remove(d); DestroyNow(d); }
            Time.time += Time.deltaTime;
        }

        /// <summary>Game time of one frame (Time.deltaTime); default 1/30 s.</summary>
        public static float FrameTime { get => Time.frameTime; set => Time.frameTime = value; }

        public static void RunFrames(int n) { for (int i = 0; i < n; i++) RunFrame(); }

        /// <summary>A tap at screen point (x, y), origin bottom-left: Began in the next frame, Ended in the one after.</summary>
        public static void Tap(float x, float y) => Input.Tap(x, y);

        internal static void Quit()
        {
            if (quitting) return;
            quitting = true;
            Broadcast("OnApplicationQuit", null);
        }

        /// <summary>Sends OnApplicationPause(paused) to every active script, as the OS does when the app goes to background.</summary>
        public static void ApplicationPause(bool paused) => Broadcast("OnApplicationPause", paused);
        static void Broadcast(string message, object arg)
        {
            foreach (MonoBehaviour mb in Live()) Message(mb, message, arg, arg != null);
        }

        /// <summary>Empties the scene and all engine state (time, input, screen, coroutines, cached PlayerPrefs and Resources); the host's GameServer stays.</summary>
        public static void Reset()
        {
            AudioListener.volume = 1f;
            foreach (GameObject g in objects) { g.destroyed = true; foreach (Component c in g.comps) c.destroyed = true; }
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); pendingDestroy.Clear(); Exceptions.Clear();
            quitting = false;
            Time.Reset(); Input.Reset(); Screen.Reset(); PlayerPrefs.Reload(); Resources.Reset();
            Application.openedURLs.Clear();
        }

        // ---------- registry ----------

        internal static void Register(GameObject g) => objects.Add(g);
        internal static List<GameObject> AllObjects() => new List<GameObject>(objects);
        /// <summary>Every object of the scene (active or not), in creation order.</summary>
        public static IReadOnlyList<GameObject> Objects => AllObjects();
        internal static string PathOf(GameObject g) => g.transform.parentT == null ? g.name : PathOf(g.transform.parentT.gameObject) + "/" + g.name;
        static List<MonoBehaviour> Live() => behaviours.Where(mb => !mb.destroyed && mb.enabledF && mb.go.activeInHierarchy).ToList();
        static bool DeferAwake(GameObject g) { for (Transform t = g.transform; t != null; t = t.parentT) if (t.gameObject.deferAwake) return true; return false; }

        internal static Type FindType(string name)
        {
            if (types.TryGetValue(name, out Type found)) return found;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] all;
                try { all = a.GetTypes(); } catch (ReflectionTypeLoadException e) { all = e.Types.Where(t => t != null).ToArray(); }
                found = all.FirstOrDefault(t => typeof(Component).IsAssignableFrom(t) && (t.Name == name || t.FullName == name));
                if (found != null) break;
            }
            return types[name] = found;
        }

        static Type Concrete(Type t)
        {
            if (!t.IsAbstract && !t.IsInterface) return t;
            return t.Assembly.GetTypes().Concat(typeof(Engine).Assembly.GetTypes()).FirstOrDefault(x => t.IsAssignableFrom(x) && !x.IsAbstract && !x.IsInterface);
        }

        // ---------- components and activity ----------

        internal static Component AddComponent(GameObject g, Type type)
        {
            if (type == typeof(Transform)) return g.transform;
            if (typeof(RectTransform).IsAssignableFrom(type))
            {
                if (g.transform is RectTransform r) return r;
                return SwapToRect(g);
            }
            if (type.IsAbstract || type.IsInterface) { Debug.LogError("AddComponent: cannot add abstract class " + type.Name); return null; }
            Component comp = (Component)Activator.CreateInstance(type, true);
            g.Attach(comp);
            if (comp is MonoBehaviour mb)
            {
                behaviours.Add(mb);
                if (g.activeInHierarchy && !DeferAwake(g)) Awaken(mb);
            }
            return comp;
        }

        static RectTransform SwapToRect(GameObject g)
        {
            Transform old = g.transform;
            RectTransform r = new RectTransform { lp = old.lp, lr = old.lr, ls = old.ls, parentT = old.parentT, children = old.children };
            r.go = g;
            g.comps[0] = r;
            if (old.parentT != null) old.parentT.children[old.parentT.children.IndexOf(old)] = r;
            foreach (Transform c in r.children) c.parentT = r;
            old.destroyed = true;
            return r;
        }

        static void Awaken(MonoBehaviour mb)
        {
            mb.awoken = true;
            Message(mb, "Awake");
            if (mb.enabledF && !mb.destroyed) Message(mb, "OnEnable");
        }

        internal static void ChangeActivity(GameObject g, Action change)
        {
            List<GameObject> tree = g.transform.Descendants().Select(t => t.gameObject).ToList();
            List<bool> before = tree.Select(x => x.activeInHierarchy).ToList();
            change();
            for (int i = 0; i < tree.Count; i++)
            {
                bool after = tree[i].activeInHierarchy;
                if (after == before[i]) continue;
                foreach (MonoBehaviour mb in tree[i].comps.OfType<MonoBehaviour>().ToList())
                {
                    if (after)
                    {
                        if (!mb.awoken) { if (!DeferAwake(tree[i])) Awaken(mb); }
                        else if (mb.enabledF) Message(mb, "OnEnable");
                    }
                    else
                    {
                        if (mb.awoken && mb.enabledF) Message(mb, "OnDisable");
                        mb.StopAllCoroutines();
                    }
                }
            }
        }

        internal static void ChangeEnabled(Behaviour b, bool value)
        {
            b.enabledF = value;
            if (b is MonoBehaviour mb && mb.awoken && mb.go != null && mb.go.activeInHierarchy) Message(mb, value ? "OnEnable" : "OnDisable");
        }

        // ---------- messages ----------

        internal static MethodInfo FindMethod(Type type, string name, int argc)
        {
            var key = (type, name, argc);
            if (methods.TryGetValue(key, out MethodInfo m)) return m;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .FirstOrDefault(x => x.Name == name && !x.IsGenericMethodDefinition && (argc < 0 ? x.GetParameters().Length <= 1 : x.GetParameters().Length == argc));
            return methods[key] = m;
        }

        // Among overloads, the one-parameter method that takes the value's type.
        static MethodInfo MethodFor(Type type, string name, Type argType)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo x in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (x.Name == name && !x.IsGenericMethodDefinition && x.GetParameters().Length == 1 && x.GetParameters()[0].ParameterType.IsAssignableFrom(argType)) return x;
            return null;
        }

        internal static object Call(object target, MethodInfo m, object arg, bool hasArg)
        {
            ParameterInfo[] ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
            {
                Type pt = ps[0].ParameterType;
                object a = hasArg ? arg : null;
                if (a != null && !pt.IsInstanceOfType(a) && a is IConvertible && typeof(IConvertible).IsAssignableFrom(pt)) a = Convert.ChangeType(a, pt);
                if (a == null && pt.IsValueType) a = Activator.CreateInstance(pt);
                args = new[] { a };
            }
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
        }

        // Calls a Unity message on one script (any access); logs what it throws, as Unity does. IEnumerator results run as coroutines.
        static void Message(MonoBehaviour mb, string name, object arg = null, bool hasArg = false)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, hasArg ? 1 : 0) ?? (hasArg ? FindMethod(mb.GetType(), name, 0) : null);
            if (m != null) Run(mb, m, arg, hasArg, name);
        }

        static void Run(MonoBehaviour mb, MethodInfo m, object arg, bool hasArg, string name)
        {
            try
            {
                object r = Call(mb, m, arg, hasArg);
                if (r is IEnumerator e) StartCoroutine(mb, e, name);
            }
            catch (Exception e) { Fail(e); }
        }

        static void Fail(Exception e) { Exceptions.Add(e); Debug.LogException(e); }

        internal static bool SendMessage(GameObject g, string name, object value, bool hasValue, SendMessageOptions options)
        {
            bool any = false;
            if (g.activeInHierarchy)
                foreach (MonoBehaviour mb in g.comps.OfType<MonoBehaviour>().ToList())
                {
                    MethodInfo m = (value != null ? MethodFor(mb.GetType(), name, value.GetType()) : null)
                                   ?? FindMethod(mb.GetType(), name, hasValue ? 1 : 0) ?? FindMethod(mb.GetType(), name, -1);
                    if (m == null) continue;
                    any = true;
                    Run(mb, m, value, hasValue, name);
                }
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + name + " has no receiver!");
            return any;
        }

        // ---------- coroutines ----------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) return null;
            if (owner.go == null || !owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { routine = routine, owner = owner, methodName = name };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static IEnumerable<Coroutine> CoroutinesOf(MonoBehaviour mb) => coroutines.Where(c => c.owner == (object)mb && !c.done).ToList();

        static void Step(Coroutine c)
        {
            c.steppedFrame = Time.frameCount;
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Fail(e); more = false; }
            if (c.done) return;   // stopped from inside
            if (!more) { Finish(c); return; }
            object y = c.routine.Current;
            c.waitFor = y;
            if (y is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
            else if (y is IEnumerator e)
            {
                Coroutine child = StartCoroutine(c.owner, e, null);
                c.waitFor = child != null && !child.done ? child : null;
            }
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            foreach (Coroutine p in coroutines.Where(p => !p.done && p.waitFor == c).ToList()) Step(p);
        }

        static bool Ready(Coroutine c)
        {
            switch (c.waitFor)
            {
                case null: return true;
                case WaitForSeconds _: return Time.time >= c.resumeAt - 1e-4f;
                case WWW w: return w.isDone;
                case Coroutine child: return child.done;
                default: return true;
            }
        }

        static void StepCoroutines()
        {
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.done) continue;
                if (c.owner.destroyed || c.owner.go == null || !c.owner.go.activeInHierarchy) { c.done = true; continue; }
                if (c.steppedFrame != Time.frameCount && Ready(c)) Step(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        // ---------- destroy ----------

        internal static void Destroy(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            pendingDestroy.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (obj is GameObject g)
            {
                List<Transform> tree = g.transform.Descendants().ToList();
                foreach (Transform t in tree) foreach (Component c in t.gameObject.comps.ToList()) TearDown(c);
                g.transform.parentT?.children.Remove(g.transform);
                foreach (Transform t in tree) { t.gameObject.destroyed = true; objects.Remove(t.gameObject); }
            }
            else if (obj is Transform tr) DestroyNow(tr.gameObject);
            else if (obj is Component c) { TearDown(c); c.go?.comps.Remove(c); }
            else obj.destroyed = true;
        }

        static void TearDown(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.awoken && mb.enabledF && mb.go.activeInHierarchy) Message(mb, "OnDisable");
                if (mb.awoken) Message(mb, "OnDestroy");
                mb.StopAllCoroutines();
                behaviours.Remove(mb);
            }
            c.destroyed = true;
        }

        // ---------- Instantiate ----------

        internal static Object Clone(Object original, Transform parent, Vector3? pos, Quaternion? rot)
        {
            if (ReferenceEquals(original, null) || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject src = original as GameObject ?? (original as Component)?.go;
            if (src == null)
            {
                Object copy = original.ShallowCopy();
                FixFields(copy, map, 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var clones = new List<GameObject>();
            foreach (Transform t in src.transform.Descendants())
            {
                GameObject g = t.gameObject;
                GameObject c = new GameObject(true) { name = g.name, layer = g.layer, activeSelfF = g.activeSelfF, blank = g.blank };
                map[g] = c;
                clones.Add(c);
                foreach (Component comp in g.comps.Where(x => !x.destroyed))
                {
                    Component cc = (Component)comp.ShallowCopy();
                    map[comp] = cc;
                    c.Attach(cc);
                }
            }
            foreach (GameObject c in clones) foreach (Component comp in c.comps) FixFields(comp, map, 0);
            GameObject root = clones[0];
            root.name = src.name + "(Clone)";
            Transform rt = root.transform;
            rt.parentT = null;
            objects.AddRange(clones);
            if (parent != null) { rt.parentT = parent; parent.children.Add(rt); }
            if (pos.HasValue) rt.position = pos.Value;
            if (rot.HasValue) rt.rotation = rot.Value;
            foreach (GameObject c in clones)
                foreach (MonoBehaviour mb in c.comps.OfType<MonoBehaviour>()) { mb.awoken = false; mb.started = false; behaviours.Add(mb); }
            foreach (GameObject c in clones)
                if (c.activeInHierarchy && !DeferAwake(c)) foreach (MonoBehaviour mb in c.comps.OfType<MonoBehaviour>().ToList()) Awaken(mb);
            return (Object)map[original];
        }

        static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        static IEnumerable<FieldInfo> InstanceFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) yield return f;
        }

        static void FixFields(object obj, Dictionary<object, object> map, int depth)
        {
            // Every instance reference field that is not readonly is remapped, whether serialized
            // or not. Unity's Instantiate carries over only serialized fields. As a result, a
            // private field here that points at an object inside the copied tree points at the
            // matching clone.
            foreach (FieldInfo f in InstanceFields(obj.GetType()))
            {
                if (f.FieldType.IsValueType || f.IsInitOnly) continue;
                object v = f.GetValue(obj), nv = CopyValue(v, map, depth);
                if (!ReferenceEquals(v, nv)) f.SetValue(obj, nv);
            }
        }

        // What Unity's serializer does to a field value when it copies an object tree.
        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null || v is string || v is Delegate || v.GetType().IsValueType) return v;
            if (map.TryGetValue(v, out object done)) return done;
            if (v is Object) return v;
            if (v is Array a)
            {
                Array na = (Array)a.Clone();
                map[v] = na;
                if (!a.GetType().GetElementType().IsValueType)
                    for (int i = 0; i < na.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                return na;
            }
            Type t = v.GetType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList nl = (IList)Activator.CreateInstance(t);
                map[v] = nl;
                foreach (object e in (IList)v) nl.Add(CopyValue(e, map, depth));
                return nl;
            }
            // A UnityEvent field becomes a newly constructed instance of its type and does not
            // take the original's listeners. Unity's Instantiate copies an event's persistent
            // listeners to the clone.
            if (v is UnityEngine.Events.UnityEventBase) return Activator.CreateInstance(t, true);
            // Nested serializable objects are copied by value only while depth is below 4; deeper
            // ones stay shared with the original. Unity's serializer copies them down to a depth
            // limit of 10.
            if (t.IsSerializable && depth < 4 && !(t.Namespace ?? "").StartsWith("System"))
            {
                object nc = memberwiseClone.Invoke(v, null);
                map[v] = nc;
                FixFields(nc, map, depth + 1);
                return nc;
            }
            return v;
        }

        // ---------- blank scene ----------

        static bool Serialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.Name.Contains("<") && !f.IsDefined(typeof(NonSerializedAttribute), false)
            && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));

        static bool ProjectType(Type t) => !(t.Namespace ?? "").StartsWith("UnityEngine");

        static void FillBlanks(object target, GameObject root, int depth)
        {
            foreach (FieldInfo f in InstanceFields(target.GetType()))
            {
                if (!ProjectType(f.DeclaringType) || !Serialized(f)) continue;
                Type ft = f.FieldType;
                object v = f.GetValue(target);
                if (typeof(Object).IsAssignableFrom(ft))
                {
                    // An unassigned serialized object reference gets a blank placeholder: the
                    // first component of that project type under root, or a newly made blank
                    // object. Unity leaves such a field null, so game code that tests it for null
                    // finds an object here instead.
                    if (ReferenceEquals(v, null)) f.SetValue(target, Placeholder(ft, f.Name, root, depth));
                }
                else if (ft == typeof(string)) { if (v == null) f.SetValue(target, ""); }
                else if (ft.IsArray)
                {
                    Type et = ft.GetElementType();
                    if (v == null) f.SetValue(target, Array.CreateInstance(et, 0));
                    else if (typeof(Object).IsAssignableFrom(et))
                    {
                        Array a = (Array)v;
                        for (int i = 0; i < a.Length; i++) if (a.GetValue(i) == null) a.SetValue(Placeholder(et, f.Name, root, depth), i);
                    }
                }
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) { if (v == null) f.SetValue(target, Activator.CreateInstance(ft)); }
                else if (ft.IsClass && ft.IsSerializable && !ft.IsAbstract && !typeof(Delegate).IsAssignableFrom(ft) && !(ft.Namespace ?? "").StartsWith("System")
                         && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                {
                    if (v == null && depth < 3)
                    {
                        v = Activator.CreateInstance(ft, true);
                        f.SetValue(target, v);
                        FillBlanks(v, root, depth + 1);
                    }
                }
            }
        }

        static Object Placeholder(Type t, string name, GameObject root, int depth)
        {
            if (typeof(Component).IsAssignableFrom(t) && ProjectType(t))
            {
                Component mine = root.GetComponentsInChildren(t, true).FirstOrDefault();
                if (mine != null) return mine;
                if (depth > 2) return null;
                GameObject g = new GameObject(name) { blank = true, deferAwake = true };
                Component c = AddComponent(g, t);
                FillBlanks(c, root, depth + 1);
                g.deferAwake = false;
                foreach (MonoBehaviour mb in g.comps.OfType<MonoBehaviour>().ToList()) if (!mb.awoken) Awaken(mb);
                return c;
            }
            return BlankObject(t, name);
        }

        /// <summary>A blank placeholder of type t: a GameObject (with the component asked for) or a plain asset.</summary>
        public static Object BlankObject(Type t, string name)
        {
            if (t == typeof(GameObject) || t == typeof(Object)) return new GameObject(name) { blank = true };
            if (typeof(Component).IsAssignableFrom(t))
            {
                GameObject g = new GameObject(name) { blank = true };
                return g.GetComponent(t);
            }
            Type ct = Concrete(t);
            if (ct == null) return null;
            Object o;
            try { o = (Object)Activator.CreateInstance(ct, true); }
            catch (MissingMethodException) { o = (Object)RuntimeHelpers.GetUninitializedObject(ct); }
            o.name = name;
            return o;
        }

        internal static Component BlankComponent(GameObject g, Type t)
        {
            if (!typeof(Component).IsAssignableFrom(t)) return null;
            Type ct = Concrete(t);
            return ct == null ? null : AddComponent(g, ct);
        }

        internal static Transform BlankChild(Transform parent, string name)
        {
            GameObject g = new GameObject(name) { blank = true, layer = parent == null ? 0 : parent.gameObject.layer };
            if (parent is RectTransform) AddComponent(g, typeof(RectTransform));
            if (parent != null) g.transform.SetParent(parent, false);
            return g.transform;
        }
    }
}
