/*
 * Keeps a pool of floating score labels. The pool is built on first use from child labels, hidden,
 * and handed out one inactive label at a time. It also refreshes the tank position and camera
 * every frame for the labels to read.
 */
using System.Linq;
using UnityEngine;
using Dordevel.Helpers.Extensions;
using Dordevel.Helpers.Singletons;

namespace Game.UI
{
    public class ScoreGain : SingletonBehaviour<ScoreGain>
    {
        private ListIteratorBehaivor<ScoreGainValue> values;

        private bool initialized = false;

        public Vector3 TankPosition;
        public Vector3 CameraPosition;
        public Camera Camera;

        protected override bool Destroyable => true;

        public void Init()
        {
            // Runs only once; Show calls it every time, so later calls return here.
            if (initialized) return;

            var targets = GetComponentsInChildren<ScoreGainValue>().ToList();
            // Gets 50 and the list by reference, so the list may change before the iterator wraps
            // it.
            transform.GetChildOrClone(50, ref targets);
            values = new ListIteratorBehaivor<ScoreGainValue>(targets);

            foreach (var target in targets)
            {
                target.Hide();
            }

            // Fills the cached positions so they are set before the first label appears.
            Refresh();

            initialized = true;
        }

        public void Show(int value, Vector3 position)
        {
            Init();
            values.nextInactive.Show(value, position, this);
        }

        public Vector2 GetScreenPosition(Vector3 position)
        {
            Vector3 screenPoint = Camera.main.WorldToScreenPoint(position);

            // A negative z means the point is behind the camera, so the point (-100, -100) is
            // returned to keep the label off-screen.
            if (screenPoint.z < 0)
            {
                return -100 * Vector2.one;
            }
            else
            {
                // Divides screen pixels by this object's scale to get local units; for example, x
                // 1080 at scale 2 gives 540.
                return new Vector2(screenPoint.x / transform.localScale.x, screenPoint.y / transform.localScale.y);
            }
        }

        private void Refresh()
        {
            TankPosition = GameInfo.Instance.PlayerTank.transform.position;
            Camera = Camera.main;
            CameraPosition = Camera.transform.position;
        }

        private void Update()
        {
            Refresh();
        }
    }
}
