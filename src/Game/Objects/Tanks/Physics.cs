/*
 * Each physics step sets the rigidbody's velocity along the flat forward axis, ramped toward
 * throttle times MaxSpeed, and its yaw rate, then moves each track by the distance covered. Before
 * Init nothing happens; a dead tank or a null control gets zero input and so brakes.
 */
using System;
using Data;
using UnityEngine;

namespace Game.Objects.Tanks
{
    // Drives the tank's rigidbody from the control input: y is the throttle (-1..1), x the turn (-1..1, right is positive).
    public class Physics : MonoBehaviour
    {
        private Tank tank;
        private Func<Vector2> control;
        private TankTrack[] tracks;

        public float MaxSpeed => tank.ParamsManager.TankInfo.GetStat(TankInfo.TankStat.StatType.Speed) *
                                 tank.ParamsManager[TankInfo.TankStat.StatType.Speed] * Constants.TANK_MAXSPEED;

        public float MaxRotateSpeed => tank.ParamsManager.TankInfo.GetStat(TankInfo.TankStat.StatType.Mobility) *
                                       tank.ParamsManager[TankInfo.TankStat.StatType.Mobility] * Constants.TANK_ROTATESPEED;

        public void Init(Tank tank, Func<Vector2> control)
        {
            this.tank = tank;
            this.control = control;
            tracks = GetComponentsInChildren<TankTrack>();
            foreach (var track in tracks)
            {
                track.Init();
            }
        }

        public void SetControl(Func<Vector2> control)
        {
            this.control = control;
        }

        private void FixedUpdate()
        {
            if (tank == null)
            {
                return;
            }

            var input = tank.IsAlive && control != null ? control() : Vector2.zero;
            var body = tank.Rigidbody;

            var forward = transform.forward;
            // Flattened so a pitched hull moves only horizontally; a zero vector stays zero when
            // normalized.
            forward.y = 0;
            forward = forward.normalized;

            var velocity = body.velocity;
            var speed = Vector3.Dot(velocity, forward);
            var targetSpeed = Mathf.Max(-1f, Mathf.Min(1f, input.y)) * MaxSpeed;
            var step = Constants.TANK_ACCELERATION * Time.fixedDeltaTime;
            // Speed moves at most one step per tick: acceleration 10 and a 0.02 s tick give a step
            // of 0.2, so from 0 toward 5 speed becomes 0.2.
            speed += Mathf.Max(-step, Mathf.Min(step, targetSpeed - speed));

            // Sideways drift is dropped every tick, while vertical velocity is kept so gravity
            // still acts.
            body.velocity = forward * speed + Vector3.up * velocity.y;
            body.angularVelocity = Vector3.up * (Mathf.Max(-1f, Mathf.Min(1f, input.x)) * MaxRotateSpeed);
            foreach (var track in tracks)
            {
                track.TrackMove(speed * Time.fixedDeltaTime);
            }
        }
    }
}
