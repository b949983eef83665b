// Stand-in for Unity's physics queries (box colliders, OverlapBox, Raycast), used so the game builds and runs without the engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        // World axis-aligned bounds; false when the collider has no shape.
        internal virtual bool GetBounds(out double[] min, out double[] max)
        {
            min = max = null;
            return false;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override bool GetBounds(out double[] min, out double[] max)
        {
            Transform t = transform;
            Vector3 scale = t.lossyScale;
            Quaternion rotation = t.rotation;
            Vector3 c = t.position + rotation * Vector3.Scale(scale, center);
            Vector3 half = Vector3.Scale(scale, size) / 2;
            Physics.Aabb(c, new Vector3(Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z)), rotation, out min, out max);
            return true;
        }
    }

    /// <summary>
    /// Only point and collider: Unity's RaycastHit also carries distance, normal and transform,
    /// which this stub leaves out.
    /// </summary>
    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Collider collider { get; internal set; }
    }

    public struct Ray
    {
        public Vector3 origin { get; set; }
        public Vector3 direction { get; set; }

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct LayerMask
    {
        public int value { get; set; }

        public static implicit operator int(LayerMask mask)
        {
            return mask.value;
        }

        public static implicit operator LayerMask(int value)
        {
            LayerMask mask = new LayerMask();
            mask.value = value;
            return mask;
        }
    }

    // Every box counts as its world axis-aligned bounds.
    public static class Physics
    {
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation)
        {
            return OverlapBox(center, halfExtents, orientation, -1);
        }

        // Touching faces don't count as overlapping.
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask)
        {
            double[] qmin, qmax;
            Aabb(center, halfExtents, orientation, out qmin, out qmax);
            List<Collider> found = new List<Collider>();
            foreach (Collider c in Colliders(layerMask))
            {
                double[] min, max;
                if (!c.GetBounds(out min, out max))
                    continue;
                bool overlap = true;
                for (int i = 0; i < 3; i++)
                    if (!(min[i] < qmax[i] && qmin[i] < max[i]))
                        overlap = false;
                if (overlap)
                    found.Add(c);
            }
            return found.ToArray();
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        // The nearest box along the ray within maxDistance; boxes holding the origin are ignored.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            Vector3 d = direction.normalized;
            if (d.sqrMagnitude == 0)
                return false;
            double[] o = { origin.x, origin.y, origin.z };
            double[] dir = { d.x, d.y, d.z };
            Collider nearest = null;
            double nearestDistance = double.MaxValue;
            foreach (Collider c in Colliders(layerMask))
            {
                double[] min, max;
                if (!c.GetBounds(out min, out max))
                    continue;
                double enter = double.NegativeInfinity, exit = double.PositiveInfinity;
                bool inside = true, miss = false;
                for (int i = 0; i < 3 && !miss; i++)
                {
                    if (!(min[i] < o[i] && o[i] < max[i]))
                        inside = false;
                    if (Math.Abs(dir[i]) < 1e-12)
                    {
                        if (o[i] < min[i] || o[i] > max[i])
                            miss = true;
                        continue;
                    }
                    double t1 = (min[i] - o[i]) / dir[i], t2 = (max[i] - o[i]) / dir[i];
                    enter = Math.Max(enter, Math.Min(t1, t2));
                    exit = Math.Min(exit, Math.Max(t1, t2));
                }
                if (miss || inside || exit < enter || enter < 0 || enter > maxDistance)
                    continue;
                if (enter < nearestDistance)
                {
                    nearest = c;
                    nearestDistance = enter;
                }
            }
            if (nearest == null)
                return false;
            hitInfo.collider = nearest;
            hitInfo.point = new Vector3((float)(o[0] + dir[0] * nearestDistance), (float)(o[1] + dir[1] * nearestDistance),
                (float)(o[2] + dir[2] * nearestDistance));
            return true;
        }

        static IEnumerable<Collider> Colliders(int layerMask)
        {
            List<Collider> list = new List<Collider>();
            // Only layer and active state filter here; Unity also skips disabled colliders, and
            // these colliders have no enabled or trigger setting.
            foreach (Object o in Registry.Live())
                if (o is Collider c && !c.destroyed && c.gameObject.activeInHierarchy && (layerMask & (1 << c.gameObject.layer)) != 0)
                    list.Add(c);
            return list;
        }

        // The axis-aligned bounds of a box turned by rotation; matrix entries within rounding
        // noise of zero count as zero so quarter turns give exact bounds.
        internal static void Aabb(Vector3 center, Vector3 half, Quaternion rotation, out double[] min, out double[] max)
        {
            double[] m = rotation.Matrix();
            double[] c = { center.x, center.y, center.z };
            double[] h = { half.x, half.y, half.z };
            min = new double[3];
            max = new double[3];
            for (int i = 0; i < 3; i++)
            {
                double extent = 0;
                for (int j = 0; j < 3; j++)
                {
                    double e = Math.Abs(m[i * 3 + j]);
                    if (e < 1e-6)
                        e = 0;
                    else if (e > 1 - 1e-6)
                        e = 1;
                    extent += e * h[j];
                }
                min[i] = c[i] - extent;
                max[i] = c[i] + extent;
            }
        }
    }
}
