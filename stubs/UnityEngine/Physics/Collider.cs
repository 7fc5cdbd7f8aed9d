// Stand-in for Unity's Collider family (UnityEngine): shapes reduced to their world bounds for running the game off-engine.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        private bool m_Enabled = true;

        static Collider()
        {
            Physics.Init();
        }

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>(true);

        // The shape as a box in the transform's local space.
        internal virtual Vector3 LocalCenter => Vector3.zero;
        internal virtual Vector3 LocalSize => Vector3.one;

        public virtual Bounds bounds
        {
            get
            {
                Transform t = transform;
                Vector3 e = Vector3.Scale(LocalSize * 0.5f, t.lossyScale);
                Quaternion r = t.rotation;
                Vector3 ax = Abs(r * new Vector3(e.x, 0f, 0f)), ay = Abs(r * new Vector3(0f, e.y, 0f)), az = Abs(r * new Vector3(0f, 0f, e.z));
                return new Bounds(t.TransformPoint(LocalCenter), (ax + ay + az) * 2f);
            }
        }

        /// <summary>
        /// Gives the closest point on the world-aligned bounds box in this stub. Unity uses the
        /// collider's own shape, so for a rotated box or a capsule the result here can lie outside
        /// the collider.
        /// </summary>
        public virtual Vector3 ClosestPoint(Vector3 position) => bounds.ClosestPoint(position);

        internal static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));

        internal static float MaxAbs(Vector3 v) => Math.Max(Math.Abs(v.x), Math.Max(Math.Abs(v.y), Math.Abs(v.z)));
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalSize => size;
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;

        private float WorldRadius => radius * MaxAbs(transform.lossyScale);

        public override Bounds bounds
        {
            get
            {
                float d = WorldRadius * 2f;
                return new Bounds(transform.TransformPoint(center), new Vector3(d, d, d));
            }
        }

        public override Vector3 ClosestPoint(Vector3 position)
        {
            Vector3 c = transform.TransformPoint(center), d = position - c;
            float r = WorldRadius;
            return d.sqrMagnitude <= r * r ? position : c + d.normalized * r;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;

        internal override Vector3 LocalCenter => center;

        internal override Vector3 LocalSize
        {
            get
            {
                Vector3 s = new Vector3(radius * 2f, radius * 2f, radius * 2f);
                s[direction] = Math.Max(height, radius * 2f);
                return s;
            }
        }
    }

    // The mesh is not rebuilt off-engine: a mesh collider stands as a unit box scaled by the transform.
    public class MeshCollider : Collider
    {
        public bool convex { get; set; }
    }

    public class WheelCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;
        public float suspensionDistance { get; set; } = 0.3f;

        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalSize => new Vector3(radius * 2f, radius * 2f, radius * 2f);

        // No ground contact is simulated: the wheel hangs at full suspension length.
        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            pos = transform.TransformPoint(center) - transform.up * suspensionDistance;
            quat = transform.rotation;
        }
    }

    /// <summary>
    /// Empty in this stub, with no 2D shape or contacts. In Unity, BoxCollider2D is a Collider2D
    /// with a size and an offset.
    /// </summary>
    public class BoxCollider2D : Behaviour
    {
    }
}
