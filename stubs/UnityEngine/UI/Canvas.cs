// Stand-in for Unity's Canvas, RenderMode, CanvasGroup, Font (UnityEngine) and CanvasScaler (UnityEngine.UI): plain holders; rect layout is worked out when read, so there is nothing to update.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace
    }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public int sortingOrder { get; set; }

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

        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public class Font : Object
    {
    }
}

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
    }
}
