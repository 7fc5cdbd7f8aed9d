/*
 * Shows a floating score label that drifts upward from a jittered world point and is projected to
 * the screen each frame through the owning ScoreGain. Show must run first, since it caches the
 * RectTransform and ScoreGain that Update reads. The label fades over its last half second and
 * deactivates when its time runs out or it passes the camera's z.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI
{
    public class ScoreGainValue : MonoBehaviour
    {
        [SerializeField]
        private Text text;
        [SerializeField]
        private float lifeTime = 2.0f;

        private RectTransform rectTransform;
        private Vector3 position;
        [SerializeField]
        private Vector3 moveSpeed = new Vector3(0, 3, 0);
        private float time;
        private Color color;

        private ScoreGain scoreGain;

        public void Show(int value, Vector3 position, ScoreGain scoreGain)
        {
            rectTransform = transform as RectTransform;
            // A random offset of up to one unit per axis spreads labels spawned at the same point.
            this.position = position + new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));
            this.scoreGain = scoreGain;

            RefreshPosition();
            RefreshScale();

            time = lifeTime;
            text.text = value.ToString();
            color = text.color;
            color.a = 1;
            text.color = color;
            gameObject.SetActive(true);
        }

        void Update()
        {
            position += moveSpeed * Time.deltaTime;

            RefreshPosition();
            RefreshScale();

            time -= Time.deltaTime;
            if (time <= 0 || position.z < scoreGain.CameraPosition.z)
            {
                Hide();
                return;
            }

            if (time < 0.5f)
            {
                // time*2 maps the last 0.5 s to alpha 1..0; 0.25 s left gives 0.5.
                color.a = time * 2;
                text.color = color;
            }
        }

        void RefreshPosition()
        {
            rectTransform.anchoredPosition = scoreGain.GetScreenPosition(position);
        }

        void RefreshScale()
        {
            var distance = (position - scoreGain.TankPosition).magnitude;
            float scale;
            if (distance > 100)
            {
                scale = 0.5f;
            }
            else
            {
                // Scale shrinks linearly with distance from the tank: 40 units gives 0.8, reaching
                // 0.5 at 100, beyond which it stays 0.5.
                scale = 1 - distance * 0.005f;
            }

            rectTransform.localScale = new Vector3(scale, scale, scale);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
