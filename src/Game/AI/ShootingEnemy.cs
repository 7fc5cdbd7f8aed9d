/*
 * Aims a two-axis turret at the player tank taken from GameInfo, and fires its weapon when the
 * tank is in range, visible and lined up. Update does nothing while this enemy or the tank is
 * dead, or while the tank's z is greater than this enemy's z. Visibility comes from a raycast
 * repeated once per second and cached in isTargetVisible. The first shot waits for
 * firstShootDelay, which counts down only while the tank is in range and visible. After that,
 * shots also wait for the cooldown that each shot resets to the weapon's Reload.
 */
using Default;
using Game.Objects.Tanks;
using UnityEngine;
using Dordevel.Helpers.Singletons;

namespace Game.AI {
    [RequireComponent(typeof(Objects.Alive))]
    public class ShootingEnemy : MonoBehaviour {

        [SerializeField]
        private Transform xAxisRotate;
        [SerializeField]
        private Transform yAxisRotate;

        [SerializeField]
        private WeaponPlace weaponPlace;

        [SerializeField]
        private WeaponObject weaponObject;

        [SerializeField]
        private float firstShootDelay = 0f;

        private Vector3 targetPoint;

        Objects.Tank target;
        Objects.Alive owner;

        private float cooldown;

        bool isTargetVisible = false;
        float visibleCheckDelay = 0f;

        void Awake() {
            owner = GetComponent<Objects.Alive>();
            target = SingletonBehaviour<GameInfo>.Instance.PlayerTank;
            // Before the tank is first seen, the turret aims at a point 100 units ahead and 3
            // units up.
            targetPoint = transform.position + transform.forward * 100f + transform.up * 3f;
            isTargetVisible = false;
        }

        /// <summary>
        /// Turns the optional yaw pivot, then the pitch pivot, toward targetPoint, limiting each
        /// step by WeaponPlace.RotateSpeed. No deltaTime is used, so the limit applies per frame.
        /// </summary>
        void HeadRotate() {

            float multiple = 1;

            if (yAxisRotate != null) {
                var prevAngles = yAxisRotate.localEulerAngles.NormolizedAngle();

                yAxisRotate.rotation = Quaternion.RotateTowards(
                     yAxisRotate.rotation,
                     Quaternion.LookRotation(targetPoint - yAxisRotate.position, yAxisRotate.transform.up),
                     weaponPlace.RotateSpeed.x * 3
                     );

                var turnAngles = (yAxisRotate.localEulerAngles.NormolizedAngle() - prevAngles).NormolizedAngle();
                // If the yaw change T exceeds R = RotateSpeed.x, subtracting T - T/multiple leaves
                // a net turn of exactly R. For example, R 2 and T 5 leave 2 degrees. Changes at or
                // below R are kept whole.
                multiple = Mathf.Abs(turnAngles.y) / weaponPlace.RotateSpeed.x;
                if (multiple > 1) {
                    turnAngles.y -= turnAngles.y / multiple;
                }
                else {
                    turnAngles.y = 0;
                }

                yAxisRotate.localEulerAngles -= turnAngles;
            }

            var xAxisPrevAngles = xAxisRotate.localEulerAngles.NormolizedAngle();

            // Adding the pivot-to-muzzle offset makes the look direction equal to the vector from
            // the shoot point to the target. The barrel line therefore aims at the target rather
            // than the pivot.
            xAxisRotate.rotation = Quaternion.RotateTowards(
                 xAxisRotate.rotation,
                 Quaternion.LookRotation(targetPoint + (xAxisRotate.position - weaponObject.ShootPoint.position) - xAxisRotate.position, yAxisRotate != null ? yAxisRotate.up : transform.up),
                 weaponPlace.RotateSpeed.y * 3
                 );

            var xAxisTurnAngles = xAxisRotate.localEulerAngles.NormolizedAngle() - xAxisPrevAngles;
            // Pitch uses the same per-frame cap, with RotateSpeed.y as the limit.
            multiple = Mathf.Abs(xAxisTurnAngles.x) / weaponPlace.RotateSpeed.y;
            if (multiple > 1) {
                xAxisTurnAngles.x -= xAxisTurnAngles.x / multiple;
            }
            else {
                xAxisTurnAngles.x = 0;
            }

            xAxisRotate.localEulerAngles -= xAxisTurnAngles;

            // The pitch angle, which is the euler x, is clamped between the y components of
            // MinAngle and MaxAngle.
            var clampAngle = xAxisRotate.localEulerAngles.NormolizedAngle();
            if (clampAngle.x > weaponPlace.MaxAngle.y) {
                clampAngle.x = weaponPlace.MaxAngle.y;
            }
            else if (clampAngle.x < weaponPlace.MinAngle.y) {
                clampAngle.x = weaponPlace.MinAngle.y;
            }
            xAxisRotate.localEulerAngles = clampAngle;
        }

        private void Update() {

            if (!owner.IsAlive || target.transform.position.z > transform.position.z || !target.IsAlive) {
                return;
            }

            cooldown -= Time.deltaTime;

            HeadRotate();

            visibleCheckDelay -= Time.deltaTime;
            if (visibleCheckDelay <= 0) {
                CheckVisible();
                // visibleCheckDelay starts at 0, so the first check runs on the first active
                // frame.
                visibleCheckDelay = 1;
            }

            if ((target.transform.position - transform.position).magnitude < weaponObject.Weapon.Range && isTargetVisible) {
                firstShootDelay -= Time.deltaTime;
                // The aim point follows the tank only while it is in range and visible. Otherwise
                // the last point is kept.
                targetPoint = target.Center;

                if (firstShootDelay < 0 && cooldown < 0) {

                    var dot = Vector3.Dot(weaponObject.ShootPoint.forward, (targetPoint - weaponObject.ShootPoint.position).normalized);

                    // A dot product of 0.99995 or more means the muzzle points within about 0.57
                    // degrees of the target.
                    if (dot >= 0.99995f) {
                        weaponObject.Shoot(owner, owner.Team, null, null);
                        cooldown = weaponObject.Weapon.Reload;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the Destroyable on the collider itself, otherwise the object linked through a
        /// DestroyableObjectCollider, otherwise null.
        /// </summary>
        private Objects.Destroyable ColliderToTarget(Collider collider) {
            var destroyable = collider.GetComponent<Objects.Destroyable>();

            if (destroyable == null) {
                var doc = collider.GetComponent<Objects.DestroyableObjectCollider>();
                if (doc != null) {
                    return doc.Object;
                }
            }

            return destroyable;
        }

        private void CheckVisible() {
            Vector3 direction = target.Center - transform.position;
            // The ray starts one unit up and 5 units toward the target, and its direction is then
            // recomputed from that start.
            Vector3 from = transform.position + transform.up + direction.normalized * 5f;
            direction = target.Center - from;

            Debug.DrawLine(from, from + direction * 100, Color.red, 1f);

            // Only the first hit within weapon range on the masked layers counts. Any hit that
            // does not resolve to the player tank marks it hidden.
            if (UnityEngine.Physics.Raycast(from, direction, out RaycastHit hit, weaponObject.Weapon.Range, 1025)) {
                if (ColliderToTarget(hit.collider) == target) {
                    isTargetVisible = true;
                    return;
                }
            }

            isTargetVisible = false;
        }

    }

}
