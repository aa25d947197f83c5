// Stand-in for Unity's UnityEngine.Physics2D and Physics: no physics engine; 2D queries test points and circles against
// the active BoxCollider2Ds (axis-aligned, at their transform's position and scale); 3D rays test the triangles of the
// active MeshColliders' meshes. Other colliders are never hit.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public Vector2 point { get; set; }
        public float distance { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public struct RaycastHit
    {
        public Transform transform { get; set; }
    }

    public static class Physics2D
    {
        public static bool autoSimulation { get; set; } = true;

        // Nothing moves by physics here.
        public static bool Simulate(float step) { return true; }

        public static RaycastHit2D[] GetRayIntersectionAll(Ray ray)
        {
            var hits = new List<RaycastHit2D>();
            foreach (var box in Boxes())
            {
                var z = box.transform.position.z;
                var distance = ray.direction.z != 0f ? (z - ray.origin.z) / ray.direction.z : 0f;
                if (distance < 0f) continue;
                var point = ray.origin + ray.direction * distance;
                if (WorldRect(box).Contains(new Vector2(point.x, point.y)))
                {
                    hits.Add(new RaycastHit2D { collider = box, point = point, distance = distance });
                }
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        // A cast without a distance only finds what the circle touches where it starts.
        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction)
        {
            return Boxes()
                .Where(box => CircleTouches(WorldRect(box), origin, radius))
                .Select(box => new RaycastHit2D { collider = box, point = origin })
                .ToArray();
        }

        public static bool IsTouching(Collider2D collider1, Collider2D collider2)
        {
            return collider1 is BoxCollider2D a && collider2 is BoxCollider2D b && Active(a) && Active(b)
                && WorldRect(a).Overlaps(WorldRect(b));
        }

        private static bool Active(Collider2D collider) { return collider != null && collider.isActiveAndEnabled; }

        private static IEnumerable<BoxCollider2D> Boxes() { return Object.FindObjectsOfType<BoxCollider2D>().Where(Active); }

        private static Rect WorldRect(BoxCollider2D box)
        {
            var scale = box.transform.lossyScale;
            var position = box.transform.position;
            var center = new Vector2(position.x + box.offset.x * scale.x, position.y + box.offset.y * scale.y);
            var size = new Vector2(Mathf.Abs(box.size.x * scale.x), Mathf.Abs(box.size.y * scale.y));
            return new Rect(center - size / 2f, size);
        }

        private static bool CircleTouches(Rect rect, Vector2 center, float radius)
        {
            var nearest = new Vector2(Mathf.Clamp(center.x, rect.xMin, rect.xMax), Mathf.Clamp(center.y, rect.yMin, rect.yMax));
            return (nearest - center).sqrMagnitude <= radius * radius;
        }
    }

    public static class Physics
    {
        public static RaycastHit[] RaycastAll(Ray ray)
        {
            return Object.FindObjectsOfType<MeshCollider>()
                .Where(collider => collider.gameObject.activeInHierarchy && collider.sharedMesh != null && Hits(ray, collider))
                .Select(collider => new RaycastHit { transform = collider.transform })
                .ToArray();
        }

        private static bool Hits(Ray ray, MeshCollider collider)
        {
            var points = collider.sharedMesh.vertices.Select(collider.transform.TransformPoint).ToArray();
            var triangles = collider.sharedMesh.triangles;
            for (var i = 0; i + 2 < triangles.Length; i += 3)
            {
                if (Hits(ray, points[triangles[i]], points[triangles[i + 1]], points[triangles[i + 2]])) return true;
            }
            return false;
        }

        // Moller-Trumbore: the ray meets the triangle's plane ahead of its origin, inside the triangle (either face).
        private static bool Hits(Ray ray, Vector3 a, Vector3 b, Vector3 c)
        {
            Vector3 edge1 = b - a, edge2 = c - a, fromA = ray.origin - a;
            var p = Cross(ray.direction, edge2);
            var det = Vector3.Dot(edge1, p);
            if (Mathf.Abs(det) < 1e-8f) return false;
            var u = Vector3.Dot(fromA, p) / det;
            var q = Cross(fromA, edge1);
            var v = Vector3.Dot(ray.direction, q) / det;
            return u >= 0f && v >= 0f && u + v <= 1f && Vector3.Dot(edge2, q) / det >= 0f;
        }

        private static Vector3 Cross(Vector3 a, Vector3 b)
        {
            return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        }
    }
}
