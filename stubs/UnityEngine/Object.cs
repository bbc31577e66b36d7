// Stand-in for UnityEngine (Unity engine), headless: Object, GameObject, Component, Behaviour, attributes and small enums.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    using Type = System.Type;

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
    public enum PrimitiveType { Quad = 5 }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }

    public class Object
    {
        static int nextId;
        internal bool destroyed;
        internal int id = ++nextId;
        string objName = "";

        public virtual string name { get => objName; set => objName = value; }
        public int GetInstanceID() => id;
        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override bool Equals(object o) => o is Object u ? this == u : o == null && !Alive(this);
        public override int GetHashCode() => id;

        internal static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static implicit operator bool(Object o) => Alive(o);
        public static bool operator ==(Object a, Object b)
        {
            bool la = Alive(a), lb = Alive(b);
            if (!la || !lb) return la == lb;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);

        internal Object ShallowCopy() { Object o = (Object)MemberwiseClone(); o.id = ++nextId; o.destroyed = false; return o; }

        public static void Destroy(Object obj) => Engine.Destroy(obj);
        public static Object Instantiate(Object original) => Engine.Clone(original, null, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Engine.Clone(original, null, position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, null, null);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool activeSelfF = true;
        internal bool blank;        // placeholder of the blank scene: missing parts are made on demand
        internal bool deferAwake;   // scene object being built by the host: Awake waits for Engine.AddToScene
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            Attach(new Transform());
            Engine.Register(this);
        }
        internal GameObject(bool bare) { }

        internal void Attach(Component c) { c.go = this; comps.Add(c); }

        public GameObject gameObject => this;
        public Transform transform => (Transform)comps[0];
        public bool activeSelf => activeSelfF;
        public bool activeInHierarchy => !destroyed && activeSelfF && (transform.parentT == null || transform.parentT.gameObject.activeInHierarchy);
        public bool active { get => activeInHierarchy; set => SetActive(value); }
        public void SetActive(bool value)
        {
            if (activeSelfF == value) return;
            Engine.ChangeActivity(this, () => activeSelfF = value);
        }

        public Component AddComponent(Type type) => Engine.AddComponent(this, type);
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(string className)
        {
            Type t = Engine.FindType(className);
            if (t == null) { Debug.LogError("AddComponent: class '" + className + "' not found"); return null; }
            return AddComponent(t);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in comps) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            // On a blank placeholder, a component that is not found is handed to
            // Engine.BlankComponent instead of giving null. Unity gives null for any missing
            // component.
            return blank ? Engine.BlankComponent(this, type) : null;
        }
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(string type)
        {
            Type t = Engine.FindType(type);
            return t == null ? null : GetComponent(t);
        }
        public Component[] GetComponents(Type type) => comps.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
        public T[] GetComponents<T>() => GetComponents(typeof(T)).Cast<T>().ToArray();
        public Component[] GetComponentsInChildren(Type type, bool includeInactive) =>
            transform.Descendants().Where(t => includeInactive || t.gameObject.activeInHierarchy)
                .SelectMany(t => t.gameObject.comps.Where(c => !c.destroyed && type.IsInstanceOfType(c))).ToArray();

        public void SendMessage(string methodName) => Engine.SendMessage(this, methodName, null, false, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => Engine.SendMessage(this, methodName, value, true, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => Engine.SendMessage(this, methodName, null, false, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => Engine.SendMessage(this, methodName, value, true, options);

        public static GameObject Find(string name)
        {
            foreach (GameObject g in Engine.AllObjects())
            {
                if (!g.activeInHierarchy) continue;
                if (name.Contains("/")) { if (Engine.PathOf(g).EndsWith(name.TrimStart('/')) && (!name.StartsWith("/") || Engine.PathOf(g) == name.TrimStart('/'))) return g; }
                else if (g.name == name) return g;
            }
            return null;
        }

        /// <summary>
        /// The MeshFilter is left without a mesh, unlike Unity, which assigns the primitive's
        /// built-in mesh. Unity's Quad collider is also flat, but here a raycast against the Quad
        /// hits the unit cube that MeshCollider assumes.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            GameObject g = new GameObject(type.ToString());
            g.AddComponent<MeshFilter>();
            g.AddComponent<MeshRenderer>();
            g.AddComponent<MeshCollider>();
            return g;
        }

        // Legacy shortcuts (Unity 4).
        public Renderer renderer => GetComponent(typeof(Renderer)) as Renderer;
        public Collider collider => GetComponent(typeof(Collider)) as Collider;
        public Camera camera => GetComponent(typeof(Camera)) as Camera;
        public GUIText guiText => GetComponent(typeof(GUIText)) as GUIText;
        public GUITexture guiTexture => GetComponent(typeof(GUITexture)) as GUITexture;
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public override string name { get => go != null ? go.name : base.name; set { if (go != null) go.name = value; else base.name = value; } }

        public Component GetComponent(Type type) => go.GetComponent(type);
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(string type) => go.GetComponent(type);

        public void SendMessage(string methodName) => go.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => go.SendMessage(methodName, value);
        public void SendMessage(string methodName, SendMessageOptions options) => go.SendMessage(methodName, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => go.SendMessage(methodName, value, options);

        // Legacy shortcuts (Unity 4).
        public Renderer renderer => go.renderer;
        public Camera camera => go.camera;
        public GUIText guiText => go.guiText;
        public GUITexture guiTexture => go.guiTexture;
    }

    public class Behaviour : Component
    {
        internal bool enabledF = true;
        public bool enabled
        {
            get => enabledF;
            set { if (enabledF != value) Engine.ChangeEnabled(this, value); }
        }
    }
}
