/*
 * Checks zones and the affectors put on targets. It covers which targets a zone takes by team, how
 * long the zone lives, and when it keeps or lets go of targets. It also covers how poison, speed
 * and stun affectors change health and stats for the weapon's time and then remove themselves.
 * PoisonZone configures an affector zone through Scenes.Set on a prefab from Zone, and Place puts
 * it at a point as a weapon would. Targets stand OffRoad.
 */
using System.Collections.Generic;
using System.Reflection;
using Game.Objects;
using Game.Objects.Affectors;
using Host;
using UnityEngine;
using Xunit;
using Stat = Data.TankInfo.TankStat.StatType;
using Weapon = Data.Weapon;

namespace Game.Tests
{
    public class ZoneTests : EngineTest
    {
        // Off the road, for zones and affectors to reach.
        static readonly Vector3 OffRoad = new Vector3(500, 0, 0);

        // A zone prefab: a trigger box with a kinematic body.
        static T Zone<T>() where T : ZoneObject
        {
            var go = Engine.CreateAsset("Zone");
            go.AddComponent<BoxCollider>().isTrigger = true;
            // Trigger events need a Rigidbody on one of the two colliders, and a kinematic one
            // keeps the zone in place.
            go.AddComponent<Rigidbody>().isKinematic = true;
            return go.AddComponent<T>();
        }

        /// <summary>
        /// once makes the zone act at placement and then go. friendly and enemy choose whether the
        /// sender's own team or other teams are taken.
        /// </summary>
        static AffectorZoneObject PoisonZone(bool once, bool friendly = true, bool enemy = true)
        {
            var zone = Zone<AffectorZoneObject>();
            Scenes.Set(zone, "affector", Engine.CreateAsset("Poison").AddComponent<AffectorPoison>());
            Scenes.Set(zone, "explosionPrefab", Engine.CreateAsset("Blast"));
            Scenes.Set(zone, "affectOnce", once);
            Scenes.Set(zone, "friendlyTarget", friendly);
            Scenes.Set(zone, "enemyTarget", enemy);
            return zone;
        }

        // As a zone weapon places its zone.
        static T Place<T>(T prefab, Vector3 at, Weapon weapon, Destroyable sender) where T : ZoneObject
        {
            var zone = Object.Instantiate(prefab);
            zone.Init(at, Vector3.zero, weapon, sender);
            return zone;
        }

        [Fact]
        public void PoisonZoneOfTheTankPoisonsWhatEntersForTheWeaponsTime()
        {
            PlayGame();
            var dummy = Target<Alive>(OffRoad, 0);
            var zone = Place(PoisonZone(true), dummy.transform.position, Data.WeaponList.GetWeapon("Poison"), GameInfo.Instance.PlayerTank);

            Engine.Run(0.1f);
            // With affectOnce the zone is gone within 0.1 s, leaving its blast at the dummy's
            // position and poison on the dummy.
            Assert.True(zone == null);
            Assert.Equal(dummy.transform.position, GameObject.Find("Blast(Clone)").transform.position);
            Assert.NotNull(dummy.GetComponentInChildren<AffectorPoison>());

            Engine.Run(5);
            // Over the weapon's time the poison takes 10 health, and then no affector is left on
            // the dummy.
            Assert.Equal(90, dummy.Health, 0);
            Assert.Null(dummy.GetComponentInChildren<Affector>());
        }

        [Theory]
        [InlineData(-1, 0, false, false, true)]
        [InlineData(1, 1, true, false, true)]
        [InlineData(1, 2, true, false, false)]
        [InlineData(1, 2, false, true, true)]
        [InlineData(1, 1, false, true, false)]
        public void ZoneTakesTargetsByTheSendersTeam(int team, int targetTeam, bool friendly, bool enemy, bool taken)
        {
            // Same team counts as friendly and another team as enemy. A sender of team -1 takes
            // the target even with both flags off.
            PlayGame();
            var dummy = Target<Alive>(OffRoad, targetTeam);
            var sender = Target<Alive>(OffRoad, team);
            Place(PoisonZone(false, friendly, enemy), dummy.transform.position, Data.WeaponList.GetWeapon("Poison"), sender);

            Engine.Run(0.1f);
            Assert.Equal(taken, dummy.GetComponentInChildren<AffectorPoison>() != null);
        }

        [Fact]
        public void ZoneKeepsTargetsInsideAndAliveAnimatesAndExpires()
        {
            PlayGame();
            var dummy = Target<Alive>(OffRoad);
            var prefab = Zone<ZoneObject>();
            var ring = Scenes.Child(prefab.gameObject, "Ring").AddComponent<MeshRenderer>();
            ring.sharedMaterial = new Material(Shader.Find("Standard"));
            Scenes.Set(prefab, "uvOffsetAnimations", new[] { new Vector2(1, 0) });
            var zone = Place(prefab, dummy.transform.position, new Weapon { PlaceTime = 2 }, dummy);
            // targets is private, so reflection reads the zone's live set.
            var targets = (HashSet<Destroyable>)typeof(ZoneObject).GetField("targets", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(zone);

            Engine.Run(0.5f);
            Assert.Contains(dummy, targets);
            // Moving 10 units away leaves the box and drops the dummy, coming back adds it again,
            // and dying removes it even while inside.
            dummy.transform.position += new Vector3(10, 0, 0);
            Engine.Run(0.1f);
            Assert.Empty(targets);
            dummy.transform.position = zone.transform.position;
            Engine.Run(0.1f);
            Assert.Contains(dummy, targets);
            dummy.Hit(1000, null);
            Engine.Run(0.1f);
            Assert.Empty(targets);
            // The ring's texture offset moves at 1 per second, and 0.8 s have run, hence 0.7–0.9.
            Assert.InRange(zone.GetComponentInChildren<MeshRenderer>().material.mainTextureOffset.x, 0.7f, 0.9f);

            // PlaceTime is 2, and by 2.1 s the zone has destroyed itself.
            Engine.Run(1.3f);
            Assert.True(zone == null);
        }

        // A target that dies after its zone expired or its affector ended reaches neither of them.
        [Fact]
        public void ZoneAndAffectorLetGoOfTheirTargetsWhenTheyEnd()
        {
            var tank = PlayGame();
            var dummy = Target<Alive>(OffRoad);
            var zone = Place(Zone<ZoneObject>(), dummy.transform.position, new Weapon { PlaceTime = 0.5f }, dummy);
            var slow = Engine.CreateAsset("Slow").AddComponent<AffectorSpeed>();
            Scenes.Set(slow, "speedMultiplier", 0.5f);
            // The slow affector lasts 0.5 s on the tank. After 1 s it and the zone are gone, so
            // the later deaths must reach neither: speed stays 1 and no failed coroutine start is
            // logged.
            Object.Instantiate(slow, tank.transform).Init(tank, new Weapon { AffectTime = 0.5f }, null);

            Engine.Run(1);
            Assert.True(zone == null);
            Assert.Null(tank.GetComponentInChildren<Affector>());
            dummy.Hit(1000, null);
            tank.Hit(10000, null);
            Assert.Equal(1f, tank.ParamsManager[Stat.Speed]);
            Assert.DoesNotContain(Engine.Logs, l => l.StartsWith("Coroutine couldn't be started"));
        }

        [Fact]
        public void SpeedAndStunAffectTheTargetForTheWeaponsTime()
        {
            PlayGame();
            var tank = GameInfo.Instance.PlayerTank;
            var dummy = Target<Alive>(OffRoad, 0);
            var weapon = new Weapon { AffectTime = 1 };
            var slow = Engine.CreateAsset("Slow").AddComponent<AffectorSpeed>();
            Scenes.Set(slow, "speedMultiplier", 0.5f);
            Object.Instantiate(slow, tank.transform).Init(tank, weapon, null);
            Object.Instantiate(Engine.CreateAsset("Stun").AddComponent<AffectorStunning>(), dummy.transform).Init(dummy, weapon, null);

            // After one step, halving speed has also halved Mobility, and the stun has made the
            // dummy inactive until its 1 s ends.
            Engine.Step();
            Assert.Equal(0.5f, tank.ParamsManager[Stat.Speed]);
            Assert.Equal(0.5f, tank.ParamsManager[Stat.Mobility]);
            Assert.False(dummy.IsActive);

            Engine.Run(1.1f);
            Assert.Equal(1f, tank.ParamsManager[Stat.Speed]);
            Assert.Equal(1f, tank.ParamsManager[Stat.Mobility]);
            Assert.True(dummy.IsActive);
        }

        [Fact]
        public void AffectorWaitsForParticlesButNotForADeadTarget()
        {
            PlayGame();
            var dummy = Target<Alive>(OffRoad, 0);
            var prefab = Engine.CreateAsset("Poison").AddComponent<AffectorPoison>();
            var smoke = Scenes.Child(prefab.gameObject, "Smoke").AddComponent<ParticleSystem>();
            Scenes.Set(prefab, "particles", smoke);
            var poison = Object.Instantiate(prefab, dummy.transform);
            poison.GetComponentInChildren<ParticleSystem>().Play(); // as it plays on awake
            poison.Init(dummy, new Weapon { AffectTime = 1, Damage = 10 }, null);

            // One second of poison takes 10 health. The affector then stays while its particles
            // finish, and it is gone by 2.1 s.
            Engine.Run(1.5f);
            Assert.Equal(90, dummy.Health, 0);
            Assert.True(poison != null);
            Engine.Run(0.6f);
            Assert.True(poison == null);

            // A 10 s poison goes within a step of its target dying, without waiting out its time.
            var second = Object.Instantiate(prefab, dummy.transform);
            second.Init(dummy, new Weapon { AffectTime = 10 }, null);
            Engine.Step();
            dummy.Hit(1000, null);
            Engine.Step();
            Assert.True(second == null);
        }
    }
}
