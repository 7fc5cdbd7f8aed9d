/*
 * A tank built from PlayerParams. Init derives stats with optional health and damage multipliers,
 * wires physics, weapons, skin and death handling, and calls base Init last to fill health and
 * activate the object. Hits go through a four-argument Hit that shakes the camera and reports
 * health on OnHealthChange. Death also plays the DeathManager explosion.
 */
using System;
using Data;
using static Data.TankInfo;
using Game.Objects.Tanks;
using Game.Objects.Tanks.DeathManagers;
using UnityEngine;
using Dordevel.Helpers.Events;
using Dordevel.Helpers.Singletons;

namespace Game.Objects
{
    public class Tank : Alive
    {
        public UnityEventConcrete<float> OnHealthChange;
        public UnityEventConcrete<Tank, Collider> OnWayPoint;

        public Rigidbody Rigidbody;
        public Tanks.Physics Physics;
        public DeathManager DeathManager;
        public WeaponController WeaponController;
        public ParamsManager ParamsManager;
        public SkinController SkinController;

        public PlayerParams PlayerParams;

        public Transform CameraPosition;
        public Transform CameraRotatePoint;
        public Transform BinocularsTransform;

        private float ramDelay;

        public void Init(PlayerParams playerParams, Func<Vector2> controlInput, float healthCoef = 1.0f,
            float damageCoef = 1.0f)
        {
            PlayerParams = playerParams;
            if (Rigidbody == null) Rigidbody = GetComponent<Rigidbody>();

            // The coefficients multiply the stat modifiers before maxHealth is derived: base
            // health 200 with a multiplier of 1 and healthCoef 1.5 gives maxHealth 300.
            ParamsManager = new ParamsManager(PlayerParams.TankId, PlayerParams.Technologies);
            ParamsManager[TankStat.StatType.Health] *= healthCoef;
            ParamsManager[TankStat.StatType.Damage] *= damageCoef;
            maxHealth = ParamsManager.TankInfo.GetStat(TankStat.StatType.Health) *
                        ParamsManager[TankStat.StatType.Health];


            // The events are recreated on every Init, so listeners added before Init are dropped.
            OnHealthChange = new UnityEventConcrete<float>();
            OnWayPoint = new UnityEventConcrete<Tank, Collider>();
            if (Physics == null) Physics = GetComponent<Tanks.Physics>();
            Physics.Init(this, controlInput);

            WeaponController = GetComponent<WeaponController>();
            WeaponController.Init(this);

            SkinController.Init(PlayerParams.TankId);

            DeathManager.Init(this);

            // base.Init must stay last, because it copies maxHealth into health and sets the tank
            // active.
            ramDelay = 0;
            base.Init();
        }

        private void OnCollisionEnter(Collision collision)
        {
            var destroyable = collision.gameObject.GetComponent<Destroyable>();
            // Ramming damages any active Destroyable by the relative speed of the impact.
            if (destroyable != null && destroyable.IsActive)
            {
                var damage = collision.relativeVelocity.magnitude;
                destroyable.Hit(damage, this);
            }
        }

        public void Hit(float damage, Vector3 direction, string hitSound, Destroyable sender = null)
        {
            // This uses the stored flag rather than IsActive; base Hit still returns early once
            // health is gone.
            if (!isActive) return;

            SingletonBehaviour<CameraShaker>.Instance.ShowHit(damage);

            // Only damage of 1000 or more reaches Alive.Hit and lowers health; smaller hits shake
            // the camera and report unchanged health.
            if (damage >= 1000)
            {
                base.Hit(damage, sender);
            }

            if (OnHealthChange != null)
            {
                OnHealthChange.Invoke(health);
            }
        }

        public override void Hit(float damage, Destroyable sender)
        {
            // The hit direction points from the sender's center to the tank's, or backwards along
            // the tank when there is no sender.
            Hit(damage, sender ? Center - sender.Center : transform.forward * -1, "TankHitAdditional", sender);
        }

        public override void Die(Destroyable from)
        {
            base.Die(from);
            DeathManager.DieExplosion();
        }


        private void Update()
        {
            ramDelay -= Time.deltaTime;
        }

        protected override void OnTriggerEnter(Collider collider)
        {
            if (!isActive) return;

            var destroyable = collider.GetComponent<Destroyable>();

            // Any Destroyable entering one of the tank's triggers takes 1 damage, which destroys a
            // plain Destroyable outright.
            if (destroyable != null) destroyable.Hit(1, this);
        }

        protected void OnTriggerExit(Collider collider)
        {
        }

        public override bool IsVisible()
        {
            if (SkinController == null) return true;
            return SkinController.IsVisible();
        }

        public void SetControl(Func<Vector2> func)
        {
            Physics.SetControl(func);
        }
    }
}
