/*
 * Checks the Game scene reached on a first launch: the game-start count and event, the tank's
 * health and basic weapon, the bullet pool, the camera rig, and that no errors were logged. A
 * second test calls Init again on the same tank with a health coefficient.
 */
using Data.PlayerInfo;
using UnityEngine;
using Xunit;
using Purpose = Data.Weapon.Purpose;

namespace Game.Tests
{
    public class GameStartTests : EngineTest
    {
        [Fact]
        public void FirstRunStartsTheGameWithTheTankItsWeaponAndTheFightUi()
        {
            var tank = FirstRun();
            Assert.Equal(1, User.Current.UserInfo.Statistics.Get(UserInfo.StatisticsInfo.ParamType.GameStart));
            Assert.Contains(Amplitude.Instance.Events, e => e.Name == "game_started");
            Assert.Equal(100, tank.Health);
            Assert.Equal("Cannon", tank.WeaponController.GetWeapon(Purpose.Basic).Name);
            // The pool's bullets are counted with inactive ones included.
            Assert.Equal(29, Object.FindObjectOfType<BulletController>().GetComponentsInChildren<BulletBase>(true).Length);
            Assert.Equal("CameraTransform", Camera.main.transform.root.name);
            Assert.False(tank.WeaponController.AutoRotateHead);
            Assert.Empty(Engine.Errors);
        }

        // Max health = the tank entry's Health stat x its Health param x the coefficient given to Init.
        [Fact]
        public void HealthCoefficientScalesMaxHealth()
        {
            var tank = FirstRun();
            // Traced: 100 × 1.5 = 150 health, and HealthAmount 1 means the tank is at full health.
            tank.Init(new PlayerParams { TankId = 0, Technologies = new int[5] }, null, 1.5f);
            Assert.Equal(150, tank.Health);
            Assert.Equal(1, tank.HealthAmount);
        }
    }
}
