// Stand-in for Unity's Slider (UnityEngine.UI): value clamped to its range, fill rect anchored to the value, change event.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Keeps the value inside its range, rounded when whole numbers are on. Each real change moves
    /// the fill's right anchor to normalizedValue and, when set through value, fires the change
    /// event.
    /// </summary>
    public class Slider : UIBehaviour
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] private RectTransform m_FillRect;
        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] private float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        public RectTransform fillRect
        {
            get { return m_FillRect; }
            set { m_FillRect = value; UpdateVisuals(); }
        }

        public float value
        {
            get { return m_WholeNumbers ? MathF.Round(m_Value) : m_Value; }
            set { Set(value, true); }
        }

        public float normalizedValue
        {
            get { return m_MaxValue == m_MinValue ? 0f : Math.Clamp((value - m_MinValue) / (m_MaxValue - m_MinValue), 0f, 1f); }
            set { this.value = m_MinValue + (m_MaxValue - m_MinValue) * value; }
        }

        private void Set(float input, bool notify)
        {
            float v = Math.Clamp(input, Math.Min(m_MinValue, m_MaxValue), Math.Max(m_MinValue, m_MaxValue));
            if (m_WholeNumbers)
            {
                v = MathF.Round(v);
            }
            if (m_Value == v)
            {
                return;
            }
            m_Value = v;
            UpdateVisuals();
            if (notify)
            {
                m_OnValueChanged.Invoke(v);
            }
        }

        // Left to right: the fill spans from the left edge to the value's share of the width.
        private void UpdateVisuals()
        {
            if (m_FillRect != null)
            {
                m_FillRect.anchorMin = new Vector2(0f, m_FillRect.anchorMin.y);
                m_FillRect.anchorMax = new Vector2(normalizedValue, m_FillRect.anchorMax.y);
            }
        }
    }
}
