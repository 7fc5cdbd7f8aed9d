/*
 * Plays a game through PlayGame, then sends pointer drags and camera actions to AimAutoShoot and
 * TankCameraControl. After engine time has run, it checks the resulting angles, drag distance,
 * field of view and camera parent. Drag posts one event and steps once. Head and Gun read the
 * head's y angle and the basic weapon's x angle, normalized.
 */
using Default;
using Game.Objects;
using Game.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests
{
    public class AimCameraTests : EngineTest
    {
        // Screen 1080x1920 and dragCoef 30: a move of (108, -192) turns head and gun 3 degrees each.
        [Fact]
        public void DragTurnsHeadAndGunAndSumsTheDistance()
        {
            var tank = PlayGame();
            var aim = Object.FindObjectOfType<AimAutoShoot>();
            Drag(aim, new Vector2(108, -192));
            Drag(aim, new Vector2(108, -192));
            Engine.Run(0.5f);
            Assert.Equal(6, Head(tank), 3);
            Assert.Equal(6, Gun(tank), 3);
            // DragDistance grows by 0.2 per drag, and after tank.Hit(10000, null) a further drag
            // leaves it at 0.4.
            Assert.Equal(0.4f, aim.DragDistance, 4);

            tank.Hit(10000, null);
            Drag(aim, new Vector2(108, -192));
            Assert.Equal(0.4f, aim.DragDistance, 4);
        }

        [Theory]
        [InlineData(5000, 0, 35, 0)]
        [InlineData(0, 5000, 0, -10)]
        public void TurnsStopAtTheLimits(float x, float y, float head, float gun)
        {
            // A 5000-pixel move along x stops the head at 35 degrees with the gun at 0. Along y it
            // stops the gun at -10 with the head at 0.
            var tank = PlayGame();
            Drag(Object.FindObjectOfType<AimAutoShoot>(), new Vector2(x, y));
            Assert.Equal(head, Head(tank), 3);
            Assert.Equal(gun, Gun(tank), 3);
        }

        [Fact]
        public void CameraFollowsTheTanksPointAndClampsItsPitch()
        {
            var tank = PlayGame();
            var camera = Object.FindObjectOfType<TankCameraControl>();
            var rig = camera.CameraRotate.parent;
            tank.CameraRotatePoint.localEulerAngles = new Vector3(0, 90, 0);
            Engine.Run(1);
            // After one second the rig is within 0.5 units of the tank's point and has taken its
            // 90 degree yaw.
            Assert.True(Vector3.Distance(rig.position, tank.CameraRotatePoint.position) < 0.5f);
            Assert.Equal(90, rig.eulerAngles.y, 2);
            // The camera sits 15 degrees down in the rig: the pitch x settles where x = 25 - (15 + x) / 2.
            Assert.Equal(35f / 3, camera.CameraRotate.localEulerAngles.x, 2);
            Assert.Same(camera.CameraTransform, Camera.main.transform.parent);

            camera.OnDrag(new PointerEventData { delta = new Vector2(1080, 540) });
            // The axes swap: the horizontal 1080 gives y = 300 and the vertical 540 gives x =
            // -150.
            Assert.Equal(new Vector3(-150, 300, 0), camera.CameraDragVector);
        }

        [Fact]
        public void ZoomTweensInAndOutAndResetEndsIt()
        {
            PlayGame();
            var camera = Object.FindObjectOfType<TankCameraControl>();
            var main = Camera.main.transform;
            // The curve runs from 1 at time 1 to 0.5 at time 3. Zoomed in, the field of view reads
            // 30, half the unzoomed 60, and the main camera moves under CameraRotate.
            camera.ZoomCurva = new AnimationCurve(new Keyframe(1, 1), new Keyframe(3, 0.5f));
            camera.ZoomAction();
            Engine.Run(2);
            Assert.True(camera.ZoomIsActive);
            Assert.Equal(30, Camera.main.fieldOfView, 3);
            Assert.Same(camera.CameraRotate, main.parent);

            camera.ZoomAction();
            Engine.Run(1.5f);
            Assert.False(camera.ZoomIsActive);
            Assert.Equal(60, Camera.main.fieldOfView, 3);
            Assert.Same(camera.CameraTransform, main.parent);

            camera.ZoomAction();
            Engine.Run(0.5f);
            // Reset part-way through a zoom-in leaves the camera unzoomed at 60 and back under
            // CameraTransform.
            camera.Reset();
            Engine.Run(1);
            Assert.False(camera.ZoomIsActive);
            Assert.Equal(60, Camera.main.fieldOfView, 3);
            Assert.Same(camera.CameraTransform, main.parent);
        }

        [Fact]
        public void TargetPointIsTheFirstHitOrAThousandAhead()
        {
            var wall = new GameObject("Wall");
            wall.transform.position = new Vector3(0, 0, 50);
            wall.AddComponent<BoxCollider>().size = new Vector3(10, 10, 2);
            var eye = new GameObject("Eye").transform;
            // The wall is centred at z 50 and is 2 deep, so the ray hits its face at 49. Facing
            // back there is no hit, and the point lies 1000 ahead at -1000.
            Assert.Equal(49, TankCameraControl.GetTargetPoint(eye).z, 3);
            eye.forward = Vector3.back;
            Assert.Equal(-1000, TankCameraControl.GetTargetPoint(eye).z, 3);
        }

        static void Drag(AimAutoShoot aim, Vector2 delta)
        {
            aim.OnDrag(new PointerEventData { delta = delta });
            Engine.Step();
        }

        static float Head(Tank tank) => tank.DeathManager.Head.localEulerAngles.NormolizedAngle().y;

        static float Gun(Tank tank) => tank.WeaponController.Weapons[Data.Weapon.Purpose.Basic].WeaponObject.transform.localEulerAngles.NormolizedAngle().x;
    }
}
