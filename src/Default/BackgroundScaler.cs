/*
 * Scales this Image uniformly when enabled, using its sprite's aspect ratio and the screen's
 * aspect ratio. The scale is the larger of the two ratios divided by the smaller.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Default {
    [RequireComponent(typeof(Image))]
    public class BackgroundScaler : MonoBehaviour {
        private void OnEnable() {
            Image image = GetComponent<Image>();
            if (image == null || image.sprite == null) {
                return;
            }

            Vector2 size = image.sprite.rect.size;
            float imageRatio = size.x / size.y;
            float screenRatio = (float)Screen.width / (float)Screen.height;

            float scale = 1;
            // Dividing the larger ratio by the smaller keeps scale at 1 or above. For example, a
            // 2.0 sprite on a 1.5 screen gives 1.333, and a 1.5 sprite on a 2.0 screen gives the
            // same.
            if (imageRatio > screenRatio) {
                scale = imageRatio / screenRatio;
            }
            else {
                scale = screenRatio / imageRatio;
            }

            image.rectTransform.localScale = new Vector3(scale, scale, scale);
            Debug.Log($"screen: {screenRatio}, sprite: {imageRatio}");
        }
    }
}
