// Stand-in for Unity's Rigidbody (UnityEngine): plain velocity/force integration in the fixed step, no collision response.
namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        Acceleration = 5
    }

    public class Rigidbody : Component
    {
        private Vector3 pendingVelocity;

        static Rigidbody()
        {
            Physics.Init();
        }

        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public float maxAngularVelocity { get; set; } = 7f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }

        /// <summary>
        /// Reads and writes the transform at once. Unity's Rigidbody.position moves the transform
        /// only after the next physics step.
        /// </summary>
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }

        // Forces take effect at the next fixed step, as in Unity.
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force:
                    pendingVelocity += force * (Time.fixedDeltaTime / mass);
                    break;
                case ForceMode.Acceleration:
                    pendingVelocity += force * Time.fixedDeltaTime;
                    break;
                case ForceMode.Impulse:
                    pendingVelocity += force / mass;
                    break;
                default:
                    pendingVelocity += force;
                    break;
            }
        }

        // Pushes away from the explosion, fading linearly to nothing at the radius (radius 0: no falloff).
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            // The force acts at the body's position, so no spin is added. Unity applies it at the
            // collider point nearest the explosion, which can add torque.
            Vector3 from = explosionPosition - Vector3.up * upwardsModifier;
            Vector3 d = position - from;
            float dist = (position - explosionPosition).magnitude;
            if (explosionRadius > 0f && dist > explosionRadius)
            {
                return;
            }
            float k = explosionRadius > 0f ? 1f - dist / explosionRadius : 1f;
            AddForce((d.sqrMagnitude > 1e-12f ? d.normalized : Vector3.up) * (explosionForce * k), mode);
        }

        internal void Integrate(float dt)
        {
            if (isKinematic)
            {
                pendingVelocity = Vector3.zero;
                return;
            }
            Vector3 v = velocity + pendingVelocity;
            pendingVelocity = Vector3.zero;
            if (useGravity)
            {
                v += Physics.gravity * dt;
            }
            velocity = v * Mathf.Max(0f, 1f - drag * dt);
            Vector3 w = Vector3.ClampMagnitude(angularVelocity * Mathf.Max(0f, 1f - angularDrag * dt), maxAngularVelocity);
            angularVelocity = w;
            Transform t = transform;
            t.position += velocity * dt;
            float angle = w.magnitude * dt * Mathf.Rad2Deg;
            if (angle > 0f)
            {
                t.rotation = Quaternion.AngleAxis(angle, w) * t.rotation;
            }
        }
    }

    public class Collision
    {
        internal Collision(Collider collider, Vector3 relativeVelocity)
        {
            this.collider = collider;
            rigidbody = collider.attachedRigidbody;
            this.relativeVelocity = relativeVelocity;
        }

        public Collider collider { get; }
        public Rigidbody rigidbody { get; }
        public Vector3 relativeVelocity { get; }
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider.gameObject;
    }

    /// <summary>
    /// Empty in this stub, so no bodies are held together. Unity's Joint constrains two
    /// rigidbodies.
    /// </summary>
    public class Joint : Component
    {
    }
}
