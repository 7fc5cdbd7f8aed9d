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

        // The Speed and Mobility params scale top speed and turn rate; a dead tank stops.
        [Fact]
        public void ParamsScaleSpeedAndTurnAndADeadTankStops()
        {
            var tank = PlayGame();
            tank.transform.position = new Vector3(6, 0, 0);
            tank.ParamsManager[Stat.Speed] = 0.5f;
            tank.ParamsManager[Stat.Mobility] = 2;
            Engine.Run(0.5f);
            Assert.Equal(6, tank.Rigidbody.velocity.magnitude, 2);
            Assert.Equal(tank.Physics.MaxRotateSpeed * Object.FindObjectOfType<TankMover>().GetMove().x, tank.Rigidbody.angularVelocity.y, 2);
            tank.Hit(10000, null);
            Engine.Run(0.5f);
            Assert.Equal(0, tank.Rigidbody.velocity.magnitude, 2);
        }

        [Fact]
        public void TrackScrollsItsOwnMaterialSpinsWheelsAndPlacesThemFromColliders()
        {
            var go = new GameObject("Track");
            go.SetActive(false);
            var track = go.AddComponent<TankTrack>();
            var shared = new Material(Shader.Find("Track"));
            track.GsncRenderer = go.AddComponent<SkinnedMeshRenderer>();
            track.GsncRenderer.sharedMaterial = shared;
            var wheel = Child(go, 0);
            var low = Child(go, 0);
            track.WheelsCollider = new[] { Child(go, 1).AddComponent<WheelCollider>(), Child(go, 0).AddComponent<WheelCollider>() };
            track.WheelsPoint = new[] { wheel.transform, low.transform };
            track.WheelsMesh = new[] { wheel.transform };
            track.AdditionalWheelsRotate = new Transform[0];
            go.SetActive(true);
            track.Init();
            var angle = wheel.transform.localEulerAngles.x;
            track.TrackMove(1);
            Assert.Equal(0.0952f, track.GsncRenderer.sharedMaterial.mainTextureOffset.y, 4);
            Assert.Equal(Vector2.zero, shared.mainTextureOffset);
            Assert.Equal(-5.98f, Mathf.DeltaAngle(angle, wheel.transform.localEulerAngles.x), 2);
            Engine.Run(0.05f);
            // Collider pose (suspension 0.3 below) less the radius 0.5, but never 0.35 below the rest height.
            Assert.Equal(0.2f, wheel.transform.localPosition.y, 3);
            Assert.Equal(-0.35f, low.transform.localPosition.y, 3);
        }

        static GameObject Child(GameObject parent, float y)
        {
            var go = new GameObject("Wheel");
            go.transform.SetParent(parent.transform);
            go.transform.localPosition = new Vector3(0, y, 0);
            return go;
        }

        [Fact]
        public void ShadowStaysLevelAlongTheHeading()
        {
            var tank = new GameObject("Tank");
            var shadow = new GameObject("Shadow");
            shadow.transform.SetParent(tank.transform);
            shadow.AddComponent<TankShadowFollower>();
            tank.transform.eulerAngles = new Vector3(20, 30, 10);
            Engine.Step();
            var euler = shadow.transform.eulerAngles;
            Assert.Equal(0, Mathf.DeltaAngle(0, euler.x), 2);
            Assert.Equal(30, euler.y, 2);
            Assert.Equal(0, Mathf.DeltaAngle(0, euler.z), 2);
        }
    }
}
