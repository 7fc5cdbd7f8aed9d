/*
 * A draining bar that calls onScoreEnd once it empties. Drain speed rises step by step over time,
 * and UpdateScore refills the bar with each score gain. It stays idle until Show starts it.
 */
using UnityEngine;
using UnityEngine.UI;
using Dordevel.Helpers.Singletons;

namespace Game.UI
{
    public class ScoreEnd : SingletonBehaviour<ScoreEnd>
    {
        [SerializeField] private float maxScoreOnStart = 1000;

        [SerializeField] [Range(0f, 1f)] private float scoreOnStart = 0.5f;

        [SerializeField] private Slider slider;

        [SerializeField] private float startSpeed = 5;
        [SerializeField] private float speedUpTime = 5;
        [SerializeField] private float speedUpValue = 5;

        [SerializeField] private float maxSpeed = 250;

        private float maxScore;
        private float currentScore;

        private float currentSpeed;
        private float nextStep;

        private System.Action onScoreEnd;

        protected override bool Destroyable => true;

        private bool isActive = false;

        private int lastScore = 0;

        public void Show(System.Action onScoreEnd)
        {
            maxScore = maxScoreOnStart;
            // With the defaults the bar starts at 500 of 1000.
            currentScore = maxScore * scoreOnStart;

            currentSpeed = startSpeed;
            nextStep = speedUpTime;

            this.onScoreEnd = onScoreEnd;

            isActive = true;

            lastScore = 0;
        }

        private void Update()
        {
            if (!isActive) return;

            currentScore -= currentSpeed * Time.deltaTime;

            slider.value = currentScore / maxScore;

            // The callback fires once, then updates stop until Show is called again.
            if (currentScore < 0)
            {
                onScoreEnd?.Invoke();
                isActive = false;
            }
            else
            {
                nextStep -= Time.deltaTime;
                // Every speedUpTime seconds the drain rises by speedUpValue, capped at maxSpeed.
                // With the defaults, 5 becomes 10 after 5 s and reaches 250 after 49 steps, about
                // 245 s.
                if (nextStep <= 0)
                {
                    nextStep = speedUpTime;

                    currentSpeed = Mathf.Min(currentSpeed + speedUpValue, maxSpeed);
                }
            }
        }

        /// <summary>
        /// Expects the running total score and adds only the change since the last call. Show
        /// resets lastScore to 0, so the first call adds the whole total. The bar never exceeds
        /// maxScore.
        /// </summary>
        public void UpdateScore(int score)
        {
            int delta = score - lastScore;

            currentScore = Mathf.Min(currentScore + delta, maxScore);

            lastScore = score;
        }
    }
}
