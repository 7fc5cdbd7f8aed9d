using UnityEngine;

namespace Game.Objects.Tanks
{
    public class SkinController : MonoBehaviour
    {
        private int tankId;
        private Renderer[] renderers;

        public void Init(int tankId)
        {
            this.tankId = tankId;
            renderers = GetComponentsInChildren<Renderer>();
        }

        public bool IsVisible()
        {
            if (renderers == null)
            {
                renderers = GetComponentsInChildren<Renderer>();
            }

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
