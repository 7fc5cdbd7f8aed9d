/*
 * Moves an object along its forward axis or a fixed custom direction, and turns it toward that
 * direction or a look point. Both happen only while its owner counts as active. Awake picks how
 * activity is judged and gives any Rigidbody a starting velocity of speed. Update then either
 * moves the transform directly or pushes the Rigidbody toward that speed.
 */
using UnityEngine;
using System;
using Dordevel.Helpers.Attributes;

namespace Game.AI {
    public class DirectionMove : MonoBehaviour {
        public enum DirectionType {
            Forward,
            Custom
        }

        public enum LookType {
            Direction,
            Point
        }

        [SerializeField,Range(0,100)]
        private float speed = 3;

        [SerializeField, Range(0.001f, 1000f)]
        private float acceleration = 3;

        [SerializeField]
        private DirectionType direction;
        [SerializeField, ReadOnly(conditionIntField = nameof(direction), conditionIntValue = (int)DirectionType.Custom, hide = true)]
        private Vector3 customDirection;

        [SerializeField]
        private float rotateSpeed = 30;

        [SerializeField]
        private LookType lookType;
        [SerializeField, ReadOnly(conditionIntField = nameof(lookType), conditionIntValue = (int)LookType.Point, hide = true)]
        private Transform lookPoint;

        private Rigidbody rigidbody;

        Func<bool> isActiveOwner;

        void Awake() {
            rigidbody = GetComponent<Rigidbody>();
            var owner = GetComponent<Objects.Destroyable>();
            if(owner != null) {
                // Alive is tested before the plain Destroyable, so living owners are judged by
                // IsAlive rather than IsActive.
                var aliveOwner = owner as Objects.Alive;
                if(aliveOwner != null) {
                    isActiveOwner = () => aliveOwner.IsAlive;
                }
                else {
                    isActiveOwner = () => owner.IsActive;
                }
            }
            else {
                // With no Destroyable on the object, movement follows this component's own
                // isActiveAndEnabled.
                isActiveOwner = () => isActiveAndEnabled;
            }

            if(rigidbody != null) {
                switch (direction) {
                    case DirectionType.Forward:
                        rigidbody.velocity = transform.forward * speed;
                        break;
                    case DirectionType.Custom:
                        // Normalizing makes the speed independent of the custom vector's length.
                        rigidbody.velocity = customDirection.normalized * speed;
                        break;
                    default:
                        break;
                }
            }
        }

        void Update() {
            if (!isActiveOwner()) {
                return;
            }

            Vector3 newDirection;
            switch (direction) {
                case DirectionType.Forward:
                    newDirection = transform.forward;
                    break;
                case DirectionType.Custom:
                    newDirection = customDirection.normalized;
                    break;
                default:
                    newDirection = transform.forward;
                    break;
            }
            if (rigidbody == null) {
                // Without a Rigidbody the object moves exactly speed units per second.
                transform.position += newDirection * speed * Time.deltaTime;
            }
            else {
                // The force scales with the gap between speed and the current velocity magnitude,
                // so it shrinks near the target speed and reverses once the body is faster. For
                // example, mass 2, acceleration 3, speed 3, current speed 1 and dt 0.02 give a
                // force of 0.24 along the direction.
                rigidbody.AddForce(newDirection * rigidbody.mass * acceleration * (speed - rigidbody.velocity.magnitude) * Time.deltaTime);
            }

            Vector3 newLookDirection;
            switch (lookType) {
                case LookType.Direction:
                    newLookDirection = newDirection;
                    break;
                case LookType.Point:
                    // The Point mode needs lookPoint assigned.
                    newLookDirection = (lookPoint.position - transform.position).normalized;
                    break;
                default:
                    newLookDirection = newDirection;
                    break;
            }
            // Turns at most rotateSpeed degrees per second. For example, 30 at 60 fps gives 0.5
            // degrees per frame.
            transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(newLookDirection, Vector3.up), rotateSpeed * Time.deltaTime);
        }
    }
}
