/*
 * A screen-space aim cursor. Init collects the Image under each child of cursorTransform and
 * stores callbacks for reload progress and the aim point. Every frame the images are tinted to
 * show reload progress, and the cursor is moved to the aim point projected onto the canvas.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI
{
    public class WeaponCursor : MonoBehaviour
    {
        [SerializeField] private RectTransform cursorTransform;
        [SerializeField] private Vector3 closePosition;
        [SerializeField] private Color normalColor;
        [SerializeField] private Color reloadColor;
        private RectTransform[] imageTransforms;
        private Image[] images;
        private Func<float> getReload;
        private Func<Vector3> getPosition;
        private Func<float> getScatter;
        private Transform myCanvas;


        public void Init(Func<float> getReload, Func<Vector3> getPosition, Func<float> getScatter)
        {
            // Images and their transforms are gathered only on the first Init; later calls just
            // swap the callbacks.
            if (images == null)
            {
                images = new Image[cursorTransform.childCount];
                for (var i = 0; i < images.Length; i++)
                {
                    images[i] = cursorTransform.GetChild(i).GetComponentInChildren<Image>();
                }
            }

            if (imageTransforms == null)
            {
                imageTransforms = new RectTransform[images.Length];
                for (var i = 0; i < imageTransforms.Length; i++)
                {
                    imageTransforms[i] = images[i].rectTransform;
                }
            }

            this.getReload = getReload;
            this.getPosition = getPosition;
            this.getScatter = getScatter;

            myCanvas = GetComponentInParent<CanvasScaler>().transform;
        }

        private void RefreshReload()
        {
            var reload = getReload();
            if (reload < 0)
                reload = 0;
            else if (reload > 1)
                reload = 1;

            // Progress is clamped to 0..1 and truncated: 8 images at 0.6 gives 4 in reloadColor
            // and the rest in normalColor.
            var count = (int)(images.Length * reload);
            for (var i = 0; i < images.Length; i++)
            {
                images[i].color = i < count ? reloadColor : normalColor;
            }
        }

        private void RefreshPosition()
        {
            var aimPosition = getPosition();
            var screenPosition = GetScreenPosition(aimPosition);
            cursorTransform.anchoredPosition = screenPosition;
        }

        private void Refresh()
        {
            RefreshReload();
            RefreshPosition();
        }


        private void Update()
        {
            // Runs every frame, so Init must have been called first.
            Refresh();
        }

        public Vector2 GetScreenPosition(Vector3 position)
        {
            var screenPoint = Camera.main.WorldToScreenPoint(position);
            // A negative z means the point is behind the camera, and the cursor is then parked off
            // screen at (-100, -100).
            if (screenPoint.z < 0)
                return -100 * Vector2.one;

            // Dividing pixels by the canvas scale turns them into canvas units: x 960 with scale
            // 0.5 gives 1920.
            var screenX = screenPoint.x / myCanvas.localScale.x;
            var screenY = screenPoint.y / myCanvas.localScale.y;

            return new Vector2(
                screenX,
                screenY);
        }
    }
}
