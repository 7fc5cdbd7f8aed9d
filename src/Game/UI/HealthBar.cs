/*
 * Shows a tank's health on a slider whose fill colour blends from emptyColor to fullColor and
 * refreshes every frame once Init has bound a tank.
 */
using Game.Objects;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI
{
    public class HealthBar : MonoBehaviour
    {
        [SerializeField] private Slider slider;
        [SerializeField] private Text text;
        [SerializeField] private Color fullColor;
        [SerializeField] private Color emptyColor;

        private Tank tank;

        private Image fill;
        /// <summary>
        /// Resource path built from the full type name with dots turned into slashes:
        /// "Game/UI/HealthBar".
        /// </summary>
        public static string AssetPath => typeof(HealthBar).ToString().Replace('.', '/');

        public static HealthBar Create()
        {
            return Instantiate(Resources.Load<HealthBar>(AssetPath));
        }

        public void Init(Tank tank)
        {
            this.tank = tank;

            fill = slider.fillRect.GetComponent<Image>();

            Refresh();
        }

        private void Update()
        {
            // Before Init there is no tank, so nothing is drawn.
            if (tank == null) return;

            Refresh();
        }


        public void Refresh()
        {
            // HealthAmount serves as both the slider value and the Lerp factor, so a 0 to 1 range
            // is expected; Lerp clamps the colour.
            slider.value = tank.HealthAmount;
            
            fill.color = Color.Lerp(emptyColor, fullColor, tank.HealthAmount);

            text.text = tank.HealthString;
        }
    }
}
