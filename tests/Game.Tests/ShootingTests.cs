/*
 * Exercises the tank's weapon controller and its weapon, bullet and shield components. Some tests
 * run inside a game started by Play, others use bare GameObjects built by Make and Bullet. Objects
 * are made inactive so fields can be filled through Scenes.Set before activation runs the
 * components' Awake and OnEnable. Tests then advance simulated time with Engine.Run or Engine.Step
 * and read the outcome from events, health, positions and active flags. Scenes.Register and
 * BulletController.Init come before any bare weapon fires.
 */
using System;
using System.Collections.Generic;
using Data;
using Game.Objects;
using Game.Objects.Affectors;
using Game.Objects.Tanks;
using Game.UI;
using Host;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Object = UnityEngine.Object;
using Purpose = Data.Weapon.Purpose;

namespace Game.Tests
{
    public class ShootingTests : EngineTest
    {
        /// <summary>
        /// Because the object starts inactive, the added component's Awake and OnEnable wait until
        /// the caller activates it, after its fields are set.
        /// </summary>
        static T Make<T>(string name, Vector3 position = default) where T : Component
        {
            var go = new GameObject(name);
            go.SetActive(false);
            go.transform.position = position;
            return go.AddComponent<T>();
        }

        /// <summary>
        /// Builds an inactive bullet with a child TrailRenderer and a poison affector prefab. In
        /// the bullet test, that affector is what a damaging hit leaves under the target.
        /// </summary>
        static T Bullet<T>() where T : BulletBase
        {
            var bullet = Make<T>("Bullet");
            var trail = new GameObject("Trail").AddComponent<TrailRenderer>();
            trail.transform.SetParent(bullet.transform);
            Scenes.Set(bullet, "trail", trail);
            Scenes.Set(bullet, "affectorPrefab", Engine.CreateAsset("Poison").AddComponent<AffectorPoison>());
            return bullet;
        }

        [Fact]
        public void AutoShootFiresPooledBulletsOnEveryCooldown()
        {
            // With Play(true) the controller fires without any Shoot call. The expected gap is the
            // weapon's level-1 reload scaled by the tank's Reload stat.
            var tank = Play(true);
            var wc = tank.WeaponController;
            var reload = wc.GetWeapon(Purpose.Basic).GetReload(1) * tank.ParamsManager[TankInfo.TankStat.StatType.Reload];
            var shots = new List<float>();
            int ammo = -1;
            wc.OnWeaponShoot.AddListener((t, weapon) => shots.Add(Time.time));
            wc.OnAmmoChange.AddListener((purpose, count) => ammo = count);
            // Two shots fit in 1.2 s, one reload apart, with up to two 1/60 s frames of lateness.
            // Each shot spends one round, so 7 left means 9 at the start.
            Engine.Run(1.2f);
            Assert.Equal(2, shots.Count);
            Assert.InRange(shots[1] - shots[0], reload, reload + 2 / 60f);
            Assert.Equal(7, ammo);
            Assert.Equal(7, wc.GetAmmo(Purpose.Basic));
            Assert.NotEmpty(Object.FindObjectsOfType<BulletBase>());
        }

        [Fact]
        public void NoShotWithoutAmmoAddAmmoRefillsAndUnlimitedSpendsNone()
        {
            var wc = Play().WeaponController;
            int shots = 0, ammo = -1;
            wc.OnWeaponShoot.AddListener((tank, weapon) => shots++);
            wc.OnAmmoChange.AddListener((purpose, count) => ammo = count);
            // Adding minus the current count empties the magazine. ResetCooldown clears the wait,
            // so the refused shot is refused for lack of ammo alone.
            wc.AddAmmo(Purpose.Basic, -wc.GetAmmo(Purpose.Basic));
            wc.ResetCooldown(Purpose.Basic);
            wc.Shoot(Purpose.Basic);
            Assert.Equal(0, shots);
            wc.AddAmmo(Purpose.Basic, 2);
            Assert.Equal(2, ammo);
            // Ammo goes from 2 to 1 with this shot. After 0.6 s the next shot is allowed, and with
            // UnlimitedAmmo it fires but still leaves 1.
            wc.Shoot(Purpose.Basic);
            Engine.Run(0.6f);
            wc.UnlimitedAmmo = true;
            wc.Shoot(Purpose.Basic);
            Assert.Equal(2, shots);
            Assert.Equal(1, wc.GetAmmo(Purpose.Basic));
        }

        // A shot adds ScatterByShot once, through the gun's callback; it decays at rest and grows while driving.
        [Fact]
        public void ScatterGrowsByShotAndDrivingAndDecaysAtRest()
        {
            var tank = Play();
            var wc = tank.WeaponController;
            // Zero input keeps the tank still, so by 1.2 s any scatter has decayed to 0.
            tank.SetControl(() => Vector2.zero);
            Engine.Run(1.2f);
            Assert.Equal(0, wc.GetScatter(Purpose.Basic));
            wc.Shoot(Purpose.Basic);
            Assert.Equal(0.1f, wc.GetScatter(Purpose.Basic), 3);
            Engine.Run(0.05f);
            // 0.1 falling to 0.05 in 0.05 s at rest is a decay of about 1 per second.
            Assert.Equal(0.05f, wc.GetScatter(Purpose.Basic), 2);
            // Giving control back to the TankMover's input makes the tank drive, and that pushes
            // scatter to exactly 1 within 0.5 s.
            tank.SetControl(Object.FindObjectOfType<TankMover>().GetMove);
            Engine.Run(0.5f);
            Assert.Equal(1, wc.GetScatter(Purpose.Basic));
        }

        [Fact]
        public void TapAimsHeadAndGunThenShootsOnce()
        {
            var tank = Play();
            int shots = 0;
            tank.WeaponController.OnWeaponShoot.AddListener((t, weapon) => shots++);
            Engine.Run(0.6f);
            var shoot = Make<ShootControll>("Shoot");
            shoot.Init(tank);
            // The offset (20, 6, 40) has a yaw of atan(20/40) ≈ 26.6°, inside the asserted 20–40
            // for the head. The gun's pitch is expected to stay near level.
            var point = Camera.main.WorldToScreenPoint(tank.transform.position + new Vector3(20, 6, 40));
            shoot.OnPointerUp(new PointerEventData { position = point });
            Assert.True(Engine.RunUntil(() => shots == 1, 2));
            Assert.InRange(tank.DeathManager.Head.localEulerAngles.y, 20, 40);
            Assert.InRange(Mathf.DeltaAngle(0, tank.WeaponController.GetWeaponObject(Purpose.Basic).transform.localEulerAngles.x), -10, 10);
            // Another second with no second shot shows that one tap fires once.
            Engine.Run(1);
            Assert.Equal(1, shots);
        }

        // Turret: a burst of 2, each shot 0.2 s after its start, lasting at least 0.1 s; a second trigger meanwhile is ignored.
        [Fact]
        public void GunTimesBurstAimDelayAndShotDuration()
        {
            Scenes.Register();
            BulletController.Init();
            var gun = Make<WeaponObject>("Gun");
            // The turret weapon data is what gives the burst and aim delay described above.
            Scenes.Set(gun, "name", Scenes.TurretWeaponName);
            gun.ShootPoint = gun.transform;
            Scenes.Set(gun, "shootEffect", Make<Explosion>("Effect"));
            gun.gameObject.SetActive(true);
            var starts = new List<float>();
            gun.OnShootStart.AddListener(() => starts.Add(Time.fixedTime));
            // One step lets the newly activated gun run its start-up before it is told to shoot.
            Engine.Step();
            gun.Shoot(null, -1, null, null);
            // This trigger arrives during the first burst and adds nothing, so the two starts seen
            // are the burst alone.
            gun.Shoot(null, -1, null, null);
            // No bullet exists at 0.1 s, because a shot leaves 0.2 s after its start.
            Engine.Run(0.1f);
            Assert.Empty(Object.FindObjectsOfType<BulletBase>());
            Engine.Run(0.4f);
            Assert.Equal(2, starts.Count);
            // The upper bound leaves about one 0.02 s fixed step beyond the 0.2 s delay, since
            // starts are stamped with Time.fixedTime.
            Assert.InRange(starts[1] - starts[0], 0.2f, 0.221f);
            Assert.Equal(2, Object.FindObjectsOfType<BulletBase>().Length);
            Assert.True(Object.FindObjectOfType<Explosion>() != null);
        }

        [Theory]
        [InlineData(typeof(ShotgunObject), "Cannon", 1, 0)]
        [InlineData(typeof(ZoneWeaponObject), "Poison", 0, 1)]
        [InlineData(typeof(ShieldObject), "Shield", 0, 0)]
        public void WeaponKindsLaunchBulletsOrPlaceZones(Type kind, string weapon, int bullets, int zones)
        {
            // Each kind fires once from a bare object. A shotgun with Cannon data launches one
            // bullet, a zone weapon places one zone and no bullet, and a shield does neither.
            Scenes.Register();
            BulletController.Init();
            var go = new GameObject("Gun");
            go.SetActive(false);
            var gun = (WeaponObject)go.AddComponent(kind);
            Scenes.Set(gun, "name", weapon);
            gun.ShootPoint = gun.transform;
            Scenes.Set(gun, "shootEffect", Make<Explosion>("Effect"));
            // Only a zone weapon needs the zone prefab it places.
            if (gun is ZoneWeaponObject)
            {
                Scenes.Set(gun, "damageObject", Engine.CreateAsset("Zone").AddComponent<ZoneObject>());
            }
            go.SetActive(true);
            Engine.Step();
            gun.Shoot(Make<Destroyable>("Sender"), -1, null, null);
            Engine.Step();
            Assert.Equal(bullets, Object.FindObjectsOfType<BulletBase>().Length);
            Assert.Equal(zones, Object.FindObjectsOfType<ZoneObject>().Length);
        }

        // A bullet hits the first collider on its way, skipping its sender; it damages (and affects) only another team; it hides past range.
        [Theory]
        [InlineData(1, 2, false, 100, 75, 16)]
        [InlineData(-1, 1, false, 100, 75, 16)]
        [InlineData(1, 1, false, 100, 100, 16)]
        [InlineData(1, 2, true, 100, 100, 102)]
        [InlineData(1, 2, false, 10, 100, 12)]
        public void BulletDamagesAnotherTeamOnlyAndHidesPastRange(int team, int targetTeam, bool isSender, float range, float health, float stop)
        {
            // Damage is 25, as the 100 → 75 rows show, and up to 3 more may be lost before the
            // check. A hit stops the bullet near z 16, short of the target centred at 20. This
            // happens even for the same team, which takes no damage. A team of -1 counts as
            // another team. A bullet that skips its sender, or whose range is 10, hides 2 units
            // past its range (102 or 12), which at speed 100 is 0.02 s of flight.
            var target = Target<Alive>(new Vector3(0, 0, 20), targetTeam);
            var bullet = Bullet<BulletWithAffector>();
            bullet.Launch(new BulletBase.BulletParams(Vector3.zero, Vector3.forward, 100, team, range, 25, 0, isSender ? target : null, WeaponList.GetWeapon("Poison")));
            Engine.Run(1.5f);
            Assert.False(bullet.gameObject.activeSelf);
            Assert.Equal(stop, bullet.transform.position.z, 1);
            Assert.InRange(target.Health, health - 3, health);
            Assert.Equal(health < 100 ? 1 : 0, target.GetComponentsInChildren<AffectorPoison>().Length);
        }

        // Bounces once off a plain wall, explodes on touching an enemy: a hit with its affector on whatever the blast
        // reaches within its radius (the neighbour; it struck the touched one from inside), then area damage to both.
        [Fact]
        public void GrenadeBouncesThenExplodesWithAffectorAndAreaDamage()
        {
            Play();
            // The wall stands across the grenade's path at z 5, before both enemies at z 12, so
            // its first contact is the bounce.
            var wall = Make<BoxCollider>("Wall", new Vector3(200, 0, 5));
            wall.size = new Vector3(4, 4, 1);
            wall.gameObject.SetActive(true);
            var touched = Target<Alive>(new Vector3(200, 0, 12), 2);
            // The neighbour is 4.5 units to the side, inside the 5-unit explosion radius.
            var neighbour = Target<Alive>(new Vector3(204.5f, 0, 12), 2);
            var grenade = Bullet<BulletGrenade>();
            grenade.gameObject.AddComponent<SphereCollider>().radius = 0.2f;
            Scenes.Set(grenade, "explosionRadius", 5f);
            grenade.Launch(new BulletBase.BulletParams(new Vector3(200, 1, 0), Vector3.forward, 30, 1, 60, 40, 200000, null, WeaponList.GetWeapon("Grenade")));
            // At 0.25 s the grenade is still flying after the bounce. By 0.5 s it has touched the
            // enemy, exploded and hidden.
            Engine.Run(0.25f);
            Assert.True(grenade.gameObject.activeSelf);
            Engine.Run(0.25f);
            Assert.False(grenade.gameObject.activeSelf);
            // The touched enemy loses only the 40 of the area damage (100 → 60) and gets no
            // affector. The neighbour takes the hit and the area damage and ends between 10 and
            // 20.
            Assert.Equal(60, touched.Health);
            Assert.Empty(touched.GetComponentsInChildren<AffectorPoison>());
            Assert.InRange(neighbour.Health, 10, 20);
            Assert.Single(neighbour.GetComponentsInChildren<AffectorPoison>());
        }

        [Fact]
        public void ShieldShowsGrownThenHides()
        {
            // The shield child starts hidden. Showing grows it to showScale (2) within 1.1 s, and
            // hiding brings it back to scale 1 and deactivates it.
            var animator = Make<ShieldAnimator>("Tank");
            var shield = new GameObject("Shield").transform;
            shield.SetParent(animator.transform);
            Scenes.Set(animator, "shield", shield);
            Scenes.Set(animator, "showScale", Vector3.one * 2);
            animator.gameObject.SetActive(true);
            Assert.False(shield.gameObject.activeSelf);
            // One step lets the animator start before IsShowing is set.
            Engine.Step();
            animator.IsShowing = true;
            Engine.Run(1.1f);
            Assert.True(shield.gameObject.activeSelf);
            Assert.Equal(Vector3.one * 2, shield.localScale);
            animator.IsShowing = false;
            Engine.Run(1.1f);
            Assert.False(shield.gameObject.activeSelf);
            Assert.Equal(Vector3.one, shield.localScale);
        }
    }
}
