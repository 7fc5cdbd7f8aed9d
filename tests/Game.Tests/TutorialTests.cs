/*
 * Checks the first-run tutorial. After FirstRun the game stands frozen at timeScale 0, and
 * pressing on the aim area lets time run. Releasing after a short drag freezes it again. Only a
 * drag long enough ends the tutorial, restores timeScale 1, removes the controller and saves
 * Tutorial_State 1. A normal game start skips it.
 */
using Dordevel;
using Game.Tutorial;
using Game.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests
{
    public class TutorialTests : EngineTest
    {
        [Fact]
        public void FirstRunStandsStillUntilADragFarEnough()
        {
            FirstRun();
            Engine.Step(); // LoadLevel set time going again as it hid
            // Time.time not moving over a second of frames is what shows the freeze.
            var time = Time.time;
            Engine.Run(1);
            Assert.Equal(time, Time.time);

            var aim = Object.FindObjectOfType<AimAutoShoot>();
            var pointer = new PointerEventData();
            aim.OnPointerDown(pointer);
            Engine.Run(1.1f);
            Assert.Equal(1, Time.timeScale);
            // 100 px is short of the distance, so releasing freezes time and the tutorial stays
            // active.
            Drag(aim, pointer, 100); // tutorDistance is a quarter of the screen's width
            aim.OnPointerUp(pointer);
            Engine.Run(1.1f);
            Assert.Equal(0, Time.timeScale);
            Assert.True(TutorialController.IsActive);

            aim.OnPointerDown(pointer);
            Engine.Run(1.1f);
            // 600 px reaches it, so this release ends the tutorial.
            Drag(aim, pointer, 600);
            aim.OnPointerUp(pointer);
            Engine.Run(1.1f);
            Assert.Equal(1, Time.timeScale);
            Assert.False(TutorialController.IsActive);
            Assert.True(Object.FindObjectOfType<TutorialController>() == null);
            Assert.Equal(1, SavePrefs.GetInt("Tutorial_State"));
        }

        [Fact]
        public void LaterRunsSkipIt()
        {
            PlayGame();
            Engine.Run(1);
            Assert.Equal(1, Time.timeScale);
            Assert.False(TutorialController.IsActive);
            Assert.True(Object.FindObjectOfType<TutorialController>() == null);
        }

        /// <summary>
        /// Feeds the distance as five equal deltas, one per frame, so the drag spans several
        /// updates rather than one jump.
        /// </summary>
        static void Drag(AimAutoShoot aim, PointerEventData pointer, float x)
        {
            for (var i = 0; i < 5; i++)
            {
                pointer.delta = new Vector2(x / 5, 0);
                aim.OnDrag(pointer);
                Engine.Step();
            }
        }
    }
}
