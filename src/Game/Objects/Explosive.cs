/*
 * An Alive that blows up on death. It shows the explosion object, hides the parts listed in
 * hideOnExplosion, disables its colliders and applies area force and damage around its center
 * through ExplosionController. Init, which also runs from Awake, reverses the visual part so the
 * object starts intact.
 */
using Default;
using UnityEngine;

namespace Game.Objects
{
    public class Explosive : Alive
    {
        [SerializeField] private GameObject explosion;
        [SerializeField] [Range(0, 1000000)] private float explosionForce;

        [SerializeField] [Range(0, 1000)] private float explosionDamage;

        [SerializeField] private GameObject[] hideOnExplosion;

        public override void Init()
        {
            base.Init();
            if (explosion != null) explosion.SetActive(false);
            if (hideOnExplosion != null)
            {
                for (var i = 0; i < hideOnExplosion.Length; i++)
                {
                    hideOnExplosion[i].gameObject.SetActive(true);
                }
            }
        }

        public override void Die(Destroyable from)
        {
            base.Die(from);
            if (explosion != null) explosion.SetActive(true);
            if (hideOnExplosion != null)
            {
                for (var i = 0; i < hideOnExplosion.Length; i++)
                {
                    hideOnExplosion[i].gameObject.SetActive(false);
                }
            }

            // The wreck's colliders are switched off so it no longer takes part in collisions or
            // triggers.
            var colliders = GetComponents<Collider>();
            if (colliders != null)
            {
                for (var j = 0; j < colliders.Length; j++)
                {
                    colliders[j].enabled = false;
                }
            }

            ExplosionController.ExplosionDamage(explosionForce, explosionDamage, Center, this);
        }

        private void Awake()
        {
            // Initializes itself, so a placed explosive has full health without an outside Init
            // call.
            Init();
        }
    }
}
