// Stand-in for UnityEngine (Unity engine), headless: colliders, Rigidbody (plain state), Physics.Raycast (real ray/box geometry), Camera.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        /// <summary>
        /// A collider type that does not override Hit is never hit by Physics.Raycast in this stub.
        /// In Unity, every enabled collider shape can be hit by rays.
        /// </summary>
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
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;
        internal override bool Hit(Ray ray, out float distance, out Vector3 normal) => HitLocalBox(ray, center, size, out distance, out normal);
    }

    // Mesh shape unknown headless: taken as the unit cube of the primitive meshes.
    public class MeshCollider : Collider
    {
        internal override bool Hit(Ray ray, out float distance, out Vector3 normal) => HitLocalBox(ray, Vector3.zero, Vector3.one, out distance, out normal);
    }

    /// <summary>
    /// Both flags are only stored: no gravity, forces or collisions ever move the body, unlike
    /// Unity's physics step.
    /// </summary>
    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers);

        // Nearest hit among enabled colliders of active objects in the layers of the mask, within maxDistance.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            bool any = false;
            hitInfo = new RaycastHit();
            foreach (GameObject g in Engine.AllObjects())
            {
                if (((1 << g.layer) & layerMask) == 0 || !g.activeInHierarchy) continue;
                foreach (Component comp in g.comps)
                {
                    if (!(comp is Collider c) || c.destroyed || !c.enabled || !c.Hit(ray, out float d, out Vector3 n) || d > maxDistance) continue;
                    if (any && d >= hitInfo.distance) continue;
                    hitInfo = new RaycastHit { collider = c, distance = d, normal = n, point = ray.GetPoint(d) };
                    any = true;
                }
            }
            return any;
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public float aspect => (float)Screen.width / Math.Max(1, Screen.height);

        // Screen point (pixels, origin bottom-left) -> camera-local direction scaled to depth 1.
        Vector3 LocalAt(Vector3 p)
        {
            float nx = p.x / pixelWidth * 2f - 1f, ny = p.y / pixelHeight * 2f - 1f;
            float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector3(nx * tan * aspect, ny * tan, 1f);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Transform t = transform;
            Vector3 l = LocalAt(position);
            return new Ray(t.position + t.rotation * (l * nearClipPlane), t.rotation * l);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 l = LocalAt(position);
            return transform.position + transform.rotation * (l * position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad), z = Math.Abs(l.z) < 1e-6f ? 1e-6f : l.z;
            float sx = l.x / (z * tan * aspect), sy = l.y / (z * tan);
            return new Vector3((sx + 1f) * 0.5f * pixelWidth, (sy + 1f) * 0.5f * pixelHeight, l.z);
        }
    }
}
