using Data;
using UnityEngine;
using Xunit;
using Stat = Data.TankInfo.TankStat.StatType;

namespace Game.Tests
{
    public class DrivingTests : EngineTest
    {
        [Fact]
        public void TankDrivesAlongZAtTopSpeedAndSteersBackToTheLine()
        {
            var tank = PlayGame();
            tank.transform.position = new Vector3(6, 0, 0);
            Engine.Run(2);
            Assert.InRange(tank.transform.position.z, 22, 24);
            Assert.Equal(12, tank.Rigidbody.velocity.magnitude, 2);
            Assert.InRange(tank.transform.position.x, 4, 5.9f);
            Assert.InRange(tank.transform.eulerAngles.y, 350, 359.9f);
        }

        // The tank entry's Speed and Mobility (here from a tanks-table update) times their params scale top speed
        // and turn rate; a dead tank stops.
        [Fact]
        public void EntryAndParamsScaleSpeedAndTurnAndADeadTankStops()
        {
            var tank = PlayGame();
            tank.transform.position = new Vector3(6, 0, 0);
            TanksList.Parser("ID\tSpeed\tMobility\n0\t1,5\t1,5\n");
            tank.ParamsManager[Stat.Speed] = 0.5f;
            tank.ParamsManager[Stat.Mobility] = 2;
            Engine.Run(0.5f);
            Assert.Equal(Constants.TANK_MAXSPEED * 1.5f * 0.5f, tank.Rigidbody.velocity.magnitude, 2);
            Assert.Equal(Constants.TANK_ROTATESPEED * 1.5f * 2 * Object.FindObjectOfType<TankMover>().GetMove().x,
                tank.Rigidbody.angularVelocity.y, 2);
            tank.Hit(10000, null);
            Engine.Run(0.5f);
            Assert.Equal(0, tank.Rigidbody.velocity.magnitude, 2);
        }

        // Each track scrolls its own copy of the shared material by the distance driven and spins its wheel; a wheel
        // hangs from its collider less the radius, never 0.35 below its rest height; the shadow stays level.
        [Fact]
        public void TracksScrollAndSpinWheelsAsTheTankDrivesAndTheShadowStaysLevel()
        {
            var tank = PlayGame();
            var tracks = tank.GetComponentsInChildren<TankTrack>();
            var material = tracks[0].GsncRenderer.sharedMaterial;
            Assert.NotSame(material, tracks[1].GsncRenderer.sharedMaterial);
            float z = tank.transform.position.z, offset = material.mainTextureOffset.y;
            var wheel = tracks[0].WheelsMesh[0].localRotation;
            Engine.Run(0.1f);
            var driven = tank.transform.position.z - z;
            Assert.Equal(driven * 0.0952f, material.mainTextureOffset.y - offset, 4);
            Assert.Equal(driven * 5.98f, Quaternion.Angle(wheel, tracks[0].WheelsMesh[0].localRotation), 1);

            tracks[0].WheelsCollider[0].transform.localPosition = Vector3.down;
            Engine.Run(0.05f);
            Assert.Equal(-0.35f, tracks[0].WheelsPoint[0].localPosition.y, 3);
            Assert.Equal(0, tracks[1].WheelsPoint[0].localPosition.y, 3);

            tank.transform.eulerAngles = new Vector3(20, 30, 10);
            Engine.Step();
            var euler = tank.transform.Find("Shadow").eulerAngles;
            Assert.Equal(0, Mathf.DeltaAngle(0, euler.x), 2);
            Assert.Equal(tank.transform.eulerAngles.y, euler.y, 2);
            Assert.Equal(0, Mathf.DeltaAngle(0, euler.z), 2);
        }
    }
}
