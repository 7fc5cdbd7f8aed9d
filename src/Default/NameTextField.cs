/*
 * Keeps a UI Text within MaxWidth by shrinking its font. Each text assignment resets the font to
 * MaxSize and scales it down in proportion to the overflow, clamped at MinSize. It then sets the
 * rect width to the resulting preferred width.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Default
{
    public class NameTextField : MonoBehaviour
    {
        public int MinSize;
        public int MaxSize;
        public float MaxWidth;
        Text textComponent;

        public Text TextComponent
        {
            get { return textComponent; }
        }

        public string text
        {
            get
            {
                CheckTextComponent();
                return textComponent.text;
            }
            set
            {
                CheckTextComponent();
                textComponent.text = value;
                RefreshSize();
            }
        }

        void Awake()
        {
            CheckTextComponent();
        }

        /// <summary>
        /// Needs textComponent to be found already, either by Awake or by the text setter. For
        /// example, MaxSize 40, MaxWidth 200 and a preferred width of 400 give size 20. With
        /// MinSize 24 the font becomes 24, and the text may still exceed MaxWidth.
        /// </summary>
        [ContextMenu("Refresh Size")]
        public void RefreshSize()
        {
            // Resetting first makes preferredWidth measure the text at MaxSize, which the
            // proportional scaling below depends on.
            if (textComponent.fontSize != MaxSize)
            {
                textComponent.fontSize = MaxSize;
            }

            float preferredWidth = textComponent.preferredWidth;
            if (preferredWidth > MaxWidth)
            {
                var newSize = MaxSize * MaxWidth / preferredWidth;
                if (newSize < MinSize)
                {
                    textComponent.fontSize = MinSize;
                }
                else
                {
                    textComponent.fontSize = (int) newSize;
                }
            }

            textComponent.rectTransform.sizeDelta =
                new Vector2(textComponent.preferredWidth, textComponent.rectTransform.sizeDelta.y);
        }

        void CheckTextComponent()
        {
            if (textComponent == null)
            {
                textComponent = GetComponent<Text>();
            }
        }
    }
}
