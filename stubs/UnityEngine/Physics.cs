// A headless stand-in for the Unity engine's physics, with no solver: colliders with world bounds,
// Rigidbody, Raycast, OverlapBox / OverlapSphere / CheckSphere, and OnTriggerEnter / OnTriggerExit
// from the overlaps found each fixed step. Spheres are tested as spheres, other shapes by their
// world bounds.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Vector3 center;

        internal virtual Vector3 HalfSize => Vector3.zero;

        // The box around the collider in world space, from the transform's position, rotation and
        // lossy scale.
        public virtual Bounds bounds
        {
            get
            {
                Transform t = transform;
                Quaternion r = t.rotation;
                Vector3 e = Vector3.Scale(HalfSize, t.lossyScale);
                Vector3 half = Vector3.Abs(r * new Vector3(e.x, 0, 0)) + Vector3.Abs(r * new Vector3(0, e.y, 0)) + Vector3.Abs(r * new Vector3(0, 0, e.z));
                return new Bounds(t.TransformPoint(center), half * 2);
            }
        }

        internal bool Live => !destroyed && enabled && gameObject.activeInHierarchy && !gameObject.asset;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        public override Bounds bounds
        {
            get
            {
                Vector3 s = Vector3.Abs(transform.lossyScale);
                return new Bounds(transform.TransformPoint(center), Vector3.one * 2 * radius * Math.Max(s.x, Math.Max(s.y, s.z)));
            }
        }
    }

    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f;
        public float height = 2;
        public int direction = 1;

        internal override Vector3 HalfSize
        {
            get
            {
                Vector3 e = Vector3.one * radius;
                float h = Math.Max(height / 2, radius);
                if (direction == 0) e.x = h;
                else if (direction == 1) e.y = h;
                else e.z = h;
                return e;
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        internal override Vector3 HalfSize => size * 0.5f;
    }

    public class Rigidbody : Component
    {
        public float mass = 1;

        /// <summary>
        /// Reads and writes the transform at once; in Unity a position set on a Rigidbody reaches
        /// the transform only after the next physics step.
        /// </summary>
        public Vector3 position { get => transform.position; set => transform.position = value; }
    }

    public static class Physics
    {
        static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();
        internal static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>(new Pairs());

        // Pairs by reference: a destroyed collider stays itself.
        sealed class Pairs : IEqualityComparer<(Collider, Collider)>
        {
            public bool Equals((Collider, Collider) a, (Collider, Collider) b) => ReferenceEquals(a.Item1, b.Item1) && ReferenceEquals(a.Item2, b.Item2);
            public int GetHashCode((Collider, Collider) p) => RuntimeHelpers.GetHashCode(p.Item1) * 31 + RuntimeHelpers.GetHashCode(p.Item2);
        }

        // A collider as the queries see it: its world box, and the sphere inside it for a sphere.
        struct Shape
        {
            public Collider collider;
            public Vector3 min, max, center;
            public float radius;
            public bool sphere;

            public Shape(Collider c, Bounds box, bool sphere)
            {
                collider = c;
                min = box.min;
                max = box.max;
                center = box.center;
                radius = box.extents.x;
                this.sphere = sphere;
            }
        }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore) ignored.Add(Key(layer1, layer2));
            else ignored.Remove(Key(layer1, layer2));
        }

        static (int, int) Key(int a, int b) => (Math.Min(a, b), Math.Max(a, b));

        internal static void Reset()
        {
            ignored.Clear();
            touching.Clear();
        }

        static List<Shape> Shapes(int layerMask)
        {
            var shapes = new List<Shape>();
            foreach (Component c in Runtime.components)
                if (c is Collider k && k.Live && (layerMask & 1 << k.gameObject.layer) != 0) shapes.Add(new Shape(k, k.bounds, k is SphereCollider));
            return shapes;
        }

        static float Distance(in Shape s, Vector3 p)
        {
            if (s.sphere) return Math.Max(0, Vector3.Distance(s.center, p) - s.radius);
            return Vector3.Distance(p, new Vector3(Mathf.Clamp(p.x, s.min.x, s.max.x), Mathf.Clamp(p.y, s.min.y, s.max.y), Mathf.Clamp(p.z, s.min.z, s.max.z)));
        }

        static bool Touch(in Shape a, in Shape b)
        {
            if (!(a.min.x < b.max.x && b.min.x < a.max.x && a.min.y < b.max.y && b.min.y < a.max.y && a.min.z < b.max.z && b.min.z < a.max.z)) return false;
            if (a.sphere) return Distance(b, a.center) < a.radius;
            return !b.sphere || Distance(a, b.center) < b.radius;
        }

        // The nearest hit within the mask; hit.transform is the attached rigidbody's, if any.
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = default;
            Collider nearest = null;
            float best = maxDistance;
            foreach (Shape s in Shapes(layerMask))
            {
                float d = s.sphere ? RaySphere(ray, s) : RayBox(ray, s);
                if (d >= 0 && d <= best && (nearest is null || d < best))
                {
                    best = d;
                    nearest = s.collider;
                }
            }
            if (nearest is null) return false;
            // Only point and transform are filled in here, where Unity also sets the hit's
            // collider, distance and normal.
            hit.point = ray.origin + ray.direction * best;
            Transform t = nearest.transform;
            while (!(t is null) && t.GetComponent<Rigidbody>() is null) t = t.parent;
            hit.transform = t ?? nearest.transform;
            return true;
        }

        // The distance along the ray to the sphere's surface, or -1 (also from inside).
        static float RaySphere(Ray ray, in Shape sphere)
        {
            Vector3 o = ray.origin - sphere.center;
            float b = Vector3.Dot(o, ray.direction), c = Vector3.Dot(o, o) - sphere.radius * sphere.radius;
            float disc = b * b - c;
            if (disc < 0) return -1;
            float t = -b - (float)Math.Sqrt(disc);
            return t >= 0 ? t : -1;
        }

        // The slab test on the box: the distance to its surface, or -1 (also from inside).
        static float RayBox(Ray ray, in Shape box)
        {
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            return Slab(ray.origin.x, ray.direction.x, box.min.x, box.max.x, ref near, ref far)
                && Slab(ray.origin.y, ray.direction.y, box.min.y, box.max.y, ref near, ref far)
                && Slab(ray.origin.z, ray.direction.z, box.min.z, box.max.z, ref near, ref far)
                && near >= 0 ? near : -1;
        }

        static bool Slab(float origin, float direction, float min, float max, ref float near, ref float far)
        {
            if (direction == 0) return origin >= min && origin <= max;
            float t0 = (min - origin) / direction, t1 = (max - origin) / direction;
            near = Math.Max(near, Math.Min(t0, t1));
            far = Math.Min(far, Math.Max(t0, t1));
            return near <= far;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            var query = new Shape(null, new Bounds(position, Vector3.one * 2 * radius), true);
            return Shapes(layerMask).Where(s => Touch(s, query)).Select(s => s.collider).ToArray();
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask) => OverlapSphere(position, radius, layerMask).Length > 0;

        // The box is taken as axis-aligned.
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask)
        {
            var query = new Shape(null, new Bounds(center, halfExtents * 2), false);
            return Shapes(layerMask).Where(s => Touch(s, query)).Select(s => s.collider).ToArray();
        }

        // Each fixed step: the pairs that overlap, at least one a trigger, on layers that collide. New
        // pairs get OnTriggerEnter and pairs that part get OnTriggerExit, on both sides; a pair whose
        // collider is destroyed or switched off is dropped without a message.
        internal static void Triggers()
        {
            // Pairs are found without any Rigidbody, where Unity sends trigger messages only when
            // at least one collider of the pair has a Rigidbody.
            Shape[] shapes = Shapes(~0).ToArray();
            var now = new HashSet<(Collider, Collider)>(touching.Count, touching.Comparer);
            for (int i = 0; i < shapes.Length; i++)
                if (shapes[i].collider.isTrigger)
                    for (int j = 0; j < shapes.Length; j++)
                    {
                        Collider a = shapes[i].collider, b = shapes[j].collider;
                        if (i == j || b.isTrigger && j < i || !Touch(shapes[i], shapes[j]) || ignored.Contains(Key(a.gameObject.layer, b.gameObject.layer))) continue;
                        now.Add(i < j ? (a, b) : (b, a));
                    }
            var entered = new List<(Collider, Collider)>();
            foreach (var pair in now)
                if (!touching.Remove(pair)) entered.Add(pair);
            var left = touching.Where(p => p.Item1.Live && p.Item2.Live).ToList();
            touching = now;
            foreach (var (a, b) in entered)
            {
                a.SendMessage("OnTriggerEnter", b, SendMessageOptions.DontRequireReceiver);
                b.SendMessage("OnTriggerEnter", a, SendMessageOptions.DontRequireReceiver);
            }
            foreach (var (a, b) in left)
            {
                a.SendMessage("OnTriggerExit", b, SendMessageOptions.DontRequireReceiver);
                b.SendMessage("OnTriggerExit", a, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
