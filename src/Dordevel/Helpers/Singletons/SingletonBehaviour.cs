/*
 * Keeps one shared instance per type T: Instance finds one in the scene or creates it, Awake
 * destroys later copies, and OnDestroy empties the slot so the next Instance call searches again.
 */
using UnityEngine;

namespace Dordevel.Helpers.Singletons
{
    public class SingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                    if (instance == null)
                    {
                        instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    }
                }

                return instance;
            }
        }

        protected virtual bool Destroyable => true;

        protected virtual void Awake()
        {
            // A second copy removes its whole GameObject, not only this component, and leaves the
            // existing instance in place.
            if (instance != null && instance != this)
            {
                Destroy(gameObject);
                return;
            }

            instance = this as T;
            if (!Destroyable)
            {
                DontDestroyOnLoad(gameObject);
            }
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }
    }
}
