// Stand-in for Unity's Collider, BoxCollider, SphereCollider, CapsuleCollider and MeshCollider: flags and world AABB bounds from the transform.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        /// <summary>
        /// This is computed even when the collider is disabled or its object is inactive, whereas
        /// Unity returns an empty box in those cases.
        /// </summary>
        public Bounds bounds => WorldBounds();

        internal virtual Bounds WorldBounds() => new Bounds(transform.position, Vector3.zero);

        // World AABB of a local box: its 8 corners through the transform.
        internal Bounds BoxToWorld(Vector3 center, Vector3 size)
        {
            Vector3 min = Vector3.positiveInfinity, max = Vector3.negativeInfinity;
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = new Vector3(center.x + ((i & 1) == 0 ? -0.5f : 0.5f) * size.x, center.y + ((i & 2) == 0 ? -0.5f : 0.5f) * size.y, center.z + ((i & 4) == 0 ? -0.5f : 0.5f) * size.z);
                Vector3 w = transform.TransformPoint(corner);
                min = Vector3.Min(min, w);
                max = Vector3.Max(max, w);
            }
            return new Bounds((min + max) * 0.5f, max - min);
        }

        internal Vector3 AbsScale()
        {
            Vector3 s = transform.lossyScale;
            return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;
        internal override Bounds WorldBounds() => BoxToWorld(center, size);
    }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;

        internal override Bounds WorldBounds()
        {
            Vector3 s = AbsScale();
            float r = Math.Abs(radius) * Math.Max(s.x, Math.Max(s.y, s.z));
            return new Bounds(transform.position, Vector3.one * (2f * r));
        }
    }

    public class CapsuleCollider : Collider
    {
        // The engine's default shape (radius 0.5, height 2, along the local Y axis); nothing changes it here.
        const float radius = 0.5f, height = 2f;
        public Vector3 center { get; set; } = Vector3.zero;

        internal override Bounds WorldBounds()
        {
            Vector3 s = AbsScale();
            float r = radius * Math.Max(s.x, s.z);
            float half = Math.Max(height * s.y * 0.5f - r, 0f);
            Vector3 c = transform.TransformPoint(center), a = transform.rotation * Vector3.up * half;
            Vector3 ext = new Vector3(Math.Abs(a.x) + r, Math.Abs(a.y) + r, Math.Abs(a.z) + r);
            return new Bounds(c, ext * 2f);
        }
    }

    public class MeshCollider : Collider
    {
        public bool convex { get; set; }

        // The mesh is the MeshFilter's (the engine's default); without one the box is a unit cube.
        internal override Bounds WorldBounds()
        {
            MeshFilter mf = GetComponent<MeshFilter>();
            Mesh m = mf != null ? mf.sharedMesh : null;
            if (m == null) return BoxToWorld(Vector3.zero, Vector3.one);
            Bounds local = m.bounds;
            return BoxToWorld(local.center, local.size);
        }
    }
}
