/*
 * Rolls the displayed score toward GameInfo's score at a fixed rate and writes it to two labels.
 */
using UnityEngine;
using UnityEngine.UI;
using Dordevel.Helpers.Singletons;
using Random = UnityEngine.Random;

namespace Game.UI
{
    public class ScoreCounter : SingletonBehaviour<ScoreCounter>
    {
        [SerializeField] [Range(0.00001f, 10f)]
        private float speed = 1F;

        [SerializeField] private Text text;
        [SerializeField] private Text doubler;

        private const float baseSpeed = 300;

        private int currentValue = 0;

        protected override bool Destroyable => true;

        public void Init()
        {
            currentValue = GameInfo.Instance.Score;
        }

        private void Update()
        {
            // Step per frame is 300 × speed × frame time, at least 1. At 60 fps with speed 1 that
            // is 5 points per frame.
            int delta = Mathf.Max((int) (baseSpeed * speed * Time.deltaTime), 1);
            // Snaps to the real score when the gap is smaller than one step, which also covers a
            // score that has dropped below the displayed one.
            if (GameInfo.Instance.Score - currentValue < delta)
            {
                currentValue = GameInfo.Instance.Score;
            }
            else
            {
                currentValue += delta;
            }

            text.text = doubler.text = currentValue.ToString();
        }
    }
}
