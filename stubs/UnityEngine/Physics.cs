// Stands in for Unity's physics queries and camera frustum (UnityEngine). Colliders are tested by
// their world bounding boxes; nothing moves or collides by itself.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        private bool isEnabled = true;
        [NonSerialized] private int boundsTime = -1;
        [NonSerialized] private Bounds boundsOf;
        [NonSerialized] private Bounds worldBounds;

        public bool enabled { get { return isEnabled; } set { isEnabled = value; } }

        /// <summary>The world box around the collider, kept until a transform or the collider's size changes.</summary>
        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBox();
                if (!transform.UnchangedSince(boundsTime) || !local.center.Equals(boundsOf.center) || !local.extents.Equals(boundsOf.extents))
                {
                    worldBounds = Physics.WorldBox(transform, local);
                    boundsTime = Transform.clock;
                    boundsOf = local;
                }
                return worldBounds;
            }
        }

        internal virtual Bounds LocalBox() { return new Bounds(Vector3.zero, Vector3.one); }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override Bounds LocalBox() { return new Bounds(center, size); }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;

        internal override Bounds LocalBox() { return new Bounds(center, Vector3.one * (2f * radius)); }
    }

    /// <summary>Upright along Y.</summary>
    public class CapsuleCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;

        internal override Bounds LocalBox() { return new Bounds(center, new Vector3(2f * radius, Mathf.Max(height, 2f * radius), 2f * radius)); }
    }

    public class CharacterController : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;

        internal override Bounds LocalBox() { return new Bounds(center, new Vector3(2f * radius, Mathf.Max(height, 2f * radius), 2f * radius)); }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;

        /// <summary>
        /// With no collider this throws a NullReferenceException, where Unity returns null; Unity
        /// also returns the attached Rigidbody's transform ahead of the collider's, which this stub
        /// does not look at.
        /// </summary>
        public Transform transform { get { return collider.transform; } }
    }

    public static class Physics
    {
        /// <summary>Every layer but 2, "Ignore Raycast".</summary>
        public const int DefaultRaycastLayers = ~(1 << 2);
        public const int AllLayers = -1;

        /// <summary>
        /// The nearest enabled collider on the mask's layers that the ray enters within
        /// maxDistance; a collider that holds the origin is passed over.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            direction.Normalize();
            float nearest = maxDistance;
            // Colliders lying wholly more than a million units along the ray fall outside this box
            // and are skipped even when maxDistance is infinite, whereas Unity's infinite ray has
            // no such limit.
            Vector3 end = origin + direction * Mathf.Min(maxDistance, 1E+06f);
            Vector3 lo = Vector3.Min(origin, end), hi = Vector3.Max(origin, end);
            foreach (Collider c in Engine.SceneColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0)
                    continue;
                Bounds b = c.bounds;
                Vector3 bmin = b.min, bmax = b.max;
                if (bmin.x > hi.x || bmax.x < lo.x || bmin.z > hi.z || bmax.z < lo.z || bmin.y > hi.y || bmax.y < lo.y)
                    continue;
                float t;
                if (!Usable(c) || b.Contains(origin) || !Enter(b, origin, direction, out t) || t > nearest)
                    continue;
                nearest = t;
                hitInfo.collider = c;
                hitInfo.distance = t;
                hitInfo.point = origin + direction * t;
            }
            return hitInfo.collider != null;
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            List<Collider> found = new List<Collider>();
            foreach (Collider c in Engine.SceneColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || !Usable(c))
                    continue;
                Bounds b = c.bounds;
                Vector3 closest = Vector3.Max(b.min, Vector3.Min(b.max, position));
                if ((closest - position).sqrMagnitude <= radius * radius)
                    found.Add(c);
            }
            return found.ToArray();
        }

        private static bool Usable(Collider col)
        {
            return col.enabled && !col.destroyed && !col.gameObject.isPrefab && col.gameObject.activeInHierarchy;
        }

        /// <summary>Slab test: the distance at which the ray enters the box.</summary>
        private static bool Enter(Bounds b, Vector3 o, Vector3 d, out float tEnter)
        {
            float tMin = 0f, tMax = float.MaxValue;
            Vector3 lo = b.min, hi = b.max;
            for (int axis = 0; axis < 3; axis++)
            {
                float oa = axis == 0 ? o.x : axis == 1 ? o.y : o.z;
                float da = axis == 0 ? d.x : axis == 1 ? d.y : d.z;
                float la = axis == 0 ? lo.x : axis == 1 ? lo.y : lo.z;
                float ha = axis == 0 ? hi.x : axis == 1 ? hi.y : hi.z;
                if (Math.Abs(da) < 1E-9f)
                {
                    if (oa < la || oa > ha)
                    {
                        tEnter = 0f;
                        return false;
                    }
                    continue;
                }
                float t1 = (la - oa) / da, t2 = (ha - oa) / da;
                if (t1 > t2)
                {
                    float tmp = t1;
                    t1 = t2;
                    t2 = tmp;
                }
                tMin = Math.Max(tMin, t1);
                tMax = Math.Min(tMax, t2);
                if (tMin > tMax)
                {
                    tEnter = 0f;
                    return false;
                }
            }
            tEnter = tMin;
            return true;
        }

        /// <summary>The world axis-aligned box around a local box.</summary>
        internal static Bounds WorldBox(Transform t, Bounds local)
        {
            Vector3 lo = local.min, hi = local.max;
            Bounds world = new Bounds(t.TransformPoint(lo), Vector3.zero);
            for (int i = 1; i < 8; i++)
                world.Encapsulate(t.TransformPoint(new Vector3((i & 1) != 0 ? hi.x : lo.x, (i & 2) != 0 ? hi.y : lo.y, (i & 4) != 0 ? hi.z : lo.z)));
            return world;
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        /// <summary>
        /// Starts at a fixed 1 and stays there until set, whereas Unity works the aspect out from
        /// the screen or target texture as width over height.
        /// </summary>
        public float aspect = 1f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
    }

    public static class GeometryUtility
    {
        /// <summary>Left, right, bottom, top, near and far planes, their normals pointing inside.</summary>
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            Transform t = camera.transform;
            Vector3 p = t.position, f = t.forward, r = t.right, u = t.up;
            float tanV = (float)Math.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
            float tanH = tanV * camera.aspect;
            return new Plane[]
            {
                new Plane(Vector3.Cross(u, f - r * tanH), p),
                new Plane(Vector3.Cross(f + r * tanH, u), p),
                new Plane(Vector3.Cross(f - u * tanV, r), p),
                new Plane(Vector3.Cross(r, f + u * tanV), p),
                new Plane(f, p + f * camera.nearClipPlane),
                new Plane(-f, p + f * camera.farClipPlane),
            };
        }

        /// <summary>False when the box lies wholly behind one of the planes.</summary>
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            foreach (Plane plane in planes)
            {
                Vector3 n = plane.normal, e = bounds.extents;
                Vector3 farthest = bounds.center + new Vector3(n.x >= 0 ? e.x : -e.x, n.y >= 0 ? e.y : -e.y, n.z >= 0 ? e.z : -e.z);
                if (plane.GetDistanceToPoint(farthest) < 0f)
                    return false;
            }
            return true;
        }
    }
}
