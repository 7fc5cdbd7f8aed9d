/*
 * Checks enemies and pickups, both in the played game and in hand-built objects. Turrets aim and
 * fire on cooldown, and hold fire when blocked or when either side is dead. Explosive cars and
 * trucks show blasts and drop parts, and barrels, ammo packs and DirectionMove objects are covered
 * as well. First picks the nearest object of a type along the road, and Shots records when each
 * shot of a turret's weapon starts.
 */
using System.Collections.Generic;
using System.Linq;
using Game.AI;
using Game.Objects;
using Game.Objects.Tanks;
using Host;
using UnityEngine;
using Xunit;
using Purpose = Data.Weapon.Purpose;
using Source = Game.Objects.ExplosiveEnemy.ExplosionSource;

namespace Game.Tests
{
    public class EnemyTests : EngineTest
    {
        // The first of the pool rooms' targets of that kind along the road.
        static T First<T>(string name = null) where T : Component
        {
            // Ordering by z gives the object closest to the start, the first one the tank meets.
            return Object.FindObjectsOfType<T>().Where(t => name == null || t.name == name).OrderBy(t => t.transform.position.z).First();
        }

        static List<float> Shots(ShootingEnemy turret)
        {
            var shots = new List<float>();
            // Each entry is Time.time at OnShootStart, so the gaps between entries measure reload.
            turret.GetComponentInChildren<WeaponObject>().OnShootStart.AddListener(() => shots.Add(Time.time));
            return shots;
        }

        [Fact]
        public void TurretAimsAtTheTankAheadAndShootsOnCooldownUntilPassed()
        {
            PlayGame();
            var tank = GameInfo.Instance.PlayerTank;
            var turret = First<ShootingEnemy>();
            var gun = turret.GetComponentInChildren<WeaponObject>();
            var shots = Shots(turret);
            var aim = new List<float>();
            // The dot product of the muzzle's forward and the unit direction to the tank's center
            // is 1 when the aim is exact.
            gun.OnShootStart.AddListener(() => aim.Add(Vector3.Dot(gun.ShootPoint.forward, (tank.Center - gun.ShootPoint.position).normalized)));

            Assert.True(Engine.RunUntil(() => shots.Count == 4, 8));
            Assert.True(shots[0] > 1); // firstShootDelay
            Assert.True(aim[0] > 0.9999f);
            Assert.True(shots[2] - shots[0] >= gun.Weapon.Reload);
            var pitch = gun.transform.parent.localEulerAngles.x;
            // Pitch stays within 10 degrees either way. Local euler angles wrap, so a small
            // negative pitch reads as 350 or more.
            Assert.True(pitch <= 10.01f || pitch >= 349.99f);

            // Once the tank has passed the turret on z, no further shots come in three seconds.
            Assert.True(Engine.RunUntil(() => tank.transform.position.z > turret.transform.position.z, 5));
            var count = shots.Count;
            Engine.Run(3);
            Assert.Equal(count, shots.Count);
        }

        [Theory]
        [InlineData("tank dead")]
        [InlineData("turret dead")]
        [InlineData("wall between")]
        public void TurretHoldsFire(string reason)
        {
            PlayGame();
            var turret = First<ShootingEnemy>();
            var shots = Shots(turret);
            if (reason == "tank dead")
            {
                GameInfo.Instance.PlayerTank.Hit(1000, null);
            }
            else if (reason == "turret dead")
            {
                turret.GetComponent<Alive>().Hit(100, null);
            }
            else
            {
                // A wall 12 wide, 20 high and 1 thick, set 7 in front of the turret, blocks its
                // line to the tank.
                var wall = new GameObject("Wall").AddComponent<BoxCollider>();
                wall.transform.position = turret.transform.position + new Vector3(-2, 0, -7);
                wall.size = new Vector3(12, 20, 1);
            }
            Engine.Run(4);
            Assert.Empty(shots);
        }

        [Fact]
        public void CarExplodesDropsItsWheelsAndResetPutsThemBack()
        {
            PlayGame();
            var car = First<ExplosiveEnemy>("Car");
            var wheel = car.transform.Find("WheelR");
            var fire = car.transform.Find("Fire").gameObject;
            var place = wheel.localPosition;

            car.Hit(100, null);
            Assert.True(fire.activeSelf);
            // On death an explosion is placed at the car's center.
            Assert.Contains(Object.FindObjectsOfType<Explosion>(), e => e.transform.position == car.Center);
            Engine.Run(0.5f);
            Assert.Equal(50, wheel.GetComponent<Rigidbody>().mass);
            // Half a second later the wheel has a 50 mass rigidbody and has moved more than one
            // unit outward.
            Assert.True(wheel.localPosition.x > place.x + 1);

            // ResetDie puts the wheel back at once. Unity removes destroyed components only at the
            // end of the frame, so the Rigidbody and fire checks wait one step.
            car.ResetDie();
            Assert.Equal(place, wheel.localPosition);
            Engine.Step();
            Assert.Null(wheel.GetComponent<Rigidbody>());
            Assert.False(fire.activeSelf);
        }

        [Theory]
        [InlineData(Source.Object, 0f)]
        [InlineData(Source.Prefab, 1f)]
        public void ExplosionShowsByItsSourcePartsDropByChance(Source source, float dropChance)
        {
            PlayGame();
            var go = new GameObject("Truck");
            go.SetActive(false);
            var enemy = go.AddComponent<ExplosiveEnemy>();
            var door = Scenes.Child(go, "Door");
            // Every field is set while the object is inactive, so all of them are in place before
            // its wake code runs.
            Scenes.Set(enemy, "explosionSource", source);
            Scenes.Set(enemy, "explosionParts", new[] { door });
            Scenes.Set(enemy, "partsDropChance", dropChance);
            Scenes.Set(enemy, "explosion", source == Source.Object ? Scenes.Child(go, "Blast") : null);
            Scenes.Set(enemy, "explosionPrefab", Engine.CreateAsset("Blast"));
            go.SetActive(true);

            enemy.Hit(100, null);
            // With the Prefab source a Blast(Clone) appears under the truck; with the Object
            // source the existing Blast child is shown.
            Assert.True(go.transform.Find(source == Source.Object ? "Blast" : "Blast(Clone)").gameObject.activeSelf);
            // A drop chance of 0 never adds a rigidbody to the door, and a chance of 1 always
            // does.
            Assert.Equal(dropChance > 0, door.GetComponent<Rigidbody>() != null);
        }

        [Fact]
        public void BarrelBlowsUpHidesItsBodyAndDamagesWhatIsNear()
        {
            PlayGame();
            var barrel = First<Explosive>("Barrel");
            var car = First<ExplosiveEnemy>("Car");
            // The car is moved to 2 units from the barrel so that the blast reaches it.
            car.transform.position = barrel.transform.position + new Vector3(2, 0, 0);

            barrel.Hit(10, null);
            Assert.True(barrel.transform.Find("Blast").gameObject.activeSelf);
            Assert.False(barrel.transform.Find("Body").gameObject.activeSelf);
            Assert.False(barrel.GetComponent<Collider>().enabled);
            Assert.False(car.IsAlive);
        }

        [Fact]
        public void AmmoPackRunOverGivesTheBasicWeaponAmmo()
        {
            PlayGame();
            var pack = First<AmmoPack>();
            var weapons = GameInfo.Instance.PlayerTank.WeaponController;
            int ammo = weapons.GetAmmo(Purpose.Basic), gained = 0;
            weapons.OnAmmoChange.AddListener((_, count) =>
            {
                // Only increases are summed, so shots spent while driving do not hide the gain of
                // 5 from the pack.
                gained += Mathf.Max(0, count - ammo);
                ammo = count;
            });

            Assert.True(Engine.RunUntil(() => !pack.IsAlive, 5));
            Assert.Equal(5, gained);
            Assert.False(pack.transform.Find("Box").gameObject.activeSelf);
        }

        [Fact]
        public void DirectionMoveMovesAndTurnsWhileItsOwnerLives()
        {
            PlayGame();
            var go = new GameObject("Plane");
            go.SetActive(false);
            go.transform.position = new Vector3(500, 10, 0);
            var owner = go.AddComponent<Alive>();
            var move = go.AddComponent<DirectionMove>();
            Scenes.Set(move, "direction", DirectionMove.DirectionType.Custom);
            Scenes.Set(move, "customDirection", new Vector3(0, 0, 2));
            Scenes.Set(move, "lookType", DirectionMove.LookType.Point);
            Scenes.Set(move, "lookPoint", Scenes.Child(GameInfo.Instance.gameObject, "Point").transform);
            go.SetActive(true);
            owner.Init();

            Engine.Run(1);
            Assert.Equal(3, go.transform.position.z, 1);
            Assert.Equal(-30, Mathf.DeltaAngle(0, go.transform.eulerAngles.y), 0);

            // After the owner dies the object no longer moves.
            owner.Hit(10, null);
            var at = go.transform.position;
            Engine.Run(1);
            Assert.Equal(at, go.transform.position);

            var body = new GameObject("Rocket", typeof(Rigidbody), typeof(DirectionMove));
            Assert.Equal(3, body.GetComponent<Rigidbody>().velocity.z, 3);
        }
    }
}
