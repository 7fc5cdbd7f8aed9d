/*
 * Collects every Renderer under the object at Init and reports whether any enabled one is seen by
 * some camera; IsVisible needs Init first.
 */
using UnityEngine;

namespace Game.Objects.Tanks
{
    public class SkinController : MonoBehaviour
    {
        private Renderer[] renderers;

        public void Init(int tankId)
        {
            renderers = GetComponentsInChildren<Renderer>();
        }

        public bool IsVisible()
        {
            for (var i = 0; i < renderers.Length; i++)
            {
                if (renderers[i] != null && renderers[i].enabled && renderers[i].isVisible)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
