/*
 * A destructible building piece. When it dies it gets a Rigidbody: an existing one, or a new one
 * with the serialized mass. It listens to its dependentParts, and once all of them are dead while
 * it lives, it dies too, so collapses can cascade.
 */
using UnityEngine;

namespace Game.Objects.Buildings {
    public class Part : Alive {

        [SerializeField]
        protected float mass = 700;

        [SerializeField]
        public Part[] dependentParts;

        protected Rigidbody rigidbody;

        void Awake() {
            // Init is virtual, so a subclass's override such as PartWithJoint's also runs here.
            Init();

            if (dependentParts != null) {
                for (int i = 0; i < dependentParts.Length; ++i) {
                    dependentParts[i].OnDie.AddListener(CheckDependent);
                }
            }
        }

        public override void Die(Destroyable from) {
            base.Die(from);

            if (rigidbody == null) {
                rigidbody = GetComponent<Rigidbody>();
            }

            if (rigidbody == null) {
                rigidbody = gameObject.AddComponent<Rigidbody>();
                // Only an added body gets the serialized mass; an existing one keeps its own.
                rigidbody.mass = mass;
            }
        }

        private void CheckDependent(Destroyable who, Destroyable from) {

            // A part that is already dead is skipped, so it does not die twice.
            if (!IsAlive || dependentParts == null || dependentParts.Length == 0)
                return;

            for (int i = 0; i < dependentParts.Length; ++i) {
                if (dependentParts[i].IsAlive) {
                    // A single live dependent keeps this part standing.
                    return;
                }
            }

            health = 0;
            Die(from);
        }

    }
}
