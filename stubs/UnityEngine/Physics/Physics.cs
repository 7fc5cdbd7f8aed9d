// Stand-in for Unity's Physics, RaycastHit and QueryTriggerInteraction (UnityEngine): bounds queries, rigidbody steps and contact messages.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 4;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        private static readonly Vector3 DefaultGravity = new Vector3(0f, -9.81f, 0f);
        private static Dictionary<(Collider, Collider), bool> contacts = new Dictionary<(Collider, Collider), bool>(new PairComparer());

        static Physics()
        {
            Engine.FixedStepped += Step;
            Engine.Resetting += () =>
            {
                contacts.Clear();
                gravity = DefaultGravity;
                queriesHitTriggers = true;
            };
        }

        public static Vector3 gravity { get; set; } = DefaultGravity;
        public static bool queriesHitTriggers { get; set; } = true;

        // Runs the static constructor, which hooks Physics to the engine (called by the first Collider or Rigidbody).
        internal static void Init()
        {
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return First(Cast(origin, direction, Vector3.zero, maxDistance, layerMask, queryTriggerInteraction, false), out hitInfo);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(origin, direction, Vector3.zero, maxDistance, layerMask, queryTriggerInteraction, false).ToArray();
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            // The sphere is swept as a cube of half size radius, so near the corners of a bounds
            // box it can hit where Unity's sphere would pass by.
            return First(Cast(origin, direction, new Vector3(radius, radius, radius), maxDistance, layerMask, queryTriggerInteraction, false), out hitInfo);
        }

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(origin, direction, new Vector3(radius, radius, radius), maxDistance, layerMask, queryTriggerInteraction, true).ToArray();
        }

        public static RaycastHit[] BoxCastAll(Vector3 center, Vector3 halfExtents, Vector3 direction)
        {
            return BoxCastAll(center, halfExtents, direction, Quaternion.identity);
        }

        public static RaycastHit[] BoxCastAll(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            // The oriented box is swept as its world-aligned bounding box, so a rotated cast
            // reaches further sideways than Unity's, which sweeps the box as oriented.
            Vector3 e = Collider.Abs(orientation * new Vector3(halfExtents.x, 0f, 0f)) + Collider.Abs(orientation * new Vector3(0f, halfExtents.y, 0f)) + Collider.Abs(orientation * new Vector3(0f, 0f, halfExtents.z));
            return Cast(center, direction, e, maxDistance, layerMask, queryTriggerInteraction, true).ToArray();
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var result = new List<Collider>();
            foreach (Collider c in Candidates(layerMask, queryTriggerInteraction))
            {
                if ((c.ClosestPoint(position) - position).sqrMagnitude <= radius * radius)
                {
                    result.Add(c);
                }
            }
            return result.ToArray();
        }

        private static bool First(List<RaycastHit> hits, out RaycastHit hitInfo)
        {
            hitInfo = hits.Count > 0 ? hits[0] : default;
            return hits.Count > 0;
        }

        private static IEnumerable<Collider> Candidates(int layerMask, QueryTriggerInteraction q)
        {
            bool triggers = q == QueryTriggerInteraction.Collide || q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && (triggers || !c.isTrigger))
                {
                    yield return c;
                }
            }
        }

        // Sweeps a box of half size `inflate` (zero: a ray) against each collider's bounds; hits sorted by distance.
        // Rays miss colliders they start in; the *All sweeps report those at distance 0, like Unity.
        private static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, Vector3 inflate, float maxDistance, int layerMask, QueryTriggerInteraction q, bool initialOverlaps)
        {
            var hits = new List<RaycastHit>();
            Vector3 dir = direction.normalized;
            foreach (Collider c in Candidates(layerMask, q))
            {
                Bounds shape = c.bounds;
                Bounds b = new Bounds(shape.center, shape.size + inflate * 2f);
                if (b.Contains(origin))
                {
                    if (initialOverlaps && inflate != Vector3.zero)
                    {
                        hits.Add(new RaycastHit { collider = c, normal = -dir });
                    }
                    continue;
                }
                if (dir != Vector3.zero && b.IntersectRay(origin, dir, out float t, out Vector3 normal) && t <= maxDistance)
                {
                    hits.Add(new RaycastHit { collider = c, distance = t, normal = normal, point = shape.ClosestPoint(origin + dir * t) });
                }
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        private static void Step()
        {
            float dt = Time.fixedDeltaTime;
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
            {
                body.Integrate(dt);
            }
            // Wheel colliders touch the ground by raycast in Unity and send no contact messages.
            var all = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (c.enabled && !(c is WheelCollider))
                {
                    all.Add(c);
                }
            }
            var bodies = new Rigidbody[all.Count];
            var boxes = new Bounds[all.Count];
            for (int i = 0; i < all.Count; i++)
            {
                bodies[i] = all[i].attachedRigidbody;
                boxes[i] = all[i].bounds;
            }
            var now = new Dictionary<(Collider, Collider), bool>(new PairComparer());
            var entered = new List<(Collider, Collider, bool)>();
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = i + 1; j < all.Count; j++)
                {
                    Rigidbody ra = bodies[i], rb = bodies[j];
                    if (ra is null && rb is null || ReferenceEquals(ra, rb))
                    {
                        continue;
                    }
                    bool trigger = all[i].isTrigger || all[j].isTrigger;
                    // Touching is tested only by the world bounds boxes overlapping, not by the
                    // shapes, so some pairs count as touching here that would not touch in Unity.
                    if (!trigger && (ra is null || ra.isKinematic) && (rb is null || rb.isKinematic) || !boxes[i].Intersects(boxes[j]))
                    {
                        continue;
                    }
                    var pair = (all[i], all[j]);
                    now[pair] = trigger;
                    if (!contacts.ContainsKey(pair))
                    {
                        entered.Add((all[i], all[j], trigger));
                    }
                }
            }
            // A pair that stopped touching exits; one whose collider went away (disabled, inactive, destroyed) just ends.
            var present = new HashSet<Collider>(all, new RefComparer());
            var exited = new List<(Collider, Collider)>();
            foreach (var old in contacts)
            {
                // Only trigger pairs exit. No OnCollisionExit is ever sent, and no OnTriggerStay
                // or OnCollisionStay is sent in any step, unlike Unity, which sends all three.
                if (old.Value && !now.ContainsKey(old.Key) && present.Contains(old.Key.Item1) && present.Contains(old.Key.Item2))
                {
                    exited.Add(old.Key);
                }
            }
            contacts = now;
            foreach (var (a, b, trigger) in entered)
            {
                if (trigger)
                {
                    Send(a, "OnTriggerEnter", b);
                    Send(b, "OnTriggerEnter", a);
                }
                else
                {
                    Vector3 va = Velocity(a), vb = Velocity(b);
                    Send(a, "OnCollisionEnter", new Collision(b, va - vb));
                    Send(b, "OnCollisionEnter", new Collision(a, vb - va));
                }
            }
            foreach (var (a, b) in exited)
            {
                Send(a, "OnTriggerExit", b);
                Send(b, "OnTriggerExit", a);
            }
        }

        private static Vector3 Velocity(Collider c)
        {
            Rigidbody body = c.attachedRigidbody;
            return body != null ? body.velocity : Vector3.zero;
        }

        // Contact messages go to the collider's object and to its rigidbody's object, disabled scripts included.
        private static void Send(Collider self, string message, object arg)
        {
            if (self == null)
            {
                return;
            }
            GameObject go = self.gameObject;
            Rigidbody body = self.attachedRigidbody;
            Deliver(go, message, arg);
            if (body != null && body.gameObject != go)
            {
                Deliver(body.gameObject, message, arg);
            }
        }

        private static void Deliver(GameObject go, string message, object arg)
        {
            foreach (MonoBehaviour m in go.GetComponents<MonoBehaviour>())
            {
                MethodInfo method = Engine.Method(m.GetType(), message, true);
                if (method != null)
                {
                    Engine.Call(m, method, method.GetParameters().Length == 1 ? new[] { arg } : null);
                }
            }
        }

        private sealed class RefComparer : IEqualityComparer<Collider>
        {
            public bool Equals(Collider a, Collider b) => ReferenceEquals(a, b);
            public int GetHashCode(Collider c) => RuntimeHelpers.GetHashCode(c);
        }

        private sealed class PairComparer : IEqualityComparer<(Collider, Collider)>
        {
            public bool Equals((Collider, Collider) a, (Collider, Collider) b)
            {
                return ReferenceEquals(a.Item1, b.Item1) && ReferenceEquals(a.Item2, b.Item2) || ReferenceEquals(a.Item1, b.Item2) && ReferenceEquals(a.Item2, b.Item1);
            }

            public int GetHashCode((Collider, Collider) p) => RuntimeHelpers.GetHashCode(p.Item1) ^ RuntimeHelpers.GetHashCode(p.Item2);
        }
    }
}
