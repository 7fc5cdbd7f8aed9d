/*
 * A Part that caches its Joint during Init and kills itself, with no killer, once the joint
 * component is gone while it still lives.
 */
using UnityEngine;

namespace Game.Objects.Buildings {
    [RequireComponent(typeof(Joint))]
    public class PartWithJoint : Part {
        bool active;
        Joint joint;

        public override void Init() {
            base.Init();

            joint = GetComponent<Joint>();
        }

        void FixedUpdate() {
            // Unity's == reports a destroyed Joint as null, so this catches a joint removed after
            // breaking.
            if (IsAlive && joint == null) {
                health = 0;
                Die(null);
            }
        }
    }
}
