/*
 * Holds an ad button's text, texture and click delegates, and offers helpers that build a centered
 * sprite and remove the BoxCollider2D click target.
 */
using System;
using UnityEngine;

namespace Dordevel
{
    public class DordevelButton
    {
        public Texture2D Texture;
        public String Text;
        public String Text2;

        public string CallToActionText;
        public Action Action;

        public Action<GameObject> RegisterIconAsClickable;

        /// <summary>
        /// Destroys the BoxCollider2D immediately; a GameObject without one is left unchanged.
        /// </summary>
        public void UnregisterFromClickable(GameObject go)
        {
            var collider = go.GetComponent<BoxCollider2D>();
            if (collider != null)
            {
                UnityEngine.Object.DestroyImmediate(collider);
            }
        }

        public Action<GameObject> RegisterLabelAsClickable;

        public Sprite GetSprite()
        {
            // The Vector2.one / 2 pivot centers the sprite; Texture must already be set.
            return Sprite.Create(Texture, new Rect(0.0f, 0.0f, Texture.width, Texture.height), Vector2.one / 2);
        }
    }
}
