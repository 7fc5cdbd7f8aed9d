/*
 * Clears the target's IsActive for the effect's duration and sets it back to true on finish,
 * including when Stop runs after the target's death.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Game.Objects.Affectors {
    public class AffectorStunning : Affector {
        private void Awake() {
            OnStart.AddListener(() => {
                Target.IsActive = false;
            });
            OnFinish.AddListener(() => {
                Target.IsActive = true;
            });
        }
    }
}
