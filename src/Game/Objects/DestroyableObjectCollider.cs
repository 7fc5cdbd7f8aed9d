/*
 * Lets a child collider stand for a Destroyable; Object looks it up in this object or its parents
 * once and caches it.
 */
using UnityEngine;

namespace Game.Objects
{
    public class DestroyableObjectCollider : MonoBehaviour
    {
        private Destroyable obj;

        public Destroyable Object
        {
            get
            {
                if (obj == null)
                {
                    obj = GetComponentInParent<Destroyable>();
                }

                return obj;
            }
        }

        public float Range = 1;
    }
}
