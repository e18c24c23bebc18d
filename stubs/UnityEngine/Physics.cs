// Stand-in for Unity's physics (UnityEngine): Collider, BoxCollider, Rigidbody, Physics. Every enabled
// collider on an active object is an axis-aligned world box; queries test those boxes. No simulation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        // The collider's box in its object's local space; a plain Collider is a unit box.
        internal virtual Vector3 localCenter { get { return Vector3.zero; } }
        internal virtual Vector3 localSize { get { return new Vector3(1f, 1f, 1f); } }

        public Bounds bounds
        {
            get
            {
                WorldBox(out Vector3 min, out Vector3 max);
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        // The local box's eight corners taken to world space, enclosed in an axis-aligned box.
        internal void WorldBox(out Vector3 min, out Vector3 max)
        {
            Matrix4x4 m = transform.localToWorldMatrix;
            Vector3 c = localCenter, e = localSize * 0.5f;
            min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            for (int i = 0; i < 8; i++)
            {
                Vector3 p = m.MultiplyPoint(new Vector3(
                    c.x + ((i & 1) == 0 ? -e.x : e.x),
                    c.y + ((i & 2) == 0 ? -e.y : e.y),
                    c.z + ((i & 4) == 0 ? -e.z : e.z)));
                min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = new Vector3(1f, 1f, 1f);

        internal override Vector3 localCenter { get { return center; } }
        internal override Vector3 localSize { get { return size; } }
    }

    // Its velocity moves the object every frame (no gravity, no collisions).
    public class Rigidbody : Component, ITicked
    {
        public Vector3 velocity { get; set; }

        void ITicked.Tick(float deltaTime)
        {
            transform.position += velocity * deltaTime;
        }
    }

    public class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        static List<Collider> Colliders(int layerMask)
        {
            var result = new List<Collider>();
            foreach (var c in EngineLoop.Live<Collider>())
            {
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0) result.Add(c);
            }
            return result;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        // The nearest box entered along the ray within maxDistance; a box holding the origin is not hit.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            if (direction.sqrMagnitude == 0f) return false;
            Vector3 dir = direction.normalized;
            float[] o = { origin.x, origin.y, origin.z }, d = { dir.x, dir.y, dir.z };
            Collider best = null;
            float bestT = maxDistance;
            int bestAxis = 0;
            foreach (var c in Colliders(layerMask))
            {
                c.WorldBox(out Vector3 min, out Vector3 max);
                float[] lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
                float tEnter = float.NegativeInfinity, tExit = float.PositiveInfinity;
                int axis = 0;
                bool miss = false;
                for (int a = 0; a < 3 && !miss; a++)
                {
                    if (d[a] == 0f)
                    {
                        miss = o[a] < lo[a] || o[a] > hi[a];
                        continue;
                    }
                    float t1 = (lo[a] - o[a]) / d[a], t2 = (hi[a] - o[a]) / d[a];
                    if (t1 > t2) (t1, t2) = (t2, t1);
                    if (t1 > tEnter) { tEnter = t1; axis = a; }
                    tExit = Math.Min(tExit, t2);
                    miss = tEnter > tExit;
                }
                if (miss || tEnter < 0f || tEnter > bestT) continue;
                best = c; bestT = tEnter; bestAxis = axis;
            }
            if (best == null) return false;
            float[] n = new float[3];
            // The normal is a face of the enclosing world box, so for a rotated collider it can
            // differ from Unity, which gives the normal of the collider's own surface.
            n[bestAxis] = d[bestAxis] > 0f ? -1f : 1f;
            hitInfo = new RaycastHit
            {
                point = origin + dir * bestT,
                normal = new Vector3(n[0], n[1], n[2]),
                distance = bestT,
                collider = best,
            };
            return true;
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = ~0)
        {
            var result = new List<Collider>();
            foreach (var c in Colliders(layerMask))
            {
                c.WorldBox(out Vector3 min, out Vector3 max);
                // The sphere is tested against the enclosing world box, so near a rotated
                // collider's corners it can report an overlap that Unity would not.
                Vector3 closest = new Vector3(Math.Clamp(position.x, min.x, max.x), Math.Clamp(position.y, min.y, max.y), Math.Clamp(position.z, min.z, max.z));
                if ((closest - position).sqrMagnitude <= radius * radius) result.Add(c);
            }
            return result.ToArray();
        }

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = ~0)
        {
            Collider[] found = OverlapSphere(position, radius, layerMask);
            int count = Math.Min(found.Length, results.Length);
            Array.Copy(found, results, count);
            return count;
        }

        // The query box is turned by orientation and enclosed in an axis-aligned box.
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = ~0)
        {
            Vector3 e = new Vector3(0f, 0f, 0f);
            for (int i = 0; i < 8; i++)
            {
                Vector3 p = orientation * new Vector3((i & 1) == 0 ? -halfExtents.x : halfExtents.x, (i & 2) == 0 ? -halfExtents.y : halfExtents.y, (i & 4) == 0 ? -halfExtents.z : halfExtents.z);
                e = new Vector3(Math.Max(e.x, Math.Abs(p.x)), Math.Max(e.y, Math.Abs(p.y)), Math.Max(e.z, Math.Abs(p.z)));
            }
            var result = new List<Collider>();
            foreach (var c in Colliders(layerMask))
            {
                c.WorldBox(out Vector3 min, out Vector3 max);
                // Two axis-aligned boxes are compared, so rotated colliders or queries can match
                // where Unity's oriented test finds no overlap.
                if (max.x >= center.x - e.x && min.x <= center.x + e.x && max.y >= center.y - e.y && min.y <= center.y + e.y
                    && max.z >= center.z - e.z && min.z <= center.z + e.z) result.Add(c);
            }
            return result.ToArray();
        }
    }
}
