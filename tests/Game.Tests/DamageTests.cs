/*
 * Covers how objects take damage and score. It covers a car shot down by the tank, the hit, heal
 * and death rules of Alive and plain Destroyable, and the tank ignoring small hits. Ramming,
 * radius damage from explosions, pooled explosion effects and the counting score label are checked
 * too. Most tests start play through Play and place targets with Target at a given position and
 * health.
 */
using Data.PlayerInfo;
using Game.Objects;
using Game.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Type = Game.Objects.Destroyable.ObjectType;

namespace Game.Tests
{
    public class DamageTests : EngineTest
    {
        // The tank's first shots (from its first frame on) destroy a car ahead before the tank gets there.
        [Fact]
        public void ShotDownCarScoresWithPopupAndIsCounted()
        {
            Play(true);
            var car = Target<Alive>(new Vector3(0, 2, 18), health: 30);
            Engine.Run(1);
            Assert.False(car.IsAlive);
            // A dead object is moved to layer 9.
            Assert.Equal(9, car.gameObject.layer);
            // A car with health 30 is worth 30 points, shown as a popup and added both to the
            // round's count and to the user's saved statistics.
            Assert.Equal(30, GameInfo.Instance.Score);
            Assert.Equal("30", Object.FindObjectOfType<ScoreGainValue>().GetComponent<Text>().text);
            Assert.Equal(1, GameInfo.Instance.GetDestroyed(Type.Car));
            Assert.Equal(1, User.Current.UserInfo.Statistics.Destroyed[Type.Car]);
        }

        // Alive: heal is capped unless over-health, death once at no health (worth its max health), then no hit or heal.
        // A plain Destroyable dies and hides at any hit. The player's own death scores nothing.
        [Fact]
        public void HitHealAndDieWithEventsScoreAndLayer()
        {
            var tank = Play();
            var alive = Target<Alive>(new Vector3(300, 0, 0));
            int hits = 0, heals = 0, deaths = 0;
            alive.OnHit.AddListener((a, from, damage) => hits++);
            alive.OnHeal.AddListener((a, from, heal) => heals++);
            alive.OnDie.AddListener((a, from) => deaths++);
            // Trace: 100 - 30 = 70. A capped heal of 50 stops at 100, and an over-health heal
            // reaches 150. A hit of 150 kills it, and the later hit and heal are ignored, so two
            // hits, two heals and one death are counted.
            alive.Hit(30, tank);
            alive.Heal(50, null);
            Assert.Equal(100, alive.Health);
            alive.Heal(50, null, true);
            Assert.Equal(150, alive.Health);
            alive.Hit(150, tank);
            alive.Hit(10, tank);
            alive.Heal(10, null);
            Assert.Equal((0f, 2, 2, 1), (alive.Health, hits, heals, deaths));
            Assert.Equal(9, alive.gameObject.layer);
            Assert.Equal(100, GameInfo.Instance.Score);
            var plain = Target<Destroyable>(new Vector3(310, 0, 0));
            plain.Hit(0.1f, tank);
            Assert.False(plain.gameObject.activeSelf);
            Assert.False(plain.IsActive);
            tank.Hit(10000, null);
            Assert.Equal(100, GameInfo.Instance.Score);
            // The tank's own death adds no score. The count of 2 covers both the Alive and the
            // plain target, each counted as a car.
            Assert.Equal(2, GameInfo.Instance.GetDestroyed(Type.Car));
        }

        [Theory]
        [InlineData(999, 100)]
        [InlineData(1000, 0)]
        public void TankTakesOnlyHitsOf1000OrMore(float damage, float health)
        {
            var tank = Play();
            tank.Hit(damage, null);
            Assert.Equal(health, tank.Health);
        }

        [Fact]
        public void TankRamsWhatItTouches()
        {
            var tank = Play();
            Engine.Run(0.5f);
            // A car placed 15 ahead is driven into within 1.5 seconds and loses about 12 health
            // from the contact.
            var car = Target<Alive>(tank.transform.position + new Vector3(0, 0, 15));
            Engine.Run(1.5f);
            Assert.Equal(88, car.Health, 0);
        }

        // Everything but the sender within the radius (force x 0.00003) takes the damage; bodies are pushed; the camera shakes.
        [Fact]
        public void ExplosionDamagesWithinItsRadiusPushesBodiesAndShakesTheCamera()
        {
            var tank = Play();
            var point = tank.transform.position + new Vector3(-20, 0, 0);
            var near = Target<Alive>(point + new Vector3(0, 0, 2));
            var far = Target<Alive>(point + new Vector3(0, 0, 7));
            var sender = Target<Alive>(point - new Vector3(0, 0, 4));
            var body = near.gameObject.AddComponent<Rigidbody>();
            body.useGravity = false;
            // With force 100000 the radius is 100000 x 0.00003 = 3. The target 2 away loses 50,
            // and the one 7 away is untouched.
            ExplosionController.ExplosionDamage(100000, 50, point, sender);
            Assert.Equal((50f, 100f, 100f), (near.Health, far.Health, sender.Health));
            Engine.Run(0.05f);
            Assert.True(body.velocity.z > 0);
            Assert.NotEqual(Vector3.zero, Camera.main.transform.localPosition);
        }

        [Fact]
        public void PooledExplosionFollowsItsTargetAndHidesAfterItsDelay()
        {
            Play();
            var target = new GameObject("Target").transform;
            // Show takes a pooled explosion and ties it to the target. The target is moved only
            // afterwards, to check that it is followed each frame.
            ExplosionController.Show(ExplosionController.ExplosionType.Tank, target, true);
            var explosion = Object.FindObjectOfType<ExplosionController>().GetComponentInChildren<Explosion>();
            target.position = new Vector3(5, 0, 5);
            Engine.Run(0.1f);
            Assert.Equal(target.position, explosion.transform.position);
            // Two seconds later the explosion has been hidden again, ready for reuse.
            Engine.Run(2);
            Assert.False(explosion.gameObject.activeSelf);
        }

        [Fact]
        public void ScoreCounterCountsUpTowardTheScore()
        {
            Play();
            var text = Object.FindObjectOfType<ScoreCounter>().transform.Find("Value").GetComponent<Text>();
            GameInfo.Instance.Score = 1000;
            // One frame after the score jumps to 1000 the label reads 5, and within four seconds
            // it reaches the full score.
            Engine.Step();
            Assert.Equal("5", text.text);
            Engine.Run(4);
            Assert.Equal(GameInfo.Instance.Score.ToString(), text.text);
        }
    }
}
