// Stand-in for Unity's Canvas, CanvasGroup (UnityEngine) and CanvasScaler (UnityEngine.UI): plain holders; rect layout is worked out when read, so there is nothing to update.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        // RectTransform rects are computed when read, so there is no pending layout to bring up to date.
        public static void ForceUpdateCanvases()
        {
        }
    }

    public class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Math.Clamp(value, 0f, 1f); }
        }
    }
}

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
    }
}
