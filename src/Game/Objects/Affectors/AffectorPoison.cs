/*
 * Damages an active target by Weapon.Damage times deltaTime on each step, credited to the sender.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Game.Objects.Affectors {
    public class AffectorPoison : Affector {
        protected override void Apply() {
            if (Target.IsActive) {
                Target.Hit(Weapon.Damage * Time.deltaTime, Sender);
            }
        }
    }
}
