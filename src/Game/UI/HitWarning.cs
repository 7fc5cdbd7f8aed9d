/*
 * Flashes coloured edges of the screen on the side a hit came from. Brightness follows how
 * strongly the hit direction lines up with the camera's forward and right axes. Init must run
 * first because it hides the edges and caches the camera transform that every hit reads.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Dordevel.Helpers.Singletons;

namespace Game.UI
{
    public class HitWarning : SingletonBehaviour<HitWarning>
    {
        [SerializeField] private Image top;
        [SerializeField] private Image bottom;
        [SerializeField] private Image left;
        [SerializeField] private Image right;

        private Sequence topTween;
        private Sequence bottomTween;
        private Sequence leftTween;
        private Sequence rightTween;

        private Transform cameraTransform;

        protected override bool Destroyable => true;

        private Color showColor = Color.white;
        private Color hideColor = new Color(1, 1, 1, 0);

        public void Init()
        {
            if (topTween != null) topTween.Kill();
            if (bottomTween != null) bottomTween.Kill();
            if (leftTween != null) leftTween.Kill();
            if (rightTween != null) rightTween.Kill();

            top.color = hideColor;
            bottom.color = hideColor;
            left.color = hideColor;
            right.color = hideColor;

            // Cached once; later hits use this camera even if the main camera changes.
            cameraTransform = Camera.main.transform;
        }

        /// <summary>
        /// One flash: fade in to the given alpha over 0.13 s, hold 0.22 s, then fade out over 0.35
        /// s, 0.7 s in total.
        /// </summary>
        private Sequence InitSequence(Image target, float value)
        {
            Sequence sequence = DOTween.Sequence();

            Color fullColor = new Color(showColor.r, showColor.g, showColor.b, value);

            sequence.Append(target.DOColor(fullColor, 0.13f));
            sequence.AppendInterval(0.22f);
            sequence.Append(target.DOColor(hideColor, 0.35f));

            sequence.Play();

            return sequence;
        }

        public void HitByPoint(Vector3 point)
        {
            // Direction points from the hit point toward the camera.
            HitByDirection(cameraTransform.position - point);
        }

        public void HitByDirection(Vector3 direction)
        {
            // Direction is not normalized, so distant points from HitByPoint give values above 1
            // that go straight into the alpha. A hit in front gives a direction pointing back, a
            // negative topValue and the top edge. A hit on the left gives a positive rightValue
            // and the left edge. A zero component flashes neither edge on that axis.
            float topValue = Vector3.Dot(cameraTransform.forward, direction);
            float rightValue = Vector3.Dot(cameraTransform.right, direction);

            if (topValue < 0)
            {
                // Restarting replaces a running flash on the same edge instead of stacking two.
                topTween.Kill();
                topTween = InitSequence(top, -topValue);
            }
            else if (topValue > 0)
            {
                bottomTween.Kill();
                bottomTween = InitSequence(bottom, topValue);
            }

            if (rightValue > 0)
            {
                leftTween.Kill();
                leftTween = InitSequence(left, rightValue);
            }
            else if (rightValue < 0)
            {
                rightTween.Kill();
                rightTween = InitSequence(right, -rightValue);
            }
        }
    }
}
