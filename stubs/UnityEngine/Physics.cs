// Stand-in for UnityEngine (Unity engine), headless: colliders, Rigidbody (plain state), Physics.Raycast (real ray/box geometry), Camera.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody => GetComponent(typeof(Rigidbody)) as Rigidbody;
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        internal virtual bool Hit(Ray ray, out float distance, out Vector3 normal) { distance = 0; normal = Vector3.zero; return false; }

        // Box in the transform's local space, tested in local space, reported in world space.
        internal bool HitLocalBox(Ray ray, Vector3 center, Vector3 size, out float distance, out Vector3 normal)
        {
            Transform t = transform;
            distance = 0; normal = Vector3.zero;
            Vector3 wc = t.TransformPoint(center), ls = t.lossyScale, oc = wc - ray.origin;
            float rad = Vector3.Scale(size, ls).magnitude * 0.5f, along = Vector3.Dot(oc, ray.direction);
            if (oc.sqrMagnitude - along * along > rad * rad * 1.0001f + 1e-6f) return false;
            Vector3 o = t.InverseTransformPoint(ray.origin), d = t.InverseTransformPoint(ray.origin + ray.direction) - o;
            if (new Bounds(center, size).Contains(o)) return false;   // rays from inside a collider do not hit it
            if (!new Bounds(center, size).IntersectRay(new Ray(o, d), out float ld, out Vector3 ln)) return false;
            Vector3 hit = t.TransformPoint(o + d.normalized * ld);
            distance = Vector3.Distance(ray.origin, hit);
            normal = t.TransformDirection(ln).normalized;
            return true;
        }

        internal Bounds LocalBoxBounds(Vector3 center, Vector3 size)
        {
            Bounds b = new Bounds(transform.TransformPoint(center), Vector3.zero);
            for (int i = 0; i < 8; i++)
                b.Encapsulate(transform.TransformPoint(center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))));
            return b;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds => LocalBoxBounds(center, size);
        internal override bool Hit(Ray ray, out float distance, out Vector3 normal) => HitLocalBox(ray, center, size, out distance, out normal);
    }

    // Mesh shape unknown headless: taken as the unit cube of the primitive meshes.
    public class MeshCollider : Collider
    {
        public bool convex { get; set; }
        public Mesh sharedMesh { get; set; }
        public override Bounds bounds => LocalBoxBounds(Vector3.zero, Vector3.one);
        internal override bool Hit(Ray ray, out float distance, out Vector3 normal) => HitLocalBox(ray, Vector3.zero, Vector3.one, out distance, out normal);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;
        float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }
        public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.one * WorldRadius * 2f);
        internal override bool Hit(Ray ray, out float distance, out Vector3 normal)
        {
            Vector3 c = transform.TransformPoint(center), oc = ray.origin - c;
            float r = WorldRadius, b = Vector3.Dot(oc, ray.direction), q = oc.sqrMagnitude - r * r, disc = b * b - q;
            distance = 0; normal = Vector3.zero;
            if (disc < 0 || q < 0) return false;
            float s = (float)Math.Sqrt(disc), t = -b - s;
            if (t < 0) return false;
            distance = t;
            normal = (ray.GetPoint(t) - c).normalized;
            return true;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public override Bounds bounds => LocalBoxBounds(center, new Vector3(radius * 2, height, radius * 2));
        internal override bool Hit(Ray ray, out float distance, out Vector3 normal) => HitLocalBox(ray, center, new Vector3(radius * 2, height, radius * 2), out distance, out normal);
    }

    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool freezeRotation { get; set; }
        public void AddForce(Vector3 force) { }
        public void AddForce(Vector3 force, ForceMode mode) { }
        public void AddTorque(Vector3 torque) { }
        public void Sleep() { }
        public void WakeUp() { }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
        static readonly string[] builtin = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        public static string LayerToName(int layer) => layer >= 0 && layer < builtin.Length ? builtin[layer] : "";
        public static int NameToLayer(string name) => Array.IndexOf(builtin, name);
        public static int GetMask(params string[] names) => names.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (m, l) => m | 1 << l);
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public const int AllLayers = -1;
        public const int IgnoreRaycastLayer = 1 << 2;
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);

        public static bool Raycast(Ray ray) => Raycast(ray, out _, Mathf.Infinity, DefaultRaycastLayers);
        public static bool Raycast(Ray ray, float maxDistance) => Raycast(ray, out _, maxDistance, DefaultRaycastLayers);
        public static bool Raycast(Ray ray, float maxDistance, int layerMask) => Raycast(ray, out _, maxDistance, layerMask);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers);
        public static bool Raycast(Vector3 origin, Vector3 direction) => Raycast(new Ray(origin, direction), out _, Mathf.Infinity, DefaultRaycastLayers);
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) => Raycast(new Ray(origin, direction), out _, maxDistance, DefaultRaycastLayers);
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) => Raycast(new Ray(origin, direction), out _, maxDistance, layerMask);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) => Raycast(new Ray(origin, direction), out hitInfo, Mathf.Infinity, DefaultRaycastLayers);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) => Raycast(new Ray(origin, direction), out hitInfo, maxDistance, DefaultRaycastLayers);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) => Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);

        // Nearest hit among enabled colliders of active objects in the layers of the mask, within maxDistance.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            RaycastHit[] all = Cast(ray, maxDistance, layerMask, true);
            hitInfo = all.Length > 0 ? all[0] : new RaycastHit();
            return all.Length > 0;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Cast(ray, maxDistance, layerMask, false);

        static RaycastHit[] Cast(Ray ray, float maxDistance, int layerMask, bool nearestOnly)
        {
            var hits = new List<RaycastHit>();
            List<GameObject> all = Engine.AllObjects();
            for (int i = 0; i < all.Count; i++)
            {
                GameObject g = all[i];
                if (((1 << g.layer) & layerMask) == 0) continue;
                for (int k = 0; k < g.comps.Count; k++)
                {
                    if (!(g.comps[k] is Collider c) || c.destroyed || !c.enabled) continue;
                    if (!g.activeInHierarchy || !c.Hit(ray, out float d, out Vector3 n) || d > maxDistance) continue;
                    if (nearestOnly && hits.Count > 0 && d >= hits[0].distance) continue;
                    var h = new RaycastHit { collider = c, distance = d, normal = n, point = ray.GetPoint(d) };
                    if (nearestOnly) { hits.Clear(); }
                    hits.Add(h);
                }
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }
    }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public Rect pixelRect => new Rect(0, 0, pixelWidth, pixelHeight);
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public float aspect => (float)Screen.width / Math.Max(1, Screen.height);
        public Object targetTexture { get; set; }

        public static Camera main => Object.FindObjectsOfType(typeof(Camera)).Cast<Camera>().OrderBy(c => c.tag == "MainCamera" ? 0 : 1).FirstOrDefault();
        public static Camera current => main;
        public static Camera[] allCameras => Object.FindObjectsOfType(typeof(Camera)).Cast<Camera>().ToArray();

        // Screen point (pixels, origin bottom-left) -> camera-local direction scaled to depth 1.
        Vector3 LocalAt(Vector3 p)
        {
            float nx = p.x / pixelWidth * 2f - 1f, ny = p.y / pixelHeight * 2f - 1f;
            if (orthographic) return new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, 1f);
            float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector3(nx * tan * aspect, ny * tan, 1f);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Transform t = transform;
            Vector3 l = LocalAt(position);
            if (orthographic) return new Ray(t.position + t.rotation * new Vector3(l.x, l.y, nearClipPlane), t.forward);
            return new Ray(t.position + t.rotation * (l * nearClipPlane), t.rotation * l);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 l = LocalAt(position);
            Vector3 local = orthographic ? new Vector3(l.x, l.y, position.z) : l * position.z;
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float sx, sy;
            if (orthographic) { sx = l.x / (orthographicSize * aspect); sy = l.y / orthographicSize; }
            else
            {
                float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad), z = Math.Abs(l.z) < 1e-6f ? 1e-6f : l.z;
                sx = l.x / (z * tan * aspect); sy = l.y / (z * tan);
            }
            return new Vector3((sx + 1f) * 0.5f * pixelWidth, (sy + 1f) * 0.5f * pixelHeight, l.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z);
        public Vector3 ViewportToScreenPoint(Vector3 p) => new Vector3(p.x * pixelWidth, p.y * pixelHeight, p.z);
        public Vector3 WorldToViewportPoint(Vector3 p) => ScreenToViewportPoint(WorldToScreenPoint(p));
        public Vector3 ViewportToWorldPoint(Vector3 p) => ScreenToWorldPoint(ViewportToScreenPoint(p));
        public Ray ViewportPointToRay(Vector3 p) => ScreenPointToRay(ViewportToScreenPoint(p));
        public void Render() { }
    }
}
