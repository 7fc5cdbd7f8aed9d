/*
 * Sets up the fight HUD for the player's tank. It creates a camera-follow object, points the
 * auto-shoot aim panel and weapon line cursor at the basic weapon, initializes the score and
 * hit-warning singletons, and wires the score end panel. GetScreenPosition maps a world point into
 * this canvas's coordinates.
 */
using UnityEngine;

namespace Game.UI
{
    public class FightUI : MonoBehaviour
    {
        private TankCameraControl cameraControl;

        public void Init(Objects.Tank playerTank)
        {
            GameObject obj = new GameObject("TankCamera");
            cameraControl = obj.AddComponent<TankCameraControl>();
            cameraControl.Init(playerTank, null);


            FindObjectOfType<AimAutoShoot>().Show(playerTank, Data.Weapon.Purpose.Basic);
            Dordevel.Helpers.Singletons.SingletonBehaviour<WeaponLineCursor>.Instance.Show(playerTank, Data.Weapon.Purpose.Basic);
            Dordevel.Helpers.Singletons.SingletonBehaviour<ScoreCounter>.Instance.Init();
            Dordevel.Helpers.Singletons.SingletonBehaviour<HitWarning>.Instance.Init();
            Dordevel.Helpers.Singletons.SingletonBehaviour<ScoreEnd>.Instance.Show(() =>
            {
                // The ScoreEnd callback hits the player's tank for 10000 with a null second
                // argument.
                playerTank.Hit(10000, null);
            });
            Dordevel.Helpers.Singletons.SingletonBehaviour<GameInfo>.Instance.OnScoreChanged.AddListener(Dordevel.Helpers.Singletons.SingletonBehaviour<ScoreEnd>.Instance.UpdateScore);
        }

        public Vector2 GetScreenPosition(Vector3 position)
        {
            var sp = Camera.main.WorldToScreenPoint(position);
            // A negative z means the point is behind the camera. The -100,-100 result places it
            // off-screen.
            if (sp.z < 0)
            {
                return -100 * Vector2.one;
            }

            // Dividing by the local scale converts pixels into canvas units. For example, with a
            // scale of 2, pixel x 800 becomes 400.
            var x = sp.x / transform.localScale.x;
            var y = sp.y / transform.localScale.y;
            return new Vector2(x, y);
        }
    }
}
