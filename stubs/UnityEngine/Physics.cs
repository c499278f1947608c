// Stand-in for Unity's physics: colliders as axis-aligned bounds taken from their transform, rigidbodies as plain
// fields (Physics.Simulate moves them by their velocity), ray/sphere casts against collider bounds; a SphereCollider is
// hit as a sphere (its centre, its radius times the transform's largest scale, plus the cast's radius).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        // local centre and size of the shape before the transform's scale and rotation
        protected virtual Vector3 LocalCenter { get { return Vector3.zero; } }
        protected virtual Vector3 LocalSize { get { return Vector3.one; } }
        public Bounds bounds
        {
            get
            {
                Transform t = transform;
                Vector3 s = t.lossyScale, e = Vector3.Scale(LocalSize, s) * 0.5f;
                Quaternion r = t.rotation;
                Vector3 ax = r * new Vector3(e.x, 0, 0), ay = r * new Vector3(0, e.y, 0), az = r * new Vector3(0, 0, e.z);
                Vector3 ext = new Vector3(Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
                    Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y), Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
                return new Bounds(t.position + r * Vector3.Scale(LocalCenter, s), ext * 2f);
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        protected override Vector3 LocalCenter { get { return center; } }
        protected override Vector3 LocalSize { get { return size; } }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        protected override Vector3 LocalCenter { get { return center; } }
        protected override Vector3 LocalSize { get { return Vector3.one * (radius * 2f); } }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2f;
        public int direction = 1;
        protected override Vector3 LocalCenter { get { return center; } }
        protected override Vector3 LocalSize
        {
            get { Vector3 v = Vector3.one * (radius * 2f); v[direction] = Mathf.Max(height, radius * 2f); return v; }
        }
    }

    // a heightmap (values 0..1 times size.y), [z, x] as in Unity
    public class TerrainData : Object
    {
        public Vector3 size = new Vector3(1000f, 600f, 1000f);
        public int heightmapResolution = 33;
        float[,] heights;
        public void SetHeights(int xBase, int yBase, float[,] h)
        {
            if (heights == null || heights.GetLength(0) != heightmapResolution) heights = new float[heightmapResolution, heightmapResolution];
            for (int y = 0; y < h.GetLength(0) && y + yBase < heightmapResolution; y++)
                for (int x = 0; x < h.GetLength(1) && x + xBase < heightmapResolution; x++) heights[y + yBase, x + xBase] = h[y, x];
        }
        public float GetHeight(int x, int y)
        {
            if (heights == null) return 0f;
            int n = heights.GetLength(0) - 1;
            return heights[Mathf.Clamp(y, 0, n), Mathf.Clamp(x, 0, n)] * size.y;
        }
        // bilinear height at normalized position (u along x, v along z)
        public float GetInterpolatedHeight(float u, float v)
        {
            int n = heightmapResolution - 1;
            float fx = Mathf.Clamp01(u) * n, fy = Mathf.Clamp01(v) * n;
            int x = Mathf.FloorToInt(fx), y = Mathf.FloorToInt(fy);
            float tx = fx - x, ty = fy - y;
            return Mathf.Lerp(Mathf.Lerp(GetHeight(x, y), GetHeight(x + 1, y), tx), Mathf.Lerp(GetHeight(x, y + 1), GetHeight(x + 1, y + 1), tx), ty);
        }
    }

    // its corner at the transform position
    public class Terrain : Behaviour
    {
        public TerrainData terrainData = new TerrainData();
        public float SampleHeight(Vector3 worldPosition)
        {
            Vector3 p = worldPosition - transform.position, s = terrainData.size;
            return terrainData.GetInterpolatedHeight(s.x != 0f ? p.x / s.x : 0f, s.z != 0f ? p.z / s.z : 0f);
        }
    }

    public class TerrainCollider : Collider
    {
        public TerrainData terrainData;
        TerrainData Data { get { if (terrainData != null) return terrainData; Terrain t = GetComponent<Terrain>(); return t != null ? t.terrainData : new TerrainData(); } }
        protected override Vector3 LocalCenter { get { Vector3 s = Data.size; return new Vector3(s.x / 2f, 0f, s.z / 2f); } }
        /// <summary>
        /// Unlike Unity, which collides against the heightmap surface, this stub treats the terrain
        /// as a flat slab 0.01 thick at the transform's height, so raycasts ignore the heights set
        /// on the TerrainData.
        /// </summary>
        protected override Vector3 LocalSize { get { Vector3 s = Data.size; return new Vector3(s.x, 0.01f, s.z); } }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1f;
        public bool useGravity = true;
        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
        /// <summary>
        /// Unlike Unity, which applies forces during the next physics step, this stub changes
        /// velocity at once; Force and Acceleration are scaled by Time.fixedDeltaTime.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force: velocity += force / mass * Time.fixedDeltaTime; break;
                case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                default: velocity += force; break;
            }
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point, normal;
        public float distance;
        /// <summary>
        /// Unity gives the transform of the attached rigidbody when there is one; this stub always
        /// gives the collider's own transform.
        /// </summary>
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;

        // Moves every rigidbody of an active object by its velocity over step seconds.
        public static void Simulate(float step)
        {
            foreach (GameObject go in new List<GameObject>(EngineHost.SceneObjects))
            {
                if (go == null || !go.activeInHierarchy) continue;
                foreach (Rigidbody rb in go.GetComponents<Rigidbody>())
                    if (rb.velocity != Vector3.zero) rb.transform.position += rb.velocity * step;
            }
        }

        static IEnumerable<Collider> Colliders(int layerMask)
        {
            foreach (GameObject go in new List<GameObject>(EngineHost.SceneObjects))
            {
                if (go == null || !go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (Collider c in go.GetComponents<Collider>())
                    if (c.enabled) yield return c;
            }
        }

        internal static bool Cast(Collider c, Ray ray, float radius, float maxDistance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            Bounds b = c.bounds;
            if (radius > 0f) b.Expand(radius * 2f);
            float d;
            SphereCollider sc = c as SphereCollider;
            if (sc != null)
            {
                Vector3 s = sc.transform.lossyScale, oc = ray.origin - b.center;
                float r = sc.radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)) + radius;
                float along = Vector3.Dot(oc, ray.direction), disc = along * along - oc.sqrMagnitude + r * r;
                if (disc < 0f || -along + Mathf.Sqrt(disc) < 0f) return false;
                // A ray that starts inside a sphere hits it at distance 0 here, whereas Unity's
                // casts skip colliders that contain the ray's origin.
                d = Mathf.Max(0f, -along - Mathf.Sqrt(disc));
                if (d > maxDistance) return false;
                Vector3 sn = (ray.GetPoint(d) - b.center).normalized;
                hit.collider = c; hit.point = ray.GetPoint(d) - sn * radius; hit.normal = sn; hit.distance = d;
                return true;
            }
            // Box, capsule and terrain colliders are tested as their world axis-aligned bounds,
            // not as their true shape as in Unity, so rotated or capsule shapes report hits in
            // their empty corners.
            if (!b.IntersectRay(ray, out d) || d > maxDistance) return false;
            Vector3 p = ray.GetPoint(d), n = Vector3.zero;
            Vector3 mn = b.min, mx = b.max;
            float best = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float dl = Mathf.Abs(p[i] - mn[i]), dh = Mathf.Abs(p[i] - mx[i]);
                if (dl < best) { best = dl; n = Vector3.zero; n[i] = -1f; }
                if (dh < best) { best = dh; n = Vector3.zero; n[i] = 1f; }
            }
            if (radius > 0f) p -= n * radius;
            hit.collider = c; hit.point = p; hit.normal = n; hit.distance = d;
            return true;
        }

        static List<RaycastHit> CastAll(Ray ray, float radius, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            RaycastHit h;
            foreach (Collider c in Colliders(layerMask))
                if (Cast(c, ray, radius, maxDistance, out h)) hits.Add(h);
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = CastAll(ray, 0f, maxDistance, layerMask);
            hitInfo = hits.Count > 0 ? hits[0] : new RaycastHit();
            return hits.Count > 0;
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers); }
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask) { return CastAll(ray, 0f, maxDistance, layerMask).ToArray(); }
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = CastAll(ray, radius, maxDistance, layerMask);
            hitInfo = hits.Count > 0 ? hits[0] : new RaycastHit();
            return hits.Count > 0;
        }
        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance, int layerMask) { return CastAll(ray, radius, maxDistance, layerMask).ToArray(); }
    }
}
